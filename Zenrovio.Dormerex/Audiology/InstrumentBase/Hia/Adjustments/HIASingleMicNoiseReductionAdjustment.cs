/*
 * Maps each position of a single-mic noise-reduction adaptation onto a group of firmware
 * parameters in the memory's firmware memory. When a parent is set, RefreshTapersAndToolTips picks
 * the taper tables (Mandarin, IIC or default) and builds the tooltip list from the main taper's
 * length. Each position change, internal or external, runs ChangeThingsThatAffectMyself. It writes
 * the active flag and, for positions above zero, each taper's value at that position, then
 * refreshes the enabled state and the performance string. OnSyncPositionWithParameters works the
 * other way, recovering the position from the stored firmware values. The enabled state is the AND
 * of a coil flag and a music/streaming flag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	/// <summary>
	/// Single mic noise reduction on the gain adaptation affects a number of related parameters, 
	/// all of which are inactive when the AHL value is 0 and active when AHL > 0.
	/// The first three list items are parameters in the HIA in the NBM.  
	/// The other items are described in the Adaptive Features doc, and represent parameters in the firmware CM.
	/// •Noise Reduction -->AGC Input Active - Bool_t --> register #35 in RGM
	/// •Noise Reduction --> max SNR reduction - Integer_t --> p695 in CM  (firmware only, supports igging)
	/// •Noise Reduction -->SNR offset at SNR=0 - Integer_t --> p693 in CM  (firmware only, supports igging)
	///  - this changes Expansion Threshold Slope Offset in the CM
	/// •Gain Table Slope -->offset applied to read dB - Integer_t --> p682 in CM  (firmware only, supports igging)
	/// •Noise Reduction -->Expansion Threshold Default (verify) - Integer_t --> p694 in CM  (firmware only, supports igging)
	/// </summary>
	public class HIASingleMicNoiseReductionAdjustment: HIAMemoryAdjustmentBase
	{
		/// <summary>
		/// ChangeThingsThatAffectMyself reads each of these tapers, and m_taper, at the same new
		/// position, so each one must have an entry for every position m_taper allows.
		/// </summary>
		protected Taper m_SMNRMinimumAttenuation;  //p693
		protected Taper m_SMNRExpansionThresholdOffsetSlope;  //p695
		protected Taper m_AHLPerLevel;  //p694, offset of 15 applied in tapers file
		protected Taper m_SNROffsetDefault; //p672 
		protected Taper m_GainTableSlope; //p673 
		/// <summary>
		/// Both flags start true and SetMyEnabledState combines them, so the adjustment is enabled
		/// only while neither the coil side nor the music side has turned it off.
		/// </summary>
		private bool _enableBasedOnCoil = true;
		private bool _enableBasedOnMusic = true;


		/// <summary>
		/// ai is used only to get the translated synonym placed into the undo text, and that same
		/// formatted text also becomes the tooltip base.
		/// </summary>
		public HIASingleMicNoiseReductionAdjustment(IAudiologyInstrument ai)
			: base()
		{
			m_name = "SingleMicNoiseReduction";
			string tUndoText = string.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.UndoSingleMicNoiseReduction), ai.GetTranslatedSynonym(Synonyms.DirectionalMicrophone));
			m_undoText = tUndoText;
			m_ToolTipTextBase = tUndoText;
			m_undoTextType = UndoTextType.AfterAdjusted;
		}


		private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			HIAInstrument parentInstrument = (HIAInstrument)ParentMemory.ParentInstrument;
			// Every parameter read and write below targets this firmware memory id, which is
			// derived from this adjustment's memory index.
			MemoryTypeID tFirmwareMemoryId = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);

			//get new firmware position values for our parameters
			double tMaxAttenuationLevel = m_taper[e.NewPosition];
			double tMinAttenuationLevel = m_SMNRMinimumAttenuation[e.NewPosition];
			double tExpThreshold = m_SMNRExpansionThresholdOffsetSlope[e.NewPosition];
			double tAHLPerLevelValue = m_AHLPerLevel[e.NewPosition];  //offset of 15 applied in tapers file
			double tSNROffsetDefault = m_SNROffsetDefault[e.NewPosition];
			double tGainTableSlope = m_GainTableSlope[e.NewPosition];

			//is Ave active
			double tGainAdaptationActive = (e.NewPosition == 0) ? 0 : 1;
			// Position 0 writes 0 here and leaves the other parameters at their stored values; any
			// other position writes 1 and then the taper values. For example, position 3 writes 1
			// and then each taper's entry at index 3.
			parentInstrument.SetParamValue(tFirmwareMemoryId, ParamIdentifier.GainAdaptationActive, tGainAdaptationActive);
			//if is Ave, readjust each of my parameters
			if (tGainAdaptationActive == 1)
			{
				parentInstrument.SetParamValue(tFirmwareMemoryId, ParamIdentifier.MaxAttenuationLevel, tMaxAttenuationLevel);
				parentInstrument.SetParamValue(tFirmwareMemoryId, ParamIdentifier.NoiseReductionMinimumAttenuation, tMinAttenuationLevel);
				// The next four parameters are written only when the firmware memory defines them,
				// so an instrument lacking one skips that write. Maximum and minimum attenuation
				// are always written while active.
				if (parentInstrument.GetParamDefinition(tFirmwareMemoryId, ParamIdentifier.NoiseReductionExpansionThresholdOffsetSlope,0) != null)
				{
					parentInstrument.SetParamValue(tFirmwareMemoryId, ParamIdentifier.NoiseReductionExpansionThresholdOffsetSlope, tExpThreshold);
				}
				if (parentInstrument.GetParamDefinition(tFirmwareMemoryId, ParamIdentifier.AttenuationPerAHL,0) != null)
				{
					parentInstrument.SetParamValue(tFirmwareMemoryId, ParamIdentifier.AttenuationPerAHL, tAHLPerLevelValue);
				}
				if (parentInstrument.GetParamDefinition(tFirmwareMemoryId, ParamIdentifier.NoiseReductionSNROffset,0) != null)
				{
					parentInstrument.SetParamValue(tFirmwareMemoryId, ParamIdentifier.NoiseReductionSNROffset, tSNROffsetDefault);
				}
				if (parentInstrument.GetParamDefinition(tFirmwareMemoryId, ParamIdentifier.GainTableSlope,0) != null)
				{
					parentInstrument.SetParamValue(tFirmwareMemoryId, ParamIdentifier.GainTableSlope, tGainTableSlope);
				}


			}
			//enable iff Ave is on and AI is not Streaming
			SetEnabledBasedOnMusicFeature(null);
			SetMyEnabledState();
			//set my HIA position
			CalculateAndSetPerformanceString(e.NewPosition);

			CommonAdjustmentFunctions.SetCommonEnvironmentFlags(parentInstrument, ParentMemory.MemoryIndex);

		}

		private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			//n/a
		}

		/// <summary>
		/// Builds the performance string list once, from the adjustment name, an optional suffix
		/// and the current m_taper, then caches it; later calls only index into the cached list.
		/// </summary>
		protected void CalculateAndSetPerformanceString(int position)
		{
			if (!m_performanceListFilled)
			{
				string suffix = "";
				// Devices matched by this check get a suffixed name, so their performance strings
				// come from a separate lookup entry.
				if (CommonAdjustmentFunctions.IsProAkustikDefeaturedZSeriesDevice(m_parentInstrument.Definition))
				{
					suffix = "_ProAkustik";
				}
				m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(base.Name + suffix, m_taper);
				m_performanceListFilled = true;
			}
			// position is used directly as an index into the cached list, so it must lie within
			// the list built from m_taper.
			SetPerformanceString(m_performanceStringList[position]);

		}



        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Adaption; }
        }


		/// <summary>
		/// Tapers and tooltips are loaded as soon as a parent exists, because both depend on the
		/// parent instrument's definition and taper lookup; base.OnParentSet is not called.
		/// </summary>
		protected override void OnParentSet()
		{
			RefreshTapersAndToolTips();
		}

        public void RefreshTapersAndToolTips()
        {
            RefreshTapersAndToolTips(false);
        }


        /// <summary>
        /// A factory reset forces useMandarinParameters to false, so the default or IIC tables load
        /// even on instruments that would otherwise use the Mandarin set. Mandarin takes precedence
        /// over IIC for the main, SNR offset and gain slope tapers. The expansion slope taper is
        /// the same in every case, and the minimum attenuation and AHL tapers distinguish only
        /// Mandarin from the rest.
        /// </summary>
        public virtual void RefreshTapersAndToolTips(bool forFactoryReset)
		{

            bool useMandarinParameters = !forFactoryReset && ParentMemory.ParentInstrument.UseMandarinParameters();
            bool capabilityIIC = ParentMemory.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.IIC);
			string parenPostFix = "";
			// This suffix is applied only to the IIC maximum-attenuation taper name; the other
			// taper names ignore it.
			if (CommonAdjustmentFunctions.IsProAkustikDefeaturedZSeriesDevice(m_parentInstrument.Definition))
			{
				parenPostFix = "_ProAkustik";
			}
			if (useMandarinParameters)
			{
				m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("SMNRMaximumAttenuationMandarin");
				m_SNROffsetDefault = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("SNROffsetDefaultMandarin");
				m_GainTableSlope = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("GainTableSlopeMandarin");
			}
			else if (capabilityIIC)
			{
				m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("SMNRMaximumAttenuationIIC" + parenPostFix);
				m_SNROffsetDefault = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("SNROffsetDefaultIIC");
				m_GainTableSlope = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("GainTableSlopeIIC");
			}
			else
			{
				m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("SMNRMaximumAttenuation");
				m_SNROffsetDefault = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("SNROffsetDefault");
				m_GainTableSlope = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("GainTableSlope");
			}
			m_SMNRExpansionThresholdOffsetSlope = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("SMNRExpansionThresholdOffsetSlope");
			if (useMandarinParameters)
			{
				m_SMNRMinimumAttenuation = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("SMNRMinimumAttenuationMandarin");
				m_AHLPerLevel = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("AHLPerLevelMandarin");
			}
			else
			{
				m_SMNRMinimumAttenuation = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("SMNRMinimumAttenuation");
				m_AHLPerLevel = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("AHLPerLevel");
			}

			// IIC capability is passed as the aggressive flag, which changes the last tooltip
			// figure from 12 dB to 20 dB.
			LoadGainAdaptationToolTips(capabilityIIC);
		}


        /// <summary>
        /// Builds one tooltip per taper position, up to five. Index 0 is the off text, and the dB
        /// figures after it are fixed numbers, not values read from the taper. For example, a
        /// 5-entry taper gives off, 6, 8, 10 and 12 dB (20 instead of 12 when aggresiveSetting is
        /// true). A 4-entry taper gives only off, 6 and 8, because 10 and the last figure need at
        /// least five entries.
        /// </summary>
        protected void LoadGainAdaptationToolTips(bool aggresiveSetting)
        {
			List<string> loadingList = new List<string>();
			loadingList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.TurnOffAdaptiveVoiceQuality));

			// The template keeps a literal {0} placeholder, so each later Format call inserts the
			// dB number between the translated prefix and the unit.
			string dB_template = string.Format(CultureInfo.CurrentCulture,
				"{0} {1} {2}",
				AudiologyTranslator.GetString(AudiologyStringKeys.SetMaximumNoiseReductionTo),
				"{0}",
				AudiologyTranslator.GetString(AudiologyStringKeys.dB));
			if (m_taper.Count >= 2)
				loadingList.Add(string.Format(CultureInfo.CurrentCulture, dB_template, 6));
			if (m_taper.Count >= 3)
				loadingList.Add(string.Format(CultureInfo.CurrentCulture, dB_template, 8));
			if (m_taper.Count >= 5)
			{
				loadingList.Add(string.Format(CultureInfo.CurrentCulture, dB_template, 10));
				if (aggresiveSetting)
				{
					loadingList.Add(string.Format(CultureInfo.CurrentCulture, dB_template, 20));
				}
				else
				{
					loadingList.Add(string.Format(CultureInfo.CurrentCulture, dB_template, 12));
				}
			}

			m_ToolTipList = loadingList.ToArray();
		}



		protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			ChangeThingsThatAffectMyself(e);
		}

		protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
			ChangeThingsThatAffectMyself(e);
			ChangeThingsThatAffectOtherAdjustments(e);
		}

		/// <summary>
		/// The position is recovered from firmware. It is 0 when the active flag reads 0; otherwise
		/// it is the taper position whose value is nearest the stored maximum attenuation level.
		/// For example, a stored level equal to the taper entry at index 2 gives 2.
		/// </summary>
		protected override void OnSyncPositionWithParameters(bool trusted)
		{
			HIAInstrument parentInstrument = (HIAInstrument)m_parentInstrument;
			MemoryTypeID tFirmwareMemoryId = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);

			double tPosValue = Value;
			double tAdaptationActiveValue = parentInstrument.GetParamValue(tFirmwareMemoryId, ParamIdentifier.MaxAttenuationLevel);
			double tAdaptationActiveValue2 = parentInstrument.GetParamValue(tFirmwareMemoryId, ParamIdentifier.GainAdaptationActive, 0);
			int tPos = Position;
			int tPosRecalc = 0;
			if (tAdaptationActiveValue2 == 0.0)
			{
				tPosRecalc = 0;
			}
			else
			{
				tPosRecalc = Taper.FindNearestPositionForValue(tAdaptationActiveValue);
			}
			// The enabled state is refreshed before any position decision, so it follows the
			// current memory environment even when the position does not change.
			SetEnabledBasedOnMusicFeature(null);
			SetMyEnabledState();
			// When the position already matches, only an untrusted sync acts, and only if Value
			// differs from the stored level. When the position differs, a trusted sync moves it
			// without parameter writes, while an untrusted one goes through SetPositionInternally.
			if (tPos == tPosRecalc)
			{
				if (!trusted)
				{
					if (tPosValue != tAdaptationActiveValue)
					{
						// The old and new positions are both tPos, which forces a full rewrite of
						// the parameters at the unchanged position.
						OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(tPos, tPosRecalc, tPosRecalc));
					}
				}
			}
			else
			{
				if (trusted)
				{
					// This path skips parameter writes, so the performance string has to be
					// updated here explicitly.
					SetPositionInternallyWithoutParameterChanges(tPosRecalc);
					CalculateAndSetPerformanceString(tPosRecalc);
				}
				else
				{
					SetPositionInternally(tPosRecalc);
				}
			}
		}


		protected void SetMyEnabledState()
		{
			SetEnabled(_enableBasedOnCoil && _enableBasedOnMusic);
		}


		/// <summary>
		/// An explicitly set performance string wins. Otherwise the list is built on first read if
		/// a parent exists, and the entry at the current position is returned; with no parent and
		/// no list yet, the result is null.
		/// </summary>
		public override string PerformanceString
		{
			get
			{
				if (m_performanceString == null)
				{
					if (!m_performanceListFilled)
					{
						if (this.m_parentInstrument != null)
						{
							string suffix = "";
							if (CommonAdjustmentFunctions.IsProAkustikDefeaturedZSeriesDevice(m_parentInstrument.Definition))
							{
								suffix = "_ProAkustik";
							}
							m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(base.m_name + suffix, m_taper);
							m_performanceListFilled = true;
						}
					}
					if (m_performanceStringList != null)
					{
						return m_performanceStringList[m_position];
					}
					else return null;
				}
				return m_performanceString;
			}
		}

		/// <summary>
		/// Sets the enabled state directly, bypassing the coil and music flags; the next
		/// SetMyEnabledState call replaces it with their combination.
		/// </summary>
		public void SetEnabledToCallInternalMethod(bool enable)
		{
			SetEnabled(enable);
		}

		public void SetEnabledBasedOnCoil(bool enable)
		{
			_enableBasedOnCoil = enable;
			SetMyEnabledState();
		}

		public void SetEnabledBasedOnMusicFeature(bool? musicMemory)
		{
			// musicMemory is null when we're coming from a native change, and it needs to be set here. 
			// if not null, it specifies whether we are in a music memory, and has already been set.
			if (musicMemory == null)
			{
				var memEnvironment = ((IFittingMdaV1)ParentMemory.ParentInstrument.FittingMDA).GetMemoryEnvironment(ParentMemory.MemoryIndex);
				// Music enablement is false only when the memory environment is TelecoilStreaming
				// and the definition supports NewAutocoil; every other combination enables it.
				_enableBasedOnMusic = !(memEnvironment == MemoryEnvironment.TelecoilStreaming
					&& ParentMemory.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.NewAutocoil));
			}
			else { _enableBasedOnMusic = musicMemory.Value; }

			SetMyEnabledState();
		}
		/// <summary>
		/// Builds parameter states for GainAdaptationActive and MaxAttenuationLevel, each created
		/// with value -99.0, and passes them to GetBestFitSettingsForParameters. The Value read
		/// back from each state is then written to the firmware memory. An untrusted sync follows,
		/// so the position, the enabled state and, through it, the remaining taper parameters
		/// follow the written values.
		/// </summary>
		public virtual void SetToBestFitSetting()
		{

            ParameterState maximumAttenuationParameter = new ParameterState(ParamIdentifier.GainAdaptationActive, 0, -99.0);
			ParameterState aveInUseParameter = new ParameterState(ParamIdentifier.MaxAttenuationLevel, 0, -99.0);
            

            ParameterStates bestFitParametersForMemory = new ParameterStates();
			bestFitParametersForMemory.Add(maximumAttenuationParameter);
			bestFitParametersForMemory.Add(aveInUseParameter);

			CommonAdjustmentFunctions.GetBestFitSettingsForParameters((HIAInstrument)m_parentInstrument, 
				ParentMemory.MemoryIndex, 
				bestFitParametersForMemory);

			MemoryTypeID memId = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
			// ergo, set the actual parameters in the parentinstrument, not just the states.
			((HIAInstrument)m_parentInstrument).SetParamValue(memId, maximumAttenuationParameter.ParamIdentifier, maximumAttenuationParameter.Value);
			((HIAInstrument)m_parentInstrument).SetParamValue(memId, aveInUseParameter.ParamIdentifier, aveInUseParameter.Value);

            OnSyncPositionWithParameters(false); 
        }

    }
}
