/*
 * Vendor with an id and a name, plus a product list held through the base class's
 * bindable-property helpers, which are given a fresh empty list as the default.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using CaldaVex.Base;
using CaldaVex.Models;

namespace CaldaVex.Views
{
    public class Vendor : ExtendedBindableObject
    {
        public long VendorId { get; set; }
        public string Name { get; set; }
        public List<GBProduct> LoadedProducts
        {
            get => GetBindableProperty(() => LoadedProducts, new List<GBProduct>());
            set => SetBindableProperty(() => LoadedProducts, value);
        }
    }
}
