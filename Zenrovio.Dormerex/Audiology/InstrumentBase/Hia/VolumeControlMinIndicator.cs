/*
 * Decides whether the minimum-volume tone is offered and whether it defaults On.
 * CalculateIndicatorVCMin picks one position rule by device hardware. Each rule returns whether
 * the current volume position still leaves room to go down. That result goes to the shared
 * UpdateVCIndicator, which combines it with whether any control can move the volume.
 * SyncDependentIndicators runs last, after availability is set. Each rule method is virtual, so a
 * subclass can replace a single hardware rule.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Indicator for the minimum-volume tone. It mirrors the maximum indicator, but the limits sit
    /// at the bottom of the range.
    /// </summary>
    public class VolumeControlMinIndicator : VolumeControlIndicatorBase
    {
        public VolumeControlMinIndicator(IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(IndicatorID.VCMin, enable, level, freq, alert) { }

        #region Calculations

        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            CalculateIndicatorVCMin(setEnabledPositionAlso, pediatricGroup);
            SyncDependentIndicators(setEnabledPositionAlso);
        }

        protected virtual void CalculateIndicatorVCMin(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            // Stays true when no hardware branch below matches, so position then puts no limit on
            // availability.
            bool enableVCBasedOnPosition = true;

            // Reset on every pass. This indicator never sets the flag.
            m_tonesWithExtraToneAtEnd[IndicatorID.VCMin] = false;

            #region Predominantly Older Instruments

            // Checked first. It excludes DRVC-like devices, so those fall to the digital branch
            // instead.
            if (IsVCCapSwitchOrAllow7PositionIn2dBSteps())
            {
                enableVCBasedOnPosition = EnableBasedOnCapSwitchT2OrRemoteControl();
            }

            #endregion

            else
            {
                #region Gen 6 or DRVC

                if (m_parentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.DigitalVolumeControl) ||
                    m_parentInstrument.FunctionsLikeDRVC)
                {
                    enableVCBasedOnPosition = EnableBasedOnDigitalVCorDRVC();
                }

                #endregion

                #region DRWC or RWC

                else if (m_parentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.T1))
                {
                    // T1 devices depend on the DTMF volume-control setting rather than on which
                    // controls are enabled.
                    enableVCBasedOnPosition = EnableBasedOnPhysicalVC();
                }

                #endregion

                #region Something else

                else if (m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DTMF)
                         || ((AudiologyInstrumentBase)m_parentInstrument).Definition.SupportsAudiologyFeature(AudiologyFeature.RemoteControl))
                {
                    // KoilFNA is not checked here, unlike the maximum indicator.
                    enableVCBasedOnPosition = EnableBasedOnDTMForRemoteControl();
                }

                #endregion
            }

            // A false position value makes the tone unavailable and, when asked, sets it Off, even
            // if a control could move the volume.
            UpdateVCIndicator(setEnabledPositionAlso, pediatricGroup, enableVCBasedOnPosition);
        }

        #region Supporting Methods
        protected virtual bool EnableBasedOnCapSwitchT2OrRemoteControl()
        {
            if (m_parentInstrument.VolumeControlManager.IsAnyVolumeControlEnabled ||
                RemoteControlEnabled(true) ||
                m_parentInstrument.UserControlManager.IsOnDeviceVolumeControlEnabled)
            {
                // With step 4, positions below 6 are within one step of the bottom, so the tone is
                // suppressed. For any other step size the threshold is 4.
                if (m_parentInstrument.VolumeControlManager.StepSize == 4)
                {
                    // Example with step 4: position 4 returns false, and position 8 returns true.
                    if (m_parentInstrument.VolumeControlManager.DistanceFromBottom < 6)
                    {
                        return false;
                    }
                    return true;
                }
                // Step sizes other than 4, including unexpected ones, use this check without
                // throwing. Example with step 2: position 2 returns false, and position 4 returns
                // true.
                if (m_parentInstrument.VolumeControlManager.DistanceFromBottom < 4)
                {
                    return false;
                }
                return true;
            }
            // With no enabled control the position is ignored, and availability is left to
            // UpdateVCIndicator's own control checks.
            return true;
        }

        protected virtual bool EnableBasedOnDigitalVCorDRVC()
        {
            if (m_parentInstrument.VolumeControlManager.IsAnyVolumeControlEnabled ||
                RemoteControlEnabled(true) ||
                m_parentInstrument.UserControlManager.IsOnDeviceVolumeControlEnabled)
            {
                // Position 0 or below counts as the bottom of the range.
                if (m_parentInstrument.VolumeControlManager.DistanceFromBottom <= 0)
                {
                    // Example: at 0 the tone is suppressed, and at 2 it is allowed.
                    return false;
                }
            }
            // Also reached with no enabled control, so the position then does not limit the tone.
            return true;
        }

        protected virtual bool EnableBasedOnPhysicalVC()
        {
            IAdjustment dtmfVC = m_parentInstrument.Adjustments["DTMFVolumeControlEnabled"];
            // A missing DTMFVolumeControlEnabled adjustment counts the same as one set Off.
            if (m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DTMF) && dtmfVC != null &&
                dtmfVC.Position == (int)AdjustmentOption.On)
            {
                if (m_parentInstrument.VolumeControlManager.DistanceFromBottom <= 0)
                {
                    return false;
                }
            }
            else
            {
                // Without DTMF volume control enabled, the tone is never offered, whatever the
                // position.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires an enabled volume control. Without one, the tone is not offered.
        /// </summary>
        protected virtual bool EnableBasedOnDTMForRemoteControl()
        {
            if (m_parentInstrument.VolumeControlManager.IsAnyVolumeControlEnabled ||
                RemoteControlEnabled(true) ||
                m_parentInstrument.UserControlManager.IsOnDeviceVolumeControlEnabled)
            {
                // Example: with a remote enabled, position 0 returns false and any higher position
                // returns true.
                if (m_parentInstrument.VolumeControlManager.DistanceFromBottom <= 0)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        #endregion

        #endregion
    }
}
