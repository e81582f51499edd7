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
            get => StartingBalance - EndingBalance;
        }
    }
}
