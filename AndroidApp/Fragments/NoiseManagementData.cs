/*
 * Holds one noise management card's data: memory index, modify flag and per-page containers.
 */
using System.Collections.Generic;
using evlaLio.Audiology;

namespace AndroidApp.Fragments
{
    public class NoiseManagementData
    {
        public bool CanModify { get; set; }
        public int memoryIndex { get; set; }
        public List<NoiseManagementViewPagerDataContainer> viewPagerList { get; set; }
    }
}
