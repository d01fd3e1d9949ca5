/*
 * Gives one adjustment its own fixed-point taper and leaves every other adjustment to the Opal
 * lookup it extends.
 */
using Zenrovio.Dormerex.Audiology.Instrument.Opal;

namespace Zenrovio.Dormerex.Audiology.Instrument.Gorilla
{
    public class GorillaEntryLevelTaperLookup : OpalTwo4TaperLookup
    {
        public override Taper GetAdjustmentTaper(string adjustmentName)
        {
            // The match is ordinal and case-sensitive, so null or other names fall through.
            if (adjustmentName == "DynDirSwitchingThresholds")
            {
                return new Taper(new double[] { -3d, 1d, 5d });
            }

            return base.GetAdjustmentTaper(adjustmentName);
        }
    }
}
