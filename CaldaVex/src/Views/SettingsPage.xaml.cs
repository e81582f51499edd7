/*
 * Creates the page with a new SettingsPageVM passed to ContentPageBase, then loads its XAML.
 */
using Xamarin.Forms;

namespace CaldaVex.Views
{
    public partial class SettingsPage : ContentPageBase
    {
        public SettingsPage() : base(new SettingsPageVM())
        {
            InitializeComponent();
        }
    }
}
