using CaldaVex.Resources;
using Xamarin.Forms.Xaml;
using CaldaVex.Behaviors;
using Xamarin.Forms;

namespace CaldaVex.Views
{
 [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContentPageBase : ContentPage
    {

        public CaldaVex.Base.ViewModelBase ViewModel;
        public ContentPageBase(CaldaVex.Base.ViewModelBase vm)
        {
           
            InitializeComponent();
            Resources.Add(new BaseResourceDictionary());

            ViewModel = vm;
            BindingContext =ViewModel;
            Padding = 3;
            
            
        }

        /// <summary>
        /// async void so the page event can await the view model; exceptions from OnAppearing go
        /// to ExceptionCore.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (ViewModel != null)
            {
                 // IsBusy is reset in a finally block, so it does not stay true if OnAppearing
                 // throws.
                 ViewModel.IsBusy = true;
                 try
                 {
                     await ViewModel.AppearingCommand.ExecuteAsync();
                 }
                 catch (System.Exception ex)
                 {
                     CaldaVex.Base.ExceptionCore.SubmitUnhandledException?.Invoke(ex, true);
                 }
                 finally
                 {
                     ViewModel.IsBusy = false;
                 }
              
            }
        }
    }
}
