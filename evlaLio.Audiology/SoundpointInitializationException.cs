/*
 * Signals failed sound point initialization; the message is stored only in SoundpointMessage, not
 * passed to the base exception.
 */
using System;
using System.Collections.Concurrent;

namespace evlaLio.Audiology
{
    public class SoundpointInitializationException : Exception
    {
        public string SoundpointMessage { get; private set; }
        public SoundpointInitializationException(string message)
        {
            this.SoundpointMessage = message;
        }
    }
}
