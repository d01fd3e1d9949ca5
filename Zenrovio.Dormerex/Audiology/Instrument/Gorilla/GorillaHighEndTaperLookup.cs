/*
 * Gives DynDirSwitchingThresholds a three-point taper, -3 to 5 in steps of 4, and sends other
 * names to the inherited Opal lookup.
 */
using Zenrovio.Dormerex.Audiology.Instrument.Opal;

namespace Zenrovio.Dormerex.Audiology.Instrument.Gorilla
{
    public class GorillaHighEndTaperLookup : OpalTwo12TaperLookup
    {
        public override Taper GetAdjustmentTaper(string adjustmentName)
        {
            if (adjustmentName == "DynDirSwitchingThresholds")
            {
                return new Taper(new double[] { -3d, 1d, 5d });
            }

            // A null name also lands here, since == with null is false.
            return base.GetAdjustmentTaper(adjustmentName);
        }
    }
}
