/*
 * Code-behind for a XAML resource dictionary whose constructor loads its markup through the
 * generated InitializeComponent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaldaVex.Resources
{
    public partial class BaseResourceDictionary : ResourceDictionary
    {
        public BaseResourceDictionary()
        {

            InitializeComponent();
        }
    }
}
