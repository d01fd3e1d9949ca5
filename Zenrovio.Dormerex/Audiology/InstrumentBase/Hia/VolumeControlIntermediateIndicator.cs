/*
 * Works out whether the intermediate-volume tone is offered and its default on/off state. The
 * extra-end-tone flag is set, then UpdateVCIndicator receives a position value that is always
 * true. Only a control able to move the volume, or sides linked for E2E volume control, together
 * with the pediatric group, decide the result. Dependent indicators sync afterwards.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
 
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Indicator for the tone on intermediate volume steps. It is never limited by position.
    /// </summary>
    public class VolumeControlIntermediateIndicator : VolumeControlIndicatorBase
    {
        #region Constructor

        public VolumeControlIntermediateIndicator(IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(IndicatorID.VCIntermediate, enable, level, freq, alert) { }

        #endregion

        #region Calculations

        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            // Calculated before SyncDependentIndicators so the dependents read this pass's
            // availability.
            CalculateIndicatorVCIntermediate(setEnabledPositionAlso, pediatricGroup);
            SyncDependentIndicators(setEnabledPositionAlso);
        }
 
        private void CalculateIndicatorVCIntermediate(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            const bool enableVCBasedOnPosition = true;
 
            // The intermediate tone always carries the extra end tone.
            m_tonesWithExtraToneAtEnd[IndicatorID.VCIntermediate] = true;
 
            UpdateVCIndicator(setEnabledPositionAlso, pediatricGroup, enableVCBasedOnPosition);
        }
        #endregion
    }
}
