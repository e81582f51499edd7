/*
 * Code-behind for a page that binds an AboutViewModel built from a LocationInfo and advances its
 * block carousel on a timer. A loop started in the constructor waits six seconds per step and then
 * moves to the next block, wrapping past the last one. The swipe handler clears a shared flag,
 * which ends the loop after its current step.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using CaldaVex.Models;
using CaldaVex.Extensions;
using Xamarin.Forms.PlatformConfiguration;

namespace CaldaVex.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPageBase
    {
        /// <summary>
        /// This flag is read by the background loop and cleared by a swipe. Nothing here sets it
        /// back to true, so auto-advance stays off for the page's lifetime.
        /// </summary>
        private bool _doAutoIncrement = true;

        private AboutPage _basePage;
        private CarouselView _blockCarouselView;
        private IndicatorView indicatorView;

        public AboutPage(LocationInfo info) : base(new ViewModels.AboutViewModel(info))
        {
            InitializeComponent();

            TaskEx.FireAndForget(async () =>
            {
                while (_doAutoIncrement)
                {
                    // While the app sleeps or the page is hidden, the loop checks again every
                    // three seconds without moving the carousel.
                    if (App.IsSleep || !IsVisible)
                    {
                        await Task.Delay(3000);
                        continue;
                    }

                    await IncrementBlockCarouselView();
                }
            });
        }

        private async Task IncrementBlockCarouselView()
        {
            await Task.Delay(6000);
            RefreshSelectPosition(_blockCarouselView.Position + 1);
        }

        /// <summary>
        /// Moves the carousel to the given block; a position past the last block wraps to the
        /// first.
        /// </summary>
        private void RefreshSelectPosition(int position)
        {
            // A missing view model or block list counts as zero, and the early return also avoids
            // a modulo by zero.
            var count = (BindingContext as ViewModels.AboutViewModel)?.Blocks?.Count ?? 0;
            if (count == 0)
                return;

            // For example, with 4 blocks at position 3, the caller passes 4, and 4 % 4 gives 0.
            // The position is set on the main thread because the timer loop runs in the
            // background.
            Device.BeginInvokeOnMainThread(() => _blockCarouselView.Position = position % count);
        }

        private void SwipeGestureRecognizer_Swiped(object sender, SwipedEventArgs e)
        {
            _doAutoIncrement = false;
        }

        private void _blockCarouselView_PositionChanged(object sender, PositionChangedEventArgs e)
        {
        }
    }
}
