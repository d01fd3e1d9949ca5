/*
 * Event data that carries a single int value to handlers.
 */
using System;

namespace AndroidApp.CustomEventArgs
{
    public class IntEventArgs : EventArgs
    {
        public int Value { get; set; }
    }
}
