/*
 * Standby indicator that becomes available through any one of three routes, tried in order: the
 * push-and-hold power switch or RemoteControlEnabled(false) while RemoteControlType is not at
 * position 2; a mute toggle or sides linked for mute control; or, without volume control V2,
 * firmware at or above FS0x3F00 with T2 enabled. When asked, Enable is turned on only for an
 * available indicator in the Awake pediatric group. On WTGV2R2 instruments, the wave key is fixed
 * to the mute sound.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public class StandbyIndicator : HIAIndicator
    {
        #region Constructors

        public StandbyIndicator(IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(IndicatorID.Standby, enable, level, freq, alert)
        {
        }
        #endregion

        #region Methods

        /// <summary>Determine if the indicator should be available and the enabled position</summary>
        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            CalculateIndicatorStandBy(setEnabledPositionAlso, pediatricGroup);
            SyncDependentIndicators(setEnabledPositionAlso);
        }

        public override string WaveFileKey
        {
            get
            {
                return m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SupportsWTGV2R2Changes)
                    ? "Mute_Warble_v2"
                    : base.WaveFileKey;
            }
        }

        #endregion

        #region HelperMethods

        /// <summary>Determine if the indicator is active based on remote control type /T2 activation <para/> and the enabled position for Standby</summary>
        /// <param name="setEnabledPositionAlso">Determine if the enabled position is to be determined also</param>
        /// <param name="pediatricGroup">Determine if pediatric group is awake,young child or old child</param>
        private void CalculateIndicatorStandBy(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            bool available = false;
            // PushAndHoldSwitchPowerOnOffEnabled counts as on only at position 1; any other
            // position, or a missing adjustment, does not.
            var standByEnabled = m_parentInstrument.Adjustments["PushAndHoldSwitchPowerOnOffEnabled"];
            var remoteType = m_parentInstrument.Adjustments["RemoteControlType"];

            // A missing RemoteControlType counts as allowed, and RemoteControlType at position 2
            // rules out only this first route, so the later branches can still make the indicator
            // available.
            if (((standByEnabled != null && standByEnabled.Position == 1) || RemoteControlEnabled(false)) &&
                    (remoteType == null || remoteType.Position != 2))
            {
                SetIsIndicatorAvailableProperty(true);
                available = true;
            }
            else if (m_parentInstrument.UserControlManager.IsMuteToggleEnabled ||
                        m_parentInstrument.UserControlManager.SidesLinkedForE2EMuteControl)
            {
                SetIsIndicatorAvailableProperty(true);
                available = true;
            }
            else if (!m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SupportsVolumeControlV2) &&
                      m_parentInstrument.Definition.AudiologyInstrumentConfig.Firmware.IsGreaterThanOrEqualTo(Definition.Firmware.FS0x3F00) && 
                        m_parentInstrument.VolumeControlManager.IsT2Enabled)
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
                // Every pediatric group other than Awake gets Disabled, even when the indicator is
                // available.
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
    }
}
