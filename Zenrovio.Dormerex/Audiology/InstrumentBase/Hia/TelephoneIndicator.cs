/*
 * Telephone indicator on MemoryIndicatorBase; its availability logic is the inherited
 * CalculateIndicatorTelephone, and this class only fixes the Telephone ID.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>Telephone Indicator</summary>
    public class TelephoneIndicator : MemoryIndicatorBase
    {
        #region Constructors

        public TelephoneIndicator(IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(IndicatorID.Telephone, enable, level, freq, alert)
        {}

        #endregion

        /// <summary>Determine if the indicator should be available and the enabled position</summary>
        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            // Both arguments go to the inherited calculation first, then SyncDependentIndicators
            // receives the same flag.
            CalculateIndicatorTelephone(setEnabledPositionAlso, pediatricGroup);
            SyncDependentIndicators(setEnabledPositionAlso);
        }
    }
}
