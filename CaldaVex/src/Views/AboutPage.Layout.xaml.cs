/*
 * Builds the about page's view tree in code: a three-row grid holding a header with address,
 * action and social buttons, a carousel of blocks with an indicator, and five tiles for other
 * locations. Controls bind to paths on the page's binding context, which must supply LocationInfo,
 * Blocks, OtherLocations and the named commands.
 */
using CaldaVex.Models;
using CaldaVex.Misc;
using Xamarin.Forms;

namespace CaldaVex.Views
{
    public partial class AboutPage : ContentPageBase
    {
        /// <summary>
        /// Both templates are added to Resources before the carousel uses one, and each loader gets
        /// the template, the dictionary and the page as parentValues.
        /// </summary>
        private void InitializeComponent() {
            _basePage = this;

            var primary = (Color)Application.Current.Resources["Primary"];
            var secondary = (Color)Application.Current.Resources["Secondary"];

            var resources = new ResourceDictionary();
            Resources = resources;
            resources.Add("Accent", Color.FromHex("#173536"));
            resources.Add("Base64ToImageSource", new Base64ToImageSource());
            resources.Add("IsStringNullConverter", new IsStringNullConverter());

            var blockLoader = new LocationBlockTemplateLoader();
            var locationBlockTemplate = new DataTemplate(blockLoader.LoadDataTemplate);
            blockLoader.parentValues = new object[] { locationBlockTemplate, resources, this };
            blockLoader.root = this;
            resources.Add("locationBlockTemplate", locationBlockTemplate);

            var infoLoader = new LocationInfoTemplateLoader();
            var locationInfoTemplate = new DataTemplate(infoLoader.LoadDataTemplate);
            infoLoader.parentValues = new object[] { locationInfoTemplate, resources, this };
            infoLoader.root = this;
            resources.Add("locationInfoTemplate", locationInfoTemplate);

            this.SetBinding(Page.TitleProperty, "LocationInfo.AppDisplayName");
            BackgroundColor = primary;

            var rootGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Padding = new Thickness(5, 0, 5, 0)
            };
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(2, GridUnitType.Star) });
            rootGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(.75, GridUnitType.Star) });

            // Header: banner, address, action buttons and social links
            var headerStack = new StackLayout { Orientation = StackOrientation.Vertical };
            Grid.SetRow(headerStack, 0);

            var banner = new Image
            {
                Source = "location_banner.png",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Aspect = Aspect.AspectFill,
                Margin = new Thickness(30, 0, 30, 0)
            };
            headerStack.Children.Add(banner);

            var addressLayout = new AbsoluteLayout { Padding = new Thickness(0, 3, 0, 3) };

            var addressLabel = new Label
            {
                TextColor = secondary,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                Padding = new Thickness(0, 0, 0, 15)
            };
            addressLabel.SetBinding(Label.TextProperty, "LocationInfo.FullAddress");
            AbsoluteLayout.SetLayoutBounds(addressLabel, new Rectangle(0.5, 0, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(addressLabel, AbsoluteLayoutFlags.PositionProportional);
            addressLayout.Children.Add(addressLabel);

            var tagLabel = new Label
            {
                TextColor = secondary,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
            };
            tagLabel.SetBinding(Label.TextProperty, "LocationInfo.Tag");
            AbsoluteLayout.SetLayoutBounds(tagLabel, new Rectangle(0.5, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(tagLabel, AbsoluteLayoutFlags.PositionProportional);
            addressLayout.Children.Add(tagLabel);

            var altLogo = new Image
            {
                Aspect = Aspect.AspectFill,
                WidthRequest = 20
            };
            altLogo.SetBinding(Image.SourceProperty, "LocationInfo.AltLogoFileName");
            AbsoluteLayout.SetLayoutBounds(altLogo, new Rectangle(1, 0.5, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(altLogo, AbsoluteLayoutFlags.PositionProportional);
            addressLayout.Children.Add(altLogo);

            headerStack.Children.Add(addressLayout);

            var actionGrid = new Grid();
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            actionGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var directionsButton = new Button
            {
                VerticalOptions = LayoutOptions.End,
                Text = "DIRECTIONS",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = secondary,
                TextColor = Color.White,
                HeightRequest = 50
            };
            Grid.SetColumn(directionsButton, 0);
            directionsButton.SetBinding(Button.CommandProperty, "NavigateToLocation");
            actionGrid.Children.Add(directionsButton);

            var websiteButton = new Button
            {
                Text = "WEBSITE",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = secondary,
                TextColor = Color.White
            };
            Grid.SetColumn(websiteButton, 1);
            websiteButton.SetBinding(Button.CommandProperty, "OpenWebCommand");
            actionGrid.Children.Add(websiteButton);

            var callButton = new Button
            {
                Text = "CALL",
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Button)),
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = secondary,
                TextColor = Color.White
            };
            Grid.SetColumn(callButton, 2);
            callButton.SetBinding(VisualElement.IsVisibleProperty, "LocationInfo.HasPhone");
            callButton.SetBinding(Button.CommandProperty, "DialLocationPhone");
            actionGrid.Children.Add(callButton);

            headerStack.Children.Add(actionGrid);

            var socialGrid = new Grid();
            socialGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            socialGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            socialGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            socialGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });

            var instagramButton = new ImageButton
            {
                Source = "insta_icon.png",
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.White
            };
            instagramButton.SetBinding(ImageButton.CommandProperty, "LoadInstagram");
            Grid.SetColumn(instagramButton, 0);
            socialGrid.Children.Add(instagramButton);

            var leaflyButton = new ImageButton
            {
                Source = "leafly_icon.png",
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.White
            };
            leaflyButton.SetBinding(ImageButton.CommandProperty, "LoadLeafly");
            Grid.SetColumn(leaflyButton, 1);
            socialGrid.Children.Add(leaflyButton);

            var dutchieButton = new ImageButton
            {
                Source = "dutchie_icon.png",
                Aspect = Aspect.AspectFit,
                Padding = new Thickness(3),
                BackgroundColor = Color.White
            };
            dutchieButton.SetBinding(ImageButton.CommandProperty, "LoadDutchie");
            Grid.SetColumn(dutchieButton, 2);
            socialGrid.Children.Add(dutchieButton);

            headerStack.Children.Add(socialGrid);
            rootGrid.Children.Add(headerStack);

            // Middle: carousel of location blocks
            var carouselStack = new StackLayout
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(carouselStack, 1);

            _blockCarouselView = new CarouselView();
            indicatorView = new IndicatorView();

            _blockCarouselView.SetBinding(ItemsView.ItemsSourceProperty, "Blocks");
            _blockCarouselView.ItemTemplate = locationBlockTemplate;
            _blockCarouselView.IndicatorView = indicatorView;
            _blockCarouselView.BackgroundColor = Color.Transparent;
            _blockCarouselView.PositionChanged += _blockCarouselView_PositionChanged;
            var swipeGesture = new SwipeGestureRecognizer { Direction = SwipeDirection.Left | SwipeDirection.Right };
            swipeGesture.Swiped += SwipeGestureRecognizer_Swiped;
            _blockCarouselView.GestureRecognizers.Add(swipeGesture);
            _blockCarouselView.EmptyView = new Label
            {
                Text = "Loading...",
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.White,
                TextColor = Color.Black
            };
            carouselStack.Children.Add(_blockCarouselView);

            indicatorView.Padding = new Thickness(3);
            AbsoluteLayout.SetLayoutFlags(indicatorView, AbsoluteLayoutFlags.PositionProportional);
            AbsoluteLayout.SetLayoutBounds(indicatorView, new Rectangle(0.5, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            indicatorView.IndicatorColor = Color.LightGray;
            indicatorView.SelectedIndicatorColor = Color.DarkGray;
            indicatorView.HorizontalOptions = LayoutOptions.Center;
            carouselStack.Children.Add(indicatorView);

            rootGrid.Children.Add(carouselStack);

            // Bottom: shortcuts to other locations
            var otherLocationsGrid = new Grid
            {
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            Grid.SetRow(otherLocationsGrid, 2);
            otherLocationsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            otherLocationsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var otherLocationsLabel = new Label
            {
                Text = "CHECK OUT OUR OTHER LOCATIONS!",
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontAttributes = FontAttributes.Bold
            };
            otherLocationsGrid.Children.Add(otherLocationsLabel);

            var locationsGrid = new Grid();
            Grid.SetRow(locationsGrid, 1);
            for (int i = 0; i < 5; i++)
                locationsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            locationsGrid.Children.Add(CreateOtherLocationFrame(0, new Thickness(0, 0, 1, 0), secondary));
            locationsGrid.Children.Add(CreateOtherLocationFrame(1, new Thickness(1, 0, 1, 0), secondary));
            locationsGrid.Children.Add(CreateOtherLocationFrame(2, new Thickness(1, 0, 0, 0), secondary));
            locationsGrid.Children.Add(CreateOtherLocationFrame(3, new Thickness(1, 0, 0, 0), secondary));
            locationsGrid.Children.Add(CreateOtherLocationFrame(4, new Thickness(1, 0, 0, 0), secondary));

            otherLocationsGrid.Children.Add(locationsGrid);
            rootGrid.Children.Add(otherLocationsGrid);

            Content = rootGrid;
        }

        private Frame CreateOtherLocationFrame(int index, Thickness margin, Color background)
        {
            var frame = new Frame
            {
                CornerRadius = 15,
                BackgroundColor = background,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Margin = margin,
                Padding = new Thickness(3)
            };
            Grid.SetColumn(frame, index);

            var layout = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            // Each tile takes one list element as its context; for index 3 the path is
            // "OtherLocations[3]".
            layout.SetBinding(BindableObject.BindingContextProperty, "OtherLocations[" + index + "]");

            var logoButton = new ImageButton
            {
                Aspect = Aspect.AspectFit,
                Margin = new Thickness(1, 0, 1, 10),
                BackgroundColor = Color.Transparent
            };
            logoButton.SetBinding(ImageButton.SourceProperty, "LogoFileName");
            // The tile's context is the location item, so the command comes from the page's own
            // context, and "." passes that item as the parameter.
            logoButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.OpenStoreLocation", source: this));
            logoButton.SetBinding(ImageButton.CommandParameterProperty, ".");
            // With all flags proportional, the logo is centred at 70% of the layout's width and
            // height.
            AbsoluteLayout.SetLayoutBounds(logoButton, new Rectangle(0.5, 0.5, 0.7, 0.7));
            AbsoluteLayout.SetLayoutFlags(logoButton, AbsoluteLayoutFlags.All);
            layout.Children.Add(logoButton);

            var nameLabel = new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label)),
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold
            };
            nameLabel.SetBinding(Label.TextProperty, "AppDisplayName");
            AbsoluteLayout.SetLayoutBounds(nameLabel, new Rectangle(0.5, 1, AbsoluteLayout.AutoSize, AbsoluteLayout.AutoSize));
            AbsoluteLayout.SetLayoutFlags(nameLabel, AbsoluteLayoutFlags.PositionProportional);
            layout.Children.Add(nameLabel);

            frame.Content = layout;
            return frame;
        }
    }
}
