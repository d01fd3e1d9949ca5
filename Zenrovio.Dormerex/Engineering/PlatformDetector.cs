/*
 * Declares a class with no fields whose public constructor does nothing.
 */
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.FirmwareCommunications;

namespace Zenrovio.Dormerex.Engineering
{
    public class PlatformDetector
    {
        public PlatformDetector()
        {
        }
    }
}
