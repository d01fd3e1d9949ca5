/*
 * Maps a memory's music adaptation taper position onto firmware state and keeps each channel's
 * music gain parameters in step with it. Taper value 0 means music compression is off, and a
 * nonzero value v means compression is on with fitting level v - 1. ChangeThingsThatAffectMyself
 * applies this conversion when writing, and OnSyncPositionWithParameters reverses it to pick a
 * position from firmware. After each write, the music soft, average and loud gains and the
 * compression ratio of every channel in the parent memory are recomputed. Each is the regular gain
 * plus a reduced input-level offset, clamped around the crossover points. Enabled state, taper
 * enable flags, tooltips and performance strings all follow whether the parent memory is a music
 * memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;
using ParamId = Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory
{
    public sealed class HIAMusicAdaptationAdjustment : HIAMemoryAdjustmentBase
    {
        /// <summary>
        /// Upper bound on the computed music compression ratio; a slope that yields 5.0 is stored
        /// as 3.0.
        /// </summary>
        private const double MaximumCompressionRatio = 3.0;

        /// <summary>
        /// When true, UpdateGainAdaptationInternal returns before touching any parameter, including
        /// the per-channel updates run from ChangeThingsThatAffectMyself after each position
        /// change.
        /// </summary>
        public bool SuppressGainAdaptationUpdates { get; set; }

        public HIAMusicAdaptationAdjustment()
        {
            // The name is also the taper lookup key in SetTaperName and the base of the
            // performance string name.
            m_name = "MusicAdaptation";
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.MusicAdaptationUndoText);

            // Tooltips are set in another method
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.MusicAdaptationToolTipText);

            SuppressGainAdaptationUpdates = false;
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Medium; }
        }

        protected override void OnParentSet()
        {
            // The taper must be fetched first because LoadToolTips sizes its list from
            // Taper.Count.
            SetTaperName();
            LoadToolTips(ParentMemory.IsMusicMECOMemory());
        }

        private void SetTaperName()
        {
            string taperName = m_name;
            m_taper = this.Instrument.TaperLookup.GetAdjustmentTaper(taperName);
        }

        private void LoadToolTips(bool isMusic)
        {
            List<string> toolTipList = new List<string>();
            string isOriginalMemoryText = isMusic ? AudiologyTranslator.GetString(AudiologyStringKeys.MusicAdaptationEnhanced) : AudiologyTranslator.GetString(AudiologyStringKeys.MusicAdaptationOriginal);
            // One tooltip per taper position, with the first being the enhanced text for a music
            // memory and the original text otherwise; a 2-position taper gets original and mid, a
            // 5-position taper gets original, min, lesser mid, greater mid and max, and any other
            // count throws.
            switch (Taper.Count)
            {
                case 2:
                    toolTipList.Add(isOriginalMemoryText);
                    toolTipList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.MusicAdaptationMid));
                    break;
                case 3:
                    toolTipList.Add(isOriginalMemoryText);
                    toolTipList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.MusicAdaptationMin));
                    toolTipList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.MusicAdaptationMax));
                    break;
                case 4:
                    toolTipList.Add(isOriginalMemoryText);
                    toolTipList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.MusicAdaptationMin));
                    toolTipList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.MusicAdaptationLesserMid));
                    toolTipList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.MusicAdaptationMax));
                    break;
                case 5:
                    toolTipList.Add(isOriginalMemoryText);
                    toolTipList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.MusicAdaptationMin));
                    toolTipList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.MusicAdaptationLesserMid));
                    toolTipList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.MusicAdaptationGreaterMid));
                    toolTipList.Add(AudiologyTranslator.GetString(AudiologyStringKeys.MusicAdaptationMax));
                    break;
                default:
                    throw new AudiologyException("Taper count " + Taper.Count + " not handled for music adaptation");
            }
            m_ToolTipList = toolTipList.ToArray();
            // Runs after every tooltip reload, so the per-position enable flags follow the current
            // Enabled value.
            UpdateTaperEnableState();
        }

        private void UpdateTaperEnableState()
        {
            // When disabled only position 0 stays selectable, e.g. a five-position taper becomes
            // true, false, false, false, false.
            bool[] newStates = new bool[Taper.EnabledStates.Length];
            if (Enabled)
            {
                for (int i = 0; i < newStates.Length; i++)
                    newStates[i] = true;
            }
            else
            {
                newStates[0] = true;
            }

            //if the original value is different than the new value then there was a change
            if (!Taper.EnabledStates.SequenceEqual(newStates))
            {
                // The change event fires only when the flags differ, so reloading with an
                // unchanged state raises nothing.
                Taper.EnabledStates = newStates;
                OnTaperChanged(EventArgs.Empty);
            }
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument instrument = Instrument;
            MemoryTypeID memory = CommonAdjustmentFunctions.GetFirmwareMemory(MemoryIndex);

            // Get existing values
            double value = Value;

            // Firmware level from fitting data; combined below with the enable parameter to
            // rebuild the taper value.
            var musicAdaptation = FittingMdaV5.GetMusicAdaptationLevel(MemoryIndex);

            // Convert the Music Adaptation (0-3) to the Music Adaptation taper (0-4)
            //     where 0 == Music Compression OFF and everything else then moves up one
            double musicAdaptationTaperValue = instrument.GetParamValue(memory, ParamId.MusicCompress_enable) == 0 ? 0 : musicAdaptation + 1;
            int oldPosition = Position;
            // Example: enable 1 with level 2 gives taper value 3, while enable 0 gives 0 whatever
            // the level; the target is the taper position nearest that value.
            int newPosition = Taper.FindNearestPositionForValue(musicAdaptationTaperValue);

            bool doCalculations = true;
            // Enabled state, tooltips and taper flags are refreshed from the memory type before
            // any position handling below.
            SetMyEnabledState();

            // NOTE: This function is different than other adjustments because 
            // there isn't an exact 1-to-1 mapping from our taper to the firmware values due to
            // the music compression being turned off.

            if (oldPosition == newPosition)
            {
                if (!trusted)
                {
                    // Same position but untrusted: a firmware value lying between taper values
                    // keeps the nearest position yet differs from Value, so the position is
                    // reapplied and firmware is rewritten to the taper's value, which also sets
                    // the performance string.
                    if (value != musicAdaptationTaperValue)
                    {
                        // just convert the input value over to the nearest value on the taper
                        OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                        doCalculations = false; // set the position again so that other settings get updated properly
                    }
                }
            }
            else
            {
                if (trusted)
                {
                    // Trusted firmware values move the stored position only; the parameters are
                    // left as they were read.
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    doCalculations = true; // need to set the performance string
                }
                else
                {
                    SetPositionInternally(newPosition);
                    doCalculations = false; // don't need to set the performance string because the SetPositionInternally method will do that
                }
            }

            // Reached when the position is unchanged and needs no rewrite, or after a trusted
            // move.
            if (doCalculations)
            {
                CalculateAndSetPerformanceString(newPosition, ParentMemory.IsMusicMECOMemory());
            }
        }

        /// <summary>
        /// Builds the music offset curve for one input level (50, 65 and 80 are used below) over
        /// the firmware channel center frequencies, creating a new CurveData on each call.
        /// </summary>
        private static Curve AMusicOffsets(int level, IFrequencySetProvider freqSetProvider)
        {
            return new CurveData().Get_AMusicOffset(level, freqSetProvider.FirmwareChannelCenterDisplayedFrequencies);
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            m_position = e.NewPosition;
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Converts the taper value at the new position into firmware state, then refreshes
        /// per-channel music gains, enabled state, performance string and environment flags in that
        /// order.
        /// </summary>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument instrument = Instrument;
            int memoryIndex = MemoryIndex;

            MemoryTypeID memory = CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex);

            // Note: The taper holds the external adjustment values which then need to be 
            //    converted to the matching firmware parameter values.
            var musicAdaptation = (int)Taper[e.NewPosition];

            // Example: taper value 3 gives enable 1 and fitting level 2; taper value 0 gives
            // enable 0 and level 0, so the level is reset whenever compression is turned off.
            var enableValue = (musicAdaptation == 0) ? 0 : 1;
            var externalValue = (enableValue == 0) ? 0 : musicAdaptation - 1;

            FittingMdaV5.SetMusicAdaptationLevel(memoryIndex, externalValue);
            instrument.SetParamValue(memory, ParamId.MusicCompress_enable, enableValue);

            // Gains are recomputed for every channel of the parent memory; the strength used there
            // comes from Taper at Position, not from e.NewPosition.
            foreach (IChannel channel in ParentMemory.Channels)
            {
                UpdateGainAdaptation(channel);
            }

            SetMyEnabledState();

            CalculateAndSetPerformanceString(e.NewPosition, ParentMemory.IsMusicMECOMemory());

            CommonAdjustmentFunctions.SetCommonEnvironmentFlags(instrument, MemoryIndex);
        }

        /// <summary>
        /// Copies each DSP channel's regular knee and crossover values into the music knee and
        /// crossover parameters that ApplyMusicGainAdaptation reads back for its clamps.
        /// </summary>
        public void UpdateThresholdAdaptation(IChannel channel)
        {
            HIAInstrument instrument = Instrument;
            int memoryIndex = MemoryIndex;

            foreach (HIAChannelFrequency channelFrequency in ((HIAChannel)channel).DSPChannels)
            {
                ApplyMusicThresholdAdaptation(instrument, memoryIndex, channelFrequency.ChannelIndex);
            }
        }

        /// <summary>
        /// Copies the regular expansion kneepoint into the music one for every DSP channel under
        /// the given channel.
        /// </summary>
        public void UpdateExpansionAdaptation(IChannel channel)
        {
            HIAInstrument instrument = Instrument;
            int memoryIndex = MemoryIndex;

            // MusicExpansionAdaptation 9304
            // TargetExpansion 116
            foreach (HIAChannelFrequency channelFrequency in ((HIAChannel)channel).DSPChannels)
            {
                ApplyMusicExpansionAdaptation(instrument, memoryIndex, channelFrequency.ChannelIndex);
            }
        }

        /// <summary>
        /// Explicit goals replace the offset-based soft, average and loud targets, but they are
        /// still clamped the same way and are used only when the strength is 2 or more.
        /// </summary>
        public void UpdateGainAdaptation(IChannel channel, double musicSoftGainGoal, double musicAverageGainGoal,
                                         double musicLoudGainGoal)
        {
            UpdateGainAdaptationInternal((HIAChannel) channel, musicSoftGainGoal, musicAverageGainGoal,
                                         musicLoudGainGoal);
        }

        /// <summary>
        /// Targets come from the regular gains plus reduced offsets.
        /// </summary>
        public void UpdateGainAdaptation(IChannel channel)
        {
            UpdateGainAdaptationInternal((HIAChannel) channel, null, null, null);
        }

        private void UpdateGainAdaptationInternal(HIAChannel channel, double? musicSoftGainGoal, double? musicAverageGainGoal, double? musicLoudGainGoal)
        {
            if (SuppressGainAdaptationUpdates)
                return;

            // Strength is the taper value at the current Position, e.g. 3; for strengths of 2 or
            // more it must match a Level entry in the multiplier data or First throws.
            var adaptationStrength = (int) Taper[Position];

            HIAInstrument instrument = Instrument;
            int memoryIndex = MemoryIndex;

            // Each DSP channel under the logical channel is adapted on its own channelIndex.
            foreach (HIAChannelFrequency channelFrequency in channel.DSPChannels)
            {
                ApplyMusicGainAdaptation(adaptationStrength, instrument, memoryIndex, channelFrequency.ChannelIndex, musicSoftGainGoal, musicAverageGainGoal, musicLoudGainGoal);
            }
        }

        /// <summary>
        /// Strength 0 or 1, meaning compression off or fitting level 0, copies the music parameters
        /// from their regular counterparts. Higher strengths set each music gain to its regular
        /// gain plus an offset reduced by a stored percentage, clamp it into the range the
        /// crossover points allow, and derive the compression ratio from the resulting slope.
        /// </summary>
        private static void ApplyMusicGainAdaptation(int adaptationStrength, HIAInstrument hiaInstrument,
            int memoryIndex, int channelIndex, double? musicSoftGainGoal, double? musicAverageGainGoal,
            double? musicLoudGainGoal)
        {
            MemoryTypeID memoryTypeID = CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex);
            //When 'MusicAdaptation' is offed (originally) reset back to original RT gain values
            if (adaptationStrength < 2)
            {
                // MusicSoftGainGTK equals SoftGainGTK
                double paramValue = hiaInstrument.GetParamValue(memoryTypeID, ParamId.SoftGainGTK, channelIndex);
                hiaInstrument.SetParamValue(memoryTypeID, ParamId.MusicSoftGainGTK, channelIndex, paramValue);
                //MusicAverageGainGTK equals AverageGainGTK
                paramValue = hiaInstrument.GetParamValue(memoryTypeID, ParamId.AvgGainGTK, channelIndex);
                hiaInstrument.SetParamValue(memoryTypeID, ParamId.MusicAverageGainGTK, channelIndex, paramValue);
                //MusicLoudGainGTK equals LoudGainGTK
                paramValue = hiaInstrument.GetParamValue(memoryTypeID, ParamId.FullGainGTK, channelIndex);
                hiaInstrument.SetParamValue(memoryTypeID, ParamId.MusicLoudGainGTK, channelIndex, paramValue);
                //MusicCompressRatio equals AverageGainAdjGTK
                paramValue = hiaInstrument.GetParamValue(memoryTypeID, ParamId.AverageGainAdjGTK, channelIndex);
                hiaInstrument.SetParamValue(memoryTypeID, ParamId.MusicCompressRatio, channelIndex, paramValue);
            }
            else
            {
                // The ceiling is the max gain of channel 0 of the memory, applied to every channel
                // index.
                var maxChannelGain =
                    ((HIAChannel) hiaInstrument.GetMemory(memoryIndex).Channels[0]).MaxChannelGain;

                Curve musicOffsets50 = AMusicOffsets(50, hiaInstrument.Model.FrequencySetProvider);
                Curve musicOffsets65 = AMusicOffsets(65, hiaInstrument.Model.FrequencySetProvider);
                Curve musicOffsets80 = AMusicOffsets(80, hiaInstrument.Model.FrequencySetProvider);

                // Multipliers are picked by input level 50, 65 and 80 and by strength; a missing
                // entry makes First throw InvalidOperationException.
                var musicOffsetMultipliers = new CurveData().GetMusicOffsetMultipliersFromXml();
                var percentageDecreaseSoft =
                    musicOffsetMultipliers.MusicOffsetMultipliers.First(mom => mom.InputLevel == 50).AdaptationLevel.First
                                                                      (al => al.Level == adaptationStrength).PercentageDecreaseOffsetMultiplier;
                var percentageDecreaseAvg =
                    musicOffsetMultipliers.MusicOffsetMultipliers.First(mom => mom.InputLevel == 65).AdaptationLevel.First
                                                                      (al => al.Level == adaptationStrength).PercentageDecreaseOffsetMultiplier;
                var percentageDecreaseLoud =
                    musicOffsetMultipliers.MusicOffsetMultipliers.First(mom => mom.InputLevel == 80).AdaptationLevel.First
                                                                      (al => al.Level == adaptationStrength).PercentageDecreaseOffsetMultiplier;

                // Each offset shrinks by its percentage: an offset of 6 dB with multiplier 0.25
                // becomes 6 - 1.5 = 4.5 dB.
                foreach (var index in musicOffsets50)
                {
                    musicOffsets50[index] = musicOffsets50[index] - (musicOffsets50[index]*percentageDecreaseSoft);
                    musicOffsets65[index] = musicOffsets65[index] - (musicOffsets65[index]*percentageDecreaseAvg);
                    musicOffsets80[index] = musicOffsets80[index] - (musicOffsets80[index]*percentageDecreaseLoud);
                }

                // Average gain is set first because the soft and loud clamps are built around it;
                // the value SetParamValue returns replaces the computed one.
                double averageGainGTK = hiaInstrument.GetParamValue(memoryTypeID, ParamId.AvgGainGTK, channelIndex);
                double amagtk = musicAverageGainGoal != null ? (double)musicAverageGainGoal : averageGainGTK + musicOffsets65.GetByIndex(channelIndex);
                amagtk = Math.Min(amagtk, maxChannelGain);
                amagtk = AdjustForMaxChannelGain(amagtk, averageGainGTK, maxChannelGain);
                amagtk = hiaInstrument.SetParamValue(memoryTypeID, ParamId.MusicAverageGainGTK, channelIndex, amagtk);
                
                double softGainGTK = hiaInstrument.GetParamValue(memoryTypeID, ParamId.SoftGainGTK, channelIndex);
                double amsgtk = musicSoftGainGoal != null ? (double)musicSoftGainGoal : softGainGTK + musicOffsets50.GetByIndex(channelIndex);
                amsgtk = AdjustForMaxChannelGain(amsgtk, softGainGTK, maxChannelGain);
                // Soft gain is held between the average gain and knee + average - 5 - threshold
                // crossover; e.g. knee 45, average 20 and crossover 30 give the range 20 to 30.
                var cromsgtk = hiaInstrument.GetParamValue(memoryTypeID, ParamId.MusicThresholdCrossover, channelIndex);
                var ptkmsgtk = hiaInstrument.GetParamValue(memoryTypeID, ParamId.MusicCrossoverKnee, channelIndex);
                //maintain 5 dB Intercept
                double upperclampmsgtk = ptkmsgtk + amagtk - 5 - cromsgtk;
                double lowerclampmsgtk = amagtk;
                amsgtk = Math.Min(amsgtk, upperclampmsgtk);
                amsgtk = Math.Max(amsgtk, lowerclampmsgtk);
                amsgtk = Math.Min(amsgtk, maxChannelGain);

                var temp = hiaInstrument.SetParamValue(memoryTypeID, ParamId.MusicSoftGainGTK, channelIndex, amsgtk);
                // If the value actually stored lands outside the clamp, it is moved one firmware
                // step back toward the range.
                if (temp > upperclampmsgtk)
                {
                    AdjustGainByOneStep(hiaInstrument,ParamId.MusicSoftGainGTK,memoryIndex,channelIndex,temp,maxChannelGain,false);
                }
                if (temp < lowerclampmsgtk)
                {
                    AdjustGainByOneStep(hiaInstrument, ParamId.MusicSoftGainGTK, memoryIndex, channelIndex, temp, maxChannelGain, true);
                }

                var crohkpi = hiaInstrument.GetParamValue(memoryTypeID, ParamId.MusicHighCrossover, channelIndex);
                var fullgainGTK = hiaInstrument.GetParamValue(memoryTypeID, ParamId.FullGainGTK, channelIndex);
                double lmsgtk = musicLoudGainGoal != null ? (double)musicLoudGainGoal : fullgainGTK + musicOffsets80.GetByIndex(channelIndex);
                lmsgtk = AdjustForMaxChannelGain(lmsgtk, fullgainGTK, maxChannelGain);
                //maintain 5 dB Intercept
                double upperclamplmsgtk = amagtk;
                // Loud gain is held between average - (high crossover - knee - 5) and the average;
                // e.g. high crossover 75, knee 45 and average 20 give -5 to 20.
                double lowerclamplmsgtk = amagtk - (crohkpi - ptkmsgtk - 5);
                lmsgtk = Math.Min(lmsgtk, upperclamplmsgtk);
                lmsgtk = Math.Max(lmsgtk, lowerclamplmsgtk);
                lmsgtk = Math.Min(lmsgtk, maxChannelGain);
                var t1temp = hiaInstrument.SetParamValue(memoryTypeID, ParamId.MusicLoudGainGTK, channelIndex, lmsgtk);
                if (t1temp > upperclamplmsgtk)
                {
                    AdjustGainByOneStep(hiaInstrument, ParamId.MusicLoudGainGTK, memoryIndex, channelIndex, t1temp, maxChannelGain, false);
                }
                if (t1temp < lowerclamplmsgtk)
                {
                    AdjustGainByOneStep(hiaInstrument, ParamId.MusicLoudGainGTK, memoryIndex, channelIndex, t1temp, maxChannelGain, true);
                }
                //Final Slope Calculation
                double speechcompslope = CommonAdjustmentFunctions.CalculateSlope(ptkmsgtk, amagtk, crohkpi, lmsgtk);
                // Ratio is 1/(slope + 1): slope -0.5 gives 2.0, slope -0.8 gives 5.0, which is
                // capped to 3.0, and slope -1 divides by zero, giving infinity, which throws.
                double Ratio = 1 / (speechcompslope + 1);
                if (double.IsInfinity(Ratio))
                {
                    throw new AudiologyException(
                        "The speech compression slope results in a speech compression ratio of infinity.");
                }
                // Ratios just under 1, such as 0.995, snap to exactly 1.0; ratios above 1 are left
                // as they are.
                if (Ratio < 1.0 && Math.Abs(1.0 - Ratio) < .01)
                {
                    Ratio = 1.0;
                }

                if (Ratio > MaximumCompressionRatio)
                    Ratio = MaximumCompressionRatio;

                hiaInstrument.SetParamValue(memoryTypeID, ParamId.MusicCompressRatio, channelIndex, Ratio);
            }
        }

        /// <summary>
        /// Caps a music gain at the larger of its regular gain and the channel maximum, so a
        /// regular gain already above the maximum is still allowed: regular 40, max 35 and music 42
        /// give 40.
        /// </summary>
        private static double AdjustForMaxChannelGain(double musicGtkValue, double gtkValue, double maxChannelGain)
        {
            var maxGtkValue = Math.Max(gtkValue, maxChannelGain);
            return Math.Min(musicGtkValue, maxGtkValue);
        }

        /// <summary>
        /// Moves the just-stored value one firmware step up or down; the write happens only when
        /// the result is strictly below maxChannelGain.
        /// </summary>
        private static void AdjustGainByOneStep(HIAInstrument hiaInstrument, ParamIdentifier paramIdentifier, int memoryIndex, int channelIndex, double amgaet, double maxChannelGain, bool adjustUp)
        {
            var memoryTypeId = hiaInstrument.GetMemoryType(CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex));
            var stepSize = hiaInstrument.FirmwareSpecification.GetParameterStepSize(memoryTypeId, paramIdentifier);
            var newValueToSet = adjustUp ? amgaet + stepSize : amgaet - stepSize;
            if (newValueToSet < maxChannelGain)
            {
                hiaInstrument.SetParamValue(memoryTypeId, paramIdentifier, channelIndex, newValueToSet);
            }
        }

        private static void ApplyMusicThresholdAdaptation(HIAInstrument hiaInstrument, int memoryIndex, int channelIndex)
        {
            MemoryTypeID memoryTypeID = CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex);
            double paramValue = hiaInstrument.GetParamValue(memoryTypeID, ParamId.CrossoverKneepoint, channelIndex); 
            hiaInstrument.SetParamValue(memoryTypeID, ParamId.MusicCrossoverKnee, channelIndex, paramValue, false);
            paramValue = hiaInstrument.GetParamValue(memoryTypeID, ParamId.CompXover_LowLevel_GTK, channelIndex);
            hiaInstrument.SetParamValue(memoryTypeID, ParamId.MusicThresholdCrossover, channelIndex, paramValue, false);
            paramValue = hiaInstrument.GetParamValue(memoryTypeID, ParamId.CompXover_HighLevel_GTK, channelIndex);
            hiaInstrument.SetParamValue(memoryTypeID, ParamId.MusicHighCrossover, channelIndex, paramValue, false);
        }

        private static void ApplyMusicExpansionAdaptation(HIAInstrument hiaInstrument, int memoryIndex, int channelIndex)
        {
            MemoryTypeID memoryTypeID = CommonAdjustmentFunctions.GetFirmwareMemory(memoryIndex);
            double paramValue = hiaInstrument.GetParamValue(memoryTypeID, ParamId.ExpansionKneepoint, channelIndex);
            hiaInstrument.SetParamValue(memoryTypeID, ParamId.MusicExpansionKneepoint, channelIndex, paramValue, false);
        }

        /// <summary>
        /// The performance string list is built from the taper lookup under the name, with a music
        /// suffix for music memories, and is reused while m_performanceListFilled stays true;
        /// position indexes straight into it.
        /// </summary>
        private void CalculateAndSetPerformanceString(int position, bool isMusic)
        {
            if (!m_performanceListFilled)
            {
                string performanceName = isMusic ? Name + "_MusicMemoryEnvironment" : Name;
                m_performanceStringList = this.Instrument.TaperLookup.FillPerformanceStringList(performanceName, Taper);
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
        }

        /// <summary>
        /// Music memories disable the adjustment; SetEnabled runs before LoadToolTips so
        /// UpdateTaperEnableState sees the new Enabled value.
        /// </summary>
        private void SetMyEnabledState()
        {
            bool isMusic = ParentMemory.IsMusicMECOMemory();
            SetEnabled(!isMusic);
            ClearPerformanceStringList();
            LoadToolTips(isMusic);
        }

        /// <summary>
        /// Same refresh as SetMyEnabledState but with a caller-given enabled flag; the music
        /// tooltip text is chosen only when the instrument reports IsTeslaOrNewer and the
        /// environment is Music.
        /// </summary>
        public void SetEnabledToCallInternalMethod(bool enable, MemoryEnvironment memoryEnvironment)
        {
            SetEnabled(enable);
            ClearPerformanceStringList();
            bool isMusic = ParentMemory.ParentInstrument.IsTeslaOrNewer() && memoryEnvironment == MemoryEnvironment.Music;
            LoadToolTips(isMusic);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        }

        /// <summary>
        /// Simply, Good and Basic tiers map to positions 3, 2 and 1; any other tier leaves the
        /// position unchanged.
        /// </summary>
        public void SetToBestFitSetting()
        {
            switch (Tier)
            {
                case ProductTier.SimplySetting:
                    SetPositionInternally(3);
                    break;
                case ProductTier.GoodSetting:
                    SetPositionInternally(2);
                    break;
                case ProductTier.BasicSetting:
                    SetPositionInternally(1);
                    break;
            }
        }

        /// <summary>
        /// Explicit cast, so the instrument's fitting data must implement IFittingMdaV5.
        /// </summary>
        private IFittingMdaV5 FittingMdaV5
        {
            get { return (IFittingMdaV5)ParentMemory.ParentInstrument.FittingMDA; }
        }

        private HIAInstrument Instrument
        {
            get { return (HIAInstrument)ParentMemory.ParentInstrument; }
        }

        private int MemoryIndex
        {
            get { return ParentMemory.MemoryIndex; }
        }

        private ProductTier Tier
        {
            get
            {
                return
                    m_parentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.Tier();
            }
        }
    }
}
