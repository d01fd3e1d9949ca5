/*
 * Drives the self-diagnostics enable setting of an HIA instrument and keeps the dependent
 * end-to-end adjustments in step with it. Any position change writes the position number into two
 * Inst_2 firmware parameters and refreshes the shown text. A change made from outside also
 * switches both beep-tone enable adjustments to 0 when turned off, and may move the remote-control
 * and self-check adjustments. A sync reads the parameter back and maps it to a taper position. It
 * then works out again which dependent adjustments are offered, from this position and from
 * whether a self-diagnostics baseline has been captured.
 */
using System;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIASelfDiagEnable : HIAInstrumentAdjustmentBase
    {
        public HIASelfDiagEnable()
        {
            m_name = AdjustmentNames.SelfDiagEnable;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.IntToolTipMenuSelfDiagEnabled);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.IntStringSelfDiagnostics) + ": " + AudiologyTranslator.GetString(AudiologyStringKeys.IntSelfDiagnosticsEnabled);
            m_undoTextType = UndoTextType.On;
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Classic; }
        }

        public override int EarToEarPsuedoChildAdjustmentPosition()
        {
            return this.Position;
        }

        protected override void OnParentSet()
        {
            // The taper is looked up under this adjustment's name through the parent instrument,
            // so it can only be loaded once the parent is set. The performance string is then
            // refreshed for the stored position.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            CalculateAndSetPerformanceString(m_position);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument instrument = (HIAInstrument) ParentInstrument;

            // The current value is kept so that an untrusted read whose parameter drifted can be
            // detected below, even when old and new values snap to the same taper position.
            double paramValue = base.Value;

            double newParameterValue = instrument.GetParamValue(MemoryTypeID.Inst_2, ParamIdentifier.SelfDiagEn);
            int currentPosition = Position;
            // FindNearestPositionForValue snaps the raw parameter to the closest taper step, so a
            // value between two steps still yields a valid position.
            int newPosition = Taper.FindNearestPositionForValue(newParameterValue);

            if(currentPosition == newPosition)
            {
                // Trusted syncs skip this. An untrusted read whose position matches but whose
                // value differs still goes through OnSetPositionInternally, with old and new both
                // equal to the current position, which writes both Inst_2 parameters again from
                // that position.
                if(!trusted && paramValue != newParameterValue)
                {
                    // NOTE: Send a "valid" position change attempt, to allow e2e master enable to utilize that information to process its parameters correctly.
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, newPosition, newPosition));
                }
            }
            else
            {
                if(trusted)
                {
                    // A trusted value is accepted as it stands: the position moves without writing
                    // parameters back, so the performance string is refreshed by hand on the next
                    // line.
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    // An untrusted value that maps to a different position takes the base class's
                    // normal internal set path instead.
                    base.SetPositionInternally(newPosition);
                }
            }

            // This runs on every sync, whether or not the position changed. Because updatePosition
            // is false, only the remote control's taper and performance string may be refreshed,
            // and no other adjustment's position moves.
            ChangeE2EAdjustments(newPosition, false);
            // The self-check adjustment's enabled state is worked out again only during a sync,
            // not on ordinary position changes.
            UpdateE2EAdjEnableState(newPosition);
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The internal path writes only this adjustment's own parameters and text. The
            // beep-tone enable positions are left alone.
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            // Only a change made from outside spreads to other adjustments, after this
            // adjustment's own parameters have been written.
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument instrument = (HIAInstrument)ParentInstrument;

            // The position number itself is the written value: position 1 writes 1.0 and position
            // 0 writes 0.0. The pass beep-tone enable parameter gets the same value on the next
            // line.
            instrument.SetParamValue(MemoryTypeID.Inst_2, ParamIdentifier.SelfDiagEn, Convert.ToDouble(e.NewPosition));
            instrument.SetParamValue(MemoryTypeID.Inst_2, ParamIdentifier.SelfDiagPassBeepToneEnable, Convert.ToDouble(e.NewPosition));

            CalculateAndSetPerformanceString(e.NewPosition);

            ChangeE2EAdjustments(e.NewPosition, false);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument instrument = (HIAInstrument) ParentInstrument;

            // Turning self-diagnostics off forces both the pass and the fail beep-tone enable
            // adjustments to 0, each only when it exists in the collection. Turning it on leaves
            // them where they are.
            if(e.NewPosition == 0)
            {
                if(instrument.Adjustments[AdjustmentNames.SelfDiagPassBeepTonesEnabled] != null)
                {
                     instrument.Adjustments[AdjustmentNames.SelfDiagPassBeepTonesEnabled].Position = 0;
                }

                if(instrument.Adjustments[AdjustmentNames.SelfDiagFailBeepTonesEnabled] != null)
                {
                    instrument.Adjustments[AdjustmentNames.SelfDiagFailBeepTonesEnabled].Position = 0;
                }
            }

            // Unlike the self-only path, this call passes true, so the self-check and
            // remote-control positions may change.
            ChangeE2EAdjustments(e.NewPosition, true);
        }




        /// <summary>
        /// The self-check initialization and remote-control special feature count as allowed only
        /// when the position is above 0 and a baseline is captured. With updatePosition false, only
        /// the remote control's taper is refreshed. Example: newPosition 0 with a captured baseline
        /// makes the flag false, so on the outside path a remote control at 1 moves to 2, and its
        /// taper is refreshed with false.
        /// </summary>
        protected void ChangeE2EAdjustments(int newPosition, bool updatePosition)
        {
            if(ParentInstrument != null)
            {
                // A missing SelfDiagnostics object counts as having no baseline.
                bool baselineCaptured = ParentInstrument.SelfDiagnostics != null && ParentInstrument.SelfDiagnostics.BaselineCaptured;

                bool selfCheckOrRemoteShouldBeEnabled = newPosition > 0 && baselineCaptured;

                HIAInstrumentAdjustmentBase selfCheckEnabled = ParentInstrument.Adjustments["E2ESelfCheckInitializationEnabled"] as HIAInstrumentAdjustmentBase;
                if(selfCheckEnabled != null)
                {
                        // Only the switch-on case moves the self-check adjustment, to position 1.
                        // When the flag is false, its position is not changed here.
                        if(selfCheckOrRemoteShouldBeEnabled)
                        {
                            if(updatePosition)
                            {
                                selfCheckEnabled.SetPositionInternally(1);
                            }
                        }
                }

                HIAInstrumentAdjustmentBase remoteCtrl = ParentInstrument.Adjustments["RemoteControlSpecialFeature"] as HIAInstrumentAdjustmentBase;
                if(remoteCtrl != null)
                {
                    ITaperAndPerformanceStringUpdateable updateabaleRemoteControl = remoteCtrl as ITaperAndPerformanceStringUpdateable;

                    // A remote control at position 1 moves to 2 when the flag is false; any other
                    // position is kept.
                    if(updatePosition && !selfCheckOrRemoteShouldBeEnabled && remoteCtrl.Position == 1)
                    {
                        remoteCtrl.SetPositionInternally(2);
                    }

                    // Without a captured baseline, the remote control's taper and performance
                    // string are not refreshed at all, even when it implements the update
                    // interface.
                    if(updateabaleRemoteControl != null && baselineCaptured)
                    {
                        updateabaleRemoteControl.UpdateTaperAndPerformanceString(selfCheckOrRemoteShouldBeEnabled);
                    }
                }
            }
        }

        /// <summary>
        /// Enables the self-check initialization adjustment when the position is above 0 and a
        /// baseline is captured, and disables it otherwise. A missing adjustment is skipped.
        /// </summary>
        private void UpdateE2EAdjEnableState(int newPosition)
        {
            if(ParentInstrument != null)
            {
                HIAInstrumentAdjustmentBase selfCheckEnabled = ParentInstrument.Adjustments["E2ESelfCheckInitializationEnabled"] as HIAInstrumentAdjustmentBase;
                if(selfCheckEnabled != null)
                {
                    if(newPosition > 0 && ParentInstrument.SelfDiagnostics != null && ParentInstrument.SelfDiagnostics.BaselineCaptured)
                    {
                        selfCheckEnabled.SetEnabledInternal(true);
                    }
                    else
                    {
                        selfCheckEnabled.SetEnabledInternal(false);
                    }
                }
            }
        }

        protected void CalculateAndSetPerformanceString(int position)
        {
            // The list is built once from the name and taper and then reused; later calls only
            // index into it.
            if(!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }

            // The position indexes the list directly, so it must lie within the range filled from
            // the taper.
            SetPerformanceString(m_performanceStringList[position]);
        }
    }
}
