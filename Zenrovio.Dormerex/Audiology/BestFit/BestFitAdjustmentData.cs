using System.Runtime.InteropServices;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.BestFit
{
    /// <summary>
    /// An adjustment and its position, intended for temporary use by the best fit module.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct BestFitAdjustmentData
    {
        /// <summary>
        /// An adjustment on an instrument.
        /// </summary>
        public IAdjustment adjustment;
        /// <summary>
        /// A position (value) of the adjustment.
        /// </summary>
        public int position;
    }
}
