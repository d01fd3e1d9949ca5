/*
 * Raises an event only when it has subscribers and routes the call through
 * MainThreadProvider.InvokeOnMainThread.
 */
using System;

namespace evlaLio.Common
{
    public static class EventHandlerExtensions
    {
        public static void SafeInvoke<T>(this EventHandler<T> e, object sender, T ea) where T : EventArgs
        {
            if (e != null)
            {
                // The lambda captures the delegate as it was at this call, so later subscribe or
                // unsubscribe calls don't change who receives this event.
                MainThreadProvider.InvokeOnMainThread(() => e(sender, ea));
            }
        }

        public static void SafeInvoke(this EventHandler e, object sender, EventArgs ea)
        {
            if (e != null)
            {
                MainThreadProvider.InvokeOnMainThread(() => e(sender, ea));
            }
        }
    }
}
