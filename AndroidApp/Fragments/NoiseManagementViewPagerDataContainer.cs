/*
 * Plain fields for one noise management page: type, title, position count, current position,
 * memory index and media ids.
 */
using System;
using evlaLio.Audiology;

namespace AndroidApp.Fragments
{
    public class NoiseManagementViewPagerDataContainer
    {
        public string Title;
        public NoiseManagementType Type;
        public int NumPositions;
        public int CurrentPosition;
        public int MemoryIndex;
        public int VideoID;
        public int ImageID;
        public bool CanModify;
    }
}
