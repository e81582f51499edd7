using Xamarin.Forms;

namespace CaldaVex.Views
{
    public partial class AboutPage : ContentPageBase
    {
        /// <summary>
        /// Builds the store card of one location in code; the LocationInfo is the card's binding
        /// context, so both bindings resolve against it.
        /// </summary>
        internal class LocationInfoTemplateLoader
        {
            public object[] parentValues;
            public AboutPage root;

            public object LoadDataTemplate()
            {
                var logo = new Image()
                {
                    Aspect = Aspect.AspectFit,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Bound by name, so the source and label stay empty if the item has no
                // "LogoFileName" or "Name" property.
                logo.SetBinding(Image.SourceProperty, "LogoFileName");

                var title = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.CenterAndExpand, FontAttributes = FontAttributes.Bold };
                title.SetBinding(Label.TextProperty, "Name");

                return new Frame
                {
                    CornerRadius = 20,
                    Content = new StackLayout
                    {
                        HorizontalOptions = LayoutOptions.CenterAndExpand,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Children = {
                            logo,
                            title
                        }
                    },
                    BackgroundColor = (Color) Application.Current.Resources["Secondary"],
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
            }
        }
    }
}
