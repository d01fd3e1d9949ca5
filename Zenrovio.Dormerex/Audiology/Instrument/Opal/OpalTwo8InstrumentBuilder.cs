/*
 * Extends Opal8InstrumentBuilder. After the base fill it may add one more E2E dynamic
 * directionality adjustment, and every self-diagnostic factory returns null. The ear-to-ear
 * override and E2E phone streaming adjustments are gated on definition features, and the common
 * wireless list comes from the OpalTwo set. GetTaperLookup gives a new OpalTwo8TaperLookup, which
 * only calls its base constructor.
 */
using System.Collections.Generic;
using System.Reflection;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.Instrument.Opal
{
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public class OpalTwo8InstrumentBuilder : Opal8InstrumentBuilder
    {
        protected override void FillInstrumentSpecificInstrumentsWithAdjustmentsObjects(AudiologyInstrumentConfig audiologyInstrumentConfig, HIAInstrument audInst)
        {
            // The base fill runs first; this override only adds to what it produced.
            base.FillInstrumentSpecificInstrumentsWithAdjustmentsObjects(audiologyInstrumentConfig, audInst);

            // E2E Dynamic Directionality (Common Circuit) - instruments with product family ID 837 and catalog ID 689
            // should not have dynamic directionality.
            if (audInst.Definition.SupportsCircuitFeature(CircuitFeatures.CommonCircuit)
                && audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.EarToEarCircuit))
            {
                // Both tests above must pass before this exclusion is checked, and it skips only
                // when both IDs match. Family 837 with catalog 689 gets no adjustment, while
                // family 837 with any other catalog, or any other family, gets it. Catalog is
                // compared through an int cast.
                if (!(audInst.Definition.AudiologyInstrumentConfig.ProductFamilyID == 837
                    && (int)audInst.Definition.Catalog == 689))
                {
                    // Passes the instrument into the adjustment constructor, as
                    // Opal16InstrumentBuilder does for the same adjustment.
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(new OpalE2EDynamicDirectionalityEnabledAdjustment(audInst), audInst);
                }
            }
        }

        /// <summary>
        /// This and the eight self-diagnostic factories after it return null for every instrument.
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
        /// Requires EarToEarCircuitCommon; an instrument without that feature gets null instead of
        /// the override, whatever other ear-to-ear features it has.
        /// </summary>
        protected override HIAOverrideEarToEarAdjustment CreateEarToEarOverrideAdjustment(IAudiologyInstrument ai)
        {
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.EarToEarCircuitCommon))
            {
                return new HIAOverrideEarToEarAdjustment(ai);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Mode and mic gain both test Ear2EarPhoneStreaming, so they appear as a pair.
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
        /// Uses the OpalTwo common list, the same helper OpalTwo12InstrumentBuilder uses.
        /// </summary>
        protected override IEnumerable<HIAInstrumentAdjustmentBase> GetWirelessCommonAdjustments(IAudiologyInstrument ai)
        {
            return OpalCommonAdjustments.GetOpalTwoCommonAdjustments(ai);
        }
        
        /// <summary>
        /// Builds a new lookup on every call.
        /// </summary>
        public override HIATaperLookup GetTaperLookup()
        {
            return new OpalTwo8TaperLookup();
        }
    }

    public class OpalTwo8TaperLookup : Opal8TaperLookup
    {
        #region Constructors

        public OpalTwo8TaperLookup()
            : base()
        {
        }
        #endregion
    }
}
