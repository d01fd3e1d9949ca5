using System;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// Arguments for the memory block ID changed event. 
    /// </summary>
    public delegate void MemoryBlockIdChangedEventHandler(object sender,MemoryBlockIdChangedEventArgs e);

    /// <summary>
    ///  Event for when the data of a memory block changed. 
    /// </summary>
    public delegate void MemoryBlockDataChangedEventHandler (object sender, MemoryBlockDataChangedEventArgs e);

    /// <summary>
    /// Only Volatile is pinned to 0. The other two take 1 and 2 by position, so reordering them
    /// changes stored values.
    /// </summary>
    public enum WriteTransactionTarget
    {
        Volatile = 0,
        NonVolatile,
        VolatileCopiedToNonVolatile
    }
}
