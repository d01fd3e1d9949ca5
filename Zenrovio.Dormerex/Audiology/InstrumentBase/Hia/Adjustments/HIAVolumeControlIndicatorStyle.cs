using System;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Adjustment that picks the volume-control indicator style; its value selects scheme 1
    /// (default) or scheme 2, and each change rewrites every volume-control indicator's repeats,
    /// post-cues and tones to match.
    /// </summary>
    public class HIAVolumeControlIndicatorStyle : HIAInstrumentAdjustmentBase,
        IFunctionLikeDRUC
    {
        /// <summary>
        /// Memory type used when an indicator has no underlying parameter holder.
        /// </summary>
        private const MemoryTypeID NoMemoryTypeID = (MemoryTypeID)(-1);

        /// <summary>
        /// Constructor fills in all the data members for this class.
        /// </summary>
        public HIAVolumeControlIndicatorStyle()
        {
            m_name = "VolumeControlIndicatorStyle";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.spb_HIAVolumeControlIndicatorStyle);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.spb_HIAVolumeControlIndicatorStyle);
            m_undoTextType = UndoTextType.PROPER_NAME_PROPER_UNITS;
        }

        /// <summary>
        /// OnParentSet event handler sets the position in the taper for this instrument.
        /// </summary>
        protected override void OnParentSet()
        {
            m_taper = ParentHIAInstrument.TaperLookup.GetAdjustmentTaper(m_name);
        }

        /// <summary>
        /// OnSetPositionInternally
        /// This is a hook for when the position is set from the diag side.  It makes the specified tasks occur.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// OnSetPositionExternally event handler makes the specified tasks occur when an external adjustment occurs.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Protected method called by OnSyncPositionWithParameters to actually sync the UI position and parameter memory values.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // Get the HIAInstrument instance
            var hiaInstrument = ((HIAInstrument)ParentInstrument);

            // Get the position and the value
            double value = Value;
            int position = Position;

            // The style is inferred from the minimum indicator's post-cue flag, because only
            // scheme 2 sets it to 1; any nonzero value maps to position 1, otherwise position 0.
            int index;

            //clamp the style to a valid value
            index = hiaInstrument.GetParamValue(MemoryTypeID.VCMinIndicator,
                                                          ParamIdentifier.TonesPostCueOff) != 0 ? 1 : 0;

            //DRUC configurations should NOT allow the volume control indicator
            //to be user-selectable.
            if (!IsStyleSwitchingAllowedForDevice())
            {
                // When switching is not allowed and the inferred position is not 0, this forces
                // position 0 through the external path, so the indicators are rewritten for scheme
                // 1, and then the adjustment is disabled.
                HandleDisableLogicWithPosition(index);
            }
            else
            {
                // Only the UI position is moved here; parameters are left untouched because they
                // were just read from the device.
                SetPositionInternallyWithoutParameterChanges(index);
            }


            // Determine the performance string
            CalculateAndSetPerformanceString(index);
        }

        /// <summary>
        /// AdjustmentType (enum) returns the type of this adjustment.
        /// </summary>
        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Undefined; }
        }

        /// <summary>
        /// Changes the parameters/performance strings/UI positions.
        /// </summary>
        /// <param name="e"></param>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The position must be stored before the tones are configured, since that step reads
            // Value to choose the scheme.
            m_position = e.NewPosition;
            ConfigureIndicatorTonesForCurrentStyleAndSettings();
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ResetVolumeControlIndicators();
        }

        /// <summary>
        /// Checks to see if we should enable the style adjustment
        /// </summary>
        private bool IsStyleSwitchingAllowedForDevice()
        {
            // Switching is blocked for DRUC or Spun circuits, or while the instrument functions
            // like DRVC, so such devices stay on position 0.
            if (ParentHIAInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.UseDRUC) ||
                ParentHIAInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.UseSpun) ||
                ParentHIAInstrument.FunctionsLikeDRVC)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// CalculateAndSetPerformanceString is used to get the proper performance string and set it on the adjustment.
        /// </summary>
        protected void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }
            // The list is filled once from the taper, so the position must be a valid index into
            // that taper.
            SetPerformanceString(m_performanceStringList[position]);
        }

        /// <summary>
        /// Called when the volume-control range changes; scheme 2 derives its counts from that
        /// range, so the tones are recomputed, and the levels and frequencies are reset only in
        /// scheme 2.
        /// </summary>
        public void UpdateIndicatorsForVCRangeChange()
        {
            ConfigureIndicatorTonesForCurrentStyleAndSettings();

            if (Value == 2)
            {
                ResetVolumeControlIndicators();
            }
        }

        /// <summary>
        /// ResetVolumeControlIndicator is used to reset the indicators for the volume control indicator adjustments.
        /// </summary>
        private void ResetVolumeControlIndicators()
        {
            // Get the pediatric group
            PediatricGroup pediatricGroup = ((IFittingMdaV1)m_parentInstrument.FittingMDA).PediatricGroup;

            // Determine what the levels should be
            ParentInstrument.IndicatorMgr.DetermineBeepToneLevelsForSpecifiedIndicatorIDs(
                IndicatorGroupType.VolumeControlIndicator.GetRelatedIndicators(), pediatricGroup);

            // Determine what the frequencies should be
            ParentInstrument.IndicatorMgr.DetermineBeepToneFrequenciesForSpecifiedIndicatorIDs(
                IndicatorGroupType.VolumeControlIndicator.GetRelatedIndicators());

            // This runs after the levels and frequencies are set, so the enabled and available
            // states are computed from the new values.
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForVolumeIndicators(ParentInstrument, true, false);
        }

        private void ConfigureIndicatorTonesForCurrentStyleAndSettings()
        {
            VolumeControlIndicatorSettings settings;

            // Any value other than 2, including a fractional one truncated by the cast, falls back
            // to scheme 1.
            switch ((int)Value)
            {
                case 2:
                    settings = CalculateIndicatorValuesForScheme2();
                    break;

                // Style 1 is default case
                default:
                    settings = CalculateIndicatorValuesForScheme1();
                    break;
            }

            // The parameters are written before the frequency adjustments are re-applied below, so
            // they apply their positions against the new configuration.
            ApplyVolumeControlIndicatorSettings(settings);

            var relatedIndicators = IndicatorGroupType.VolumeControlIndicator.GetRelatedIndicators();

            // The two steps above will probably cause other adjustments to change position internally. We need to re-set
            // the firmware params for the frequency adjustments based on the current position and configuration
            foreach (var indicatorId in relatedIndicators)
            {
                // Indicators that this instrument does not have are skipped, and so are those
                // whose frequency is not an HIAAdjustmentBase.
                if (ParentInstrument.IndicatorMgr.Indicators.Keys.Contains(indicatorId))
                {
                    var adjustment = ParentInstrument.IndicatorMgr.Indicators[indicatorId].Frequency as HIAAdjustmentBase;

                    if (adjustment == null)
                    {
                        continue;
                    }

                    // Re-setting the current position forces its firmware parameters to be written
                    // again without moving it.
                    adjustment.SetPositionInternally(adjustment.Position);
                }
            }
        }

        /// <summary>
        /// Scheme 1 uses fixed values: four max repeats, two home repeats, and no post-cues
        /// anywhere.
        /// </summary>
        private VolumeControlIndicatorSettings CalculateIndicatorValuesForScheme1()
        {
            return new VolumeControlIndicatorSettings()
            {
                VCMaxRepeatCount = 4,
                VCIncrementRepeatCount = 0,
                VCHomeRepeatCount = 2,
                VCDecrementRepeatCount = 0,
                VCMinRepeatCount = 0,
                VCMinToneIndex = 123,
                VCIncrementToneIndex = 119,
                VCDecrementToneIndex = 120
            };
        }

        private VolumeControlIndicatorSettings CalculateIndicatorValuesForScheme2()
        {
            var settings = new VolumeControlIndicatorSettings();

            // Adjust the repeats based on the adjustment values
            var adjustments = ParentInstrument.Adjustments;
            // Reserve gain positions are 0 = off, 1 = unpaired, and anything higher = paired.
            int rgPosition = adjustments["ReserveGain"].Position;

            switch (rgPosition)
            {
                // Off: post cue on the home indicator.
                case 0:
                    settings.VCHomePostCueEnable = 1;
                    break;

                // Unpaired: 3 Max with Post Cue
                case 1:
                    settings.VCMaxRepeatCount = 3;
                    settings.VCMaxPostCueEnable = 1;
                    break;

                // Paired: 4 max repeats with a post cue, 3 increment repeats.
                default:
                    settings.VCMaxRepeatCount = 4;
                    settings.VCIncrementRepeatCount = 3;
                    settings.VCMaxPostCueEnable = 1;                   
                    break;
            }

            // The attenuation position is shifted to be 1-based, so position 0 gives a limit of 1,
            // which puts one repeat on min; any higher limit puts one repeat on decrement instead.
            var attenuationLimit = adjustments["VolumeControlAttenuationLimit"].Position + 1;

            if (attenuationLimit == 1)
            {
                settings.VCMinRepeatCount = 1;
            }
            else
            {
                settings.VCDecrementRepeatCount = 1;
            }


            // Tones in scheme 2
            settings.VCMinToneIndex = 135;
            settings.VCIncrementToneIndex = 133;
            settings.VCDecrementToneIndex = 134;
            // Scheme 2 always sets the min post-cue, and the style sync relies on that flag to
            // detect scheme 2.
            settings.VCMinPostCueEnable = 1;

            return settings;
        }

        /// <summary>
        /// Applies the scheme to the diagnostics side.
        /// </summary>
        /// <param name="settings"></param>
        private void ApplyVolumeControlIndicatorSettings(VolumeControlIndicatorSettings settings)
        {
            // Every field is written, including the zeros, so values left over from the other
            // scheme are cleared. The home tone index is never written.
            ParentHIAInstrument.SetParamValue(MemoryTypeID.VCMaxIndicator,
                    ParamIdentifier.TonesPostCueOff, settings.VCMaxPostCueEnable);

            ParentHIAInstrument.SetParamValue(MemoryTypeID.VCMaxIndicator,
                ParamIdentifier.TonesRepeatCount, settings.VCMaxRepeatCount);

            ParentHIAInstrument.SetParamValue(MemoryTypeID.VCIncrementIndicator,
                ParamIdentifier.TonesPostCueOff, settings.VCIncrementPostCueEnable);

            ParentHIAInstrument.SetParamValue(MemoryTypeID.VCIncrementIndicator,
                ParamIdentifier.TonesRepeatCount, settings.VCIncrementRepeatCount);

            ParentHIAInstrument.SetParamValue(MemoryTypeID.VCIncrementIndicator,
                ParamIdentifier.TonesIndex, settings.VCIncrementToneIndex);

            ParentHIAInstrument.SetParamValue(MemoryTypeID.VCHomeIndicator,
                ParamIdentifier.TonesPostCueOff, settings.VCHomePostCueEnable);

            ParentHIAInstrument.SetParamValue(MemoryTypeID.VCHomeIndicator,
                ParamIdentifier.TonesRepeatCount, settings.VCHomeRepeatCount);

            ParentHIAInstrument.SetParamValue(MemoryTypeID.VCDecrementIndicator,
                ParamIdentifier.TonesPostCueOff, settings.VCDecrementPostCueEnable);

            ParentHIAInstrument.SetParamValue(MemoryTypeID.VCDecrementIndicator,
                ParamIdentifier.TonesRepeatCount, settings.VCDecrementRepeatCount);

            ParentHIAInstrument.SetParamValue(MemoryTypeID.VCDecrementIndicator,
                ParamIdentifier.TonesIndex, settings.VCDecrementToneIndex);

            ParentHIAInstrument.SetParamValue(MemoryTypeID.VCMinIndicator,
                ParamIdentifier.TonesPostCueOff, settings.VCMinPostCueEnable);

            ParentHIAInstrument.SetParamValue(MemoryTypeID.VCMinIndicator,
                ParamIdentifier.TonesRepeatCount, settings.VCMinRepeatCount);

            ParentHIAInstrument.SetParamValue(MemoryTypeID.VCMinIndicator,
                ParamIdentifier.TonesIndex, settings.VCMinToneIndex);
        }

        /// <summary>
        /// Scheme 2 of the volume control indicators calls out several configurations for each indicator based on the
        /// value of other adjustments on the screen.
        /// 
        /// The three return values are the isEnabled flag, the isVisible flag, and the underlying general parameter
        /// </summary>
        /// <returns></returns>
        public Tuple<bool, bool, MemoryTypeID> GetIndicatorAdjustmentConfigurationForScheme2(IndicatorID indicator)
        {
            // Get all the relevant values from the HI screen for this scheme to work
            var adjustments = ParentInstrument.Adjustments;

            int reserveGainPosition = adjustments["ReserveGain"].Position;
            int attenuationLimit = adjustments["VolumeControlAttenuationLimit"].Position + 1;

            bool isEnabled, isVisible;
            MemoryTypeID holderKeyForValue;

            // Example: reserve gain 1 gives high=false, lowAsOpposedToOff=true and isOn=true;
            // reserve gain 2 gives high=true and isOn=false.
            bool reserveGainHigh = reserveGainPosition > 1;
            bool reserveGainLowAsOpposedToOff = reserveGainPosition > 0;
            bool reserveGainIsOn = reserveGainPosition == 1;

            bool volumeControlIndicatorRangeLow = attenuationLimit == 1;
            bool volumeControlIndicatorRangeHigh = attenuationLimit > 1;
            // Because the limit is position + 1, it is always at least 1 for a non-negative
            // position, so this flag holds whenever the range is valid.
            bool volumeControlIndicatorRangeEnabled = attenuationLimit > 0;

            if (indicator == IndicatorID.VolumeControlMaxIndicator)
            {
                holderKeyForValue = reserveGainHigh
                    ? MemoryTypeID.VCMaxIndicator
                    : NoMemoryTypeID;
                isEnabled = reserveGainHigh;
                isVisible = reserveGainHigh;
            }
            else if (indicator == IndicatorID.VolumeControlIncrementIndicator)
            {
                // When reserve gain is unpaired, the increment indicator borrows the max
                // indicator's parameters, since scheme 2 puts the max repeats and post-cue there.
                if (reserveGainIsOn)
                {
                    holderKeyForValue = MemoryTypeID.VCMaxIndicator;
                }
                else if (reserveGainLowAsOpposedToOff)
                {
                    holderKeyForValue = MemoryTypeID.VCIncrementIndicator;
                }
                else
                {
                    holderKeyForValue = NoMemoryTypeID;
                }
                isEnabled = reserveGainLowAsOpposedToOff;
                isVisible = reserveGainIsOn;
            }
            else if (indicator == IndicatorID.VolumeControlHomeIndicator)
            {
                // Always have home in scheme two.
                holderKeyForValue = MemoryTypeID.VCHomeIndicator;
                isEnabled = true;
                isVisible = !reserveGainLowAsOpposedToOff;
            }
            else if (indicator == IndicatorID.VolumeControlDecrementIndicator)
            {
                // At range 1 the decrement indicator reads from the min holder, where scheme 2
                // placed the single repeat.
                holderKeyForValue = volumeControlIndicatorRangeLow
                    ? MemoryTypeID.VCMinIndicator
                    : MemoryTypeID.VCDecrementIndicator;

                isEnabled = volumeControlIndicatorRangeEnabled;
                isVisible = volumeControlIndicatorRangeLow;
            }
            else if (indicator == IndicatorID.VolumeControlMinIndicator)
            {
                holderKeyForValue = volumeControlIndicatorRangeHigh
                    ? MemoryTypeID.VCMinIndicator
                    : NoMemoryTypeID;

                isEnabled = volumeControlIndicatorRangeHigh;
                isVisible = volumeControlIndicatorRangeHigh;
            }
            else
            {
                // Only the five volume-control indicators are accepted.
                throw new ArgumentOutOfRangeException("Invalid IndicatorID: " + indicator);
            }

            return Tuple.Create(isEnabled, isVisible, holderKeyForValue);
        }

        /// <summary>
        /// In Scheme 2, this method will dynamically remap the indicator.
        /// </summary>
        /// <param name="indicator"></param>
        /// <returns></returns>
        public IndicatorID DetermineUnderlyingIndicator(IndicatorID indicator)
        {
            var underlyingIndicator = indicator;

            // Remapping applies only in scheme 2 and only to increment and decrement; a
            // NoMemoryTypeID holder matches no case and leaves the indicator unchanged.
            if (Value == 2)
            {
                if (indicator == IndicatorID.VolumeControlIncrementIndicator
                    || indicator == IndicatorID.VolumeControlDecrementIndicator)
                {
                    var configuration = GetIndicatorAdjustmentConfigurationForScheme2(indicator);

                    switch (configuration.Item3)
                    {
                        case MemoryTypeID.VCMaxIndicator:
                            underlyingIndicator = IndicatorID.VolumeControlMaxIndicator;
                            break;

                        case MemoryTypeID.VCIncrementIndicator:
                            underlyingIndicator = IndicatorID.VolumeControlIncrementIndicator;
                            break;

                        case MemoryTypeID.VCDecrementIndicator:
                            underlyingIndicator = IndicatorID.VolumeControlDecrementIndicator;
                            break;

                        case MemoryTypeID.VCMinIndicator:
                            underlyingIndicator = IndicatorID.VolumeControlMinIndicator;
                            break;
                    }
                }
            }

            return underlyingIndicator;
        }

        private void HandleDisableLogicWithPosition(int position)
        {
            // The external handler runs only when the position actually differs, so a device
            // already at 0 keeps its parameters.
            if (position != 0)
            {
                m_position = 0;
                OnSetPositionExternally(new AdjustmentPositionChangeAttemptedEventArgs(0, 0, 0));
            }

            SetEnabled(false);
        }

        public void StartFunctioningLikeDRUC(int unused)
        {
            HandleDisableLogicWithPosition(Position);
        }

        public void StopFunctioningLikeDRUC(int unused)
        {
            SetEnabled(true);
        }

        #region Data Class

        /// <summary>
        /// A dedicated class to hold all the variables for the indicator
        /// schemes so it's easy to set all variables an once.
        /// </summary>
        private class VolumeControlIndicatorSettings
        {
            /// <summary>
            /// This default of 2 matches scheme 1's explicit home count, so both schemes keep two
            /// home repeats.
            /// </summary>
            private const int VC_HOME_REPEAT_COUNT = 2;

            public int VCMaxPostCueEnable { get; set; }

            public int VCMaxRepeatCount { get; set; }

            public int VCIncrementPostCueEnable { get; set; }

            public int VCIncrementRepeatCount { get; set; }

            public int VCIncrementToneIndex { get; set; }

            public int VCHomePostCueEnable { get; set; }

            public int VCHomeRepeatCount { get; set; }

            public int VCDecrementPostCueEnable { get; set; }

            public int VCDecrementRepeatCount { get; set; }

            public int VCDecrementToneIndex { get; set; }

            public int VCMinPostCueEnable { get; set; }

            public int VCMinRepeatCount { get; set; }

            public int VCMinToneIndex { get; set; }

            /// <summary>
            /// Set base values so that they are not repeatedly written in both initializations.
            /// </summary>
            public VolumeControlIndicatorSettings()
            {
                VCMaxPostCueEnable = 0;
                VCMaxRepeatCount = 0;
                VCIncrementPostCueEnable = 0;
                VCIncrementRepeatCount = 0;
                VCHomePostCueEnable = 0;
                VCHomeRepeatCount = VC_HOME_REPEAT_COUNT;
                VCDecrementPostCueEnable = 0;
                VCDecrementRepeatCount = 0;
                VCMinPostCueEnable = 0;
                VCMinRepeatCount = 0;
                // The increment and decrement tone indices are left at 0 unless a scheme sets
                // them.
                VCMinToneIndex = 0;
            }
        }

        #endregion
    }
}
