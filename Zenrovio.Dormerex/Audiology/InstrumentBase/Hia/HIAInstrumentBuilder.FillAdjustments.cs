/*
 * Builds the adjustment objects attached to an HIAInstrument during construction. It reads the
 * instrument definition's circuit features, audiology features, product family and firmware to
 * decide which adjustments to add. FillInstrumentWithAdjustmentsObjects is the entry point. It may
 * set fixed directional mode, then runs AddAllVCAdjustments, which calls the analog, digital,
 * cap-switch, DTMF, push-button and remote-only helpers in a fixed order. It then adds the
 * remaining single adjustments, memory objects, general adjustments and the overridable feature
 * hook. Most beep-tone adjustments are guarded by a ContainsKey check on the instrument's
 * Adjustments, so a later helper skips keys an earlier one already added.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
	using Zenrovio.Dormerex.Engineering.Firmware;

	using Audiology.Definition;
	using Instrument;
	using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
	
	
	public abstract partial class HIAInstrumentBuilder : ICachingInstrumentBuilder
	{

		/// <summary>
		/// Add DTMF remote programming related cap and beep tone adjust.
		/// As we don't know the footprint so just put for all DTMF related products.
		/// </summary>
		private void AddDTMFVCAdjustments(AudiologyInstrumentConfig audiologyInstrumentConfig, HIAInstrument hiaInstrument)
		{
			// An instrument for which Has reports DTMFVolumeControl gets none of the adjustments
			// below, because the method returns before any is created.
			if (hiaInstrument.Has(AudiologyFeature.DTMFVolumeControl)) { return; }
			// Continues only when the definition's config carries a non-default Firmware. This
			// check reads hiaInstrument.Definition, while the Style on the next line comes from
			// the audiologyInstrumentConfig parameter.
			if (hiaInstrument.Definition.AudiologyInstrumentConfig.Firmware != default(Firmware))
			{
				AddInstrumentAdjustmentToInstrument(CreateDTMFVolumeControlAdjustment(audiologyInstrumentConfig.Style), hiaInstrument);                
				// The four listed families receive only the volume control adjustment and the
				// digital VC range. Every other family also receives the enable, beep-tone,
				// unlock, ANCS and remote-programming adjustments.
				switch (hiaInstrument.Definition.AudiologyInstrumentConfig.ProductFamily)
				{
					case ProductFamily.Liberty:
					case ProductFamily.Flow:
					case ProductFamily.Serenity:
					case ProductFamily.Summit:
						break;
					default:
						AddInstrumentAdjustmentToInstrument(CreateDTMFVolumeControlAdjustmentEnable(hiaInstrument), hiaInstrument);
						if (!hiaInstrument.Adjustments.ContainsKey("VolumeControlBeepTonesFrequency")) { AddInstrumentAdjustmentToInstrument(CreateVCBeepToneFrequencyAdjustment(hiaInstrument), hiaInstrument); }
						// In this method, the extra true argument is passed only with the Level
						// adjustments (VC, VC max/min, DTMF unlock and ANCS levels).
						if (!hiaInstrument.Adjustments.ContainsKey("VolumeControlBeepTonesLevel")) { AddInstrumentAdjustmentToInstrument(CreateVCBeepToneLevelAdjustment(hiaInstrument), hiaInstrument, true); }
						if (!hiaInstrument.Adjustments.ContainsKey("VolumeControlBeepTonesEnabled")) { AddInstrumentAdjustmentToInstrument(CreateVCBeepToneEnabledAdjustment(hiaInstrument), hiaInstrument); }
						// Max and min beep-tone adjustments are added only when the instrument has
						// RangeBeeps or AllBeepToneEnabled.
						if (hiaInstrument.Has(AudiologyFeature.RangeBeeps) || hiaInstrument.Has(AudiologyFeature.AllBeepToneEnabled))
						{
							if (!hiaInstrument.Adjustments.ContainsKey("VCMaxBeepTonesFrequency")) { AddInstrumentAdjustmentToInstrument(CreateVCMaxBeepToneFrequencyAdjustment(hiaInstrument), hiaInstrument); }
							if (!hiaInstrument.Adjustments.ContainsKey("VCMinBeepTonesFrequency")) { AddInstrumentAdjustmentToInstrument(CreateVCMinBeepToneFrequencyAdjustment(hiaInstrument), hiaInstrument); }
							if (!hiaInstrument.Adjustments.ContainsKey("VCMaxBeepTonesLevel")) { AddInstrumentAdjustmentToInstrument(CreateVCMaxBeepToneLevelAdjustment(hiaInstrument), hiaInstrument, true); }
							if (!hiaInstrument.Adjustments.ContainsKey("VCMinBeepTonesLevel")) { AddInstrumentAdjustmentToInstrument(CreateVCMinBeepToneLevelAdjustment(hiaInstrument), hiaInstrument, true); }
							if (!hiaInstrument.Adjustments.ContainsKey("VCMaxBeepTonesEnabled")) { AddInstrumentAdjustmentToInstrument(CreateVCMaxBeepToneEnabledAdjustment(hiaInstrument), hiaInstrument); }
							if (!hiaInstrument.Adjustments.ContainsKey("VCMinBeepTonesEnabled")) { AddInstrumentAdjustmentToInstrument(CreateVCMinBeepToneEnabledAdjustment(hiaInstrument), hiaInstrument); }
						}
						// Also reached from AddPushButtons, which runs later in
						// AddAllVCAdjustments. Its per-key ContainsKey guards keep keys added here
						// from being created a second time there.
						AddVCIncreaseDecreaseIndicatorAdjustments(hiaInstrument);
						if (!hiaInstrument.Adjustments.ContainsKey("DTMFUnlockBeepToneFrequency")) { AddInstrumentAdjustmentToInstrument(CreateDTMFUnlockBeepToneFrequencyAdjustment(hiaInstrument), hiaInstrument); }
						if (!hiaInstrument.Adjustments.ContainsKey("DTMFUnlockBeepToneLevel")) { AddInstrumentAdjustmentToInstrument(CreateDTMFUnlockBeepToneLevelAdjustment(hiaInstrument), hiaInstrument, true); }
						if (!hiaInstrument.Adjustments.ContainsKey("DTMFUnlockBeepToneEnabled")) { AddInstrumentAdjustmentToInstrument(CreateDTMFUnlockBeepToneEnabledAdjustment(hiaInstrument), hiaInstrument); }
						if (!hiaInstrument.Adjustments.ContainsKey("ANCSBeepToneFrequency")) { AddInstrumentAdjustmentToInstrument(CreateANCSBeepToneFrequencyAdjustment(hiaInstrument), hiaInstrument); }
						if (!hiaInstrument.Adjustments.ContainsKey("ANCSBeepToneLevel")) { AddInstrumentAdjustmentToInstrument(CreateANCSBeepToneLevelAdjustment(hiaInstrument), hiaInstrument, true); }
						if (!hiaInstrument.Adjustments.ContainsKey("ANCSBeepToneEnabled")) { AddInstrumentAdjustmentToInstrument(CreateANCSBeepToneEnabledAdjustment(hiaInstrument), hiaInstrument); }
						// These three remote-programming adjustments have no ContainsKey guard, so
						// they are added on every call that reaches the default branch.
						AddInstrumentAdjustmentToInstrument(CreateDTMFRemoteProgrammingEnableAdjustment(hiaInstrument), hiaInstrument);                        
						AddInstrumentAdjustmentToInstrument(CreateDTMFRemoteProgrammingStartSessionFirstKeyAdjustment(hiaInstrument), hiaInstrument);
						AddInstrumentAdjustmentToInstrument(CreateDTMFRemoteProgrammingStartSessionSecondKeyAdjustment(hiaInstrument), hiaInstrument);
						break;
				}
				// Sits outside the switch, so every family that passes the firmware check gets the
				// digital VC range, including the four families listed above.
				AddInstrumentAdjustmentToInstrument(CreateDigitalVCRangeAdjustment(), hiaInstrument);
			}
		}
		
		private void AddVCIncreaseDecreaseIndicatorAdjustments(HIAInstrument hiaInstrument)
		{
			// Adjustments are added unless the instrument functions like DRVC and the definition
			// lacks TH5_162. For example, FunctionsLikeDRVC true without that feature gives
			// setValues false, so the increase/decrease adjustments are created and saved but not
			// added. This line asks the definition, while the next line asks hiaInstrument.Has.
			bool setValues = !hiaInstrument.FunctionsLikeDRVC || hiaInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.HardwareVCShallNotHaveResumeInBetweenBeepTone_TH5_162);
			// This branch runs when the instrument has AllBeepToneEnabled or TH5_162. If it also
			// has the intermediate-tone feature 580, nothing is added. The else-if is reached only
			// when neither of the first two features is present.
			if (hiaInstrument.Has(AudiologyFeature.AllBeepToneEnabled) || hiaInstrument.Has(AudiologyFeature.HardwareVCShallNotHaveResumeInBetweenBeepTone_TH5_162))
			{
				if (!hiaInstrument.Has(AudiologyFeature.HardwareVCHasIntermediateBeepTone_580))
				{
					if (!hiaInstrument.Adjustments.ContainsKey("VCIncreaseBeepTonesFrequency"))
					{
						var adjustment = CreateVCIncreaseBeepToneFrequencyAdjustment(hiaInstrument);
						// Saving happens before the setValues test, so an adjustment is saved even
						// when it is not added. Because the guard checks Adjustments, a saved but
						// unadded key is created and saved again on a later call.
						SaveIncreasePlusDecreaseVCIndicatorAdjustments(adjustment, hiaInstrument);
						if (setValues) { AddInstrumentAdjustmentToInstrument(adjustment, hiaInstrument); }
					}
					
					if (!hiaInstrument.Adjustments.ContainsKey("VCDecreaseBeepTonesFrequency"))
					{
						var adjustment = CreateVCDecreaseBeepToneFrequencyAdjustment(hiaInstrument);
						SaveIncreasePlusDecreaseVCIndicatorAdjustments(adjustment, hiaInstrument);
						if (setValues) { AddInstrumentAdjustmentToInstrument(adjustment, hiaInstrument); }
					}
					
					if (!hiaInstrument.Adjustments.ContainsKey("VCIncreaseBeepTonesLevel"))
					{
						var adjustment = CreateVCIncreaseBeepToneLevelAdjustment(hiaInstrument);
						SaveIncreasePlusDecreaseVCIndicatorAdjustments(adjustment, hiaInstrument);
						if (setValues) { AddInstrumentAdjustmentToInstrument(adjustment, hiaInstrument); }
					}

					if (!hiaInstrument.Adjustments.ContainsKey("VCDecreaseBeepTonesLevel"))
					{
						var adjustment = CreateVCDecreaseBeepToneLevelAdjustment(hiaInstrument);
						SaveIncreasePlusDecreaseVCIndicatorAdjustments(adjustment, hiaInstrument);
						if (setValues) { AddInstrumentAdjustmentToInstrument(adjustment, hiaInstrument); }
					}

					if (!hiaInstrument.Adjustments.ContainsKey("VCIncreaseBeepTonesEnabled"))
					{
						var adjustment = CreateVCIncreaseBeepToneEnabledAdjustment(hiaInstrument);
						SaveIncreasePlusDecreaseVCIndicatorAdjustments(adjustment, hiaInstrument);
						if (setValues) { AddInstrumentAdjustmentToInstrument(adjustment, hiaInstrument); }
					}

					if (!hiaInstrument.Adjustments.ContainsKey("VCDecreaseBeepTonesEnabled"))
					{
						var adjustment = CreateVCDecreaseBeepToneEnabledAdjustment(hiaInstrument);
						SaveIncreasePlusDecreaseVCIndicatorAdjustments(adjustment, hiaInstrument);
						if (setValues) { AddInstrumentAdjustmentToInstrument(adjustment, hiaInstrument); }
					}
				}                
			}
			else if (hiaInstrument.Has(AudiologyFeature.HardwareVCHasIntermediateBeepTone_580))
			{
				// Intermediate beep-tone adjustments ignore setValues and are always added when
				// missing.
				if (!hiaInstrument.Adjustments.ContainsKey("VCIntermediateBeepTonesEnabled"))
				{
					var adjustment = CreateVCIntermediateBeepTonesEnabledAdjustment(hiaInstrument);
					SaveIncreasePlusDecreaseVCIndicatorAdjustments(adjustment, hiaInstrument);
					AddInstrumentAdjustmentToInstrument(adjustment, hiaInstrument);
				}
				if (!hiaInstrument.Adjustments.ContainsKey("VCIntermediateBeepTonesLevel"))
				{
					var adjustment = CreateVCIntermediateBeepTonesLevelAdjustment(hiaInstrument);
					SaveIncreasePlusDecreaseVCIndicatorAdjustments(adjustment, hiaInstrument);
					AddInstrumentAdjustmentToInstrument(adjustment, hiaInstrument);
				}
				if (!hiaInstrument.Adjustments.ContainsKey("VCIntermediateBeepTonesFrequency"))
				{
					var adjustment = CreateVCIntermediateBeepTonesFrequencyAdjustment(hiaInstrument);
					SaveIncreasePlusDecreaseVCIndicatorAdjustments(adjustment, hiaInstrument);
					AddInstrumentAdjustmentToInstrument(adjustment, hiaInstrument);
				}
			}
		}

		/// <summary>
		/// Empty hook for subclasses. It runs last in FillInstrumentWithAdjustmentsObjects, so
		/// overrides see every adjustment and memory object already built.
		/// </summary>
		protected virtual void AddFeatureAdjustments(IAudiologyInstrument audInst)
		{
		}

		private void AddPushButtons(AudiologyInstrumentConfig audiologyInstrumentConfig, HIAInstrument hiaInstrument)
		{
			// Medium push-and-hold is added for every instrument, before and regardless of the
			// branch taken below.
			AddInstrumentAdjustmentToInstrument(CreateMediumPushAndHoldEnabled(), hiaInstrument);

			var insDefinition = hiaInstrument.Definition;
			var productFamily = insDefinition.AudiologyInstrumentConfig.ProductFamily;

            // Only the first matching branch runs, so branch order decides the result. A
            // definition supporting both 95 and 92 takes this branch and gets no cap-switch
            // sleep-mode adjustment. It gets standby here only for Tesla-based wireless or
            // Kudu/Newt families.
            if (insDefinition.SupportsCircuitFeature(CircuitFeatures.VcSwitchOnOffUnpTel_95))
            {
                AddVCBeepToneAdjustments(hiaInstrument);
                AddVCIncreaseDecreaseIndicatorAdjustments(hiaInstrument);
                if (productFamily.IsTeslaBasedWirelessProductFamily() || productFamily.IsKuduOrNewtProductFamily())
                {
                    AddStandbyAdjustments(hiaInstrument, true);
                }
            }
            else if (insDefinition.SupportsCircuitFeature(CircuitFeatures.UtelPom_92) || insDefinition.SupportsCircuitFeature(CircuitFeatures.UtelPomResume_94))
            {
                // The UtelPom branches always add the sleep-mode enable and standby adjustments,
                // ahead of the VC beep tones.
                AddInstrumentAdjustmentToInstrument(CreateCapSwitchSleepModeEnableAdjustment(), hiaInstrument);
                AddStandbyAdjustments(hiaInstrument, true);
                AddVCBeepToneAdjustments(hiaInstrument);
                AddVCIncreaseDecreaseIndicatorAdjustments(hiaInstrument);
            }
            else if (productFamily.IsTopazThreeProductFamily() || productFamily.IsTopazFourOrHawkProductFamily() ||
                    productFamily.IsKuduOrNewtProductFamily())
            {
                // For these families, standby is always added, but VC beep and indicator
                // adjustments require VcPuTel_91.
                if (insDefinition.SupportsCircuitFeature(CircuitFeatures.VcPuTel_91))
                {
                    AddVCBeepToneAdjustments(hiaInstrument);
                    AddVCIncreaseDecreaseIndicatorAdjustments(hiaInstrument);
                }
                AddStandbyAdjustments(hiaInstrument, true);
            }
            else if (insDefinition.SupportsCircuitFeature(CircuitFeatures.VcPuTel_91))
            {
                // Families outside the list above that support VcPuTel_91 get the beep and
                // indicator adjustments but no standby.
                AddVCBeepToneAdjustments(hiaInstrument);
                AddVCIncreaseDecreaseIndicatorAdjustments(hiaInstrument);
            }
		}

		private void AddAllVCAdjustments(
			AudiologyInstrumentConfig audiologyInstrumentConfig, HIAInstrument hiaInstrument)
		{
			// Order matters: the DTMF helper runs before AddPushButtons, so beep-tone keys it adds
			// are skipped by the push-button path's guards.
			AddAnalogVCAdjustments(audiologyInstrumentConfig, hiaInstrument);
			AddDigitalVCAdjustments(audiologyInstrumentConfig, hiaInstrument);
            AddCapSwitchVCAdjustments(audiologyInstrumentConfig, hiaInstrument);
		    AddDTMFVCAdjustments(audiologyInstrumentConfig, hiaInstrument);
			AddPushButtons(audiologyInstrumentConfig, hiaInstrument);
			AddRemoteOnlyVCAdjustments(audiologyInstrumentConfig, hiaInstrument);
			// The four press-duration adjustments are added for every instrument, after all VC
			// helpers have run.
			AddInstrumentAdjustmentToInstrument(CreateShortPressAdjustment(hiaInstrument), hiaInstrument);
			AddInstrumentAdjustmentToInstrument(CreateShortPressE2EAdjustment(hiaInstrument), hiaInstrument);
			AddInstrumentAdjustmentToInstrument(CreateExtendedPressAdjustment(hiaInstrument), hiaInstrument);
			AddInstrumentAdjustmentToInstrument(CreateExtendedPressE2EAdjustment(hiaInstrument), hiaInstrument);
		}

		private void FillInstrumentWithAdjustmentsObjects(
			AudiologyInstrumentConfig audiologyInstrumentConfig, HIAInstrument hiaInstrument)
		{
			// Fixed directional mode is set before any adjustment is built when the definition
			// supports DuRmc_13.
			if (hiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.DuRmc_13))
			{
				hiaInstrument.SetFixedDirectional(true);
			}

			AddAllVCAdjustments(audiologyInstrumentConfig, hiaInstrument);

			AddInstrumentAdjustmentToInstrument(CreateWhoopManagementEnabledAdjustment(hiaInstrument), hiaInstrument);
			AddInstrumentAdjustmentToInstrument(CreateHIAAADAvailableAdjustment(hiaInstrument), hiaInstrument);
			AddInstrumentAdjustmentToInstrument(CreateOCLPlusEnabledAdjustment(hiaInstrument), hiaInstrument);
			
			// Memory objects are created after the VC and the three single adjustments above, and
			// before the general adjustments and the feature hook.
			CreateMemoryObjects(audiologyInstrumentConfig, hiaInstrument);
			AddInstrumentAdjustments(audiologyInstrumentConfig, hiaInstrument);
			AddFeatureAdjustments(hiaInstrument);
		}
	}
}
