/*
 * Decides whether an HIA memory indicator is worth offering, based on how many memories are usable
 * and whether the wearer has some way to switch between them. IsThereAMethodToChangeMemories
 * tests, in turn, user-control switching, a memory-switching wheel, DTMF volume control, and
 * remote or streaming control. IsThereIntenttoEnableMemoryIndicator counts memories without a
 * feedback-cancellation alert and combines that count with the remote control and T2 states, the
 * telephone layout of the memories and those switch checks. CalculateIndicatorTelephone writes the
 * Enable position and the availability flag from the memory environments and the pediatric group.
 */
using System;
using System.Linq;

using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// HIA Memory Indicator Class. 
    /// </summary>
    public abstract class MemoryIndicatorBase : HIAIndicator
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MemoryIndicatorBase(IndicatorID id, IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(id, enable, level, freq, alert)
        {
        }

        /// <summary>
        /// Returns true at the first branch that finds a switching path, so later branches run only
        /// when earlier ones fail. A missing adjustment counts as not unlocked instead of throwing.
        /// </summary>
        public bool IsThereAMethodToChangeMemories
        {
            get
            {
                // Memory change enabled in the user controls, or ear-to-ear linked memory control,
                // is enough on its own.
                if (m_parentInstrument.UserControlManager.IsMemoryChangeEnabled ||
                    m_parentInstrument.UserControlManager.SidesLinkedForE2EMemoryControl)
                {
                    return true;
                }
                else if (m_parentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.MemorySwitching)
                    && !m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DirectionalMicrophoneWhenCos)
                    && m_parentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.EightPositionWheel)
                    && (m_parentInstrument.VolumeControlManager.VolumeControlType == PhysicalVolumeControlType.EightPositionWheel
                    || m_parentInstrument.VolumeControlManager.VolumeControlType == PhysicalVolumeControlType.AnalogWheel
                    || m_parentInstrument.VolumeControlManager.VolumeControlType == PhysicalVolumeControlType.ThumbWheel))
                {
                    // A wheel counts only when the circuit supports memory switching and an
                    // eight-position wheel, DirectionalMicrophoneWhenCos is not supported, and the
                    // volume control is an eight-position, analog or thumb wheel.
                    return true;
                }
                else if (this.m_parentInstrument.Adjustments[DefinitionManager.DTMFVolumeControlEnabled] != null &&
                         this.m_parentInstrument.Adjustments[DefinitionManager.DTMFVolumeControlEnabled].Position == PositionLock.Unlocked)
                {
                    // Reached when the DTMFVolumeControlEnabled adjustment exists and is Unlocked.
                    return true;
                }
                else if (m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.NexckyT2)
                     || m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.Mic2FrontEnabled)
                     || (m_parentInstrument.Has(AudiologyFeature.MemoriesAndVolumeContolViaRFEnabled)
                     && m_parentInstrument.Has(AudiologyFeature.BridgedNXT2OrNxT2)))
                {
                    // Only instruments with NexckyT2 or Mic2FrontEnabled, or with both RF
                    // memory/volume control and BridgedNXT2OrNxT2, get here. Each of these lookups
                    // may be null and is null-checked below.
                    var specialFeature = this.m_parentInstrument.Adjustments[DefinitionManager.RemoteControlSpecialFeature];
                    var cellPhoneEntertainment = this.m_parentInstrument.Adjustments[DefinitionManager.CellPhoneEntertainmentDeviceEnabled];
                    var remoteControlType = this.m_parentInstrument.Adjustments[DefinitionManager.RemoteControlType];
                    var remoteControlEnabled = this.m_parentInstrument.Adjustments[DefinitionManager.RemoteControlEnabled];

                    // Either remote control type position 0 or an unlocked cellphone/entertainment
                    // device; this counts only together with EasyListen.
                    bool typeOrCellPhone = (remoteControlType != null && remoteControlType.Position == 0) ||
                                           (cellPhoneEntertainment != null && cellPhoneEntertainment.Position == PositionLock.Unlocked);
                    bool easyListen = specialFeature != null && specialFeature.Position == (int)RemoteControlSpecialFeature.EasyListen;
                    // Mic2FrontEnabled or the RF pair alone make this true, so instruments that
                    // entered through those features always return true. Only NexckyT2 instruments
                    // depend on the remote-control adjustments.
                    bool controlAvailable = (remoteControlEnabled != null && remoteControlEnabled.Position == PositionLock.Unlocked) ||
                                            (cellPhoneEntertainment != null && cellPhoneEntertainment.Position == PositionLock.Unlocked) ||
                                            this.m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.Mic2FrontEnabled) ||
                                            (this.m_parentInstrument.Has(AudiologyFeature.MemoriesAndVolumeContolViaRFEnabled) && this.m_parentInstrument.Has(AudiologyFeature.BridgedNXT2OrNxT2));

                    if (controlAvailable || (easyListen && typeOrCellPhone))
                    {
                        return true;
                    }
                }
                // No switching path was found.
                return false;
            }
        }

        /// <summary>
        /// Determines whether the memory indicator should be enabled for the current instrument.
        /// </summary>
        protected virtual Boolean IsThereIntenttoEnableMemoryIndicator()
        {
            Boolean returnValue = false;

            // Only memories without a feedback-cancellation alert count. For example, four base
            // memories with one flagged give 3, which is decided by
            // IsThereAMethodToChangeMemories. A count above 4 matches no case and returns false.
            switch (m_parentInstrument.BaseMemories.Count(mem => !mem.MemoryHasAlert(MemoryAlert.FeedbackCancellation)))
            {
                // With zero or one usable memory, only remote control (checked with argument true)
                // or T2 keeps the indicator.
                case 0:  //no need for memory indicator
                case 1://there is no need to switch to another memory
                    // Only if both RC and T2 are disabled, it should be disabled.
                    if (this.RemoteControlEnabled(true) || this.T2Enabled())
                        returnValue = true;
                    break;

                case 2://there are are only 2 memories.
                    // Remote control or T2 decides first. Otherwise entries 1, 2 and 3 of Memories
                    // are inspected for a layout where the first two are telephone memories and
                    // the third is not.
                    if (this.RemoteControlEnabled(true) || this.T2Enabled())
                        returnValue = true;
                    else if (this.m_parentInstrument.Memories[1].MemoryEnvironment == MemoryEnvironment.Telephone &&
                        this.m_parentInstrument.Memories[2].MemoryEnvironment == MemoryEnvironment.Telephone &&
                        this.m_parentInstrument.Memories[3].MemoryEnvironment != MemoryEnvironment.Telephone)
                    {
                        // Entries 1 and 2 are telephone memories and entry 3 is not.
                        if (this.m_parentInstrument.Memories[3].MemoryEnvironment == MemoryEnvironment.T2
                            || this.m_parentInstrument.Memories[3].MemoryEnvironment == MemoryEnvironment.T2MT) // Somewhere there will be an indicator for the T2.
                        {
                            IIndicator hearingAide;
                            // A HearingAidIndicator is taken if present. Otherwise a
                            // MusicIndicator is taken only when its type is
                            // BothMusicAndHearingAid, and the cast throws if it is not an
                            // IMemoryIndicator. When neither is found, the else branch enables
                            // this indicator.
                            if (this.m_parentInstrument.IndicatorMgr.Indicators.TryGetValue(IndicatorID.HearingAidIndicator, out hearingAide) ||
                                (this.m_parentInstrument.IndicatorMgr.Indicators.TryGetValue(IndicatorID.MusicIndicator, out hearingAide) &&
                                    ((IMemoryIndicator)hearingAide).MemoryIndicatorType == MemoryIndicatorType.BothMusicAndHearingAid)
                               )
                            {
                                // With such an indicator present, this one is enabled only when
                                // that indicator is unlocked and the last memory is included in
                                // rotation.
                                if (hearingAide.Enable.Position == PositionLock.Unlocked && this.m_parentInstrument.Adjustments[DefinitionManager.IncludeLastMemoryInRotation] != null
                                    && this.m_parentInstrument.Adjustments[DefinitionManager.IncludeLastMemoryInRotation].Position == PositionLock.Unlocked) 
                                {
                                    returnValue = true;
                                }
                            }
                            else
                            {
                                returnValue = true;
                            }
                        }
                        else if (this.m_parentInstrument.Adjustments[DefinitionManager.IncludeLastMemoryInRotation] != null && this.m_parentInstrument.Adjustments[DefinitionManager.IncludeLastMemoryInRotation].Position == PositionLock.Unlocked
                        || this.m_parentInstrument.Adjustments[DefinitionManager.PushAndHoldSwitchMemoriesEnabled] != null && this.m_parentInstrument.Adjustments[DefinitionManager.PushAndHoldSwitchMemoriesEnabled].Position == PositionLock.Unlocked
                        || this.m_parentInstrument.Adjustments[DefinitionManager.MediumPushAndHoldEnabled] != null && this.m_parentInstrument.Adjustments[DefinitionManager.MediumPushAndHoldEnabled].Position == PositionLock.Unlocked
                        )
                        {
                            // Entry 3 is neither telephone nor T2: unlocked last-memory rotation,
                            // push-and-hold switching or medium push-and-hold enables the
                            // indicator. Because && binds tighter than ||, each null check pairs
                            // only with its own position test. Unlike the branch below, this path
                            // never falls back to IsThereAMethodToChangeMemories.
                            returnValue = true;
                        }
                    }
                    else if (this.m_parentInstrument.Adjustments[DefinitionManager.IncludeLastMemoryInRotation] != null && this.m_parentInstrument.Adjustments[DefinitionManager.IncludeLastMemoryInRotation].Position == PositionLock.Unlocked
                       || this.m_parentInstrument.Adjustments[DefinitionManager.PushAndHoldSwitchMemoriesEnabled] != null && this.m_parentInstrument.Adjustments[DefinitionManager.PushAndHoldSwitchMemoriesEnabled].Position == PositionLock.Unlocked
                       || this.m_parentInstrument.Adjustments[DefinitionManager.MediumPushAndHoldEnabled] != null && this.m_parentInstrument.Adjustments[DefinitionManager.MediumPushAndHoldEnabled].Position == PositionLock.Unlocked
                       )
                    {
                        // Outside the telephone layout, the same three unlocked switches enable
                        // the indicator, and IsThereAMethodToChangeMemories is the last resort.
                        returnValue = true;
                    }
                    else if (this.IsThereAMethodToChangeMemories)
                    {
                        returnValue = true;
                    }
                    break;

                case 3: // fall through
                case 4: // fall through
                    // Three or four usable memories rely only on IsThereAMethodToChangeMemories.
                    // Remote control and T2 are not checked separately here, although that
                    // property looks at remote settings for some instruments.
                    if (this.IsThereAMethodToChangeMemories)
                        returnValue = true;
                    break;

            }
            return returnValue;
        }

        protected override bool IsMaxVoice
        {
            get
            {
                // True as soon as any memory without a feedback-cancellation alert reports max
                // voice for its MemoryIndex. False when every memory is flagged or there are none.
                return m_parentInstrument.BaseMemories
                                         .Where(mem => !mem.MemoryHasAlert(MemoryAlert.FeedbackCancellation))
                                         .Select(memory => memory.MemoryIndex)
                                         .Any(GetIsMaxVoiceForChannel);
            }
        }

        /// <summary>
        /// Calculates the indicator in the case of accessory telephone memory.
        /// </summary>
        protected void CalculateIndicatorTelephone(Boolean setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            // Any T2, T2MT, accessory telephone or inductive memory, or any memory of telephone or
            // inductive environment type, makes the indicator a candidate.
            if (m_parentInstrument.Memories.Any(mem => mem.MemoryEnvironment == MemoryEnvironment.T2MT || mem.MemoryEnvironment == MemoryEnvironment.T2 || mem.MemoryEnvironment == MemoryEnvironment.AccessoryTelephone || mem.MemoryEnvironmentType == MemoryEnvironmentType.Telephone || mem.MemoryEnvironmentType == MemoryEnvironmentType.Inductive || mem.MemoryEnvironment == MemoryEnvironment.Inductive)) 
            {
                // Availability is first set true, then withdrawn for every pediatric group other
                // than NotPediatric and Child.
                this.SetIsIndicatorAvailableProperty(true);
                if (pediatricGroup == PediatricGroup.NotPediatric || pediatricGroup == PediatricGroup.Child)
                {
                    // setEnabledPositionAlso governs only the Enable position; the availability
                    // flag is updated on every path.
                    if (setEnabledPositionAlso)
                        this.Enable.Position = PositionLock.Unlocked;
                }
                else
                {
                    if (setEnabledPositionAlso)
                        this.Enable.Position = PositionLock.Locked;
                    this.SetIsIndicatorAvailableProperty(false);
                }
            }
            else
            {
                // Without any telephone-like memory, the indicator is marked unavailable and, if
                // requested, locked.
                if (setEnabledPositionAlso)
                    this.Enable.Position = PositionLock.Locked;
                this.SetIsIndicatorAvailableProperty(false);
            }
        }
    }

}
