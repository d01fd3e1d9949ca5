/*
 * Volume-control decrease indicator that, besides availability, decides whether its tone gets an
 * extra trailing tone, stored in m_tonesWithExtraToneAtEnd, which HIAIndicator.WaveFileKey reads
 * to append _Tone. The decision uses the volume-control step size and distance from bottom when
 * IsVCCapSwitchOrAllow7PositionIn2dBSteps holds and some volume control is enabled;
 * UpdateVCIndicator then applies availability and Enable.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public class VolumeControlDecreaseIndicator : VolumeControlIndicatorBase
    {
        #region Constructors

        public VolumeControlDecreaseIndicator(IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(IndicatorID.VCDecrease, enable, level, freq, alert)
        {
        }

        #endregion
        #region Methods

        /// <summary>Determine if the indicator should be available and the enabled position</summary>
        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            CalculateIndicatorVCDecrease(setEnabledPositionAlso, pediatricGroup);
            SyncDependentIndicators(setEnabledPositionAlso);
        }

        #endregion

        #region HelperMethods

        /// <summary>Determine if the indicator is active  and the enabled position for VC Cap Decrease</summary>
        /// <param name="setEnabledPositionAlso">Determine if the enabled position is to be determined also</param>
        /// <param name="pediatricGroup">Determine if pediatric group is awake,young child or old child</param>
        protected virtual void CalculateIndicatorVCDecrease(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            bool active = true;
            // Cleared on every call, so a true left by an earlier calculation cannot survive a
            // changed setting.
            m_tonesWithExtraToneAtEnd[IndicatorID.VCDecrease] = false;

            if (IsVCCapSwitchOrAllow7PositionIn2dBSteps())
            {
                if (m_parentInstrument.VolumeControlManager.IsAnyVolumeControlEnabled || RemoteControlEnabled(true) || m_parentInstrument.UserControlManager.IsOnDeviceVolumeControlEnabled)
                {
                    int numDisabledPositions = m_parentInstrument.VolumeControlManager.StepSize;

                    // Example: StepSize 2 with DistanceFromBottom 2 adds the tone; StepSize 4 adds
                    // it for distances 2 through 5, so 6 does not; StepSize 0, 1 or 3, or any
                    // value not listed, never adds it.
                    switch (numDisabledPositions)
                    {
                        case 0:
                        case 1:
                        case 3:
                            break;
                        case 2:
                            if (m_parentInstrument.VolumeControlManager.DistanceFromBottom == 2)
                                m_tonesWithExtraToneAtEnd[IndicatorID.VCDecrease] = true;
                            break;
                        case 4:
                            if (m_parentInstrument.VolumeControlManager.DistanceFromBottom >= 2 && m_parentInstrument.VolumeControlManager.DistanceFromBottom < 6)
                                m_tonesWithExtraToneAtEnd[IndicatorID.VCDecrease] = true;
                            break;
                    }
                    // Below distance 2 the indicator is inactive whatever the step size; if either
                    // outer condition fails, active stays true.
                    if (m_parentInstrument.VolumeControlManager.DistanceFromBottom < 2)
                    {
                        active = false;
                    }
                }
            }

            UpdateVCIndicator(setEnabledPositionAlso, pediatricGroup, active);
        }
        #endregion
    }
}
