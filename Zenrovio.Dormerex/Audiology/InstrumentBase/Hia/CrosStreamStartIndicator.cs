/*
 * Models the indicator for the start of a CROS stream. It is available only when some memory of
 * the parent instrument has a CrosBiCrosMode adjustment above position 0, and on request it also
 * switches Enable On or Off to match. Dependent indicators are synced only after availability is
 * set. The tone key it exposes depends on whether the instrument definition supports
 * ProgrammedToneLogic.
 */
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public class CrosStreamStartIndicator : HIAIndicator
    {
        #region Constructor

        public CrosStreamStartIndicator(IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(IndicatorID.CrosStreamStart, enable, level, freq, alert) { }

        #endregion

        #region Calculations

        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            CalculateCrosStreamStartIndicatorIsAvailable(setEnabledPositionAlso);
            SyncDependentIndicators(setEnabledPositionAlso);
        }
 
        private void CalculateCrosStreamStartIndicatorIsAvailable(bool setEnabledPositionAlso)
        {
            // The indexer result is checked for null before Position is read, so a memory without
            // the adjustment counts as off. With no memories at all, Any returns false and the
            // indicator is unavailable.
            bool available = m_parentInstrument.Memories.Any(memory => memory.Adjustments["CrosBiCrosMode"] != null && memory.Adjustments["CrosBiCrosMode"].Position > 0);
            SetIsIndicatorAvailableProperty(available);

            if (setEnabledPositionAlso)
            {
                Enable.Position = available ? (int)AdjustmentOption.On : (int)AdjustmentOption.Off;
            }
        }

        public override string WaveFileKey
        {
            get
            {
                if (m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.ProgrammedToneLogic))
                {
                    return "StartXstrm_Warble_v2";
                }
                return "StartXStrm";
            }
        }
        #endregion
    }
}
