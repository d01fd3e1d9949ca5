/*
 * Exception type that carries only a message and adds no other data.
 */
using System;

namespace evlaLio.Bluetooth.Android
{
    public class HearingAidNotPairException : Exception
    {
        public HearingAidNotPairException(string message)
            : base(message)
        {

        }
    }
}
