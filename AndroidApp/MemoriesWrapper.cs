/*
 * Pairs a list of memories with the index of the active one.
 */
using System.Collections.Generic;
using evlaLio.Data;

namespace AndroidApp
{
    public class MemoriesWrapper
    {
        public List<IGeoMemory> Memories { get; set; }
        public int ActiveIndex { get; set; }
    }
}
