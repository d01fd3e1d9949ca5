/*
 * Settable data holder implementing IBasicMemory: a named memory slot with index, sort order, and
 * user-created and in-use flags.
 */
namespace evlaLio.Common
{
    public class Memory : IBasicMemory
    {
        public string Name { get; set; }
        public int MemoryIndex { get; set; }
        public int SortOrder { get; set; }
        public bool IsUserCreated { get; set; }
        public bool IsInUse { get; set; }

        public Memory()
        {
        }
    }
}
