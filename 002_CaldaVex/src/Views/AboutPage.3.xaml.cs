using CaldaVex.CallaTix;
using CaldaVex.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaldaVex.Views
{
    public partial class AboutPage : ContentPageBase
    {
        public AboutPage() : base(null)
        {
            InitializeComponent();
            // The loop is never awaited and never ends, so it runs for the page's lifetime.
            _ = AutoLoop();
        }

        private async Task AutoLoop()
        {
            while (true)
            {
                try
                {
                    if (!IsBusy && BindingContext is AboutViewModel aboutViewModel && aboutViewModel.Blocks?.Count > 1)
                    {
                        // Advances one block, wrapping from the last back to the first.
                        if (_blockCarouselView.Position < aboutViewModel.Blocks.Count - 1)
                            _blockCarouselView.Position++;
                        else
                            _blockCarouselView.Position = 0;
                    }
                }
                catch (Exception ex)
                {

                }
                // The delay follows every pass, including skipped or failed ones, so the carousel
                // advances at most once every five seconds.
                await Task.Delay(5000);
            }
        }
    }
}
