using System;
using System.Collections.Generic;
using System.Linq;

using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;
using Zenrovio.Dormerex.Engineering.Instrument;



namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Adjust SpecialFeatureBeepToneLevel
    /// </summary>
    public class HIASpecialFeatureUnlockBeepToneLevel : HIABeepTonesLevelAdjustmentBase, ICrosBiCrosAdjustment
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HIASpecialFeatureUnlockBeepToneLevel()
        {
            // The name matches the normal special feature level, not the class name, so the
            // partner adjustments can find it.
            m_name = "SpecialFeatureBeepToneLevel";
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.SpecialToneLevelMono;
            m_acousticSpeechLevelFirmwareParameter = ParamIdentifierAcoustic.SpecialTonesSpeechLevelMono;
            m_speechLevelFirmwareParameter = ParamIdentifier.SpecialTonesSpeechLevelMono;
            m_indicatorFrequencyAdjustmentName = "SpecialFeatureBeepToneFrequency";
            m_memoryTypeID = MemoryTypeID.SignalProcessing;
        }

        /// <summary>
        /// Changes things that affect myself
        /// </summary>
        /// <param name="e">The information provided in the event</param>
        /// <remarks>
        /// Responsible for changing parameters whose values are determined by this adjustment
        /// </remarks>
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hiaInstrument = (HIAInstrument) this.ParentInstrument;

            // Disabled taper positions are refused outside a sync, and the position reverts with
            // nothing written; during a sync the firmware value is accepted as it is.
            if(!m_syncingAdjustment && !this.Taper.EnabledStates[e.NewPosition])
            {
                // this position is disabled on the taper, so leave it at the old position
                e.NewPosition = e.OldPosition;
                return;
            }

            // The lock speech levels are written before the base class writes this adjustment's
            // own level parameters.
            this.SetDTMFLockParameters(hiaInstrument, e.NewPosition);

            base.ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Sets DTMF lock parameters
        /// </summary>
        /// <param name="hiaInstrument">The instrument</param>
        /// <param name="newPosition">The new position</param>
        protected virtual void SetDTMFLockParameters(HIAInstrument hiaInstrument, int newPosition)
        {
            // The mono level takes the raw slider value, while the stereo level below is capped at
            // the product's maximum speech level.
            hiaInstrument.SetParamValue(this.m_memoryTypeID, ParamIdentifierAcoustic.DTMFLockSpeechLevelMono, 0, this.Taper[newPosition]);
            ProductType productType = this.ParentInstrument.Definition.AudiologyInstrumentConfig.ShellCode.ConvertToProductType();
            //maximum allowed level 
            double maxTellTaleSpeechlevel = hiaInstrument.MaxIndicatorSpeechLevelIn_dB(productType);
            //min between slider, max level
            double speechLevel = Math.Min(this.Taper[newPosition], maxTellTaleSpeechlevel);
            // Example: a slider of 80 with a product maximum of 75 writes 75 here and 80 to the
            // mono level.
            hiaInstrument.SetParamValue(this.m_memoryTypeID, ParamIdentifierAcoustic.DTMFLockSpeechLevelStereo, 0, speechLevel);
        }

        /// <summary>
        /// Additional logic that needs to be performed when the position is changed
        /// </summary>
        protected override void AdditionalPositionChangeLogic()
        {
            // When there is no standby level adjustment, the standby levels follow the global tone
            // and speech averages.
            if (this.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SpeechNamesAtInstrument) && ((this.ParentInstrument as HIAInstrument).Adjustments["StandbyBeepTonesLevel"] == null))
            {
                (this.ParentInstrument as HIAInstrument).SetParamValue(m_memoryTypeID, ParamIdentifierAcoustic.StandbyToneLevel, 0,
                    (this.ParentInstrument as HIAInstrument).IndicatorMgr.GlobalTones.CurrentAverageLevel());
                (this.ParentInstrument as HIAInstrument).SetParamValue(m_memoryTypeID, ParamIdentifierAcoustic.StandbyToneSpeechLevel, 0,
                    (this.ParentInstrument as HIAInstrument).IndicatorMgr.GlobalSpeech.CurrentAverageLevel());
            }
        }

        /// <summary>
        /// Gets the supported cros bi-cros device types
        /// </summary>
        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            get { return new CrosBiCrosDeviceType[] { CrosBiCrosDeviceType.Cros, CrosBiCrosDeviceType.BiCros }; }
        }
    }
}
