/*
 * Code-behind for a page whose XAML layout is compiled ahead of time; construction only loads that
 * layout.
 */
using CaldaVex.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaldaVex
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShellInvalidLocation : ContentPage
    {
        public AppShellInvalidLocation()
        {
            InitializeComponent();
        }
    }
}
