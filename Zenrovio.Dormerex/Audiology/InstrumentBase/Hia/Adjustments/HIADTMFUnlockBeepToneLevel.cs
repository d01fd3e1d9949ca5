/*
 * Defines the level adjustment for the DTMF unlock beep tone. On a position change it rejects
 * disabled taper positions unless syncing, writes the lock tone and voice levels when no enabled
 * SpecialFeatureBeepToneEnabled adjustment exists, and then hands over to the base class. After a
 * position change it may also copy the current average tone and speech levels into the standby and
 * reminder parameters.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using System;
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Instrument;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;

    public class HIADTMFUnlockBeepToneLevel : HIABeepTonesLevelAdjustmentBase
    {
        public HIADTMFUnlockBeepToneLevel()
        {
            m_name = "DTMFUnlockBeepToneLevel";

            this.m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.AcousticIndicatorTonesLevel_LOW;
            this.m_acousticSpeechLevelFirmwareParameter = ParamIdentifierAcoustic.AcousticSpokenLevel_LOW;
            this.m_speechLevelFirmwareParameter = ParamIdentifier.eParamID_1499;

            this.m_indicatorFrequencyAdjustmentName = "DTMFUnlockBeepToneFrequency";

            this.m_memoryTypeID = MemoryTypeID.eMemoryTypeIdAdaptiveProcessingGlobal;
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hia = (HIAInstrument)ParentInstrument;

            // Outside syncing, a position whose taper entry is disabled is refused. NewPosition is
            // reset to OldPosition, and the method returns before any parameter is written or the
            // base handler runs.
            if (!m_syncingAdjustment && !Taper.EnabledStates[e.NewPosition])
            {
                e.NewPosition = e.OldPosition;
                return;
            }

            // Lock parameters are written only when SpecialFeatureBeepToneEnabled is missing or
            // disabled.
            if (ParentInstrument.Adjustments["SpecialFeatureBeepToneEnabled"] == null ||
                (ParentInstrument.Adjustments["SpecialFeatureBeepToneEnabled"] != null && !ParentInstrument.Adjustments["SpecialFeatureBeepToneEnabled"].Enabled))
            {
                this.SetDTMFLockParameters(hia, e.NewPosition);
            }

            // The base handler runs after the lock parameters, on every accepted position.
            base.ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Set the volume and warble to match at first
        /// </summary>
        /// <param name="hiaInstrument"></param>
        /// <param name="newPosition"></param>
        protected virtual void SetDTMFLockParameters(HIAInstrument hiaInstrument, int newPosition)
        {
            // Set the volume.
            hiaInstrument.SetParamValue(m_memoryTypeID, ParamIdentifierAcoustic.eParamIdAcoustic_1317,
                0, Taper[newPosition]);

            // Limit the voice level to the maximum indicator speech level.
            ProductType currentProductType = ParentInstrument.Definition.AudiologyInstrumentConfig.ShellCode.ConvertToProductType();
            // The speech ceiling depends on the product type derived from the instrument's shell
            // code.
            double soundToMatch = hiaInstrument.MaxIndicatorSpeechLevelIn_dB(currentProductType);
            // The voice level is the tone level capped at that ceiling. A taper value of 80 with a
            // ceiling of 75 writes 75, while a taper value of 70 writes 70.
            double voiceToSet = Math.Min(Taper[newPosition], soundToMatch);

            // Set the associated voice.
            hiaInstrument.SetParamValue(m_memoryTypeID, ParamIdentifierAcoustic.eParamIdAcoustic_1320,
                0, voiceToSet);
        }

        /// <summary>
        /// Performs any special additional logic a control needs to on position change
        /// </summary>
        protected override void AdditionalPositionChangeLogic()
        {
            HIAInstrument hia = (HIAInstrument)ParentInstrument;
            // The copy happens only with ActiveTonal support and when the instrument has no
            // StandbyBeepTonesLevel adjustment.
            if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AudiologyFeature_ActiveTonal) &&
                hia.Adjustments["StandbyBeepTonesLevel"] == null)
            {
                // Copy to standby and reminder levels.
                double toneLevel = hia.IndicatorMgr.GlobalTones.CurrentAverageLevel();
                // Both averages are read from the indicator manager's global tone and speech
                // groups at the moment of the change, after the new level has been applied.
                double speechLevel = hia.IndicatorMgr.GlobalSpeech.CurrentAverageLevel();
                
                hia.SetParamValue(m_memoryTypeID, ParamIdentifierAcoustic.eParamIdAcoustic_249, 0, toneLevel);
                hia.SetParamValue(m_memoryTypeID, ParamIdentifierAcoustic.AcousticReminderLevel_LOW, 0, speechLevel);
            }
        }
    }
}
