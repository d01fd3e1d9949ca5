/*
 * Tatra GSoft control. It sets the channel's maximum digital gain from catalog values. It wraps
 * attempted and internal position changes in an adjustment-change transaction, and records gain
 * movement on the Tatra instrument when the position actually changes.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraGSoftAdjustment : HIAGSoftAdjustment
    {

        /// <summary>
        /// Sets MaxDigitalGain to the catalog value plus 10 for each DSP channel. Since one channel
        /// property is assigned repeatedly, the last DSP channel's value remains.
        /// </summary>
        public override void SetMaxGainValuesPerChannel(double[] defaultMaxGainValuesFromProductCatalog)
        {
            var channel = (HIAChannel)ParentChannel;
            foreach (HIAChannelFrequency dspChannel in channel.DSPChannels)
            {
                channel.MaxDigitalGain = (defaultMaxGainValuesFromProductCatalog[dspChannel.ChannelIndex] + 10);
            }
        }

        protected override void OnPositionChangeAttempted(AdjustmentPositionChangeAttemptedEventArgs e)
        {
	        // The transaction covers both the base change and the movement record.
	        using (ParentChannel.ParentMemory.ParentInstrument.BeginAdjustmentChangeTransaction())

			{
		        base.OnPositionChangeAttempted(e);
		        // Gain movement is recorded only for a real change, and the cast requires a
		        // TatraInstrument parent.
		        if (e.OldPosition != e.NewPosition)
		        {
			        ((TatraInstrument)ParentChannel.ParentMemory.ParentInstrument).RecordGainMovement(ParentChannel.ParentMemory.MemoryIndex);
		        }
	        }
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            base.ChangeThingsThatAffectOtherAdjustments(e);
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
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
