/*
 * Special-feature indicator whose availability comes from four remote-control and phone
 * adjustments on the parent instrument, any of which may be missing. It is available only when a
 * remote or the phone/entertainment device is enabled, one of them counts as used, and the
 * special-feature setting is at position 2 or 3; the Enable position follows when requested. On
 * instruments with the WTGV2R2 feature, the wave key also depends on the special-feature position.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public class SpecialFeatureIndicator : HIAIndicator
    {
        #region Constructors

        public SpecialFeatureIndicator(IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
            : base(IndicatorID.SpecialFeature, enable, level, freq, alert)
        {
        }
        #endregion

        #region Methods

        /// <summary>Determine if the indicator should be available and the enabled position</summary>
        public override void CalculateAvailableStateAndEnabledPosition(bool setEnabledPositionAlso, PediatricGroup pediatricGroup)
        {
            CalculateIndicatorSpecialFeature(setEnabledPositionAlso);
            SyncDependentIndicators(setEnabledPositionAlso);
        }

        public override string WaveFileKey
        {
            get
            {
                if (m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SupportsWTGV2R2Changes))
                {
                    // The null-conditional gives null when the adjustment is missing, and null
                    // never equals 3, so a missing adjustment falls back to the audio-stream
                    // sound; only position 3 picks the noise-control sound.
                    var position = m_parentInstrument.Adjustments["RemoteControlSpecialFeature"]?.Position;

                    return position == 3
                        ? "EnableNoiseControl_Warble_v2"
                        : "EnableAudioStream_Warble_v2";
                }

                return base.WaveFileKey;
            }
        }
        #endregion

        #region HelperMethods

        /// <summary>Determine if the indicator is active and the enabled position for SpecialFeature</summary>
        /// <param name="setEnabledPositionAlso">Determine if the enabled position is to be determined also</param>
        private void CalculateIndicatorSpecialFeature(bool setEnabledPositionAlso)
        {
            // Each lookup may return null, and every test below treats a missing adjustment as not
            // set rather than throwing.
            IInstrumentAdjustment remoteControlSpecialFeature = m_parentInstrument.Adjustments["RemoteControlSpecialFeature"];
            IInstrumentAdjustment cellPhoneEntertainmentDeviceEnable = m_parentInstrument.Adjustments["CellPhoneEntertainmentDeviceEnabled"];
            IInstrumentAdjustment remoteControlType = m_parentInstrument.Adjustments["RemoteControlType"];
            IInstrumentAdjustment remoteControlEnabled = m_parentInstrument.Adjustments["RemoteControlEnabled"];

            bool remoteControlOrPhoneUsed = (remoteControlType != null && remoteControlType.Position == 0) ||
                                            (cellPhoneEntertainmentDeviceEnable != null && cellPhoneEntertainmentDeviceEnable.Position == 1);

            bool t2AndNoiseSettable = remoteControlSpecialFeature != null &&
                                      (remoteControlSpecialFeature.Position == 2 || remoteControlSpecialFeature.Position == 3);


            // Example: RemoteControlEnabled 1, RemoteControlType 1, no phone device and special
            // feature 3 pass this gate but fail remoteControlOrPhoneUsed, so the indicator is
            // unavailable; with the phone device at 1 instead, only the special-feature position 2
            // or 3 still has to hold.
            if (
                (remoteControlEnabled != null && remoteControlEnabled.Position == 1)
                ||
                (cellPhoneEntertainmentDeviceEnable != null && cellPhoneEntertainmentDeviceEnable.Position == 1)
                )
            {
                if (remoteControlOrPhoneUsed && t2AndNoiseSettable)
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
