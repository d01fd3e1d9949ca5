/*
 * Defines the generic-fail indicator, which hands its enable, level, frequency and alert
 * adjustments to HIAIndicator under IndicatorID.GenericFail. Whenever its state is recalculated,
 * it marks itself available and may switch its enable adjustment on.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public class GenericFailIndicator : HIAIndicator
    {
        public GenericFailIndicator(IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(IndicatorID.GenericFail, enable, level, freq, alert)
        { }

        /// <summary>
        /// The indicator is always available; its own state is settled before the dependent
        /// indicators are synced.
        /// </summary>
        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            CalculateIndicatorGenericFail(setEnabledPositionAlso);
            SyncDependentIndicators(setEnabledPositionAlso); 
        }

        private void CalculateIndicatorGenericFail(bool setEnabledPositionAlso)
        {
            if (setEnabledPositionAlso)
            {
                // Position 1 switches the indicator on. When setEnabledPositionAlso is false, only
                // the available state is set and the enable position is left as it is.
                Enable.Position = 1;
            }
            SetIsIndicatorAvailableProperty(true);
        }
    }
}
