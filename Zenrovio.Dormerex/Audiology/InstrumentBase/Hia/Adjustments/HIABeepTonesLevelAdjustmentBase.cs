/*
 * Maps a taper position to the level of the instrument's indicator outputs (tones and voice) and
 * writes it to firmware for a set of channels and one or two memory blocks. OnParentSet builds the
 * taper name from suffixes, decides SSI command support and, with dynamic tapers, disables
 * positions outside the instrument's speech level range. Position changes funnel into
 * ChangeThingsThatAffectMyself, which writes through the instrument, adopts the position it
 * actually reached, then refreshes related tone indexes, the cue level, subclass hooks and the
 * performance string. CalculateToneLevels narrows the enabled positions to the instrument's output
 * curve, and IsMin/IsMax are derived from the recorded limits. Two flags, m_syncingAdjustment and
 * m_suppressCueLevelUpdate, are set only for the duration of a call and reset in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// This class is a base class for the adjustments that set the level of the
    /// instrument's indicator (beep tone and voice) outputs.
    /// </summary>
    public class HIABeepTonesLevelAdjustmentBase : HIAInstrumentAdjustmentBase, IIndicatorLevel
    {
        #region Fields

        /// <summary>
        /// Sentinels meaning "not assigned by a subclass"; MemoryBlocksToWrite and
        /// ChangeThingsThatAffectMyself compare against them to decide whether a mirror block or a
        /// speech level parameter is written.
        /// </summary>
        private const ParamIdentifierAcoustic InvalidAcousticParameter = unchecked((ParamIdentifierAcoustic)(-1));
        private const ParamIdentifier InvalidParameter = (ParamIdentifier)(-1);
        private const MemoryTypeID InvalidMemoryTypeID = (MemoryTypeID)(-1);

        /// <summary>
        /// Assigned only in the non-dynamic branch of OnParentSet; in the platform branch with a
        /// firmware ID other than 1 and a nonzero version below 2.13 it keeps whatever value it
        /// already had.
        /// </summary>
        protected bool m_supportsSSICommand;
        /// <summary>
        /// True only while a sync drives the position; it lets ChangeThingsThatAffectMyself write a
        /// position that the taper marks as disabled instead of rejecting it.
        /// </summary>
        protected bool m_syncingAdjustment;
        /// <summary>
        /// The primary memory block: it is always written and is the only block read back in
        /// OnSyncPositionWithParameters.
        /// </summary>
        protected MemoryTypeID m_memoryTypeID;
        /// <summary>
        /// Cached results of OnRecalculateIsMin/OnRecalculateIsMax; the IsMin and IsMax overrides
        /// return them only when dynamic tapers (and, for IsMin, input referred levels) are
        /// supported.
        /// </summary>
        private bool m_isMin;
        private bool m_isMax;
        /// <summary>
        /// Set when the write of the max enabled position reached a higher position; while true,
        /// OnRecalculateIsMax reports the maximum regardless of presentation type.
        /// </summary>
        protected bool m_couldNotAchieveMax;
        /// <summary>
        /// Taper indexes recorded by UpdateTaperEnabledStates, used for the tone and warble cases
        /// of the IsMin/IsMax recalculation.
        /// </summary>
        private int m_maxEnabledTaperPosition;
        private int m_minEnabledTaperPosition;
        /// <summary>
        /// True only during ReCalculateFirmware, so that rewriting the firmware does not also
        /// update the cue indicator speech level.
        /// </summary>
        protected bool m_suppressCueLevelUpdate;
        protected ParamIdentifierAcoustic m_acousticLevelFirmwareParameter = InvalidAcousticParameter;
        protected ParamIdentifierAcoustic m_acousticSpeechLevelFirmwareParameter = InvalidAcousticParameter;
        /// <summary>
        /// Key of the paired frequency adjustment in ParentInstrument.Adjustments; it stays empty
        /// until SetFrequencyAdjustmentPairedName is called, and the min/max recalculation and
        /// CalculateToneLevels all look it up.
        /// </summary>
        protected string m_indicatorFrequencyAdjustmentName = "";
        /// <summary>
        /// By default only channel 0 is written.
        /// </summary>
        private IEnumerable<int> _channelIndexesToUse = Enumerable.Range(0, 1);
        /// <summary>
        /// Used only as a check: when it is unset, or the instrument has no definition for it,
        /// DUMMY_PARAM is passed in place of the acoustic speech level parameter.
        /// </summary>
        protected ParamIdentifier m_speechLevelFirmwareParameter = InvalidParameter;
        /// <summary>
        /// Optional second block that receives the same level; left at the sentinel, only
        /// m_memoryTypeID is written.
        /// </summary>
        protected MemoryTypeID m_mirrorMemoryTypeID = InvalidMemoryTypeID;

        #endregion

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        public HIABeepTonesLevelAdjustmentBase()
        {
            // The undo text is a level type, so undo entries for every subclass share this name
            // unless a subclass overwrites it.
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.BeepTonesLevelAdjustmentName);
            m_undoTextType = UndoTextType.Level;
            // Default primary block; subclasses can point it elsewhere.
            m_memoryTypeID = MemoryTypeID.UserPresetMemoryIndex0;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the firmware parameter holding the indicator tone level.
        /// </summary>
        public ParamIdentifierAcoustic AcousticLevelFirmwareParameter
        {
            get { return m_acousticLevelFirmwareParameter; }
        }

        /// <summary>
        /// Gets the firmware parameter holding the indicator speech level.
        /// </summary>
        public ParamIdentifierAcoustic AcousticSpeechLevelFirmwareParameter
        {
            get { return m_acousticSpeechLevelFirmwareParameter; }
        }

        /// <summary>
        /// Sets the highest channel index that is written, starting at channel 0.
        /// </summary>
        protected int MaxChannelIndexToUse
        {
            // A value of 2 gives channels 0, 1 and 2. A value below -1 makes Enumerable.Range
            // throw, since its count would be negative.
            set { _channelIndexesToUse = Enumerable.Range(0, value + 1); }
        }

        /// <summary>
        /// Gets the channel indexes that are written.
        /// </summary>
        protected virtual IEnumerable<int> ChannelIndexesToUse
        {
            // Virtual so a subclass can pick channels other than a contiguous range starting at 0.
            get { return _channelIndexesToUse; }
        }

        /// <summary>
        /// Gets the memory blocks the level is written to, including the mirror block if any.
        /// </summary>
        protected IEnumerable<MemoryTypeID> MemoryBlocksToWrite
        {
            get
            {
                // An iterator, so it is evaluated anew on each enumeration and reflects the
                // current mirror field; the primary block is always yielded first.
                yield return m_memoryTypeID;
                if (m_mirrorMemoryTypeID != InvalidMemoryTypeID)
                {
                    yield return m_mirrorMemoryTypeID;
                }
            }
        }

        #endregion

        #region HIAAdjustmentBase Overrides

        /// <summary>
        /// Gets the adjustment type
        /// </summary>
        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.MemoryOrGlobal; }
        }

        /// <summary>
        /// A chance to sync the position with the parameters.
        /// </summary>
        /// <param name="trusted">true to indicate that this adjustment can update the
        /// params in the instrument.  Use trusted == false for importing adjustments.</param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument instrument = (HIAInstrument)ParentInstrument;
            double currentValue = Value;
            // Only the first channel of the primary block is read back; First throws if the
            // channel sequence is empty.
            double instrumentValue = instrument.GetParamValue(m_memoryTypeID, m_acousticLevelFirmwareParameter, ChannelIndexesToUse.First());
            int currentPosition = Position;
            // The instrument's stored value is mapped to the closest taper position, so a value
            // between steps still resolves to a position.
            int instrumentPosition = Taper.FindNearestPositionForValue(instrumentValue);

            // Three cases: same position, different position with trusted parameters, and
            // different position with untrusted (imported) parameters.
            if (currentPosition == instrumentPosition)
            {
                // Positions agree but the stored value differs from the taper value; for untrusted
                // input the level is rewritten so firmware matches the taper exactly. The flag
                // allows the write even if that position is disabled.
                if (!trusted && currentValue != instrumentValue)
                {
                    m_syncingAdjustment = true;
                    try
                    {
                        OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, instrumentPosition, instrumentPosition));
                    }
                    finally
                    {
                        m_syncingAdjustment = false;
                    }
                }
            }
            else if (trusted)
            {
                // Trusted: the instrument is taken as correct, so the adjustment adopts its
                // position without writing any parameters.
                SetPositionInternallyWithoutParameterChanges(instrumentPosition);
                CalculateAndSetPerformanceString(instrumentPosition);
            }
            else
            {
                // Untrusted: the instrument's position is pushed through the normal internal path,
                // which writes parameters; the flag lets a disabled position through.
                m_syncingAdjustment = true;
                try
                {
                    SetPositionInternally(instrumentPosition);
                }
                finally
                {
                    m_syncingAdjustment = false;
                }
            }
        }

        /// <summary>
        /// There was an attempt to change the position of the adjustment.  Give the 
        /// subclass a chance to approve or refuse the change.
        /// </summary>
        /// <param name="e">Information about the attempt</param>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// There was an attempt by external interests (external to this 
        /// adjustment's implementation specifics) to change the adjustment's
        /// position.  Give the subclass a chance to approve or refuse the change.
        /// </summary>
        /// <param name="e">Information about the attempt</param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// A chance for the subclass to initialize implementation-specific data.
        /// </summary>
        protected override void OnParentSet()
        {
            // The taper name is Name plus a suffix; with dynamic tapers and input referred levels,
            // for example, it becomes Name + "Dynamic" + "_InputReferred".
            string dynamicSuffix = DynamicTaperSuffix();
            string inputReferredSuffix = InputReferredTaperSuffix();
            string taperSuffix = ParentInstrument.Definition.AudiologyInstrumentConfig.ProductType.ToString();
            AudiologyInstrumentConfig config = ParentInstrument.Definition.AudiologyInstrumentConfig;

            if (areDynamicTapersSupported())
            {
                taperSuffix = dynamicSuffix;
            }
            else
            {
                // Outside dynamic tapers, the product type suffix is replaced by the RIC or Custom
                // name for the listed style IDs.
                if (config.StyleID == 17)
                {
                    taperSuffix = Style.RIC.ToString();
                }
                if (config.StyleID == 16 || config.StyleID == 33)
                {
                    taperSuffix = ProductType.Custom.ToString();
                }

                EngineeringInstrument engineeringInstrument = (EngineeringInstrument)(HIAInstrument)m_parentInstrument;
                double firmwareVersion = engineeringInstrument.GetParamValue(MemoryTypeID.FirmwareInformation, ParamIdentifier.FirmwareVersion, 0);
                // && binds tighter than ||, so this reads: platform 12, or platform 5 outside
                // product families 850 and 851. There firmware ID 1 gives no SSI support, and
                // version 2.13 or later (or a read of 0) gives support; every other platform
                // supports it.
                if (engineeringInstrument.FirmwareData.FirmwareConfig.PlatformID == 12 ||
                    engineeringInstrument.FirmwareData.FirmwareConfig.PlatformID == 5 && config.ProductFamilyID != 850 && config.ProductFamilyID != 851)
                {
                    if (engineeringInstrument.FirmwareData.FirmwareConfig.FirmwareID == 1)
                    {
                        m_supportsSSICommand = false;
                    }
                    else if (firmwareVersion >= 2.13 || firmwareVersion == 0d)
                    {
                        m_supportsSSICommand = true;
                    }
                }
                else
                {
                    m_supportsSSICommand = true;
                }
            }

            // Example: with product type suffix "Custom" and the input referred feature, the taper
            // looked up is Name + "Custom_InputReferred".
            string taperName = Name + taperSuffix;
            if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.InputReferredIndicatorLevels))
            {
                taperName += inputReferredSuffix;
            }
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(taperName);

            // Only the dynamic taper path adjusts the enabled states and the starting position
            // here.
            if (taperSuffix == dynamicSuffix)
            {
                bool found = false;
                int index = 0;
                // The enabled states are edited on a copy and assigned back as a whole at the end.
                bool[] enabledStates = new bool[Taper.EnabledStates.Length];
                Taper.EnabledStates.CopyTo(enabledStates, 0);
                ProductType productType = ParentInstrument.Definition.AudiologyInstrumentConfig.ProductType;
                double maxSpeechLevel = ((HIAInstrument)m_parentInstrument).MaxIndicatorSpeechLevelIn_dB(productType);
                double minSpeechLevel = ((HIAInstrument)m_parentInstrument).MinIndicatorSpeechLevelIn_dB(productType);

                // Disable the positions the instrument cannot produce.
                for (index = 0; index < Taper.Count; index++)
                {
                    // A position is disabled when its level lies outside the instrument's speech
                    // level range for the product type.
                    if (Taper[index] > maxSpeechLevel || Taper[index] < minSpeechLevel)
                    {
                        enabledStates[index] = false;
                    }
                }

                // Start at the lowest enabled position.
                index = 0;
                // The first enabled index becomes the position; with levels 50, 55, 60 and a
                // speech minimum of 55, for example, the position becomes 1.
                while (!found)
                {
                    if (enabledStates[index])
                    {
                        m_position = index;
                        found = true;
                    }
                    index++;
                }
                Taper.EnabledStates = enabledStates;
            }
            // Runs on every path so the performance string matches the position after the parent
            // is set.
            CalculateAndSetPerformanceString(m_position);
        }

        /// <summary>
        /// Recalculates whether the adjustment is at its minimum.
        /// </summary>
        protected override void OnRecalculateIsMin()
        {
            // Without input referred levels the base class decides, and m_isMin is not updated.
            if (!ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.InputReferredIndicatorLevels))
            {
                base.OnRecalculateIsMin();
                return;
            }

            bool isMin = false;
            // The paired frequency adjustment must exist under the stored name, since its
            // presentation type picks the rule.
            IPresentationAdjustment frequencyAdjustment = (IPresentationAdjustment)ParentInstrument.Adjustments[GetFrequencyAdjustmentPairedName()];
            switch (frequencyAdjustment.CurrentPresentationType)
            {
                case IndicatorPresentationType.Tone:
                case IndicatorPresentationType.Warble:
                    // Tone and warble use the position recorded by UpdateTaperEnabledStates.
                    isMin = m_position == m_minEnabledTaperPosition;
                    break;
                case IndicatorPresentationType.Voice:
                case IndicatorPresentationType.VoiceAndTone:
                    double minSpeechLevel = ((HIAInstrument)ParentInstrument).MinIndicatorSpeechLevelIn_dB(
                        ShellCodeExtensions.ConvertToProductType(ParentInstrument.Definition.AudiologyInstrumentConfig.ShellCode));
                    // Voice compares the level itself with the speech minimum; the product type
                    // here comes from the shell code, not from the configured ProductType.
                    if (Taper[m_position] <= minSpeechLevel)
                    {
                        isMin = true;
                    }
                    break;
                default:
                    // Any other presentation type is rejected with an exception.
                    throw new AudiologyException("Unhandled indicator frequency adjustment presentation type: " + frequencyAdjustment.CurrentPresentationType);
            }

            // The event is raised only on a change, not on every recalculation.
            if (m_isMin != isMin)
            {
                m_isMin = isMin;
                OnIsMinChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Recalculates whether the adjustment is at its maximum.
        /// </summary>
        protected override void OnRecalculateIsMax()
        {
            // Gated on dynamic tapers only, unlike the minimum, which is gated on input referred
            // levels.
            if (!areDynamicTapersSupported())
            {
                base.OnRecalculateIsMax();
                return;
            }

            bool isMax = false;
            // A failed attempt to reach the max enabled position counts as being at the maximum.
            if (m_couldNotAchieveMax)
            {
                isMax = true;
            }
            else
            {
                IPresentationAdjustment frequencyAdjustment = (IPresentationAdjustment)ParentInstrument.Adjustments[GetFrequencyAdjustmentPairedName()];
                switch (frequencyAdjustment.CurrentPresentationType)
                {
                    case IndicatorPresentationType.Tone:
                    case IndicatorPresentationType.Warble:
                        isMax = m_position == m_maxEnabledTaperPosition;
                        break;
                    case IndicatorPresentationType.Voice:
                    case IndicatorPresentationType.VoiceAndTone:
                        double maxSpeechLevel = ((HIAInstrument)ParentInstrument).MaxIndicatorSpeechLevelIn_dB(
                            ShellCodeExtensions.ConvertToProductType(ParentInstrument.Definition.AudiologyInstrumentConfig.ShellCode));
                        // Reaching or exceeding the instrument's maximum speech level counts as
                        // maximum even if higher positions are enabled.
                        if (Taper[m_position] >= maxSpeechLevel)
                        {
                            isMax = true;
                        }
                        break;
                    default:
                        throw new AudiologyException("Unhandled indicator frequency adjustment presentation type: " + frequencyAdjustment.CurrentPresentationType);
                }
            }

            if (m_isMax != isMax)
            {
                m_isMax = isMax;
                OnIsMaxChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Gets whether the adjustment is at its maximum.
        /// </summary>
        public override bool IsMax
        {
            get
            {
                // The cached value is used only when dynamic tapers are supported, so the result
                // is consistent with OnRecalculateIsMax.
                if (areDynamicTapersSupported())
                {
                    return m_isMax;
                }
                return base.IsMax;
            }
        }

        /// <summary>
        /// Gets whether the adjustment is at its minimum.
        /// </summary>
        public override bool IsMin
        {
            get
            {
                // Both features are required here, although OnRecalculateIsMin updates the cache
                // with input referred levels alone.
                if (areDynamicTapersSupported() && ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.InputReferredIndicatorLevels))
                {
                    return m_isMin;
                }
                return base.IsMin;
            }
        }

        #endregion

        #region implementation

        /// <summary>
        /// Writes the new level to the instrument.
        /// </summary>
        /// <param name="e">Information about the attempt</param>
        protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Outside a sync a disabled position is refused: the old position is restored and
            // nothing is written or refreshed.
            if (!m_syncingAdjustment && !Taper.EnabledStates[e.NewPosition])
            {
                e.NewPosition = e.OldPosition;
                return;
            }

            m_couldNotAchieveMax = false;
            // The request is kept because e.NewPosition is overwritten with the achieved position
            // inside the loops.
            int requestedPosition = e.NewPosition;
            HIAInstrument instrument = (HIAInstrument)ParentInstrument;

            foreach (int channel in ChannelIndexesToUse)
            {
                ParamIdentifierAcoustic speechLevelParameter = m_acousticSpeechLevelFirmwareParameter;
                // Without a usable speech level parameter, DUMMY_PARAM is written so only the tone
                // level takes effect.
                if (m_speechLevelFirmwareParameter == InvalidParameter || instrument.GetParamDefinition(m_memoryTypeID, m_speechLevelFirmwareParameter, 0) == null)
                {
                    speechLevelParameter = ParamIdentifierAcoustic.DUMMY_PARAM;
                }

                ProductType productType = ParentInstrument.Definition.AudiologyInstrumentConfig.ProductType;
                // Read once per channel so every block of that channel is compared with the same
                // limit.
                int maxEnabledPosition = MaxEnabledPosition;
                foreach (MemoryTypeID memoryTypeID in MemoryBlocksToWrite)
                {
                    // When lowering toward the top of the enabled range (e.g. old 10, requested 6,
                    // max enabled 6: 6 - 6 = 0 <= 1), the max enabled level is written first and
                    // the flag records whether the instrument ended above it.
                    if (e.OldPosition > requestedPosition && requestedPosition - maxEnabledPosition <= 1)
                    {
                        int achievedPosition = instrument.SetIndicatorLevel(memoryTypeID, channel, maxEnabledPosition, Taper, m_acousticLevelFirmwareParameter, speechLevelParameter, productType);
                        m_couldNotAchieveMax = achievedPosition > maxEnabledPosition;
                    }
                    // The instrument returns the position it actually set, which replaces the
                    // request; a later block or channel starts from that result.
                    e.NewPosition = instrument.SetIndicatorLevel(memoryTypeID, channel, e.NewPosition, Taper, m_acousticLevelFirmwareParameter, speechLevelParameter, productType);
                }
            }

            // Runs once after all writes, so the dependent tone indexes see the final levels.
            CommonAdjustmentFunctions.SetCapSwitchVCToneIndex(instrument);
            CommonAdjustmentFunctions.SetDigitalVC2GToneIndex(instrument);
            // Order: subclass logic, then the cue level, then extra parameters, then the
            // performance string for the achieved position.
            AdditionalPositionChangeLogic();
            SetCueIndicatorLevel();
            ChangeThingsThatAffectMyself_AdditionalParameters(e);
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// A chance for subclasses to write additional parameters.
        /// </summary>
        /// <param name="e">Information about the attempt</param>
        protected virtual void ChangeThingsThatAffectMyself_AdditionalParameters(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        }

        /// <summary>
        /// A chance for subclasses to update dependent adjustments.
        /// </summary>
        /// <param name="e">Information about the attempt</param>
        protected virtual void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        }

        /// <summary>
        /// Sets the performance string to the level of the given position.
        /// </summary>
        /// <param name="position">Taper position</param>
        protected virtual void CalculateAndSetPerformanceString(int position)
        {
            // A taper value of 70 gives "70 dB".
            SetPerformanceString(Taper[position] + " dB");
        }

        /// <summary>
        /// A chance for subclasses to run additional logic after a position change.
        /// </summary>
        protected virtual void AdditionalPositionChangeLogic()
        {
        }

        /// <summary>
        /// Returns the name of the paired indicator frequency adjustment.
        /// </summary>
        public string GetFrequencyAdjustmentPairedName()
        {
            return m_indicatorFrequencyAdjustmentName;
        }

        /// <summary>
        /// Must be called before the min/max recalculation or CalculateToneLevels, which cast the
        /// looked-up adjustment.
        /// </summary>
        internal void SetFrequencyAdjustmentPairedName(string freqAdjustmentName)
        {
            m_indicatorFrequencyAdjustmentName = freqAdjustmentName;
        }

        /// <summary>
        /// Suffix of the taper names used with dynamic tapers.
        /// </summary>
        public static string DynamicTaperSuffix()
        {
            return "Dynamic";
        }

        /// <summary>
        /// Suffix of the taper names used with input referred indicator levels.
        /// </summary>
        public static string InputReferredTaperSuffix()
        {
            return "_InputReferred";
        }

        /// <summary>
        /// Updates the cue indicator speech level unless suppressed.
        /// </summary>
        public virtual void SetCueIndicatorLevel()
        {
            if (!m_suppressCueLevelUpdate)
            {
                // Skipped while m_suppressCueLevelUpdate is set by ReCalculateFirmware.
                CommonAdjustmentFunctions.SetCueIndicatorSpeechLevel(ParentInstrument);
            }
        }

        /// <summary>
        /// Limits the enabled levels to what the instrument can produce for the
        /// given indicator.
        /// </summary>
        /// <param name="indicatorId">The indicator</param>
        public void CalculateToneLevels(IndicatorID indicatorId)
        {
            // Without dynamic tapers this does nothing and the enabled states stay as loaded.
            if (areDynamicTapersSupported())
            {
                ModelData modelData = ((HIAInstrument)ParentInstrument).EngineeringInstrument.Model.ModelData;
                // The maximum output curve, raised by the optional offset curve when the model
                // data has one.
                Curve outputCurve = new Curve(modelData.GetValueSet(ModelDataComponent.MaxOutput));
                if (modelData.Contains(ModelDataComponent.MaxOutputOffset))
                {
                    Curve offsetCurve = new Curve(modelData.GetValueSet(ModelDataComponent.MaxOutputOffset));
                    outputCurve.AddCurve(offsetCurve);
                }

                HIABeepTonesFrequencyAdjustmentBase frequencyAdjustment = (HIABeepTonesFrequencyAdjustmentBase)ParentInstrument.Adjustments[m_indicatorFrequencyAdjustmentName];
                switch (frequencyAdjustment.CurrentPresentationType)
                {
                    case IndicatorPresentationType.Tone:
                        // The tone frequency comes from the paired adjustment's taper at its
                        // current position and is snapped to the nearest frequency on the curve.
                        int toneFrequency = (int)frequencyAdjustment.Taper[frequencyAdjustment.Position];
                        int closestToneFrequency = outputCurve.GetClosestFrequency(toneFrequency);
                        UpdateTaperEnabledStates(outputCurve[closestToneFrequency]);
                        break;
                    case IndicatorPresentationType.Warble:
                        int[] warbleFrequencies = ParentInstrument.IndicatorMgr.GetWarbleFrequenciesForIndicator(indicatorId);
                        // For warble the highest output over all warble frequencies sets the
                        // limit.
                        double maxLevel = double.MinValue;
                        foreach (int warbleFrequency in warbleFrequencies)
                        {
                            int closestWarbleFrequency = outputCurve.GetClosestFrequency(warbleFrequency);
                            maxLevel = Math.Max(maxLevel, outputCurve[closestWarbleFrequency]);
                        }
                        UpdateTaperEnabledStates(maxLevel);
                        break;
                    case IndicatorPresentationType.Voice:
                    case IndicatorPresentationType.VoiceAndTone:
                        ProductType productType = ParentInstrument.Definition.AudiologyInstrumentConfig.ProductType;
                        // Voice uses the product's maximum speech level instead of the output
                        // curve.
                        UpdateTaperEnabledStates(((HIAInstrument)ParentInstrument).MaxIndicatorSpeechLevelIn_dB(productType));
                        break;
                }

                // A position below the max enabled position is moved up to it, which writes the
                // new level to the instrument.
                int maxEnabledPosition = MaxEnabledPosition;
                if (Position < maxEnabledPosition)
                {
                    SetPositionInternally(maxEnabledPosition);
                }
            }
        }

        private void UpdateTaperEnabledStates(double newMaxTaperValue)
        {
            // Starts from the current limits, so they stay unchanged if the states are not rebuilt
            // below.
            m_maxEnabledTaperPosition = MaxEnabledPosition;
            m_minEnabledTaperPosition = MinEnabledPosition;

            // Round down to a multiple of 5 dB.
            int newMaxLevel = (int)newMaxTaperValue;
            // Rounded down to a multiple of 5 dB: 87.4 becomes 87, then 85.
            newMaxLevel -= newMaxLevel % 5;
            int currentMaxLevel = (int)Taper[MaxEnabledPosition];

            bool[] enabledStates = new bool[Taper.EnabledStates.Length];
            Taper.EnabledStates.CopyTo(enabledStates, 0);

            IPresentationAdjustment frequencyAdjustment = (IPresentationAdjustment)ParentInstrument.Adjustments[GetFrequencyAdjustmentPairedName()];
            bool isVoice = false;
            if (frequencyAdjustment != null)
            {
                isVoice = frequencyAdjustment.CurrentPresentationType.IsVoice();
            }

            ProductType productType = ParentInstrument.Definition.AudiologyInstrumentConfig.ProductType;
            // Tones and warble have a 60 dB floor; voice uses the product's minimum speech level.
            double minLevel = 60d;
            if (isVoice)
            {
                minLevel = ((HIAInstrument)m_parentInstrument).MinIndicatorSpeechLevelIn_dB(productType);
            }

            // States are rebuilt only when the rounded maximum differs from the level at the
            // current max enabled position.
            if (newMaxLevel != currentMaxLevel)
            {
                for (int index = 0; index < Taper.Count; index++)
                {
                    if (Taper[index] > newMaxLevel || Taper[index] < minLevel)
                    {
                        enabledStates[index] = false;
                    }
                    else
                    {
                        // A limit position is recorded only on an exact match; if no taper value
                        // equals the limit, the earlier position is kept.
                        if (Taper[index] == newMaxLevel)
                        {
                            m_maxEnabledTaperPosition = index;
                        }
                        if (Taper[index] == minLevel)
                        {
                            m_minEnabledTaperPosition = index;
                        }
                        enabledStates[index] = true;
                    }
                }
                Taper.EnabledStates = enabledStates;
            }
        }

        private bool areDynamicTapersSupported()
        {
            // Before a parent is set, dynamic tapers count as unsupported, so IsMin and IsMax fall
            // back to the base class.
            if (ParentInstrument == null)
            {
                return false;
            }
            return ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DynamicIndicatorTapers);
        }

        /// <summary>
        /// Rewrites the current position to firmware without touching the cue indicator level; the
        /// finally block clears the flag even if the write throws.
        /// </summary>
        internal void ReCalculateFirmware()
        {
            try
            {
                m_suppressCueLevelUpdate = true;
                // Old, new and requested are all the current position; if that position is
                // disabled, the call returns without writing.
                ChangeThingsThatAffectMyself(new AdjustmentPositionChangeAttemptedEventArgs(m_position, m_position, m_position));
            }
            finally
            {
                m_suppressCueLevelUpdate = false;
            }
        }

        /// <summary>
        /// Writes the indicator level to the adjustment's memory block.
        /// </summary>
        protected int SetInstrumentIndicatorLevel(int channel, int newPosition, Taper taper, ParamIdentifierAcoustic toneLevelParamAcoustic, ParamIdentifierAcoustic speechLevelParamAcoustic, ProductType productType)
        {
            // Overload that targets the primary memory block.
            return SetInstrumentIndicatorLevel(channel, newPosition, taper, m_memoryTypeID, toneLevelParamAcoustic, speechLevelParamAcoustic, productType);
        }

        /// <summary>
        /// Writes the indicator level to the given memory block.
        /// </summary>
        protected int SetInstrumentIndicatorLevel(int channel, int newPosition, Taper taper, MemoryTypeID memoryTypeID, ParamIdentifierAcoustic toneLevelParamAcoustic, ParamIdentifierAcoustic speechLevelParamAcoustic, ProductType productType)
        {
            // Returns the position the instrument actually set, which may differ from newPosition.
            return ParentHIAInstrument.SetIndicatorLevel(memoryTypeID, channel, newPosition, taper, toneLevelParamAcoustic, speechLevelParamAcoustic, productType);
        }

        #endregion
    }
}
