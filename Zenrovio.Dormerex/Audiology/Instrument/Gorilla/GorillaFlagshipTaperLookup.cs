/*
 * Returns fixed points for the DynDirSwitchingThresholds taper and otherwise defers to the Opal
 * lookup it extends.
 */
using Zenrovio.Dormerex.Audiology.Instrument.Opal;

namespace Zenrovio.Dormerex.Audiology.Instrument.Gorilla
{
    public class GorillaFlagshipTaperLookup : OpalTwo16TaperLookup
    {
        public override Taper GetAdjustmentTaper(string adjustmentName)
        {
            if (adjustmentName == "DynDirSwitchingThresholds")
            {
                // A new Taper over a fresh array is built on every call.
                return new Taper(new double[] { -3d, 1d, 5d });
            }

            return base.GetAdjustmentTaper(adjustmentName);
        }
    }
}
