/*
 * Slider event data: a float value plus a last-touch flag.
 */
using System;

namespace AndroidApp.CustomEventArgs
{
    public class SlideProgressFloatChangedEventArgs : EventArgs
    {
        public float Value { get; set; }

        public bool IsLastTouch { get; set; }
    }
}
