/*
 * Handles the loud-gain (GLoud) control of a Tatra band and keeps it consistent with the band's
 * GSoft control. A sync reads firmware parameters from every DSP channel and lets the channels
 * vote on a GSoft position and then a GLoud position. Both controls are informed without any
 * further parameter writes. Unless the values are trusted, the voted values are written back so
 * that all DSP channels agree. Position changes run inside an adjustment-change transaction and
 * record gain movement on the Tatra instrument.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using ParamIdentifierAcoustic = Zenrovio.Dormerex.Engineering.Instrument.ParamIdentifierAcoustic;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraGLoudAdjustment : HIAGLoudAdjustment
    {
        /// <summary>
        /// Holds the catalog array last passed to SetMaxGainValuesPerChannel, exposed through
        /// DefaultMaxGainValuesFromProductCatalog.
        /// </summary>
        private double[] m_defaultMaxGainValuesFromProductCatalog;

        /// <summary>
        /// Tatra-specific override of the base class's MaxSpeechCompressionSlope value.
        /// </summary>
        protected override double MaxSpeechCompressionSlope => -0.6996996996996997;

        protected internal override void OnSyncPositionWithParametersForBothGSoftAndGLoud(bool trusted)
        {
            // We need to do this in case there is one GLoud and 2 GSofts.
            var tempHIAChannel = (HIAChannel)ParentChannel;
            HIAInstrument instrument = (HIAInstrument)tempHIAChannel.ParentMemory.ParentInstrument;
            MemoryTypeID memoryIndex = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentChannel.ParentMemory.MemoryIndex);
            var gSoftAdjustment = (HIAGSoftAdjustment)this.ParentChannel.Adjustments["GSoft"];

            // Vote counts, one slot per GSoft taper position.
            int[] gainDistributions = new int[gSoftAdjustment.Taper.Count];
            int tentativePosition = -1;
            int dspChannelsCount = tempHIAChannel.DSPChannels.Length;

            for (int i = 0; i < dspChannelsCount; i++)
            {
                double compressionKneepoint = instrument.GetParamValue(memoryIndex, ParamIdentifier.GL_COMP_KNEEPOINT, tempHIAChannel.DSPChannels[i].ChannelIndex);
                // The kneepoint is converted to a value relative to MaxChannelGain before the
                // nearest GSoft taper position is looked up.
                tentativePosition = gSoftAdjustment.Taper.FindNearestPositionForValue(compressionKneepoint - ((this.ParentChannel as HIAChannel).MaxChannelGain));
                gainDistributions[tentativePosition]++;
            }

            tentativePosition = CommonAdjustmentFunctions.VoteOnPosition(gainDistributions);

            // Informs GSoft of the voted position without making it write parameters itself.
            if (gSoftAdjustment.Position != tentativePosition)
            {
                // we dont want to set the gsoft position any further, we just want to inform the gsoft adjustment
                gSoftAdjustment.SetPositionInternallyWithoutParameterChanges(tentativePosition);
            }

            // Absolute gain at the voted GSoft position, used below as both kneepoint and gain.
            double gainAdjustmentValue = gSoftAdjustment.Taper[tentativePosition] + (this.ParentChannel as HIAChannel).MaxChannelGain;

            // For untrusted values, the kneepoint and GL_GAIN of every DSP channel are rewritten
            // to the voted value so the channels agree.
            if (!trusted)
            {
                for (int i = 0; i < dspChannelsCount; i++)
                {
                    instrument.SetParamValue(memoryIndex, ParamIdentifier.GL_COMP_KNEEPOINT, tempHIAChannel.DSPChannels[i].ChannelIndex, gainAdjustmentValue);
                    instrument.SetParamValue(memoryIndex, ParamIdentifier.GL_GAIN, tempHIAChannel.DSPChannels[i].ChannelIndex, gainAdjustmentValue);
                }
            }

            gainDistributions = new int[Taper.Count];

            var gl_soft_crossover = -1.0;
            var glComp90DBSPLSlope = -1.0;
            var glOutputLimitValue = -1.0;

            for (int i = 0; i < dspChannelsCount; i++)
            {
                var gl_comp_rcp = instrument.GetParamValue(memoryIndex, ParamIdentifier.GL_COMP_RCP, tempHIAChannel.DSPChannels[i].ChannelIndex);
                // Turns the stored reciprocal into a slope and clamps it to 0 or below. For
                // example, a value of 2 gives 1/2 − 1 = -0.5.
                glComp90DBSPLSlope = 1.0 / gl_comp_rcp - 1.0;
                if (glComp90DBSPLSlope > 0.0)
                {
                    glComp90DBSPLSlope = 0.0;
                }
                gl_soft_crossover = instrument.GetParamValue(memoryIndex, ParamIdentifierAcoustic.GL_SOFT_COMP_CROSSOVER, tempHIAChannel.DSPChannels[i].ChannelIndex);
                // Projects the output at 90 dB SPL from the crossover. For example, a slope of
                // -0.5, a crossover of 50 and a gain of 30 give 30 + (-0.5 × 40) = 10.
                // MaxChannelGain is then subtracted to match the taper.
                glOutputLimitValue = (glComp90DBSPLSlope * (90 - gl_soft_crossover)) + gainAdjustmentValue;
                glOutputLimitValue -= ((this.ParentChannel as HIAChannel).MaxChannelGain);

                tentativePosition = this.Taper.FindNearestPositionForValue(glOutputLimitValue);
                gainDistributions[tentativePosition]++;
            }

            tentativePosition = CommonAdjustmentFunctions.VoteOnPosition(gainDistributions);

            // Each call starts from the previous call's result, so the position can only drop
            // until it suits every DSP channel's crossover.
            for (int i = 0; i < dspChannelsCount; i++)
            {
                gl_soft_crossover = instrument.GetParamValue(memoryIndex, ParamIdentifierAcoustic.GL_SOFT_COMP_CROSSOVER, tempHIAChannel.DSPChannels[i].ChannelIndex);
                tentativePosition = DecreaseGLoudPositionUntilItHasAValidCompressionSlope(tentativePosition, gl_soft_crossover, gainAdjustmentValue, 90, out glComp90DBSPLSlope);
            }

            if (this.Position != tentativePosition)
            {
                // we dont want to set the gloud position any further, we just want to inform the gloud adjustment
                this.SetPositionInternallyWithoutParameterChanges(tentativePosition);
            }

            if (!trusted)
            {
                // Absolute output at the final GLoud position.
                glOutputLimitValue = (Taper[tentativePosition]) + (this.ParentChannel as HIAChannel).MaxChannelGain;

                for (int i = 0; i < dspChannelsCount; i++)
                {
                    gl_soft_crossover = instrument.GetParamValue(memoryIndex, ParamIdentifierAcoustic.GL_SOFT_COMP_CROSSOVER, tempHIAChannel.DSPChannels[i].ChannelIndex);

                    glComp90DBSPLSlope = CommonAdjustmentFunctions.CalculateSlope(gl_soft_crossover, gainAdjustmentValue, 90, glOutputLimitValue);
                    // Inverts the slope back into the stored reciprocal, the reverse of the
                    // formula above. For example, a slope of -0.5 gives 1 / 0.5 = 2.
                    double newGLComp90SplFirmwareValue = 1.0 / (glComp90DBSPLSlope + 1.0);
                    instrument.SetParamValue(memoryIndex, ParamIdentifier.GL_COMP_RCP, tempHIAChannel.DSPChannels[i].ChannelIndex, newGLComp90SplFirmwareValue);
                }
            }
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            base.ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Keeps the array for the property below and sets MaxDigitalGain to the catalog value plus
        /// 10 for each DSP channel. Because the same channel property is assigned each time, the
        /// value from the last DSP channel is the one that remains.
        /// </summary>
        public override void SetMaxGainValuesPerChannel(double[] defaultMaxGainValuesFromProductCatalog)
        {
            m_defaultMaxGainValuesFromProductCatalog = defaultMaxGainValuesFromProductCatalog;
            var channel = (HIAChannel)ParentChannel;
            foreach (HIAChannelFrequency dspChannel in channel.DSPChannels)
            {
                channel.MaxDigitalGain = (defaultMaxGainValuesFromProductCatalog[dspChannel.ChannelIndex] + 10);
            }
        }

        public override double[] DefaultMaxGainValuesFromProductCatalog => m_defaultMaxGainValuesFromProductCatalog;

        protected override void OnPositionChangeAttempted(AdjustmentPositionChangeAttemptedEventArgs e)
        {
	        // The transaction is disposed when the block ends, after both the base change and the
	        // gain-movement record.
	        using (ParentChannel.ParentMemory.ParentInstrument.BeginAdjustmentChangeTransaction())

			{
		        base.OnPositionChangeAttempted(e);
		        // Gain movement is recorded only when the position really changed. The parent
		        // instrument must be a TatraInstrument, or the cast throws.
		        if (e.OldPosition != e.NewPosition)
		        {
			        ((TatraInstrument)ParentChannel.ParentMemory.ParentInstrument).RecordGainMovement(ParentChannel.ParentMemory.MemoryIndex);
		        }
	        }        
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
	        // Internal sets get the same transaction and the same conditional gain-movement record
	        // as attempted changes.
	        using (ParentChannel.ParentMemory.ParentInstrument.BeginAdjustmentChangeTransaction())

			{
		        base.OnSetPositionInternally(e);
		        if (e.OldPosition != e.NewPosition)
		        {
			        ((TatraInstrument)ParentChannel.ParentMemory.ParentInstrument).RecordGainMovement(ParentChannel.ParentMemory.MemoryIndex);
		        }
	        }
        }
    }
}
