/*
 * Serves as a tabbed page that adds a shared resource dictionary to its resources, uses the given
 * view model as its binding context and pads itself by 3. Each time it appears, if a view model is
 * set, it runs that view model's appearing command asynchronously inside a busy flag.
 */
using System;
using CaldaVex.Base;
using CaldaVex.Resources;
using Xamarin.Forms;
using System.Net.Http;
using Newtonsoft.Json;
using CaldaVex.Extensions;
using System.Net.Http.Headers;
using Xamarin.Forms.Xaml;

namespace CaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TabbedPageBase : TabbedPage
    {
        public ViewModelBase ViewModel;

        public TabbedPageBase(ViewModelBase vm)
        {
            InitializeComponent();

            Resources.Add(new BaseResourceDictionary());

            ViewModel = vm;
            BindingContext = ViewModel;
            Padding = 3;
        }

        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // A null view model skips the busy flag and the appearing command entirely.
            if (ViewModel != null)
            {
                // IsBusy stays true until the view model's OnAppearing completes; a failure goes
                // to ExceptionCore and IsBusy is reset all the same.
                ViewModel.IsBusy = true;
                try
                {
                    await ViewModel.AppearingCommand.ExecuteAsync();
                }
                catch (Exception ex)
                {
                    // The null-conditional call means nothing is reported when no handler is
                    // assigned, and the exception is not rethrown.
                    ExceptionCore.SubmitUnhandledException?.Invoke(ex, true);
                }
                finally
                {
                    ViewModel.IsBusy = false;
                }
            }
        }
    }
}
