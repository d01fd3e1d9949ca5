using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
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
    public class TatraDualCompRatioGAverageAdjustment : HIAGAverageAdjustment
    {
        /// <summary>
        /// This is set when product catalog runs to ensure that this gets the correct max gain value.
        /// An attempt was made to pull all necessary max gain values from product catalog, but it was
        /// lossing some values in the translation to the instrument and not covering them all.
        /// </summary>
        private double[] m_defaultMaxGainValuesFromProductCatalog;

        /// <summary>
        /// Change anything that effects this adjustment.
        /// </summary>
        /// <param name="e">Change parameters.</param>
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // GAverage holds the middle point of the curve at the compression threshold, and GLoud
            // holds the point 15 dB above it. The speech compression ratio comes from the slope
            // between those two points.
            var channel = (HIAChannel)ParentChannel;
            var instrument = (HIAInstrument)channel.ParentMemory.ParentInstrument;
            var firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(channel.ParentMemory.MemoryIndex);
            var numberOfDSPChannels = channel.DSPChannels.Length;

            var gSoft = channel.Adjustments["GSoft"];
            var gAverage = this;
            var gLoud = channel.Adjustments["GLoud"];
            var gSoftPosition = gSoft.Position;
            var gAveragePosition = gAverage.Position;
            var gLoudPosition = gLoud.Position;
            var gSoftCurrent = channel.MaxChannelGain + (double)gSoft.Taper[gSoftPosition];
            var gAverageCurrent = channel.MaxChannelGain + (double)gAverage.Taper[gAveragePosition];
            var gLoudCurrent = channel.MaxChannelGain + (double)gLoud.Taper[gLoudPosition];

            // figure out what position we will be going to
            e.NewPosition = LowestGainPositionAvailable(e.NewPosition, instrument, channel);

            //Honor the minimum position of the gLoudAdj if it exist.
            e.NewPosition = HighestGainPositionAvailable(e.NewPosition, instrument, channel);

            // The gain is recomputed from the position after clamping, so the parameters below
            // match where GAverage will actually sit rather than where it was asked to go.
            gAverageCurrent = channel.MaxChannelGain + (double)this.Taper[e.NewPosition];

            // Do not consider the clamps imposed by GAverage. At present, GAverage has a static taper of 100 (-20 to 80)
            // And we are going to a much higher value, most likely +16.5dB.  So, rather than clamping everything, 
            // just don't recalculate GAverage's Max Gain, because it does not Effect GAverage.

            // set all of the max gains across channels
            for (var i = 0; i < numberOfDSPChannels; i++)
            {
                instrument.SetParamValue(firmwareMemory, (ParamIdentifier)FirmParameters.gainAtOutputExpansionThreshold, channel.DSPChannels[i].ChannelIndex,
                                         gAverageCurrent, false);
                var compThreshold = instrument.GetParamValue(
                    firmwareMemory, (ParamIdentifierAcoustic)FirmParameters.kneepoint, channel.DSPChannels[i].ChannelIndex);
                // The slope is the output change per input dB, from (threshold, GAverage) to
                // (threshold + 15, GLoud). Example: GAverage 30 and GLoud 25 give a slope of -5/15
                // = -1/3, so the ratio is 1/(1 - 1/3) = 1.5.
                var slopeGLoud = CommonAdjustmentFunctions.CalculateSlope(compThreshold, gAverageCurrent, compThreshold + 15, gLoudCurrent);
                var dualCRRatio = 1 / (slopeGLoud + 1);
                // A slope of exactly -1 divides by zero here. Such a flat output line cannot be
                // expressed as a ratio, so the move is rejected instead of writing infinity to the
                // firmware.
                if (double.IsInfinity(dualCRRatio))
                {
                    throw new AudiologyException("The speech compression slope results in a compression ratio of infinity.");
                }

                // A positive slope, where GLoud rises faster than the input, gives a ratio below 1
                // (expansion). kSpeech is floored at 1 so it never expands.
                if (dualCRRatio < 1)
                {
                    dualCRRatio = 1;
                }

                // HIAGSoftAdjustment.CompressionFactor is a parameter entirely shared by GSoft amd GLoud and controlled
                // by which one moves last.  Do not call this here in this order, in case GLoud moves first. But if
                // GAverage moves last, it should set one for the either dual comp ratio value or the other.
                instrument.SetParamValue(
                    firmwareMemory, (ParamIdentifier)FirmParameters.kSpeech, channel.DSPChannels[i].ChannelIndex, dualCRRatio, false);
            }
        }

        /// <summary>
        /// Finds the position of highest gain for each channel, and will return the minimum gain possible for the 
        /// combination of all the channels. 
        /// </summary>
        /// <param name="attemptPosition">The desired position</param>
        /// <param name="currentInstrument">The instrument</param>        
        /// <param name="channel">The channel effected</param>
        protected virtual int LowestGainPositionAvailable(int attemptPosition, HIAInstrument currentInstrument, HIAChannel channel)
        {
            // This starts at int.MaxValue so the first channel always wins. If the channel has no
            // DSP channels, int.MaxValue is returned unchanged.
            int bestPositionAmongChannels = int.MaxValue;
            var firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(channel.ParentMemory.MemoryIndex);

            // for each channel, find the position with the highest gain
            IChannelAdjustment gSoft = channel.Adjustments["GSoft"];
            IChannelAdjustment gAverage = this;
            IChannelAdjustment gLoud = channel.Adjustments["GLoud"];
            int gSoftPosition = gSoft.Position;
            int gLoudPosition = gLoud.Position;
            int gAveragePosition = gAverage.Position;

            double gSoftCurrent = channel.MaxChannelGain + (double)gSoft.Taper[gSoftPosition];
            double gAverageCurrent = channel.MaxChannelGain + (double)gAverage.Taper[gAveragePosition];
            double gLoudCurrent = channel.MaxChannelGain + (double)gLoud.Taper[gLoudPosition];

            var numberOfDSPChannels = channel.DSPChannels.Length;

            for (var i = 0; i < numberOfDSPChannels; i++)
            {
                var compThreshold = currentInstrument.GetParamValue(firmwareMemory,
                                            (ParamIdentifierAcoustic)FirmParameters.kneepoint,
                                            channel.DSPChannels[i].ChannelIndex);
                var expThreshold = currentInstrument.GetParamValue(firmwareMemory,
                                            (ParamIdentifierAcoustic)FirmParameters.expansionThreshold,
                                            channel.DSPChannels[i].ChannelIndex);

                // The soft slope below is measured between these two thresholds. Equal thresholds
                // would make its run zero, so this is treated as a configuration error before any
                // division.
                if (Math.Abs(compThreshold - expThreshold) < .1)
                {
                    var errorString = string.Format(CultureInfo.InvariantCulture, "GAverage expected compression threshold {0} to be 15 db > expansion threshold {1} for channel {2} in memory {3}, PF {4} Style {5} CFP {6} Mtx {7}", compThreshold, expThreshold, channel.ChannelIndex, channel.ParentMemory.MemoryIndex, channel.ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily, channel.ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.Style, channel.ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.CircuitFeaturePackageID, channel.ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.Matrix);
                    throw new AudiologyException(errorString);
                }

                // Do not effect the gAverage until later.
                // GAverage sets the Max Gain pot.  In this case, we are going to figure out what position needs to
                // be set on the GAverage.  However, this happens in OnPositionChangeAttempted, and as such, if we adjust
                // the position on the GAdverage we will be causing it to lower the gain, thinking it is moving down.
                // So the actual order of things has the gLoud already set it's position based on user input by this point.  So
                // we need to modify the position of GLoud too to be able to get the gAverage in the correct spot.  So after
                // this function, the L adjusts sync, which makes gAverage move correctly.

                // Keep reducing the gAverage until we are at gLoud, but don't go below that
                if (attemptPosition >= gLoudPosition)
                {
                    // GAverage may not sit above GLoud in position. The attempt is capped at the
                    // current GLoud position before the search.
                    attemptPosition = gLoudPosition;
                }

                int posAsSuggestedFromCompRatio = attemptPosition;
                // The search walks down toward position 0 until the soft-to-average slope is no
                // steeper than -2/3 (a 3:1 ratio), or until GAverage meets GSoft. If neither
                // happens, position 0 is the result.
                for (int tempGAveragePosition = attemptPosition; 0 <= tempGAveragePosition; tempGAveragePosition--)
                {
                    gAverageCurrent = channel.MaxChannelGain + (double)this.Taper[tempGAveragePosition];
                    // This is recorded before the tests so the last position tried is kept even
                    // when the loop runs out.
                    posAsSuggestedFromCompRatio = tempGAveragePosition;  // if there isn't loud, this is the last thing that should be done

                    if (Math.Abs(gAverageCurrent - gSoftCurrent) < .1)
                    {
                        break;
                    }

                    // gLoud can't be above vol comp of -2
                    var slopeGLoud = CommonAdjustmentFunctions.CalculateSlope(expThreshold, gSoftCurrent, compThreshold, gAverageCurrent);
                    // The second test lets a slope that equals -2/3 within rounding pass. A plain
                    // comparison could reject -0.6666667 as computed.
                    if (-2.0 / 3.0 <= slopeGLoud || Math.Abs(slopeGLoud - (-2.0 / 3.0)) < 1E-06)
                    {
                        break; // this is the condition we want
                    }

                    // else, it keeps going, decrimenting gain until it is the max of gsoft, or until a valid gLoud is found.
                }

                // The smallest position over all DSP channels is kept, so every channel satisfies
                // its slope limit.
                if (posAsSuggestedFromCompRatio < bestPositionAmongChannels)
                {
                    bestPositionAmongChannels = posAsSuggestedFromCompRatio;
                }
            }

            return bestPositionAmongChannels;
        }

        /// <summary>
        /// Finds the position of highest gain for each channel, and will return the minimum gain possible for the 
        /// combination of all the channels. 
        /// </summary>
        /// <param name="attemptPosition">The desired position</param>
        /// <param name="currentInstrument">The instrument</param>        
        /// <param name="channel">The channel effected</param>
        protected virtual int HighestGainPositionAvailable(int attemptPosition, HIAInstrument currentInstrument, HIAChannel channel)
        {
            // The same minimum-over-channels rule as LowestGainPositionAvailable applies,
            // including int.MaxValue when there are no DSP channels.
            int bestPositionAmongChannels = int.MaxValue;
            var firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(channel.ParentMemory.MemoryIndex);

            // for each channel, find the position with the lowest gain
            IChannelAdjustment gSoft = channel.Adjustments["GSoft"];
            IChannelAdjustment gAverage = this;
            IChannelAdjustment gLoud = channel.Adjustments["GLoud"];
            int gSoftPosition = gSoft.Position;
            int gAveragePosition = gAverage.Position;
            int gLoudPosition = gLoud.Position;

            double gSoftCurrent = channel.MaxChannelGain + (double)gSoft.Taper[gSoftPosition];
            double gAverageCurrent = channel.MaxChannelGain + (double)gAverage.Taper[gAveragePosition];
            double gLoudCurrent = channel.MaxChannelGain + (double)gLoud.Taper[gLoudPosition];

            var numberOfDSPChannels = channel.DSPChannels.Length;

            for (var i = 0; i < numberOfDSPChannels; i++)
            {
                var compThreshold = currentInstrument.GetParamValue(firmwareMemory,
                    (ParamIdentifierAcoustic)FirmParameters.kneepoint,
                    channel.DSPChannels[i].ChannelIndex);
                var expThreshold = currentInstrument.GetParamValue(firmwareMemory,
                    (ParamIdentifierAcoustic)FirmParameters.expansionThreshold,
                    channel.DSPChannels[i].ChannelIndex);

                if (Math.Abs(compThreshold - expThreshold) < .1)
                {
                    var errorString = string.Format(CultureInfo.InvariantCulture, "GAverage expected compression threshold {0} to be 15 db > expansion threshold {1} for channel {2} in memory {3}, PF {4} Style {5} CFP {6} Mtx {7}", compThreshold, expThreshold, channel.ChannelIndex, channel.ParentMemory.MemoryIndex, channel.ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily, channel.ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.Style, channel.ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.CircuitFeaturePackageID, channel.ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig.Matrix);
                    throw new AudiologyException(errorString);
                }

                // keep raising the gAverage until we are at gLoud, but don't go above that
                if (attemptPosition <= gSoftPosition)
                {
                    attemptPosition = gSoftPosition;
                }

                int posAsSuggestedFromCompRatio = attemptPosition;
                // This search walks upward until GAverage meets GLoud within 0.01 dB, or until the
                // average-to-loud slope is no steeper than -2/3. It stops at the end of the taper
                // otherwise.
                for (int tempGAveragePosition = attemptPosition;
                    tempGAveragePosition < base.Taper.Count;
                    tempGAveragePosition++)
                {
                    gAverageCurrent = channel.MaxChannelGain + (double)this.Taper[tempGAveragePosition];
                    posAsSuggestedFromCompRatio = tempGAveragePosition;  // if there isn't loud, this is the last thing that should be done

                    if (Math.Abs(gAverageCurrent - gLoudCurrent) < .01)
                    {
                        break;
                    }

                    // gLoud can't be above vol comp of -2
                    var slopeGLoud = CommonAdjustmentFunctions.CalculateSlope(compThreshold, gAverageCurrent, compThreshold + 15, gLoudCurrent);
                    if (-2.0 / 3.0 <= slopeGLoud || Math.Abs(slopeGLoud - (-2.0 / 3.0)) < 1E-06)
                    {
                        break; // this is the condition we want
                    }

                    // else, it keeps going, decrimenting gain until it is the max of gsoft, or until a valid gLoud is found.
                }

                if (posAsSuggestedFromCompRatio < bestPositionAmongChannels)
                {
                    bestPositionAmongChannels = posAsSuggestedFromCompRatio;
                }
            }

            return bestPositionAmongChannels;
        }

        /// <summary>
        /// Make sure that the GLoud can be adjusted to this position and get the achieved value.
        /// </summary>
        /// <returns>If the value was obtainable.</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters", MessageId = "Zenrovio.Hia.Audiology.Instrument.AudiologyException.#ctor(System.String)", Justification = "Only a developer will see this exception.")]
        public override bool CanCompressFurther()
        {
            // The top position can never go further, so there is nothing to test.
            if (this.Position < (this.Taper.Count - 1))
            {
                int attemptPosition = this.Position + 1;

                var channel = (HIAChannel)ParentChannel;
                var instrument = (HIAInstrument)channel.ParentMemory.ParentInstrument;

                // The same two-stage clamp as a real move is used. Further compression is possible
                // only if the clamp keeps the one-step increase.
                var tempPosition = LowestGainPositionAvailable(attemptPosition, instrument, channel);
                tempPosition = HighestGainPositionAvailable(tempPosition, instrument, channel);

                return (tempPosition >= attemptPosition);
            }

            return false;
        }

        /// <summary>
        /// Change anything that affects other adjustments during a position change.
        /// Override this method to make any adjustment position changes corrosponding to the assumption
        /// of a position change to this adjustment.  For example, GAverage position moves and GSoft needs
        /// to be moved also to make the change effective across the desired intensities.
        /// </summary>
        /// <param name="e">Change parameters.</param>
        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // nothing other than what happens already
        }

        /// <summary>
        /// Sets the max gain values per channel
        /// </summary>
        /// <param name="defaultMaxGainValuesFromProductCatalog">The values</param>
        public override void SetMaxGainValuesPerChannel(double[] defaultMaxGainValuesFromProductCatalog)
        {
            m_defaultMaxGainValuesFromProductCatalog = defaultMaxGainValuesFromProductCatalog;

            var channel = (HIAChannel)ParentChannel;
            foreach (var part in channel.DSPChannels)
            {
                // Every DSP channel writes the same channel property, so the last DSP channel in
                // the list sets the final value. Indexing uses ChannelIndex, so the array must
                // cover every index used.
                channel.MaxDigitalGain = defaultMaxGainValuesFromProductCatalog[part.ChannelIndex] + 10d;
            }
        }

        /// <summary>
        /// Gets the value obtained from product catalog for max gain
        /// </summary>
        public override double[] DefaultMaxGainValuesFromProductCatalog
        {
            get
            {
                return m_defaultMaxGainValuesFromProductCatalog;
            }
        }

        /// <summary>
        /// On position change attempted, record the gain change successes and failures.
        /// </summary>
        /// <param name="e">Change parameters.</param>
        protected override void OnPositionChangeAttempted(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var instrument = (TatraInstrument)ParentChannel.ParentMemory.ParentInstrument;
            // The base change and the gain record share one transaction. This way both are applied
            // together.
            using (instrument.BeginAdjustmentChangeTransaction())
            {
                base.OnPositionChangeAttempted(e);

                // A move that was clamped back to its old position is not recorded as a gain
                // movement.
                if (e.OldPosition != e.NewPosition)
                {
                    instrument.RecordGainMovement(ParentChannel.ParentMemory.MemoryIndex);
                }
            }
        }

        /// <summary>
        /// On position set internally, record the gain change successes and failures.
        /// </summary>
        /// <param name="e">Change parameters.</param>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var instrument = (TatraInstrument)ParentChannel.ParentMemory.ParentInstrument;
            using (instrument.BeginAdjustmentChangeTransaction())
            {
                base.OnSetPositionInternally(e);

                if (e.OldPosition != e.NewPosition)
                {
                    instrument.RecordGainMovement(ParentChannel.ParentMemory.MemoryIndex);
                }
            }
        }
    }
}
