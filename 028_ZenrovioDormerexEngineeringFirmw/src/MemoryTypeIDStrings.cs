using System;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// The one name map for MemoryTypeID shared by every block: member names and the names that
    /// definitions add at run time (AddStringIfNeeded), in both directions.
    /// </summary>
    public sealed class MemoryTypeIDStrings
    {
        private static IntStringTranslater _instance = new IntStringTranslater(typeof(MemoryTypeID));

        public static IntStringTranslater Instance
        {
            get
            {
                return _instance;
            }
        }
    }
}
