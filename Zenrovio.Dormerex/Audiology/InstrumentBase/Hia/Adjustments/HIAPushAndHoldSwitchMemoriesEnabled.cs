/*
 * Maps the instrument-level push-button parameter PIDPushButtonEnabled2 onto this adjustment's
 * taper positions and keeps it consistent with the environment of the fourth memory (index 3).
 * Parameter sync reads the flag, forces it to 0 on a four-memory instrument whose fourth memory is
 * Accessory, then moves the position. Internal and external position changes write Taper[position]
 * back to the parameter; external changes also recompute the PushAndHold indicator.
 * ProcessMemoriesSynchronized subscribes once to the fourth memory's partial environment-change
 * event and sets the enabled state, and DesynchronizeMemories removes that subscription.
 */
using System.Linq;
using System.Text;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;

using Zenrovio.Dormerex.Engineering.Firmware.Memory;
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAPushAndHoldSwitchMemoriesEnabled : HIAInstrumentAdjustmentBase, IMemorySyncronizeAdjustment
    {
        #region Constructor and Intitializers
        /// <summary>
        /// Set by the first ProcessMemoriesSynchronized call whether or not it subscribed; it
        /// blocks a second subscription and tells DesynchronizeMemories that there is a handler to
        /// remove.
        /// </summary>
        private bool m_MemoryChangeEventHandlerInitialized = false;
        public HIAPushAndHoldSwitchMemoriesEnabled()
        {
            m_name = "PushAndHoldSwitchMemoriesEnabled";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.PushAndHoldSyncMemories);
            m_undoTextType = UndoTextType.UpdatingParameters;
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.PushAndHoldSyncMemories);
        }

        public override AdjustmentType AdjustmentType
        {
            get 
            {
                return AdjustmentType.Value;
            }
        }

        protected override void OnParentSet()
        {
            // this will generate an exception if this adjustment doesn't have a taper
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);

        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hiaInstrument = ParentInstrument as HIAInstrument;
           
            double currentValue = Value;
            // Raw value from instrument memory; the taper maps it to a position further down.
            double newValue = hiaInstrument.GetParamValue(MemoryTypeID.MTInstrument, ParamIdentifier.PIDPushButtonEnabled2);

            // Only the value 1 is checked, and only with exactly four memories, where index 3 is
            // the last one whose environment is read from the fitting data.
            if (newValue == 0x01 && ParentInstrument.Memories.Count == 4)
            {
                //if mem 3 mapped to Accessory and pushbutton is set to outside then 
                //PushAndHoldSwitchMemoriesEnabled must be changed to Disabled
                var memory4Environment = ((IFittingMdaV1)ParentInstrument.FittingMDA).GetMemoryEnvironment(3);
                if (memory4Environment == MemoryEnvironment.Accessory)
                {
                    newValue = 0x00;
                    // The corrected value is written back to the instrument as well, so the
                    // firmware and the position computed next both reflect 0.
                    hiaInstrument.SetParamValue(MemoryTypeID.MTInstrument, ParamIdentifier.PIDPushButtonEnabled2, newValue);
                }
            }

            int currentPosition = Position;
            // Nearest taper position, so a raw value that is not in the taper still yields a valid
            // index.
            int newPosition = Taper.FindNearestPositionForValue(newValue);

            // If positions are the same no change is needed
            if (currentPosition == newPosition)
            {
                // If Value is different we need to reset Value clearing pending location
                if (!trusted && (currentValue != newValue))
                {
                    // Reset value for this adjustment
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, newPosition, newPosition));
                    return;
                }
            }
            else
            {
                // The parameters have changed since the Value was last
                // updated, so update the Value
                if (trusted)
                {
                    // The trusted path moves the position without writing parameters, then
                    // refreshes the displayed text.
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                    return;
                }
                else
                {
                    // The untrusted path uses the base setter instead of the variant that skips
                    // parameter changes.
                    base.SetPositionInternally(newPosition);
                }
            }

        }

        #endregion

        #region internal change methods

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Internal changes update only this adjustment's parameter and text; the indicator is
            // left untouched.
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The parameter is written first, then the PushAndHold indicator is recomputed.
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        #region IMemorySynchronizeAdjustment

        public void ProcessMemoriesSynchronized()
        {
            // The body runs once, and runs again only after DesynchronizeMemories clears the flag.
            if (!m_MemoryChangeEventHandlerInitialized)
            {
                // Subscription and the enabled-state setup happen only with exactly four memories.
                if (ParentInstrument.Memories.Count == 4 && !m_MemoryChangeEventHandlerInitialized)
                {
                    //register for the partial changewhen  we link memories together
                    ParentInstrument.Memories[3].MemoryEnvironmentPartiallyChanged += Memory4_MemoryEnvironmentPartiallyChanged;

                    // Accessory disables the adjustment. Every listed environment enables it, and
                    // so does any environment not listed, which falls to the default branch.
                    var memoryEnvironment = ParentInstrument.Memories[3].MemoryEnvironment;
                    switch (memoryEnvironment)
                    {
                        case MemoryEnvironment.Backup:
                        case MemoryEnvironment.Standard:
                        case MemoryEnvironment.MyListen:
                        case MemoryEnvironment.HandsFreeAudioStreaming:
                        case MemoryEnvironment.Telecoil:
                            this.SetEnabled(true);
                            break;
                        case MemoryEnvironment.Accessory:
                            this.SetEnabled(false);
                            break;
                        default:
                            if (memoryEnvironment != MemoryEnvironment.HandsFreeAudioStreaming)
                            {
                                this.SetEnabled(true);
                            }
                            break;
                    }

                    
                }
                // Set even when there are not four memories, so later calls do nothing until the
                // flag is cleared.
                m_MemoryChangeEventHandlerInitialized = true;
            }
        }

        /// <summary>
        /// The handler is removed only when the flag is set and there are still four memories;
        /// otherwise the flag stays set.
        /// </summary>
        public void DesynchronizeMemories()
        {
            // Reset processing state when memories are desynchronized.
            if (this.m_MemoryChangeEventHandlerInitialized && ParentInstrument.Memories.Count == 4 && this.m_MemoryChangeEventHandlerInitialized)
            {
                ParentInstrument.Memories[3].MemoryEnvironmentPartiallyChanged -= Memory4_MemoryEnvironmentPartiallyChanged;
                m_MemoryChangeEventHandlerInitialized = false;
            }
        }

        #endregion

        #region MemoryChange ChangeEvents

        /// <summary>
        /// Moving the fourth memory into Accessory resets the position to 0 and disables the
        /// adjustment. Moving it out of Accessory resets to 0 and enables the adjustment again.
        /// Other transitions change nothing.
        /// </summary>
        private void Memory4_MemoryEnvironmentPartiallyChanged(IMemory memory, MemoryEnvironment newEnvironment, MemoryEnvironment oldEnvironment)
        {
            // The change is skipped only when the identity data is at least version 1.3 and the
            // aid state is Production; with older identity data it is always applied.
            var identityMda = (IAudiologyIdentityMdaV1)ParentInstrument.IdentityMDA;
            // The change is not applied while the aid is in production state.
            if (!identityMda.IsMinimumVersion(1, 3) || identityMda.AidState != AidStateEnum.Production)
            {
                if (newEnvironment == MemoryEnvironment.Accessory)
                {
                    this.SetPositionInternally(0);
                    this.SetEnabled(false);
                }
                else
                {
                    if (oldEnvironment == MemoryEnvironment.Accessory)
                    {
                        this.SetPositionInternally(0);
                        this.SetEnabled(true);
                    }
                }
            }
        }
        #endregion

        #region Change Events

        /// <summary>
        /// Writes the taper value for the requested position to PIDPushButtonEnabled2 and refreshes
        /// the text. A request for position 1 is lowered to 0 while the highest-indexed base memory
        /// is Accessory.
        /// </summary>
        private void ChangeThingsThatAffectMyself(Audiology.Instrument.AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hiaInstrument = ParentInstrument as HIAInstrument;

            // keep switching memories disabled while the last base memory environment is accessory
            if (e.NewPosition == 1)
            {
                // Max throws when BaseMemories is empty.
                int basememMax = (from m in hiaInstrument.BaseMemories select m.MemoryIndex).Max();
                if (hiaInstrument.GetMemory(basememMax).MemoryEnvironment == MemoryEnvironment.Accessory)
                {
                    // The parameter write and the performance string that follow use this lowered
                    // position.
                    e.NewPosition = 0;   
                }
            }

            // e.NewPosition must be a valid index into the taper.
            hiaInstrument.SetParamValue(MemoryTypeID.MTInstrument, ParamIdentifier.PIDPushButtonEnabled2, Taper[e.NewPosition]);
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void ChangeThingsThatAffectOtherAdjustments(Audiology.Instrument.AdjustmentPositionChangeAttemptedEventArgs e)
        {

            // Runs only when translating indicators are supported and a PushAndHold indicator
            // exists. The indicator then recomputes its available state and enabled position from
            // the pediatric group.
            if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SA11341_TranslatingIndicators) &&
                ParentInstrument.IndicatorMgr.Indicators.ContainsKey(IndicatorID.PushAndHold))
            {
                var indicator = ParentInstrument.IndicatorMgr.Indicators[IndicatorID.PushAndHold] as IndicatorBase;
                indicator.CalculateAvailableStateAndEnabledPosition(((IFittingMdaV1)ParentInstrument.FittingMDA).PediatricGroup);
            }

        }

        #endregion

        #region misc methods

        /// <summary>
        /// Fills the performance string list from the taper on first use, then shows the entry at
        /// the given position, which must index that list.
        /// </summary>
        private void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
        }


        #endregion


        #endregion

    }
}
