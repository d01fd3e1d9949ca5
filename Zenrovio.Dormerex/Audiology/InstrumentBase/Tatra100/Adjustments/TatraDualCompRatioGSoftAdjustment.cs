/*
 * Lets the soft-gain (GSoft) control move down only as far as each DSP channel of the band allows,
 * then writes the resulting gain to every DSP channel. For a requested position,
 * CanSoftCompressFurther reads each DSP channel's soft-area and crossover parameters and compares
 * them with the channel's GAverage adjustment. It then returns the highest position any DSP
 * channel needs. ChangeThingsThatAffectMyself swaps that position into the event, and
 * CanCompressFurther uses it to test whether one step down is possible.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using ParamIdentifierAcoustic = Zenrovio.Dormerex.Engineering.Instrument.ParamIdentifierAcoustic;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraDualCompRatioGSoftAdjustment : TatraGSoftAdjustment
    {
        /// <summary>
        /// Sets e.NewPosition to the allowed position before returning, so the caller stores the
        /// allowed position rather than the requested one.
        /// </summary>
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            int position = e.NewPosition;
            var tempHIAChannel = (HIAChannel)ParentChannel;
            HIAInstrument instrument = (HIAInstrument)tempHIAChannel.ParentMemory.ParentInstrument;
            MemoryTypeID memoryIndex = CommonAdjustmentFunctions.GetFirmwareMemory(tempHIAChannel.ParentMemory.MemoryIndex);

            var newValue = CanSoftCompressFurther(e.NewPosition, instrument, tempHIAChannel);
            // Gain is absolute: the channel's MaxChannelGain plus the taper value at the allowed
            // position, computed before e.NewPosition is overwritten.
            double gain = tempHIAChannel.MaxChannelGain + Taper[newValue];
            e.NewPosition = newValue;

            // Every DSP channel in the band gets the same GL_GAIN value.
            for (int j = tempHIAChannel.DSPChannels.Length, i = 0; i < j; i++)
            {
                 instrument.SetParamValue(memoryIndex, ParamIdentifier.GL_GAIN, tempHIAChannel.DSPChannels[i].ChannelIndex, gain);
            }
        }

        /// <summary>
        /// Runs only the base propagation to other adjustments, without the parameter writes of
        /// ChangeThingsThatAffectMyself.
        /// </summary>
        internal void SyncWithBandAdjustment(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            base.ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Tries one position lower than the current one and reports true only if the allowed
        /// result does not rise above it. For example, at Position 4 it tests 3; a result of 3
        /// gives true, a result of 4 gives false. Position 0 always gives false.
        /// </summary>
        public override bool CanCompressFurther()
        {
            if (Position > 0)
            {
                var position = Position - 1;
                var tempHIAChannel = (HIAChannel)ParentChannel;
                HIAInstrument instrument = (HIAInstrument)tempHIAChannel.ParentMemory.ParentInstrument;
                return CanSoftCompressFurther(position, instrument, tempHIAChannel) <= position;
            }

            return false;
        }

        /// <summary>
        /// Returns the highest allowed position over all DSP channels. It returns int.MinValue if
        /// the channel has no DSP channels.
        /// </summary>
        private int CanSoftCompressFurther(int position, HIAInstrument currentInstrument, HIAChannel channel)
        {
            MemoryTypeID memoryIndex = CommonAdjustmentFunctions.GetFirmwareMemory(ParentChannel.ParentMemory.MemoryIndex);
            var gl_soft_area = -1.0;
            var gl_soft_crossover = -1.0;
            var newPos = int.MinValue;
            var self = (IChannelAdjustment)this;
            var gAvgRaw = ParentChannel.Adjustments["GAverage"];
            for (int j = channel.DSPChannels.Length, i = 0; i < j; i++)
            {
                gl_soft_area = currentInstrument.GetParamValue(memoryIndex, ParamIdentifierAcoustic.GL_SOFT_AREA, channel.DSPChannels[i].ChannelIndex);
                gl_soft_crossover = currentInstrument.GetParamValue(memoryIndex, ParamIdentifierAcoustic.GL_SOFT_COMP_CROSSOVER, channel.DSPChannels[i].ChannelIndex);

                var tentativeNewPos = position;
                int gAverageIndex = gAvgRaw.Position;
                double gAvgValue = channel.MaxChannelGain + gAvgRaw.Taper[gAverageIndex];
                // At or above GAverage's position, the candidate is pulled back to GAverage's
                // position.
                if (position >= gAverageIndex)
                {
                    tentativeNewPos = gAverageIndex;
                }
                else
                {
                    // Walks upward from the requested position until the slope is no steeper than
                    // -2/3, within a 1e-6 tolerance. For example, from position 3 with slopes of
                    // -0.8 at 3 and -0.6 at 4, it stops at 4. If no position qualifies, the
                    // candidate ends at the last taper index.
                    for (var posIndex = position; posIndex < self.Taper.Count; posIndex++)
                    {
                        tentativeNewPos = posIndex;
                        var gl_gain = channel.MaxChannelGain + self.Taper[tentativeNewPos];

                        if (CommonAdjustmentFunctions.CalculateSlope(gl_soft_crossover, gl_gain, gl_soft_area, gAvgValue) > -0.6666666666666667 ||
                            System.Math.Abs(CommonAdjustmentFunctions.CalculateSlope(gl_soft_crossover, gl_gain, gl_soft_area, gAvgValue) - -0.6666666666666667) < 0.000001)
                        {
                            break;
                        }
                    }
                }

                // Keeps the maximum across DSP channels, so the most limiting DSP channel decides.
                if (newPos < tentativeNewPos)
                {
                    newPos = tentativeNewPos;
                }
            }
            return newPos;
        }
    }
}
