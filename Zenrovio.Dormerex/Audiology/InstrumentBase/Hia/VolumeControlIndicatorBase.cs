/*
 * Shared base for the volume control indicators. Subclasses compute whether the current volume
 * position allows the tone and pass that into UpdateVCIndicator, which settles availability and
 * the default Enable position. The two helper predicates read feature support and volume or user
 * control state from the parent instrument.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public abstract class VolumeControlIndicatorBase : HIAIndicator
    {
        protected VolumeControlIndicatorBase(IndicatorID id, IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(id, enable, level, freq, alert)
        {
        }
        #region Shared Calulations

        /// <summary>
        /// The indicator is available, with Enable On for Geriatric and Off otherwise, when a
        /// control that moves the VC is enabled or when sides are linked for ear-to-ear volume
        /// control; both branches act the same. If the position check failed, or neither condition
        /// holds, it is unavailable with Enable Off. Enable is written only when
        /// setEnabledPositionAlso is true.
        /// </summary>
        protected void UpdateVCIndicator(bool setEnabledPositionAlso, PediatricGroup pediatricGroup, bool enableVCBasedOnPosition)
        {
            // The non-short-circuit & means AtLeastOneAdjustmentIsEnabledToMoveTheVC is called
            // even when enableVCBasedOnPosition is false.
            if (AtLeastOneAdjustmentIsEnabledToMoveTheVC() & enableVCBasedOnPosition)
            {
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
            else if (m_parentInstrument.UserControlManager.SidesLinkedForE2EVolumeControl & enableVCBasedOnPosition)
            {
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

        /// <summary>
        /// Returns true when the definition supports T2CapSwitch or Allow7PositionIn2dBSteps, but
        /// never for an instrument that functions like DRVC.
        /// </summary>
        protected bool IsVCCapSwitchOrAllow7PositionIn2dBSteps()
        {
            return (m_parentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.T2CapSwitch) ||
                    m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.Allow7PositionIn2dBSteps))
                    && !(m_parentInstrument.FunctionsLikeDRVC);
        }
        
        protected bool AtLeastOneAdjustmentIsEnabledToMoveTheVC()
        {
            return m_parentInstrument.VolumeControlManager.IsAnyVolumeControlEnabledThatTriggersIndicators ||
                   m_parentInstrument.UserControlManager.IsOnDeviceVolumeControlEnabled;
        }

        #endregion
    }
}
