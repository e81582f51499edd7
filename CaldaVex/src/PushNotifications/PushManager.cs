/*
 * Buffers incoming push payloads until a handler is registered, then hands them to it. AddPush
 * delivers at once when a handler is set and queues the payload otherwise.
 * RegisterHandlerAndHandleQueue installs the handler, replays the queue and clears it. All shared
 * state sits behind one lock, and handlers run while it is held, so a slow handler delays every
 * other AddPush.
 */
using System;
using System.Collections.Generic;

namespace CaldaVex.PushNotifications
{
    public class PushManager
    {
        public static Action OnPushIdChange = null;
        /// <summary>
        /// Guards the queue and the handler together, so a push cannot slip in between the handler
        /// check and the enqueue.
        /// </summary>
        static object _lockQueueAndHandler = new object();
        static Queue<object> _queuePushItems = new Queue<object>();
        static Action<object> _onPushNotification = null;

        public static void AddPush(object push)
        {
            lock (_lockQueueAndHandler)
            {
                if (_onPushNotification != null)
                {
                    _onPushNotification(push);
                    return;
                }

                _queuePushItems.Enqueue(push);
            }
        }

        /// <summary>
        /// appStateCur is ignored, so this overload behaves exactly like AddPush(object).
        /// </summary>
        public static void AddPush(object obj, ApplicationState appStateCur)
        {
            AddPush(obj);
        }

        public static void RegisterHandlerAndHandleQueue(Action<object> handler)
        {
            lock (_lockQueueAndHandler)
            {
                // Passing null unregisters the handler, after which new pushes are queued again;
                // the old queue is still cleared below.
                _onPushNotification = handler;

                if (handler != null)
                {
                    // Each queued object is cast to PushQueueItem, so an object of another type
                    // throws InvalidCastException here. Because the handler is already set, any
                    // AddPush it makes goes straight back to the handler and the queue does not
                    // change during the loop.
                    foreach (PushQueueItem item in _queuePushItems)
                    {
                        _onPushNotification(item);
                    }
                }

                // Runs even when the handler is null, which throws away the queued pushes. The
                // nested lock takes the same monitor on the same thread, so it does not deadlock.
                ClearQueue();
            }
        }

        public static void ClearQueue()
        {
            lock (_lockQueueAndHandler)
            {
                _queuePushItems.Clear();
            }
        }

    }
}
