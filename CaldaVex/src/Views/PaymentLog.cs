/*
 * Record of one payment against an optional invoice: balances before and after, a note, location
 * and employee numbers, and a creation time.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel.DataAnnotations.Schema;

using CaldaVex.Base;

namespace CaldaVex.Views
{
    public class PaymentLog : ExtendedBindableObject
    {
        public long PaymentLogId { get; set; }
        public decimal StartingBalance { get; set; }

        public decimal EndingBalance { get; set; }

        public string Note { get; set; }

        public long? InvoiceId { get; set; }

        public long InventoryLocationNum { get; set; }

        public long InventoryEmployeeNum { get; set; }

        public DateTime DateCreated { get; set; }

        public virtual Invoice Invoice { get; set; }

        [NotMapped]
        public decimal AmountApplied
        {
            // Not stored, only derived as the drop in balance; for example, a starting balance of
            // 150.00 and an ending balance of 100.00 give 50.00 applied.
            get => StartingBalance - EndingBalance;
        }
    }
}
