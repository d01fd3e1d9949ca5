/*
 * Handles the programmed volume control indicator. It is available whenever some control can move
 * the VC, with Enable defaulting On for Geriatric and Off otherwise, and it is unavailable with
 * Enable Off when none can. It does not go through UpdateVCIndicator, so linked sides alone never
 * make it available. It also decides whether the tone gets an extra tone at either end of the
 * range.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public class VolumeControlProgrammedIndicator : VolumeControlIndicatorBase
    {
        public VolumeControlProgrammedIndicator(IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(IndicatorID.VCProgrammed, enable, level, freq, alert) { }

        #region Calculations

        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            CalculateIndicatorVCProgrammed(setEnabledPositionAlso, pediatricGroup);
            SyncDependentIndicators(setEnabledPositionAlso);
        }

        protected virtual void CalculateIndicatorVCProgrammed(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            // The flag is cleared first so that it stays false on every path that does not set it
            // below, including the unavailable branch.
            m_tonesWithExtraToneAtEnd[IndicatorID.VCProgrammed] = false;
 
            if (AtLeastOneAdjustmentIsEnabledToMoveTheVC())
            {
                bool enableProgrammedTone = true;
 
                // Old T2 of T1 VC RM
                if (m_parentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.T1))
                {
                    // If VC set to any level of increase or decrease default volume constraint is not
                    if (m_parentInstrument.VolumeControlManager.IsAnyVolumeControlEnabled ||
                     m_parentInstrument.UserControlManager.IsOnDeviceVolumeControlEnabled)
                    {
                        enableProgrammedTone = false;
                    }
                }

                // The extra tone is added only at distance 0 or 40. For example, a non-T1
                // instrument at 40 without ProgrammedToneLogic gets it, but the same instrument at
                // 20, or one with ProgrammedToneLogic, does not.
                if ((m_parentInstrument.VolumeControlManager.DistanceFromBottom == 0  ||
                    m_parentInstrument.VolumeControlManager.DistanceFromBottom == 40) && 
                    enableProgrammedTone &&
                    !(m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.ProgrammedToneLogic))
                    )            
                {
                    m_tonesWithExtraToneAtEnd[IndicatorID.VCProgrammed] = true;
                }
 
                SetIsIndicatorAvailableProperty(true);
 
                if (pediatricGroup == PediatricGroup.Geriatric)
                {
                    if (setEnabledPositionAlso)
                    {
                        Enable.Position = (int)AdjustmentOption.On;
                    }
                }
                else
                {
                    if (setEnabledPositionAlso)
                    {
                        Enable.Position = (int)AdjustmentOption.Off;
                    }
                }
            }
            else
            {
                SetIsIndicatorAvailableProperty(false);
 
                if (setEnabledPositionAlso)
                {
                    Enable.Position = (int)AdjustmentOption.Off;
                }
            }
        }
        #endregion
    }
}
