using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Noise control availability follows the instrument feature flag alone.
    /// </summary>
    public class NoiseControlIndicator : HIAIndicator
    {
        #region Constructors

        public NoiseControlIndicator(IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(IndicatorID.NoiseControl, enable, level, freq, alert)
        {
        }

        #endregion
        #region Methods

        /// <summary>Determine if the indicator should be available and the enabled position</summary>
        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            CalculateIndicatorNoiseControl(setEnabledPositionAlso, pediatricGroup);
            SyncDependentIndicators(setEnabledPositionAlso);
        }

        #endregion

        #region HelperMethods

        /// <summary>Determine if the indicator is active  and the enabled position for Noise Control</summary>
        /// <param name="setEnabledPositionAlso">Determine if the enabled position is to be determined also</param>
        /// <param name="pediatricGroup">Determine if pediatric group is awake,young child or old child</param>
        private void CalculateIndicatorNoiseControl(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            bool available;

            if (this.m_parentInstrument.Has(AudiologyFeature.EnableNoiseControlIndicator))
            {
                SetIsIndicatorAvailableProperty(true);
                available = true;
            }
            else
            {
                SetIsIndicatorAvailableProperty(false);
                available = false;
            }
            if (setEnabledPositionAlso)
            {
                // Enabled by default only when available and for the Awake group.
                if (available && pediatricGroup == PediatricGroup.Awake)
                {
                    Enable.Position = (int)HIAEnableAdjustment.Enabled;
                }
                else
                {
                    Enable.Position = (int)HIAEnableAdjustment.Disabled;

                }
            }
        }
        #endregion

        public override string WaveFileKey
        {
            get
            {
                // Instruments with the WTG V2R2 changes use a fixed warble key instead of the
                // derived one.
                return m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SupportsWTGV2R2Changes)
                    ? "EnableNoiseControl_Warble_v2"
                    : base.WaveFileKey;
            }
        }
    }
}
