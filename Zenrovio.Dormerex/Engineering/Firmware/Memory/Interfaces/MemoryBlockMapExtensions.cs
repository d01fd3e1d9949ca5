/*
 * Turns a dictionary of memory type names into an IMemoryBlockMap by looking up each key and each
 * value in MemoryTypeIDStrings.Instance.StringToEnumMap.
 */
using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces
{
    public static class MemoryBlockMapExtensions
    {
        public static IMemoryBlockMap ConvertToMemoryBlockMap(this IDictionary<string, string> dictionary)
        {
            MemoryBlockMap map = new MemoryBlockMap();
            foreach (var keyAndValue in dictionary)
            {
                // Two different names that resolve to the same ID as keys make Add throw.
                map.Add((MemoryTypeID)(MemoryTypeIDStrings.Instance.StringToEnumMap[keyAndValue.Key]),
                        (MemoryTypeID)(MemoryTypeIDStrings.Instance.StringToEnumMap[keyAndValue.Value]));

            }
            return map;
        }
    }
}
