/*
 * Data shape for an invoice: an id, description, balance, tag and guid strings, a location number,
 * and an optional vendor key with its navigation property.
 */
using System;
using System.Linq.Expressions;
using CaldaVex.Base;

namespace CaldaVex.Views
{
    public class Invoice : ExtendedBindableObject
    {
        public long InvoiceId { get; set; }

        public string Description { get; set; }

        public decimal Balance { get; set; }

        public string Tag { get; set; }

        public string Guid { get; set; }

        public long InventoryLocationNum { get; set; }

        public long? VendorId { get; set; }

        public virtual Vendor Vendor { get; set; }
    }
}
