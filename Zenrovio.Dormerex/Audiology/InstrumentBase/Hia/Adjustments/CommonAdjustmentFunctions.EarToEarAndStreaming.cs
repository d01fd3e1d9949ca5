/*
 * Static helpers that keep an instrument's adjustments, per-memory settings and indicators
 * consistent with one another after a related setting changes. The indicator methods first refresh
 * the beep-tone adjustments tied to an indicator and then, unless the indicator manager is
 * suppressing changes, recalculate the indicator's available state and enabled position. The
 * ear-to-ear methods compute a pseudo child position from parent adjustments (1 on, 0 off, -1 for
 * a null instrument), and their Update counterparts only ever force that child to 1.
 * SetAudioStreamingOverride walks every non-TV memory and sets its streaming override and
 * streaming microphone adjustments, using the memory-environment predicates at the end to split
 * telephone memories from the rest. Adjustments are looked up by string key on the instrument or
 * memory, and a null result is treated as an adjustment the product lacks.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System;
using System.Collections.Generic;
using System.Linq;
using Engineering.Firmware.Data;
using Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Common methods that might be used by more than 1 instrument
    /// These are mostly used for complicated adjustment (Audio/streaming mode) or indicators calculations to set which indicators are enabled or disabled
    /// </summary>
    public partial class CommonAdjustmentFunctions
    {
        /// <summary>
        /// Enables/Disables the Tinnitus indicators if needed
        /// </summary>
        /// <param name="ai"></param>
        /// <param name="setEnabledPosition">This is for the initial Disable of indicator</param>
        public static void CalculateAvailableStateAndEnabledPositionForTinnitusIndicators(IAudiologyInstrument ai, bool setEnabledPosition = true)
        {
            // Nothing at all happens unless the definition reports the tinnitus parameter feature,
            // so neither the tone adjustments nor the indicators are touched on other products.
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.InstrumentHasTinnitusParameters))
            {
                // The suppression flag is read once. The firmware refreshes below run even when
                // suppression is on; only the indicator recalculation is skipped.
                bool oldInstrumentFlag = ai.IndicatorMgr.SuppressIndicatorChanges;
                // Each of the four tinnitus indicators (home, step, max, min) is handled the same
                // way. Only indicators present in the manager's dictionary are processed, and in
                // every block the tone adjustments are refreshed before the indicator is
                // recalculated.
                if (ai.IndicatorMgr.Indicators.ContainsKey(IndicatorID.HomeIndicator))
                {
                    ((ai.Adjustments["TinnitusHomeIndicatorTonesEnabled"]) as HIABeepTonesEnabledAdjustmentBase).RefreshFirmwareParameterBasedOnVCIndex();
                    ((ai.Adjustments["TinnitusHomeIndicatorTonesLevel"]) as HIABeepTonesLevelAdjustmentBase).ReCalculateFirmware();

                    // While indicator changes are suppressed, the indicator's available state and
                    // enabled position stay as they were, even though its tone adjustments have
                    // just been recalculated.
                    if (oldInstrumentFlag == false)
                    {
                        (ai.IndicatorMgr.Indicators[IndicatorID.HomeIndicator] as IndicatorBase).CalculateAvailableStateAndEnabledPosition(setEnabledPosition, (ai.FittingMDA as IFittingMdaV1).PediatricGroup);
                    }
                }

                // Step indicator block: the same sequence as the home indicator, using the step
                // tone adjustments.
                if (ai.IndicatorMgr.Indicators.ContainsKey(IndicatorID.TiStep))
                {
                    ((ai.Adjustments["TinnitusStepIndicatorTonesEnabled"]) as HIABeepTonesEnabledAdjustmentBase).RefreshFirmwareParameterBasedOnVCIndex();
                    ((ai.Adjustments["TinnitusStepIndicatorTonesLevel"]) as HIABeepTonesLevelAdjustmentBase).ReCalculateFirmware();

                    if (oldInstrumentFlag == false)
                    {
                        (ai.IndicatorMgr.Indicators[IndicatorID.TiStep] as IndicatorBase).CalculateAvailableStateAndEnabledPosition(setEnabledPosition, (ai.FittingMDA as IFittingMdaV1).PediatricGroup);
                    }
                }

                // Max indicator block: the same sequence, using the max tone adjustments.
                if (ai.IndicatorMgr.Indicators.ContainsKey(IndicatorID.TiMax))
                {
                    ((ai.Adjustments["TinnitusMaxIndicatorTonesEnabled"]) as HIABeepTonesEnabledAdjustmentBase).RefreshFirmwareParameterBasedOnVCIndex();
                    ((ai.Adjustments["TinnitusMaxIndicatorTonesLevel"]) as HIABeepTonesLevelAdjustmentBase).ReCalculateFirmware();

                    if (oldInstrumentFlag == false)
                    {
                        (ai.IndicatorMgr.Indicators[IndicatorID.TiMax] as IndicatorBase).CalculateAvailableStateAndEnabledPosition(setEnabledPosition, (ai.FittingMDA as IFittingMdaV1).PediatricGroup);
                    }
                }

                // Min indicator block: the same sequence, using the min tone adjustments.
                if (ai.IndicatorMgr.Indicators.ContainsKey(IndicatorID.TiMin))
                {
                    ((ai.Adjustments["TinnitusMinIndicatorTonesEnabled"]) as HIABeepTonesEnabledAdjustmentBase).RefreshFirmwareParameterBasedOnVCIndex();
                    ((ai.Adjustments["TinnitusMinIndicatorTonesLevel"]) as HIABeepTonesLevelAdjustmentBase).ReCalculateFirmware();

                    if (oldInstrumentFlag == false)
                    {
                        (ai.IndicatorMgr.Indicators[IndicatorID.TiMin] as IndicatorBase).CalculateAvailableStateAndEnabledPosition(setEnabledPosition, (ai.FittingMDA as IFittingMdaV1).PediatricGroup);
                    }
                }
            }
        }

        /// <summary>
        /// Enables/Disables the Mute indicators if needed
        /// </summary>
        /// <param name="ai"></param>
        /// <param name="setEnabledPosition">This is for the initial Disable of indicator</param>
        public static void CalculateAvailableStateAndEnabledPositionForMuteIndicator(IAudiologyInstrument ai, bool setEnabledPosition = true)
        {
            // Unlike the tinnitus method, no tone adjustments are refreshed here. All three
            // conditions must hold: the tinnitus feature is present, the dynamic range expansion
            // indicator exists, and indicator changes are not suppressed.
            bool oldInstrumentFlag = ai.IndicatorMgr.SuppressIndicatorChanges;
            //Mute Indicator
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.InstrumentHasTinnitusParameters)
                && ai.IndicatorMgr.Indicators.ContainsKey(IndicatorID.DynamicRangeExpansionActiveIndicator)
                && (oldInstrumentFlag == false))
            {
                (ai.IndicatorMgr.Indicators[IndicatorID.DynamicRangeExpansionActiveIndicator] as IndicatorBase).CalculateAvailableStateAndEnabledPosition(setEnabledPosition, (ai.FittingMDA as IFittingMdaV1).PediatricGroup);
            }
        }
        /// <summary>
        /// Enables/Disables the T2 wake indicator if needed
        /// </summary>
        /// <param name="ai"></param>
        /// <param name="setEnabledPosition">This is for the initial Disable of indicator</param>
        public static void CalculateAvailableStateAndEnabledPositionForT2WakeIndicator(IAudiologyInstrument ai, bool setEnabledPosition = true)
        {
            // The suppression flag only gates the indicator recalculation. The unlock beep
            // adjustments below are refreshed whenever the indicator exists.
            bool oldInstrumentFlag = ai.IndicatorMgr.SuppressIndicatorChanges;
            // This runs when either the tinnitus feature or the DTMF feature is present, so a
            // DTMF-only product also gets its unlock beep refreshed.
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.InstrumentHasTinnitusParameters) || ai.Definition.SupportsAudiologyFeature(AudiologyFeature.HasDTMF))
            {
                // Only the unlock beep indicator is handled. Its enabled tone is refreshed from
                // the VC index and its level firmware is recalculated, in that order.
                if (ai.IndicatorMgr.Indicators.ContainsKey(IndicatorID.UnlockBeep))
                {
                    ((ai.Adjustments["DTMFUnlockBeepToneEnabled"]) as HIABeepTonesEnabledAdjustmentBase).RefreshFirmwareParameterBasedOnVCIndex();
                    ((ai.Adjustments["DTMFUnlockBeepToneLevel"]) as HIABeepTonesLevelAdjustmentBase).ReCalculateFirmware();
                    // This call passes only the pediatric group, using the indicator overload that
                    // takes no setEnabledPosition argument.
                    if (oldInstrumentFlag == false)
                    {
                        (ai.IndicatorMgr.Indicators[IndicatorID.UnlockBeep] as IndicatorBase).CalculateAvailableStateAndEnabledPosition((ai.FittingMDA as IFittingMdaV1).PediatricGroup);
                    }
                }
            }
        }
        /// <summary>
        /// Updates the State of Indicators (Available, ON/OFF)
        /// </summary>
        /// <param name="ai"></param>
        /// <param name="indicatorToEnable"></param>
        /// <param name="setEnabledPosition">This is for the initial Disable of indicator</param>
        public static void UpdateStateofIndicators(IAudiologyInstrument ai, List<String> indicatorToEnable, bool setEnabledPosition = true)
        {
            // The keys are matched with List.Contains, which is an exact, case-sensitive string
            // comparison. Unknown strings are ignored and an empty list does nothing. Matching
            // groups are processed in a fixed order (Memory, Mute, Volume, Tinnitus), whatever
            // their order in the list.
            if (indicatorToEnable.Contains("Memory"))
            {
                // Memory change indicators are handled by a helper elsewhere in this partial
                // class.
                CalculateAvailableStateAndEnabledPositionForMemoryChangeIndicators(ai, setEnabledPosition);
            }

            if (indicatorToEnable.Contains("Mute"))
            {
                // The mute key maps to the dynamic range expansion indicator method above.
                CalculateAvailableStateAndEnabledPositionForMuteIndicator(ai, setEnabledPosition);
            }

            if (indicatorToEnable.Contains("Volume"))
            {
                // The volume helper takes an extra third argument, which is passed as false here.
                CalculateAvailableStateAndEnabledPositionForVolumeIndicators(ai, setEnabledPosition, false);
            }

            if (indicatorToEnable.Contains("Tinnitus"))
            {
                // The tinnitus key refreshes all four tinnitus indicators and their tone
                // adjustments.
                CalculateAvailableStateAndEnabledPositionForTinnitusIndicators(ai, setEnabledPosition);
            }
        }

        /// <summary>
        /// Sets the EarToEarMemoriesEnabled Adjustment child to on when it should be otherwise calculates as normal
        /// </summary>
        /// <param name="ai"></param>
        public static void UpdateEarToEarMemoriesEnableAdjustment(IAudiologyInstrument ai)
        {
            // The ear-to-ear memories adjustment is not looked up by key. It comes from the first
            // gesture adjustment whose position is a memory change function, so it stays null when
            // no gesture performs a memory change.
            HIAInstrumentAdjustmentBase earToEarMemsEnableAdjustment = null;
            // Get earToEarMemsEnable Adjustment if it exist
            var memoryChangeAdjustment = ai.UserControlManager.GestureAdjustments.FirstOrDefault(g => g.PositionAsUserControlFunction.IsMemoryChange());
            if (memoryChangeAdjustment != null)
            {
                // The `as` cast leaves the adjustment null if the gesture's E2EAdjustment is not
                // an HIAInstrumentAdjustmentBase, and in that case nothing is changed.
                earToEarMemsEnableAdjustment = memoryChangeAdjustment.E2EAdjustment as HIAInstrumentAdjustmentBase;
            }

            // Set pseudo child to appropriate position based on other parent adjustments
            if (earToEarMemsEnableAdjustment != null && EarToEarMemoriesEnablePsuedoChildAdjustmentPosition(ai) == 1)
            {
                // This only forces the child on. When the computed position is 0 or -1 the
                // adjustment is left untouched, so turning it off is left to its normal
                // calculation.
                earToEarMemsEnableAdjustment.SetPositionInternally(1);
            }
        }


        /// <summary>
        /// Sets the GMRActiveE2E Adjustment on when any memory is automatic, otherwise off
        /// </summary>
        /// <param name="ai"></param>
        public static void UpdateEarToEarGMRActiveEnabledAdjustment(IAudiologyInstrument ai)
        {
            // If no GMRActiveE2E adjustment is found, or it is not an HIAGMRActiveE2E, the method
            // does nothing.
            var gmrActiveAdj = (ai.Adjustments["GMRActiveE2E"]) as HIAGMRActiveE2E;
            if (gmrActiveAdj != null)
            {
                // The test uses each memory's own MemoryEnvironment. With no memories Any returns
                // false, so the position becomes 0. For example, three memories with one automatic
                // gives position 1.
                bool result = ai.Memories.Any(memory => memory.MemoryEnvironment.IsAutomaticMemoryEnvironment());
                gmrActiveAdj.Position = result == true ? 1 : 0;
            }
        }

        /// <summary>
        /// Disabling the cap switch forces sleep mode to position 0 and then disables it.
        /// Re-enabling only makes the adjustment editable again and keeps whatever position it has.
        /// A null instrument or a missing adjustment does nothing.
        /// </summary>
        public static void UpdateCapSwitchSleepMode(IAudiologyInstrument ai, bool isCapSwitchDisabled)
        {
            if (ai != null)
            {
                HIAAdjustmentBase capSwitchEnableAdjustment = ((HIAInstrument)ai).Adjustments["CapSwitchSleepModeEnabled"] as HIAAdjustmentBase;
                if (capSwitchEnableAdjustment == null)
                    return;

                if (isCapSwitchDisabled)
                {
                    // Position is set to 0 before the adjustment is disabled, so a disabled
                    // adjustment is never left at 1.
                    capSwitchEnableAdjustment.SetPositionInternally(0);
                    capSwitchEnableAdjustment.SetEnabledInternal(false);
                }
                else
                {
                    // The earlier position is not restored when the adjustment is re-enabled.
                    capSwitchEnableAdjustment.SetEnabledInternal(true);
                }
            }
        }

        /// <summary>
        /// returns the position of the correct pseudo child adjustment based on the position of all the parent adjustments
        /// </summary>
        /// <param name="ai">instrument to check</param>
        /// <returns>the correct position of the pseudo child</returns>
        public static int EarToEarMemoriesEnablePsuedoChildAdjustmentPosition(IAudiologyInstrument ai)
        {
            if (ai != null)
            {
                // Unlike the GMR method, the environment here comes from the fitting MDA by memory
                // index rather than from the memory's own MemoryEnvironment property.
                bool memoryChangeIsAutomatic = ai.Memories.Any(memory => ((IFittingMdaV1)ai.FittingMDA).GetMemoryEnvironment(memory.MemoryIndex).IsAutomaticMemoryEnvironment());
                // If the definition supports LED light E2E pairing, the result is 1 whatever the
                // memory or pairing state.
                bool supportsE2E = ai.Definition.SupportsAudiologyFeature(AudiologyFeature.HasLEDLightE2EPairSupport);
                // Because && binds tighter than ||, this reads as (memory change enabled AND pair
                // address valid) OR any automatic memory OR E2E support. For example, with memory
                // change disabled but one automatic memory present, the result is 1.
                if (ai.UserControlManager.IsMemoryChangeEnabled && ai.IsE2EPairAddressValid() || memoryChangeIsAutomatic || supportsE2E)
                {
                    return 1;
                }
                return 0;
            }

            // A null instrument gives -1. The Update method only acts on 1, so -1 behaves like 0
            // there.
            return -1;
        }

        /// <summary>
        /// Is Auto memory type
        /// </summary>
        /// <param name="memoryEnvironment"></param>
        /// <returns>true/ false</returns>
        [Obsolete("Please use the extension method off of memory environment of the same name")]
        public static bool IsAutomaticMemoryEnvironment(MemoryEnvironment memoryEnvironment)
        {
            // This is a thin wrapper that gives the same result as the extension method of the
            // same name.
            return memoryEnvironment.IsAutomaticMemoryEnvironment();
        }

        /// <summary>
        /// Is Music/Music Genre memory type
        /// </summary>
        /// <param name="memoryEnvironment"></param>
        /// <returns>true/ false</returns>
        public static bool IsMusicGenreMemoryEnvironment(MemoryEnvironment memoryEnvironment)
        {
            // Four environments count as music: MusicGenre1, MusicGenre2, Music and MusicGenre.
            // Every other value returns false.
            if (memoryEnvironment == MemoryEnvironment.MusicGenre1 ||
                memoryEnvironment == MemoryEnvironment.MusicGenre2 ||
                memoryEnvironment == MemoryEnvironment.Music ||
                memoryEnvironment == MemoryEnvironment.MusicGenre)
                return true;
            return false;
        }

        /// <summary>
        /// Sets the EarToEarVolumeControl Adjustment child to on when it should be otherwise calculates as normal
        /// </summary>
        /// <param name="ai"></param>
        public static void UpdateEarToEarVolumeControlEnableAdjustment(IAudiologyInstrument ai)
        {
            // This differs from UpdateEarToEarVolumeControlAdjustment below only in setting the
            // public Position property instead of calling SetPositionInternally.
            HIAInstrumentAdjustmentBase earToEarVolumeControlEnableAdjustment = ai.Adjustments["E2EVolumeControlEnabled"] as HIAInstrumentAdjustmentBase;

            // Set pseudo child to appropriate position based on other parent adjustments
            if (earToEarVolumeControlEnableAdjustment != null && EarToEarVolumeControlEnablePsuedoChildAdjustmentPosition(ai) == 1)
            {
                // The child is only forced to 1. A computed 0 or -1 leaves the current position as
                // it is.
                earToEarVolumeControlEnableAdjustment.Position = 1;
            }

        }

        /// <summary>
        /// Sets the EarToEarVolumeControl Adjustment child to on when it should be otherwise calculates as normal
        /// </summary>
        /// <param name="ai"></param>
        public static void UpdateEarToEarVolumeControlAdjustment(IAudiologyInstrument ai)
        {
            // This uses the same key and the same test as the method above, but sets the position
            // through SetPositionInternally.
            HIAInstrumentAdjustmentBase earToEarVolumeControlEnableAdjustment = ai.Adjustments["E2EVolumeControlEnabled"] as HIAInstrumentAdjustmentBase;

            // Set pseudo child to appropriate position based on other parent adjustments
            if (earToEarVolumeControlEnableAdjustment != null && EarToEarVolumeControlEnablePsuedoChildAdjustmentPosition(ai) == 1)
            {
                earToEarVolumeControlEnableAdjustment.SetPositionInternally(1);
            }
        }

        /// <summary>
        /// returns the position of the correct pseudo child adjustment based on the position of all the parent adjustments
        /// </summary>
        /// <param name="ai"></param>
        /// <returns></returns>
        public static int EarToEarVolumeControlEnablePsuedoChildAdjustmentPosition(IAudiologyInstrument ai)
        {
            if (ai != null)
            {

                // Either parent may be missing. A null parent simply does not contribute to the
                // result.
                IAdjustment pbm = ai.Adjustments["PushButtonMixed"];
                IAdjustment dvc = ai.Adjustments["DigitalVolumeControlEnabled"];

                // force the enable pseudo child into a 1 if pbm or dvc is 1
                if (dvc != null && dvc.Position == 1 ||
                        pbm != null && pbm.Position == 1)
                {
                    return 1;
                }
                return 0;
            }

            // A null instrument gives -1, which is the same convention as the other pseudo child
            // methods.
            return -1;
        }

        /// <summary>
        /// returns the position of the correct pseudo child adjustment based on the position of all the parent adjustments
        /// </summary>
        /// <param name="ai"></param>
        /// <returns></returns>
        public static int EarToEarMuteEnablePsuedoChildAdjustmentPosition(IAudiologyInstrument ai)
        {
            if (ai != null)
            {

                // The result depends on this single parent only: 1 when the push-and-hold power
                // switch adjustment exists and is at 1, otherwise 0.
                IAdjustment soms = ai.Adjustments["PushAndHoldSwitchPowerOnOffEnabled"];

                // force the enable pseudo child into a 1 if the push and hold power switch is 1
                if (soms != null && soms.Position == 1)
                {
                    return 1;
                }
                return 0;
            }

            return -1;
        }

        /// <summary>
        /// Sets Audio Streaming Enabled Adjustment before child adjustments
        /// </summary>
        /// <param name="ai"></param>
        /// <param name="args"></param>
        public static void SetAudioStreamingOverride(IAudiologyInstrument ai, HIAAudioStreamingAdjustmentsEventArgs args)
        {
            // Only audio streaming and telephone streaming changes are handled; any other
            // adjustment value falls through and nothing changes. In every branch TV memories are
            // skipped and left untouched.
            switch (args.AdjBeingChanged)
            {
                case AdjustmentAffectingTVSMode.AudioStreamingEnabled:
                    // With audio streaming turned off, every non-TV memory gets its override set
                    // to 1 and locked, with no telephone split.
                    if (args.NewPosition == 0)
                    {
                        foreach (IMemory mem in ai.GetAllMemories().Where(mem => mem.MemoryEnvironment != MemoryEnvironment.Tv))
                        {
                            if (mem.Adjustments["AudioStreamingOverrideEnabled"] != null)
                            {
                                mem.Adjustments["AudioStreamingOverrideEnabled"].Position = 1;
                                ((HIAAdjustmentBase)mem.Adjustments["AudioStreamingOverrideEnabled"]).SetEnabledInternal(false);
                            }
                            // The per-memory streaming microphone is reset to its default only
                            // when no microphone streamer (remote mic, mini mobile or cell phone
                            // entertainment device) is enabled. Otherwise its position and enabled
                            // state are left alone.
                            if (!IsAMicrophoneStreamerEnabled(ai))
                            {
                                SetAudioStreamingMicEnabledToDefault(mem, false);
                            }
                        }
                    }
                    else
                    {
                        // With audio streaming turned on, telephone memories are treated as in the
                        // off case, while other memories get override 0.
                        foreach (IMemory mem in ai.GetAllMemories().Where(mem => mem.MemoryEnvironment != MemoryEnvironment.Tv))
                        {
                            // The environment is found by taking the first entry in the memory's
                            // environment list that matches its own environment. First throws
                            // InvalidOperationException if the list has no such entry.
                            if (IsAnyTypeOfTelephone(mem.GetEnvironmentList().First(o => o.MemoryEnvironment == mem.MemoryEnvironment).MemoryEnvironment))
                            {
                                if (mem.Adjustments["AudioStreamingOverrideEnabled"] != null)
                                {
                                    mem.Adjustments["AudioStreamingOverrideEnabled"].Position = 1;
                                    ((HIAAdjustmentBase)mem.Adjustments["AudioStreamingOverrideEnabled"]).SetEnabledInternal(false);
                                }
                                if (!IsAMicrophoneStreamerEnabled(ai))
                                {
                                    SetAudioStreamingMicEnabledToDefault(mem, false);
                                }
                            }
                            else
                            {
                                if (mem.Adjustments["AudioStreamingOverrideEnabled"] != null)
                                {
                                    mem.Adjustments["AudioStreamingOverrideEnabled"].Position = 0;
                                    ((HIAAdjustmentBase)mem.Adjustments["AudioStreamingOverrideEnabled"]).SetEnabledInternal(!mem.IsAutoStreamingMemory);
                                }
                                if (!IsAMicrophoneStreamerEnabled(ai))
                                {
                                    // Here the microphone default is applied with the adjustment
                                    // enabled, whereas telephone memories get it disabled.
                                    SetAudioStreamingMicEnabledToDefault(mem, true);
                                }
                            }
                        }
                    }
                break;
                case AdjustmentAffectingTVSMode.TelephoneStreamingEnabled:
                    // With telephone streaming turned off, each memory is handled exactly as in
                    // the audio-streaming-on branch: telephone memories are locked at 1, and other
                    // memories are at 0 and editable unless they are auto-streaming.
                    if (args.NewPosition == 0)
                    {
                        foreach (IMemory mem in ai.GetAllMemories().Where(mem => mem.MemoryEnvironment != MemoryEnvironment.Tv))
                        {
                            if (IsAnyTypeOfTelephone(mem.GetEnvironmentList().First(o => o.MemoryEnvironment == mem.MemoryEnvironment).MemoryEnvironment))
                            {
                                if (mem.Adjustments["AudioStreamingOverrideEnabled"] != null)
                                {
                                    mem.Adjustments["AudioStreamingOverrideEnabled"].Position = 1;
                                    ((HIAAdjustmentBase)mem.Adjustments["AudioStreamingOverrideEnabled"]).SetEnabledInternal(false);
                                }
                                if (!IsAMicrophoneStreamerEnabled(ai))
                                {
                                    SetAudioStreamingMicEnabledToDefault(mem, false);
                                }
                            }
                            else
                            {
                                if (mem.Adjustments["AudioStreamingOverrideEnabled"] != null)
                                {
                                    mem.Adjustments["AudioStreamingOverrideEnabled"].Position = 0;
                                    ((HIAAdjustmentBase)mem.Adjustments["AudioStreamingOverrideEnabled"]).SetEnabledInternal(!mem.IsAutoStreamingMemory);
                                }
                                if (!IsAMicrophoneStreamerEnabled(ai))
                                {
                                    SetAudioStreamingMicEnabledToDefault(mem, true);
                                }
                            }
                        }
                    }
                    else
                    {
                        // With telephone streaming turned on, telephone memories get override 1
                        // but their enabled state is not changed, while every other memory is set
                        // to 0 and locked whatever its auto-streaming flag.
                        foreach (IMemory mem in ai.GetAllMemories().Where(mem => mem.MemoryEnvironment != MemoryEnvironment.Tv))
                        {
                            if (IsAnyTypeOfTelephone(mem.GetEnvironmentList().First(o => o.MemoryEnvironment == mem.MemoryEnvironment).MemoryEnvironment))
                            {
                                if (mem.Adjustments["AudioStreamingOverrideEnabled"] != null)
                                {
                                    mem.Adjustments["AudioStreamingOverrideEnabled"].Position = 1;
                                }
                                if (!IsAMicrophoneStreamerEnabled(ai))
                                {
                                    // As in the other branches, the microphone default is skipped
                                    // when any microphone streamer is enabled.
                                    SetAudioStreamingMicEnabledToDefault(mem, false);  
                                }
                            }
                            else
                            {
                                if (mem.Adjustments["AudioStreamingOverrideEnabled"] != null)
                                {
                                    ((HIAAdjustmentBase)mem.Adjustments["AudioStreamingOverrideEnabled"]).Position = 0;
                                    ((HIAAdjustmentBase)mem.Adjustments["AudioStreamingOverrideEnabled"]).SetEnabledInternal(false);
                                }
                                if (!IsAMicrophoneStreamerEnabled(ai))
                                {
                                    SetAudioStreamingMicEnabledToDefault(mem, true);
                                }
                            }
                        }
                    }
                break;
            }
        }

        /// <summary>
        /// Sets Audio Streaming Mic Enabled to the default position
        /// if enable is not null, also enables or disables this adjustment
        /// </summary>
        /// <param name="memory"></param>
        /// <param name="enable"></param>
        /// <returns>position set to, or -1 if not state dependant</returns>
        public static int SetAudioStreamingMicEnabledToDefault(IMemory memory, bool? enable)
        {
            // A memory without this adjustment, or with an adjustment of another type, returns -1
            // and nothing is changed.
            var streamingMicEnabled = memory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"] as HIAAudioStreamingMicrophoneEnabledPerMemory;
            if(streamingMicEnabled == null)
            {
                return -1;
            }
            // The position is reset to the default first. The enabled state is changed afterwards,
            // and only when a value is given; a null enable leaves it as it is.
            var position = streamingMicEnabled.SetToDefaultPosition();

            if (enable.HasValue)
            {
                streamingMicEnabled.SetEnabledInternal(enable.Value);
            }
            // The returned value is whatever SetToDefaultPosition reported.
            return position;
        }

        /// <summary>
        /// Opal: Denver Fix AidWhenBroughtIntoFitting
        /// </summary>
        /// <param name="ai"></param>
        /// <returns></returns>
        public static ForcedChangeType OpalDenverFixAidWhenBroughtIntoFitting(IAudiologyInstrument ai)
        {
            // If the DIAG_L_M_TST fitting parameter is already 0, the method returns
            // AdditionalChangesRequired without changing anything or firing any event.
            var retVal = ForcedChangeType.AdditionalChangesRequired;
            // The instrument is cast with `as`, so the method relies on the instrument being an
            // HIAInstrument.
            HIAInstrument instrument = ai as HIAInstrument;

            if (instrument.GetParamValue(MemoryTypeID.Fitting, ParamIdentifier.DIAG_L_M_TST) == 0)
            {
                return retVal;
            }

            // clear it
            instrument.SetParamValue(MemoryTypeID.Fitting, ParamIdentifier.DIAG_L_M_TST, 0);
            // Once the parameter has been cleared, the result is at least OpalDefaultFixForDenver.
            // It is raised to the AS variant only if a streaming setting is actually changed
            // below.
            retVal = ForcedChangeType.OpalDefaultFixForDenver;

            // Set Audio Streaming
            var crosDirect = instrument.GetParamValue(MemoryTypeID.WorkingMemory, ParamIdentifier.CROS_DIRECT, 0);
            // All four conditions must hold: the CROS combined condition is 1, CROS direct is 0,
            // audio streaming is enabled and the streaming mode is 1. These are read from working
            // memory, while the flag above was read from fitting memory.
            if ((instrument.GetParamValue(MemoryTypeID.WorkingMemory, ParamIdentifier.MISC_CROS_COMB_COND, 0) == 1) &&
                (crosDirect == 0) && 
               (((IPositionAdjustment)ai.Adjustments["AudioStreamingEnabled"]).Position == 1) &&
               (((IPositionAdjustment)ai.Adjustments["AudioStreamingMode"]).Position == 1))
            {
                // If the remote control is on, the special feature is forced to 2, and the AS
                // result is reported only if it was not already 2. If the remote control is off or
                // missing, the streaming mode is set back to 0 instead.
                if (ai.Adjustments["RemoteControlEnabled"] != null &&
                    ai.Adjustments["RemoteControlEnabled"].Position == 1)
                {
                    if (ai.Adjustments["RemoteControlSpecialFeature"] != null)
                    {
                        //force SFtype to be Start Stop aud Strm
                        if (ai.Adjustments["RemoteControlSpecialFeature"].Position != 2)
                        {
                            ai.Adjustments["RemoteControlSpecialFeature"].Position = 2;
                            retVal = ForcedChangeType.OpalDefaultFixForDenverAS;
                        }
                    }
                }
                else
                {
                    // Here the mode change always counts as a forced streaming change, so the
                    // result is OpalDefaultFixForDenverAS.
                    ai.Adjustments["AudioStreamingMode"].Position = 0;
                    retVal = ForcedChangeType.OpalDefaultFixForDenverAS;
                }
            }
            // The change event is fired every time the flag was cleared, even when no streaming
            // adjustment was changed.
            instrument.FireParameterDataChanged(); 

            return retVal;
        }

        /// <summary>
        /// Sets Remote Control SpecialFeature to 'Start Stop Streaming' (position 2)
        /// if enabled and the Remote Control Type is Skype
        /// </summary>
        /// <param name="ai"></param>
        public static void SetRemoteControlSpecialFeatureToStartStopStreaming(IAudiologyInstrument ai)
        {
            // A null instrument is ignored.
            if (ai == null)
                return;

            // The absence of the cell phone entertainment device adjustment decides which branch
            // runs, not its position.
            if (ai.Adjustments["CellPhoneEntertainmentDeviceEnabled"] == null)
            // Remote control device enabled
            {
                // In this branch the remote control must be enabled and its type must be at
                // position 0. The special feature is then set to 2 whether or not it is enabled.
                if (ai.Adjustments["RemoteControlEnabled"] != null && (
                    ai.Adjustments["RemoteControlEnabled"].Position ==1 &&
                    ai.Adjustments["RemoteControlType"].Position == 0))  // Skype
                {
                    HIAAdjustmentBase RCSpecialFeature = ai.Adjustments["RemoteControlSpecialFeature"] as HIAAdjustmentBase;
                    const int StratStopStreaming = 2;
                    // if it is not set to Start Stop stream, set it
                    if (RCSpecialFeature.Position != StratStopStreaming)
                    {
                        RCSpecialFeature.SetPositionInternally(StratStopStreaming);
                    }
                }
            }
            else if (ai.Adjustments["CellPhoneEntertainmentDeviceEnabled"].Position == 1 ||
                     (ai.Adjustments["RemoteControlEnabled"] != null 
                     && ai.Adjustments["RemoteControlEnabled"].Position == 1))
                // Cell phone device enabled
            {
                HIAAdjustmentBase RCSpecialFeature = ai.Adjustments["RemoteControlSpecialFeature"] as HIAAdjustmentBase;
                const int StratStopStreaming = 2;
                // if it is not set to Start Stop stream and it is enabled, set it
                if (RCSpecialFeature.Position != StratStopStreaming && RCSpecialFeature.Enabled == true)
                {
                    RCSpecialFeature.SetPositionInternally(StratStopStreaming);
                }
            }
        }


        /// <summary>
        /// Returns true only when the cell phone entertainment device adjustment exists and is at
        /// position 1. A null instrument or a missing adjustment gives false.
        /// </summary>
        public static bool IsCPEDEnabled(IAudiologyInstrument ai)
        {
            bool CPEDEnabled = false;
            if (ai != null)
            {
                if (ai.Adjustments["CellPhoneEntertainmentDeviceEnabled"] != null 
                    && ai.Adjustments["CellPhoneEntertainmentDeviceEnabled"].Position == 1)
                {
                    CPEDEnabled = true;
                }
            }
            return CPEDEnabled;
        }

        /// <summary>
        /// Returns true when either the remote mic or the mini mobile adjustment exists and is at
        /// 1. For a null instrument both lookups are skipped and the result is false.
        /// </summary>
        public static bool IsRemoteMicOrMiniMobileEnabled(IAudiologyInstrument ai)
        {
            var rmEnabled = ai != null ? ai.Adjustments["RemoteMicEnabled"] as IPositionAdjustment : null;
            var mmEnabled = ai != null ? ai.Adjustments["MiniMobileEnabled"] : null;
            if (rmEnabled != null && rmEnabled.Position == 1)
            {
                return true;
            }

            return mmEnabled != null && mmEnabled.Position == 1;
        }

        public static bool IsAMicrophoneStreamerEnabled(IAudiologyInstrument ai)
        {
            // This is the test SetAudioStreamingOverride uses to decide whether to reset the
            // per-memory streaming microphone.
            return IsRemoteMicOrMiniMobileEnabled(ai) || IsCPEDEnabled(ai);
        }

        public static bool AnyMemorySupportsTelephone(IAudiologyInstrument ai)
        {
            // Checks the memories' own environments against the same five values that
            // IsTelephoneMemoryEnvironment accepts. With no memories the result is false.
            if (ai.Memories.Any(mem => mem.MemoryEnvironment == MemoryEnvironment.EhMicrophone
                        || mem.MemoryEnvironment == MemoryEnvironment.T
                        || mem.MemoryEnvironment == MemoryEnvironment.Telecoil
                        || mem.MemoryEnvironment == MemoryEnvironment.TelecoilTv
                        || mem.MemoryEnvironment == MemoryEnvironment.Phone))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// True when the product gives its coil and loop memories their own MECO gain
        /// parameters.
        /// </summary>
        public static bool ShouldUseUniqueMECOGainParametersForTelecoilMemory(IAudiologyInstrument instrument)
        {
            // The result comes straight from the definition's feature flag, so it is the same for
            // every memory of the instrument.
            return instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.UniqueMECOGainParametersForTelecoilMemory);
        }

        /// <summary>
        /// Is Telecoil or TV memory environment
        /// </summary>
        /// <param name="memoryEnvironment"></param>
        /// <returns></returns>
        public static bool IsCoilMemoryEnvironment(MemoryEnvironment memoryEnvironment)
        {
            // Only the three coil environments (Telecoil, TelecoilTv and T) return true; all
            // others return false.
            switch (memoryEnvironment)
            {
                case MemoryEnvironment.Telecoil:
                case MemoryEnvironment.TelecoilTv:
                case MemoryEnvironment.T:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Is Telecoil, TED, TV or phone Memory
        /// </summary>
        /// <param name="memoryEnvironment"></param>
        /// <returns></returns>
        public static bool IsTelephoneMemoryEnvironment(MemoryEnvironment memoryEnvironment)
        {
            // This accepts the three coil environments plus EhMicrophone and Phone, so every coil
            // environment is also a telephone environment.
            switch (memoryEnvironment)
            {
                case MemoryEnvironment.Telecoil:
                case MemoryEnvironment.TelecoilTv:
                case MemoryEnvironment.T:
                case MemoryEnvironment.EhMicrophone:
                case MemoryEnvironment.Phone:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Is Current Environment 'Phone', "Teleloop' or 'TED'
        /// </summary>
        /// <param name="memoryEnvironment"></param>
        /// <returns>true/ false</returns>
        public static bool IsAnyTypeOfTelephone(MemoryEnvironment memoryEnvironment)
        {
            // This widens IsTelephoneMemoryEnvironment with any environment whose type is Teleloop
            // or Ted. SetAudioStreamingOverride uses it to decide which memories get the telephone
            // handling.
            return (CommonAdjustmentFunctions.IsTelephoneMemoryEnvironment(memoryEnvironment)
                    || memoryEnvironment.GetMemoryEnvironmentType() == MemoryEnvironmentType.Teleloop
                    ||
                    memoryEnvironment.GetMemoryEnvironmentType() ==
                    MemoryEnvironmentType.Ted);
        }
    }
}
