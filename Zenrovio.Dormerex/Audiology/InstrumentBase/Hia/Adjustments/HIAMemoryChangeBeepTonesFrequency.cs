/*
 * Selects the memory-change indicator's tone frequency, or a spoken phrase in place of a tone, and
 * keeps that choice in step with the instrument. UpdateTaper rebuilds the taper from the lookup.
 * When voice phrases are supplied, it appends an NA entry that stands for speech and switches the
 * adjustment out of frequency mode. Sync then reads either the frequency parameter or, when the
 * tone flag is unchecked, the speech phrase index, and picks the matching position. Indicator
 * position-change events are suppressed while sync moves the position, and the earlier suppression
 * setting is restored afterwards.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAMemoryChangeBeepTonesFrequency : HIABeepTonesFrequencyAdjustmentBase
    {
        public HIAMemoryChangeBeepTonesFrequency()
        {
            m_name = "MemoryChangeBeepTonesFrequency";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.TTMEMORYCHANGEFREQ);
            m_frequencyFirmwareParameter = ParamIdentifier.MEMORYCHANGEBEEPTONESFREQ;
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.MEMORYCHANGEBEEPTONESLEVEL;
            m_asToneParameter = ParamIdentifier.BEEPTONENOTABLE;
            m_speechIndexParameter = ParamIdentifier.MEMORYCHANGEBEEPTONESSPEECHPHRASEINDEX;
            m_speechLevelParameter = ParamIdentifierAcoustic.MEMORYCHANGEBEEPTONESSPEECHLEVEL;
            m_indicatorLevelAdjustmentName = "MemoryChangeBeepTonesLevel";
            m_indicatorAlertAdjustmentName = "MemoryChangeBeepTonesAlert";
            m_defaultFrequencyPosition = 3;
            m_positionsForVoice = new List<bool>();
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            var instrument = ParentInstrument as HIAInstrument;
            var currentValue = Value;
            var newValue = double.MinValue;
            var oldPosition = Position;
            var newPosition = int.MinValue;
            // In frequency mode the frequency parameter gives the position. The exception is when
            // no acoustic level parameter is set: the current value is kept, so an untrusted sync
            // with an unchanged position writes nothing.
            if (m_adjustmentSupportsFrequencies)
            {
                if (m_acousticLevelFirmwareParameter != ParamIdentifierAcoustic.NONE)
                    newValue = instrument.GetParamValue(MemoryTypeID.CURRENTMEMORY, m_frequencyFirmwareParameter);
                else
                    newValue = currentValue;  //if level isn't acoustic then keep the current value

                newPosition = Taper.FindNearestPositionForValue(newValue);
            }
            else if (instrument.GetParamDefinition(MemoryTypeID.CURRENTMEMORY, m_asToneParameter, 0) != null)
            {
                // An unchecked tone flag means a speech phrase is used. The value tracked is the
                // phrase index, and the position is the taper entry found for NA, which is the
                // entry UpdateTaper appends for voice.
                if (instrument.GetParamValue(MemoryTypeID.CURRENTMEMORY, m_asToneParameter, 0) == (double)ParameterValue_V2.UNCHECKED)
                {
                    newValue = instrument.GetParamValue(MemoryTypeID.CURRENTMEMORY, m_speechIndexParameter, 0);
                    newPosition = Taper.FindNearestPositionForValue((double)ParameterValue_V2.NA);
                }
                else
                {
                    newValue = instrument.GetParamValue(MemoryTypeID.CURRENTMEMORY, m_frequencyFirmwareParameter);
                    newPosition = Taper.FindNearestPositionForValue(newValue);
                }
            }

            bool mappingBeepTurnedOn = false;
            bool isSpeechAlert = false;
            var VoiceLanguageAdjustment = m_parentInstrument.Adjustments["VoiceLanguage"];
            // A speech alert is considered only when the tone flag is unchecked and a
            // VoiceLanguage adjustment exists. The voice is read from that adjustment's taper at
            // its current position.
            if (instrument.GetParamDefinition(MemoryTypeID.CURRENTMEMORY, m_asToneParameter, 0) != null && instrument.GetParamValue(MemoryTypeID.CURRENTMEMORY, m_asToneParameter, 0) == (double)ParameterValue_V2.UNCHECKED && VoiceLanguageAdjustment != null)
            {
                double voice = VoiceLanguageAdjustment.Taper[VoiceLanguageAdjustment.Position];
                if (voice == (double)MemoryVoices.ANDROID ||
                      voice == (double)MemoryVoices.ANDROIDMALECHILD ||
                        voice == (double)MemoryVoices.SPANISHANDROIDSECONDARY ||
                          voice == (double)MemoryVoices.SPANISHANDROID)
                {
                    //its an android.. so turn off beeps for phone mapping
                    isSpeechAlert = true;
                    int speechIndex = (int)instrument.GetParamValue(MemoryTypeID.CURRENTMEMORY, m_speechIndexParameter, 0);
                    // The phrase index selects an entry in the voice array data, which gives its
                    // mapping source. A phone CROS or BiCROS source clears the speech flag and
                    // marks a mapping beep.
                    double speechmappingsource = instrument.GetParamValue(MemoryTypeID.VOICEARRAYDATA, ParamIdentifier.FORCESCANSPEECHPHRASEARRAYINDEX, speechIndex);
                    if (speechmappingsource != (double)SpeechMappingSources.NOTAPPLICABLE)
                    {
                        if (speechmappingsource == (double)SpeechMappingSources.PHONECROS ||
                            speechmappingsource == (double)SpeechMappingSources.PHONEBICROS)
                        {
                            mappingBeepTurnedOn = true;
                            isSpeechAlert = false;
                        }
                    }
                }
            }
            // When a mapping beep is on and the position is unchanged, the parameters are not
            // rewritten, even if the raw value differs.
            if (oldPosition == newPosition)
            {
                if (!trusted && (currentValue != newValue))
                {
                    // The prior suppression flag is saved and restored rather than cleared, so a
                    // caller that had already suppressed events keeps that state.
                    var old = m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents;
                    m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents = true;
                    if (!mappingBeepTurnedOn)
                    {
                        OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                    }
                    m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents = old;
                }
            }
            else
            {
                // Trusted values only move the position and the text. Untrusted values write
                // parameters, except for a speech alert, where only the position moves.
                if (trusted)
                {
                    var old = m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents;
                    m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents = true;
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                    m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents = old;
                }
                else
                {
                    var old = m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents;
                    m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents = true;
                    if (isSpeechAlert)
                    {
                        SetPositionInternallyWithoutParameterChanges(newPosition);
                    }
                    else
                        SetPositionInternally(newPosition);

                    m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents = old;
                }
            }
        }

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            m_positionsForVoice.Clear();
            // Adds one false flag per taper entry, so no entry that comes from the lookup taper
            // stands for voice.
            for (int i = 0; i < Taper.Count; i++)
            {
                m_positionsForVoice.Add(false);
            }
            var instrument = (HIAInstrument)ParentInstrument;
            // A taper with a single entry offers no choice, so the adjustment is disabled.
            SetEnabled(Taper.Count > 1);
            // A definition at index 1 means the frequency parameter exists per channel, so
            // channels 0 through 3 are handled.
            if (instrument.GetParamDefinition(MemoryTypeID.CURRENTMEMORY, ParamIdentifier.MEMORYCHANGEBEEPTONESFREQ, 1) != null)
                m_maxChannelIndexToUse = 3;
        }

        public override void UpdateTaper(List<VoiceSetPhrase> data)
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            m_positionsForVoice.Clear();
            for (int i = 0; i < Taper.Count; i++)
            {
                m_positionsForVoice.Add(false);
            }
            // When phrases are supplied, NA is appended once and flagged true in
            // m_positionsForVoice, and the adjustment leaves frequency mode. Later syncs then read
            // the tone flag and the phrase index.
            if (data.Count > 0)
            {
                if (!Taper.Contains((double)ParameterValue_V2.NA))
                {
                    m_taper.Add((double)ParameterValue_V2.NA);
                    m_positionsForVoice.Add(true);
                }

                string[] texts = new string[1];
                string text = string.Empty;
                string seperator = AudiologyTranslator.GetString(AudiologyStringKeys.TTFREQUENCYVOICESEPERATOR);
                // The phrases are joined with the translated separator and the trailing separator
                // is cut off. For example, "Hi" and "Go" joined with "/" give "Hi/Go/", and
                // Substring leaves "Hi/Go".
                foreach (VoiceSetPhrase phrase in data)
                {
                    text += phrase.Text + seperator;
                }
                text = text.Substring(0, text.Length - seperator.Length);
                texts[0] = text;
                // The joined text is the single text passed in for the performance strings, and
                // the resulting list also serves as the tooltip list.
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(m_name, texts, Taper);
                m_ToolTipList = m_performanceStringList;
                m_voiceSetPhraseData = data;
                m_adjustmentSupportsFrequencies = false;
                m_performanceListFilled = true;
            }
            else
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(m_name, Taper);
            }
            // A position past the end of the rebuilt taper falls back to position 3. This happens,
            // for example, when an earlier voice entry is no longer appended.
            if (m_position >= Taper.Count)
            {
                SetPositionInternally(m_defaultFrequencyPosition);
            }
            // Listeners are told about the new taper only after the position and the strings are
            // updated.
            OnTaperChanged(EventArgs.Empty);
        }

        public void ReCalculateFirmware()
        {
            // Passing the current position as old, attempted and new position recomputes the
            // firmware values without moving the position.
            var e = new AdjustmentPositionChangeAttemptedEventArgs(m_position, m_position, m_position);
            ChangeThingsThatAffectMyself(e, false);
        }
    }
}
