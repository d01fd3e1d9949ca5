/*
 * Specializes a base instrument builder by overriding factory methods, each of which returns one
 * adjustment object or null. Several factories decide by checking the instrument definition's
 * supported features, or whether the instrument already holds a "DigitalVolumeControl" adjustment.
 * The fill method first runs the base fill. Only for instruments that support the Wireless feature
 * does it then add a common adjustment set and further feature- and firmware-gated adjustments,
 * built through this class's own factory methods, so subclasses that override those factories
 * change what gets added. The builder's taper lookup is a subclass that adds no members of its
 * own.
 */
using System.Collections.Generic;
using System.Reflection;
using Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments;
using Zenrovio.Dormerex.Audiology.Instrument.Topaz;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;

namespace Zenrovio.Dormerex.Audiology.Instrument.Opal
{
	[Obfuscation(Exclude = true, ApplyToMembers = false)]
	public class Opal8InstrumentBuilder : Topaz8NXInstrumentBuilder
	{
        #region Overridden Methods

        /// <summary>
        /// Ignores the instrument argument and always returns a fresh default instance.
        /// </summary>
        protected override HIAPushButtonMixed CreatePushButtonMixedAdjustment(IAudiologyInstrument ai)
        {
            return new HIAPushButtonMixed();
        }

	    /// <summary>
	    /// Returns null unconditionally for this builder.
	    /// </summary>
	    protected override HIAMediumPushAndHoldEnabled CreateMediumPushAndHoldEnabled()
	    {
	        return null;
	    }

	    /// <summary>
	    /// Returns null unconditionally, whatever the instrument supports.
	    /// </summary>
	    protected override HIAPushAndHoldSwitchMemoriesEnabled CreatePushAndHoldSwitchMemoriesEnabledAdjustment(IAudiologyInstrument ai)
	    {
	        return null;
	    }

	    /// <summary>
	    /// Created only when the definition supports neither WirelessCPED nor WirelessTECPED; if
	    /// either is supported, the result is null.
	    /// </summary>
	    protected override HIAAudioStreamingOverrideEnabled CreateAudioStreamingOverrideEnabled(IAudiologyInstrument ai)
	    {
	        if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.WirelessCPED) == false &&
	            ai.Definition.SupportsAudiologyFeature(AudiologyFeature.WirelessTECPED) == false)
	        {
	            return new HIAAudioStreamingOverrideEnabled();
	        }
	        return null;
	    }

	    /// <summary>
	    /// Same gate as the streaming override factory above: null as soon as either WirelessCPED
	    /// or WirelessTECPED is supported.
	    /// </summary>
	    protected override HIAAudioStreamingMicrophoneEnabledPerMemory CreateAudioStreamingMicrophoneEnabledPerMemory(IAudiologyInstrument ai)
	    {
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.WirelessCPED) == false &&
                      ai.Definition.SupportsAudiologyFeature(AudiologyFeature.WirelessTECPED) == false)
            {
                return new HIAAudioStreamingMicrophoneEnabledPerMemory();
            }
            return null;
	    }

        /// <summary>
        /// The choice depends on "DigitalVolumeControl" already being in ai.Adjustments, so the
        /// outcome depends on whether that adjustment was added before this factory runs. The
        /// non-DRVC branch returns HIAVolumeControlStepSizeAdjustment, which must derive from the
        /// declared DRVC return type for this to compile.
        /// </summary>
        protected override HIAVolumeControlStepSizeForDRVCAdjustment CreateVolumeControlStepSizeAdjustment(IAudiologyInstrument ai)
        {
            if (ai.Adjustments.ContainsKey("DigitalVolumeControl"))
            {
                return new HIAVolumeControlStepSizeForDRVCAdjustment();
            }
            else
            {
                return new HIAVolumeControlStepSizeAdjustment();
            }
        }

	    /// <summary>
	    /// Uses the same "DigitalVolumeControl" key test as the step size factory, so both
	    /// adjustments always fall on the same side of that split for a given instrument.
	    /// </summary>
	    protected override HIAReserveGainForDRVCAdjustment CreateReserveGainAdjustment(IAudiologyInstrument ai)
	    {
	        if (ai.Adjustments.ContainsKey("DigitalVolumeControl"))
	        {
	            return new HIAReserveGainForDRVCAdjustment();
	        }
	        else
	        {
	            return new HIAReserveGainAdjustment();
	        }
        }

        /// <summary>
        /// Returns the Opal-specific subclass in place of the base CPED-enabled type. The fill
        /// method below adds it through this factory.
        /// </summary>
        protected override HIACellPhoneEntertainmentDeviceEnabledAdjustment CreateCpedEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new OpalCellPhoneEntertainmentDeviceEnabledAdjustment();
        }

        protected override HIAPhoneAlertIndicatorToneEnabled CreatePhoneAlertIndicatorToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new HIAPhoneAlertIndicatorToneEnabled();
        }

        protected override HIAPhoneAlertIndicatorToneFrequency CreatePhoneAlertIndicatorToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new HIAPhoneAlertIndicatorToneFrequency();
        }

        protected override HIAPhoneAlertIndicatorToneLevel CreatePhoneAlertIndicatorToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new HIAPhoneAlertIndicatorToneLevel();
        }

        protected override HIASpecialFeatureBeepToneEnabled CreateSpecialFeatureBeepToneEnabledAdjustment(IAudiologyInstrument ai)
        {
            return new HIASpecialFeatureBeepToneEnabled();
        }

        protected override HIASpecialFeatureBeepToneFrequency CreateSpecialFeatureBeepToneFrequencyAdjustment(IAudiologyInstrument ai)
        {
            return new HIASpecialFeatureBeepToneFrequency();
        }

        protected override HIASpecialFeatureUnlockBeepToneLevel CreateSpecialFeatureUnlockBeepToneLevelAdjustment(IAudiologyInstrument ai)
        {
            return new HIASpecialFeatureUnlockBeepToneLevel();
        }

        protected override HIAGMRActiveE2E CreateGMRActiveE2E(IAudiologyInstrument ai)
        {
            return new HIAGMRActiveE2E();
        }

        /// <summary>
        /// Adds this builder's extra adjustments to audInst after the inherited ones, using the
        /// static HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument for each.
        /// </summary>
        protected override void FillInstrumentSpecificInstrumentsWithAdjustmentsObjects(AudiologyInstrumentConfig audiologyInstrumentConfig, HIAInstrument audInst)
        {
            // Runs first so that the base adjustments are always present. An instrument without
            // the Wireless feature ends up with only those.
            base.FillInstrumentSpecificInstrumentsWithAdjustmentsObjects(audiologyInstrumentConfig, audInst);

            if (audInst.Definition.SupportsAudiologyFeature(Definition.AudiologyFeature.Wireless) == false)
            {
                return;
            }

            // Handling of Wireless Enabled Instruments
            IEnumerable<HIAInstrumentAdjustmentBase> adjustments = GetWirelessCommonAdjustments(audInst);

            // The set comes from the virtual GetWirelessCommonAdjustments, so a subclass can
            // replace it without overriding this whole method.
            foreach (HIAInstrumentAdjustmentBase item in adjustments)
            {
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(item, audInst);
            }

            if (audInst.Definition.SupportsAudiologyFeature(Definition.AudiologyFeature.WirelessE2ESelfCheck))
            {
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(new OpalE2ESelfCheckInitializationEnabledAdjustment(), audInst);
            }
            // Example: firmware at Evanston level or higher and no WirelessTECPED adds the three
            // special-feature beep-tone adjustments. If the instrument also passes the CPED
            // firmware check, the target audience is not Korea and WirelessCPED is not supported,
            // the four CPED and phone-alert adjustments follow. Failing the outer test skips all
            // seven.
            if (HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigher(audInst) && !audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.WirelessTECPED))
            {
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreateSpecialFeatureBeepToneEnabledAdjustment(audInst), audInst);
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreateSpecialFeatureBeepToneFrequencyAdjustment(audInst), audInst);
                HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreateSpecialFeatureUnlockBeepToneLevelAdjustment(audInst), audInst);
                // All three conditions must hold. Supporting WirelessCPED suppresses these four
                // adjustments even when the firmware check passes.
                if (HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigherAndSupportsCPED(audInst) && !Translation.TranslationManager.IsTargetAudienceKorea() && !audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.WirelessCPED))
                {
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreateCpedEnabledAdjustment(audInst), audInst);
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreatePhoneAlertIndicatorToneEnabledAdjustment(audInst), audInst);
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreatePhoneAlertIndicatorToneFrequencyAdjustment(audInst), audInst);
                    HIAInstrumentBuilder.AddInstrumentAdjustmentToInstrument(CreatePhoneAlertIndicatorToneLevelAdjustment(audInst), audInst);
                }
            }
        }

        /// <summary>
        /// Supplies the TopazTwo variant of the self-diagnostic enable adjustment.
        /// </summary>
        protected override HIASelfDiagEnable CreateSelfDiagEnableAdjustment()
        {
            return new TopazTwoSelfDiagEnable();
        }

        /// <summary>
        /// Gated on the SelfLearning feature; returns null when the definition lacks it.
        /// </summary>
        protected override HIASelfLearningEnable CreateSelfLearningEnableAdjustment(IAudiologyInstrument ai)
        {
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.SelfLearning))
            {
                return new HIASelfLearningEnable();
            }
            return null;
        }

        /// <summary>
        /// Takes the definition directly rather than the instrument, unlike most factories here.
        /// </summary>
        protected override HIADirectionalityPlusAdjustment CreateDirectionalityPlusAdjustment(AudiologyInstrumentDefinition definition)
        {
            if (definition.SupportsAudiologyFeature(AudiologyFeature.DirectionalityPlus))
            {
                return new HIADirectionalityPlusAdjustment();
            }
            return null;
        }

	    /// <summary>
	    /// Gated on DirectionalityPlus, the same feature as the factory above, so the two
	    /// adjustments are created together or not at all.
	    /// </summary>
	    protected override HIAAADAvailable CreateHIAAADAvailableAdjustment(IAudiologyInstrument ai)
	    {
	        if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.DirectionalityPlus))
	        {
	            return new HIAAADAvailable();
	        }
	        return null;
	    }

        /// <summary>
        /// Returns null unconditionally. The separate fail and pass beep frequency factories below
        /// return concrete types.
        /// </summary>
        protected override HIASelfDiagFailAndReminderBeepToneFrequency CreateSelfDiagFailAndReminderBeepToneFrequency()
        {
            return null;
        }

        protected override HIASelfDiagFailBeepToneFrequency CreateSelfDiagFailBeepToneFrequencyAdjustment()
        {
            // Fail-tone frequency uses the TopazTwo type, while the pass-tone frequency below uses
            // the Tatra type.
            return new TopazTwoSelfDiagFailBeepToneFrequency();
        }

        protected override HIASelfDiagPassBeepToneFrequency CreateSelfDiagPassBeepToneFrequency()
        {
            return new TatraSelfDiagPassBeepToneFrequency();
        }

        protected override HIASelfDiagFailBeepToneEnabled CreateSelfDiagFailBeepToneEnabled()
        {
            return new HIASelfDiagFailBeepToneEnabled();
        }

        protected override HIASelfDiagPassBeepToneEnabled CreateSelfDiagPassBeepToneEnabled()
        {
            return new HIASelfDiagPassBeepToneEnabled();
        }

        protected override HIASelfDiagFailBeepToneAlert CreateSelfDiagFailBeepToneAlert()
        {
            return new HIASelfDiagFailBeepToneAlert();
        }

        protected override HIASelfDiagFailBeepToneLevel CreateSelfDiagFailBeepToneLevel()
        {
            return new HIASelfDiagFailBeepToneLevel();
        }

        protected override HIASelfDiagPassBeepToneLevel CreateSelfDiagPassBeepToneLevel()
        {
            return new HIASelfDiagPassBeepToneLevel();
        }

        protected override HIASelfDiagPassBeepToneAlert CreateSelfDiagPassBeepToneAlert()
        {
            return new HIASelfDiagPassBeepToneAlert();
        }
        
        /// <summary>
        /// Overridable hook for the common wireless adjustments. By default it delegates to
        /// OpalCommonAdjustments for the given instrument.
        /// </summary>
        protected virtual IEnumerable<HIAInstrumentAdjustmentBase> GetWirelessCommonAdjustments(IAudiologyInstrument ai)
        {
            return OpalCommonAdjustments.GetOpalCommonAdjustments(ai);
        }

        /// <summary>
        /// Returns a new lookup instance on each call.
        /// </summary>
        public override HIATaperLookup GetTaperLookup()
        {
            return new Opal8TaperLookup();
        }

        #endregion Overridden Methods
    }

    /// <summary>
    /// Declares no members, so every behaviour comes from Topaz8NXTaperLookup. It gives this
    /// builder a lookup type of its own.
    /// </summary>
    public class Opal8TaperLookup : Topaz8NXTaperLookup
    {
    }
}
