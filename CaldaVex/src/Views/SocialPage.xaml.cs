/*
 * Shows a page whose progress bar appears when the web view starts a navigation and hides when it
 * finishes, bound to a view model with a Title and an IsValidLocation flag. On appearing, the page
 * sets that flag to true in a fire-and-forget task, then animates the bar linearly toward 0.9 over
 * four seconds.
 */
using System;
using CaldaVex.Base;
using CaldaVex.Extensions;
using Xamarin.Forms;

namespace CaldaVex.Views
{
    public partial class SocialPage : ContentPageBase
    {
        public SocialPage() : base(new SocialPageViewModel())
        {
            InitializeComponent();
        }

        public void StartLoadingPage()
        {
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            TaskEx.FireAndForget(async () =>
            {
                (BindingContext as SocialPageViewModel).IsValidLocation = true;
            });

            // The bar stops at 0.9 of full width; only the Navigated handler removes it.
            await _progress.ProgressTo(0.9, 4000, Easing.Linear);
        }

        void _webView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            _progress.IsVisible = false;
        }

        void _webView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            _progress.IsVisible = true;
        }
    }

    public class SocialPageViewModel : ViewModelBase
    {
        public bool IsValidLocation
        {
            // Reads as false until a value has been set.
            get => GetBindableProperty(() => IsValidLocation, false);
            set => SetBindableProperty(() => IsValidLocation, value);
        }

        public SocialPageViewModel()
        {
            Title = "Social";
        }
    }
}
