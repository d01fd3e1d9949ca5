/*
 * Tells a SettingChanged_EventHandler which channel of which parameter in which memory type was
 * set, and the value it now holds. All four are fixed at construction.
 */
using System;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// The parameter that was set and its new value.
    /// </summary>
    public class SettingChanged_EventArgs : EventArgs
    {
        /// <summary>
        /// The argument order is parameter, channel, memory type, value, whereas ParameterKey
        /// starts with the memory type.
        /// </summary>
        public SettingChanged_EventArgs(ParamIdentifier paramId, int channel, MemoryTypeID memType, double value)
        {
            ParamId = paramId;
            Channel = channel;
            MemoryType = memType;
            Value = value;
        }

        public ParamIdentifier ParamId { get; private set; }

        public int Channel { get; private set; }

        public MemoryTypeID MemoryType { get; private set; }

        public double Value { get; private set; }
    }
}
