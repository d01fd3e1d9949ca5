/*
 * Slider event data: an int value plus a last-touch flag.
 */
using System;

namespace AndroidApp.CustomEventArgs
{
    public class SlideProgressChangedEventArgs : EventArgs
    {
        public int Value { get; set; }

        public bool IsLastTouch { get; set; }
    }
}
