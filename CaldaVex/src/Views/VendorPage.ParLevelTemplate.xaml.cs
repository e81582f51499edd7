/*
 * Builds the row template for a list of par-level items on the vendor page. Each cell is a two-row
 * grid: the item description runs across the top, its min, max and max-strains values sit below
 * it, and an icon button on the right spans both rows. The text fields bind to the row item. The
 * button's command binds through the page's own binding context, and the row item is passed as its
 * parameter.
 */
using CaldaVex.Models;
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaldaVex.Views
{
	public partial class VendorPage : TabbedPageBase
	{
		/// <summary>
		/// The template runs its factory once for each cell it creates, so every row gets its own
		/// grid, labels and recognizer.
		/// </summary>
		private DataTemplate LoadDataTemplate()
		{
			return new DataTemplate(() =>
			{
				// The three equal star columns hold the min, max and max-strains pairs. The fixed
				// 50-unit fourth column reserves room for the button, so the value columns split
				// only the remaining width.
				var grid = new Grid()
				{
					HorizontalOptions = LayoutOptions.FillAndExpand,
					ColumnDefinitions = {
						new ColumnDefinition{Width=GridLength.Star},
						new ColumnDefinition{Width=GridLength.Star},
						new ColumnDefinition{Width=GridLength.Star},
						new ColumnDefinition{Width=new GridLength(50)}},
					RowDefinitions = { new RowDefinition { Height=GridLength.Auto }, new RowDefinition { Height = GridLength.Auto } }
				};

				var descriptionLabel = new Label
				{
					FontSize = (Device.GetNamedSize(NamedSize.Small, typeof(Label))),
					HorizontalTextAlignment = TextAlignment.Start,
					TextColor = Color.Black,
					VerticalOptions = LayoutOptions.CenterAndExpand
				};
				Grid.SetColumn(descriptionLabel, 0);
				// Spanning all four columns gives long descriptions the full row width. Because
				// the button also occupies column 3 of row 0 and is added later, it sits over the
				// right end of the description.
				Grid.SetColumnSpan(descriptionLabel, 4);
				Grid.SetRow(descriptionLabel, 0);
				descriptionLabel.SetBinding(Label.TextProperty, new Binding("Description"));
				// Each cell gets a new recognizer. Its Tapped handler receives the tapped label as
				// sender, and that label's BindingContext is the row's item.
				var recognizer = new TapGestureRecognizer();
				recognizer.Tapped += TapGestureRecognizer_Tapped;
				descriptionLabel.GestureRecognizers.Add(recognizer);

				grid.Children.Add(descriptionLabel);

				var minValue = new Label { FontSize = (Device.GetNamedSize(NamedSize.Small, typeof(Label))), HorizontalTextAlignment = TextAlignment.Start, TextColor = Color.Black, VerticalOptions = LayoutOptions.CenterAndExpand };
				minValue.SetBinding(Label.TextProperty, new Binding("MinAmount"));
				var minLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Children = {
						new Label { Text = "Min: ", FontSize = (Device.GetNamedSize(NamedSize.Small, typeof(Label))), HorizontalTextAlignment = TextAlignment.Start, TextColor = Color.Black, VerticalOptions = LayoutOptions.CenterAndExpand },
						minValue }
				};
				Grid.SetColumn(minLayout, 0);
				Grid.SetRow(minLayout, 1);

				grid.Children.Add(minLayout);

				var maxValue = new Label { FontSize = (Device.GetNamedSize(NamedSize.Small, typeof(Label))), HorizontalTextAlignment = TextAlignment.Start, TextColor = Color.Black, VerticalOptions = LayoutOptions.CenterAndExpand };
				maxValue.SetBinding(Label.TextProperty, new Binding("MaxAmount"));
				var maxLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Children = {
						new Label { Text = "Max: ", FontSize = (Device.GetNamedSize(NamedSize.Small, typeof(Label))), HorizontalTextAlignment = TextAlignment.Start, TextColor = Color.Black, VerticalOptions = LayoutOptions.CenterAndExpand },
						maxValue }
				};
				Grid.SetColumn(maxLayout, 1);
				Grid.SetRow(maxLayout, 1);

				grid.Children.Add(maxLayout);

				var invValue = new Label { FontSize = (Device.GetNamedSize(NamedSize.Small, typeof(Label))), HorizontalTextAlignment = TextAlignment.Start, TextColor = Color.Black, VerticalOptions = LayoutOptions.CenterAndExpand };
				invValue.SetBinding(Label.TextProperty, new Binding("MaxInventory"));
				var invLayout = new StackLayout
				{
					Orientation = StackOrientation.Horizontal,
					Children = {
						new Label { Text = "Max Strains: ", FontSize = (Device.GetNamedSize(NamedSize.Small, typeof(Label))), HorizontalTextAlignment = TextAlignment.Start, TextColor = Color.Black, VerticalOptions = LayoutOptions.CenterAndExpand },
						invValue }
				};
				Grid.SetColumn(invLayout, 2);
				Grid.SetRow(invLayout, 1);

				grid.Children.Add(invLayout);

				var viewProductButton = new ImageButton
				{
					Source = "icon_about.png",
					BackgroundColor = Color.Transparent,
					Margin = new Thickness(3),
					Triggers = { new DataTrigger(typeof(ImageButton)) {
							// When the item's ProductsNeedAttention matches "True", the button's
							// background turns red. Otherwise it stays transparent.
							Binding = new Binding("ProductsNeedAttention"),
							Value = "True",
							Setters = { new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Red } }
						} }
				};
				Grid.SetColumn(viewProductButton, 3);
				Grid.SetRowSpan(viewProductButton, 2);
				Grid.SetRow(viewProductButton, 0);
				// Setting the source to the page makes the path resolve against the page's binding
				// context rather than the row item, which is the cell's own context.
				viewProductButton.SetBinding(ImageButton.CommandProperty, new Binding("BindingContext.ViewProducts", source: this));
				// The "." path passes the whole row item as the parameter, so the command knows
				// which item was pressed.
				viewProductButton.SetBinding(ImageButton.CommandParameterProperty, new Binding("."));

				grid.Children.Add(viewProductButton);

				return new ViewCell
				{
					View = grid
				};
			});
		}
	}
}
