using System;
using System.Collections.Generic;
using System.Text;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Discrete adjustment whose taper mixes beep frequencies (Hz) and voice phrase indexes;
    /// m_positionsForVoice flags which positions are speech, so the two lists must stay the same
    /// length and index-aligned with Taper.
    /// </summary>
    public class HIABeepTonesFrequencyAdjustmentBase : HIAInstrumentAdjustmentBase, IPresentationAdjustment
    {
        #region TriggerBeep Parameters
        /// <summary>How to get the acoustic level parameter from the Hearing Instrument.</summary>
        protected ParamIdentifierAcoustic m_acousticLevelFirmwareParameter = (ParamIdentifierAcoustic)(-1);
        /// <summary>How to get the acoustic level parameter 2 from the Hearing Instrument.</summary>
        protected ParamIdentifierAcoustic m_acousticLevelFirmwareParameter2 = (ParamIdentifierAcoustic)(-1);
        /// <summary>Indicates whether or not the Adjustment Supports Frequencies. If so, additional parameters should be checked.</summary>
        protected bool m_adjustmentSupportsFrequencies = true;
        /// <summary>How to get the As Tone Setting from the Hearing Instrument.</summary>
        /// <remarks>Typically use -1 for this for non-speech cues, or for ReSound instruments that use
        /// a speech cue value instead.</remarks>
        protected ParamIdentifier m_asToneParameter = (ParamIdentifier)(-1);
        /// <summary>How to get the As Tone Setting from the Hearing Instrument.</summary>
        protected ParamIdentifier m_asToneParameter2 = (ParamIdentifier)(-1);
        /// <summary>How to get the Frequency Parameter from the Hearing Instrument.</summary>
        protected ParamIdentifier m_frequencyFirmwareParameter = (ParamIdentifier)(-1);
        /// <summary>How to get the Frequency Parameter 2 from the Hearing Instrument.</summary>
        protected ParamIdentifier m_frequencyFirmwareParameter2 = (ParamIdentifier)(-1);
        /// <summary>Values to use for setting the parameters on the Hearing Instrument.</summary>
        protected List<VoiceSetPhrase> m_voiceSetPhraseData;
        /// <summary>The firmware parameter used to set the VoiceSetIndex.</summary>
        protected ParamIdentifier m_speechIndexParameter;
        /// <summary>The firmware parameter 2 used to set the VoiceSetIndex (if 2 are needed.)</summary>
        protected ParamIdentifier m_speechIndexParameter2;
        /// <summary>The firmware parameter used to set the Level of the speech tones.</summary>
        protected ParamIdentifierAcoustic m_speechLevelParameter;
        /// <summary>The firmware parameter used to set the Level of the speech tones for the 2nd level adjustment field.</summary>
        protected ParamIdentifierAcoustic m_speechLevelParameter2;
        /// <summary>The current selected voice_set_phrase's VoicePhrase Type value.</summary>
        protected int m_voicePhraseType = 0;
        /// <summary>The memory block the parameters are written to.</summary>
        protected MemoryTypeID m_memoryTypeID;
        /// <summary>The mirrored memory block the parameters are also written to, if any.</summary>
        protected MemoryTypeID m_mirrorMemoryTypeID = (MemoryTypeID)(-1);
        #endregion TriggerBeep Parameters

        #region AsTone Parameters
        /// <summary>Firmware parameter for the indicator level adjustment name</summary>
        protected String m_indicatorLevelAdjustmentName = "";
        /// <summary>Firmware parameter for the indicator alert adjustment name</summary>
        protected string m_indicatorAlertAdjustmentName = string.Empty;
        /// <summary>The parameter used for selecting The tone_specification_index</summary>
        protected ParamIdentifier m_toneSpecificationIndexFirmwareParameter = (ParamIdentifier)(-1);
        /// <summary>Firmware parameter for comparative Frequency</summary>
        protected ParamIdentifier m_chanIndexFirmwareParameter = (ParamIdentifier)(-1);
        /// <summary>Firmware parameter for sine generator enable</summary>
        protected ParamIdentifier m_sineGeneratorEnableFirmwareParameter = (ParamIdentifier)(-1);
        /// <summary>Firmware parameter for unique to enable</summary>
        protected ParamIdentifier m_uniqueToneEnableFirmwareParameter = (ParamIdentifier)(-1);
        /// <summary>Firmware parameter for the indicator level adjustment name</summary>
        protected String m_indicatorLevelAdjustmentName2 = "";
        /// <summary>Enabled firmware parameter</summary>
        protected double m_sineGenEnable = 1;
        /// <summary>The calculated default frequency position for the adjustment.</summary>
        protected int m_defaultFrequencyPosition;
        /// <summary>The max channel index to be used for setting parameters.</summary>
        protected int m_maxChannelIndexToUse;
        /// <summary>Firmware parameter used to set the value of unique enable.</summary>
        protected double m_uniqueEnable;
        /// <summary>The saved index of the Roxy cue when speech was chosen.</summary>
        protected int m_savedSpeechCue;
        /// <summary>A list that specifies if a position is Speech or not</summary>
        protected List<bool> m_positionsForVoice;

        #endregion AsTone Parameters
        
        #region ConstructorAndDefaults

        /// <summary>
        /// Constructor for the HIABeepTonesFrequencyAdjustmentBase
        /// </summary>
        public HIABeepTonesFrequencyAdjustmentBase()
        {
            // Undo entries for this adjustment are labelled with the translated beep tone property
            // name, treated as a tag.
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.BeepTonePropertyName);
            m_undoTextType = UndoTextType.Tag;
            // Defaults to the global best-fit block; derived classes may redirect it or set
            // m_mirrorMemoryTypeID so every write goes to two blocks.
            m_memoryTypeID = MemoryTypeID.t503_GlobalBestFitParams;
        }

        /// <summary>
        /// Whether the frequency is written while keeping the advanced ramp frequency unchanged.
        /// </summary>
        protected bool Roxo1SupportsShutDownFrequency;

        /// <summary>Returns the memory designators to write.</summary>
        protected IEnumerable<MemoryTypeID> MemoryBlocksToWrite
        {
            get
            {
                // The primary block is always yielded first; the mirror follows only when one was
                // configured, so loops over this property write one or two blocks.
                yield return m_memoryTypeID;
                if (m_mirrorMemoryTypeID != (MemoryTypeID)(-1))
                {
                    yield return m_mirrorMemoryTypeID;
                }
            }
        }

        /// <summary>
        /// The VoicePhraseType getter
        /// </summary>
        public int VoicePhraseType
        {
            get { return m_voicePhraseType; }
        }

        /// <summary>
        /// The Indicator Alert adjustment
        /// </summary>
        public HIABeepTonesAlertAdjustmentBase AlertAdjustment
        {
            get
            {
                // Returns null when the named adjustment is missing or is not an alert adjustment;
                // callers must check for null.
                return m_parentInstrument.Adjustments[m_indicatorAlertAdjustmentName] as HIABeepTonesAlertAdjustmentBase;
            }
        }
        #endregion ConstructorAndDefaults

        #region InstrumentAdjustmentBaseImplementation

        /// <summary>
        /// The type of Adjustment - Continuous, Controlled Step, or Discrete.
        /// </summary>
        public override AdjustmentType AdjustmentType
        {
            get
            {
                return AdjustmentType.Discrete;
            }
        }

        /// <summary>
        /// Change things that affect this adjustment that are specific to the class(es) derived from this class, 
        /// meant to be overridden if data validation or other functions are needed
        /// </summary>
        protected virtual void ChangeThingsThatAffectMyself_AdditionalParameters(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Intentionally blank
        }

        #region ---SelectMethodToSyncPosition ---
        /// <summary>
        /// Syncs the adjustment with on-board parameters.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // Taken before syncing so the value and position already shown can be compared with
            // what the parameters now imply.
            HIAInstrument inst = (HIAInstrument)ParentInstrument;
           
            double syncValue = Value;
            int syncPosition = Position;
           
            double value;
            int newPosition = GetPositionBasedOnParameters(out value);

            // These two flags change how an untrusted sync is applied below; both start false, so
            // with no VoiceLanguage adjustment or no speech-selected tone both stay false.
            bool isAllRoppleClient = false;
            bool isModuleWithoutSpeech = false;

            IAdjustment vCAdjustment = m_parentInstrument.Adjustments["VoiceLanguage"];

            // Checked only when the tone/speech flag exists and reads 0, meaning speech is
            // selected, and a VoiceLanguage adjustment is present.
            if (inst.GetParamDefinition(m_memoryTypeID, m_asToneParameter, 0) != null &&
                inst.GetParamValue(m_memoryTypeID, m_asToneParameter, 0) == 0.0 && vCAdjustment != null)
            {

                // The VoiceLanguage taper value at its current position decides the speech branch
                // below.
                double vcValue = vCAdjustment.Taper[vCAdjustment.Position];

                // For these four language values the speech index is looked up in the speech-tone
                // alert table to see which module case applies.
                if (vcValue == 15.0 || vcValue == 16.0 || vcValue == 63.0 || vcValue == 64.0)
                {
                    isModuleWithoutSpeech = true;

                    // The speech index read from the instrument selects the row of the voice set
                    // table that is read next.
                    int speechIndex = (int)inst.GetParamValue(m_memoryTypeID, m_speechIndexParameter, 0);
                    double realNum = inst.GetParamValue(MemoryTypeID.t62_Speech_Tones_IndicatorAlert, 
                        ParamIdentifier.VoiceSet_Index_Zero, speechIndex);

                    if (realNum != 0)
                    {
                        // These table values override the module case: the position is then left
                        // as is on external syncs where only the value differs.
                        if (realNum == 599 || realNum == 592 || realNum == 441)
                        {
                            isAllRoppleClient = true;
                            isModuleWithoutSpeech = false;
                        }
                    }
                }
            }

            // Common Syncing Logic for All Versions
            if (!ForceSyncPosition() && syncPosition == newPosition)
            {
                #region Logic for external sync changes when position is the same
                // Same position but a different value from outside: re-run the internal position
                // logic so the parameters are rewritten for the current ladder step.
                if (!trusted && syncValue != value)
                {
                    // Position-change events are muted during the resync and the earlier state is
                    // put back afterwards, so nested calls keep the outer caller's setting.
                    bool currentChangeEventSuppress = m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents;
                    m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents = true;

                    if (!isAllRoppleClient)
                    {
                        //doing a dynamic sync by updating ladder position to what it is
                        OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(syncPosition,
                            newPosition, newPosition));
                    }

                    m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents = currentChangeEventSuppress;
                }
                #endregion Logic for external sync changes when position is the same
            }
            else if (trusted)
            {
                #region Logic for internal (from firmware or indicator manager) sync changes when position changes
                // Trusted changes come from firmware or the indicator manager, so only the
                // position and display string are updated and no parameters are written back.
                bool events1 = m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents;
                m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents = true;

                SetPositionInternallyWithoutParameterChanges(newPosition);
                CalculateAndSetPerformanceString(newPosition);
                
                m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents = events1;
                #endregion Logic for internal (from firmware or indicator manager) sync changes when position changes
            }
            else
            {
                #region Logic for external sync changes when position changes
                bool events2 = m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents;
                m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents = true;

                // In the module case the parameters are left untouched; otherwise the full
                // internal set rewrites them to match the new position.
                if (isModuleWithoutSpeech)
                {
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    SetPositionInternally(newPosition);
                }

                m_parentInstrument.IndicatorMgr.SuppressPositionChangeEvents = events2;
                #endregion Logic for external sync changes when position changes
            }
        }

        /// <summary>
        /// Gets the Position based on the defined paramters - Handles Menu and BestFit Cases.
        /// </summary>
        private int GetPositionBasedOnParameters(out double newValue)
        {
            // Returns the position the current parameters map to and, via newValue, the raw value
            // read; newValue stays double.MinValue on paths that return a fixed position.
            HIAInstrument instrument = (HIAInstrument)ParentInstrument;
            int newPosition = 0;
            newValue = double.MinValue;
            // Platforms with a tone specification table keep the frequency in a separate table row
            // chosen by a tone spec index.
            if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.IndicatorToneSpecificationTable))
            {
                // A tone/speech flag of 0 means speech is selected.
                if ((int)instrument.GetParamValue(m_memoryTypeID, m_asToneParameter, 0) == 0)
                {
                    // With no speech positions the speech index cannot map onto the taper, so the
                    // default frequency position is used.
                    if (m_positionsForVoice == null || m_positionsForVoice.TrueForAll(p => !p))
                    {
                        return m_defaultFrequencyPosition;
                    }

                    // For GoldMetalToneAdjustment, there are sometimes off-taper values (possibly because of 
                    // VoiceLanguage settings applying new data).  Instead of using the value, find the nearest position 
                    // and take remaining actions as if it's always been a position change.

                    newValue = instrument.GetParamValue(m_memoryTypeID, m_speechIndexParameter, 0);

                    // Off-taper values snap to the nearest position instead of being kept.
                    newPosition = this.Taper.FindNearestPositionForValue(newValue);
                }
                else
                {
                    // Values above 1 in this parameter make the position 0 rather than a table
                    // frequency.
                    if ((int)instrument.GetParamValue(m_memoryTypeID, ParamIdentifier.Tone_Specification_Fixed_Adap, 0) > 1)
                    {
                        newPosition = 0;
                    }
                    else
                    {
                        // The tone spec index picks which row of the frequency table holds the
                        // active frequency.
                        int toneSpecIndex = (int)instrument.GetParamValue(m_memoryTypeID, m_toneSpecificationIndexFirmwareParameter, 0);
                        newValue = instrument.GetParamValue(MemoryTypeID.t10092_SpcTbl_ToneSpec_Index_Frq, m_frequencyFirmwareParameter, toneSpecIndex);

                        // For GoldMetalToneAdjustment, there are sometimes off-taper values (possibly because of 
                        // VoiceLanguage settings applying new data).  Instead of using the value, find the nearest position 
                        // and take remaining actions as if it's always been a position change.
                        newPosition = this.Taper.FindNearestPositionForValue(newValue);
                    }
                }
            }
            else
            {
                // other hardware platforms that sync with this adjustment
                if (m_adjustmentSupportsFrequencies)
                {
                    // frequencies are supported
                    // some levels are supported, but not all of them like speech tones
                    newValue = (m_acousticLevelFirmwareParameter != ((ParamIdentifierAcoustic)(-1))) ?
                        instrument.GetParamValue(m_memoryTypeID, m_frequencyFirmwareParameter) : Value;

                    // For GoldMetalToneAdjustment, there are sometimes off-taper values (possibly because of 
                    // VoiceLanguage settings applying new data).  Instead of using the value, find the nearest position 
                    // and take remaining actions as if it's always been a position change.
                    newPosition = this.Taper.FindNearestPositionForValue(newValue);
                }
                else if (instrument.GetParamDefinition(m_memoryTypeID, m_asToneParameter, 0) != null)
                {
                    // A flag of 0 means speech, so the position comes from the speech index; any
                    // other value maps to position 0.
                    if (instrument.GetParamValue(m_memoryTypeID, m_asToneParameter, 0) == 0.0)
                    {
                        // For GoldMetalToneAdjustment, there are sometimes off-taper values (possibly because of 
                        // VoiceLanguage settings applying new data).  Instead of using the value, find the nearest position 
                        // and take remaining actions as if it's always been a position change.
                        newValue = instrument.GetParamValue(m_memoryTypeID, m_speechIndexParameter, 0);
                        newPosition = this.Taper.FindNearestPositionForValue(newValue);
                    }
                    else
                    {
                        newPosition = 0;
                    }
                }
            }

            return newPosition;
        }

        /// <summary>
        /// Should force sync position be applied at time when Sync Position with Parameters is called.
        /// False by default - re-implement in derived classes as needed
        /// </summary>
        /// <returns></returns>
        protected virtual bool ForceSyncPosition()
        {
            // Derived classes return true to run the position-changed logic even when the position
            // is unchanged.
            return false;
        }

        #endregion --- SelectMethodToSyncPosition ---

        #region --- OnSetPositionInternally and OnSetPosition ---

        /// <summary>
        /// Implementation of Selecting an AdjustmentPosition internally
        /// </summary>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Internal changes update only this adjustment; level rules and dependent adjustments
            // are left alone.
            ChangeThingsThatAffectMyself(e, true);
        }

        /// <summary>
        /// Implementation of OnSetPosition based on the normal position, not an internal one.
        /// </summary>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e, false);

            // Must run after the own parameters are written, because it reads presentation types
            // and level settings that depend on the new position.
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        #endregion --- OnSetPositionInternally and OnSetPosition ---

        #region --- DoChangesBasedOnParameters ---
        
        /// <summary>
        /// Change things that affect this adjustment
        /// </summary>
        protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e, bool internalChange)
        {
            // All parameter writes below happen only when an acoustic level parameter is
            // configured; otherwise only the additional parameters and the display string are
            // updated.
            HIAInstrument inst = (HIAInstrument)ParentInstrument;
                        //Check if Roxoa
            if (m_acousticLevelFirmwareParameter != (ParamIdentifierAcoustic)(-1))
            {
                // Save the level since it is supposed to remain constant
                // for the roxy firmware
                if (m_positionsForVoice != null)
                {
                    if (!internalChange)
                    {
                        // A user-driven change first resets the tone taper enabled state held by
                        // the indicator manager.
                        ParentInstrument.IndicatorMgr.ResetToneTaperEnabledState();
                    }
                    foreach (MemoryTypeID currentMemId in MemoryBlocksToWrite)
                    {
                        // Every channel from 0 to m_maxChannelIndexToUse inclusive is written, in
                        // each block from MemoryBlocksToWrite.
                        for (int chan = 0; chan <= m_maxChannelIndexToUse; chan++)
                        {
                            // A non-zero, non-speech position is a real beep frequency; taper
                            // value 0 is handled as a tone that is switched on without a
                            // frequency.
                            if (!m_positionsForVoice[e.NewPosition] && Taper[e.NewPosition] != 0)
                            {
                                SetLevelAndFrequencyForTone(e, inst);
                                
                                // Level rules run only when moving into a frequency from speech,
                                // from a 0 tone, or from an old position outside either list, such
                                // as after a taper rebuild.
                                if ((m_positionsForVoice.Count <= e.OldPosition ||
                                    Taper.Count <= e.OldPosition ||
                                    m_positionsForVoice[e.OldPosition] ||
                                    Taper[e.OldPosition] == 0) &&
                                    m_indicatorLevelAdjustmentName != "" && !internalChange)
                                {
                                    CommonAdjustmentFunctions.ExecuteBeepTonesLevelRules(
                                        (ParentInstrument as HIAInstrument), m_indicatorLevelAdjustmentName,
                                        ParentInstrument.Side, (ParentInstrument.FittingMDA as IFittingMdaV1).PediatricGroup);

                                    
                                }
                            }
                            else if (!m_positionsForVoice[e.NewPosition])
                            {
                                if (inst.GetParamDefinition(currentMemId, m_asToneParameter, 0) != null)
                                {
                                    //Set tone values
                                    inst.SetParamValue(currentMemId, m_asToneParameter, chan, 1.0, false);

                                    if (m_sineGeneratorEnableFirmwareParameter != (ParamIdentifier)(-1))
                                    {
                                        inst.SetParamValue(currentMemId, m_sineGeneratorEnableFirmwareParameter, chan, m_sineGenEnable, false);
                                    }

                                    if (m_uniqueToneEnableFirmwareParameter != (ParamIdentifier)(-1))
                                    {
                                        inst.SetParamValue(currentMemId, m_uniqueToneEnableFirmwareParameter, chan, m_uniqueEnable, false);
                                    }
                                    
                                }
                                if (m_asToneParameter2 != (ParamIdentifier)(-1))
                                {
                                    if (inst.GetParamDefinition(currentMemId, m_asToneParameter2, 0) != null)
                                    {
                                        inst.SetParamValue(currentMemId, m_asToneParameter2, chan, 1.0, false);
                                    }
                                }
                                // Moving from position 1 to position 0 also reapplies the level
                                // rules.
                                if (e.OldPosition == 1 && e.NewPosition == 0 && m_indicatorLevelAdjustmentName != "" && !internalChange)
                                {
                                    CommonAdjustmentFunctions.ExecuteBeepTonesLevelRules(
                                        (ParentInstrument as HIAInstrument), m_indicatorLevelAdjustmentName,
                                        ParentInstrument.Side, (ParentInstrument.FittingMDA as IFittingMdaV1).PediatricGroup);
                                }
                            }
                            else
                            {
                                //Turn everything off first
                                inst.SetParamValue(currentMemId, m_asToneParameter, chan, 0.0, false);
                                if (m_sineGeneratorEnableFirmwareParameter != (ParamIdentifier)(-1))
                                {
                                    inst.SetParamValue(currentMemId, m_sineGeneratorEnableFirmwareParameter, chan, 1.0, false);
                                }
                                if (m_uniqueToneEnableFirmwareParameter != (ParamIdentifier)(-1))
                                {
                                    inst.SetParamValue(currentMemId, m_uniqueToneEnableFirmwareParameter, chan, 0.0, false);
                                }
                                if (m_asToneParameter2 != (ParamIdentifier)(-1))
                                {
                                    inst.SetParamValue(currentMemId, m_asToneParameter2, chan, 0.0, false);
                                }

                                // -32767 in the taper means the phrase index is taken per channel
                                // from m_voiceSetPhraseData, so that list must hold at least
                                // m_maxChannelIndexToUse + 1 entries.
                                if (Taper[e.NewPosition] == -32767)
                                {
                                    inst.SetParamValue(currentMemId, m_speechIndexParameter, chan, m_voiceSetPhraseData[chan].Index, false);
                                }
                                else
                                {
                                    inst.SetParamValue(currentMemId, m_speechIndexParameter, chan, Taper[e.NewPosition], false);

                                }
                                
                                // A second speech index parameter is written only when it is
                                // non-zero.
                                if (m_speechIndexParameter2 != 0)
                                {
                                    if (Taper[e.NewPosition] == -32767)
                                    {
                                        inst.SetParamValue(currentMemId, m_speechIndexParameter2, chan, m_voiceSetPhraseData[chan].Index, false);
                                    }
                                    else
                                    {
                                        inst.SetParamValue(currentMemId, m_speechIndexParameter2, chan, Taper[e.NewPosition], false);
                                    }

                                }
                                
                                // Speech levels are capped at the product's maximum; for example a
                                // level of 85 dB with a maximum of 80 dB is written as 80.
                                double maxSpeechLevelIn_db = inst.MaxIndicatorSpeechLevelIn_dB(
                                    ParentInstrument.Definition.AudiologyInstrumentConfig.ProductType);
                                
                                if (m_indicatorLevelAdjustmentName != "")
                                {
                                    double speechLevel = m_parentInstrument.Adjustments[m_indicatorLevelAdjustmentName].Value;
                                    speechLevel = Math.Min(speechLevel, maxSpeechLevelIn_db);
                                    inst.SetParamValue(currentMemId, m_speechLevelParameter, chan, speechLevel);
                                }

                                if (m_indicatorLevelAdjustmentName2 != "")
                                {
                                    double speechLevel2 = m_parentInstrument.Adjustments[m_indicatorLevelAdjustmentName2].Value;
                                    speechLevel2 = Math.Min(speechLevel2, maxSpeechLevelIn_db);
                                    inst.SetParamValue(currentMemId, m_speechLevelParameter2, chan, speechLevel2);
                                }
                                
                            }
                        }
                    }
                }
                else
                {
                    SetLevelAndFrequencyForTone(e, inst);
                }
            }

            // The hook runs on every position change, whether or not parameters were written
            // above.
            ChangeThingsThatAffectMyself_AdditionalParameters(e);

            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// Sets the frequency for a tone position while keeping the acoustic levels unchanged.
        /// </summary>
        protected virtual void SetLevelAndFrequencyForTone(AdjustmentPositionChangeAttemptedEventArgs e, HIAInstrument hiaInstrument)
        {
            // The levels are read before the frequency write because firmware may change them in
            // response; they are restored afterwards.
            double oldLevel = hiaInstrument.GetParamValue(m_memoryTypeID, m_acousticLevelFirmwareParameter, 0);
            // double.MinValue marks the second level as absent, so the comparison below can only
            // differ when that parameter exists.
            double oldLevel2 = double.MinValue;
            if (m_acousticLevelFirmwareParameter2 != (ParamIdentifierAcoustic)(-1))
            {
                oldLevel2 = hiaInstrument.GetParamValue(m_memoryTypeID, m_acousticLevelFirmwareParameter2, 0);
            }

            double newLevel, newLevel2;

            if (Roxo1SupportsShutDownFrequency == true)
            {
                // In this mode only channel 1 gets the frequency, and the advanced ramp frequency
                // is saved and written back so the frequency write cannot change it.
                double advancedFrequency = hiaInstrument.GetParamValue(m_memoryTypeID, ParamIdentifierAcoustic.Frequency_Ramp_Advanced, 0);
                hiaInstrument.SetParamValue(m_memoryTypeID, m_frequencyFirmwareParameter, 1, Taper[e.NewPosition], false);
                hiaInstrument.SetParamValue(m_memoryTypeID, ParamIdentifierAcoustic.Frequency_Ramp_Advanced, 0, advancedFrequency);
            }
            else
            {
                SetFrequencyParameters(e.NewPosition);

            }

            // this should not be necessary, but if firmware things it is going
            // to shut off the beeper, set the level to what it was before
            newLevel = hiaInstrument.GetParamValue(m_memoryTypeID, m_acousticLevelFirmwareParameter, 0);
            newLevel2 = oldLevel2;
            if (m_acousticLevelFirmwareParameter2 != (ParamIdentifierAcoustic)(-1))
            {
                newLevel2 = hiaInstrument.GetParamValue(m_memoryTypeID, m_acousticLevelFirmwareParameter2, 0);
            }

            foreach (MemoryTypeID currentMemId in MemoryBlocksToWrite)
            {
                for (int chan = 0; chan <= m_maxChannelIndexToUse; chan++)
                {
                    // The tone/speech flag is set to 1, selecting tone, only in blocks that define
                    // it.
                    if (hiaInstrument.GetParamDefinition(currentMemId, m_asToneParameter, 0) != null)
                    {
                        //Set tone values
                        hiaInstrument.SetParamValue(currentMemId, m_asToneParameter, chan, 1.0, false);
                    }
                    if (m_asToneParameter2 != (ParamIdentifier)(-1))
                    {
                        if (hiaInstrument.GetParamDefinition(currentMemId, m_asToneParameter2, 0) != null)
                        {
                            hiaInstrument.SetParamValue(currentMemId, m_asToneParameter2, chan, 1.0, false);
                        }
                    }
                }
                // Levels are written back only when the frequency write changed them, across all
                // channels and blocks.
                if (newLevel != oldLevel || newLevel2 != oldLevel2)
                {
                    for (int chan = 0; chan <= m_maxChannelIndexToUse; chan++)
                    {
                        hiaInstrument.SetParamValue(currentMemId, m_acousticLevelFirmwareParameter, chan, oldLevel);
                        if (m_acousticLevelFirmwareParameter2 != (ParamIdentifierAcoustic)(-1))
                        {
                            hiaInstrument.SetParamValue(currentMemId, m_acousticLevelFirmwareParameter2, chan, oldLevel2);
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Sets the CompFreq and SineGen
        /// </summary>
        protected virtual void SetFrequencyParameters(int newPosition)
        {
            HIAInstrument inst = (HIAInstrument)ParentInstrument;

            for (int chan = 0; chan <= this.m_maxChannelIndexToUse; chan++)
            {
                // The frequency is written to the primary block only, never to the mirror.
                inst.SetParamValue(m_memoryTypeID, m_frequencyFirmwareParameter, chan, Taper[newPosition], false);

                if (this.m_sineGeneratorEnableFirmwareParameter != (ParamIdentifier)(-1))
                {
                    inst.SetParamValue(m_memoryTypeID, this.m_sineGeneratorEnableFirmwareParameter, chan, this.m_sineGenEnable, false);
                }
                if (this.m_uniqueToneEnableFirmwareParameter != (ParamIdentifier)(-1))
                {
                    inst.SetParamValue(m_memoryTypeID, this.m_uniqueToneEnableFirmwareParameter, chan, this.m_uniqueEnable, false);
                }
                if (this.m_chanIndexFirmwareParameter != (ParamIdentifier)(-1))
                {
                    // The DSP channel is derived from the frequency, so it must be set after the
                    // frequency taper value is known.
                    int dspChannel = inst.GetDSPChannelFromFrequency((int)Taper[newPosition]);
                    inst.SetParamValue(m_memoryTypeID, this.m_chanIndexFirmwareParameter, chan, dspChannel, false);
                }
                // For these two channel parameters the unique tone enable is forced to 1,
                // overriding the m_uniqueEnable written just above.
                if (this.m_chanIndexFirmwareParameter == ParamIdentifier.Chan_Index_14 || this.m_chanIndexFirmwareParameter == ParamIdentifier.Band_Gain_Beeper_Channel_14)
                {
                    if (this.m_uniqueToneEnableFirmwareParameter != (ParamIdentifier)(-1))
                    {
                        inst.SetParamValue(m_memoryTypeID, this.m_uniqueToneEnableFirmwareParameter, chan, 1D, false);
                    }
                }
            }
        }

        #endregion --- DoChangesToAdjustmentsAfterPositionChanges ---

        #region --- ChangeThingsThatAffectOtherAdjustments ---
        /// <summary>
        /// Change things that affect other adjustments
        /// </summary>
        protected virtual void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument inst = (HIAInstrument)ParentInstrument;
            IFittingMdaV1 fittingMda = (IFittingMdaV1)ParentInstrument.FittingMDA;

            if (ParentInstrument.IndicatorMgr != null)
            {
                // Only this adjustment's tone taper enabled state is reset.
                ParentInstrument.IndicatorMgr.ResetIndividualToneTaperEnabledState(this);
            }

            //sync the other adjustments based on a threshold level so that they still sound audible but do not sound as loud on the instrument
            if ((m_positionsForVoice != null && m_positionsForVoice[e.NewPosition] != m_positionsForVoice[e.OldPosition]) ||
                (GetPresentationType(e.OldPosition).IsTone() != GetPresentationType(e.NewPosition).IsTone()))
            {
               
                if (m_indicatorLevelAdjustmentName != "")
                {
                    CommonAdjustmentFunctions.ExecuteBeepTonesLevelRules(inst, m_indicatorLevelAdjustmentName,
                      ParentInstrument.Side, fittingMda.PediatricGroup);
                }

                if (m_indicatorLevelAdjustmentName2 != "")
                {
                    CommonAdjustmentFunctions.ExecuteBeepTonesLevelRules(inst, m_indicatorLevelAdjustmentName2,
                        ParentInstrument.Side, fittingMda.PediatricGroup);
                }
            }

            if (m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.UnifiedIndicatorAlerts))
            {
                var oldPosPresentationType = GetPresentationType(e.OldPosition);
                var newPosPresentationType = GetPresentationType(e.NewPosition);

                SyncAlertAdjustmentAfterPositionChange(oldPosPresentationType.IsVoice(), 
                                                       newPosPresentationType.IsVoice());

                // Only if the presentation type switched between tone/voice
                if (oldPosPresentationType.IsVoice() != newPosPresentationType.IsVoice())
                {
                    // After a tone/voice switch the newly enabled indicator is set to the average
                    // level, using the first level name and falling back to the second.
                    ParentInstrument.IndicatorMgr.SetNewlyEnabledIndicatorToAverageLevel(m_indicatorLevelAdjustmentName != ""
                                                                    ? m_indicatorLevelAdjustmentName
                                                                    : m_indicatorLevelAdjustmentName2);
                }
            }
        }

        /// <summary>
        /// Sync the indicator alert adjustment based on changes to this BeepTones adjustment
        /// </summary>
        /// <param name="oldPositionWasVoice"></param>
        /// <param name="newPositionIsVoice"></param>
        public virtual void SyncAlertAdjustmentAfterPositionChange(bool oldPositionWasVoice, bool newPositionIsVoice, 
                                                                   bool updateEnabledState = true)
        {
            // Nothing happens when no alert adjustment name is set or the named adjustment is
            // missing.
            if (m_indicatorAlertAdjustmentName != string.Empty && m_parentInstrument.Adjustments[m_indicatorAlertAdjustmentName] != null)
            {
                var alertAdjustment = (HIAAdjustmentBase)m_parentInstrument.Adjustments[m_indicatorAlertAdjustmentName];

                // change alerts taper
                if (oldPositionWasVoice && !newPositionIsVoice)
                {
                    // Leaving voice saves the alert position and parks the alert at 0; returning
                    // to voice restores the saved position.
                    m_savedSpeechCue = alertAdjustment.Position;
                    alertAdjustment.Position = 0;
                }
                else if (!oldPositionWasVoice & newPositionIsVoice)
                {
                    alertAdjustment.Position = m_savedSpeechCue;
                }

                // Update alert Enabled state
                if (updateEnabledState)
                    alertAdjustment.SetEnabledInternal(CurrentPresentationType.IsVoice());
            }
        }

        /// <summary>
        /// Sets the Performance String based on the position
        /// </summary>
        /// <param name="position">The position to set the Performance String</param>
        protected virtual void CalculateAndSetPerformanceString(int position)
        {
            // Without voice data every position is a frequency and is shown in Hz, for example a
            // taper value of 1000 is shown as "1000 Hz".
            if (m_positionsForVoice == null)
            {
                SetPerformanceString((Taper[position]) + " Hz");
                return;
            }
            if (!m_positionsForVoice[position] && Taper[position] != 0)
            {
                SetPerformanceString((Taper[position]) + " Hz");
                return;
            }

            // Speech and zero-value positions show the prepared phrase text; nothing is shown if
            // that list was never filled.
            if (m_performanceStringList != null)
            {
                SetPerformanceString(m_performanceStringList[position]);
            }
        }

        #endregion --- ChangeThingsThatAffectOtherAdjustments ---
        #endregion InstrumentAdjustmentBaseImplementation

        #region IPresentationAdjustmentImplementation
        /// <summary>
        /// Updates the current taper based on a new voice set.
        /// </summary>
        /// <param name="data">Updates the taper based on a List of VoiceSetPhrases</param>
        public virtual void UpdateTaper(List<VoiceSetPhrase> data)
        {
            // The taper is rebuilt from the lookup and the voice phrases are appended after the
            // tone positions, so voice positions always follow all tone positions.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            // m_positionsForVoice must already exist, since it is cleared rather than created
            // here.
            m_positionsForVoice.Clear();


            for (int i = 0; i < Taper.Count; i++)
            {
                m_positionsForVoice.Add(false);
            }

            // Slot 0 holds the average-600-Hz text and phrase texts follow; for example 3 phrases
            // give 4 descriptions.
            string[] descriptionsArray = new string[data.Count + 1];
            descriptionsArray[0] = AudiologyTranslator.GetString(AudiologyStringKeys.BeepTonesPerformanceStringAverage600Hz);
            int counter = 1;
            foreach (VoiceSetPhrase voiceSetPhraseText in data)
            {
                descriptionsArray[counter] = voiceSetPhraseText.Text;

                Taper.Add(voiceSetPhraseText.Index);
                m_positionsForVoice.Add(true);

                // Only the last phrase's type is kept, so all phrases in a set are expected to
                // share one type.
                m_voicePhraseType = voiceSetPhraseText.VoicePhraseType;

                counter++;
            }

            m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(m_name, descriptionsArray, m_taper);
            m_ToolTipList = m_performanceStringList;
            m_performanceListFilled = true;

            // Disabled when only one position remains, since there is nothing to choose.
            SetEnabled(Taper.Count > 1);

            // A position past the rebuilt taper falls back to the default frequency position,
            // writing parameters internally.
            if (m_position >= Taper.Count)
            {
                SetPositionInternally(m_defaultFrequencyPosition);
            }
            OnTaperChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Getter for presentation type
        /// </summary>
        public IndicatorPresentationType CurrentPresentationType
        {
            get
            {
                return GetPresentationType(Position);
            }
        }

        /// <summary>
        /// Returns the presentation type at the current position
        /// </summary>
        /// <returns>IndicatorPresentationType</returns>
        protected virtual IndicatorPresentationType GetPresentationType(int position)
        {
            // check if it's currently voice type
            if (m_positionsForVoice != null && position < m_positionsForVoice.Count)
            {
                if (m_positionsForVoice[position])
                {
                    return IndicatorPresentationType.VoiceFullList;
                }
            }

            // check if it should be voice type by default based on the taper
            int numberOfTonePositions = Taper.Count;
            if (m_positionsForVoice != null)
            {
                // Counts tone positions; more than one allows choosing tones, exactly one gives
                // ToneOnly.
                numberOfTonePositions = m_positionsForVoice.FindAll(isVoice => !isVoice).Count;
            }

            return numberOfTonePositions > 1 ? IndicatorPresentationType.Tone : IndicatorPresentationType.ToneOnly;
        }

        /// <summary>
        /// Whether or not speech has been selected as an indicator tone
        /// </summary>
        public virtual bool IsSpeechAvailable
        {
            get
            {
                bool returnVal = false;
                if (m_positionsForVoice != null)
                {
                    foreach (bool p in m_positionsForVoice)
                    {
                        if (p)
                        {
                            returnVal = true;
                            break;
                        }
                    }
                }

                return returnVal;
            }
        }
        #endregion IPresentationAdjustmentImplementation

        public virtual void RefreshFirmwareParameterBasedOnVCIndex()
        {
            // intentionally left blank
        }
    }
}
