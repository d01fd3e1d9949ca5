/*
 * Models the ANCS alert indicator, which its constructor hides from view. Every recalculation
 * marks it available without any condition and then syncs the dependent indicators.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    using Zenrovio.Dormerex.Audiology.Instrument;

    public class ANCSAlertIndicator : HIAIndicator
    {
        public ANCSAlertIndicator(
            IAdjustment enable,
            IAdjustment level,
            IAdjustment freq,
            IAdjustment alert)
            : base(IndicatorID.ANCSAlert, enable, level, freq, alert)
        {
            IsVisible = false;
        }

        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            CalculateIndicatorANCSAlert(setEnabledPositionAlso);
            SyncDependentIndicators(setEnabledPositionAlso);
        }

        /// <summary>
        /// This method ignores setEnabledPositionAlso, so it never writes the Enable position.
        /// Availability is always true.
        /// </summary>
        private void CalculateIndicatorANCSAlert(bool setEnabledPositionAlso)
        {
            SetIsIndicatorAvailableProperty(true);
        }

    }
}
