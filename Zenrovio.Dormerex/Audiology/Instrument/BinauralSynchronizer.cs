/*
 * Finds and reconciles setting differences between a master and a slave instrument in a binaural
 * pair. ResolveDifferences applies four fixed steps in order: streaming microphone per memory,
 * indicators, volume reset on memory change, and initial fit level. Most steps copy master values
 * onto the slave, but the volume reset and initial fit steps can also change the master. The
 * conflict queries only read both instruments and report what differs, keyed by the enums declared
 * here.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Instrument;
using System;
using System.Linq;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class BinauralSynchronizer
    {
        /// <summary>
        /// Top-level key of GetBinauralConflicts. Indicators maps to the list of conflicting
        /// adjustment names.
        /// </summary>
        public enum BinauralConflicts
        {
            Indicators
        };

        /// <summary>
        /// Keys of GetIndicatorConflicts. Each one maps to the indicator IDs involved, and
        /// AllIndicators stands for a conflict that affects every indicator.
        /// </summary>
        public enum IndicatorConflicts
        {
            VoiceLanguage,
            LevelDependancy,
            Stimulus,
            SpeechAlertTone,
        };

        /// <summary>
        /// The steps run in the order listed, whatever their outcome. The method always returns
        /// true. With memoryIndicatorsOnly set, the indicator step skips level dependency and
        /// visits only the master's memory indicators.
        /// </summary>
        public static bool ResolveDifferences(IAudiologyInstrument master, IAudiologyInstrument slave, bool memoryIndicatorsOnly = false)
        {
            ResolveTinnitusMuteDifferences(master, slave);
            ResolveIndicatorDifferences(master, slave, memoryIndicatorsOnly);
            ResolveVolumeResetOnMemoryChangeEnabledDifferences(master, slave);
            ResolveInitialFitLevelDifferences(master, slave);
            return true;
        }

        private static void ResolveTinnitusMuteDifferences(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            // Delegates entirely to E2ESynchronizer and passes the same master and slave order.
            E2ESynchronizer.ResolveAudioStreamingMicrophoneEnabledPerMemory(master, slave);
        }

        //!@problem Activation of the NHS2 fitting algorithm for one side instrument will not work in Binaural mode until the fitting MDA is synchronized for both master and slave sidess in Binaural mode.
        //!@subsystem E2ESynchronizer
        //!@theory The InitialFitExperenceLevel property supports this functionality for MDAv6 and NHS2 targets via the Zenrovio.Hia.Audiology.Execution.InitialFit.UpdateTargets(bool ForceLevelUpdate) flow.
        private static void ResolveInitialFitLevelDifferences(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            // Both fitting MDAs must implement IFittingMdaV6, or the method does nothing.
            IFittingMdaV6 masterFittingMda = master.FittingMDA as IFittingMdaV6;
            IFittingMdaV6 slaveFittingMda = slave.FittingMDA as IFittingMdaV6;
            if (masterFittingMda != null && slaveFittingMda != null)
            {
                // A level is copied only onto a side that is Undefined, from a side that is
                // defined. If both are defined but different, or both are Undefined, neither side
                // is changed.
                if ((masterFittingMda.InitialFitExperienceLevel == InitialFitExperienceLevel.Undefined) &&
                    (slaveFittingMda.InitialFitExperienceLevel != InitialFitExperienceLevel.Undefined))
                {
                    masterFittingMda.InitialFitExperienceLevel = slaveFittingMda.InitialFitExperienceLevel;
                }
                else if ((slaveFittingMda.InitialFitExperienceLevel == InitialFitExperienceLevel.Undefined) &&
                    (masterFittingMda.InitialFitExperienceLevel != InitialFitExperienceLevel.Undefined))
                {
                    slaveFittingMda.InitialFitExperienceLevel = masterFittingMda.InitialFitExperienceLevel;
                }
            }
        }

        public static Dictionary<BinauralConflicts, List<string>> GetBinauralConflicts(IAudiologyInstrument instrument1, IAudiologyInstrument instrument2)
        {
            // The result is empty when there are no conflicts. The Indicators key is added only
            // when at least one indicator conflict was found.
            var binauralConflicts = new Dictionary<BinauralConflicts, List<string>>();

            // This empty list is replaced by the out argument of the call below.
            var indicatorConflicts = new List<string>();
            if (IndicatorConflictExists(instrument1, instrument2, out indicatorConflicts))
            {
                binauralConflicts[BinauralConflicts.Indicators] = indicatorConflicts;
            }

            return binauralConflicts;
        }

        private static bool IndicatorConflictExists(IAudiologyInstrument master, IAudiologyInstrument slave, out List<string> adjNames)
        {
            // There is a conflict when the internal search returns any entry. The adjustment names
            // it collects are handed back through adjNames.
            return GetIndicatorConflictsInternal(master, slave, out adjNames).Any();
        }

        public static Dictionary<IndicatorConflicts, List<IndicatorID>> GetIndicatorConflicts(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            List<string> adjNames;
            // Gives the same per-category result but throws away the collected adjustment names.
            return GetIndicatorConflictsInternal(master, slave, out adjNames);
        }

        private static Dictionary<IndicatorConflicts, List<IndicatorID>> GetIndicatorConflictsInternal(IAudiologyInstrument master, IAudiologyInstrument slave, out List<string> adjNames)
        {
            adjNames = new List<string>();
            // If either instrument lacks the Indicators feature, this empty dictionary is returned
            // and adjNames stays empty.
            Dictionary<IndicatorConflicts, List<IndicatorID>> indicatorConflicts = new Dictionary<IndicatorConflicts, List<IndicatorID>>();
            //if it doesn't support indicators there is no way to check
            if (master.Definition.SupportsAudiologyFeature(AudiologyFeature.Indicators) && slave.Definition.SupportsAudiologyFeature(AudiologyFeature.Indicators))
            {
                // A VoiceLanguage adjustment is compared only when both instruments have one. Any
                // difference in position counts against all indicators.
                if (master.Adjustments["VoiceLanguage"] != null && slave.Adjustments["VoiceLanguage"] != null)
                {
                    if (master.Adjustments["VoiceLanguage"].Position != slave.Adjustments["VoiceLanguage"].Position)
                    {
                        var conflictingIndicators = new List<IndicatorID>() { IndicatorID.AllIndicators };
                        indicatorConflicts.Add(IndicatorConflicts.VoiceLanguage, conflictingIndicators);
                        adjNames.Add("VoiceLanguage");
                    }
                }

                // IndicatorMgr is used on both instruments without a null check, so it must exist
                // whenever the Indicators feature is supported.
                var masterIndicatorManager = master.IndicatorMgr;
                var slaveIndicatorManager = slave.IndicatorMgr;

                // This check always runs once indicators are supported, and a mismatch is filed as
                // LevelDependancy under AllIndicators.
                if (slaveIndicatorManager.IndicatorLevelDependency.Position != masterIndicatorManager.IndicatorLevelDependency.Position)
                {
                    var conflictingIndicators = new List<IndicatorID>() { IndicatorID.AllIndicators };
                    indicatorConflicts.Add(IndicatorConflicts.LevelDependancy, conflictingIndicators);
                    adjNames.Add(masterIndicatorManager.IndicatorLevelDependency.Name.ToString(CultureInfo.InvariantCulture));
                }

                List<IndicatorID> stimulusAdjustmentsNotMatched = new List<IndicatorID>();
                List<IndicatorID> speechAlertToneAdjustmentsNotMatched = new List<IndicatorID>();

                // Memory 5 and 6 enable states are compared only when both instruments have the
                // Trulink transition accessory feature.
                bool supportsTrulinkTransitionStimulus = master.Has(AudiologyFeature.TrulinkTransitionAccessory)
                                                         && slave.Has(AudiologyFeature.TrulinkTransitionAccessory);
                // The walk starts from the master's indicators, so any indicator that exists only
                // on the slave is never reported.
                foreach (var indicatorID in masterIndicatorManager.Indicators.Keys)
                {
                    if (slaveIndicatorManager.Indicators.ContainsKey(indicatorID))
                    {
                        var masterIndicator = masterIndicatorManager.Indicators[indicatorID];
                        var slaveIndicator = slaveIndicatorManager.Indicators[indicatorID];

                        // An indicator is compared only if it is available and enabled on both
                        // sides. Stimulus frequency is checked only when the master counts as
                        // wireless, and the slave's wireless state is not checked.
                        if (masterIndicator.IsIndicatorAvailable && slaveIndicator.IsIndicatorAvailable
                            && masterIndicator.Enable.Enabled && slaveIndicator.Enable.Enabled)
                        {
                            //stimulus is only for wireless devices. go to the next indicator if device isn't wireless.
                            if (DeviceIsWireless(master))
                            {
                                // we need to sychnronize memory 5 and 6 enable in case
                                // trulink transition or stream boost accessories are enabled. This is a special case for
                                // sync memory 5 and 6 Enable in case of Trulink/Stream boost accessory support because it cannot
                                // be disabled in the list and it should be enabled automatically.
                                if (supportsTrulinkTransitionStimulus
                                    && IsTrulinkOrStreamBoostMemoryIndicator(indicatorID)
                                    && slaveIndicator.Enable.Position != masterIndicator.Enable.Position)
                                {
                                        // A differing Enable on memory 5 or 6 is counted as a
                                        // stimulus conflict, and continue then skips the frequency
                                        // and alert checks for that indicator. Each name in
                                        // adjNames is the indicator ID text with the adjustment
                                        // name appended and no separator.
                                        stimulusAdjustmentsNotMatched.Add(indicatorID);
                                        adjNames.Add(indicatorID.ToString() + masterIndicator.Frequency.Name.ToString(CultureInfo.InvariantCulture));
                                        continue;
                                }
                                else if (slaveIndicator.Frequency.Position != masterIndicator.Frequency.Position
                                        || (int) slaveIndicator.Frequency.Value
                                        != (int) masterIndicator.Frequency.Value)
                                {
                                    // Frequencies conflict when their positions differ or their
                                    // values differ after truncation to int. For example, 1000.4
                                    // and 1000.9 both become 1000 and count as equal.
                                    stimulusAdjustmentsNotMatched.Add(indicatorID);
                                    adjNames.Add(indicatorID.ToString() + masterIndicator.Frequency.Name.ToString(CultureInfo.InvariantCulture));
                                }
                            }
                            // Alerts are compared whether or not the device is wireless, but only
                            // when both indicators have an Alert.
                            if (masterIndicator.Alert != null && slaveIndicator.Alert != null)
                            {
                                if (slaveIndicator.Alert.Position != masterIndicator.Alert.Position)
                                {
                                    speechAlertToneAdjustmentsNotMatched.Add(indicatorID);
                                    adjNames.Add(indicatorID.ToString() + masterIndicator.Alert.Name.ToString(CultureInfo.InvariantCulture));
                                }
                            }
                        }
                    }
                    
                }

                // Stimulus and SpeechAlertTone keys are added only when their lists are non-empty,
                // so callers can test for a conflict with ContainsKey.
                if (stimulusAdjustmentsNotMatched.Count > 0)
                {
                    indicatorConflicts.Add(IndicatorConflicts.Stimulus, stimulusAdjustmentsNotMatched);
                }

                if (speechAlertToneAdjustmentsNotMatched.Count > 0)
                {
                    indicatorConflicts.Add(IndicatorConflicts.SpeechAlertTone, speechAlertToneAdjustmentsNotMatched);
                }
            }
            return indicatorConflicts;
        }

        /// <summary>
        /// Copies indicator settings from master to slave. It also moves the master's voice
        /// language when the master's current taper value has a replacement.
        /// </summary>
        private static void ResolveIndicatorDifferences(IAudiologyInstrument master, IAudiologyInstrument slave, bool memoryIndicatorsOnly = false)
        {
            //if it doesn't support indicators there is no way to check
            if (!master.Definition.SupportsAudiologyFeature(AudiologyFeature.Indicators) || !slave.Definition.SupportsAudiologyFeature(AudiologyFeature.Indicators))
            {
                return;
            }
            var masterIndicatorManager = master.IndicatorMgr;
            var slaveIndicatorManager = slave.IndicatorMgr;

            // The slave's level dependency is aligned only when all indicators are being
            // synchronized.
            if (!memoryIndicatorsOnly && slaveIndicatorManager.IndicatorLevelDependency.Position != masterIndicatorManager.IndicatorLevelDependency.Position)
            {
                slaveIndicatorManager.IndicatorLevelDependency.Position = masterIndicatorManager.IndicatorLevelDependency.Position;
            }
            if (master.Adjustments["VoiceLanguage"] != null && slave.Adjustments["VoiceLanguage"] != null)
            {
                IAdjustment masterVoiceLanguage = master.Adjustments["VoiceLanguage"];
                IAdjustment slaveVoiceLanguage = slave.Adjustments["VoiceLanguage"];

                if (masterVoiceLanguage.Position != slaveVoiceLanguage.Position)
                {
                    var voiceLangaugeOptionsWithDownsizedMatrices = new List<double>();
                    // These are the taper values that GetReplacementTaperPosition maps to other
                    // values. Any taper value not in this list is copied to the slave unchanged.
                    voiceLangaugeOptionsWithDownsizedMatrices.AddRange(new double[] { 49, 97, 23, 24, 71, 72 });

                    //find the taper value - if its one that might require a matrix downsize, go up to the appropriate setting
                    var masterTaperPos = masterVoiceLanguage.Taper[masterVoiceLanguage.Position];
                    if (voiceLangaugeOptionsWithDownsizedMatrices.Contains(masterTaperPos))
                    {
                        // The master itself is moved first, so both sides end on the replacement.
                        // For example, taper value 49 maps to 7: the master moves to the index of
                        // 7 in its own taper, and the slave then moves to the index of 7 in its
                        // taper.
                        masterVoiceLanguage.Position = masterVoiceLanguage.Taper.IndexOf(GetReplacementTaperPosition(masterTaperPos));
                        masterTaperPos = masterVoiceLanguage.Taper[masterVoiceLanguage.Position];
                    }
                    // The slave is matched by taper value, not by position, because the two taper
                    // lists may be ordered differently.
                    slaveVoiceLanguage.Position = slaveVoiceLanguage.Taper.IndexOf(masterTaperPos);
                }
            }

            // MemoryIndicators limits the pass to memory indicators. Otherwise every indicator the
            // master has is visited.
            var indicatorsToCheck = memoryIndicatorsOnly ? masterIndicatorManager.MemoryIndicators : masterIndicatorManager.Indicators.Keys;

            bool supportsTrulinkTransitionStimulus = master.Has(AudiologyFeature.TrulinkTransitionAccessory)
                                                     && slave.Has(AudiologyFeature.TrulinkTransitionAccessory);
            foreach (var indicatorID in indicatorsToCheck)
            {
                if (slaveIndicatorManager.Indicators.ContainsKey(indicatorID))
                {
                    // Unlike conflict detection, this pass does not check availability, the
                    // enabled state or wireless support before copying.
                    var masterIndicator = masterIndicatorManager.Indicators[indicatorID];
                    var slaveIndicator = slaveIndicatorManager.Indicators[indicatorID];

                    // we need to sychnronize memory 5 and 6 enable in case
                    // trulink transition is enabled. This is a special case for  sync memory 5 and 6 Enable in case of
                    // supporting Trulink accessory because it cannot be disabled in the
                    // list and it should be enabled automatically.
                    if (supportsTrulinkTransitionStimulus
                        && IsTrulinkOrStreamBoostMemoryIndicator(indicatorID)
                        && slaveIndicator.Enable.Position != masterIndicator.Enable.Position)
                    {
                        // When this branch runs, the frequency and alert of the same memory 5 or 6
                        // indicator are not synchronized in this call.
                        slaveIndicator.Enable.Position = masterIndicator.Enable.Position;
                    }
                    else
                    {
                        if (slaveIndicator.Frequency.Position != masterIndicator.Frequency.Position)
                        {
                            //positions must align in the destination lists (positions may not match with same taper values due to multiple positions for 0 OFF)
                            var m_CommonListSize = slaveIndicator.Frequency.Positions.Count();
                            // The frequency position is copied only when both position lists have
                            // the same length. Otherwise the slave's frequency is left as it is.
                            if (m_CommonListSize == masterIndicator.Frequency.Positions.Count())
                            {
                                slaveIndicator.Frequency.Position = masterIndicator.Frequency.Position;
                            }
                        }
                        // Alert positions are copied only when both indicators have an Alert.
                        if (masterIndicator.Alert != null && slaveIndicator.Alert != null)
                        {
                            if (slaveIndicator.Alert.Position != masterIndicator.Alert.Position)
                            {
                                slaveIndicator.Alert.Position = masterIndicator.Alert.Position;
                            }
                        }
                    }
                }
            }
        }

        private static double GetReplacementTaperPosition(double position)
        {
            // The value is truncated to int before matching, and any value without a case is
            // returned as passed in.
            switch ((int)position)
            {
                case 49:    //VoiceLanguageSpanish  
                    return 7;   //VoiceLanguageSpanish25  
                case 97:    //VoiceLanguageSpanish(MexicoOnly)
                    return 55;  //VoiceLanguageSpanish(MexicoOnly)25 
                case 23:    //VoiceLanguageIrish 
                    return 109;  //VoiceLanguageIrish25 Irish  
                case 24:    //VoiceLanguageIrish(UKOnly)   
                    return 110;  //VoiceLanguageIrish(UKOnly)25
                case 71:    //VoiceLanguageNorwegian
                    return 114;  //VoiceLanguageNorwegian25
                case 72:    //VoiceLanguageNorwegian(Bokmal)
                    return 115;  //VoiceLanguageNorwegian(Bokmal)25
                default:
                    return position;   //no change
            }
        }

        /// <summary>
        /// If only one instrument has the adjustment, that one is set to position 0. If both have
        /// it and they differ, both are set to 1. Equal positions are left alone, and nothing
        /// happens when neither has it.
        /// </summary>
        private static void ResolveVolumeResetOnMemoryChangeEnabledDifferences(IAudiologyInstrument master, IAudiologyInstrument slave)
        {
            var masterVolumeResetOnMemoryChange = master.Adjustments["VolumeResetOnMemoryChangeEnabled"];
            var slaveVolumeResetOnMemoryChange = slave.Adjustments["VolumeResetOnMemoryChangeEnabled"];

            var masterSupportsThis = masterVolumeResetOnMemoryChange != null;
            var slaveSupportsThis = slaveVolumeResetOnMemoryChange != null;
            if (masterSupportsThis != slaveSupportsThis)
            {
                if (masterSupportsThis)
                    masterVolumeResetOnMemoryChange.Position = 0;
                if (slaveSupportsThis)
                    slaveVolumeResetOnMemoryChange.Position = 0;
            }
            else if (masterSupportsThis && slaveSupportsThis)
            {
                if (masterVolumeResetOnMemoryChange.Position != slaveVolumeResetOnMemoryChange.Position)
                {
                    masterVolumeResetOnMemoryChange.Position = 1;
                    slaveVolumeResetOnMemoryChange.Position = 1;
                }
            }
        }

        private static bool DeviceIsWireless(IAudiologyInstrument instrument)
        {
            // A null instrument counts as not wireless. Supporting either the MDA streaming
            // feature or the wireless feature is enough.
            return instrument != null &&
                   (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MDAStreaming)
                    || instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SupportsWireless));
        }

        private static bool IsTrulinkOrStreamBoostMemoryIndicator(IndicatorID indicatorID)
        {
            // True only for Memory5 and Memory6, the two indicators whose Enable is synchronized
            // on its own.
            return indicatorID == IndicatorID.Memory5 || indicatorID == IndicatorID.Memory6;
        }
    }
}
