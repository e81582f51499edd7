using System.Collections.Generic;

namespace CaldaVex.Models
{
    /// <summary>
    /// The carts held for this session, keyed by store, product and variant.
    /// </summary>
    public static class ShoppingCart
    {
        private static readonly Dictionary<(string, int, int), int?> _carts = new Dictionary<(string, int, int), int?>();

        public static Dictionary<(string, int, int), int?> GetShoppingCarts()
        {
            return _carts;
        }
    }
}
