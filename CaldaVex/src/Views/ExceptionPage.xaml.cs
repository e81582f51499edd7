/*
 * Displays an exception's text and lets the user toggle whether the details show, or quit the app.
 * The constructor makes the exception the binding context and fills ExceptionText, while ShowError
 * starts true.
 */
using CaldaVex.Extensions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExceptionPage : ContentPageBase
    {
        /// <summary>
        /// Defaults to true, so the details are visible when the page first opens.
        /// </summary>
        public static readonly BindableProperty ShowErrorProperty =
            BindableProperty.Create(nameof(ShowError), typeof(bool), typeof(ExceptionPage), true, BindingMode.TwoWay);

        public static readonly BindableProperty ExceptionTextProperty =
            BindableProperty.Create(nameof(ExceptionText), typeof(string), typeof(ExceptionPage), "", BindingMode.TwoWay);

        public bool ShowError 
        {
            get => (bool)GetValue(ShowErrorProperty); 
            set => SetValue(ShowErrorProperty, value); 
        }

        public string ExceptionText 
        {
            get => (string)GetValue(ExceptionTextProperty);
            set => SetValue(ExceptionTextProperty, value);
        }

        public ExceptionPage(Exception ex) : base(null)
        {
            InitializeComponent();
            
            // With the exception as binding context, bindings on this page resolve against the
            // exception's members.
            BindingContext = ex;
            ExceptionText = ex.GetExceptionText();
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            // Each tap flips visibility, so true becomes false and the next tap makes it true
            // again.
            ShowError = !ShowError;
        }

        /// <summary>
        /// A new Command is created each time this property is read.
        /// </summary>
        public Command ExitApp_Command => new Command(async () => 
        {
            Application.Current.Quit();
        });
    }
}
