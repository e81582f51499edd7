/*
 * Advances the About page's block carousel every five seconds while the page is visible, wrapping
 * to the first block after the last. The constructor's handlers start the loop with a new
 * cancellation source and cancel it again.
 */
using CaldaVex.CallaTix;
using CaldaVex.ViewModels;
using System;
using System.Threading;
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
            // The loop runs while the page is shown: each appearing starts it and the next
            // disappearing ends it.
            Appearing += (s, e) => { _autoLoop = new CancellationTokenSource(); _ = AutoLoop(); };
            Disappearing += (s, e) => _autoLoop?.Cancel();
        }

        private CancellationTokenSource _autoLoop;

        private async Task AutoLoop()
        {
            // Reading the token once ties this run to its own source, so a later appearing's new
            // source leaves this loop stopped.
            var token = _autoLoop.Token;
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // A null Blocks list makes the comparison false, so nothing moves.
                    if (!IsBusy && BindingContext is AboutViewModel aboutViewModel && aboutViewModel.Blocks?.Count > 1)
                    {
                        // With three blocks, position steps 0, 1, 2, then wraps to 0.
                        if (_blockCarouselView.Position < aboutViewModel.Blocks.Count - 1)
                            _blockCarouselView.Position++;
                        else
                            _blockCarouselView.Position = 0;
                    }
                }
                catch (Exception)
                {

                }
                // The delay ignores the token, so the loop ends up to five seconds after
                // cancelling.
                await Task.Delay(5000);
            }
        }
    }
}
