/*
 * Specialises Opal12InstrumentBuilder in several ways. All nine self-diagnostic factories return
 * null, which turns every self-diagnostic adjustment off. E2E phone streaming mode and mic gain
 * are gated on the Ear2EarPhoneStreaming feature. The common wireless list is swapped for the
 * OpalTwo set, and the builder supplies its own taper lookup.
 */
using System.Collections.Generic;
using System.Reflection;
using Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument.Opal
{
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class OpalTwo12InstrumentBuilder : Opal12InstrumentBuilder
    {
        /// <summary>
        /// Enable flag plus pass and fail tone frequency, enabled, alert and level: every
        /// self-diagnostic factory in this class returns null regardless of instrument.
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

        /// <summary>
        /// Mode and mic gain share the same feature test, so they are created together or not at
        /// all.
        /// </summary>
        protected override HIAEarToEarPhoneStreamingMode CreateE2EPhoneStreamingModeAdjustment(IAudiologyInstrument ai)
        {
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.Ear2EarPhoneStreaming))
            {
                return new HIAEarToEarPhoneStreamingMode();
            }
            return null;
        }

        protected override HIAEarToEarPhoneStreamingMicGain CreateE2EPhoneStreamingMicGainAdjustment(IAudiologyInstrument ai)
        {
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.Ear2EarPhoneStreaming))
            {
                return new HIAEarToEarPhoneStreamingMicGain();
            }
            return null;
        }

        /// <summary>
        /// Replaces the inherited list with GetOpalTwoCommonAdjustments; the result is whatever
        /// that shared helper yields for this instrument.
        /// </summary>
        protected override IEnumerable<HIAInstrumentAdjustmentBase> GetWirelessCommonAdjustments(IAudiologyInstrument ai)
        {
            return OpalCommonAdjustments.GetOpalTwoCommonAdjustments(ai);
        }
        
        /// <summary>
        /// A new OpalTwo12TaperLookup is built on each call.
        /// </summary>
        public override HIATaperLookup GetTaperLookup()
        {
            return new OpalTwo12TaperLookup();
        }
    }

    /// <summary>
    /// Only forwards to the Opal12TaperLookup constructor, so all lookup behaviour is inherited.
    /// </summary>
    public class OpalTwo12TaperLookup : Opal12TaperLookup
    {
        #region Constructors

        public OpalTwo12TaperLookup()
            : base()
        {
        }
        #endregion
    }
}
