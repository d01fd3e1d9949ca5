using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Low battery is always available; only its default enabled position depends on the pediatric
    /// group.
    /// </summary>
    public class LowBatteryIndicator : HIAIndicator
    {
        #region Constructors

        public LowBatteryIndicator(IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(IndicatorID.LowBattery, enable, level, freq, alert)
        {
        }

        #endregion

        #region Methods

        /// <summary>Determine if the indicator should be available and the enabled position</summary>
        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            CalculateIndicatorLowBattery(setEnabledPositionAlso, pediatricGroup);
            // Own state is settled first so dependent indicators sync to the new values.
            SyncDependentIndicators(setEnabledPositionAlso);
        }

        #endregion

        #region HelperMethods

        /// <summary>Determine if the indicator is active  and the enabled position for Low Battery</summary>
        /// <param name="setEnabledPositionAlso">Determine if the enabled position is to be determined also</param>
        /// <param name="pediatricGroup">Determine if pediatric group is awake,young child or old child</param>
        private void CalculateIndicatorLowBattery(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            // Young children get it disabled by default; every other group gets it enabled.
            if (pediatricGroup == PediatricGroup.YoungChild)
            {
                if (setEnabledPositionAlso)
                {
                    Enable.Position = (int)HIAEnableAdjustment.Disabled;
                }
            }
            else if (setEnabledPositionAlso)
            {
                Enable.Position = (int)HIAEnableAdjustment.Enabled;
            }

            SetIsIndicatorAvailableProperty(true);
        }
        #endregion

        public override bool PlayAnAlertAfterIndicator
        {
            get
            {
                // An alert follows the indicator only when this instrument is a partner in a
                // CROS/BiCROS system.
                return m_parentInstrument.CrosBiCrosDeviceType == CrosBiCrosDeviceType.PartnerInCrosBiCrosSystem;
            }
        }

        /// <summary>
        /// Gets a path to the audio message played at the end of a message's cue.
        /// </summary>
        public override string PostAlertCueFileKey
        {
            get
            {
                return "PostCue_Warble_v2";
            }
        }
    }
}
