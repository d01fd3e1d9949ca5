using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    #region BeepTonesEnabled
    /// <summary>
    /// Controls if beep tones are enabled when VC control is decreased while program is selected.
    /// </summary>
    public class HIAVCDecreaseBeepTonesEnabledAdjustment : HIABeepTonesEnabledAdjustmentBase
    {
        #region Constructor
        /// <summary>
        /// Constructor for the <see cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.Adjustments.HIAVCDecreaseBeepTonesEnabledAdjustment"/>.
        /// </summary>
        public HIAVCDecreaseBeepTonesEnabledAdjustment()
            : base()
        {
            // This name must match the m_name of the decrease frequency and level adjustments
            // below, and of the entries used for taper lookup, since the adjustments are linked
            // only by these strings.
            m_name = "VCDecreaseBeepTonesEnabled";
            // The on/off flag for the decrease tone is written to this firmware parameter; the
            // frequency and level live in separate parameters owned by the sibling adjustments.
            m_enabledFirmwareParameter = ParamIdentifier.D_VC_DOWN_TONE;
            // These two names must match the m_name strings of the decrease frequency and level
            // adjustments exactly, or the enabled adjustment cannot find its partners.
            m_frequencyAdjustmentName = "VCDecreaseBeepTonesFrequency";
            m_levelAdjustmentName = "VCDecreaseBeepTonesLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ADJ_VOLUME_CONTROL_DECREASE_TONE_ENABLED_TT);
        }
        #endregion

        #region OnParentSet
        /// <summary>
        /// Override OnParentSet to determine taper and lookup values.
        /// </summary>
        protected override void OnParentSet()
        {
            // The cast throws InvalidCastException if the parent instrument is not an
            // HIAInstrument. The taper is keyed by m_name, so the name must be set before the
            // parent is.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }
        #endregion
    }
    #endregion

    #region BeepTonesFrequency
    /// <summary>
    ///  Controls the frequency of the beep tones when VC control is decreased while program is selected.
    /// </summary>
    public class HIAVCDecreaseBeepTonesFrequencyAdjustment : HIABeepTonesFrequencyAdjustmentBase, IIndicatorFrequency
    {
        #region Constructor
        /// <summary>
        /// Constructor for the <see cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.Adjustments.HIAVCDecreaseBeepTonesFrequencyAdjustment"/>.
        /// </summary>
        public HIAVCDecreaseBeepTonesFrequencyAdjustment()
            : base()
        {
            // Must equal m_frequencyAdjustmentName of the decrease enabled adjustment and
            // m_indicatorFrequencyAdjustmentName of the decrease level adjustment.
            m_name = "VCDecreaseBeepTonesFrequency";
            m_asToneParameter = ParamIdentifier.D_VC_DOWN_TONE_FREQ;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ADJ_VOLUME_CONTROL_DECREASE_TONE_FREQUENCY_TT);
            m_frequencyFirmwareParameter = ParamIdentifier.D_VC_DOWN_TONE_FREQ_TONE_F;
            // The same SPL parameter is set on the decrease level adjustment, so frequency and
            // level act on one shared acoustic level.
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.D_VC_DOWN_TONE_SPL;
            m_indicatorLevelAdjustmentName = "VCDecreaseBeepTonesLevel";
            // This adjustment picks tone positions from its taper rather than a list of
            // frequencies.
            m_adjustmentSupportsFrequencies = false;
            // Created empty here so OnParentSet can always Clear and refill it without a null
            // check.
            m_positionsForVoice = new List<bool>();
        }
        #endregion

        #region OnParentSet
        /// <summary>
        /// Override OnParentSet to determine taper and lookup values.
        /// </summary>
        protected override void OnParentSet()
        {
            // The taper is looked up first because every later step in this method reads Taper.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);

            // Check for voice messaging capability
            m_performanceStringList = 
                ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList
                (Name, new string[] { AudiologyTranslator.GetString(AudiologyStringKeys.VOICE) }, Taper);
            // GetValue(0) throws IndexOutOfRangeException if the lookup returns an empty array, so
            // at least one performance string is required.
            m_performanceString = (string)m_performanceStringList.GetValue(0);
            // Set only after the list and the first string are assigned, so readers never see the
            // flag with a stale list.
            m_performanceListFilled = true;

            // Voice Warbling enabled or not
            SetEnabled(Taper.Count > 1);

            // Setup positionsForVoice with enabled = false
            m_positionsForVoice.Clear();
            // One flag per taper position, all false, so the list is indexed like the taper.
            // Clearing first keeps the count equal to Taper.Count when the parent is set again;
            // for a taper of 4 positions the list holds 4 falses.
            for (int i = 0; i < Taper.Count; i++)
                m_positionsForVoice.Add(false);
        }
        #endregion

        #region HIABeepTonesFrequencyAdjustmentBaseImplementation
        /// <summary>
        /// Gets an array of frequencies to use for warble beeps. A warble beep is coarse frequency followed by a fine frequency to determine a proper starting frequency
        /// for the while loop that follows. If the function does not explicitly return values than it will default to the values in <see cref="GetStarterFrequencyDefaults"/>.
        /// </summary>
        /// <returns>Int array of frequencies to use for searching, first value is the coarse frequency and the second value is the fine frequency.</returns>
        public virtual int[] GetWarbleToneFrequencies()
        {
            // Two values: the coarse frequency comes first and the fine frequency second.
            return new int[] { 1500, 2000 };
        }
        #endregion
    }
    #endregion

    #region BeepTonesLevel
    /// <summary>
    /// Controls the level of the beep tones when VC control is decreased while program is selected.
    /// </summary>
    public class HIAVCDecreaseBeepTonesLevelAdjustment : HIABeepTonesLevelAdjustmentBase
    {
        #region Constructor
        /// <summary>
        /// Constructor for the <see cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.Adjustments.HIAVCDecreaseBeepTonesLevelAdjustment"/>.
        /// </summary>
        public HIAVCDecreaseBeepTonesLevelAdjustment()
            : base()
        {
            // Must equal m_levelAdjustmentName of the decrease enabled adjustment and
            // m_indicatorLevelAdjustmentName of the decrease frequency adjustment.
            m_name = "VCDecreaseBeepTonesLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ADJ_VOLUME_CONTROL_DECREASE_TONE_LEVEL_TT);
            // This is the SPL parameter shared with the decrease frequency adjustment.
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.D_VC_DOWN_TONE_SPL;
            m_indicatorFrequencyAdjustmentName = "VCDecreaseBeepTonesFrequency";
        }
        #endregion
    }
    #endregion

    #region BeepTonesEnabled
    /// <summary>
    /// Controls if beep tones are enabled when VC control is increased while program is selected.
    /// </summary>
    public class HIAVCIncreaseBeepTonesEnabledAdjustment : HIABeepTonesEnabledAdjustmentBase
    {
        #region Constructor
        /// <summary>
        /// Constructor for the <see cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.Adjustments.HIAVCIncreaseBeepTonesEnabledAdjustment"/>.
        /// </summary>
        public HIAVCIncreaseBeepTonesEnabledAdjustment()
            : base()
        {
            // This name must match the m_name of the increase frequency and level adjustments, and
            // the taper lookup entries.
            m_name = "VCIncreaseBeepTonesEnabled";
            m_enabledFirmwareParameter = ParamIdentifier.D_VC_UP_TONE;
            // These names must match the m_name strings of the increase frequency and level
            // adjustments.
            m_frequencyAdjustmentName = "VCIncreaseBeepTonesFrequency";
            m_levelAdjustmentName = "VCIncreaseBeepTonesLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ADJ_VOLUME_CONTROL_INCREASE_TONE_ENABLED_TT);
        }
        #endregion

        #region OnParentSet
        /// <summary>
        /// Override OnParentSet to determine taper and lookup values.
        /// </summary>
        protected override void OnParentSet()
        {
            // The cast fails if the parent is not an HIAInstrument.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }
        #endregion
    }
    #endregion

    #region BeepTonesFrequency
    /// <summary>
    ///  Controls the frequency of the beep tones when VC control is increased while program is selected.
    /// </summary>
    public class HIAVCIncreaseBeepTonesFrequencyAdjustment : HIABeepTonesFrequencyAdjustmentBase, IIndicatorFrequency
    {
        #region Constructor
        /// <summary>
        /// Constructor for the <see cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.Adjustments.HIAVCIncreaseBeepTonesFrequencyAdjustment"/>.
        /// </summary>
        public HIAVCIncreaseBeepTonesFrequencyAdjustment()
            : base()
        {
            // Must equal the names used by the increase enabled and level adjustments.
            m_name = "VCIncreaseBeepTonesFrequency";
            m_asToneParameter = ParamIdentifier.D_VC_UP_TONE_FREQ;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ADJ_VOLUME_CONTROL_INCREASE_TONE_FREQUENCY_TT);
            m_frequencyFirmwareParameter = ParamIdentifier.D_VC_UP_TONE_FREQ_TONE_F;
            // This is shared with the increase level adjustment.
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.D_VC_UP_TONE_SPL;
            m_indicatorLevelAdjustmentName = "VCIncreaseBeepTonesLevel";
            m_adjustmentSupportsFrequencies = false;
            m_positionsForVoice = new List<bool>();
        }
        #endregion

        #region OnParentSet
        /// <summary>
        /// Override OnParentSet to determine taper and lookup values.
        /// </summary>
        protected override void OnParentSet()
        {
            // Looked up before the steps below that read Taper.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);

            // Check for voice messaging capability
            m_performanceStringList =
                ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList
                (Name, new string[] { AudiologyTranslator.GetString(AudiologyStringKeys.VOICE) }, Taper);
            // This needs a non-empty performance string array.
            m_performanceString = (string)m_performanceStringList.GetValue(0);
            m_performanceListFilled = true;

            // Voice Warbling enabled or not
            SetEnabled(Taper.Count > 1);

            // Setup positionsForVoice with enabled = false
            m_positionsForVoice.Clear();
            // The flags are rebuilt with one false per taper position.
            for (int i = 0; i < Taper.Count; i++)
                m_positionsForVoice.Add(false);
        }
        #endregion

        #region HIABeepTonesFrequencyAdjustmentBaseImplementation
        /// <summary>
        /// Gets an array of frequencies to use for warble beeps. A warble beep is coarse frequency followed by a fine frequency to determine a proper starting frequency
        /// for the while loop that follows. If the function does not explicitly return values than it will default to the values in <see cref="GetStarterFrequencyDefaults"/>.
        /// </summary>
        /// <returns>Int array of frequencies to use for searching, first value is the coarse frequency and the second value is the fine frequency.</returns>
        public int[] GetWarbleToneFrequencies()
        {
            // This method is not virtual, unlike its siblings, so a derived class can only hide it
            // with new and calls through a base reference will not see the replacement.
            return new int[] { 1500, 2000 };
        }
        #endregion
    }
    #endregion

    #region BeepTonesLevel
    /// <summary>
    /// Controls the level of the beep tones when VC control is increased while program is selected.
    /// </summary>
    public class HIAVCIncreaseBeepTonesLevelAdjustment : HIABeepTonesLevelAdjustmentBase
    {
        #region Constructor
        /// <summary>
        /// Constructor for the <see cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.Adjustments.HIAVCIncreaseBeepTonesLevelAdjustment"/>.
        /// </summary>
        public HIAVCIncreaseBeepTonesLevelAdjustment()
            : base()
        {
            // Must equal the names used by the increase enabled and frequency adjustments.
            m_name = "VCIncreaseBeepTonesLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ADJ_VOLUME_CONTROL_INCREASE_TONE_LEVEL_TT);
            // This is shared with the increase frequency adjustment.
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.D_VC_UP_TONE_SPL;
            m_indicatorFrequencyAdjustmentName = "VCIncreaseBeepTonesFrequency";
        }
        #endregion
    }
    #endregion

    #region BeepTonesEnabled
    /// <summary>
    /// Controls if beep tones are enabled when VC control is at maximum gain setting while program is selected.
    /// </summary>
    public class HIAVCMaxBeepTonesEnabledAdjustment : HIABeepTonesEnabledAdjustmentBase
    {
        #region Constructor
        /// <summary>
        /// Constructor for the <see cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.Adjustments.HIAVCMaxBeepTonesEnabledAdjustment"/>.
        /// </summary>
        public HIAVCMaxBeepTonesEnabledAdjustment()
            : base()
        {
            // This name must match the m_name of the max frequency and level adjustments, and the
            // taper lookup entries.
            m_name = "VCMaxBeepTonesEnabled";
            m_enabledFirmwareParameter = ParamIdentifier.D_VC_MAX_TONE;
            m_frequencyAdjustmentName = "VCMaxBeepTonesFrequency";
            m_levelAdjustmentName = "VCMaxBeepTonesLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ADJ_VOLUME_CONTROL_MAX_TONE_ENABLED_TT);
            // The max and min tone adjustments are stored in user memory; the decrease and
            // increase ones keep the base class memory type.
            m_memoryTypeID = MemoryTypeID.User;
        }
        #endregion

        #region OnParentSet
        /// <summary>
        /// Override OnParentSet to determine taper and lookup values.
        /// </summary>
        protected override void OnParentSet()
        {
            // The cast fails if the parent is not an HIAInstrument.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }
        #endregion
    }
    #endregion

    #region BeepTonesFrequency
    /// <summary>
    ///  Controls the frequency of the beep tones when VC control is at maximum gain setting while program is selected.
    /// </summary>
    public class HIAVCMaxBeepTonesFrequencyAdjustment : HIABeepTonesFrequencyAdjustmentBase, IIndicatorFrequency
    {
        #region Constructor
        /// <summary>
        /// Constructor for the <see cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.Adjustments.HIAVCMaxBeepTonesFrequencyAdjustment"/>.
        /// </summary>
        public HIAVCMaxBeepTonesFrequencyAdjustment()
            : base()
        {
            // Must equal the names used by the max enabled and level adjustments.
            m_name = "VCMaxBeepTonesFrequency";
            m_asToneParameter = ParamIdentifier.D_VC_MAX_TONE_FREQ;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ADJ_VOLUME_CONTROL_MAX_TONE_FREQUENCY_TT);
            m_frequencyFirmwareParameter = ParamIdentifier.D_VC_MAX_TONE_FREQ_TONE_F;
            // This is shared with the max level adjustment.
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.D_VC_MAX_TONE_SPL;
            m_indicatorLevelAdjustmentName = "VCMaxBeepTonesLevel";
            m_adjustmentSupportsFrequencies = false;
            m_positionsForVoice = new List<bool>();
            // This must match the memory type of the max enabled and level adjustments so the
            // three settings are kept together.
            m_memoryTypeID = MemoryTypeID.User;
        }
        #endregion

        #region OnParentSet
        /// <summary>
        /// Override OnParentSet to determine taper and lookup values.
        /// </summary>
        protected override void OnParentSet()
        {
            // Looked up before the steps below that read Taper.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);

            // Check for voice messaging capability
            m_performanceStringList =
                ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList
                (Name, new string[] { AudiologyTranslator.GetString(AudiologyStringKeys.VOICE) }, Taper);
            // This needs a non-empty performance string array.
            m_performanceString = (string)m_performanceStringList.GetValue(0);
            // This marks the performance list as ready.
            m_performanceListFilled = true;

            // Voice Warbling enabled or not
            SetEnabled(Taper.Count > 1);

            // Setup positionsForVoice with enabled = false
            m_positionsForVoice.Clear();
            // The flags are rebuilt with one false per taper position.
            for (int i = 0; i < Taper.Count; i++)
                m_positionsForVoice.Add(false);
        }
        #endregion

        #region HIABeepTonesFrequencyAdjustmentBaseImplementation
        /// <summary>
        /// Gets an array of frequencies to use for warble beeps. A warble beep is coarse frequency followed by a fine frequency to determine a proper starting frequency
        /// for the while loop that follows. If the function does not explicitly return values than it will default to the values in <see cref="GetStarterFrequencyDefaults"/>.
        /// </summary>
        /// <returns>Int array of frequencies to use for searching, first value is the coarse frequency and the second value is the fine frequency.</returns>
        public virtual int[] GetWarbleToneFrequencies()
        {
            // Three values here, against two for decrease and increase, so callers must not assume
            // a fixed length.
            return new int[] { 500, 1500, 2000 };
        }
        #endregion
    }
    #endregion

    #region BeepTonesLevel
    /// <summary>
    /// Controls the level of the beep tones when VC control is at maximum gain setting while program is selected.
    /// </summary>
    public class HIAVCMaxBeepTonesLevelAdjustment : HIABeepTonesLevelAdjustmentBase
    {
        #region Constructor
        /// <summary>
        /// Constructor for the <see cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.Adjustments.HIAVCMaxBeepTonesLevelAdjustment"/>.
        /// </summary>
        public HIAVCMaxBeepTonesLevelAdjustment()
            : base()
        {
            // Must equal the names used by the max enabled and frequency adjustments.
            m_name = "VCMaxBeepTonesLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ADJ_VOLUME_CONTROL_MAX_TONE_LEVEL_TT);
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.D_VC_MAX_TONE_SPL;
            m_indicatorFrequencyAdjustmentName = "VCMaxBeepTonesFrequency";
            // This uses user memory, as the max enabled and frequency adjustments do.
            m_memoryTypeID = MemoryTypeID.User;
        }
        #endregion
    }
    #endregion

    #region BeepTonesEnabled
    /// <summary>
    /// Controls if beep tones are enabled when VC control is at minimum gain setting while program is selected.
    /// </summary>
    public class HIAVCMinBeepTonesEnabledAdjustment : HIABeepTonesEnabledAdjustmentBase
    {
        #region Constructor
        /// <summary>
        /// Constructor for the <see cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.Adjustments.HIAVCMinBeepTonesEnabledAdjustment"/>.
        /// </summary>
        public HIAVCMinBeepTonesEnabledAdjustment()
            : base()
        {
            // This name must match the m_name of the min frequency and level adjustments, and the
            // taper lookup entries.
            m_name = "VCMinBeepTonesEnabled";
            m_enabledFirmwareParameter = ParamIdentifier.D_VC_MIN_TONE;
            m_frequencyAdjustmentName = "VCMinBeepTonesFrequency";
            m_levelAdjustmentName = "VCMinBeepTonesLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ADJ_VOLUME_CONTROL_MIN_TONE_ENABLED_TT);
            // This uses user memory, as the other min tone adjustments do.
            m_memoryTypeID = MemoryTypeID.User;
        }
        #endregion

        #region OnParentSet
        /// <summary>
        /// Override OnParentSet to determine taper and lookup values.
        /// </summary>
        protected override void OnParentSet()
        {
            // The cast fails if the parent is not an HIAInstrument.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }
        #endregion
    }
    #endregion

    #region BeepTonesFrequency
    /// <summary>
    ///  Controls the frequency of the beep tones when VC control is at minimum gain setting while program is selected.
    /// </summary>
    public class HIAVCMinBeepTonesFrequencyAdjustment : HIABeepTonesFrequencyAdjustmentBase, IIndicatorFrequency
    {
        #region Constructor
        /// <summary>
        /// Constructor for the <see cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.Adjustments.HIAVCMinBeepTonesFrequencyAdjustment"/>.
        /// </summary>
        public HIAVCMinBeepTonesFrequencyAdjustment()
            : base()
        {
            // Must equal the names used by the min enabled and level adjustments.
            m_name = "VCMinBeepTonesFrequency";
            m_asToneParameter = ParamIdentifier.D_VC_MIN_TONE_FREQ;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ADJ_VOLUME_CONTROL_MIN_TONE_FREQUENCY_TT);
            m_frequencyFirmwareParameter = ParamIdentifier.D_VC_MIN_TONE_FREQ_TONE_F;
            // This is shared with the min level adjustment.
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.D_VC_MIN_TONE_SPL;
            m_indicatorLevelAdjustmentName = "VCMinBeepTonesLevel";
            m_adjustmentSupportsFrequencies = false;
            m_positionsForVoice = new List<bool>();
            // This must match the min enabled and level adjustments.
            m_memoryTypeID = MemoryTypeID.User;
        }
        #endregion

        #region OnParentSet
        /// <summary>
        /// Override OnParentSet to determine taper and lookup values.
        /// </summary>
        protected override void OnParentSet()
        {
            // Looked up before the steps below that read Taper.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);

            // Check for voice messaging capability
            m_performanceStringList =
                ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList
                (Name, new string[] { AudiologyTranslator.GetString(AudiologyStringKeys.VOICE) }, Taper);
            // This needs a non-empty performance string array.
            m_performanceString = (string)m_performanceStringList.GetValue(0);
            m_performanceListFilled = true;

            // Voice Warbling enabled or not
            SetEnabled(Taper.Count > 1);

            // Setup positionsForVoice with enabled = false
            m_positionsForVoice.Clear();
            // The flags are rebuilt with one false per taper position.
            for (int i = 0; i < Taper.Count; i++)
                m_positionsForVoice.Add(false);
        }
        #endregion

        #region HIABeepTonesFrequencyAdjustmentBaseImplementation
        /// <summary>
        /// Gets an array of frequencies to use for warble beeps. A warble beep is coarse frequency followed by a fine frequency to determine a proper starting frequency
        /// for the while loop that follows. If the function does not explicitly return values than it will default to the values in <see cref="GetStarterFrequencyDefaults"/>.
        /// </summary>
        /// <returns>Int array of frequencies to use for searching, first value is the coarse frequency and the second value is the fine frequency.</returns>
        public virtual int[] GetWarbleToneFrequencies()
        {
            // Three values, as for max.
            return new int[] { 500, 1500, 2000 };
        }
        #endregion
    }
    #endregion

    #region BeepTonesLevel
    /// <summary>
    /// Controls the level of the beep tones when VC control is at minimum gain setting while program is selected.
    /// </summary>
    public class HIAVCMinBeepTonesLevelAdjustment : HIABeepTonesLevelAdjustmentBase
    {
        #region Constructor
        /// <summary>
        /// Constructor for the <see cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.Adjustments.HIAVCMinBeepTonesLevelAdjustment"/>.
        /// </summary>
        public HIAVCMinBeepTonesLevelAdjustment()
            : base()
        {
            // Must equal the names used by the min enabled and frequency adjustments.
            m_name = "VCMinBeepTonesLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ADJ_VOLUME_CONTROL_MIN_TONE_LEVEL_TT);
            // This is shared with the min frequency adjustment.
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.D_VC_MIN_TONE_SPL;
            m_indicatorFrequencyAdjustmentName = "VCMinBeepTonesFrequency";
            // This uses user memory, as the min enabled and frequency adjustments do.
            m_memoryTypeID = MemoryTypeID.User;
        }
        #endregion
    }
    #endregion
}
