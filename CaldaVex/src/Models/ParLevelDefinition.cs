/*
 * Holds three int limits keyed by location, vendor and product type ids. [NotMapped] tells mappers
 * that honour System.ComponentModel.DataAnnotations.Schema to leave ProductsNeedAttention and
 * ProductTypeName out of storage. Location is virtual, so such a mapper can override it.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace CaldaVex.Models
{
    public class ParLevelDefinition
    {
        public long ParLevelDefinitionId { get; set; }
        public long LocationId { get; set; }
        public long VendorId {get; set;}
        public string ProductTypeId { get; set; }
        public string Description { get; set; }
        public int MinAmount { get; set; }
        public int MaxAmount { get; set; }
        public int MaxInventory { get; set; }
        public virtual Location Location { get; set; }

        [NotMapped]
        public bool ProductsNeedAttention { get; set; }

        [NotMapped]
        public string ProductTypeName { get; set; }


    }
}
