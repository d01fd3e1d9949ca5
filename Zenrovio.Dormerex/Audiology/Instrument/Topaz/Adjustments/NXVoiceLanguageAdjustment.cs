using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Data;
using Zenrovio.Dormerex.Audiology.Definition;
using System.Data;

namespace Zenrovio.Dormerex.Audiology.Instrument.Topaz.Adjustments
{
        /// <summary>
        /// Before and after a frequency taper change, moves indicators whose speech availability
        /// flipped to a sensible frequency and level, and loads voice phrase sets for NAL-NL2
        /// firmware.
        /// </summary>
        public class NXVoiceLanguageAdjustment : HIAVoiceLanguageAdjustment
        {
            // Dictionary to keep track of whether speech was available for
            // each indicator type before we did the frequency taper change.
            private Dictionary<IndicatorID, bool> m_speechAvailBefore =
                new Dictionary<IndicatorID, bool>();

            // Dictionary to keep track of whether the frequency adjustment was on
            // speech before the taper was changed
            private Dictionary<IAdjustment, bool>
                _frequencyAdjustmentPositionWasSpeechBefore =
                    new Dictionary<IAdjustment, bool>();


            /// <summary>
            /// Called before frequency taper changes.
            /// </summary>
            protected override void OnBeforeFrequencyTapersChanged()
            {
                // Captured before the change so the averages reflect the indicator levels as they
                // stood under the old tapers.
                m_averageSpeechLevel = ParentInstrument.IndicatorMgr.GlobalSpeech.CurrentAverageLevel();
                m_averageToneLevel = ParentInstrument.IndicatorMgr.GlobalTones.CurrentAverageLevel();

                // Both maps are rebuilt on every call so entries from a previous taper change
                // never leak into this one.
                m_speechAvailBefore.Clear();
                _frequencyAdjustmentPositionWasSpeechBefore.Clear();

                foreach (IndicatorID x in this.ParentInstrument.IndicatorMgr.Indicators.Keys)
                {
                    // Add throws on a duplicate key, so each indicator ID must appear only once
                    // per capture; the Clear above guarantees that.
                    m_speechAvailBefore.Add(
                        x,
                        ParentInstrument.IndicatorMgr.Indicators[x].IsSpeechAvailable);

                    // Only beep-tone frequency adjustments carry a presentation type, so other
                    // kinds get no entry in the speech-position map.
                    HIABeepTonesFrequencyAdjustmentBase freqAdjustment =
                        ParentInstrument.IndicatorMgr.Indicators[x].Frequency
                                   as HIABeepTonesFrequencyAdjustmentBase;

                    if (freqAdjustment != null)
                    {
                        _frequencyAdjustmentPositionWasSpeechBefore.Add(
                            freqAdjustment,
                            freqAdjustment.CurrentPresentationType.IsVoice());
                    }
                }
            }

            // Average speech or tone level captured before the taper change.
            private double m_averageSpeechLevel;
            /// <summary>
            /// Assigned on every taper change but not read by the methods shown; the level updates
            /// below use the global default levels instead.
            /// </summary>
            private double m_averageToneLevel;

            /// <summary>
            /// Called after frequency taper changes.
            /// </summary>
            protected override void OnAfterFrequencyTapersChanged()
            {
                // Relies on the dictionaries filled in OnBeforeFrequencyTapersChanged; an
                // indicator absent from that snapshot makes the lookups below throw
                // KeyNotFoundException.
                IndicatorManager indMgr =
                        ParentInstrument.IndicatorMgr;


                // Changing the frequency taper may have turned some indicators
                // off/on. We generally like to show the audiologist what's
                // going on, so the speech/tone indicators are placed on the
                // highest taper position when they go on, and to complete.
                foreach (IndicatorID ind in indMgr.Indicators.Keys)
                {
                    IIndicator indicator = indMgr.Indicators[ind];

                    bool speechAvailAfter = indicator.IsSpeechAvailable;

                    // At most one of wentOn and wentOff is true; when availability did not change,
                    // neither is and the indicator is left alone.
                    bool wentOn = !m_speechAvailBefore[ind] && speechAvailAfter;
                    bool wentOff = m_speechAvailBefore[ind] && !speechAvailAfter;

                    // must store before we change taper, which can change the
                    // nearest taper position
                    int oldFrequencyPosition = indicator.Frequency.Position;

                    // Taken before the position changes below so the sync check can compare
                    // against the reference captured earlier.
                    HIABeepTonesFrequencyAdjustmentBase freqAdjustment =
                        indicator.Frequency as HIABeepTonesFrequencyAdjustmentBase;

                    if (wentOn)
                    {
                        // if this is the speech indicator and the firmware supports new NAL-NL2....
                        // the speech indicator default presentation should be a male human
                        // otherwise, the speech default should just be the highest position
                        if (ParentHIAInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.NALNL2) &&
                            indicator.Frequency is IMemoryVoicePhraseAdjustment)
                        {
                            ((IMemoryVoicePhraseAdjustment)indicator.Frequency).SetDefaultIndicatorForMemoryCurrentEnvironment();
                        }
                        else
                        {
                            // The last taper index is the highest position; Count - 1 would be -1
                            // on an empty taper.
                            indicator.Frequency.Position = indicator.Frequency.Taper.Count - 1;
                        }

                        // A newly speech-capable indicator is moved to the global speech default
                        // level so it is audible at a comparable loudness.
                        UpdateIndicatorLevelToAverageSpeechLevel(ind, indicator);
                    }
                    else if (wentOff)
                    {
                        // Only an indicator still presenting voice needs moving; one already on
                        // tones keeps its frequency.
                        if (freqAdjustment != null &&
                            freqAdjustment.CurrentPresentationType.IsVoice())
                        {
                            // Taper changed from dynamic to static, we need to update frequency
                            // position accordingly.  Set it to 3 or 0 depending on the indicator

                            if (ind == IndicatorID.Feedback ||
                                ind == IndicatorID.SwitchType ||
                                ind == IndicatorID.HearingAid1 ||
                                ind == IndicatorID.HearingAid2 ||
                                ind == IndicatorID.HearingAid3 ||
                                ind == IndicatorID.HearingAid4)
                            {
                                // These indicators fall back to position 3, all others to position
                                // 0.
                                freqAdjustment.Position = 3;
                            }
                            else
                            {
                                freqAdjustment.Position = 0;
                            }
                        }
                        // Tone levels are recalculated for every indicator that lost speech, even
                        // if its frequency position was not touched.
                        UpdateIndicatorLevelToAverageToneLevel(ind, indicator);
                    }


                    // Looked up again from the manager, but refers to the same indicator as
                    // freqAdjustment above.
                    HIABeepTonesFrequencyAdjustmentBase freqAdjustmentSync =
                        indMgr.Indicators[ind].Frequency as HIABeepTonesFrequencyAdjustmentBase;

                    // The speech-position map has an entry for every beep-tone frequency
                    // adjustment, so this lookup cannot miss when the cast succeeds.
                    if (freqAdjustmentSync != null && (wentOff || wentOn))
                    {
                        // only sync if the taper change left the position where it was
                        if (indicator.Frequency.Position == oldFrequencyPosition)
                        {
                            // Passes the voice state from before the taper change and the current
                            // one so the alert adjustment can follow a voice/tone switch.
                            freqAdjustmentSync.SyncAlertAdjustmentAfterPositionChange(
                                _frequencyAdjustmentPositionWasSpeechBefore[freqAdjustmentSync],
                                freqAdjustmentSync.CurrentPresentationType.IsVoice(), true);
                        }
                    }
                }

                // RecalcGlobal updates the global speech/tone levels, which
                // involve the averages across the indicator levels.
                indMgr.RecalcGlobal();
            }

            /// <summary>
            /// Change indicator to average speech level. Must do this for
            /// the tone indicators too since speech indicators are allowed
            /// to be either tones or speech.
            /// </summary>
            /// <param name="ind"></param>
            /// <param name="indicator"></param>
            private void UpdateIndicatorLevelToAverageSpeechLevel(IndicatorID ind, IIndicator indicator)
            {
                // recalc the tone level since a new ind frequency can change the tone
                // level
                HIABeepTonesLevelAdjustmentBase indTonesLevel =
                    indicator.Level as HIABeepTonesLevelAdjustmentBase;

                // Tone levels depend on the indicator frequency, so they are recalculated before
                // the nearest level position is chosen.
                if(indTonesLevel != null)
                {
                    indTonesLevel.CalculateToneLevels(ind);
                }

                // Snaps to the taper position closest to the global speech default, since the
                // exact value may not be on the taper.
                indicator.Level.Position = indicator.Level.Taper.FindNearestPositionForValue(
                    ParentInstrument.IndicatorMgr.GlobalSpeech.DefaultLevel);
            }

            /// <summary>
            /// Change indicator to average tone level.
            /// </summary>
            /// <param name="ind"></param>
            /// <param name="indicator"></param>
            private void UpdateIndicatorLevelToAverageToneLevel(IndicatorID ind, IIndicator indicator)
            {
                // recalc the tone level since a new ind frequency can change the tone
                // level
                HIABeepTonesLevelAdjustmentBase indTonesLevel =
                    indicator.Level as HIABeepTonesLevelAdjustmentBase;

                if (indTonesLevel != null)
                {
                    indTonesLevel.CalculateToneLevels(ind);
                }

                // Same as the speech case but targets the global tones default level.
                indicator.Level.Position = indicator.Level.Taper.FindNearestPositionForValue(
                    ParentInstrument.IndicatorMgr.GlobalTones.DefaultLevel);
            }

            /// <summary>
            /// Overload the get voice data set to use Voice3 data set so we can handle NALNL2
            /// </summary>
            /// <param name="voiceSetID"></param>
            protected override void GetVoiceDataSets(int voiceSetID)
            {
                // Without NAL-NL2 support the base class loads the voice data instead.
                if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.NALNL2))
                {
                    // The as cast yields null if the factory object does not implement
                    // IVoiceData3, and the next line would then throw.
                    IVoiceData3 voiceData3 = new EngineeringDataFactory().Create("IVoiceData") as IVoiceData3;
                    DataTable voiceTable = voiceData3.GetVoiceSetPhrases(voiceSetID);

                    m_voicePhraseData = new List<AdjustmentPhraseType>();

                    // For each adjustment type, get the phrase list.

                    foreach (PresentationBeepToneAdjustment adjType in Enum.GetValues(typeof(PresentationBeepToneAdjustment)))
                    {
                        // One entry is produced for every PresentationBeepToneAdjustment value,
                        // even when no table row matches it, leaving an empty phrase list.
                        AdjustmentPhraseType newAdjPhrase = new AdjustmentPhraseType
                        {
                            VoiceSetPhrases = new List<VoiceSetPhrase>(),
                            VoicePhraseAdjustmentType = adjType
                        };

                        foreach (DataRow newRow in voiceTable.Rows)
                        {
                            if ((int)newRow["VOICEPHRASETYPE"] == (int)adjType)
                            {
                                string newPhrase = null;
                                // Translated text is looked up only for voice sets 202 and 203
                                // under the zh-TW locale.
                                if (voiceSetID == 202 || voiceSetID == 203)
                                {
                                    //Text-to-speech, check for translated text
                                    if (AudiologyTranslator.Locale() == "zh-TW")
                                    {
                                        // A missing key leaves newPhrase null, so the untranslated
                                        // fallback below is used.
                                        if (ChineseTraditionalTextVoicePhraseMasterMappings.TryGetValue((int)newRow["VOICEPHRASEMASTER"], out newPhrase))
                                            newPhrase = '"' + newPhrase + '"';
                                    }
                                }

                                // Reached whenever no translation was attempted; the phrase text
                                // is wrapped in double quotes like the translated form.
                                if (String.IsNullOrEmpty(newPhrase))
                                {
                                    //Attempt non-translated text
                                    newPhrase = '"' + (string)newRow["TEXT"] + '"';
                                }

                                // A DBNull ENVIRONMENTID becomes a null default environment rather
                                // than throwing on the int cast.
                                newAdjPhrase.VoiceSetPhrases.Add(new VoiceSetPhrase
                                {
                                    Index = (int)newRow["VOICESETINDEX"],
                                    Text = newPhrase,
                                    VoicePhraseID = (int)newRow["VOICEPHRASEID"],
                                    VoicePhraseMaster = (int)newRow["VOICEPHRASEMASTER"],
                                    VoicePhraseType = (int)newRow["VOICEPHRASETYPE"],
                                    DefaultEnvironmentID = (newRow["ENVIRONMENTID"] == DBNull.Value) ? (int?)null : (int)newRow["ENVIRONMENTID"]

                                });
                            }


                        }

                        m_voicePhraseData.Add(newAdjPhrase);
                    }
                }
                else
                {
                    base.GetVoiceDataSets(voiceSetID);
                }
            }

            /// <summary>
            /// Keyed by the VOICEPHRASEMASTER column; masters not listed here fall back as
            /// described above.
            /// </summary>
            public static readonly Dictionary<int, string> ChineseTraditionalTextVoicePhraseMasterMappings =
                new Dictionary<int, string>()
            {
	            {13, "一"},
                {14, "二"},
                {15, "三"},
                {16, "四"},
                {28, "語言"},
                {29, "噪音"},
                {30, "安靜"},
                {31, "日常使用"},
                {32, "家"},
                {33, "廚房"},
                {34, "劇院"},
                {35, "酒吧"},
                {36, "宗教場所"},
                {37, "工作"},
                {38, "火車"},
                {39, "健身房"},
                {40, "高爾夫球"},
                {41, "學校"},
                {42, "辦公室"},
                {43, "耳鳴"},
                {44, "正常活動"},
                {45, "會議"},
                {46, "吵雜人群"},
                {47, "餐廳"},
                {48, "汽車"},
                {49, "禮堂"},
                {50, "音樂"},
                {51, "電視"},
                {52, "戶外"},
                {53, "靜音"},
                {54, "同步匯流"},
                {55, "線圈"},
                {56, "主要的"},
                {59, "自動"},
                {3, "電池"},
                {17, "電話"},
                {58, "手機"},
            };
    }
}
