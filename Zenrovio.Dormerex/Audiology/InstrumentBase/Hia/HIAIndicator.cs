/*
 * Abstract base for hearing-instrument indicators that wraps four adjustments of the parent
 * instrument: Enable, Level, Frequency and Alert. Frequency drives presentation: it decides voice
 * versus tone, supplies tooltip and undo text, and its performance string feeds the wave-file key.
 * Level backs volume stepping, where IsMax and IsMin guard Increment and Decrement, and voice
 * indicators are also held to the firmware speech-level ceiling. Subclasses fix the ID and decide
 * availability and the Enable position in CalculateAvailableStateAndEnabledPosition.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public abstract class HIAIndicator : IndicatorBase
    {
        /// <summary>
        /// BindEvents is called only after the ID and all four adjustments are assigned, so
        /// anything it reads from them is already set.
        /// </summary>
        protected HIAIndicator(IndicatorID iid, IAdjustment enable, IAdjustment level, IAdjustment freq, IAdjustment alert)
        {
            ID = iid;
            Enable = enable;
            Frequency = freq;
            Alert = alert;
            Level = level;
            BindEvents();
        }

        #region IIndicator Members

        public override bool IsVoice
        {
            get
            {
                // A null Frequency means a tone indicator; otherwise Frequency must implement
                // IPresentationAdjustment, or the cast throws InvalidCastException.
                return Frequency != null && ((IPresentationAdjustment)Frequency).CurrentPresentationType == IndicatorPresentationType.Voice;
            }
        }

        public override string WaveFileString
        {
            get
            {
                // Memory-change beep tones get their own handling; any other Frequency returns its
                // performance string unchanged, and a missing Frequency yields null.
                return Frequency == null? null
                    : Frequency.Name == "MemoryChangeBeepTonesFrequency"? GetMemChangeWaveFileString()
                    : Frequency.PerformanceString;
            }
        }

        private string GetMemChangeWaveFileString()
        {
            if (!IsVoice)
                return Frequency.PerformanceString;

            // For a voice prompt the string is cut just after the first double quote found from
            // index 1 on, so a quote at index 0 is skipped; if there is none, IndexOf returns -1
            // and Substring(0, 0) gives an empty result.
            int quote = Frequency.PerformanceString.IndexOf('"', 1);
            return Frequency.PerformanceString.Substring(0, quote + 1);
        }

        /// <summary>
        /// Gets the key of the Pre-alert cue sound.
        /// </summary>
        public override string PreAlertCueFileKey
        {
            get
            {
                return "Cue_Warble_v2";
            }
        }

        public override string WaveFileKey
        {
            get
            {
                string waveFileKey;

                if (IsVoice)
                {
                    // Voice keys: PowerOn uses a language-independent key such as GlobalPowerOn;
                    // every other ID is prefixed with the voice set's English description, joined
                    // directly when that description contains the literal Arnold and with an
                    // underscore otherwise.
                    waveFileKey = ID == IndicatorID.PowerOn
                        ? "Global" + ID
                        : VoiceSetEnglishDescription.IndexOf("Arnold", StringComparison.Ordinal) >= 0
                            ? VoiceSetEnglishDescription + ID
                            : VoiceSetEnglishDescription + "_" + ID;
                }
                else
                {
                    // Tone keys: PowerOn and MemChange put WaveFileString after PureToneSingle_,
                    // while other IDs use their name, e.g. LowBattery_WarbleTone.
                    waveFileKey = ID == IndicatorID.PowerOn || ID == IndicatorID.MemChange
                        ? "PureToneSingle_" + WaveFileString
                        : ID + "_WarbleTone";

                    // m_tonesWithExtraToneAtEnd is looked up by ID; subclasses such as the
                    // volume-decrease indicator set it to request the trailing _Tone.
                    if (m_tonesWithExtraToneAtEnd[ID])
                        waveFileKey += "_Tone";
                }

                // Spaces are removed and hyphens become underscores, so a voice set description
                // with spaces or hyphens still yields a usable key.
                return SanitizeWaveKeyString(waveFileKey);
            }
        }

        protected string VoiceSetEnglishDescription
        {
            get
            {
                return ((HIAVoiceLanguageAdjustment)m_parentInstrument.Adjustments["VoiceLanguage"]).VoiceSetEnglishDescription;
            }
        }

        protected string SanitizeWaveKeyString(string str)
        {
            return str.Replace(" ", "").Replace("-", "_");
        }

        /// <summary>Gets the Indicators group. Indicators are grouped so they can be paced together with the appropriate couplets succession etc. </summary>
        public override IndicatorGroupType Group
        {
            get
            {
                // Grouping applies only where IsTeslaOrNewer holds; the checks run in order, so an
                // ID matching several categories takes the first match, with Volume tested first.
                if (!m_parentInstrument.IsTeslaOrNewer())
                    return IndicatorGroupType.Ungrouped;

                if (ID.IsVolumeIndicator())
                    return IndicatorGroupType.Volume;
                if (ID.IsTinnitusIndicator())
                    return IndicatorGroupType.Tinnitus;
                if (ID.IsBalanceIndicator())
                    return IndicatorGroupType.Balance;
                if (ID.IsMemoryIndicator())
                    return IndicatorGroupType.Memory;
                return IndicatorGroupType.Ungrouped;
            }
        }

        /// <summary>Resets the instance(not all will implement this).</summary>
        public override void Reset()
        {
            m_parentInstrument.IndicatorMgr.DetermineBeepToneLevels(ID, ((IFittingMdaV1)m_parentInstrument.FittingMDA).PediatricGroup);
        }

        public override bool IsSpeechAvailable
        {
            get
            {
                return ((IPresentationAdjustment)Frequency).IsSpeechAvailable;
            }
        }

        /// <summary>Gets the tool tip string with the instruments side.</summary>
        public override string ToolTipTextWithSide
        {
            get
            {
                return Frequency.ToolTipTextWithSide;
            }
        }

        /// <summary>Gets the tool tip string.</summary>
        public override string ToolTipTextBase
        {
            get
            {
                return Frequency.ToolTipTextBase;
            }
        }

        public override string UndoText
        {
            get
            {
                return Frequency.UndoText;
            }
        }

        public override string LevelPerformanceString
        {
            get
            {
                // Taper maps the Level position to a dB value, and the text is relative to
                // DefaultLevel: taper 6 with default 2 gives +4 dB, taper -1 gives -3 dB, and
                // equal values give = instead of a signed number.
                double dBOffset = Level.Taper[Level.Position];
                if (dBOffset == DefaultLevel)
                    return "=";
                return string.Format(CultureInfo.InvariantCulture, "{0:+#;-#} dB", dBOffset - DefaultLevel);
            }
        }

        /// <summary>Gets if the instrument's level property equals max.</summary>
        /// <value>True means the Level has reached it's max. Will always return false for non-voice.</value>
        /// <remarks>If it's a voice indicator will return FALSE for IsMax. It does NOT determine if the instrument's MPO has been reached.</remarks>
        public override bool IsMax
        {
            get
            {
                // Voice indicators also stop at the firmware speech-level ceiling, even when the
                // Level adjustment still has room.
                return IsVoice 
                        ? Level.IsMax || IsMaxVoice
                        : Level.IsMax;
            }
        }

        protected virtual bool IsMaxVoice
        {
            get
            {
                return GetIsMaxVoiceForChannel(0);
            }
        }

        protected bool GetIsMaxVoiceForChannel(int channelIndex)
        {
            HIAInstrument instrument = (HIAInstrument)m_parentInstrument;
            // Level must be an HIABeepTonesLevelAdjustmentBase; its firmware parameter goes
            // through the instrument's GetParamID before the translator reads the current and
            // maximum values for the given channel.
            var translator = instrument.EngineeringInstrument.AcousticParameterTranslator;
            var parameter = ((HIABeepTonesLevelAdjustmentBase)Level).AcousticSpeechLevelFirmwareParameter;
            parameter = instrument.GetParamID(parameter);
            double currentLevel = translator.GetValue(parameter, channelIndex);
            double maxAllowed = translator.GetMaxValue(parameter, channelIndex);
            //Epsilon for comparison. Seems to be about 2.5 (probably slightly less looking at coupler measurements)
            double epsilon = 2.5;
            // Example: current 98 and max 100 give 100.5 >= 100, so the level already counts as
            // maximal and Increment does nothing.
            return currentLevel + epsilon >= maxAllowed;
        }

        /// <summary>Gets if the instrument's level property is equal to min.</summary>
        public override bool IsMin
        {
            get
            {
                return Level.IsMin;
            }
        }

        public override void Decrement()
        {
            if (IsMin)
                return;
            Level.Decrement();
        }

        public override void Increment()
        {
            // Using IsMax rather than Level.IsMax lets the voice ceiling block further steps.
            if (IsMax)
                return;

            Level.Increment();
        }

        #endregion
    }
}
