using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Adjust ShutdownToneFrequency
    /// </summary>
    public class HIAShutdownToneFrequency : HIABeepTonesFrequencyAdjustmentBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HIAShutdownToneFrequency()
        {
            m_name = "ShutdownToneFrequency";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ShutdownToneFrequencyToolTipTemplate);

            m_frequencyFirmwareParameter = ParamIdentifier.ShutdownToneFrequency;
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.ShutdownToneLevelMono;
            m_asToneParameter = ParamIdentifier.ShutdownToneIsSpeech;
            m_speechIndexParameter = ParamIdentifier.ShutdownTonePhraseIndex;
            m_speechLevelParameter = ParamIdentifierAcoustic.ShutdownToneSpeechLevelMono;
            m_indicatorLevelAdjustmentName = "ShutdownToneLevel";
            m_defaultFrequencyPosition = 3;
            m_positionsForVoice = new List<bool>();
        }

        /// <summary>
        /// Function called after the parent object (parent instrument) is set
        /// </summary>
        protected override void OnParentSet()
        {
            // ROXO Audiologue15M C_MATRIX_X06_40000004 and above support the Shut Down Frequency
            double backCompatibilityVersion = ((EngineeringInstrument)(HIAInstrument)m_parentInstrument).GetParamValue(MemoryTypeID.Memory2, ParamIdentifier.CMinorVersion, 0);
            // Only this firmware family picks between frequency parameters; every other family
            // keeps the default and reports no shutdown frequency support.
            if (m_parentInstrument.Definition.AudiologyInstrumentConfig.Firmware == Definition.Firmware.Crossbow)
            {
                if (((EngineeringInstrument)(HIAInstrument)m_parentInstrument).FirmwareData.FirmwareConfig.FirmwareID == 1)
                {
                    // A version of 0 is treated like a new enough one, so an instrument that
                    // reports no version still gets the indexed parameter.
                    if (backCompatibilityVersion >= 1.29 || backCompatibilityVersion == 0) // correct data received hardware version 1.29 and firmware C_MATRIX_X06 vs C_MATRIX_E43
                    {
                        // When this branch is not taken for firmware ID 1, the parameter and the
                        // flag keep their earlier values.
                        m_frequencyFirmwareParameter = ParamIdentifier.ShutdownToneFrequency0Index;   //supports the Adjustment Frequency above 3840
                        Roxo1SupportsShutDownFrequency = true;
                    }
                }
                else
                {
                    m_frequencyFirmwareParameter = ParamIdentifier.ShutdownToneFrequency;    // In case of C_MATRIX_E43
                    Roxo1SupportsShutDownFrequency = false;
                }
            }
            else
            {
                Roxo1SupportsShutDownFrequency = false;
            }
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);

            // The voice flags must line up one for one with taper positions; all start as tone
            // positions.
            m_positionsForVoice.Clear();
            for (int i = 0; i < this.Taper.Count; i++)
            {
                m_positionsForVoice.Add(false);
            }

            // With a single position there is nothing to choose, so the control is disabled.
            this.SetEnabled(this.Taper.Count > 1);

            CalculateAndSetPerformanceString(m_position);
        }

        /// <summary>
        /// Updates all of the positions based on the current values in memory
        /// Assumes everything is untrusted, but accepts a trusted flag to indicate a firmware  to take priority
        /// </summary>
        /// <param name="trusted">True if the firmware parameters are to be considered what is right regardless of what the
        /// adjustment position says it should be, or false otherwise.</param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)this.ParentInstrument;
            double adjustmentValue = this.Value;
            double currentValue = double.MinValue;

            int oldPosition = this.Position;
            int newPosition = 0;

            if (m_adjustmentSupportsFrequencies)
            {
                // A level parameter of -1 means no tone level exists, so the current value is
                // taken as a speech index.
                if (((int)m_acousticLevelFirmwareParameter) != -1)
                {
                    // The supported case reads element 1 of the indexed parameter; the older
                    // parameter is read without an index.
                    if (Roxo1SupportsShutDownFrequency)
                        currentValue = hiaInstrument.GetParamValue(MemoryTypeID.SignalProcessing, m_frequencyFirmwareParameter, 1);
                    else
                        currentValue = hiaInstrument.GetParamValue(MemoryTypeID.SignalProcessing, m_frequencyFirmwareParameter);
                }
                else
                {
                    // If Frequency is not available then Value will indicate the speech index directly
                    currentValue = adjustmentValue;
                }
                newPosition = this.Taper.FindNearestPositionForValue(currentValue);
            }
            else if (hiaInstrument.GetParamDefinition(MemoryTypeID.SignalProcessing, m_asToneParameter, 0) != null)
            {
                // 5360 - rev7 hf hardware add support for speech vs beep tone
                if (hiaInstrument.GetParamValue(MemoryTypeID.SignalProcessing, m_asToneParameter, 0) == 0)
                {
                    currentValue = hiaInstrument.GetParamValue(MemoryTypeID.SignalProcessing, m_speechIndexParameter, 0);
                    newPosition = this.Taper.FindNearestPositionForValue(currentValue);
                }
                else
                {
                    currentValue = hiaInstrument.GetParamValue(MemoryTypeID.SignalProcessing, m_frequencyFirmwareParameter);
                    newPosition = this.Taper.FindNearestPositionForValue(currentValue);
                }
            }

            // If neither branch ran, newPosition stays 0 and currentValue stays at
            // double.MinValue.
            if (oldPosition == newPosition)
            {
                if (!trusted && adjustmentValue != currentValue)
                {
                    this.OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                }
            }
            else
            {
                if (trusted)
                {
                    this.SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    this.SetPositionInternally(newPosition);
                }
            }
        }

        /// <summary>
        /// Changes the taper for this adjustment.
        /// </summary>
        /// <param name="data">Truly poor excuse of immutable list of voice phrase indices to create a new taper with</param>
        /// <remarks>Taper might have different lengths based on, how many supported Audiologue15Ms are connected.
        /// Hence it depends on Voice Phrase indices list.</remarks>
        public override void UpdateTaper(List<VoiceSetPhrase> data)
        {
            // Reloading the taper drops any phrases added by an earlier call, so phrase entries
            // never pile up.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            m_positionsForVoice.Clear();

            for (int i = 0; i < this.Taper.Count; i++)
            {
                m_positionsForVoice.Add(false);
            }

            if (data.Count > 0)
            {
                string[] textList = new string[data.Count];
                int pos = 0;
                foreach (VoiceSetPhrase entry in data)
                {
                    // Phrase indices go after the tone positions and are marked true in the voice
                    // flags, so both lists keep the same length.
                    m_taper.Add(entry.Index);
                    m_positionsForVoice.Add(true);
                    textList[pos] = entry.Text;
                    pos++;
                }
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(m_name, textList, Taper);
                m_ToolTipList = m_performanceStringList;
                // Once phrases exist the value is a phrase index, so sync must stop reading it as
                // a frequency.
                m_adjustmentSupportsFrequencies = false;
                m_performanceListFilled = true;
            }
            else
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(m_name, Taper);
            }

            // A shorter taper can leave the old position out of range; it falls back to the
            // default position 3, which itself assumes at least four entries.
            if (m_position >= m_taper.Count)
                SetPositionInternally(m_defaultFrequencyPosition);

            // Listeners are told only after the taper, flags and strings are all consistent.
            OnTaperChanged(EventArgs.Empty);
        }
    }
}
