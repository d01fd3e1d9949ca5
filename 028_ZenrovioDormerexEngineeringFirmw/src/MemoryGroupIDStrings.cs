using System;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// The one name map for MemoryGroupID, with group names added at run time.
    /// </summary>
    public sealed class MemoryGroupIDStrings
    {
        private static IntStringTranslater _instance = new IntStringTranslater(typeof(MemoryGroupID));

        public static IntStringTranslater Instance
        {
            get
            {
                return _instance;
            }
        }
    }
}
