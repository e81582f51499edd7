/*
 * Declares a compiled-XAML page that hands a new RaffleEntryVM to ContentPageBase, then loads its
 * markup.
 */
using CaldaVex.Base;
using Xamarin.Forms.Xaml;

namespace CaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RaffleEntriesPage : ContentPageBase
    {
        public RaffleEntriesPage() : base(new RaffleEntryVM())
        {
            // Runs after the base constructor, so the view model already exists before the XAML
            // loads.
            InitializeComponent();
        }
    }
}
