/*
 * Works out the volume control increase indicator. This applies to instruments that have a T2 cap
 * switch or 7-position 2 dB support, do not function like DRVC, and have some volume control path
 * enabled. For them, it flags an extra tone near the top of the range and withdraws the indicator
 * above distance 38. The shared UpdateVCIndicator then sets availability and Enable, and dependent
 * indicators are synced afterwards.
 */
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
 
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public class VolumeControlIncreaseIndicator : VolumeControlIndicatorBase
    {
        public VolumeControlIncreaseIndicator(IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(IndicatorID.VCIncrease, enable, level, freq, alert) { }
 
        #region Calculations
 
        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            CalculateIndicatorVCIncrease(setEnabledPositionAlso, pediatricGroup);
            SyncDependentIndicators(setEnabledPositionAlso);
        }
 
        protected virtual void CalculateIndicatorVCIncrease(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            bool enableVCBasedOnPosition = true;
 
            // The flag is cleared on every pass so that a value from an earlier volume position
            // never survives; only the step-size checks below can set it again.
            m_tonesWithExtraToneAtEnd[IndicatorID.VCIncrease] = false;
 
            // Try to update availability based on position, but only is there is a companion VC control (i.e., T2 CS or 7 position indicator is the available)
            if (IsVCCapSwitchOrAllow7PositionIn2dBSteps())
            {
                if (m_parentInstrument.VolumeControlManager.IsAnyVolumeControlEnabled ||       // T1 or T2 CS
                    RemoteControlEnabled(true) ||                                               // Remote
                    m_parentInstrument.UserControlManager.IsOnDeviceVolumeControlEnabled)           // Instrument
                {
                    int vcStepSize = m_parentInstrument.VolumeControlManager.StepSize;

                    // Step sizes other than 2 and 4 leave the extra-tone flag false rather than
                    // failing.
                    if (vcStepSize == 2)
                    {
                        // Distance from bottom = 38 is the second to the top value
                        if (m_parentInstrument.VolumeControlManager.DistanceFromBottom == 38)
                        {
                            m_tonesWithExtraToneAtEnd[IndicatorID.VCIncrease] = true;
                        }
                    }
                    else if (vcStepSize == 4)
                    {
                        // With step size 4, distances 36, 37 and 38 all get the extra tone. For
                        // example, 37 sets it, while 35 does not.
                        if (m_parentInstrument.VolumeControlManager.DistanceFromBottom >= 36 && m_parentInstrument.VolumeControlManager.DistanceFromBottom <= 38)
                        {
                            m_tonesWithExtraToneAtEnd[IndicatorID.VCIncrease] = true;
                        }
                    }

                    // This applies to any step size. At 40, for example, the indicator becomes
                    // unavailable, while at 38 it stays available.
                    if (m_parentInstrument.VolumeControlManager.DistanceFromBottom > 38)
                    {
                        enableVCBasedOnPosition = false;
                    }
                }
            }
 
            UpdateVCIndicator(setEnabledPositionAlso, pediatricGroup, enableVCBasedOnPosition);
        }
        #endregion
    }
}
