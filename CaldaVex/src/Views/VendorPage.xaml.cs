/*
 * Code-behind for a tabbed vendor page bound to a VendorPageVM. The constructor assigns list
 * templates and flags the view model's location as valid. Tab appearance and refresh events
 * forward to the view model's refresh and report methods. Web view navigation events drive a
 * progress bar. Tapping a label copies its text.
 */
using System;
using System.Linq;
using CaldaVex.Base;
using CaldaVex.Extensions;
using CaldaVex.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VendorPage : TabbedPageBase
    {
        public VendorPage():base(new VendorPageVM())
        {
                InitializeComponent();
            _parLevelsList.ItemTemplate = LoadDataTemplate();
            _paymentLogsList.ItemTemplate = CreatePaymentLogTemplate();

            TaskEx.FireAndForget(async () =>
            {
                (BindingContext as VendorPageVM).IsValidLocation = true;
            });
        }

        private void _webView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            _progress.IsVisible = false;
        }

        private void _webView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            _progress.Progress = 0;
            // The bar is shown only on iOS; on other platforms it stays hidden while the page
            // loads.
            _progress.IsVisible = Device.RuntimePlatform == Device.iOS;
            // Animates linearly to 0.9 over 15000 ms, so the bar never fills before Navigated
            // hides it.
            _progress.ProgressTo(0.9, 15000,Easing.Linear); //ios progress bug, need to increment somehow
        }

        private void ParLevelsPage_Refresh(object sender, EventArgs e)
        {
            if (BindingContext is VendorPageVM vm)
            {
                // && binds tighter than ||, so this returns before the view model has appeared, or
                // when a tab page sends the event and the list is already loaded; any other
                // sender, such as a pull-to-refresh, still reloads.
                if (!vm.HasAppeared || sender is TemplatedPage && vm.ListParLevelDefinitions != null)   //when changing tabs you dont want to msg from sender after its loaded once
                    return;
                TaskEx.FireAndForget(async () =>
                {
                    await vm.RefreshParLevels();
                });
            }
        }
        
        private void PaymentLogsPage_Refresh(object sender, EventArgs e)
        {
            if (BindingContext is VendorPageVM vm)
            {
                // Same guard as the par level tab, checked against the payment log list.
                if (!vm.HasAppeared || sender is TemplatedPage && vm.ListPaymentLogs != null)   //when changing tabs you dont want to msg from sender after its loaded once
                    return;
                TaskEx.FireAndForget(async () =>
                {
                    await vm.RefreshPaymentLogs();
                });
            }
        }
        
        private void PaymentReport_Appearing(object sender, EventArgs e)
        {
            if (BindingContext is VendorPageVM viewModel)
            {
                viewModel.TryRetrieveReport();
            }
        }
        private void SelectedVendor_Changed(object sender, EventArgs e)
        {
            if (BindingContext is VendorPageVM viewModel)
            {
                // Also retries the report when the selected vendor changes.
                viewModel.TryRetrieveReport();
            }
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            if (sender is Label label)
            {
                // The copy is not awaited, so the toast is shown without waiting for it to finish.
                Clipboard.SetTextAsync(label.Text);
                Injection.Resolve<IToast>().ShowToastSuccess("Copied to clipboard", ToastLength.Short);
            }
        }
    }
}
