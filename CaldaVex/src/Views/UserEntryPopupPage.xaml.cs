/*
 * Shows a popup that asks the user for one line of text. OK reads the entry's text, closes the
 * popup and passes the text to the caller's callback. Cancel closes it and runs the optional
 * cancel callback. The page is its own binding context, so the XAML binds to these properties.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Extensions;

namespace CaldaVex.Views
{    
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserEntryPopupPage : PopupPage
    {
        public string Message { get; set; }
        public string Placeholder { get; set; }
        public Command OkCommand { get; set; }
        public Command CancelCommand { get; set; }

        public UserEntryPopupPage(string message, Action<string> onOkClick, Action onCancelClick = null, string placeholder = "Enter your response here")
        {
            InitializeComponent();

            Message = message;
            
            OkCommand = new Command(() =>
            {
                // The text is read before the popup starts closing, since PopPopupAsync isn't
                // awaited and the callback may run while the close is still underway.
                var response = entry.Text;
                Navigation.PopPopupAsync();
                // onOkClick is required here: a null value throws when OK is pressed.
                onOkClick.Invoke(response);
            });
            CancelCommand = new Command(() =>
            {
                Navigation.PopPopupAsync();
                // The null-conditional call is needed because onCancelClick defaults to null.
                onCancelClick?.Invoke();
            });

            // Bindings are read when BindingContext is set and these properties raise no change
            // notification, so every one of them is assigned before it.
            Placeholder = placeholder;
            BindingContext = this;
        }
    }
}
