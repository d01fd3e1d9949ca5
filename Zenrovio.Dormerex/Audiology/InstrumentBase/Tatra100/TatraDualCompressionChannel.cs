/*
 * Extends the base Tatra channel with dual-compression values read from the parent memory and
 * instrument. The average fine-tuning adjustment is built lazily, and only when the instrument
 * definition supports both limiting and the dual compression threshold. The transition compression
 * ratio combines firmware parameters of the first DSP channel with the "GAverage" and "GSoft"
 * adjustment offsets. The compression threshold is the mean of the lower-ratio input parameter
 * over every DSP channel. The two computed values are re-read from the instrument on each get and
 * are never cached.
 */
using System;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    /// <summary>
    /// Tatra dual-compression channel class
    /// </summary>
    public class TatraDualCompressionChannel :
        TatraChannel,
        IDualCompressionChannel
    {
        /// <summary>
        /// The average adjustment instance.
        /// </summary>
        private IFineTuningAdjustment m_averageFineTuningAdjustment;

        #region constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="TatraDualCompressionChannel"/> class.
        /// </summary>
        /// <param name="definition">The audiology instrument definition.</param>
        protected internal TatraDualCompressionChannel(AudiologyInstrumentDefinition definition)
            : base(definition)
        {
        }
        #endregion

        #region IChannel Members

        /// <summary>
        /// Gets the respective fine-tuning adjustment.
        /// </summary>
        /// <value>The respective fine-tuning adjustment value for instrument architectures that have DC/CR or
        /// dual-compression channel capability</value>
        public IFineTuningAdjustment AverageFineTuningAdjustment
        {
            // Returns null when either feature is missing; the field then stays null, so every
            // later get checks the features again.
            get
            {
                if (m_averageFineTuningAdjustment == null)
                {
                    if ((m_parentMemory.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.Limiting)) &&
                         (m_parentMemory.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DualCompressionThreshold)))
                    {
                        // The wrapper is bound to this channel and to its "GAverage" adjustment,
                        // and the same instance is returned from then on.
                        m_averageFineTuningAdjustment = new TatraFineTuningAdjustmentDualCompRatioAverage(this, Adjustments["GAverage"]);
                    }
                }
                return m_averageFineTuningAdjustment;
            }
        }

        /// <summary>
        /// Gets the compression ratio in transition region.
        /// </summary>
        public virtual double TransitionCompressionRatio
        {
            // Both parameters come from the first DSP channel only, so a channel with several DSP
            // channels uses that one to define the slope.
            get
            {
                //calculate SoftGain to DSP index relationship
                MemoryTypeID memoryTypeId =
                CommonAdjustmentFunctions.GetFirmwareMemory(
                this.ParentMemory.MemoryIndex);
                HIAInstrument instrument = (HIAInstrument)this.ParentMemory.
                ParentInstrument;

                double defaultSoft =
                    instrument.GetParamValue(memoryTypeId, ParamIdentifierAcoustic.CHCompressionInputSoft,
                    DSPChannels[0].ChannelIndex);
                double defaultMpo =
                    instrument.GetParamValue(memoryTypeId, ParamIdentifierAcoustic.CHCompressionRatioInputLower, DSPChannels[0].ChannelIndex);
                // Each gain is the channel's maximum gain shifted by its adjustment value; a max
                // of 30 and a GAverage of -10 give 20.
                double gAverage = MaxChannelGain + (Adjustments["GAverage"]).Value;
                double gSoft = MaxChannelGain + (Adjustments["GSoft"]).Value;

                //  Structure1(ratio5) 104 Vinp_low
                //  Structure1(ratio5) 102 Vco_low

                double slope =
                     CommonAdjustmentFunctions.CalculateSlope(defaultMpo, gSoft,
                                     defaultSoft, gAverage);
                //if ratio below AGC is inifin, throw....
                double ratio = 1 / (slope + 1);
                // The ratio is 1 / (slope + 1), so a slope of exactly -1 divides by zero and is
                // rejected here; a slope of -0.5 gives a ratio of 2.
                if (Double.IsInfinity(ratio))
                {
                    throw new AudiologyException("The compression slope results in a speech compression ratio of infinity.");
                }
                // Ratios below 1 are reported as 1: a slope of 1 gives 0.5, and a slope of -2
                // gives -1, and both become 1.
                if (ratio < 1)
                {
                    ratio = 1;
                }
                return ratio;
            }
        }

        /// <summary>
        /// Gets the compression threshold.
        /// </summary>
        public virtual double CompressionThreshold
        {
            // Sums the lower-ratio input parameter over all DSP channels and divides by their
            // count, so two channels at 50 and 60 give 55; with no DSP channels the result is 0/0,
            // which is NaN.
            get
            {
                HIAInstrument instrument =
                    (HIAInstrument)this.ParentMemory.ParentInstrument;
                MemoryTypeID memory =
                    CommonAdjustmentFunctions.GetFirmwareMemory(
                    this.ParentMemory.MemoryIndex);
                double comprThreshold = 0;
                ParamIdentifierAcoustic appMt =
                    ParamIdentifierAcoustic.CHCompressionRatioInputLower;
                foreach (Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.HIAChannelFrequency dsp in DSPChannels)
                {
                    double curComprThreshold =
                        instrument.GetParamValue(memory, appMt, dsp.ChannelIndex);
                    comprThreshold += curComprThreshold;
                }
                return comprThreshold / DSPChannels.Length;
            }
        }
        #endregion
    }
}
