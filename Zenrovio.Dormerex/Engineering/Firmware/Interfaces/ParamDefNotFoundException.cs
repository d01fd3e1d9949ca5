/*
 * Reports a parameter definition lookup that failed, whether the lookup was by memory type or by
 * parameter set type. Only the parameter and the channel are kept as properties. The memory type
 * or set type survives only in the message text.
 */
using System;
using System.Globalization;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// No definition exists (or none is visible) for the parameter asked for.
    /// </summary>
    public class ParamDefNotFoundException : EngineeringException
    {
        /// <summary>
        /// Invariant culture keeps the message the same on every locale; for example, channel 2
        /// gives a message ending in "[2].".
        /// </summary>
        public ParamDefNotFoundException(MemoryTypeID memType, ParamIdentifier paramId, int channel)
            : base(string.Format(CultureInfo.InvariantCulture, "No parameter definition for {0}.{1}[{2}].", memType, paramId, channel))
        {
            ParamId = paramId;
            Channel = channel;
        }

        public ParamDefNotFoundException(ParamSetType paramSetType, ParamIdentifier paramId, int channel)
            : base(string.Format(CultureInfo.InvariantCulture, "No parameter definition for {0}.{1}[{2}].", paramSetType, paramId, channel))
        {
            ParamId = paramId;
            Channel = channel;
        }

        public ParamIdentifier ParamId { get; private set; }

        public int Channel { get; private set; }
    }
}
