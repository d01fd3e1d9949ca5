/*
 * Controls a channel's maximum output by lowering the firmware MPO parameter below a catalog
 * default in steps of 2, one step per taper position. SetMaxOutputValuesPerChannel must run first:
 * it stores the defaults, reads the parameter limits and builds the taper.
 * m_correctedParametersDif holds the current reduction for each DSP channel. A sync fills it from
 * the firmware and derives the position from it. A position change shifts it and writes default
 * minus reduction, clamped to the limits, back to the instrument. The performance text reports the
 * modelled output for the active coupler.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Audiology.TargetGeneration;
    using Zenrovio.Dormerex.Engineering;

    public class HIAMaxOutputAdjustment : HIAChannelAdjustmentBase, IMaxOutputAdjustment
    {
        protected int[] m_channelRange;
        #region fields

        /// <summary>
        /// Current reduction below the default per DSP channel index, kept between 0 and
        /// (Taper.Count - 1) * 2; null until the first sync.
        /// </summary>
        private double[] m_correctedParametersDif;
        /// <summary>
        /// Catalog default per DSP channel index; reductions are measured down from these values.
        /// </summary>
        protected double[] m_defaultOCLValuesFromProductCatalog;
        /// <summary>
        /// Frequencies at which the modelled output is sampled for the performance value; set in
        /// OnParentSet.
        /// </summary>
        private Curve m_maxoutputCurve;
        /// <summary>
        /// Firmware limits of the MPO parameter, used to clamp every value this class writes.
        /// </summary>
        protected double m_maxParamValue = 0.0, m_minParamValue = 0.0;

        #endregion

        /// <summary>
        /// Cached text for each coupler; only the one for the active coupler is filled.
        /// </summary>
        private string m_realEarPerformanceString = String.Empty;
        private string m_couplerPerformanceString = String.Empty;

        public HIAMaxOutputAdjustment()
            : base()
        {
            // A single-position taper stands in until SetMaxOutputValuesPerChannel builds the real
            // one.
            m_taper = new Taper(new double[] { 0 });
            m_name = "MaxOutput";
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.TR_RESOURCE_8307);
            m_validForOneWayMemoryLinking = true;
        }

        public double[] DefaultOCLValuesFromProductCatalog
        {
            get
            {
                return m_defaultOCLValuesFromProductCatalog;
            }
        }

        /// <summary>
        /// Returns the same array as the catalog defaults here; subclasses may return other values.
        /// </summary>
        public virtual double[] PeakModeledOCLValues
        {
            get
            {
                return m_defaultOCLValuesFromProductCatalog;
            }
        }

        #region public methods

        #region public methods unique to this class that are not inherited

        /// <summary>
        /// Stores the defaults, picks the cap on taper length and builds the taper. Limits are
        /// loaded before CreateTaper because CreateTaper uses m_minParamValue.
        /// </summary>
        public void SetMaxOutputValuesPerChannel(double[] defaultOCLValuesFromProductCatalog)
        {
            if (defaultOCLValuesFromProductCatalog == null)
                throw new ArgumentNullException("defaultOCLValuesFromProductCatalog");

            SetBaselineValues(defaultOCLValuesFromProductCatalog);
            HIAChannel parent = ParentChannel as HIAChannel;
            int tempBaseTaperLength = 0;
            AudiologyInstrumentConfig instConfig = ParentChannel.ParentMemory.ParentInstrument.Definition.AudiologyInstrumentConfig;
            // && binds tighter than ||, so the condition is: a Flat11_MIC_CASLITE shell, or the
            // Aero family, or Axent/Axon with a Flat35 shell. Those get a cap of 16 positions; all
            // others get 11.
            if (instConfig.ShellCode == Definition.ShellCode.Flat11_MIC_CASLITE ||
                instConfig.ProductFamilyGroup == ProductFamilyGroup.Aero ||
                (instConfig.ProductFamilyGroup == ProductFamilyGroup.Axent || instConfig.ProductFamilyGroup == ProductFamilyGroup.Axon) &&
                instConfig.ShellCode == Definition.ShellCode.Flat35)
                tempBaseTaperLength = 16;
            else
                tempBaseTaperLength = 11;

            LoadParameterMinMaxValues();
            CreateTaper(parent, tempBaseTaperLength);
        }

        /// <summary>
        /// Sizes the taper for the DSP channel that allows the most 2-unit steps between its
        /// default and the parameter minimum, capped at baseTaperLength. Positions map to values 0,
        /// -2, -4 and so on. The taper is left unchanged when channel is null.
        /// </summary>
        protected virtual void CreateTaper(HIAChannel channel, int baseTaperLength)
        {
            if (channel != null)
            {
                int[] temporaryMinCount = new int[channel.DSPChannels.Length];
                int index = 0;
                int tempMinCount = int.MinValue;

                foreach (HIAChannelFrequency channelFreq in channel.DSPChannels)
                {
                    // Example: a default of 110 and a minimum of 90 give (int)(21 / 2) + 1 = 11
                    // positions.
                    temporaryMinCount[index] = ((int)((double)(m_defaultOCLValuesFromProductCatalog[channelFreq.ChannelIndex] - m_minParamValue + 1) / 2) + 1);
                    if (tempMinCount < temporaryMinCount[index])
                        tempMinCount = temporaryMinCount[index];
                    index++;
                }

                double[] tempList = new double[Math.Min(tempMinCount, baseTaperLength)];
                for (int i = 0; i < tempList.Length; i++)
                    tempList[i] = (double)i * -2;
                m_taper = new Taper(tempList);
            }
        }

        /// <summary>
        /// Limits are read for channel 0 of this memory's MPO parameter and applied to all
        /// channels.
        /// </summary>
        private void LoadParameterMinMaxValues()
        {
            HIAInstrument instrument = (HIAInstrument)this.ParentChannel.ParentMemory.ParentInstrument;
            MemoryTypeID memoryID = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentChannel.ParentMemory.MemoryIndex);
            m_maxParamValue = instrument.GetMaxValue(memoryID, ParamIdentifier.ANST_FL_MPO, 0);
            m_minParamValue = instrument.GetMinValue(memoryID, ParamIdentifier.ANST_FL_MPO, 0);
        }

        /// <summary>
        /// Copies another adjustment's reductions into this one and writes the matching clamped MPO
        /// values for this channel's DSP channels. Does nothing unless both sides have been synced,
        /// and the source array must be at least as long as this one. Position and performance text
        /// are not changed here.
        /// </summary>
        internal void CopyOCLOffSetsFromExternalMemory(HIAMaxOutputAdjustment sourceAdjustment)
        {
            IMemory parentMem = this.ParentChannel.ParentMemory;
            HIAInstrument instrument = (HIAInstrument)this.ParentChannel.ParentMemory.ParentInstrument;
            MemoryTypeID memoryID = CommonAdjustmentFunctions.GetFirmwareMemory(parentMem.MemoryIndex);
            HIAChannel parent = this.ParentChannel as HIAChannel;

            if (sourceAdjustment == null) return;
            if (m_correctedParametersDif == null) return;
            if (sourceAdjustment.m_correctedParametersDif == null) return;

            Array.Copy(sourceAdjustment.m_correctedParametersDif, m_correctedParametersDif, m_correctedParametersDif.Length);

            if (m_correctedParametersDif == null) return;

            LoadParameterMinMaxValues();
            if (parent != null)
            {
                foreach (HIAChannelFrequency channelFreq in parent.DSPChannels)
                {
                    double tempdouble = m_defaultOCLValuesFromProductCatalog[channelFreq.ChannelIndex] - m_correctedParametersDif[channelFreq.ChannelIndex];
                    if (tempdouble < m_minParamValue)
                        tempdouble = m_minParamValue;
                    if (tempdouble > m_maxParamValue)
                        tempdouble = m_maxParamValue;
                    instrument.SetParamValue(memoryID, ParamIdentifier.ANST_FL_MPO, channelFreq.ChannelIndex, tempdouble);
                }
            }
        }

        /// <summary>
        /// Reapplies the stored reductions to the firmware without moving: old and new positions
        /// are equal, so the shift is 0.
        /// </summary>
        internal void ReCalculateFirmware()
        {
            AdjustmentPositionChangeAttemptedEventArgs T = new AdjustmentPositionChangeAttemptedEventArgs(m_position, m_position, m_position);
            ChangeThingsThatAffectMyself(T);
        }

        #endregion

        #region public methods inherited from IAdjustmentInterface

        #region public methods inherited from IAdjustmentInterface and overriden in the SoundSense and Fusion Adjustment Classes

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.HIA; }
        }

        #endregion

        #endregion

        #endregion

        #region protected/internal virtual methods inherited from HIAInstrumentAdjustmentBase

        #region Position Related Events

        // This doesn't fire events
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // Reads each DSP channel's MPO value and stores its reduction below the default,
            // clamped to the taper range. Position is then set from the largest reduction. An
            // untrusted sync also writes the clamped value back, which normalizes out-of-range
            // firmware values. The catalog defaults must already be set.
            MemoryTypeID memoryID = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentChannel.ParentMemory.MemoryIndex);
            HIAInstrument instrument = (HIAInstrument)this.ParentChannel.ParentMemory.ParentInstrument;
            HIAChannel parent = this.ParentChannel as HIAChannel;

            ClearCachedPerformanceStringsForBothHighAndLowFreq();

            int tempOrigPosition = m_position;
            double MaxDifference = double.MinValue;
            // A fresh array is made on each sync, so entries for indexes outside this channel stay
            // 0.
            m_correctedParametersDif = new double[m_defaultOCLValuesFromProductCatalog.Length];
            if (parent != null)
                foreach (HIAChannelFrequency channelFreq in parent.DSPChannels)
                {
                    double tempParamValue = instrument.GetParamValue(memoryID, ParamIdentifier.ANST_FL_MPO, channelFreq.ChannelIndex);
                    double tempdif = m_defaultOCLValuesFromProductCatalog[channelFreq.ChannelIndex] - tempParamValue;
                    if (tempdif < 0)
                        tempdif = 0;
                    // Caps the reduction at the largest the taper can express; for example, 11
                    // positions allow up to 20.
                    if (tempdif > (Taper.Count - 1) * 2)
                        tempdif = (Taper.Count - 1) * 2;
                    if (tempdif > MaxDifference)
                        MaxDifference = tempdif;
                    m_correctedParametersDif[channelFreq.ChannelIndex] = tempdif;

                    if (!trusted)
                    {
                        double tempcorrectparametervalue = m_defaultOCLValuesFromProductCatalog[channelFreq.ChannelIndex] - tempdif;
                        if (tempcorrectparametervalue < m_minParamValue)
                            tempcorrectparametervalue = m_minParamValue;
                        if (tempcorrectparametervalue > m_maxParamValue)
                            tempcorrectparametervalue = m_maxParamValue;
                        instrument.SetParamValue(memoryID, ParamIdentifier.ANST_FL_MPO, channelFreq.ChannelIndex, tempcorrectparametervalue);
                    }
                }

            // Example: a default of 110 and a firmware value of 103 give a reduction of 7 and
            // position ceil(3.5) = 4.
            int position = DetermineNewPositionFromDifferenceOffset(MaxDifference);

            if (tempOrigPosition != position)
            {
                SetPositionInternallyWithoutParameterChanges(position);
                CalculateAndSetPerformanceString();
            }
        }

        /// <summary>
        /// Returns half the reduction, rounded up, because each position is 2 units: 0 gives 0, 1
        /// and 2 give 1, and 3 gives 2.
        /// </summary>
        protected virtual int DetermineNewPositionFromDifferenceOffset(double maxDifference)
        {
            maxDifference /= 2;
            maxDifference = Math.Ceiling(maxDifference);
            return Convert.ToInt32(maxDifference);
        }
        #endregion

        protected internal void ClearCachedPerformanceStringsForBothHighAndLowFreq()
        {
            // we will need to recalculate this when we switch display frequency
            m_couplerPerformanceString = string.Empty;
            m_realEarPerformanceString = string.Empty;
        }

        /// <summary>
        /// Only a change to this channel's own memory refreshes the text.
        /// </summary>
        protected override void OnModelChanged(int memoryIndexAffected)
        {
            if (ParentChannel.ParentMemory.MemoryIndex == memoryIndexAffected)
            {
                CalculateAndSetPerformanceString();
            }
        }

        /// <summary>
        /// A plumbing change can alter the modelled output, so the cached texts are dropped and
        /// rebuilt.
        /// </summary>
        void Model_AcousticPlumbingItemChanged(object sender, EventArgs e)
        {
            ClearCachedPerformanceStringsForBothHighAndLowFreq();
            CalculateAndSetPerformanceString();
        }

        /// <summary>
        /// Loads the limits and subscribes to plumbing changes. It also builds the tooltip from a
        /// translated label plus the 1-based channel number and chooses the sample frequencies.
        /// </summary>
        protected override void OnParentSet()
        {
            LoadParameterMinMaxValues();
            Model tempmodel = ParentChannel.ParentMemory.ParentInstrument.Model;
            tempmodel.AcousticPlumbingItemChanged += new EventHandler(Model_AcousticPlumbingItemChanged);

            string tempParentDescription = string.Empty;

            tempParentDescription = AudiologyTranslator.GetString(AudiologyStringKeys.TR_RESOURCE_718).Trim() + " " + (ParentChannel.ChannelIndex + 1).ToString(CultureInfo.CurrentCulture) + " Max Output";

            m_ToolTipTextBase = tempParentDescription;

            // Channels spanning several DSP channels sample every display frequency in their range
            // and later report the highest value. A single-DSP channel samples only its centre
            // frequency.
            m_maxoutputCurve = ((HIAChannel)ParentChannel).DSPChannels.Length > 1 ? new Curve(tempmodel.GetDisplayResolutionCurve().GetKeysInFrequencyRange(ParentChannel.LowFrequency, ParentChannel.HighFrequency)) : new Curve(new int[] { ParentChannel.ModelCenterFrequency });
        }

        #region inherited from HIAAdjustmentBase

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }
        #endregion

        /// <summary>
        /// Shifts every DSP channel's reduction by 2 per position moved and clamps it to the taper
        /// range. It then writes default minus reduction, clamped to the parameter limits. Example:
        /// moving from 2 to 4 gives a difference of -4, so a reduction of 6 becomes 10 and a
        /// default of 110 writes 100. A prior sync must have created m_correctedParametersDif. The
        /// text is rebuilt even when no defaults are set.
        /// </summary>
        protected virtual void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (m_defaultOCLValuesFromProductCatalog != null)
            {
                HIAInstrument instrument = ((HIAInstrument)this.ParentChannel.ParentMemory.ParentInstrument);
                MemoryTypeID memoryID = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentChannel.ParentMemory.MemoryIndex);
                HIAChannel parent = this.ParentChannel as HIAChannel;
                int difference = (e.OldPosition - e.NewPosition) * 2;
                if (parent != null)
                    foreach (HIAChannelFrequency channelFreq in parent.DSPChannels)
                    {
                        double tempdif = m_correctedParametersDif[channelFreq.ChannelIndex] - difference;
                        if (tempdif < 0)
                            tempdif = 0;
                        if (tempdif > (Taper.Count - 1) * 2)
                            tempdif = (Taper.Count - 1) * 2;
                        m_correctedParametersDif[channelFreq.ChannelIndex] = tempdif;
                        double tempcorrectparametervalue = m_defaultOCLValuesFromProductCatalog[channelFreq.ChannelIndex] - tempdif;
                        if (tempcorrectparametervalue < m_minParamValue)
                            tempcorrectparametervalue = m_minParamValue;
                        if (tempcorrectparametervalue > m_maxParamValue)
                            tempcorrectparametervalue = m_maxParamValue;
                        instrument.SetParamValue(memoryID, ParamIdentifier.ANST_FL_MPO, channelFreq.ChannelIndex, tempcorrectparametervalue);
                    }
            }
            CalculateAndSetPerformanceString();
        }

        /// <summary>
        /// Hook for subclasses; nothing else is changed here.
        /// </summary>
        protected virtual void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        }
        #region Performance String

        /// <summary>
        /// Inserts PerformanceValue, formatted for the current culture, into a translated template.
        /// </summary>
        private string BuildPerformanceString()
        {
            return string.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.TR_RESOURCE_970)
                , PerformanceValue.ToString(CultureInfo.CurrentCulture));
        }

        /// <summary>
        /// Rebuilds the text for the active coupler only and clears the other one. For any other
        /// coupler, neither field is rebuilt, and whatever the real-ear field holds is shown.
        /// </summary>
        protected void CalculateAndSetPerformanceString()
        {
            if (Taper == null)
            {
                SetPerformanceString(string.Empty);
                return;
            }

            switch (m_parentInstrument.Model.Coupler)
            {
                case Coupler.SK2ccDefault:
                    m_couplerPerformanceString = BuildPerformanceString();
                    m_realEarPerformanceString = string.Empty;
                    break;
                case Coupler.ANSIRealEar:
                    m_realEarPerformanceString = BuildPerformanceString();
                    m_couplerPerformanceString = string.Empty;
                    break;
                default:
                    Debug.Assert(false);
                    break;
            }

            if (m_parentInstrument.Model.Coupler == Coupler.SK2ccDefault)
            {
                SetPerformanceString(m_couplerPerformanceString);
            }
            else
            {
                SetPerformanceString(m_realEarPerformanceString);
            }
        }

        /// <summary>
        /// Asks the model for acoustic output in this memory, with argument 200, into
        /// m_maxoutputCurve. Returns the highest sampled value for multi-DSP channels, or the
        /// centre-frequency value otherwise, rounded with SmartRound. Returns 0 when the feature is
        /// unsupported or the channel is not an HIAChannel.
        /// </summary>
        protected override double GetPerformanceValue()
        {
            if (m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MaximumOutputScreenOutput))
            {
                HIAChannel parent = ParentChannel as HIAChannel;
                if (parent != null)
                {
                    bool switchedinputstimuli = false;
                    // A BNF_65_TABLE stimulus is swapped for PURETONE without events during the
                    // calculation and restored afterwards, so no change event is raised for the
                    // temporary switch.
                    if (m_parentInstrument.Model.InputStimulus == InputStimulus.BNF_65_TABLE)
                    {
                        m_parentInstrument.Model.SetInputStimulusWithOutEvents(InputStimulus.PURETONE);
                        switchedinputstimuli = true;
                    }
                    m_parentInstrument.Model.GetAcousticOutput(ParentChannel.ParentMemory.MemoryIndex, ModelConsumerType.FITTING, 200, m_maxoutputCurve);
                    if (switchedinputstimuli)
                        m_parentInstrument.Model.SetInputStimulusWithOutEvents(InputStimulus.BNF_65_TABLE);
                    
                    return Corrections.SmartRound(parent.DSPChannels.Length > 1 ? m_maxoutputCurve.GetMaxValue() : m_maxoutputCurve[parent.ModelCenterFrequency]);
                }
            }
            return 0.0;
        }
        #endregion

        /// <summary>
        /// Enables every taper position.
        /// </summary>
        protected virtual void SetEnabledStates()
        {
            if (Taper != null)
            {
                bool[] tempbool = Enumerable.Repeat(true, Taper.Count).ToArray();
                Taper.EnabledStates = tempbool;
            }
        }

        /// <summary>
        /// Keeps the caller's array itself, not a copy, so later changes to that array show
        /// through.
        /// </summary>
        protected virtual void SetBaselineValues(double[] defaultOCLValuesFromProductCatalog)
        {
            m_defaultOCLValuesFromProductCatalog = defaultOCLValuesFromProductCatalog;
        }

        protected virtual double GetBaselineValue(int channelIndex)
        {
            return m_defaultOCLValuesFromProductCatalog[channelIndex];
        }

        #endregion

        #region IMaxOutput

        #region properties

        /// <summary>
        /// Both zone checks compare Position with thresholds that are 0 here. They are therefore
        /// false for any non-negative position unless a subclass overrides the thresholds.
        /// </summary>
        public bool IsInPeakClippingZone
        {
            get { return Position < this.MaxOCLPlusPosition; }
        }

        public bool IsInOCLPlusZone
        {
            get { return Position < this.MaxOCLPosition; }
        }

        public virtual int MaxOCLPlusPosition
        {
            get
            {
                return 0;
            }
        }

        public virtual int MaxOCLPosition
        {
            get
            {
                return 0;
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Hook for subclasses; does nothing here.
        /// </summary>
        public virtual void RefreshForOCLPlusChange()
        {  }

        #endregion

        #endregion
    }
}
