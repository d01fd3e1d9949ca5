using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Power on is always available and, when positions are set, always enabled regardless of
    /// pediatric group.
    /// </summary>
    public class PowerOnIndicator : HIAIndicator
    {
        #region Constructors

        public PowerOnIndicator(IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(IndicatorID.PowerOn, enable, level, freq, alert)
        {
        }
        #endregion

        #region Methods

        /// <summary>Determine if the indicator should be available and the enabled position</summary>
        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            CalculateIndicatorPowerOn(setEnabledPositionAlso);
            SyncDependentIndicators(setEnabledPositionAlso);
        }

        #endregion

        #region HelperMethods

        /// <summary>Determine if the indicator is active and the enabled position for Power On</summary>
        /// <param name="setEnabledPositionAlso">Determine if the enabled position is to be determined also</param>
        private void CalculateIndicatorPowerOn(bool setEnabledPositionAlso)
        {
            if (setEnabledPositionAlso)
            {
                Enable.Position = (int)HIAEnableAdjustment.Enabled;
            }
            SetIsIndicatorAvailableProperty(true);
        }
        #endregion
    }
}
