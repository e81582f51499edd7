/*
 * Picks the row template for a popup message list: plain strings get StringTemplate and
 * RowColorLogic entries get RowColorTemplate.
 */
using CaldaVex.Views;
using Xamarin.Forms;

namespace CaldaVex.Views
{
    public class MessageTemplateSelector : DataTemplateSelector
    {
        public DataTemplate StringTemplate { get; set; }
        public DataTemplate RowColorTemplate { get; set; }

        /// <summary>
        /// Any other item type, including null, gets no template.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is string)
            {
                return StringTemplate;
            }
            else if (item is RowColorLogic)
            {
                return RowColorTemplate;
            }
            else
                return null;
        }
    }
}
