/*
 * Specialises the Opal16 builder: each of the nine self-diagnostic factory overrides returns null
 * instead of an adjustment, the wireless list comes from the OpalTwo variant, and the taper lookup
 * replaces the taper of one adjustment while passing every other name to the Opal16 lookup.
 */
using System.Collections.Generic;
using System.Reflection;
using Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.Instrument.Opal
{
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class OpalTwo16InstrumentBuilder : Opal16InstrumentBuilder
    {
        /// <summary>
        /// This and the eight overrides below return null rather than creating a self-diagnostic
        /// adjustment.
        /// </summary>
        protected override HIASelfDiagEnable CreateSelfDiagEnableAdjustment()
        {
            return null;
        }

        protected override HIASelfDiagFailBeepToneFrequency CreateSelfDiagFailBeepToneFrequencyAdjustment()
        {
            return null;
        }

        protected override HIASelfDiagPassBeepToneFrequency CreateSelfDiagPassBeepToneFrequency()
        {
            return null;
        }

        protected override HIASelfDiagFailBeepToneEnabled CreateSelfDiagFailBeepToneEnabled()
        {
            return null;
        }

        protected override HIASelfDiagPassBeepToneEnabled CreateSelfDiagPassBeepToneEnabled()
        {
            return null;
        }

        protected override HIASelfDiagFailBeepToneAlert CreateSelfDiagFailBeepToneAlert()
        {
            return null;
        }

        protected override HIASelfDiagFailBeepToneLevel CreateSelfDiagFailBeepToneLevel()
        {
            return null;
        }
            
        protected override HIASelfDiagPassBeepToneLevel CreateSelfDiagPassBeepToneLevel()
        {
            return null;
        }

        protected override HIASelfDiagPassBeepToneAlert CreateSelfDiagPassBeepToneAlert()
        {
            return null;
        }

        protected override IEnumerable<HIAInstrumentAdjustmentBase> GetWirelessCommonAdjustments(IAudiologyInstrument ai)
        {
            // Uses the OpalTwo ordering, in which the special-feature adjustment comes before the
            // type adjustment.
            return OpalCommonAdjustments.GetOpalTwoCommonAdjustments(ai);
        }

        public override HIATaperLookup GetTaperLookup()
        {
            // Each call creates a new lookup instance.
            return new OpalTwo16TaperLookup();
        }
    }

    public class OpalTwo16TaperLookup : Opal16TaperLookup
    {
        public override Taper GetAdjustmentTaper(string adjustmentName)
        {
            // An exact, case-sensitive match on "AHLPerLevel" returns a new five-position taper on
            // each call; every other name is resolved by the Opal16 lookup.
            if (adjustmentName == "AHLPerLevel")
            {
                return new Taper(new double[] { -1.00, -0.17, -0.22, -0.28, -0.80 });
            }
            return base.GetAdjustmentTaper(adjustmentName);
        }
    }
}
