/*
 * Builds, in code rather than XAML, the view tree for one location block: an AbsoluteLayout with a
 * memory-cached image filling it and a scrolling grid of title and body labels stacked on top. The
 * nested loader's LoadDataTemplate hands out the result of the static builder, and every control
 * binds by property name to the BindingContext it is given.
 */
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using CaldaVex.CallaTix;
using Xamarin.Forms;

namespace CaldaVex.Views {
    public partial class AboutPage : ContentPageBase {
        internal class LocationBlockTemplateLoader {
            public object[] parentValues;
            public AboutPage root;

            /// <summary>
            /// Each call builds new controls, so no view instance is shared between uses of the
            /// template.
            /// </summary>
            public object LoadDataTemplate() => LoadLocationBlockTemplate();
        }

        private static object LoadLocationBlockTemplate() {
            var container = new AbsoluteLayout {
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };

            var image = new CachedImage {
                CacheType = CacheType.Memory,
                FadeAnimationForCachedImages = false,
                Aspect = Aspect.AspectFit
            };
            // nameof keeps the binding path matching the LocationBlock property name.
            image.SetBinding(CachedImage.SourceProperty, nameof(LocationBlock.ImageUrl));
            // With the All flag these values are proportional: width and height 1.0 fill the
            // parent, and x of 1.0 places the child at (parentWidth − childWidth) × 1, which is 0
            // when it fills, so the image covers the whole layout.
            AbsoluteLayout.SetLayoutBounds(image, new Rectangle(1.0, 1.0, 1.0, 1.0));
            AbsoluteLayout.SetLayoutFlags(image, AbsoluteLayoutFlags.All);
            container.Children.Add(image);

            var scroll = new ScrollView {
                Padding = new Thickness(0.0, 15.0, 0.0, 0.0)
            };
            AbsoluteLayout.SetLayoutBounds(scroll, new Rectangle(1.0, 1.0, 1.0, 1.0));
            AbsoluteLayout.SetLayoutFlags(scroll, AbsoluteLayoutFlags.All);

            var grid = new Grid();
            // The Auto row fits the title; the star row gives the body the remaining height.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var titleLabel = new Label {
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Black,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10.0)
            };
            titleLabel.SetBinding(Label.TextProperty, nameof(LocationBlock.Title));
            // No Grid.SetRow is called here, so the title stays in row 0.
            grid.Children.Add(titleLabel);

            var bodyLabel = new Label {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(10.0)
            };
            bodyLabel.SetBinding(Label.TextProperty, nameof(LocationBlock.Body));
            Grid.SetRow(bodyLabel, 1);
            grid.Children.Add(bodyLabel);

            scroll.Content = grid;
            // Added after the image, the scroll view draws over it, so the text sits on the image.
            container.Children.Add(scroll);
            return container;
        }
    }
}
