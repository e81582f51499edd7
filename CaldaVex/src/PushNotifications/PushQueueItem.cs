/*
 * Plain payload with the same six fields as Discount; PushManager.RegisterHandlerAndHandleQueue
 * casts each queued push to this type.
 */
using System;

namespace CaldaVex.PushNotifications
{
    public class PushQueueItem
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Guid { get; set; }
        public double Value { get; set; }
        public DateTime DateTimeProcessed { get; set; }
        public DateTime DateTimeExpired { get; set; }
    }
}
