/*
 * A compiled XAML page that hands a new wallet view model to its base, then loads its markup.
 */
using CaldaVex.Base;
using CaldaVex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WalletPage : ContentPageBase
    {
        public WalletPage() : base(new WalletViewModel())
        {
            // This runs after the base constructor has received the view model.
            InitializeComponent();
        }
    }
}
