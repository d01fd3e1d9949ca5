/*
 * Maps a two-state feedback-cancellation sensitivity setting onto firmware parameters of one
 * memory. Choosing a position writes the whole matching value map through the instrument's
 * SetParamValue, while a sync reads back only FBCMinStableGain to decide which state the
 * parameters are in. Both paths refresh the performance string from a list built once from the
 * taper. Whether the adjustment can be used depends on the sibling FeedbackCancellation
 * adjustment. RefreshTaperEnabledStates checks it after each sync, and the EnableMT adjustment
 * also calls it after forcing this adjustment to position 0.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.Instrument;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAFBCSensitivityAdjustment : HIAMemoryAdjustmentBase
    {
        /// <summary>
        /// Parameter values written for LowSensitivity. Both maps share the same keys, so switching
        /// state overwrites every parameter the other state set.
        /// </summary>
        protected Dictionary<ParamIdentifier, int> LowSensitivityParamValuesMap;
        protected Dictionary<ParamIdentifier, int> HighSensitivityParamValuesMap;

        public HIAFBCSensitivityAdjustment()
            : base()
        {
            m_name = AdjustmentName.FeedbackCancellationSensitivity;

            m_undoTextType = UndoTextType.Default;

            // FBCMinStableGain differs between the two maps (2 versus 8), which is what lets
            // GetPositionFromParameters tell the states apart from that single parameter.
            LowSensitivityParamValuesMap = new Dictionary<ParamIdentifier, int>()
            {
                { ParamIdentifier.FBCMinStableGain, 2 },
                { ParamIdentifier.Cancellation256band1_low_sensitivity, 10 },
                { ParamIdentifier.Cancellation256band2_low_sensitivity, 10 },
                { ParamIdentifier.Cancellation256band3_low_sensitivity, 9 },
                { ParamIdentifier.Cancellation256band4_low_sensitivity, 8 },
                { ParamIdentifier.Cancellation256band5_low_sensitivity, 7 },
                { ParamIdentifier.Cancellation256band6_low_sensitivity, 7 }
            };
            HighSensitivityParamValuesMap = new Dictionary<ParamIdentifier, int>()
            {
                { ParamIdentifier.FBCMinStableGain, 8 },
                { ParamIdentifier.Cancellation256band1_low_sensitivity, 6 },
                { ParamIdentifier.Cancellation256band2_low_sensitivity, 6 },
                { ParamIdentifier.Cancellation256band3_low_sensitivity, 5 },
                { ParamIdentifier.Cancellation256band4_low_sensitivity, 4 },
                { ParamIdentifier.Cancellation256band5_low_sensitivity, 3 },
                { ParamIdentifier.Cancellation256band6_low_sensitivity, 3 }
            };
        }

        public override AdjustmentType AdjustmentType
        {
            get
            {
                return AdjustmentType.Fitting;
            }
        }

        protected override void OnParentSet()
        {
            m_undoText = string.Format(System.Globalization.CultureInfo.InvariantCulture, AudiologyTranslator.GetString(AudiologyStringKeys.FBCSensitivityUndoDescription));

            m_ToolTipTextBase = string.Format(System.Globalization.CultureInfo.InvariantCulture, AudiologyTranslator.GetString(AudiologyStringKeys.FBCSensitivityTooltip));

            m_taper = getHIAInstrument(m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.m_name);
        }

        /// <summary>
        /// Only taper entries 0 and 1 are toggled. With FeedbackCancellation on, both entries and
        /// the adjustment become enabled. With it off, they are disabled unless the memory is a
        /// music MECO memory or its target environment is a music environment, in which case the
        /// current states are left as they are. If FeedbackCancellation is absent, nothing changes.
        /// </summary>
        public void RefreshTaperEnabledStates()
        {
            HIAFeedbackCancellationAdjustment fbc = (HIAFeedbackCancellationAdjustment)this.ParentMemory.Adjustments["FeedbackCancellation"];

            if (null != fbc)
            {
                if (fbc.Position == (int)OnOffPosition.On)
                {
                    this.Taper.EnabledStates[0] = true;
                    this.Taper.EnabledStates[1] = true;
                    this.SetEnabled(true);
                }
                else
                {
                    // If the FBC adjustment is turned off, we need to take some action
                    // if the memory environment does not support music.  In those memories,
                    // there is no longer a way to disable feedback cancellation.
                    if (!(this.ParentMemory.IsMusicMECOMemory() 
                        || this.ParentMemory.IsMusicMemoryEnvironment(this.ParentMemory.TargetMemoryEnvironment)))
                    {
                        this.Taper.EnabledStates[0] = false;
                        this.Taper.EnabledStates[1] = false;
                        this.SetEnabled(false);
                    }
                }
            }
        }

        /// <summary>
        /// Reads only FBCMinStableGain at index 0, truncated to int. A value of 8 gives
        /// HighSensitivity, and any other value, such as 2 or 5, gives LowSensitivity, so band
        /// parameters changed elsewhere do not affect the result.
        /// </summary>
        private FBCSensitivity GetPositionFromParameters(HIAInstrument hiaInstrument)
        {
            MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentMemory.MemoryIndex);

            if ((int)hiaInstrument.GetParamValue(firmwareMemory, ParamIdentifier.FBCMinStableGain, 0) != HighSensitivityParamValuesMap[ParamIdentifier.FBCMinStableGain])
            {
                return FBCSensitivity.LowSensitivity;
            }

            return FBCSensitivity.HighSensitivity;
        }

        /// <summary>
        /// The firmware parameters are the reference here: the position derived from them replaces
        /// the current position whenever the two differ.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hiaInstrument = getHIAInstrument(this.ParentMemory.ParentInstrument);
            int currentPosition = this.Position;
            double currentValue = this.Value;
            int positionFromParameters = (int)GetPositionFromParameters(hiaInstrument);
            double valueFromParameters = this.Taper[positionFromParameters];

            if (currentPosition == positionFromParameters)
            {
                // When the position matches but the numeric value does not, the position is
                // re-applied, which rewrites the selected map's parameters. A trusted sync skips
                // this step.
                if (!trusted && currentValue != valueFromParameters)
                {
                    // The adjustment values match, but the numerical values don't (probably because of a mic mode change)
                    this.OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, positionFromParameters, positionFromParameters));
                }
            }
            else
            {
                // The out of sync member is the adjustment
                if (trusted)
                {
                    // A trusted sync moves the position without touching parameters, so the
                    // performance string is set here directly. The untrusted branch goes through
                    // SetPositionInternally instead.
                    SetPositionInternallyWithoutParameterChanges(positionFromParameters);
                    CalculateAndSetPerformanceString(positionFromParameters);
                }
                else
                {
                    SetPositionInternally(positionFromParameters);
                }
            }

            // Runs after every sync, whichever branch was taken, so the enabled states follow the
            // current FeedbackCancellation position.
            RefreshTaperEnabledStates();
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

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hiaInstrument = getHIAInstrument(this.ParentMemory.ParentInstrument);
            MemoryTypeID firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentMemory.MemoryIndex);

            // An undefined position is replaced by HighSensitivity on e itself, so the caller and
            // the performance string see the corrected position.
            if(!Enum.IsDefined(typeof(FBCSensitivity), e.NewPosition))
            {
                e.NewPosition = (int) FBCSensitivity.HighSensitivity;
            }

            FBCSensitivity newPosition = (FBCSensitivity)e.NewPosition;

            // Every entry of the selected map is written, FBCMinStableGain included, which keeps
            // GetPositionFromParameters consistent with the position just set.
            switch (newPosition)
            { 
                case FBCSensitivity.HighSensitivity:
                    foreach (KeyValuePair<ParamIdentifier, int> pair in HighSensitivityParamValuesMap)
                    {
                        hiaInstrument.SetParamValue(firmwareMemory, pair.Key, pair.Value);
                    }
                    break;
                case FBCSensitivity.LowSensitivity:
                    foreach (KeyValuePair<ParamIdentifier, int> pair in LowSensitivityParamValuesMap)
                    {
                        hiaInstrument.SetParamValue(firmwareMemory, pair.Key, pair.Value);
                    }
                    break;
            }

            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        }

        /// <summary>
        /// The performance list is built from the taper on first use only and then indexed by
        /// position, so the position must lie within the taper's range.
        /// </summary>
        private void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = getHIAInstrument(m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
        }
    }
}
