/*
 * Fits one memory of a gain-control instrument to prescribed targets by searching adjustment
 * positions against the modeled response. MatchResponseToTarget saves and zeroes the channel, band
 * and volume adjustments, and prepares the memory inside constraint-suppression scopes. It then
 * runs either a one-pass averaging of targets into mixed-compression parameters (music memories
 * matched with the 2cc gain target) or an iterative coarse-then-fine search. The fine search uses
 * the two AdjustGainCurveToOptimal overloads, which step one position at a time and measure each
 * step with ResponseDifferenceFromTarget. Afterwards modeled data is reset, position-changed
 * events fire for adjustments that moved, and max output is either tuned or restored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Framework;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.BestFit
{
    /// <summary>
    /// This class implements the best fit algorithm to match the slot responses of the
    /// instrument to the calculated targets.
    /// </summary>
    public class Tatra3GainControlBestFitService : TatraBestFitService
    {

        /// <summary>
        /// Frequencies at which model and target are compared. They are read from
        /// DualCompressionRMSFrequencies on the first ResponseDifferenceFromTarget call and kept
        /// for every later call on this service object, including calls for another memory or
        /// instrument.
        /// </summary>
        private int[] _targetMatchFrequencies = null;

        /// <summary>
        /// performs Hia 2 gain control  (DC) gain-target match.
        /// </summary>
        protected override void MatchResponseToTarget(bool isLinearTarget, Target target, BestFitPreferences bestFitPref,
                                                  IAudiologyInstrument instrument, int memoryIndex,
                                                  Curve[] targetCurves, double userGain,
                                                  AudiogramCurve otherSideACAudiogramCurve, bool use2CCGainTargetToMatch,
                                                  bool isSwapFit = false)
        {
            // Pediatric adjustment rules run only on a normal fit where the TargetFit preference
            // is off; swap fits skip them.
            if (!isSwapFit && !(bestFitPref.TargetFit))
            {
                // Holds true only when the definition lacks the PED_AUDIO_MATURITY feature, since
                // the result of SupportsAudiologyFeature is negated before being passed on.
                var supportsPedAudioMaturity = !(instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.PED_AUDIO_MATURITY));
                ExecutePediatricInstrumentAdjustmentBestFitRules(instrument, bestFitPref.PediatricGroup, supportsPedAudioMaturity);
            }
            IMemory receiverMemory = instrument.GetMemory(memoryIndex);

            // save off channel adjustments and turn them off so they don't change resultant model curves
            int[] savedChannelAdjPositions = SaveAndTurnOffChannelAdjustments(receiverMemory);
            int[] savedBandAdjPositions = SaveAndTurnOffBandAdjustments(receiverMemory);
            // The volume control is saved per instrument, not per memory. At the end it is
            // compared the same way as the saved channel and band positions, so position-changed
            // events fire only for adjustments whose positions differ.
            int savedVolumeControlPosition = SaveAndTurnOffVolumeControlAdjustment(instrument);

            // make sure the target match is deterministic by eliminating adjustment interactions
            // and gain constraints
            HIAInstrument hiaInstrument = (HIAInstrument)instrument;

            // A memory counts as music here only if the definition supports MUSIC_MODE and this
            // memory's environment is MUSIC. The flag picks the setup branch below and, together
            // with use2CCGainTargetToMatch, the fast matcher.
            bool musicMECOMemory = (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MUSIC_MODE) &&
                receiverMemory.MemoryEnvironment == MemoryEnvironment.MUSIC);

            // Both suppression scopes end before matching starts. The setup steps run without
            // adjacent-channel and gain-control constraints, while the matchers below run outside
            // these scopes.
            using (instrument.GetAdjacentChannelConstraintEnforcer().BeginEnforcementSuppressionScope())
            {
                using (instrument.GetMemory(memoryIndex).GetGainControlConstraintSuppressor().BeginSuppressionScope())
                {
                    if (musicMECOMemory)
                    {
                        // Music memories get their gain targets refreshed from the target before
                        // thresholds are recomputed for the memory's environment.
                        UpdateGainTargets(instrument, memoryIndex, target);
                    }
                    ((MemoryBase)receiverMemory).UpdateThresholds(receiverMemory.MemoryEnvironment);

                    // Swap fits and music memories open max outputs fully. Music memories also get
                    // directionality and expansion turned off. Every other memory has
                    // MusicMECOEnabled cleared and goes through the general target-matching setup.
                    if (isSwapFit)
                    {
                        SetMaxOutputsToFullOnGain(instrument, memoryIndex);
                    }
                    else if (musicMECOMemory)
                    {
                        //Need MaxOutputs to be set higher than target for bandProfile properly.
                        SetMaxOutputsToFullOnGain(instrument, memoryIndex);
                        TurnDirectionalityOff(instrument, memoryIndex);
                        TurnExpansionOff(instrument, memoryIndex);
                    }
                    else
                    {
                        ResetMusicMECOEnabled(instrument, memoryIndex);
                        SetupInstrumentForTargetMatching(instrument, memoryIndex, bestFitPref);
                    }
                }
            }

            // The fast path needs both the 2cc gain target request and a music memory; every other
            // case, swap fits included, uses the iterative search.
            if (use2CCGainTargetToMatch && musicMECOMemory)
            {
                FastTargetMatch(target, instrument, memoryIndex, userGain, isSwapFit);
            }
            else
            {
                IterativeTargetMatch(isLinearTarget, target, bestFitPref, instrument, memoryIndex, targetCurves, userGain, otherSideACAudiogramCurve, isSwapFit);
            }
            // Modeled gain data for this memory is reset once matching has moved positions, before
            // the saved positions are compared.
            hiaInstrument.GetModeledGainResponseProvider().ResetModeledData(receiverMemory.MemoryIndex);

            // compare band and channel positions with the saved ones and fire position changed events
            CompareBandPositionAndFirePositionChangedEvent(savedBandAdjPositions, receiverMemory);
            CompareChannelPositionAndFirePositionChangedEvent(savedChannelAdjPositions, receiverMemory);
            CompareVCPositionAndFirePositionChangedEvent(savedVolumeControlPosition, instrument);
            if (!isSwapFit)
            {
                // Only on a normal fit that excluded max output are the MaxOut adjustments
                // restored, using the firmware memory mapped from memoryIndex.
                var firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex);
                if (!bestFitPref.IncludeMaxOutput && !isSwapFit)
                {
                    // Restore MaxOut* Adjustments
                    RestoreMaxOutputAdjustments(instrument, memoryIndex, hiaInstrument, firmwareMemory);
                }
            }
        }
        /// <summary>
        /// Sets MusicMECOEnabled to position 0 when the memory has that adjustment; a memory
        /// without it is left unchanged.
        /// </summary>
        private void ResetMusicMECOEnabled(IAudiologyInstrument instrument, int memoryIndex)
        {
            IMemoryAdjustment adjustment = instrument.GetMemory(memoryIndex).Adjustments["MusicMECOEnabled"];
            if (adjustment != null)
            {
                adjustment.Position = 0; // off
            }
        }

        /// <summary>
        /// Writes each channel's mean target value into every DSP channel the channel covers, for
        /// the soft, average and loud mixed-compression gains, instead of searching positions.
        /// </summary>
        private void FastTargetMatch(Target target, IAudiologyInstrument instrument, int memoryIndex, double userGain, bool isSwapFit)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)instrument;
            IMemory memory = instrument.GetMemory(memoryIndex);
            // The music test here comes from IsMusicMECOMemory on the memory, not from the
            // feature-and-environment test the caller used.
            bool musicMECOMemory = (memory.IsMusicMECOMemory());
            using (memory.GetGainControlConstraintSuppressor().BeginSuppressionScope())
            {

                // Update current gain targets if we are in music meco environment
                if (musicMECOMemory)
                {
                    UpdateGainTargets(instrument, memoryIndex, target);
                }

                int[] dspFrequencies =
                    instrument.Model.FrequencySetProvider.FirmwareChannelCenterFrequencies;

                // Targets are resampled to the firmware channel center frequencies so that
                // GetByIndex can read them by DSP channel index.
                Curve averageTargetCurve =
                    Curve.SpectralConvert(target.AverageTargetCurve, dspFrequencies);

                // In a music memory the soft target is a copy of the average target, so the soft
                // and average parameters receive the same values.
                Curve softTargetCurve = (musicMECOMemory) ? averageTargetCurve.CloneCurve() :
                    Curve.SpectralConvert(target.SoftTargetCurve, dspFrequencies);
                Curve loudTargetCurve =
                    Curve.SpectralConvert(target.LoudTargetCurve, dspFrequencies);

                // Parameter writes address the memory type of the firmware memory mapped from
                // memoryIndex.
                MemoryTypeID memoryID =
                    hiaInstrument.GetMemoryType(CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex));

                foreach (HIAChannel channel in memory.Channels)
                {
                    double softMixCompGain = 0;
                    double averageMixCompGain = 0;
                    double loudMixCompGain = 0;

                    foreach (HIAChannelFrequency freq in channel.DSPChannels)
                    {
                        softMixCompGain += softTargetCurve.GetByIndex(freq.ChannelIndex);
                        averageMixCompGain += averageTargetCurve.GetByIndex(freq.ChannelIndex);
                        loudMixCompGain += loudTargetCurve.GetByIndex(freq.ChannelIndex);
                    }

                    // Example: a channel covering DSP indexes 3 and 4 with soft targets 20 and 24
                    // gets 22 written to both. A channel with no DSP channels divides 0 by 0 and
                    // yields NaN, but the write loop below then writes nothing for it.
                    double averageMixSoft = softMixCompGain / channel.DSPChannels.Count();
                    double averageMixAverage = averageMixCompGain / channel.DSPChannels.Count();
                    double averageMixLoud = loudMixCompGain / channel.DSPChannels.Count();

                    foreach (HIAChannelFrequency freq in channel.DSPChannels)
                    {
                        hiaInstrument.SetParamValue(memoryID,
                            ParamIdentifierAcoustic.MIXED_COMP_SOFT_GAIN,
                            freq.ChannelIndex, averageMixSoft, true);
                        hiaInstrument.SetParamValue(memoryID,
                            ParamIdentifierAcoustic.MIXED_COMP_AVERAGE_GAIN,
                            freq.ChannelIndex, averageMixAverage, true);
                        hiaInstrument.SetParamValue(memoryID,
                            ParamIdentifierAcoustic.MIXED_COMP_LOUD_GAIN,
                            freq.ChannelIndex, averageMixLoud, true);
                    }
                }
            }

            // After the parameter writes, channel gain positions and each band's adjustment are
            // synced from the parameters. Bands are indexed by channel index, and a band
            // adjustment that is not an HIAAdjustmentBase is skipped.
            foreach (HIAChannel channel in memory.Channels)
            {
                channel.SyncGainPositionsWithParameters(true);
                HIAAdjustmentBase maxOutAdjust = memory.Bands[channel.ChannelIndex].Adjustment as HIAAdjustmentBase;
                if (maxOutAdjust != null)
                {
                    maxOutAdjust.SyncPositionWithParameters();
                }
            }

            // Outside music memories the adjacent-channel constraint is applied and max output is
            // tuned against the UCL curve. Low-frequency gain limits apply to every normal fit.
            if (!musicMECOMemory)//Music Tone
            {
                memory.ApplyAdjacentChannelConstraint();
                TatraFineTuneMaxOutput(instrument, target.UCLCurve, memory.MemoryIndex, isSwapFit);
            }
            if (!isSwapFit)
            {
                ApplyLowFrequencyGainLimits(instrument, memoryIndex);
            }
        }

        private void IterativeTargetMatch(bool isLinearTarget, Target target, BestFitPreferences bestFitPref,
                                                  IAudiologyInstrument instrument, int memoryIndex,
                                                  Curve[] targetCurves, double userGain,
                                                  AudiogramCurve otherSideACAudiogramCurve, bool isSwapFit) 
        {
            // The RMS frequency range is set before coarse tuning. The model result is cached
            // after it, and the fine-tuning steps read that cache through
            // ResponseDifferenceFromTarget.
            SetFrequencyRangeForRMSMatching(instrument);
            TatraCoarseTune(instrument, targetCurves, memoryIndex, isLinearTarget, target, isSwapFit);

            int[] inputFrequencies = instrument.Model.GetInputResolutionCurve().Keys.ToArray();
            int[] displayFrequencies = instrument.Model.GetDisplayResolutionCurve().Keys.ToArray();
            CacheModelResult(inputFrequencies, displayFrequencies);

            // Linear targets are matched with band adjustments at the soft level only. Non-linear
            // targets tune soft, then average, then loud gains, each against its own target curve.
            int targetLevelIndex = Constants.SOFT_LEVEL_INDEX;
            if (isLinearTarget)
            {
                FineTuneBands(instrument, memoryIndex, targetCurves[targetLevelIndex], targetLevelIndex);
                if (ShouldFineTuneTwice())
                {
                    FineTuneBands(instrument, memoryIndex, targetCurves[targetLevelIndex], targetLevelIndex);
                }
            }
            else
            {
                FineTuneSoft(instrument, memoryIndex, targetCurves[Constants.SOFT_LEVEL_INDEX]);
                if (ShouldFineTuneTwice())
                {
                    // The cache is refreshed before each later pass, so that each pass starts from
                    // the model of the positions the previous pass left.
                    CacheModelResult(inputFrequencies, displayFrequencies);
                    FineTuneSoft(instrument, memoryIndex, targetCurves[Constants.SOFT_LEVEL_INDEX]);
                }
                // Make sure we have enough range to get to average
                AdjustLoudToAllowFullAverageRange(instrument, memoryIndex);

                CacheModelResult(inputFrequencies, displayFrequencies);
                // Average is matched before loud. Loud gets a second pass when ShouldFineTuneTwice
                // allows, after the average gain has moved.
                FineTuneGain(instrument, memoryIndex, targetCurves[Constants.AVERAGE_LEVEL_INDEX], "GAverage", Constants.AVERAGE_LEVEL_INDEX);

                CacheModelResult(inputFrequencies, displayFrequencies);
                FineTuneGain(instrument, memoryIndex, targetCurves[Constants.LOUD_LEVEL_INDEX], "GLoud", Constants.LOUD_LEVEL_INDEX);
                if (ShouldFineTuneTwice())
                {
                    CacheModelResult(inputFrequencies, displayFrequencies);
                    FineTuneGain(instrument, memoryIndex, targetCurves[Constants.LOUD_LEVEL_INDEX], "GLoud", Constants.LOUD_LEVEL_INDEX);
                }
            }

            if (!isSwapFit)
            {
                // When reserve-gain adjustment reports a change, the fine tuning is repeated on
                // the new positions, with one pass for each level in the non-linear case. Per-band
                // gain limits then apply on every normal fit, whether or not that happened.
                if (TatraAdjustForReserveGain(instrument, memoryIndex, bestFitPref, target, userGain))
                {
                    CacheModelResult(inputFrequencies, displayFrequencies);
                    if (isLinearTarget)
                    {
                        FineTuneBands(instrument, memoryIndex, targetCurves[targetLevelIndex], targetLevelIndex);
                        if (ShouldFineTuneTwice())
                        {
                            FineTuneBands(instrument, memoryIndex, targetCurves[targetLevelIndex], targetLevelIndex);
                        }
                    }
                    else
                    {
                        FineTuneSoft(instrument, memoryIndex, targetCurves[Constants.SOFT_LEVEL_INDEX]);
                        CacheModelResult(inputFrequencies, displayFrequencies);
                        FineTuneGain(instrument, memoryIndex, targetCurves[Constants.AVERAGE_LEVEL_INDEX], "GAverage", Constants.AVERAGE_LEVEL_INDEX);
                        CacheModelResult(inputFrequencies, displayFrequencies);
                        FineTuneGain(instrument, memoryIndex, targetCurves[Constants.LOUD_LEVEL_INDEX], "GLoud", Constants.LOUD_LEVEL_INDEX);
                    }
                }
                // to make sure that no gain exceed target
                ApplyGainLimitsPerBand(instrument, memoryIndex, bestFitPref, target.Audiogram, otherSideACAudiogramCurve);
            }

            // OCL corresponding to 8000Hz may overshoot the 8000Hz UCL if Maximum power output is not specified...
            ApplyOCLDistortionLimits(instrument, memoryIndex);
            // Max output is set from the target's OCLs when the product-family check passes and
            // the target has OCLs; otherwise it is tuned against the max-level target curve. OCL
            // distortion limits are applied once before this step and again after it.
            if (isSwapFit || bestFitPref.IncludeMaxOutput)
            {
                if (instrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsOtotronixProductFamily() && target != null && target.GetOCLs() != null)
                {
                    SetMaxOutputsUsingTarget(instrument, memoryIndex, target.GetOCLs());
                }
                else
                {
                    TatraFineTuneMaxOutput(instrument, targetCurves[Constants.MAX_LEVEL_INDEX], memoryIndex, isSwapFit);
                }

                // Make sure that the Max Output on each channel is not less than the Loud/Soft(95dB) target 
                // so that OCLs can be applied.
                ApplyOCLDistortionLimits(instrument, memoryIndex);
            }


        }

        /// <summary>
        /// Default of two passes for each fine-tuning step; a subclass that returns false gets one
        /// pass each.
        /// </summary>
        protected virtual bool ShouldFineTuneTwice()
        {
            return true;
        }

        /// <summary>
        /// Delegates to the memory's MusicMECOEnabled adjustment only when it is an
        /// HIAMusicMECOEnabledAdjustment; otherwise nothing happens.
        /// </summary>
        private void UpdateGainTargets(IAudiologyInstrument instrument, int memoryIndex,
            Target target)
        {
            HIAMusicMECOEnabledAdjustment musicMecoAdj =
            instrument.GetMemory(memoryIndex).Adjustments["MusicMECOEnabled"] as HIAMusicMECOEnabledAdjustment;

            if (musicMecoAdj != null)
            {
                musicMecoAdj.UpdateGainTargets(instrument, memoryIndex, target);
            }
        }

        /// <summary>
        /// Sets each channel's MaxOutput position from the OCL array. The array is indexed by DSP
        /// channel index and must hold exactly MaxFirmwareDSPBands values, or an ArgumentException
        /// is thrown.
        /// </summary>
        private void SetMaxOutputsUsingTarget(IAudiologyInstrument instrument, int memoryIndex, double[] ocls)
        {
            if (ocls == null)
            {
                throw new ArgumentException("no OCL data for " +
                    instrument.Definition.AudiologyInstrumentConfig.ToString());
            }
            if (ocls.Count() != instrument.Model.FrequencySetProvider.MaxFirmwareDSPBands)
            {
                throw new ArgumentException("OCL count must match the DSP channel count for " +
                    instrument.Definition.AudiologyInstrumentConfig.ToString());
            }
            foreach (HIAChannel channel in instrument.GetMemory(memoryIndex).Channels)
            {
                IAdjustment adjustment = channel.Adjustments["MaxOutput"];
                Taper taper = adjustment.Taper;
                // The value kept is the largest OCL among the channel's DSP channels. For OCLs 105
                // and 110 it is 110, and the taper position nearest 110 is taken.
                double average = double.MinValue;
                foreach (HIAChannelFrequency freq in channel.DSPChannels)
                {
                    average = Math.Max(average, ocls[freq.ChannelIndex]);
                }
                IMaxOutputAdjustment maxOut = adjustment as IMaxOutputAdjustment;
                // The position is never set below MaxEnabledPosition; a nearer taper position
                // under it is raised to it.
                adjustment.Position = Math.Max(maxOut.MaxEnabledPosition,
                    taper.FindNearestPositionForValue(average));
            }
        }

        /// <summary>
        /// Puts every channel's GLoud position five steps above its GSoft position, so GSoft 12
        /// gives GLoud 17.
        /// </summary>
        private void AdjustLoudToAllowFullAverageRange(IAudiologyInstrument ai, int memoryIndex)
        {
            foreach (IChannel channel in ai.GetMemory(memoryIndex).Channels)
            {
                IAdjustment softAdj = channel.Adjustments["GSoft"];
                IAdjustment loudAdj = channel.Adjustments["GLoud"];
                loudAdj.Position = softAdj.Position + 5;
            }
        }

        /// <summary>
        /// Go through Gain and fine tune it to within a tolerance
        /// of the Gain target
        /// </summary>
        protected virtual void FineTuneBands(IAudiologyInstrument ai, int memoryIndex, Curve targetCurve, int levelIndex)
        {
            IMemory memory = ai.GetMemory(memoryIndex);

            int numChannels = memory.Channels.Count;

            //Nail the compression gain  for each band
            for (int channelIndex = 0; channelIndex < numChannels; channelIndex++)
            {
                // Band adjustments are taken by channel index, so the memory needs at least as
                // many bands as channels, and every channel must be an IDualCompressionChannel or
                // the cast throws.
                IAdjustment bandAdj = (memory.Bands[channelIndex].Adjustment);
                IDualCompressionChannel channel = (IDualCompressionChannel)memory.Channels[channelIndex];
                AdjustGainCurveToOptimal(channel, memory, targetCurve, bandAdj, levelIndex);
            }
        }

        /// <summary>
        /// Go through Gain and fine tune it to within a tolerance
        /// of the Gain target
        /// </summary>
        protected virtual void FineTuneSoft(IAudiologyInstrument ai, int memoryIndex, Curve targetCurve)
        {
            //Assumes all channels are same
            IMemory memory = ai.GetMemory(memoryIndex);

            int numChannels = memory.Channels.Count;

            //Nail the compression gain  for each band
            for (int channelIndex = 0; channelIndex < numChannels; channelIndex++)
            {
                IDualCompressionChannel channel = (IDualCompressionChannel)memory.Channels[channelIndex];
                FineTuningAdjustmentBase softFineTuningAdjust = (FineTuningAdjustmentBase)channel.SoftFineTuningAdjustment;
                // Reserve-gain adjustment is suppressed only for this channel's search. The
                // finally block turns it back on even if the search throws.
                softFineTuningAdjust.SuppressReserveGainAdjustment = true;
                try
                {
                    AdjustGainCurveToOptimal(channel, memory, targetCurve, channel.SoftFineTuningAdjustment, Constants.SOFT_LEVEL_INDEX);
                }
                finally
                {
                    softFineTuningAdjust.SuppressReserveGainAdjustment = false;
                }               
            }
        }

        /// <summary>
        /// Go through Gain and fine tune it to within a tolerance
        /// of the Gain target
        /// </summary>
        protected virtual void FineTuneGain(IAudiologyInstrument ai, int memoryIndex, Curve targetCurve, string adjName, int modelCurveIndex)
        {
            //Assumes all channels are same
            IMemory memory = ai.GetMemory(memoryIndex);

            int numChannels = memory.Channels.Count;

            //Nail the compression gain  for each band
            for (int channelIndex = 0; channelIndex < numChannels; channelIndex++)
            {
                IChannel channel = memory.Channels[channelIndex];
                // The adjustment is looked up by name, so adjName, such as GAverage or GLoud, must
                // exist on every channel.
                IAdjustment adj = channel.Adjustments[adjName];
                AdjustGainCurveToOptimal(channel, memory, targetCurve, adj, modelCurveIndex);
            }
        }
        /// <summary>
        /// Hill-climbs an absolute adjustment position one step at a time, in a direction fixed by
        /// the sign of the starting difference; zero counts as negative. It stops when a step
        /// leaves the position unchanged, or when a step makes the absolute difference larger, in
        /// which case it returns to the previous position. Example: differences 3.0, 1.5, -0.5,
        /// -2.5 end at the -0.5 position.
        /// </summary>
        private void AdjustGainCurveToOptimal(IChannel channel, IMemory memory, Curve targetCurve, IAdjustment gainAdj, int modelCurveIndex)
        {
            // %DIFFERENCE FROM TARGET CALCULATION
            double percentDiffFromTarget = ResponseDifferenceFromTarget(channel, memory, targetCurve, modelCurveIndex);

            int increment = ((percentDiffFromTarget > 0) ? 1 : -1);
            bool optimized = false;
            int previousPosition = gainAdj.Position;
            double delta = percentDiffFromTarget;

            while (!optimized)
            {
                PerformAdjustment(gainAdj, gainAdj.Position + increment, memory);

                // An unmoved position means the adjustment reached the end of its range. The loop
                // still measures again and then ends.
                if (gainAdj.Position == previousPosition)
                {
                    // May not have any more to go in that direction..
                    optimized = true; //Out of range
                }

                //Get delta again 
                percentDiffFromTarget = ResponseDifferenceFromTarget(channel, memory, targetCurve, modelCurveIndex);

                //Are we getting better?
                if (Math.Abs(delta) < Math.Abs(percentDiffFromTarget))
                {
                    //Back up one we're getting worse
                    PerformAdjustment(gainAdj, previousPosition, memory);
                    percentDiffFromTarget = ResponseDifferenceFromTarget(channel, memory, targetCurve, modelCurveIndex);
                    optimized = true;
                }
                delta = percentDiffFromTarget;
                // Keeping the accepted position lets the next worsening step return exactly one
                // step back.
                previousPosition = gainAdj.Position;
            }
        }

        /// <summary>
        /// Same search for fine-tuning adjustments. PerformAdjustment is given the step itself and
        /// undone with the opposite step. The loop runs only while the position lies strictly
        /// between 0 and MaxPosition, so a search starting at either end changes nothing.
        /// </summary>
        private void AdjustGainCurveToOptimal(IChannel channel, IMemory memory, Curve targetCurve, IFineTuningAdjustment fineTuningAdj, int modelCurveIndex)
        {
            // %DIFFERENCE FROM TARGET CALCULATION
            // Assumes that the curve is calculated using the complex signal
            double percentDiffFromTarget = ResponseDifferenceFromTarget(channel, memory, targetCurve, modelCurveIndex);

            int increment = ((percentDiffFromTarget > 0) ? 1 : -1);
            bool optimized = false;
            // The position is recalculated before the loop condition first reads it.
            fineTuningAdj.ForcePositionRecalculation();
            double delta = percentDiffFromTarget;

            while (!optimized && ((fineTuningAdj.Position != 0) && (fineTuningAdj.Position != fineTuningAdj.MaxPosition)))
            {
                PerformAdjustment(fineTuningAdj, increment, memory);
                //Get delta again
                percentDiffFromTarget = ResponseDifferenceFromTarget(channel, memory, targetCurve, modelCurveIndex);

                //Are we getting better?
                if (Math.Abs(delta) < Math.Abs(percentDiffFromTarget))
                {
                    PerformAdjustment(fineTuningAdj, increment * -1, memory);
                    percentDiffFromTarget = ResponseDifferenceFromTarget(channel, memory, targetCurve, modelCurveIndex);
                    optimized = true;
                }
                delta = percentDiffFromTarget;
            }
        }

        /// <summary>
        /// Returns the mean of model minus target at frequencies that are both in the match set and
        /// in this channel's model frequencies up to _maxHighFrequencyForTargetMatch. A positive
        /// value means the model lies above the target on average. If the two sets share no
        /// frequency, Average throws InvalidOperationException.
        /// </summary>
        protected virtual double ResponseDifferenceFromTarget(IChannel channel, IMemory memory, Curve targetCurve, int modelCurveIndex)
        {
            // %DIFFERENCE FROM TARGET CALCULATION
            int[] inputFrequencies = GetModelFrequenciesForChannel(memory, channel.ChannelIndex, _maxHighFrequencyForTargetMatch);
            // The cached model is updated for this channel's frequencies on every call, before the
            // model curve for the level index is read.
            UpdateCachedModel(inputFrequencies);

            // Send Target in octave
            Curve diffCurve = GetModelCurve(modelCurveIndex).SubtractCurve(targetCurve);
            if (_targetMatchFrequencies == null)
            {
                _targetMatchFrequencies = memory.ParentInstrument.Model.FrequencySetProvider.DualCompressionRMSFrequencies;
            }
            return diffCurve.GetValuesInFrequencySet(_targetMatchFrequencies.Intersect(inputFrequencies).ToArray()).Average();
        }
    }
}
