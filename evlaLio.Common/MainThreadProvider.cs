/*
 * Queues an action on the Android main looper; the action runs later, even when this is called
 * from the main thread.
 */
using System;
using Android.OS;

namespace evlaLio.Common
{
    public static class MainThreadProvider
    {
        public static void InvokeOnMainThread(Action action)
        {
            new Handler(Looper.MainLooper).Post(action);
        }
    }
}
