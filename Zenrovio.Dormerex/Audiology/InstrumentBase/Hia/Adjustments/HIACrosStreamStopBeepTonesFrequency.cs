/*
 * The frequency adjustment for CROS stream-stop beep tones, set up like the stream-start one but
 * with the stop firmware parameters and level name. Frequencies are off and no position is voice.
 * When the parent is set, it loads the taper and fills the performance strings once. It enables
 * itself only for a taper with more than one position and marks every position as non-voice.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIACrosStreamStopBeepTonesFrequency : HIABeepTonesFrequencyAdjustmentBase, ICrosBiCrosAdjustment
    {
        #region Constructor
        public HIACrosStreamStopBeepTonesFrequency()
        {
            m_name = "CrosStreamStopBeepTonesFrequency";
            m_frequencyFirmwareParameter = ParamIdentifier.CrosStreamStopTestBeepsFreqIndex;
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.CrosStreamStopTestBeepsLevel;
            m_asToneParameter = ParamIdentifier.CrosStreamStopTestBeepsAsTone;
            m_speechIndexParameter = ParamIdentifier.CrosStreamStopTestBeepsSpchIndex;
            m_speechLevelParameter = ParamIdentifierAcoustic.CrosStreamStopTestBeepsSpchLevel;
            // This must equal the m_name of HIACrosStreamStopBeepTonesLevel for the level
            // adjustment to be found.
            m_indicatorLevelAdjustmentName = "CrosStreamStopBeepTonesLevel";
            m_adjustmentSupportsFrequencies = false;
            // The list is empty until OnParentSet adds one entry per taper position.
            m_positionsForVoice = new List<bool>() { };

            m_memoryTypeID = MemoryTypeID.Cros;
        }
        #endregion
        #region AdjustmentBase Members
        /// <summary>
        ///   Called when the parent object is set.  Sets the taper and positions based on ParentInstrument.Generation
        /// </summary>
        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)((IAdjustmentBase)this).ParentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            string sexString = AudiologyTranslator.GetString(AudiologyStringKeys.SexLabel);
            m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, new[] { sexString }, Taper);
            // The shown string starts at position 0's entry, and the filled flag stops a rebuild
            // later.
            m_performanceString = m_performanceStringList[0];
            m_performanceListFilled = true;

            // A taper with a single position leaves nothing to choose, so the adjustment is
            // disabled.
            SetEnabled(Taper.Count > 1);

            // Clearing first keeps exactly one false flag per taper position even if the parent is
            // set again; the assert checks this.
            m_positionsForVoice.Clear();
            for (int i = 0; i < Taper.Count; i++)
            {
                m_positionsForVoice.Add(false);
            }

            Debug.Assert(Taper.Count == m_positionsForVoice.Count);
        }
        #region ICrosBiCrosAdjustment Members
        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            get { return new[] { CrosBiCrosDeviceType.Receiver }; }
        }
        public virtual int[] GetWarbleToneFrequencies() // Corresponding tapers for cros and bicros receivers use same frequencies
        {
            // The stop list has two entries, while the start list has three. A new array is
            // returned on each call.
            int[] warbleToneFrequencies = new[] { 500, 1000 };
            return warbleToneFrequencies;
        }
        #endregion ICrosBiCrosAdjustment Members-----------------------------------
        #endregion // AdjustmentBase Members
    }
}
