using System;
using System.Collections.Generic;
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// Represents the Enabled state of the memory beep / telephone switching beep tones.
    /// </summary>
    public class TatraMemoryChangeBeepTonesEnabled : HIAInstrumentAdjustmentBase, ICrosBiCrosAdjustment
    {
        public TatraMemoryChangeBeepTonesEnabled()
            : base()
        {
            m_name = "MemoryChangeBeepTonesEnabled";
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIAMemoryChangeBeepTonesEnabled_UndoText);
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIAMemoryChangeBeepTonesEnabled_ToolTip);
            m_undoTextType = UndoTextType.EnableDisable;
        }

        /// <summary>
        /// Gets the type of the adjustment.
        /// </summary>
        /// <value>The type of the adjustment.</value>
        public override AdjustmentType AdjustmentType
        {
            get
            {
                return AdjustmentType.Primary;
            }
        }

        /// <summary>
        /// Synchronizes the Position of the Adjustment with what is set in the Instrument.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            TatraInstrument tatraInstrument = ParentInstrument as TatraInstrument;

            double mixedIncludeValue = 0;
            bool isMixed = false;
            bool hasBeenSet = false;

            // Enumerate over memories, ignore the one where it's forced on (BTE, microphone style) and don't count that in the mixed state
            foreach (IMemory memory in tatraInstrument.BaseMemories)
            {
                if (!tatraInstrument.SwitchToMemoryIndexPlaysTelephoneBeepTone(memory.MemoryIndex))
                {
                    if (hasBeenSet)
                    {
                        // Stops at the first memory whose value differs from the first included
                        // memory. The position is then taken from that first value.
                        if (mixedIncludeValue != tatraInstrument.GetParamValue(MemoryTypeID.Tatra_OutputMode, ParamIdentifier.MemoryChangeBeepTonesEnabled, memory.MemoryIndex))
                        {
                            isMixed = true;
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }
                    else
                    {
                        mixedIncludeValue = tatraInstrument.GetParamValue(MemoryTypeID.Tatra_OutputMode, ParamIdentifier.MemoryChangeBeepTonesEnabled, memory.MemoryIndex);
                        hasBeenSet = true;
                    }
                }
            }

            int oldPosition = this.Position;
            // If every memory is skipped, mixedIncludeValue stays 0 and the position resolves to
            // the taper entry nearest 0.
            int newPosition = this.Taper.FindNearestPositionForValue(mixedIncludeValue);

            if (oldPosition == newPosition)
            {
                // The position is unchanged, but untrusted mixed memories are re-written.
                // OnSetPositionInternally re-syncs the beep parameters so all memories agree.
                if ((trusted == false) && (isMixed == true))
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                }
            }
            else
            {
                if (trusted == true)
                {
                    // Trusted data is only reflected in the UI and is not written back. The
                    // performance string must be set separately because no position-change handler
                    // runs.
                    this.SetPositionInternallyWithoutParameterChanges(newPosition);
                    this.CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    this.SetPositionInternally(newPosition);
                }
            }
        }

        /// <summary>
        /// Handles determining and setting the Performance String and configures the other adjustments if necessary.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Handles determining and setting the Performance String and configures the other adjustments if necessary.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Takes care of any work that may need to be done for related adjustments.
        /// </summary>
        /// <param name="e"></param>
        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Set the revert level indicator
            if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.TatraIndicatorLevelRevert))
            {
                if (ParentInstrument.IndicatorMgr != null)
                {
                    // Update all of the basic Indicator Level (taper) so that any new enabled indicator is recalculated
                    // if we don't do a rebaseline on switching levels first (unconventionally) then new memories will not have corresponding indicator levels unless default versions are created by the instrument that are higher than the current average level
                    ParentInstrument.IndicatorMgr.RecalcGlobal();

                    // When turning this setting on, it becomes disconnected with the Average Cue Indicator so let's do something about that.
                    if ((e.OldPosition == 0) && (e.NewPosition == 1))
                    {
                        ParentInstrument.IndicatorMgr.SetNewlyEnabledIndicatorToAverageLevel("MemoryChangeBeepTonesLevel");
                    }

                    // Tell the indicator manager to sync
                    ParentInstrument.IndicatorMgr.SyncDependentIndicators(IndicatorID.AverageCue, IndicatorDependencyType.NewIndicatorLevels);
                }
            }
        }

        /// <summary>
        /// Handles determining and setting the Performance String and configures the other adjustments if necessary.
        /// </summary>
        /// <param name="e"></param>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            TatraInstrument tatraInstrument = (TatraInstrument)this.ParentInstrument;
            // Enabled state and memory-change beeps are synced together with the telephone beep
            // tones on every position set, even an unchanged one.
            tatraInstrument.SyncMemoryChangeAndTelephoneBeepTones(TatraInstrument.BeepToneParamsToSync.BeepTonesEnabled | TatraInstrument.BeepToneParamsToSync.MemoryChangeBeepTones);

            if (e.NewPosition != e.OldPosition)
            {
                // Set these new values on the indicator
                CommonAdjustmentFunctions.SetCueIndicatorSpeechLevel(ParentInstrument);
            }

            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void CalculateAndSetPerformanceString(int position)
        {
            // The string list is built once from the taper and cached. The position must be a
            // valid index into it.
            if (this.m_performanceListFilled == false)
            {
                this.m_performanceStringList = ((HIAInstrument)this.m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                this.m_performanceListFilled = true;
            }

            SetPerformanceString(this.m_performanceStringList[position]);
        }

        protected override void OnParentSet()
        {
            // The taper is looked up by m_name, so the name set in the constructor must match the
            // taper table.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            get
            {
                return new CrosBiCrosDeviceType[] { CrosBiCrosDeviceType.None, CrosBiCrosDeviceType.Transmitter, CrosBiCrosDeviceType.Receiver };
            }
        }
    }
}
