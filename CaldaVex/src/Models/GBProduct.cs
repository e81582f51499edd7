/*
 * Plain data holder with snake_case property names and no logic. sell_price and quantity are whole
 * ints, flower_type and concentrate_type are nullable ints, tags starts null rather than empty,
 * and metadata is an untyped object.
 */
using System.Collections.Generic;

namespace CaldaVex.Models
{
    public class GBProduct
    {
        public string id { get; set; }
        public string name { get; set; }
        public int sell_price { get; set; }
        public bool collect_excise_tax { get; set; }
        public int quantity { get; set; }
        public string vendor { get; set; }
        public bool active { get; set; }
        public string latest_sku { get; set; }
        public List<string> tags { get; set; }
        public string description { get; set; }
        public string internal_notes { get; set; }
        /// <summary>
        /// Typed as object, so its runtime type has to be checked before use.
        /// </summary>
        public object metadata { get; set; }
        public string test_results_thc { get; set; }
        public string test_results_cbd { get; set; }
        public int? flower_type { get; set; }
        public int? concentrate_type { get; set; }
        public string category_id { get; set; }
        public string brand_id { get; set;}
        public string strain_id { get; set; }
        public string product_type_id { get; set; }
    }
}
