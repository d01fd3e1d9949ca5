/*
 * Defines three linked adjustments for the StreamBoost memory-change beep tone: enabled, frequency
 * and level. They refer to one another by name, since the enabled adjustment names the frequency
 * and level adjustments and those two name each other. Each constructor binds its own firmware
 * parameters, and the frequency and level adjustments share the same acoustic level parameter. The
 * enabled adjustment blocks manual changes and, after each change, recalculates the availability
 * of the matching indicator. The frequency adjustment loads its taper and performance strings when
 * its parent is set, turns voice off for every position, and reports a fixed set of warble
 * frequencies. The level adjustment only sets fields in its constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// Overridden adjustment for play tone when changing from Music or Voice to Music+ (StreamBoost)
    /// </summary>
    public sealed class TruLinkStreamBoostMemoryChangeBeepToneEnabled : HIABeepTonesEnabledAdjustmentBase
    {
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The base class applies the change first, so the indicator's availability is computed
            // from the updated state.
            base.ChangeThingsThatAffectMyself(e);

            // If the instrument has no indicator registered under this ID, the availability step
            // is skipped.
            if (m_parentInstrument.IndicatorMgr.Indicators.TryGetValue(IndicatorID.TruLinkStreamBoostMemoryChange,
                    out var indicator))
            {
                ((IndicatorBase)indicator).CalculateAvailableState(((IFittingMdaV1)m_parentInstrument.FittingMDA).PediatricGroup);
            }
        }

        /// <summary>
        /// Only the taper is loaded here, and the base OnParentSet is not called.
        /// </summary>
        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        public TruLinkStreamBoostMemoryChangeBeepToneEnabled()
            : base()
        {
            // PreventManualChanges is set to true.
            PreventManualChanges = true;
            m_name = "TruLinkStreamBoostMemoryChangeBeepToneEnabled";
            // The names below must match the m_name values set in the frequency and level
            // constructors for the adjustments to find each other.
            m_enabledFirmwareParameter = ParamIdentifier.MemoryChangeIndicationBoostBeepToneEnabled;
            m_frequencyAdjustmentName = "TruLinkStreamBoostMemoryChangeBeepToneFrequency";
            m_levelAdjustmentName = "TruLinkStreamBoostMemoryChangeBeepToneLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_Adjustments_HIAMemoryChangeBeepTonesEnabled_ToolTip);
        }
    }

    #region Beep Tone Frequency Adjustment
    /// <summary>
    /// Frequency adjustment used for play tone when changing from Music or Voice to Music+ (StreamBoost)
    /// </summary>
    public class TruLinkStreamBoostMemoryChangeBeepToneFrequency : HIABeepTonesFrequencyAdjustmentBase, IIndicatorFrequency
    {
        public TruLinkStreamBoostMemoryChangeBeepToneFrequency()
        {
            m_name = "TruLinkStreamBoostMemoryChangeBeepToneFrequency";
            m_indicatorLevelAdjustmentName = "TruLinkStreamBoostMemoryChangeBeepToneLevel";
            // The frequency and level adjustments use the same acoustic level parameter.
            m_frequencyFirmwareParameter = ParamIdentifier.MemoryChangeIndicationBoostMusicMaxDesFreq;
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.MemoryChangeIndicationBoostMusicMaxDesFreqLevel;
            //Use this FP to set the warble level to match the standard warble level
            m_asToneParameter = ParamIdentifier.MemoryChangeIndicationWarbleLevel;
            m_speechIndexParameter = ParamIdentifier.MemoryChangeIndicationBoostVoiceWeightFreq;
            m_speechLevelParameter = ParamIdentifierAcoustic.MemoryChangeIndicationBoostVoiceWeight;
            // Frequency support is off and the voice list starts empty, to be filled in
            // OnParentSet.
            m_adjustmentSupportsFrequencies = false;
            m_positionsForVoice = new List<bool>();
        }

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);

            // The localized OFF string is passed with the taper, and the first list entry becomes
            // the initial performance string.
            m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.
                FillPerformanceStringList(Name, new[] { AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_InstrumentBase_Hia_HIATaperLookup_OFF) }, Taper);
            m_performanceString = (string)m_performanceStringList.GetValue(0);
            m_performanceListFilled = true;

            // With a taper of only one position, the adjustment stays disabled.
            SetEnabled(Taper.Count > 1);

            // For now, disable the voice for only the special Wireless warble memory.
            m_positionsForVoice.Clear();
            // One false is added for each taper position, so voice is off everywhere and the list
            // length matches the taper.
            for (int i = 0; i < Taper.Count; i++)
            {
                m_positionsForVoice.Add(false);
            }
        }

        public virtual int[] GetWarbleToneFrequencies()
        {
            // A new array is returned on every call, with the values 500, 800 and 1000 in that
            // order.
            return new int[]{500, 800, 1000};
        }
    }
    #endregion

    #region Beep Tone Level Adjustment
    /// <summary>
    /// Level adjustment used for play tone when changing from Music or Voice to Music+ (StreamBoost)
    /// </summary>
    public sealed class TruLinkStreamBoostMemoryChangeBeepToneLevel : HIABeepTonesLevelAdjustmentBase
    {
        /// <summary>
        /// The names here pair this level adjustment with its frequency adjustment and bind its
        /// music and voice level parameters.
        /// </summary>
        public TruLinkStreamBoostMemoryChangeBeepToneLevel() : base()
        {
            m_name = "TruLinkStreamBoostMemoryChangeBeepToneLevel";
            m_indicatorFrequencyAdjustmentName = "TruLinkStreamBoostMemoryChangeBeepToneFrequency";
            // This acoustic level parameter is the same one the frequency adjustment sets.
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.MemoryChangeIndicationBoostMusicMaxDesFreqLevel;
            m_acousticSpeechLevelFirmwareParameter = ParamIdentifierAcoustic.MemoryChangeIndicationBoostVoiceWeight;
            m_speechLevelFirmwareParameter = ParamIdentifier.MemoryChangeIndicationBoostVoiceWeight;
        }
    }
    #endregion
}
