using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Phone alert is available only while the cell phone entertainment device adjustment exists
    /// and is enabled.
    /// </summary>
    public class PhoneAlertIndicator : HIAIndicator
    {
        #region Constructors

        public PhoneAlertIndicator(IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(IndicatorID.PhoneAlertIndicator, enable, level, freq, alert)
        {
        }
        #endregion

        #region Methods

        /// <summary>Determine if the indicator should be available and the enabled position</summary>
        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            CalculateIndicatorPhoneAlert(setEnabledPositionAlso);
            SyncDependentIndicators(setEnabledPositionAlso);
        }

        public override string WaveFileKey
        {
            get
            {
                // WTG V2R2 instruments use a fixed warble key.
                return m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SupportsWTGV2R2Changes)
                    ? "PhoneAlert_Warble_v2"
                    : base.WaveFileKey;
            }
        }

        #endregion

        #region HelperMethods

        /// <summary>Determine if the indicator is active and the enabled position for Phone alert</summary>
        /// <param name="setEnabledPositionAlso">Determine if the enabled position is to be determined also</param>
        private void CalculateIndicatorPhoneAlert(bool setEnabledPositionAlso)
        {
            // A missing adjustment counts the same as disabled.
            if (m_parentInstrument.Adjustments["CellPhoneEntertainmentDeviceEnabled"] != null && m_parentInstrument.Adjustments["CellPhoneEntertainmentDeviceEnabled"].Position == (int)HIAEnableAdjustment.Enabled)
            {
                SetIsIndicatorAvailableProperty(true);
                if (setEnabledPositionAlso)
                {
                    Enable.Position = (int)HIAEnableAdjustment.Enabled;
                }
            }
            else
            {
                SetIsIndicatorAvailableProperty(false);
                if (setEnabledPositionAlso)
                {
                    //Set the position always to 0, because the indictor is inactive
                    Enable.Position = (int)HIAEnableAdjustment.Disabled;
                }
            }
        }



        #endregion
    }
}
