/*
 * Maps a two-position switch to the memory count parameter: position 1 counts every memory and
 * position 0 counts one fewer. Syncing reads the count and forces position 0, lowering the count,
 * when the last memory's environment is Empty. Writing sets the count from the position.
 * ProcessMemoriesSynchronized subscribes once to the fourth memory's environment changes and
 * DesynchronizeMemories removes that subscription, so the two are meant to be called in pairs.
 * Environment changes then move the switch and set whether it is enabled. External sets also
 * recalculate several indicators.
 */
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments {
    public class HIAIncludeLastMemoryInRotation : HIAInstrumentAdjustmentBase, IMemorySyncronizeAdjustment {
        /// <summary>
        /// Ensures the handler is attached at most once. It is also set when there are fewer than
        /// four memories, so that check runs only once.
        /// </summary>
        private bool _memoryChangeEventHandlerInitialized = false;

        public HIAIncludeLastMemoryInRotation() {
            m_name = "IncludeLastMemoryInRotation";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HIA_TOOLTIP_INCLUDE_LAST_MEMORY_IN_ROTATION);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.HIA_UNDO_INCLUDE_LAST_MEMORY_IN_ROTATION);
        }

        protected override void OnParentSet() {
            m_taper = this.Instrument.TaperLookup.GetAdjustmentTaper("IncludeLastMemoryInRotation");
        }

        public override AdjustmentType AdjustmentType {
            get { return AdjustmentType.Default; }
        }

        protected override void OnSyncPositionWithParameters(bool trusted) {
            var hiaInstrument = Instrument;
            double oldVal = Value;
            int oldPosition = Position;
            var currentNumMemories = hiaInstrument.GetParamValue(MemoryTypeID.MemTypeCPModified, ParamIdentifier.MemoryCount);

            int newPosition;
            // Example with 4 memories: a count of 4 gives position 1, but if memory index 3 is
            // Empty the result is position 0 and the count is rewritten as 3. A count of 3 gives
            // position 0.
            if(currentNumMemories == MemoryCount) {
                newPosition = 1;
                if(FittingMda.GetMemoryEnvironment(MemoryCount - 1) == MemoryEnvironment.Empty) {
                    newPosition = 0;
                    currentNumMemories = MemoryCount - 1;
                    // This write happens even on a trusted sync, before any position logic runs.
                    hiaInstrument.SetParamValue(MemoryTypeID.MemTypeCPModified, ParamIdentifier.MemoryCount, currentNumMemories);
                }
            } else {
                newPosition = 0;
            }

            if (oldPosition == newPosition) {
                if (!trusted) {
                    // The current Value is compared with the count read. When they differ, the
                    // position is re-applied, which rewrites the count from the position.
                    if (oldVal != currentNumMemories) {
                        OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                    }
                }
            } else {
                // A trusted sync only moves the position and refreshes the text. An untrusted sync
                // goes through the normal internal setter.
                if (trusted) {
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                } else {
                    SetPositionInternally(newPosition);
                }
            }
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e) {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e) {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments();
        }

        public void ProcessMemoriesSynchronized() {
            if (!_memoryChangeEventHandlerInitialized) {
                // Index 3 is the fourth memory. With fewer than four memories nothing is
                // subscribed, yet the flag below is still set.
                if (ParentInstrument.Memories.Count >= 4 && !_memoryChangeEventHandlerInitialized) {
                    ParentInstrument.Memories[3].MemoryEnvironmentPartiallyChanged += Memory4_MemoryEnvironmentPartiallyChanged;
                    
                    var memoryEnvironmentPartiallyChanged = ParentInstrument.Memories[3].MemoryEnvironment;
                    // Of all the cases, only Empty disables the switch. Every other environment
                    // enables it.
                    switch (memoryEnvironmentPartiallyChanged) {
                        case MemoryEnvironment.PediatricActive:
                        case MemoryEnvironment.HidingInVoice:
                        case MemoryEnvironment.HidingInSilence:
                        case MemoryEnvironment.Sound_Source_Direction:
                            SetEnabled(true);
                            break;
                        case MemoryEnvironment.Empty:
                            SetEnabled(false);
                            break;
                        case MemoryEnvironment.PediatricAutomatic:
                        case MemoryEnvironment.Movement:
                        default:
                            SetEnabled(true);
                            break;
                    }
                }
                _memoryChangeEventHandlerInitialized = true;
            }
        }

        public void DesynchronizeMemories() {
            // The handler is removed only while four or more memories exist. Otherwise the flag
            // stays set.
            if ((_memoryChangeEventHandlerInitialized) && (ParentInstrument.Memories.Count >= 4)) {
                if (_memoryChangeEventHandlerInitialized) {
                    ParentInstrument.Memories[3].MemoryEnvironmentPartiallyChanged -= Memory4_MemoryEnvironmentPartiallyChanged;
                    _memoryChangeEventHandlerInitialized = false;
                }
            }
        }

        void Memory4_MemoryEnvironmentPartiallyChanged(IMemory memory, MemoryEnvironment newEnvironment, MemoryEnvironment oldEnvironment) {
            var other = ParentInstrument.GetOtherSideInstrument();
            // Uses Default when there is no other-side instrument or no fourth memory on that
            // side.
            var otherEnvironment = other?.GetMemory(3)?.MemoryEnvironment ?? MemoryEnvironment.Default;
            var pedProg = newEnvironment.GetMemoryEnvironmentType() == MemoryEnvironmentType.AutomaticPediatric &&
                otherEnvironment.IsAutomaticMemoryEnvironment();

            // A non-automatic, non-empty environment that is not the pediatric pairing includes
            // the memory and enables the switch. Empty excludes the memory and disables the
            // switch. All other cases exclude the memory but keep the switch enabled.
            if (!newEnvironment.IsAutomaticMemoryEnvironment() && !pedProg && newEnvironment != MemoryEnvironment.Empty) {
                SetPositionInternally(1);
                SetEnabled(true);
            } else if(newEnvironment == MemoryEnvironment.Empty) {
                SetPositionInternally(0);
                SetEnabled(false);
            } else {
                SetPositionInternally(0);
                SetEnabled(true);
            }
        }

        protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e) {
            var hiaInstrument = Instrument;
            double newCount = MemoryCount;
            // With 4 memories, position 1 writes 4 and position 0 writes 3. Position 1 on an empty
            // last memory also writes 3 and forces the position to 0, so the text matches the
            // count.
            if (e.NewPosition == 0) {
                newCount -= 1;
            } else if (hiaInstrument.Memories[MemoryCount-1].MemoryEnvironment == MemoryEnvironment.Empty) {
                newCount -= 1;
                e.NewPosition = 0;
            }

            hiaInstrument.SetParamValue(MemoryTypeID.MemTypeCPModified, ParamIdentifier.MemoryCount, newCount);

            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// Each indicator is recalculated only when its feature is supported and the indicator is
        /// registered.
        /// </summary>
        private void ChangeThingsThatAffectOtherAdjustments() {
            if(ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.Indicators) && ParentInstrument.IndicatorMgr.Indicators.ContainsKey(IndicatorID.MemoriesInInstrumentIndicator)) {
                ((IndicatorBase) ParentInstrument.IndicatorMgr.Indicators[IndicatorID.MemoriesInInstrumentIndicator]).CalculateAvailableStateAndEnabledPosition(FittingMda.PediatricGroup);
            }

            if(ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.LowDataIndicators)) {
                if(ParentInstrument.IndicatorMgr.Indicators.ContainsKey(IndicatorID.ActivitiesLowDate)) {
                    ((IndicatorBase) ParentInstrument.IndicatorMgr.Indicators[IndicatorID.ActivitiesLowDate]).CalculateAvailableStateAndEnabledPosition(FittingMda.PediatricGroup);
                }

                // Two base memories select the occluded indicator; any other number selects the
                // sound source direction indicator.
                var indicatorID = ParentInstrument.BaseMemories.Count() == 2 ? IndicatorID.OccludedLowDate : IndicatorID.SoundSourceDirectionLowDate;
                if(ParentInstrument.IndicatorMgr.Indicators.ContainsKey(indicatorID)) {
                    ((IndicatorBase) ParentInstrument.IndicatorMgr.Indicators[indicatorID]).CalculateAvailableStateAndEnabledPosition(FittingMda.PediatricGroup);
                }
            }
        }

        /// <summary>
        /// The list is filled once and reused. The position must be a valid index into it.
        /// </summary>
        protected void CalculateAndSetPerformanceString(int position) {
            if (!m_performanceListFilled) {
                m_performanceStringList = Instrument.TaperLookup.FillPerformanceStringList(Name, base.Taper);
                m_performanceListFilled = true;
            }
            SetPerformanceString(m_performanceStringList[position]);
        }

        private int MemoryCount { get { return Instrument.NumberOfMemories(false); } }
        private HIAInstrument Instrument { get { return (HIAInstrument)ParentInstrument; } }
        private IFittingMdaV1 FittingMda { get { return (IFittingMdaV1) ParentInstrument.FittingMDA; } }
    }
}
