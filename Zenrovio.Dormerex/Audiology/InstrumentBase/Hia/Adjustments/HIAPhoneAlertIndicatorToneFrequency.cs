/*
 * Sets up the phone-ringer indicator selector. The constructor wires the ringer as-tone flag,
 * frequency, speech index and level parameters in current memory. OnParentSet loads the taper,
 * fills one label per position, sets the enabled state and resets the voice flags. The CROS/BiCROS
 * property limits where the adjustment applies, and GetWarbleToneFrequencies supplies a fixed
 * list.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Phone ringer tone selector in tone/voice mode, never frequency mode, for None and BiCROS
    /// devices only.
    /// </summary>
    public class HIAPhoneAlertIndicatorToneFrequency : HIABeepTonesFrequencyAdjustmentBase, ICrosBiCrosAdjustment
    {
        public HIAPhoneAlertIndicatorToneFrequency()
        {
            m_name = "PhoneAlertIndicatorToneFrequency";
            m_frequencyFirmwareParameter = ParamIdentifier.HINTNOTICESTLTODTPHONERINGERBEEPFREQ;
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.HINTNOTICESTLTODTPHONERINGERBEEPGAINDB;
            m_asToneParameter = ParamIdentifier.HINTNOTICESTLTODTPHONERINGERBEEPNOTABLE;
            m_speechIndexParameter = ParamIdentifier.HINTNOTICESTLTODTPHONERINGERBEEPSPEAKINGPHRASELIBRARYINDEX;
            m_speechLevelParameter = ParamIdentifierAcoustic.HINTNOTICESTLTODTPHONERINGERBEEPSPEAKINGPHRASEPEAKGAINDB;
            m_indicatorLevelAdjustmentName = "PhoneAlertIndicatorToneLevel";
            // The memory-change selector clears this flag only in UpdateTaper, once phrases exist.
            // This one starts with it cleared.
            m_adjustmentSupportsFrequencies = false;
            m_positionsForVoice = new List<bool>();
            m_memoryTypeID = MemoryTypeID.CURRENTMEMORY;
        }

        protected override void OnParentSet()
        {
            // The taper is loaded first because the label fill below takes Taper as input.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            // Every position gets the translated "not applicable" label, and the initial
            // performance string is entry 0.
            m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, new string[] { AudiologyTranslator.GetString(AudiologyStringKeys.NOTAPPLICABLE) }, Taper);
            // Reading element 0 assumes the filled list is not empty.
            m_performanceString = (string)m_performanceStringList.GetValue(0);
            m_performanceListFilled = true;
            // A one-position taper disables the slider.
            SetEnabled(Taper.Count > 1);

            // Adds one false flag per taper entry, and no NA voice entry is appended here. For
            // example, a three-entry taper gives three false flags.
            m_positionsForVoice.Clear();
            for (int i = 0; i < Taper.Count; i++)
            {
                m_positionsForVoice.Add(false);
            }
        }

        #region ICrosBiCrosAdjustment Members

        /// <summary>
        /// A new array is built on each read, so callers cannot change the stored set.
        /// </summary>
        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            get { return new CrosBiCrosDeviceType[] { CrosBiCrosDeviceType.None, CrosBiCrosDeviceType.BiCros }; }
        }

        #endregion

        /// <summary>
        /// Fixed warble frequencies. Subclasses may override them.
        /// </summary>
        public virtual Int32[] GetWarbleToneFrequencies()
        {
            // A new array is allocated on each call, so a caller that edits it does not affect
            // later results.
            return new int[] {500,800,1000};
        }
    }
}
