/*
 * Builds the row template for a payment log list, with each row being a three-column grid showing
 * the date, the invoice description and the applied amount. Each label gets the same styling from
 * a shared factory method and is bound to the row's item.
 */
using Rg.Plugins.Popup.Extensions;
using CaldaVex.Models;
using CaldaVex.Resources;
using CaldaVex.Services;
using CaldaVex.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CaldaVex.Views
{
    public partial class VendorPage : TabbedPageBase
    {
        private DataTemplate CreatePaymentLogTemplate()
        {
            // The factory lambda runs once for each cell created, so every row gets its own grid
            // and labels.
            return new DataTemplate(() =>
            {
                var grid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand };
                // Three star columns split the width equally, so a width of 300 gives each column
                // 100.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var dateLabel = CreatePaymentLogLabel();
                dateLabel.SetBinding(Label.TextProperty, new Binding(nameof(PaymentLog.DateCreated)));
                Grid.SetColumn(dateLabel, 0);
                grid.Children.Add(dateLabel);

                var descriptionLabel = CreatePaymentLogLabel();
                // The dotted path reads Description from the item's Invoice property.
                descriptionLabel.SetBinding(Label.TextProperty, new Binding("Invoice.Description"));
                Grid.SetColumn(descriptionLabel, 1);
                grid.Children.Add(descriptionLabel);

                var amountLabel = CreatePaymentLogLabel();
                // The "{0:C}" format uses the current culture's currency, so 12.5 shows as $12.50
                // under en-US.
                amountLabel.SetBinding(Label.TextProperty, new Binding(nameof(PaymentLog.AmountApplied), BindingMode.OneWay, stringFormat: "{0:C}"));
                Grid.SetColumn(amountLabel, 2);
                grid.Children.Add(amountLabel);

                return new ViewCell
                {
                    Height = 100d,
                    View = grid
                };
            });
        }

        /// <summary>
        /// Returns a new label on each call, so no view is shared between cells.
        /// </summary>
        private static Label CreatePaymentLogLabel()
        {
            return new Label
            {
                FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Start,
                TextColor = Color.Black,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
        }
    }
}
