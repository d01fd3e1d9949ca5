using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines the different memories available in the instrument. Underlying values are not
    /// guaranteed to correspond to device indexes. The IMemory.DeviceIndex property must be used
    /// to map a specific IMemory instance to a device value.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum MemoryType
    {
        /// <summary> Used for selecting all memories. Not a real memory. </summary>
        AllMemories = -1,

        /// <summary> The first memory. Always exists. </summary>
        Memory1 = 0,

        /// <summary> The second memory. May or may not exist on all platforms. </summary>
        Memory2,

        /// <summary> The third memory. May or may not exist on all platforms. </summary>
        Memory3,

        /// <summary> The fourth memory. May or may not exist on all platforms. </summary>
        Memory4,
        
        /// <summary> The fifth memory. May or may not exist on any platforms. </summary>
        Memory5,

        /// <summary> The sixth memory. May or may not exist on all platforms. </summary>
        Memory6,

        /// <summary> Not a memory: the share of time the data log does not place in any memory. </summary>
        NA = 70,

        /// <summary>
        /// Datalog memories of the Tatra family (values kept apart from the other additions).
        /// </summary>
        Memory0 = 40,

        TinnitusMemory = 41,

        BackupMemory = 42,

        CustomMemory_1 = 43,

        CustomMemory_2 = 44
    }
}
