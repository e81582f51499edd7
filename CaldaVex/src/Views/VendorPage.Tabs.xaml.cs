/*
 * Builds the vendor page's three tabs in code and wires every control to the view model through
 * bindings, not event handlers. Each tab is a ContentPage added to the page's Children. The
 * binding paths carry no Source, so they resolve against the binding context each control inherits
 * from the page. Each tab has its own location and vendor pickers, all bound to the same
 * SelectedLocation and SelectedVendor properties. Each tab's content area follows IsValidLocation.
 * The report tab also assigns the _progress and _webView fields.
 */
using Xamarin.Forms;

namespace CaldaVex.Views
{
    /// <summary>
    /// Vendor page
    /// </summary>
    public partial class VendorPage
    {
        #region Layout
        /// <summary>
        /// Builds the report, par level and payment log tabs
        /// </summary>
        private void CreateTabs()
        {
            // Tabs appear in the order they are added. Anything that reads _progress or _webView
            // depends on CreateReportTab having run first, because that is where both fields get
            // their instances.
            Children.Add(CreateReportTab());
            Children.Add(CreateParLevelsTab());
            Children.Add(CreatePaymentLogsTab());
        }

        /// <summary>
        /// Creates the location picker bound to the view model
        /// </summary>
        private static Picker CreateLocationPicker()
        {
            // A new picker is made on every call because a Xamarin.Forms view can have only one
            // parent, so the three tabs cannot share one instance.
            var locationPicker = new Picker();
            // nameof keeps the binding path in step with the view model property if that property
            // is renamed. The path is still resolved by name at run time.
            locationPicker.SetBinding(Picker.ItemsSourceProperty, nameof(VendorPageVM.ListLocationInfo));
            locationPicker.SetBinding(Picker.SelectedItemProperty, nameof(VendorPageVM.SelectedLocation));
            return locationPicker;
        }

        /// <summary>
        /// Creates the vendor picker bound to the view model
        /// </summary>
        private static Picker CreateVendorPicker()
        {
            var vendorPicker = new Picker();
            // Same pattern as the location picker. The items come from ListVendorNames, and the
            // selection is written back to SelectedVendor.
            vendorPicker.SetBinding(Picker.ItemsSourceProperty, nameof(VendorPageVM.ListVendorNames));
            vendorPicker.SetBinding(Picker.SelectedItemProperty, nameof(VendorPageVM.SelectedVendor));
            return vendorPicker;
        }

        /// <summary>
        /// Creates the quantity on hand report tab
        /// </summary>
        private ContentPage CreateReportTab()
        {
            var refreshButton = new Button();
            // The button runs the view model's RefreshQOHCommand. No click handler is attached.
            refreshButton.SetBinding(Button.CommandProperty, nameof(VendorPageVM.RefreshQOHCommand));

            var openExternalButton = new Button();
            openExternalButton.SetBinding(Button.CommandProperty, nameof(VendorPageVM.OpenReportExternal));

            // These assignments replace any earlier _progress and _webView instances, so calling
            // this method twice would leave the fields pointing at the newest tab only.
            _progress = new ProgressBar();
            _webView = new WebView { VerticalOptions = LayoutOptions.FillAndExpand };

            var reportLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { _progress, _webView }
            };
            // While IsValidLocation is false, the progress bar and web view are hidden. The
            // pickers and buttons stay visible, so a valid location can still be chosen.
            reportLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(VendorPageVM.IsValidLocation));
            _webView.SetBinding(WebView.SourceProperty, nameof(VendorPageVM.ReportUrl));
            // The web view's enabled state follows the same flag as its container's visibility.
            _webView.SetBinding(VisualElement.IsEnabledProperty, nameof(VendorPageVM.IsValidLocation));

            return new ContentPage
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        CreateLocationPicker(),
                        CreateVendorPicker(),
                        refreshButton,
                        openExternalButton,
                        reportLayout
                    }
                }
            };
        }

        /// <summary>
        /// Creates the par levels tab
        /// </summary>
        private ContentPage CreateParLevelsTab()
        {
            var refreshButton = new Button();
            refreshButton.SetBinding(Button.CommandProperty, nameof(VendorPageVM.RefreshParLevelsCommand));

            // Rows are drawn by the template returned from LoadDataTemplate.
            var parLevelsList = new ListView { VerticalOptions = LayoutOptions.FillAndExpand, ItemTemplate = LoadDataTemplate() };
            var parLevelsLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { parLevelsList }
            };
            // This uses the same rule as the report tab. The par level list is hidden and disabled
            // until IsValidLocation becomes true.
            parLevelsLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(VendorPageVM.IsValidLocation));
            parLevelsList.SetBinding(ListView.ItemsSourceProperty, nameof(VendorPageVM.ListParLevelDefinitions));
            parLevelsList.SetBinding(VisualElement.IsEnabledProperty, nameof(VendorPageVM.IsValidLocation));

            return new ContentPage
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        CreateLocationPicker(),
                        CreateVendorPicker(),
                        refreshButton,
                        parLevelsLayout
                    }
                }
            };
        }

        /// <summary>
        /// Creates the payment logs tab
        /// </summary>
        private ContentPage CreatePaymentLogsTab()
        {
            var refreshButton = new Button();
            refreshButton.SetBinding(Button.CommandProperty, nameof(VendorPageVM.RefreshPaymentLogsCommand));

            // Payment log rows use their own template from CreatePaymentLogTemplate, not the par
            // level template.
            var paymentLogsList = new ListView { VerticalOptions = LayoutOptions.FillAndExpand, ItemTemplate = CreatePaymentLogTemplate() };
            var paymentLogsLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                Children = { paymentLogsList }
            };
            paymentLogsLayout.SetBinding(VisualElement.IsVisibleProperty, nameof(VendorPageVM.IsValidLocation));
            // The list shows whatever collection ListPaymentLogs currently holds. Visibility and
            // enabled state follow IsValidLocation, as on the other tabs.
            paymentLogsList.SetBinding(ListView.ItemsSourceProperty, nameof(VendorPageVM.ListPaymentLogs));
            paymentLogsList.SetBinding(VisualElement.IsEnabledProperty, nameof(VendorPageVM.IsValidLocation));

            return new ContentPage
            {
                Content = new StackLayout
                {
                    Children =
                    {
                        CreateLocationPicker(),
                        CreateVendorPicker(),
                        refreshButton,
                        paymentLogsLayout
                    }
                }
            };
        }
        #endregion
    }
}
