/*
 * Decides whether the maximum-volume tone is available. CalculateIndicatorVCMax picks one position
 * check by instrument type, trying them in this order: cap switch or 7-position support, then
 * digital VC or DRVC, then T1, then DTMF, remote control or KoilFNA instrument controls. The
 * chosen check's result goes to the shared UpdateVCIndicator, and dependent indicators are synced
 * afterwards.
 */
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public class VolumeControlMaxIndicator : VolumeControlIndicatorBase
    {
        public VolumeControlMaxIndicator(IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(IndicatorID.VCMax, enable, level, freq, alert) { }
        
        #region Calculations

        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            CalculateIndicatorVCMax(setEnabledPositionAlso, pediatricGroup);
            SyncDependentIndicators(setEnabledPositionAlso);
        }

        protected virtual void CalculateIndicatorVCMax(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            bool enableVCBasedOnPosition = true;

            // The flag is reset on each pass. Nothing in this class sets it back to true, so VCMax
            // never gets the extra tone here.
            m_tonesWithExtraToneAtEnd[IndicatorID.VCMax] = false;

            #region Predominantly Older Instruments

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
                    enableVCBasedOnPosition = EnableBasedOnPhysicalVC();
                }

                #endregion

                #region Something else

                else if (m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DTMF)
                         || ((AudiologyInstrumentBase)m_parentInstrument).Definition.SupportsAudiologyFeature(AudiologyFeature.RemoteControl)
                         || ((AudiologyInstrumentBase)m_parentInstrument).Definition.SupportsAudiologyFeature(AudiologyFeature.InstrumentControls_KoilFNA))
                {
                    enableVCBasedOnPosition = EnableBasedOnUserControlsRemotesOrAccessories();
                }

                #endregion
            }

            UpdateVCIndicator(setEnabledPositionAlso, pediatricGroup, enableVCBasedOnPosition);
        }
 
        #region Supporting Methods

        /// <summary>
        /// With no volume, remote or on-device control enabled, the position is irrelevant and the
        /// method returns true. Otherwise the tone stays available only below the point where the
        /// increase indicator starts its extra tone: step size 2 needs a distance under 38, and
        /// step size 4 a distance under 36 (35 passes, 36 fails). Any other step size throws
        /// AudiologyException.
        /// </summary>
        protected virtual bool EnableBasedOnCapSwitchT2OrRemoteControl()
        {
            if (m_parentInstrument.VolumeControlManager.IsAnyVolumeControlEnabled ||
                RemoteControlEnabled(true) ||
                m_parentInstrument.UserControlManager.IsOnDeviceVolumeControlEnabled)
            {
                switch (m_parentInstrument.VolumeControlManager.StepSize)
                {
                    case 2:
                        // Distance from bottom = 38 is the second to the top value
                        if (m_parentInstrument.VolumeControlManager.DistanceFromBottom < 38)
                        {
                            return true;
                        }
                        return false;
                    case 4:
                        if (m_parentInstrument.VolumeControlManager.DistanceFromBottom < 36)
                        {
                            return true;
                        }
                        return false;
                    default:
                        throw new AudiologyException("This code does not know how to handle step size of " +
                                                     m_parentInstrument.VolumeControlManager.StepSize);
                }
            }
            return true;
        }

        /// <summary>
        /// Returns false only when some control is enabled and the distance from bottom is 40 or
        /// more. With no control enabled, the answer is true.
        /// </summary>
        protected virtual bool EnableBasedOnDigitalVCorDRVC()
        {
            if (m_parentInstrument.VolumeControlManager.IsAnyVolumeControlEnabled ||
                RemoteControlEnabled(true) ||
                m_parentInstrument.UserControlManager.IsOnDeviceVolumeControlEnabled)
            {
                if (m_parentInstrument.VolumeControlManager.DistanceFromBottom >= 40)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Unlike the other checks, this one returns false unless DTMF is supported and the
        /// DTMFVolumeControlEnabled adjustment exists and is On. Only then does the limit apply:
        /// false at 40 or above, true below, for example at 39.
        /// </summary>
        protected virtual bool EnableBasedOnPhysicalVC()
        {
            IAdjustment dtmfVC = m_parentInstrument.Adjustments["DTMFVolumeControlEnabled"];
            if (m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DTMF) && dtmfVC != null &&
                dtmfVC.Position == (int)AdjustmentOption.On)
            {
                if (m_parentInstrument.VolumeControlManager.DistanceFromBottom >= 40)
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

        /// <summary>
        /// Returns false when no volume, remote or on-device control is enabled. The limit is 20
        /// with KoilFNA instrument controls and 40 otherwise, so at distance 25 a KoilFNA
        /// instrument gets false while another instrument gets true.
        /// </summary>
        protected virtual bool EnableBasedOnUserControlsRemotesOrAccessories()
        {
            if (m_parentInstrument.VolumeControlManager.IsAnyVolumeControlEnabled ||
                RemoteControlEnabled(true) ||
                m_parentInstrument.UserControlManager.IsOnDeviceVolumeControlEnabled)
            {
                int maxCount = m_parentInstrument.Has(AudiologyFeature.InstrumentControls_KoilFNA) ? 20 : 40;
                if (m_parentInstrument.VolumeControlManager.DistanceFromBottom >= maxCount)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        #endregion

        #endregion
    }
}
