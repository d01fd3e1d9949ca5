/*
 * Keeps the volume-control beep tones of Tatra instruments in step with the instrument's other
 * volume-control settings. The frequency adjustment picks its taper once attached to an
 * instrument. On each position change it copies the hybrid manual level and the volume-control
 * channel index from tuning memory into the tone level and tone generator index parameters for
 * each side, channel and band. The level adjustment repeats the level copying when the beep level
 * moves. The left-side writes are skipped when the instrument has a PhysicalVolumeControl
 * adjustment, and the DTMF writes when it has a DTMFUnlockBeepToneLevel adjustment, found by name
 * in its adjustment collection.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// The firmware parameters are fixed in the constructor. The sine-generator and unique-tone
    /// enable values start at 0 and are raised to 1 in OnParentSet only when the instrument
    /// definition lists the matching feature.
    /// </summary>
    public class TatraVolumeControlBeepTonesFrequencyAdjustment : HIAVolumeControlBeepTonesFrequencyAdjustment
    {
        #region Constructors
        public TatraVolumeControlBeepTonesFrequencyAdjustment()
        {
            m_chanIndexFirmwareParameter    = Engineering.Firmware.ParamIdentifier.VolumeControlChanIndex;
            m_sineGeneratorEnableFirmwareParameter = Engineering.Firmware.ParamIdentifier.SineGeneratorEnableVC;
            m_uniqueToneEnableFirmwareParameter = Engineering.Firmware.ParamIdentifier.UniqueToneEnableVC;
            m_asToneParameter               = Engineering.Firmware.ParamIdentifier.audTone1GenIdxV;
            m_sineGenEnable                 = 0;
            m_uniqueEnable                  = 0;
        }
        #endregion

        #region Event Overriding
        /// <summary>
        /// Chooses the taper once the parent instrument is known. Without a CapSwitchVolumeControl
        /// adjustment the base class builds it. With one, a taper keyed by the name plus
        /// "_WarbleOnly" is used, labelled only as warble tone and with no position marked for
        /// voice.
        /// </summary>
        protected override void OnParentSet()
        {
            HIAInstrument instrument = (HIAInstrument)m_parentInstrument;
            if (instrument.Adjustments["CapSwitchVolumeControl"] == null)
            {
                base.OnParentSet();
            }
            else
            {
                m_positionsForVoice = new List <bool>();
                m_adjustmentSupportsFrequencies = false;

                m_taper = ( (HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name + "_WarbleOnly");
                m_performanceStringList = ( (HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name + "_WarbleOnly",
                    new string[] { AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIABeepTonesFrequencyAdjustmentBase_WarbleTone) }, Taper);
                // The first string becomes the shown text, so the filled list must hold at least
                // one entry.
                m_performanceString = (string)m_performanceStringList.GetValue(0);
                m_performanceListFilled = true;
                // A one-position taper leaves nothing to choose and disables the adjustment; two
                // or more positions enable it.
                SetEnabled(Taper.Count > 1);
                
                // Cleared before refilling so the list length always equals the taper size: a
                // 3-position taper ends as [false, false, false].
                m_positionsForVoice.Clear();
                for (int i = 0; i < Taper.Count; i++)
                {
                    m_positionsForVoice.Add(false);
                }
            }
            // These feature checks run after either branch. Nothing in this class sets the flags
            // back to 0.
            if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.TBCBC_UNIQUE))
            {
                m_uniqueEnable = 1;
            }
            
            if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.TBCBC_SINEWAVE))
            {
                m_sineGenEnable = 1;
            }
        }

        /// <summary>
        /// Runs with a position change and pushes derived values into tuning memory. Each source is
        /// read at index 0 and written unchanged to several targets, so all of them end up equal to
        /// their source.
        /// </summary>
        protected override void ChangeThingsThatAffectMyself_AdditionalParameters(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            double lhLevel, toneIndex;
            HIAInstrument currentInstrument = (HIAInstrument)m_parentInstrument;
            // The copied levels, tone indexes and cap-switch setup below apply only when the
            // instrument has no PhysicalVolumeControl adjustment.
            if (currentInstrument.Adjustments["PhysicalVolumeControl"] == null)
            {
                // The hybrid manual level feeds the left tone output, the first left tone and the
                // left decrease, increase and limit beep levels. A manual level of -10 sets all
                // five to -10.
                lhLevel = currentInstrument.GetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.HybridVCLManualLevel, 0);
                currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.audToneOutDB_L, lhLevel);
                currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.LhTone1Level, lhLevel);
                currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.VCDecreaseBeepTonesLevelLH, lhLevel);
                currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.VCIncreaseBeepTonesLevelLH, lhLevel);
                currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.VCLimitBeepTonesLevelLH, lhLevel);

                // The volume-control channel index becomes the generator index of tone 1 on each
                // side, and of tone 2 for both channels and for each side.
                toneIndex = currentInstrument.GetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.VolumeControlChanIndex, 0);
                currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.audTone1GenIdx_L, toneIndex);
                currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.audTone1GenIdx_R, toneIndex);
                currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.audTone2GenIdx_BothChannels, toneIndex);
                currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.audTone2GenIdx_LH, toneIndex);
                currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.audTone2GenIdx_RH, toneIndex);

                // Minimum and maximum period of tone 1 are both 1, so its period range collapses
                // to a single value.
                currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.audTone1PeriodMinMS, 1);
                currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.audTone1PeriodMaxMS, 1);
                
                // The same TBCBC_UNIQUE check is used again below to choose between the fixed
                // cap-switch setup and the shared helper.
                if (currentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.TBCBC_UNIQUE)) 
                    currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.VC_UNIQUE_tones_active, 6);
                else
                    currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.VC_UNIQUE_tones_active, 5);


                // The cap-switch parameters are fixed here only when there is no
                // CapSwitchVolumeControl adjustment and TBCBC_UNIQUE is unsupported. Every other
                // case goes to CommonAdjustmentFunctions.SetCapSwitchVCToneIndex.
                if (currentInstrument.Adjustments["CapSwitchVolumeControl"] == null
                    && !currentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.TBCBC_UNIQUE))
                {

                    // Only the left side is enabled, with its increase and decrease beeps on and
                    // its limit beep off. The right side and both channel-tone enables are off,
                    // while both sides get channel tone index 4.
                    currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.CapSwichVC_ChannelToneEnableLH, 0);
                    currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.CapSwichVC_EnableLH, 1);
                    currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.CapSwichVC_ChannelToneEnableRH, 0);
                    currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.CapSwichVC_EnableRH, 0);
                    
                    currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.CapSwichVC_IncBeepEnableLH, 1);
                    currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.CapSwichVC_DecBeepEnableLH, 1);
                    currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.CapSwichVC_LimBeepEnableLH, 0);
                    currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.CapSwichVC_IncBeepEnableRH, 0);
                    currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.CapSwichVC_ChannelToneIndexLH, 4);
                    currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.CapSwichVC_DecBeepEnableRH, 0);

                    currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.CapSwichVC_LimBeepEnableRH, 0);
                    currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.CapSwichVC_ChannelToneIndexRH, 4);
                    
                    // The level is read again through the acoustic identifier and written through
                    // the overload taking index 0, for the first left tone and the three left beep
                    // levels of that identifier family.
                    lhLevel = currentInstrument.GetParamValue(MemoryTypeID.Tuning, Engineering.Instrument.ParamIdentifierAcoustic.HybridVCLManualLevel, 0);
                    currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Instrument.ParamIdentifierAcoustic.LhTone1Level, 0, lhLevel);
                    currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Instrument.ParamIdentifierAcoustic.VCDecreaseBeepTonesLevelLH, 0, lhLevel);
                    currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Instrument.ParamIdentifierAcoustic.VCIncreaseBeepTonesLevelLH, 0, lhLevel);
                    currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Instrument.ParamIdentifierAcoustic.VCLimitBeepTonesLevelLH, 0, lhLevel);

                }
                else
                {
                    CommonAdjustmentFunctions.SetCapSwitchVCToneIndex(currentInstrument);
                }
            }

            // This check is independent of the block above. DTMF levels are therefore copied even
            // when a PhysicalVolumeControl adjustment exists, unless the instrument has its own
            // DTMFUnlockBeepToneLevel adjustment.
            if (m_parentInstrument.Adjustments["DTMFUnlockBeepToneLevel"] == null)
            {
                lhLevel = currentInstrument.GetParamValue(MemoryTypeID.Tuning, Engineering.Instrument.ParamIdentifierAcoustic.HybridVCLManualLevel, 0);
                currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Instrument.ParamIdentifierAcoustic.audTone1Level_DTMF_Unlocked, 0, lhLevel);

                // The low-band level is written only when the instrument defines that parameter,
                // shown by a non-null definition at index 0.
                if (currentInstrument.GetParamDefinition(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.audTone1Level_LoBand, 0) != null)
                {
                    //new for HC and C
                    currentInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Instrument.ParamIdentifierAcoustic.audTone1Level_LoBand, 0, lhLevel);
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// After a position change, its extra step sets the left beep levels and the DTMF levels equal
    /// to the hybrid manual level, matching the frequency adjustment.
    /// </summary>
    public class TatraVolumeControlBeepTonesLevelAdjustment : HIAVolumeControlBeepTonesLevelAdjustment
    {
        #region Constructors
        public TatraVolumeControlBeepTonesLevelAdjustment()
        {
        }
        #endregion

        #region Overriden Functions
        /// <summary>
        /// The manual level is read once, before both checks, and reused for every write. The two
        /// checks are independent, so either group, both or neither may run.
        /// </summary>
        protected override void AdditionalPositionChangeLogic()
        {
            HIAInstrument hiaInstrument = ( (HIAInstrument)m_parentInstrument);
            double lhLevel = hiaInstrument.GetParamValue(MemoryTypeID.Tuning, Engineering.Instrument.ParamIdentifierAcoustic.HybridVCLManualLevel, 0);
            
            if (hiaInstrument.Adjustments["PhysicalVolumeControl"] == null)
            {
                hiaInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Instrument.ParamIdentifierAcoustic.LhTone1Level, 0, lhLevel);
                hiaInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Instrument.ParamIdentifierAcoustic.VCDecreaseBeepTonesLevelLH, 0, lhLevel);
                hiaInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Instrument.ParamIdentifierAcoustic.VCIncreaseBeepTonesLevelLH, 0, lhLevel);
                hiaInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Instrument.ParamIdentifierAcoustic.VCLimitBeepTonesLevelLH, 0, lhLevel);
            }
            if(m_parentInstrument.Adjustments["DTMFUnlockBeepToneLevel"] == null)
            {
                hiaInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Instrument.ParamIdentifierAcoustic.audTone1Level_DTMF_Unlocked, 0, lhLevel);

                // The low-band level gets the same value, but only on instruments whose tuning
                // memory defines that parameter.
                if (hiaInstrument.GetParamDefinition(MemoryTypeID.Tuning, Engineering.Firmware.ParamIdentifier.audTone1Level_LoBand, 0) != null)
                {
                    //new for HC and C
                    hiaInstrument.SetParamValue(MemoryTypeID.Tuning, Engineering.Instrument.ParamIdentifierAcoustic.audTone1Level_LoBand, 0, lhLevel);
                }
            }
        }
        #endregion
    }
}
