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
        /// async void so the page event can await the view model; exceptions from OnAppearing are
        /// not caught here.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            if (ViewModel != null)
            {
                 // IsBusy stays true if OnAppearing throws, because the reset is not in a finally
                 // block.
                 ViewModel.IsBusy = true;
                 await ViewModel.AppearingCommand.ExecuteAsync();
                 ViewModel.IsBusy = false;
              
            }
        }
    }
}
