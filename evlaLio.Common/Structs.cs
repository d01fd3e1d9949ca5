/*
 * Value types describing the memory slots reported for one side.
 */
using System.Collections.Generic;

namespace evlaLio.Common
{
    public struct MemoryProgress
    {
        private readonly Side _side;
        /// <summary>
        /// Copies of this struct share the same list, so an item added through one copy shows in
        /// all of them.
        /// </summary>
        private List<BluetoothMemoryInfo> _memories;

        public Side Side => _side;

        public FittingSide FittingSide => BTSideExtensions.ToFS(_side);

        public List<BluetoothMemoryInfo> Memories => _memories;

        /// <summary>
        /// A default(MemoryProgress) skips this constructor and has a null Memories list.
        /// </summary>
        public MemoryProgress(Side side)
        {
            _side = side;
            _memories = new List<BluetoothMemoryInfo>();
        }
    }

    /// <summary>
    /// Read-only description of one memory slot: its index, its name and whether it is active.
    /// </summary>
    public struct BluetoothMemoryInfo
    {
        private readonly string _name;
        private readonly int _memoryIndex;
        private readonly bool _isActive;

        public string Name => _name;

        public int MemoryIndex => _memoryIndex;

        public bool IsActive => _isActive;

        public BluetoothMemoryInfo(int memoryIndex, string name, bool isActive)
        {
            _memoryIndex = memoryIndex;
            _name = name;
            _isActive = isActive;
        }
    }
}
