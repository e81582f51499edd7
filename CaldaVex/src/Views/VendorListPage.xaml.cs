using Xamarin.Forms.Xaml;

namespace CaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VendorListPage : ContentPageBase
    {
        /// <summary>
        /// Compiled XAML bindings assume VendorListVm; a tap on a vendor shows its products.
        /// </summary>
        public VendorListPage() : base(new VendorListVm())
        {
            InitializeComponent();
        }
    }
}
