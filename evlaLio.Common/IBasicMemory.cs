/*
 * Settable name, index, sort order and user and usage flags for one memory.
 */
namespace evlaLio.Common
{
   public interface IBasicMemory
   {
      string Name { get; set; }
      int MemoryIndex { get; set; }
      int SortOrder { get; set; }
      bool IsUserCreated { get; set; }
      bool IsInUse { get; set; }
   }
}
