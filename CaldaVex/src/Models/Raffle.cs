/*
 * Entries and Location have no initializer and stay null until assigned, and both are virtual, so
 * a mapping layer can override them.
 */
using System;
using System.Collections.Generic;

namespace CaldaVex.Models
{
    public class Raffle
    {
        public long RaffleId { get; set; }
        public long LocationId { get; set; }
        public string Title { get; set; }
        public DateTime LastRefresh { get; set; }
        public string EmailNotification { get; set; }
        public virtual List<RaffleEntry> Entries { get; set; }
        public virtual Location Location { get; set; }

    }
}
