/*
 * Event data that carries a single float value to handlers.
 */
using System;

namespace AndroidApp.CustomEventArgs
{
    public class FloatEventArgs : EventArgs
    {
        public float Value { get; set; }
    }
}
