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
