using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.Indicators;
using Zenrovio.Dormerex.Engineering.Data;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// The language (voice set) of the spoken indicators of an instrument. Position 0 is "none"
    /// (beep tones only); every further position is a voice set of the product family, and its
    /// taper value is the voice set id, which the instrument keeps in
    /// AUDIOLOGY3P0_DEFAULT_VOICE_LANGUAGE_INDEX_USERCHANGEABLEBYFITTER. Choosing a voice set loads
    /// its phrases and hands each indicator's frequency adjustment the phrases of its type
    /// (<see cref="PresentationBeepToneAdjustment"/>), so that indicator can speak them.
    /// </summary>
    public class HIAVoiceLanguageAdjustment : HIAInstrumentAdjustmentBase, IVoiceParameterTokenizer
    {
        #region Fields

        /// <summary>
        /// The phrases of the current voice set, one entry per phrase type.
        /// </summary>
        protected List<AdjustmentPhraseType> m_voicePhraseData = new List<AdjustmentPhraseType>();

        private readonly Dictionary<int, string> m_voiceSetEnglishDescriptions = new Dictionary<int, string>();
        private int m_appliedVoiceSetID = -1;

        #endregion

        public HIAVoiceLanguageAdjustment()
        {
            m_name = "VoiceLanguage";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIAVoiceLanguageAdjustment_ToolTip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIAVoiceLanguageAdjustment_ToolTip);
            m_undoTextType = UndoTextType.AdjustmentValueToString;
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Global; }
        }

        /// <summary>
        /// The English description of the current voice set (language and voice), which names its
        /// wave files; empty at position 0.
        /// </summary>
        public string VoiceSetEnglishDescription
        {
            get
            {
                string description;
                return m_voiceSetEnglishDescriptions.TryGetValue((int)Value, out description) ? description : string.Empty;
            }
        }

        /// <summary>
        /// The phrases of the current voice set.
        /// </summary>
        public IList<AdjustmentPhraseType> VoicePhraseData
        {
            get { return m_voicePhraseData.AsReadOnly(); }
        }

        #region Taper

        /// <summary>
        /// Builds the taper from the voice sets of the product family: "none", then each set.
        /// </summary>
        protected override void OnParentSet()
        {
            int productFamilyID = (int)ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily;
            var voiceData = new EngineeringDataFactory().Create("IVoiceData") as IVoiceData;
            DataTable voiceSets = voiceData != null ? voiceData.GetVoiceSetList(productFamilyID) : new DataTable();
            foreach (DataRow row in voiceSets.Rows)
            {
                string gender = row["GENDERDESCRIPTION"] as string;
                m_voiceSetEnglishDescriptions[(int)row["VOICESETID"]] = string.IsNullOrEmpty(gender)
                    ? (string)row["LANGUAGEDESCRIPTION"]
                    : string.Format(CultureInfo.InvariantCulture, "{0} {1}", row["LANGUAGEDESCRIPTION"], gender);
            }

            // Without voice data the product offers no voice set: "none" alone.
            List<LanguagePair> sets = voiceData != null ? LanguageSets.GetLanguageSetList(productFamilyID) : new List<LanguagePair>();
            List<double> values = new List<double> { 0 };
            List<string> names = new List<string> { AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIAVoiceLanguageAdjustment_None) };
            foreach (LanguagePair set in sets)
            {
                values.Add(set.ID);
                names.Add(set.Name);
            }
            m_taper = new Taper(values.ToArray());
            m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(m_name, names.ToArray(), m_taper);
            m_ToolTipList = m_performanceStringList;
            m_performanceListFilled = true;
        }

        #endregion

        #region Position changes

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Moves the position to the voice set the instrument keeps.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument instrument = ParentHIAInstrument;
            if (instrument.GetParamDefinition(MemoryTypeID.NVRAM_PRODUCTCONFIG, VoiceLanguageParameter, 0) == null)
            {
                return;
            }

            double voiceSetID = instrument.GetParamValue(MemoryTypeID.NVRAM_PRODUCTCONFIG, VoiceLanguageParameter);
            int position = Taper.IndexOf(voiceSetID);
            if (position < 0)
            {
                // A voice set the product does not offer reads as "none".
                position = 0;
            }

            if (position == Position)
            {
                if (!trusted && Value != voiceSetID)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(position, position, position));
                }
                else
                {
                    ApplyVoiceSet((int)Taper[position]);
                    SetPerformanceString(m_performanceStringList[position]);
                }
            }
            else if (trusted)
            {
                SetPositionInternallyWithoutParameterChanges(position);
                ApplyVoiceSet((int)Taper[position]);
                SetPerformanceString(m_performanceStringList[position]);
            }
            else
            {
                SetPositionInternally(position);
            }
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument instrument = ParentHIAInstrument;
            int voiceSetID = (int)Taper[e.NewPosition];
            if (instrument.GetParamDefinition(MemoryTypeID.NVRAM_PRODUCTCONFIG, VoiceLanguageParameter, 0) != null)
            {
                instrument.SetParamValue(MemoryTypeID.NVRAM_PRODUCTCONFIG, VoiceLanguageParameter, voiceSetID);
            }
            ApplyVoiceSet(voiceSetID);
            SetPerformanceString(m_performanceStringList[e.NewPosition]);
        }

        /// <summary>
        /// Loads the phrases of the voice set (none for id 0) and hands them to the indicators.
        /// </summary>
        private void ApplyVoiceSet(int voiceSetID)
        {
            if (voiceSetID == m_appliedVoiceSetID)
            {
                return;
            }

            OnBeforeFrequencyTapersChanged();

            if (voiceSetID == 0)
            {
                m_voicePhraseData = new List<AdjustmentPhraseType>();
            }
            else
            {
                GetVoiceDataSets(voiceSetID);
            }
            m_appliedVoiceSetID = voiceSetID;

            IndicatorManager indicatorManager = ParentInstrument.IndicatorMgr;
            if (indicatorManager != null && indicatorManager.Indicators != null)
            {
                foreach (PresentationBeepToneAdjustment phraseType in Enum.GetValues(typeof(PresentationBeepToneAdjustment)))
                {
                    IndicatorID indicatorID;
                    IIndicator indicator;
                    if (!Enum.TryParse(phraseType.ToString(), out indicatorID) ||
                        !indicatorManager.Indicators.TryGetValue(indicatorID, out indicator))
                    {
                        continue;
                    }

                    HIABeepTonesFrequencyAdjustmentBase frequency = indicator.Frequency as HIABeepTonesFrequencyAdjustmentBase;
                    if (frequency != null)
                    {
                        frequency.UpdateTaper(PhrasesOfType(phraseType));
                    }
                }
            }

            foreach (IAdjustment adjustment in ParentInstrument.Adjustments.Values)
            {
                IVoicePhraseAdjustment voicePhraseAdjustment = adjustment as IVoicePhraseAdjustment;
                if (voicePhraseAdjustment != null)
                {
                    voicePhraseAdjustment.UpdatePhraseSpecificationOnVoiceLanguageChanged();
                }
            }

            OnAfterFrequencyTapersChanged();
        }

        private List<VoiceSetPhrase> PhrasesOfType(PresentationBeepToneAdjustment phraseType)
        {
            foreach (AdjustmentPhraseType phrases in m_voicePhraseData)
            {
                if (phrases.VoicePhraseAdjustmentType == phraseType && phrases.VoiceSetPhrases != null)
                {
                    return phrases.VoiceSetPhrases;
                }
            }
            return new List<VoiceSetPhrase>();
        }

        #endregion

        #region Overridables

        /// <summary>
        /// Called before the indicators' frequency tapers change with the voice set.
        /// </summary>
        protected virtual void OnBeforeFrequencyTapersChanged()
        {
        }

        /// <summary>
        /// Called after the indicators' frequency tapers changed with the voice set.
        /// </summary>
        protected virtual void OnAfterFrequencyTapersChanged()
        {
        }

        /// <summary>
        /// Loads the phrases of a voice set into <see cref="m_voicePhraseData"/>, one entry per
        /// phrase type.
        /// </summary>
        protected virtual void GetVoiceDataSets(int voiceSetID)
        {
            var voiceData = new EngineeringDataFactory().Create("IVoiceData") as IVoiceData;
            DataTable voiceTable = voiceData.GetVoiceSetPhrases(voiceSetID);

            m_voicePhraseData = new List<AdjustmentPhraseType>();
            foreach (PresentationBeepToneAdjustment adjType in Enum.GetValues(typeof(PresentationBeepToneAdjustment)))
            {
                AdjustmentPhraseType phrases = new AdjustmentPhraseType
                {
                    VoiceSetPhrases = new List<VoiceSetPhrase>(),
                    VoicePhraseAdjustmentType = adjType
                };

                foreach (DataRow row in voiceTable.Rows)
                {
                    if ((int)row["VOICEPHRASETYPE"] == (int)adjType)
                    {
                        phrases.VoiceSetPhrases.Add(new VoiceSetPhrase(
                            (int)row["VOICEPHRASEID"],
                            '"' + (string)row["TEXT"] + '"',
                            (int)row["VOICEPHRASETYPE"],
                            (int)row["VOICEPHRASEMASTER"],
                            (int)row["VOICESETINDEX"]));
                    }
                }

                m_voicePhraseData.Add(phrases);
            }
        }

        #endregion

        #region IVoiceParameterTokenizer

        /// <summary>
        /// The voice set the instrument keeps, or null when no voice set is chosen (nothing to
        /// clear and restore).
        /// </summary>
        public VoiceStateToken GetCurrentStateToken()
        {
            HIAInstrument instrument = ParentHIAInstrument;
            if (Position == 0 || instrument.GetParamDefinition(MemoryTypeID.NVRAM_PRODUCTCONFIG, VoiceLanguageParameter, 0) == null)
            {
                return null;
            }

            double value = instrument.GetParamValue(MemoryTypeID.NVRAM_PRODUCTCONFIG, VoiceLanguageParameter);
            return new VoiceStateToken(m_name, new[] { new ParameterToken(MemoryTypeID.NVRAM_PRODUCTCONFIG, VoiceLanguageParameter, 0, value) });
        }

        /// <summary>
        /// Sets the instrument to no voice set; the position is left, so the token restores it.
        /// </summary>
        public void ClearVoiceState()
        {
            HIAInstrument instrument = ParentHIAInstrument;
            if (instrument.GetParamDefinition(MemoryTypeID.NVRAM_PRODUCTCONFIG, VoiceLanguageParameter, 0) != null)
            {
                instrument.SetParamValue(MemoryTypeID.NVRAM_PRODUCTCONFIG, VoiceLanguageParameter, 0, 0, false);
            }
        }

        #endregion

        private const ParamIdentifier VoiceLanguageParameter = ParamIdentifier.AUDIOLOGY3P0_DEFAULT_VOICE_LANGUAGE_INDEX_USERCHANGEABLEBYFITTER;
    }
}
