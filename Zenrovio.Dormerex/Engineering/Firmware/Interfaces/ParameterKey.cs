/*
 * Identifies one parameter channel by value. Two keys built from the same memory type, parameter
 * and channel are equal and hash alike, so they can serve as dictionary keys.
 */
using System;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// Identifies one parameter channel of a memory block.
    /// </summary>
    public class ParameterKey
    {
        public ParameterKey(MemoryTypeID memoryType, ParamIdentifier paramId, uint channel)
        {
            MemoryType = memoryType;
            ParamId = paramId;
            Channel = channel;
        }

        public MemoryTypeID MemoryType { get; private set; }

        public ParamIdentifier ParamId { get; private set; }

        public uint Channel { get; private set; }

        public override bool Equals(object obj)
        {
            ParameterKey other = obj as ParameterKey;
            // Null or a non-ParameterKey argument gives false; otherwise all three fields must
            // match.
            return other != null && other.MemoryType == MemoryType && other.ParamId == ParamId && other.Channel == Channel;
        }

        public override int GetHashCode()
        {
            // Taking numeric values 1, 2 and 3: 17*23 = 391, (391+1)*23 = 9016, (9016+2)*23 =
            // 207414, and adding 3 gives 207417. Overflow wraps in the default unchecked context.
            return (((17 * 23) + (int)MemoryType) * 23 + (int)ParamId) * 23 + (int)Channel;
        }
    }
}
