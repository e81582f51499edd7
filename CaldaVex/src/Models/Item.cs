/*
 * Plain model of three strings; ItemsToHeightConverter counts the items in lists of it.
 */
namespace CaldaVex.Models
{
    public class Item
    {
        public string Id { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
    }
}
