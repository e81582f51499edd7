/*
 * Defines a popup page whose content comes entirely from its XAML, compiled ahead of time.
 */
using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoadingViewPopup : PopupPage
    {
        public LoadingViewPopup()
        {
            InitializeComponent();
        }
    }
}
