using CaldaVex.ViewModels;
using Xamarin.Forms;

namespace CaldaVex.Views
{
    public partial class AboutPage : ContentPageBase
    {
        /// <summary>
        /// Builds the store card in code after the base constructor has set the view model as
        /// binding context, so both bindings resolve against it.
        /// </summary>
        public AboutPage()
            : base(new AboutPageViewModel())
        {
            InitializeComponent();

            var logo = new Image()
            {
                Aspect = Aspect.AspectFit,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Bound by name, so the source and label stay empty if the view model has no
            // "LogoFileName" or "Name" property.
            logo.SetBinding(Image.SourceProperty, "LogoFileName");

            var title = new Label { FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)), TextColor = Color.White, HorizontalTextAlignment = TextAlignment.Center, HorizontalOptions = LayoutOptions.CenterAndExpand, FontAttributes = FontAttributes.Bold };
            title.SetBinding(Label.TextProperty, "Name");

            Content = new Frame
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
