using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// This class handles tying GAverage and GLoud together for dual compression ratio instruments
    /// </summary>
    public class TatraDualCompRatioGLoudAdjustment : TatraGLoudAdjustment
    {
        /// <summary>
        /// This is used to determine what the loud threshold should be in relation to the soft threshold.  This is so the gLoud
        /// moment is an average to the range that is compressing.
        /// </summary>
        public const double LOUD_THRESHOLD_DIFFERENCE_FROM_COMPRESSION_THRESHOLD = 15;

        /// <summary>
        /// The maximum compression ratio for dual compression ratio instruments.
        /// </summary>
        public const double DUAL_CR_MAX_COMPRESSION = 3;

        /// <summary>
        /// The compression slope that corresponds to the maximum dual compression ratio.
        /// </summary>
        public const double DUAL_CR_MAX_COMPRESSION_SLOPE = -2.0 / 3.0;

        /// <summary>
        /// Sets everything affected by this GLoud else, but doesn't necessarily set this GLoud, especially if
        /// this GLoud moved, because the ChangeThingsThatAffectMyself, has already set this just before.
        /// </summary>
        /// <param name="trusted">true if setting position internally and the position is trusted</param>
        protected internal override void OnSyncPositionWithParametersForBothGSoftAndGLoud(bool trusted)
        {
            var channel = (HIAChannel)ParentChannel;
            var instrument = (HIAInstrument)channel.ParentMemory.ParentInstrument;
            var firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(channel.ParentMemory.MemoryIndex);

            var gLoud = this;
            var gAverage = (HIAGAverageAdjustment)channel.Adjustments["GAverage"];
            var gSoft = (HIAGSoftAdjustment)channel.Adjustments["GSoft"];

            // set GSoft position and parameters
            int[] tentativeVotingPosition = new int[gSoft.Taper.Count];
            // Each DSP channel votes for the taper position nearest its own gain. The winning vote
            // sets the single shared adjustment position.
            int votedGSoftPosition = -1;
            var numberOfDSPChannels = channel.DSPChannels.Length;

            for (var i = 0; i < numberOfDSPChannels; i++)
            {
                var shouldBeSoftHarshness = instrument.GetParamValue(firmwareMemory, (ParamIdentifier)FirmParameters.gainAtOutputCompressionThreshold, channel.DSPChannels[i].ChannelIndex);
                // Taper values are relative to the channel max gain, so it is subtracted before
                // the lookup and added back afterwards.
                votedGSoftPosition = gSoft.Taper.FindNearestPositionForValue(shouldBeSoftHarshness - channel.MaxChannelGain);
                tentativeVotingPosition[votedGSoftPosition]++;
            }

            votedGSoftPosition = CommonAdjustmentFunctions.VoteOnPosition(tentativeVotingPosition);

            if (gSoft.Position != votedGSoftPosition)
            {
                gSoft.SetPositionInternallyWithoutParameterChanges(votedGSoftPosition);
            }

            var tempGSoftDb = (double)gSoft.Taper[votedGSoftPosition];
            var gSoftCurrent = tempGSoftDb + channel.MaxChannelGain;

            // set the parameters not set by gsoft
            if (!trusted)
            {
                // On a trusted sync the firmware values already match the positions, so only
                // positions move and no parameters are rewritten.
                for (var i = 0; i < numberOfDSPChannels; i++)
                {
                    instrument.SetParamValue(firmwareMemory, (ParamIdentifier)FirmParameters.gainAtOutputCompressionThreshold, channel.DSPChannels[i].ChannelIndex, gSoftCurrent, false);
                }
            }

            // set GAverage position
            tentativeVotingPosition = new int[gSoft.Taper.Count];  // This array contains the number of votes for the position of GAverage from differnt channels
            int votedGAveragePosition = -1;

            for (var i = 0; i < numberOfDSPChannels; i++)
            {
                var gLoudCurrent = instrument.GetParamValue(firmwareMemory, (ParamIdentifier)FirmParameters.gainAtOutputExpansionThreshold, channel.DSPChannels[i].ChannelIndex);
                // This gain is capped at the GSoft gain so the displayed GAverage never shows more
                // gain than GSoft.
                gLoudCurrent = Math.Min(gLoudCurrent, gSoftCurrent);  // should not go above GSoft because GAvergae is only used for display
                // The GSoft taper is used for this lookup, so GAverage positions are assumed to
                // line up with GSoft's.
                votedGAveragePosition = gSoft.Taper.FindNearestPositionForValue(gLoudCurrent - channel.MaxChannelGain);
                tentativeVotingPosition[votedGAveragePosition]++;
            }

            // Get the voting position from the tentative voting position array with maximum votes
            votedGAveragePosition = CommonAdjustmentFunctions.VoteOnPosition(tentativeVotingPosition);

            for (var i = 0; i < numberOfDSPChannels; i++)
            {
                var expThreshold = instrument.GetParamValue(firmwareMemory, (ParamIdentifierAcoustic)FirmParameters.expansionThreshold, channel.DSPChannels[i].ChannelIndex);
                var compThreshold = instrument.GetParamValue(firmwareMemory, (ParamIdentifierAcoustic)FirmParameters.kneepoint, channel.DSPChannels[i].ChannelIndex);

                // Equal thresholds leave no soft slope to check, so GAverage takes the GSoft
                // position. Only the last DSP channel's result survives this loop.
                if (Math.Abs(compThreshold - expThreshold) < .1)
                {
                    votedGAveragePosition = votedGSoftPosition;
                }
                else
                {
                    // This lowers the position until the slope from (expansion threshold, GSoft)
                    // reaches at most a 3:1 ratio. Each channel starts from the voted position,
                    // not from the previous channel's result.
                    votedGAveragePosition = HIAGLoudAdjustment.DecreaseGAdjPositionUntilItHasAValidCompressionSlope(
                        this, DUAL_CR_MAX_COMPRESSION_SLOPE,
                        channel.MaxChannelGain, votedGAveragePosition, expThreshold,
                        gSoftCurrent, compThreshold, out double achievedSlope);
                }
            }

            // set the position of GAverage.  GAverage is used to show the GLoud position to the users
            if (gAverage.Position != votedGAveragePosition)
            {
                gAverage.SetPositionInternallyWithoutParameterChanges(votedGAveragePosition);
            }

            var tempGAverageDB = (double)gAverage.Taper[votedGAveragePosition];
            var gAverageCurrent = tempGAverageDB + channel.MaxChannelGain;

            // set the parameters affected by GAverage
            if (!trusted)
            {
                for (var i = 0; i < numberOfDSPChannels; i++)
                {
                    instrument.SetParamValue(firmwareMemory, (ParamIdentifier)FirmParameters.gainAtOutputExpansionThreshold, channel.DSPChannels[i].ChannelIndex, gAverageCurrent, false);
                }
            }

            // set GLoud position
            tentativeVotingPosition = new int[Taper.Count];
            double slopeGLoud = -1;
            int votedGLoudPosition = -1;
            for (var i = 0; i < numberOfDSPChannels; i++)
            {
                var dualCRRatio = instrument.GetParamValue(
                    firmwareMemory, (ParamIdentifier)FirmParameters.kSpeech, channel.DSPChannels[i].ChannelIndex);

                // This inverts ratio = 1/(slope+1). Example: kSpeech 3 gives 1/3 - 1 = -2/3, and
                // kSpeech 1 gives 0.
                slopeGLoud = 1 / dualCRRatio - 1;

                //Clamp on 0 to properly set the position, otherwise a zero value results in a (compress ratio - 1) of -1.
                if (slopeGLoud > 0)
                {
                    slopeGLoud = 0;
                }

                var compThreshold = instrument.GetParamValue(firmwareMemory, (ParamIdentifierAcoustic)FirmParameters.kneepoint, channel.DSPChannels[i].ChannelIndex);
                // GLoud lies 15 dB of input above the threshold. Example: slope -2/3 and GAverage
                // 30 give 30 - 10 = 20 dB.
                var gLoudCurrent = (slopeGLoud * LOUD_THRESHOLD_DIFFERENCE_FROM_COMPRESSION_THRESHOLD) + gAverageCurrent;
                gLoudCurrent -= channel.MaxChannelGain;
                var loudPosition = Taper.FindNearestPositionForValue(gLoudCurrent);
                tentativeVotingPosition[loudPosition]++;
            }

            // Voting mechanism to get the position.
            votedGLoudPosition = CommonAdjustmentFunctions.VoteOnPosition(tentativeVotingPosition);

            for (var i = 0; i < numberOfDSPChannels; i++)
            {
                // This value holds the kneepoint, not the expansion threshold, so the slope
                // checked runs from the kneepoint to the kneepoint plus 15. That matches the span
                // used for kSpeech.
                var expThreshold = instrument.GetParamValue(firmwareMemory, (ParamIdentifierAcoustic)FirmParameters.kneepoint, channel.DSPChannels[i].ChannelIndex);

                votedGLoudPosition = HIAGLoudAdjustment.DecreaseGAdjPositionUntilItHasAValidCompressionSlope(
                    this, DUAL_CR_MAX_COMPRESSION_SLOPE, channel.MaxChannelGain,
                    votedGLoudPosition, expThreshold,
                    gAverageCurrent, expThreshold + LOUD_THRESHOLD_DIFFERENCE_FROM_COMPRESSION_THRESHOLD, out slopeGLoud);
            }

            // set the position of GLoud.  This will be the actual parameters effect, and this object will determine everything else
            if (gLoud.Position != votedGLoudPosition)
            {
                gLoud.SetPositionInternallyWithoutParameterChanges(votedGLoudPosition);
            }

            if (!trusted)
            {
                var currentLoudDb = (double)Taper[votedGLoudPosition];

                var gLoudCurrent = currentLoudDb + channel.MaxChannelGain;

                // Set the parameters affected by GLoud
                for (var i = 0; i < numberOfDSPChannels; i++)
                {
                    // kSpeech is rebuilt from the final voted GLoud position, so the firmware
                    // matches the position shown.
                    var compThreshold = instrument.GetParamValue(firmwareMemory, (ParamIdentifierAcoustic)FirmParameters.kneepoint, channel.DSPChannels[i].ChannelIndex);

                    slopeGLoud = CommonAdjustmentFunctions.CalculateSlope(
                        compThreshold,
                        gAverageCurrent,
                        compThreshold + LOUD_THRESHOLD_DIFFERENCE_FROM_COMPRESSION_THRESHOLD,
                        gLoudCurrent);

                    var dualCRRatio = 1 / (slopeGLoud + 1);
                    instrument.SetParamValue(
                        firmwareMemory, (ParamIdentifier)FirmParameters.kSpeech, channel.DSPChannels[i].ChannelIndex, dualCRRatio, false);
                }

                // update the music adaptation gain, if there is one
                var soundAdj = ParentChannel.ParentMemory.Adjustments["MusicAdaptation"] as HIAMusicAdaptationAdjustment;
                if (null != soundAdj)
                {
                    soundAdj.UpdateGainAdaptation(ParentChannel);
                }
            }
        }

        /// <summary>
        /// Change anything that effects this adjustment.
        /// This will need to check all channels in this memory, because something like GSoft will change it
        /// regardless of the chennel.  This can happend because GSoft is sharing the same CompressionRatio for
        /// all channels too.
        /// </summary>
        /// <param name="e">Change parameters.</param>
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var instrument = (HIAInstrument)ParentChannel.ParentMemory.ParentInstrument;
            var channel = (HIAChannel)ParentChannel;
            var firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(channel.ParentMemory.MemoryIndex);

            IChannelAdjustment gAverage = channel.Adjustments["GAverage"];
            var gAveragePosition = gAverage.Position;
            var gAverageCurrent = channel.MaxChannelGain + (double)gAverage.Taper[gAveragePosition];

            var numberOfDSPChannels = channel.DSPChannels.Length;
            double[] slopes = new double[numberOfDSPChannels];
            // The requested position is clamped before any parameters are computed, so kSpeech
            // comes from the position actually used.
            var newPosition = CanLoudCompressFurther(e.NewPosition, instrument, channel);

            // set the slope as effected by the maximum gain and and the minimum gain
            e.NewPosition = newPosition;
            var gLoudCurrent = channel.MaxChannelGain + (double)Taper[newPosition];
            for (var i = 0; i < numberOfDSPChannels; i++)
            {
                var compThreshold = instrument.GetParamValue(
                    firmwareMemory, (ParamIdentifierAcoustic)FirmParameters.kneepoint, channel.DSPChannels[i].ChannelIndex);
                slopes[i] = CommonAdjustmentFunctions.CalculateSlope(compThreshold, gAverageCurrent, compThreshold + LOUD_THRESHOLD_DIFFERENCE_FROM_COMPRESSION_THRESHOLD, gLoudCurrent);

                // gLoud's volume comp shouldn't go below -2 else there will be feedback/distortion
                var dualCRRatio = 1 / (slopes[i] + 1);
                if (double.IsInfinity(dualCRRatio))
                {
                    throw new AudiologyException("The speech compression slope results in a speech compression ratio of infinity.");
                }

                // Ratios within 0.01 of 1 are snapped to exactly 1, treating a nearly flat slope
                // as no compression.
                if (Math.Abs(1 - dualCRRatio) < .01)
                {
                    dualCRRatio = 1;
                }

                // HIAGSoftAdjustment.CompressionFactor is a parameter entirely shared by GSoft and GLoud and controlled
                // by which one moves last.  Do not call this here in this order, in case GLoud moves first.  We don't want GSoft
                // clearing this out after the assignment. But if GLoud moves last, we need to set a value for GSoft!
                instrument.SetParamValue(
                    firmwareMemory, (ParamIdentifier)FirmParameters.kSpeech, channel.DSPChannels[i].ChannelIndex, dualCRRatio, false);
            }
        }

        /// <summary>
        /// Make sure that the GLoud can be adjusted to this position and get the achieved value.
        /// </summary>
        /// <returns>If the value was obtainable.</returns>
        public override bool CanCompressFurther()
        {
            if (this.Position < (Taper.Count - 1))
            {
                var attemptPosition = this.Position + 1;

                var channel = (HIAChannel)ParentChannel;
                var instrument = (HIAInstrument)channel.ParentMemory.ParentInstrument;

                var tempPosition = CanLoudCompressFurther(attemptPosition, instrument, channel);
                return (tempPosition >= attemptPosition);
            }

            return false;
        }

        /// <summary>
        /// This routine picks the next attempt position of GLoud trying to match the value of gAverage + 15 and then subtract
        /// the max gain of the channel.  This will ensure the appropriate slope is maintained.
        /// </summary>
        /// <param name="attemptPosition">The position to which we are to attempt to move.</param>
        /// <param name="currentInstrument">The current instrument.</param>
        /// <param name="channel">The channel to which we are adjusting</param>
        /// <returns>The new position that is receommended to try</returns>
        private int CanLoudCompressFurther(int attemptPosition, HIAInstrument currentInstrument, HIAChannel channel)
        {
            var firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(channel.ParentMemory.MemoryIndex);

            // for each channel, find the position with the lowest gain
            double tempCompThreshold = -1;
            IChannelAdjustment gAverage = channel.Adjustments["GAverage"];
            var gAveragePosition = gAverage.Position;
            var gAverageCurrent = channel.MaxChannelGain + (double)gAverage.Taper[gAveragePosition];
            // The most restrictive DSP channel decides. If there are no DSP channels, int.MaxValue
            // is returned, and CanCompressFurther then reports true.
            var posToReturn = int.MaxValue;
            var numberOfDSPChannels = channel.DSPChannels.Length;
            var tempTopVol = double.NaN;

            for (var i = 0; i < numberOfDSPChannels; i++)
            {
                tempCompThreshold = currentInstrument.GetParamValue(firmwareMemory, (ParamIdentifierAcoustic)FirmParameters.kneepoint, channel.DSPChannels[i].ChannelIndex);
                var posAsSuggestedFromCompRatio = attemptPosition;

                // Do not let gLoud clamp gAverage in the Max Gain direction, only in the Min Gain direction
                if (attemptPosition <= gAveragePosition)
                {
                    posAsSuggestedFromCompRatio = gAveragePosition;
                }
                else
                {
                    // The search walks down from the attempt until the slope is no steeper than
                    // DUAL_CR_MAX_COMPRESSION_SLOPE (3:1). If none qualifies, position 0 is kept.
                    for (int tempGLoudPosition = attemptPosition; tempGLoudPosition >= 0; tempGLoudPosition--)
                    {
                        tempTopVol = channel.MaxChannelGain + (double)Taper[tempGLoudPosition];
                        posAsSuggestedFromCompRatio = tempGLoudPosition;  // if there isn't match, this is the last thing that should be done

                        var slopeGLoud = CommonAdjustmentFunctions.CalculateSlope(tempCompThreshold, gAverageCurrent, tempCompThreshold + LOUD_THRESHOLD_DIFFERENCE_FROM_COMPRESSION_THRESHOLD, tempTopVol);
                        if (slopeGLoud > DUAL_CR_MAX_COMPRESSION_SLOPE || Math.Abs(slopeGLoud - DUAL_CR_MAX_COMPRESSION_SLOPE) < 1E-06)
                        {
                            break; // this is the condition we want
                        }

                        // else, it keeps going, incrementing gain until it is 15dB above gAverage
                    }
                }

                // use the position that is the most restricted
                if (posAsSuggestedFromCompRatio < posToReturn)
                {
                    posToReturn = posAsSuggestedFromCompRatio;
                }
            }

            return posToReturn;
        }
    }
}
