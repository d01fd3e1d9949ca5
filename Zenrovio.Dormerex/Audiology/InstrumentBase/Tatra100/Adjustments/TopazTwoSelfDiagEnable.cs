/*
 * Controls whether the instrument runs self-diagnostics, writing the adjustment position as the
 * INST_DIAGNOSTIC_ENABLE value in tuning memory. Syncing maps the stored value to a taper position
 * and then either adopts it or reapplies it. A change made externally also turns off the pass and
 * fail beep tone adjustments when diagnostics are disabled. It recomputes the self-check
 * indicators and updates dependent adjustments through ChangeE2EAdjustments.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TopazTwoSelfDiagEnable : HIASelfDiagEnable
    {
        #region Constructors
        public TopazTwoSelfDiagEnable()
        {
        }
        #endregion

        #region Properties
        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.NonPositional; }
        }
        #endregion

        #region Event Overriding

        protected override void OnParentSet()
        {
            // Only the taper and the text for the current position are set when attached; no
            // parameter is written.
            m_taper = ( (HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);

            CalculateAndSetPerformanceString(m_position);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;

            double instrumentValue = Value;
            
            double memStateValue = hiaInstrument.GetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.INST_DIAGNOSTIC_ENABLE);
            int adjustmentPosition = Position;
            // The stored value is mapped to its nearest taper position, so a value lying between
            // taper points still yields a valid position.
            int memStatePosition = Taper.FindNearestPositionForValue(memStateValue);
            
            // Same position: an untrusted sync whose Value differs from memory reapplies the
            // memory position through OnSetPositionInternally, rewriting the parameter. Different
            // and trusted: the memory position is adopted without parameter writes and only the
            // text changes. Different and untrusted: SetPositionInternally moves to it.
            if (adjustmentPosition == memStatePosition)
            {
                if (!trusted && (instrumentValue != memStateValue))
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(adjustmentPosition, memStatePosition, memStatePosition));
                }
            }
            else if (trusted)
            {
                SetPositionInternallyWithoutParameterChanges(memStatePosition);
                CalculateAndSetPerformanceString(memStatePosition);
            }
            else
            {
                SetPositionInternally(memStatePosition);
            }

            // Runs in all three cases, with the memory position and false.
            ChangeE2EAdjustments(memStatePosition, false);
        }

        /// <summary>
        /// Internal changes touch only this adjustment's parameter, text and dependents.
        /// </summary>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// External changes first update this adjustment, then the pass/fail beep adjustments and
        /// indicators.
        /// </summary>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ((HIAInstrument)ParentInstrument).SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.INST_DIAGNOSTIC_ENABLE, System.Convert.ToDouble(e.NewPosition));
            CalculateAndSetPerformanceString(e.NewPosition);

            ChangeE2EAdjustments(e.NewPosition, false);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;
            // Disabling (position 0) also sets the pass and fail beep tone enable adjustments to
            // 0; enabling leaves them unchanged.
            if (e.NewPosition == 0)
            {
                hiaInstrument.Adjustments["SelfDiagPassBeepTonesEnabled"].Position = e.NewPosition;
                hiaInstrument.Adjustments["SelfDiagFailBeepTonesEnabled"].Position = e.NewPosition;
            }

            // Indicators are recalculated only when the definition supports
            // INSTRUMENT_DIAGNOSTICS, and each one only if the indicator manager holds it, using
            // the pediatric group from the fitting data.
            if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.INSTRUMENT_DIAGNOSTICS))
            {
                if (ParentInstrument.IndicatorMgr.Indicators.ContainsKey(IndicatorID.SelfCheckFail))
                {
                    (ParentInstrument.IndicatorMgr.Indicators[IndicatorID.SelfCheckFail] as IndicatorBase).CalculateAvailableStateAndEnabledPosition(
                        (ParentInstrument.FittingMDA as IFittingMdaV1).PediatricGroup);
                }
                if (ParentInstrument.IndicatorMgr.Indicators.ContainsKey(IndicatorID.SelfCheckPass))
                {
                    (ParentInstrument.IndicatorMgr.Indicators[IndicatorID.SelfCheckPass] as IndicatorBase).CalculateAvailableStateAndEnabledPosition(
                        (ParentInstrument.FittingMDA as IFittingMdaV1).PediatricGroup);
                }
            }

            // ChangeThingsThatAffectMyself already called this with false for the same position,
            // so an external change runs the false variant and then the true one.
            ChangeE2EAdjustments(e.NewPosition, true);
        }
        #endregion
    }
}
