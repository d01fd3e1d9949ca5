/*
 * T2-wake indicator that is available when either the DTMF volume-control adjustment or the DTMF
 * remote-programming adjustment exists and sits at the Enabled position, with the Enable position
 * following when requested. It is marked to prevent manual changes at construction, and on WTGV2R2
 * instruments its wave key is the DTMF-unlock sound instead of the base-class key.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public class T2WakeIndicator : HIAIndicator
    {
        #region Constructors

        public T2WakeIndicator(IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(IndicatorID.T2Wake, enable, level, freq, alert)
        {
            // Set once here; nothing in this class clears it, so every instance carries it from
            // construction.
            PreventManualChanges = true;
        }

        #endregion
        #region Methods

        /// <summary>Determine if the indicator should be available and the enabled position</summary>
        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            CalculateIndicatorT2Wake(setEnabledPositionAlso);
            SyncDependentIndicators(setEnabledPositionAlso);
        }

        public override string WaveFileKey
        {
            get
            {
                // Without the feature, the key comes from HIAIndicator, which builds a voice or
                // tone key from the ID and Frequency.
                return m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SupportsWTGV2R2Changes)
                    ? "DtmfUnlock_Warble_v2"
                    : base.WaveFileKey;
            }
        }

        #endregion

        #region HelperMethods

        /// <summary>Determine if the indicator is active and the enabled position for T2Wake</summary>
        /// <param name="setEnabledPositionAlso">Determine if the enabled position is to be determined also</param>
        private void CalculateIndicatorT2Wake(bool setEnabledPositionAlso)
        {
            // Either DTMF adjustment is enough on its own; a missing adjustment counts as not
            // enabled rather than throwing.
            if ((m_parentInstrument.Adjustments["DTMFVolumeControlEnabled"] != null && m_parentInstrument.Adjustments["DTMFVolumeControlEnabled"].Position == (int)HIAEnableAdjustment.Enabled) ||
                (m_parentInstrument.Adjustments["DTMFRemoteProgrammingEnable"] != null && m_parentInstrument.Adjustments["DTMFRemoteProgrammingEnable"].Position == (int)HIAEnableAdjustment.Enabled))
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
                if (setEnabledPositionAlso)
                {
                    //Set the position always to 0, because the indictor is inactive
                    Enable.Position = (int)HIAEnableAdjustment.Disabled;
                }
            }
        }
        #endregion
    }
}
