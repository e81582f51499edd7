/*
 * Displays a fixed remote web page in a web view, with a view model that only supplies the page
 * title.
 */
using CaldaVex.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaldaVex.Views
{
    public partial class HotDropsPage : ContentPageBase
    {
        public HotDropsPage()
            : base(new HotDropsPageViewModel())
        {
            InitializeComponent();
            // Set after InitializeComponent, which creates the named _webView element.
            _webView.Source = "https://vendor-board.example/drop-wall/dispensary";
        }
    }

    public class HotDropsPageViewModel : ViewModelBase
    {
        public HotDropsPageViewModel()
        {
            Title = "Drops";
        }
    }
}
