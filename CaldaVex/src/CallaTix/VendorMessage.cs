using System;

namespace CaldaVex.CallaTix
{
    /// <summary>
    /// A message the shop left for a vendor at one store.
    /// </summary>
    public class VendorMessage
    {
        public string Message { get; set; }
        public DateTime Date { get; set; }
    }
}
