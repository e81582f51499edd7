/*
 * SQLite-net row whose ID is an auto-incremented primary key assigned by SQLite on insert. The
 * string fields start empty instead of null. It has the same six data fields as PushQueueItem.
 */
using SQLite;
using System;

namespace CaldaVex.Models
{
    public class Discount
    {
        [PrimaryKey]
        [AutoIncrement]
        public long ID { get; set; }
        public string Title { get; set; } = "";
        public string Description { get; set; } = "";
        public DateTime DateTimeProcessed { get; set; }
        public DateTime DateTimeExpired { get; set; }
        public string Guid { get; set; } = "";
        public double Value { get; set; } = 0.0;
    }
}
