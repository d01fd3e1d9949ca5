/*
 * Reminder indicator whose availability follows the ReminderDateInterval adjustment: it is
 * available only when that adjustment exists and its position is non-zero. When the caller asks
 * for it, the Enable position is set to match, and SyncDependentIndicators then receives the same
 * flag.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public class ReminderIndicator : HIAIndicator
    {
        #region Constructors

        public ReminderIndicator(IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(IndicatorID.Reminder, enable, level, freq, alert)
        {
        }
        #endregion

        #region Methods

        /// <summary>Determine if the indicator should be available and the enabled position</summary>
        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            CalculateIndicatorReminder(setEnabledPositionAlso);
            SyncDependentIndicators(setEnabledPositionAlso);
        }

        #endregion

        #region HelperMethods

        /// <summary>Determine if the indicator is active and the enabled position for Reminder</summary>
        /// <param name="setEnabledPositionAlso">Determine if the enabled position is to be determined also</param>
        private void CalculateIndicatorReminder(bool setEnabledPositionAlso)
        {
            // A missing ReminderDateInterval adjustment and position 0 are treated alike, and both
            // leave the indicator unavailable.
            bool active = false;
            if ((m_parentInstrument.Adjustments["ReminderDateInterval"] != null) && (m_parentInstrument.Adjustments["ReminderDateInterval"].Position != 0))
            {
                active = true;
            }

            if (active)
            {
                SetIsIndicatorAvailableProperty(true);
                if (setEnabledPositionAlso)
                {
                    Enable.Position = (int)HIAEnableAdjustment.Enabled;
                }
            }
            else
            {
                SetIsIndicatorAvailableProperty(false);
                // Enable is written only on request, so with false only availability changes and
                // the current Enable position is kept.
                if (setEnabledPositionAlso)
                {
                    Enable.Position = (int)HIAEnableAdjustment.Disabled;
                }
            }
        }
        #endregion
    }
}
