/*
 * Holds one memory's second-version data log: per-channel gain reduction from two SPNR parameters,
 * the split of logged time between FSMNR and non-FSMNR, two feedback histograms, and
 * volume-control positions and sample counts per sound class. Data comes from an instrument
 * through the LoadData overrides, which read the firmware block chosen in Initialize. It can also
 * come from built-in sample values through LoadSampleData, or from XML through
 * DeserializeMemoryDataV2, which reads back what SerializeMemoryDataV2 writes.
 * CalculateAvgOverallVolumeControl weights each valid per-class position by its environment
 * percentage to produce the inherited overall position. The public getters pass values through
 * inherited data-amount checks before returning them.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    public class TatraDataLogMemoryV2 : TatraDataLogMemoryV1, IDataLogMemoryV2
    {
        #region Private & Protected Fields

        /// <summary>
        /// Per-channel gain reduction read from the SPNRActive parameter. It is sized to
        /// m_numberOfChannels in Initialize, LoadData_GainReductionArrays and LoadSampleData. When
        /// the MatchTraq2 feature is supported, LoadData also makes m_noiseOnlyGainReduction refer
        /// to this same array object.
        /// </summary>
        protected double[] _FSMNRNoiseInSpeechInNoiseGainReduction;
        /// <summary>
        /// Per-channel gain reduction read from the SPNRActiveFSMNRSquelch parameter. It is sized
        /// and filled the same way as the array above.
        /// </summary>
        protected double[] _FSMNRSpeechInSpeechInNoiseGainReduction;
        /// <summary>
        /// Recreated with channelsForFBC entries by LoadData and LoadSampleData, or replaced by
        /// deserialization. Until one of those runs it is null, which is why SerializeMemoryDataV2
        /// writes it only when it is non-null.
        /// </summary>
        protected double[] _feedbackDetectionHistogram;
        /// <summary>
        /// Same lifetime and sizing as the detection histogram above. It is also written to XML
        /// only when it is non-null.
        /// </summary>
        protected double[] _feedbackFalseAlarmHistogram;
        /// <summary>
        /// Twelve. This sets the length of both histograms. It is also the channel count that
        /// selects MapToTwelveChannels and that gates indices 8 to 11 in the sample data.
        /// </summary>
        private static int channelsForFBC => 12;
        /// <summary>
        /// Share of FSMNR time in the combined FSMNR plus non-FSMNR time, from 0 to 1. For example,
        /// 30 and 90 give 0.25 here and 0.75 in the next field. Both fields are 0 when the total is
        /// zero.
        /// </summary>
        protected double _FSMNRMachineActivePercentage;
        protected double _nonFSMNRMachineActivePercentage;
        /// <summary>
        /// Average volume-control position per sound class, in the units returned by
        /// ConvertFirmwareTaperPositionToVolumeControlPosition. A value of -1 marks a class without
        /// valid data. Deserialization replaces the whole collection rather than updating it.
        /// </summary>
        protected EnvironmentTypeDoubleCollection _averageVCPositionPerSoundClass = new EnvironmentTypeDoubleCollection();
        /// <summary>
        /// Number of logged volume-control samples for each class. These counts are doubles because
        /// they come straight from GetParamValue. A count above zero is one of the two conditions
        /// checked in IsEnvironmentVCValid.
        /// </summary>
        protected double _volumeControlQuietCount;
        protected double _volumeControlSpeechCount;
        protected double _volumeControlSpeechNoiseCount;
        protected double _volumeControlNoiseOnlyCount;
        protected double _volumeControlWindNoiseCount;
        protected double _volumeControlMachineNoiseCount;
        #endregion

        #region Constructor

        /// <summary>
        /// Runs the base constructor and then stores the parent again in m_parentDataLog. The
        /// sample-data code later walks the parent's memories through this field.
        /// </summary>
        public TatraDataLogMemoryV2(TatraDataLogV2 parentDataLog) : base(parentDataLog)
        { this.m_parentDataLog = parentDataLog; }

        #endregion

        /// <summary>
        /// Calls CopyTo on the source with this object as the target, so what is transferred is
        /// decided by that method.
        /// </summary>
        public void CopyTatraDataLogMemoryV1(TatraDataLogMemoryV1 fromTatraDataLogMemoryV1) => fromTatraDataLogMemoryV1.CopyTo(this);


        #region Initialization methods

        /// <summary>
        /// Adds nothing beyond the base constructor. The V2 arrays get their sizes in Initialize
        /// and in the load methods.
        /// </summary>
        internal TatraDataLogMemoryV2(IAudiologyInstrument ai, bool useSampleLogData, MemoryType memoryType, TatraDataLogV2 parentDataLog) :
            base(ai, useSampleLogData, memoryType, parentDataLog)
        { }

        /// <summary>
        /// Chooses the firmware block that every GetParamValue and ParamExists call in this class
        /// reads from. It then creates the two FSMNR arrays and calls base.Initialize last.
        /// m_numberOfChannels is read before base.Initialize runs, so the arrays take whatever
        /// channel count was set before this call.
        /// </summary>
        protected override void Initialize(IAudiologyInstrument ai, bool useSampleLogData, MemoryType memoryType, TatraDataLogV1 parentDataLog)
        {
            // Memory types not listed here, such as MemoryType.NA, leave _dataLogMemoryBlock
            // unchanged.
            switch (memoryType)
            {
                case MemoryType.Memory1: this._dataLogMemoryBlock = MemoryTypeID.DataLogMemory1; break;
                case MemoryType.Memory2: this._dataLogMemoryBlock = MemoryTypeID.DataLogMemory2; break;
                case MemoryType.Memory3: this._dataLogMemoryBlock = MemoryTypeID.DataLogMemory3; break;
                case MemoryType.Memory4: this._dataLogMemoryBlock = MemoryTypeID.DataLogMemory4; break;
                case MemoryType.CustomMemory_1: this._dataLogMemoryBlock = MemoryTypeID.CustomMemory1; break;
                case MemoryType.CustomMemory_2: this._dataLogMemoryBlock = MemoryTypeID.CustomMemory2; break;
            }

            // New zero-filled arrays, so any values from an earlier load or deserialization are
            // dropped.
            this._FSMNRNoiseInSpeechInNoiseGainReduction = new double[m_numberOfChannels];
            this._FSMNRSpeechInSpeechInNoiseGainReduction = new double[m_numberOfChannels];

            base.Initialize(ai, useSampleLogData, memoryType, parentDataLog);
        }

        protected override void SetChannelIndexToUse()
        {
            //used for single value parameters. This function sets the index to use
            //MUST be 0 for Tatra 100
            this._channelIndexToUse = 0;
        }

        /// <summary>
        /// Stores, for each environment, the SPNR parameter identifier held in the inherited
        /// gain-parameter properties. The two FSMNR arrays are not covered here;
        /// LoadData_GainReductionArrays reads them from SPNRActive and SPNRActiveFSMNRSquelch
        /// directly.
        /// </summary>
        protected override void InitializeCommonGainReductionParams()
        {
            NoiseMgmtGainParam = ParamIdentifier.SPNRColdStart;						//Gain Reduction Used in Noise management
            SpeechOtherNoiseGainParam = ParamIdentifier.SPNRActive;				//Gain Reduction Used in anything other then Noise
            MachineNoiseGainParam = ParamIdentifier.SPNRColdStartLoudState;		//Gain Reduction Used in Machine Noise
            WindNoiseGainParam = ParamIdentifier.SPNRColdStartMediumState;			//Gain Reduction Used in Wind Noise
            QuietGainParam = ParamIdentifier.SPNRColdStartQuietState;				//Gain Reduction Used in Quiet (and everything else (i.e. general noise))
        }

        #endregion

        #region Serialization/XML methods

        /// <summary>
        /// Writes one wrapper element. Each array becomes a named element holding a Length child
        /// followed by one "value" child per entry, in index order. Numbers are formatted with
        /// XmlConvert, so the text does not depend on the current culture. Both FSMNR arrays must
        /// be non-null, because their Length is read without a check.
        /// </summary>
        internal void SerializeMemoryDataV2(XmlWriter writer)
        {
            writer.WriteStartElement("TatraDataLogMemoryV2");

            writer.WriteStartElement("_FSMNRNoiseInSpeechInNoiseGainReduction");
            // Length is written before the values. A two-entry array of -6 and -5 gives a Length
            // of 2 followed by two value elements.
            writer.WriteElementString("_FSMNRNoiseInSpeechInNoiseGainReduction.Length", XmlConvert.ToString(_FSMNRNoiseInSpeechInNoiseGainReduction.Length));
            foreach (double value in _FSMNRNoiseInSpeechInNoiseGainReduction)
            {
                writer.WriteElementString("value", XmlConvert.ToString(value));
            }
            writer.WriteEndElement();

            writer.WriteStartElement("_FSMNRSpeechInSpeechInNoiseGainReduction");
            writer.WriteElementString("_FSMNRSpeechInSpeechInNoiseGainReduction.Length", XmlConvert.ToString(_FSMNRSpeechInSpeechInNoiseGainReduction.Length));
            foreach (double value in _FSMNRSpeechInSpeechInNoiseGainReduction)
            {
                writer.WriteElementString("value", XmlConvert.ToString(value));
            }
            writer.WriteEndElement();

            // The two time shares are written as plain named elements. DeserializeMemoryDataV2
            // reads each one back with ReadElementString.
            writer.WriteElementString("_FSMNRMachineActivePercentage", XmlConvert.ToString(_FSMNRMachineActivePercentage));
            writer.WriteElementString("_nonFSMNRMachineActivePercentage", XmlConvert.ToString(_nonFSMNRMachineActivePercentage));

            // The collection writes its own children inside this wrapper. The reader consumes the
            // same wrapper start and end around its call to ReadFromXml, so the two sides must
            // stay matched.
            writer.WriteStartElement("_averageVCPositionPerSoundClass");
            _averageVCPositionPerSoundClass.WriteToXml(writer);
            writer.WriteEndElement();

            // The six counts are written in a fixed order, but the reader dispatches by name, so
            // the order does not matter when reading back.
            writer.WriteElementString("_volumeControlQuietCount", XmlConvert.ToString(_volumeControlQuietCount));
            writer.WriteElementString("_volumeControlSpeechCount", XmlConvert.ToString(_volumeControlSpeechCount));
            writer.WriteElementString("_volumeControlSpeechNoiseCount", XmlConvert.ToString(_volumeControlSpeechNoiseCount));
            writer.WriteElementString("_volumeControlNoiseOnlyCount", XmlConvert.ToString(_volumeControlNoiseOnlyCount));
            writer.WriteElementString("_volumeControlWindNoiseCount", XmlConvert.ToString(_volumeControlWindNoiseCount));
            writer.WriteElementString("_volumeControlMachineNoiseCount", XmlConvert.ToString(_volumeControlMachineNoiseCount));

            // Skipping a null histogram is allowed because the reader leaves a missing field
            // unchanged instead of failing.
            if (_feedbackDetectionHistogram != null)
            {
                writer.WriteStartElement("_feedbackDetectionHistogram");
                writer.WriteElementString("_feedbackDetectionHistogram.Length", XmlConvert.ToString(_feedbackDetectionHistogram.Length));
                foreach (double value in _feedbackDetectionHistogram)
                {
                    writer.WriteElementString("value", XmlConvert.ToString(value));
                }
                writer.WriteEndElement();
            }

            if (_feedbackFalseAlarmHistogram != null)
            {
                writer.WriteStartElement("_feedbackFalseAlarmHistogram");
                writer.WriteElementString("_feedbackFalseAlarmHistogram.Length", XmlConvert.ToString(_feedbackFalseAlarmHistogram.Length));
                foreach (double value in _feedbackFalseAlarmHistogram)
                {
                    writer.WriteElementString("value", XmlConvert.ToString(value));
                }
                writer.WriteEndElement();
            }

            writer.WriteEndElement();  // tatraDataLogMemoryV2
        }

        /// <summary>
        /// Reads the wrapper written by SerializeMemoryDataV2 and accepts its children in any
        /// order, dispatching on the element name. Each recognised child overwrites one field. An
        /// array field is replaced by whatever DeserializeDoubleArray returns for that element
        /// name. Fields whose elements are absent keep their current values.
        /// </summary>
        internal void DeserializeMemoryDataV2(XmlReader reader, InstrumentDataLogV1 parentDataLog)
        {
            reader.ReadStartElement("TatraDataLogMemoryV2");
            // The loop stops at the first end-element node at this level, which is the wrapper's
            // closing tag. This works only because every case fully consumes its own child; a case
            // that did not advance the reader would never leave the loop.
            while (reader.NodeType != System.Xml.XmlNodeType.EndElement)
            {
                switch (reader.Name)
                {
                    case "_FSMNRNoiseInSpeechInNoiseGainReduction": this._FSMNRNoiseInSpeechInNoiseGainReduction = DeserializeDoubleArray(reader, "_FSMNRNoiseInSpeechInNoiseGainReduction"); break;
                    case "_FSMNRSpeechInSpeechInNoiseGainReduction": this._FSMNRSpeechInSpeechInNoiseGainReduction = DeserializeDoubleArray(reader, "_FSMNRSpeechInSpeechInNoiseGainReduction"); break;
                    case "_FSMNRMachineActivePercentage": this._FSMNRMachineActivePercentage = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    case "_nonFSMNRMachineActivePercentage": this._nonFSMNRMachineActivePercentage = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    // The collection's own reader is bracketed by the wrapper start and end
                    // written in SerializeMemoryDataV2. The field is replaced by the collection it
                    // returns.
                    case "_averageVCPositionPerSoundClass":
                        reader.ReadStartElement("_averageVCPositionPerSoundClass");
                        _averageVCPositionPerSoundClass = EnvironmentTypeDoubleCollection.ReadFromXml(reader);
                        reader.ReadEndElement();
                        break;

                    case "_volumeControlQuietCount": this._volumeControlQuietCount = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    case "_volumeControlSpeechCount": this._volumeControlSpeechCount = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    case "_volumeControlSpeechNoiseCount": this._volumeControlSpeechNoiseCount = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    case "_volumeControlNoiseOnlyCount": this._volumeControlNoiseOnlyCount = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    case "_volumeControlWindNoiseCount": this._volumeControlWindNoiseCount = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    case "_volumeControlMachineNoiseCount": this._volumeControlMachineNoiseCount = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    case "_feedbackDetectionHistogram": this._feedbackDetectionHistogram = DeserializeDoubleArray(reader, "_feedbackDetectionHistogram"); break;
                    case "_feedbackFalseAlarmHistogram": this._feedbackFalseAlarmHistogram = DeserializeDoubleArray(reader, "_feedbackFalseAlarmHistogram"); break;
                    // An unknown child is skipped by reading its start tag, one content node and
                    // its end tag. This expects the child to hold exactly one node of content,
                    // such as a single text value.
                    default: reader.ReadStartElement();
                        reader.Read();
                        reader.ReadEndElement();
                        break;
                }
            }
            // Consumes the wrapper's closing tag, leaving the reader after this element for the
            // caller.
            reader.ReadEndElement();
        }

        #endregion

        #region Load methods

        /// <summary>
        /// Runs base.LoadData first and then adds the V2 data on top. Both histograms are recreated
        /// with twelve entries on every call, so a histogram obtained from XML is replaced.
        /// </summary>
        protected override void LoadData(IAudiologyInstrument ai)
        {
            base.LoadData(ai);
            //instantiate arrays specific to V2
            _feedbackDetectionHistogram = new double[channelsForFBC];
            _feedbackFalseAlarmHistogram = new double[channelsForFBC];

            // For the overall memory (MemoryType.NA), no firmware reads happen here. The
            // time-share fields keep the values they already had.
            if (this.m_memoryType != MemoryType.NA)
            {
                // The ai argument must be an HIAInstrument that is also an EngineeringInstrument;
                // otherwise the cast throws InvalidCastException. The same cast appears in the
                // other load methods.
                EngineeringInstrument instrument = (EngineeringInstrument)(HIAInstrument)ai;

                double TimeInFSMNR = 0;
                // Each time value is read only if the parameter exists in this memory's block at
                // index 0. A missing parameter counts as 0.
                if (instrument.FirmwareData.ParamExists(this.DataLogMemoryBlock, ParamIdentifier.TimeInFSMNRFixed, 0))
                    TimeInFSMNR = instrument.GetParamValue(this.DataLogMemoryBlock, ParamIdentifier.TimeInFSMNRFixed);

                double TimeInNonFSMNR = 0;
                if (instrument.FirmwareData.ParamExists(this.DataLogMemoryBlock, ParamIdentifier.TimeInNonFSMNRFixed, 0))
                    TimeInNonFSMNR = instrument.GetParamValue(this.DataLogMemoryBlock, ParamIdentifier.TimeInNonFSMNRFixed);

                // The zero check avoids 0/0 producing NaN. For example, 30 and 90 give a total of
                // 120, shares of 0.25 and 0.75, and the two shares sum to 1.
                double totalTime = TimeInFSMNR + TimeInNonFSMNR;
                if (0d == totalTime)
                {
                    _FSMNRMachineActivePercentage = 0;
                    _nonFSMNRMachineActivePercentage = 0;
                }
                else
                {
                    _FSMNRMachineActivePercentage = TimeInFSMNR / totalTime;
                    _nonFSMNRMachineActivePercentage = TimeInNonFSMNR / totalTime;
                }

                for (int i = 0; i < _feedbackDetectionHistogram.Length; i++) { _feedbackDetectionHistogram[i] = 0; }
                for (int i = 0; i < _feedbackFalseAlarmHistogram.Length; i++) { _feedbackFalseAlarmHistogram[i] = 0; }
            }

            // With MatchTraq2, the NoiseManagement share is folded into NoiseOnly; for example,
            // 0.20 and 0.15 become 0.35 and 0. The addition has to come before the zeroing. After
            // this step, m_noiseOnlyGainReduction and the FSMNR noise array are the same object,
            // so a write through either name is seen through the other.
            if (ai.Definition.SupportsAudiologyFeature(AudiologyFeature.MatchTraq2))
            { 
                m_environmentPercentage[EnvironmentType.NoiseOnly] = m_environmentPercentage[EnvironmentType.NoiseOnly] + m_environmentPercentage[EnvironmentType.NoiseManagement];
                m_environmentPercentage[EnvironmentType.NoiseManagement] = 0;

                m_noiseOnlyGainReduction = _FSMNRNoiseInSpeechInNoiseGainReduction;
            }
        }

        /// <summary>
        /// Runs the base step and then builds both FSMNR arrays with m_numberOfChannels entries,
        /// each from its own parameter. For 6, 8 or 12 channels, the inherited MapTo methods fill
        /// the array through ref. Any other channel count, not only 16, takes the direct branch,
        /// which reads one value per index.
        /// </summary>
        protected override void LoadData_GainReductionArrays(IAudiologyInstrument ai)
        {
            base.LoadData_GainReductionArrays(ai);
            EngineeringInstrument instrument = (EngineeringInstrument)(HIAInstrument)ai;

            this._FSMNRNoiseInSpeechInNoiseGainReduction = new double[m_numberOfChannels];
            this._FSMNRSpeechInSpeechInNoiseGainReduction = new double[m_numberOfChannels];

            // The same local is reused for the second parameter, so both fill blocks have the same
            // form.
            var param = ParamIdentifier.SPNRActive;

            if (m_numberOfChannels == 6) { base.MapToSixChannels(instrument, ref _FSMNRNoiseInSpeechInNoiseGainReduction, param); }
            else if (m_numberOfChannels == 8) { base.MapToEightChannels(instrument, ref _FSMNRNoiseInSpeechInNoiseGainReduction, param); }
            else if (m_numberOfChannels == channelsForFBC) { base.MapToTwelveChannels(instrument, ref _FSMNRNoiseInSpeechInNoiseGainReduction, param); }
            else  //16 channel
            {
                // Reads entry i from index i of the parameter. For example, with 16 channels it
                // reads indices 0 to 15. A NaN read at any index is stored as 0 so that it does
                // not carry into later arithmetic.
                for (int i = 0; i < _FSMNRNoiseInSpeechInNoiseGainReduction.Length; ++i)
                {
                    _FSMNRNoiseInSpeechInNoiseGainReduction[i] = instrument.GetParamValue(this.DataLogMemoryBlock, param, i);

                    if (double.IsNaN(_FSMNRNoiseInSpeechInNoiseGainReduction[i]))
                    {
                        _FSMNRNoiseInSpeechInNoiseGainReduction[i] = 0; // if gain is NaN, use 0 instead
                    }
                }
            }

            // Same selection as above, now filling the FSMNR speech array from the squelch
            // parameter.
            param = ParamIdentifier.SPNRActiveFSMNRSquelch;

            if (m_numberOfChannels == 6) { base.MapToSixChannels(instrument, ref _FSMNRSpeechInSpeechInNoiseGainReduction, param); }
            else if (m_numberOfChannels == 8) { base.MapToEightChannels(instrument, ref _FSMNRSpeechInSpeechInNoiseGainReduction, param); }
            else if (m_numberOfChannels == channelsForFBC) { base.MapToTwelveChannels(instrument, ref _FSMNRSpeechInSpeechInNoiseGainReduction, param); }
            else  //16 channel
            {
                for (int i = 0; i < _FSMNRSpeechInSpeechInNoiseGainReduction.Length; ++i)
                {
                    _FSMNRSpeechInSpeechInNoiseGainReduction[i] = instrument.GetParamValue(this.DataLogMemoryBlock, param, i);

                    if (double.IsNaN(_FSMNRSpeechInSpeechInNoiseGainReduction[i]))
                    {
                        _FSMNRSpeechInSpeechInNoiseGainReduction[i] = 0; // if gain is NaN, use 0 instead
                    }
                }
            }
        }

        /// <summary>
        /// A class is valid only when its sample count is above zero and its environment percentage
        /// is above zero. For example, a Quiet count of 5 with a Quiet percentage of 0 gives false.
        /// NoiseManagement is checked against the speech-noise count. Any type outside the six
        /// cases starts false, and the &amp;= keeps it false.
        /// </summary>
        public virtual bool IsEnvironmentVCValid(EnvironmentType envType)
        {
            bool hasValidData = false;

            switch (envType)
            {
                case EnvironmentType.NoiseOnly: hasValidData = _volumeControlNoiseOnlyCount > 0; break;
                case EnvironmentType.MachineNoise: hasValidData = _volumeControlMachineNoiseCount > 0; break;
                case EnvironmentType.NoiseManagement: hasValidData = _volumeControlSpeechNoiseCount > 0; break;
                case EnvironmentType.Quiet: hasValidData = _volumeControlQuietCount > 0; break;
                case EnvironmentType.SpeechOnly: hasValidData = _volumeControlSpeechCount > 0; break;
                case EnvironmentType.WindNoise: hasValidData = _volumeControlWindNoiseCount > 0; break;
            }
            hasValidData &= EnvironmentPercentage[envType] > 0;
            return hasValidData;
        }

        /// <summary>
        /// Does nothing when there is no volume-control gain adjustment. That adjustment must be an
        /// HIAPhysicalVolumeControlAdjustment, or the cast throws. The value of the
        /// "DynamicVolumeControl" adjustment, or 0 when it is absent, is subtracted from every
        /// firmware taper before conversion.
        /// </summary>
        protected override void LoadData_VolumeControl(IAudiologyInstrument ai)
        {
            if (null == ai.VolumeControlManager.GainAdjustment)
                return;

            EngineeringInstrument instrument = (EngineeringInstrument)(HIAInstrument)ai;
            Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.HIAPhysicalVolumeControlAdjustment vcAdj = (Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.HIAPhysicalVolumeControlAdjustment)ai.VolumeControlManager.GainAdjustment;
            double volumeControlFirmwareValue = 0;

            double dynamicVolumeControlValue = 0;
            IAdjustment dynamicVolumeControlAdjustment = ai.Adjustments["DynamicVolumeControl"];
            if (null != dynamicVolumeControlAdjustment)
            {
                dynamicVolumeControlValue = dynamicVolumeControlAdjustment.Value;
            }

            // Thanks to short-circuiting, the overall memory never calls GetMemory and always
            // takes the non-coil branch. In a coil memory only the Quiet count and taper are read,
            // and the overall position comes from them directly. CalculateAvgOverallVolumeControl
            // is not called in this branch.
            if (this.m_memoryType != MemoryType.NA && Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.CommonAdjustmentFunctions.IsCoilMemoryEnvironment(ai.GetMemory((int)m_memoryType).MemoryEnvironment))
            {
                _volumeControlQuietCount = instrument.GetParamValue(this.DataLogMemoryBlock, ParamIdentifier.TatraQuietCount);
                if (_volumeControlQuietCount > 0)
                {
                    // For example, a taper of 20 with a dynamic value of 2 gives 18. The cast to
                    // int truncates toward zero, so 17.6 would become 17 before conversion.
                    volumeControlFirmwareValue = instrument.GetParamValue(this.DataLogMemoryBlock, ParamIdentifier.TatraQuietCountAverageTaper) - dynamicVolumeControlValue;
                    this.m_volumeControlPosition = vcAdj.ConvertFirmwareTaperPositionToVolumeControlPosition((int)(volumeControlFirmwareValue));
                    m_isVolumeControlPositionValid = true;
                }
                else
                {
                    m_volumeControlPosition = -1;
                    m_isVolumeControlPositionValid = false;
                }
                // In a coil memory every per-class position is marked -1, and all counts except
                // Quiet are zeroed. The Quiet position stays -1 even when the Quiet count is above
                // zero.
                foreach (EnvironmentType env in GetSupportedEnvironmentTypes())
                {
                    _averageVCPositionPerSoundClass[env] = -1;
                }
                _volumeControlSpeechCount = 0;
                _volumeControlSpeechNoiseCount = 0;
                _volumeControlNoiseOnlyCount = 0;
                _volumeControlWindNoiseCount = 0;
                _volumeControlMachineNoiseCount = 0;
            }

            else //not a coil memory
            {
                // Pairs each firmware average-taper parameter with the sound class whose position
                // it supplies, covering six classes.
                List<Tuple<ParamIdentifier, EnvironmentType>> environmentList = new List<Tuple<ParamIdentifier, EnvironmentType>>();
                environmentList.Add(Tuple.Create(ParamIdentifier.TatraMachineNoiseCountAverageTaper, EnvironmentType.MachineNoise));
                environmentList.Add(Tuple.Create(ParamIdentifier.TatraNoiseCountAverageTaper, EnvironmentType.NoiseOnly));
                environmentList.Add(Tuple.Create(ParamIdentifier.TatraSpeechCountAverageTaper, EnvironmentType.SpeechOnly));
                environmentList.Add(Tuple.Create(ParamIdentifier.TatraSpeechNoiseCountAverageTaper, EnvironmentType.NoiseManagement));
                environmentList.Add(Tuple.Create(ParamIdentifier.TatraWindNoiseCountAverageTaper, EnvironmentType.WindNoise));
                environmentList.Add(Tuple.Create(ParamIdentifier.TatraQuietCountAverageTaper, EnvironmentType.Quiet));

                foreach (var env in environmentList)
                {
                    // Same subtraction and int truncation as in the coil branch, applied once for
                    // each class.
                    volumeControlFirmwareValue = (instrument.GetParamValue(this.DataLogMemoryBlock, env.Item1) - dynamicVolumeControlValue);
                    _averageVCPositionPerSoundClass[env.Item2] = vcAdj.ConvertFirmwareTaperPositionToVolumeControlPosition((int)(volumeControlFirmwareValue));
                }

                // The counts are read after the positions because CalculateAvgOverallVolumeControl
                // needs both. That call must stay last, and it overwrites with -1 the position of
                // any class that fails IsEnvironmentVCValid.
                _volumeControlQuietCount = instrument.GetParamValue(this.DataLogMemoryBlock, ParamIdentifier.TatraQuietCount);
                _volumeControlSpeechCount = instrument.GetParamValue(this.DataLogMemoryBlock, ParamIdentifier.TatraSpeechCount);
                _volumeControlSpeechNoiseCount = instrument.GetParamValue(this.DataLogMemoryBlock, ParamIdentifier.TatraSpeechNoiseCount);
                _volumeControlNoiseOnlyCount = instrument.GetParamValue(this.DataLogMemoryBlock, ParamIdentifier.TatraNoiseCount);
                _volumeControlWindNoiseCount = instrument.GetParamValue(this.DataLogMemoryBlock, ParamIdentifier.TatraWindNoiseCount);
                _volumeControlMachineNoiseCount = instrument.GetParamValue(this.DataLogMemoryBlock, ParamIdentifier.TatraMachineNoiseCount);
                CalculateAvgOverallVolumeControl();
            }


        }
        /// <summary>
        /// Builds a weighted average of the per-class positions, weighting each valid class by its
        /// environment percentage. As a side effect, it marks invalid classes -1 in the collection.
        /// For example, Quiet 4 at 0.5 and SpeechOnly 6 at 0.3, with all other classes invalid,
        /// give 3.8 / 0.8 = 4.75, which rounds to 5.
        /// </summary>
        protected void CalculateAvgOverallVolumeControl()
        {
            double vc = 0d;
            double denominator = 0d;
            foreach(EnvironmentType type in GetSupportedEnvironmentTypes())
            {
                if (IsEnvironmentVCValid(type))
                {
                    vc += _averageVCPositionPerSoundClass[type] * EnvironmentPercentage[type];
                    denominator += EnvironmentPercentage[type];
                }
                else
                {
                    _averageVCPositionPerSoundClass[type] = -1;
                }
            }

            // With no valid class, the denominator stays 0. The position is then set to -1 and
            // flagged invalid instead of dividing by zero.
            if (denominator > 0)
            {
                // AwayFromZero makes an exact half round up for positive positions, so 4.5 becomes
                // 5 rather than the banker's-rounding result of 4.
                m_volumeControlPosition = (int)Math.Round(vc / denominator, MidpointRounding.AwayFromZero);
                m_isVolumeControlPositionValid = true;
            }
            else
            {
                m_volumeControlPosition = -1;
                m_isVolumeControlPositionValid = false;
            }
        }

        /// <summary>
        /// Clears the five inherited simulated lists and refills each with four arrays of sixteen
        /// values. Clearing first keeps repeated calls from stacking extra entries. In every list
        /// except machine noise, the fourth array is a new zero-filled array.
        /// </summary>
        protected override void PopulateSimulatedGainReductionData()
        {
            _simulatedMachineNoiseGainReduction.Clear();
            _simulatedWindNoiseGainReduction.Clear();
            _simulatedSpeechInNoiseGainReduction.Clear();
            _simulatedNoiseOnlyGainReduction.Clear();
            _simulatedQuietGainReduction.Clear();

            double[] arr00 = new double[] { -4.17, -3.598, -3.612, -3.575, -3.807, -3.723, -3.524, -3.032, -3.135, -3.089, -3.181, -2.663, -2.454, -2.615, -3.264, -3.699 };
            double[] arr01 = new double[] { -5.23, -4.557, -2.724, -2.572, -3.597, -4.041, -4.391, -2.477, -4.043, -2.583, -4.477, -3.587, -3.193, -3.546, -3.453, -2.508 };
            double[] arr02 = new double[] { -5.859, -4.481, -4.508, -4.523, -4.56, -4.445, -3.929, -3.638, -3.974, -4.009, -4.366, -4.403, -3.882, -3.858, -3.638, -4.156 };
            double[] arr03 = new double[] { -1.378, -2.343, -1.209, -1.472, -1.282, -0.99, -0.924, -0.838, -0.769, -0.692, -0.773, -0.937, -0.755, -0.799, -1.475, -2.361 };
            _simulatedMachineNoiseGainReduction.Add(arr00);
            _simulatedMachineNoiseGainReduction.Add(arr01);
            _simulatedMachineNoiseGainReduction.Add(arr02);
            _simulatedMachineNoiseGainReduction.Add(arr03);

            double[] arr10 = new double[] { -4.021, -3.502, -1.952, -0.837, -0.78, -0.768, -0.735, -0.752, -0.839, -0.943, -0.97, -0.953, -0.863, -0.82, -0.947, -1.007 };
            double[] arr11 = new double[] { -0.006, -0.006, -0.006, -3.177, -3.545, -0.181, -0.007, -0.017, -0.033, -0.025, -0.021, -0.025, -0.02, -0.022, -0.037, -0.049 };
            double[] arr12 = new double[] { -5.638, -0.753, -0.507, -2.712, -2.805, -2.601, -2.056, -1.835, -1.926, -1.828, -2.295, -2.287, -2.063, -2.11, -2.648, -3.08 };
            double[] arr13 = new double[16];
            _simulatedWindNoiseGainReduction.Add(arr10);
            _simulatedWindNoiseGainReduction.Add(arr11);
            _simulatedWindNoiseGainReduction.Add(arr12);
            _simulatedWindNoiseGainReduction.Add(arr13);

            double[] arr20 = new double[] { -2.941, -2.925, -2.874, -2.895, -3.013, -3.14, -2.99, -2.893, -2.767, -2.656, -2.704, -2.442, -2.375, -2.41, -2.918, -3.317 };
            double[] arr21 = new double[] { -2.892, -2.599, -2.352, -2.169, -2.253, -2.351, -2.135, -1.952, -1.836, -1.921, -1.884, -1.263, -1.229, -1.329, -1.74, -2.182 };
            double[] arr22 = new double[] { -2.97, -1.895, -1.834, -1.803, -1.963, -1.802, -1.663, -1.653, -1.673, -1.781, -1.958, -1.765, -1.715, -1.737, -1.877, -2.288 };
            double[] arr23 = new double[16];
            _simulatedSpeechInNoiseGainReduction.Add(arr20);
            _simulatedSpeechInNoiseGainReduction.Add(arr21);
            _simulatedSpeechInNoiseGainReduction.Add(arr22);
            _simulatedSpeechInNoiseGainReduction.Add(arr23);

            double[] arr30 = new double[] { -2.597, -2.805, -3.341, -3.291, -3.51, -3.45, -3.291, -2.879, -3.094, -3.166, -3.26, -2.652, -2.39, -2.908, -3.313, -3.749 };
            double[] arr31 = new double[] { -3.618, -4.617, -4.743, -5.210, -4.868, -5.324, -5.138, -4.216, -4.199, -5.358, -4.909, -4.404, -3.628, -3.948, -4.534, -4.731 };
            double[] arr32 = new double[] { -2.991, -2.696, -3.643, -1.934, -1.881, -1.696, -1.586, -1.414, -1.565, -1.602, -1.690, -1.568, -1.371, -1.410, -1.503, -1.774 };
            double[] arr33 = new double[16];
            _simulatedNoiseOnlyGainReduction.Add(arr30);
            _simulatedNoiseOnlyGainReduction.Add(arr31);
            _simulatedNoiseOnlyGainReduction.Add(arr32);
            _simulatedNoiseOnlyGainReduction.Add(arr33);

            double[] arr40 = new double[] { -4.036, -3.786, -2.956, -2.984, -2.750, -2.139, -2.212, -2.386, -2.269, -2.482, -1.804, -1.901, -1.972, -1.601, -0.526, -0.171 };
            double[] arr41 = new double[] { -4.186, -3.466, -3.487, -3.228, -2.938, -2.220, -2.784, -3.316, -3.207, -3.521, -2.724, -2.877, -2.652, -1.681, -0.458, -0.038 };
            double[] arr42 = new double[] { -3.882, -5.403, -5.098, -3.749, -3.285, -3.624, -3.577, -3.482, -3.129, -2.963, -2.354, -2.321, -2.344, -2.054, -1.211, -0.230 };
            double[] arr43 = new double[16];
            _simulatedQuietGainReduction.Add(arr40);
            _simulatedQuietGainReduction.Add(arr41);
            _simulatedQuietGainReduction.Add(arr42);
            _simulatedQuietGainReduction.Add(arr43);
        }

        /// <summary>
        /// Appends four twelve-entry arrays to the inherited input-level list without clearing it
        /// first.
        /// </summary>
        protected override void PopulateFirmwareInputLevelData()
        {
            double[] arr00 = new double[] { 185, 1041, 2101, 2563, 2018, 2005, 2024, 1512, 762, 112, 25, 5 };
            double[] arr01 = new double[] { 165, 621, 1335, 1066, 782, 591, 471, 531, 285, 96, 40, 8 };
            double[] arr02 = new double[] { 264, 723, 1228, 2115, 1345, 1018, 706, 441, 273, 85, 129, 85 };
            double[] arr03 = new double[] { 58, 354, 427, 978, 661, 525, 522, 199, 11, 0, 0, 0 };
            _simulatedFirmwareInputLevels.Add(arr00);
            _simulatedFirmwareInputLevels.Add(arr01);
            _simulatedFirmwareInputLevels.Add(arr02);
            _simulatedFirmwareInputLevels.Add(arr03);
        }

        /// <summary>
        /// Appends four seven-entry rows. Each non-zero row sums to 1; for example,
        /// 0.02+0.01+0.52+0.15+0+0.29+0.01 = 1. When the flag is set, the second row is replaced by
        /// zeros. The fourth row is all zeros either way.
        /// </summary>
        protected override void PopulateEnvironmentPercentages(bool is2MemAidwithCoilOn2ndMem)
        {
            double[] arr00 = new double[] { 0.02, 0.01, 0.52, 0.15, 0, 0.29, 0.01 };
            double[] arr01 = new double[] { 0.01, 0.01, 0.41, 0.39, 0, 0.17, 0.01 };
            if (is2MemAidwithCoilOn2ndMem == true)
            {
                arr01 = new double[] { 0, 0, 0, 0, 0, 0, 0 };
            }
            double[] arr02 = new double[] { 0.01, 0.02, 0.59, 0.21, 0, 0.16, 0.01 };
            double[] arr03 = new double[] { 0, 0, 0, 0, 0, 0, 0 };
            _simulatedEnvironmentPercentages.Add(arr00);
            _simulatedEnvironmentPercentages.Add(arr01);
            _simulatedEnvironmentPercentages.Add(arr02);
            _simulatedEnvironmentPercentages.Add(arr03);
        }

        /// <summary>
        /// Appends four two-entry rows, each summing to 1, for example 0.74+0.26. When the flag is
        /// set, the second row becomes zeros.
        /// </summary>
        protected override void PopulateDirectionalPercentages(bool is2MemAidwithCoilOn2ndMem)
        {
            double[] arr00 = new double[] { 0.74, 0.26 };
            double[] arr01 = new double[] { 0.79, 0.21 };
            if (is2MemAidwithCoilOn2ndMem == true)
            {
                arr01 = new double[] { 0, 0 };
            }
            double[] arr02 = new double[] { 0.77, 0.23 };
            double[] arr03 = new double[] { 0.84, 0.16 };
            _simulatedDirectionalPercentages.Add(arr00);
            _simulatedDirectionalPercentages.Add(arr01);
            _simulatedDirectionalPercentages.Add(arr02);
            _simulatedDirectionalPercentages.Add(arr03);
        }

        /// <summary>
        /// Runs the base sample load and then adds the V2 sample values. It recreates all four
        /// arrays, so previous contents are dropped. Only Memory1 to Memory3 receive FSMNR values;
        /// other memory types keep zeros.
        /// </summary>
        protected override void LoadSampleData()
        {
            base.LoadSampleData();

            _FSMNRNoiseInSpeechInNoiseGainReduction = new double[m_numberOfChannels];
            _FSMNRSpeechInSpeechInNoiseGainReduction = new double[m_numberOfChannels];
            _feedbackDetectionHistogram = new double[channelsForFBC];
            _feedbackFalseAlarmHistogram = new double[channelsForFBC];
            PopulateSampleFSMNRNoiseGainReductionData();
            PopulateSampleFSMNRSpeechGainReductionData();

            // Each listed memory gets a time split that sums to 1. For NA and any memory type
            // without a case, the two time-share fields are left unchanged.
            switch (m_memoryType)
            {
                case MemoryType.NA:
                    break;
                case MemoryType.Memory1:
                    this._FSMNRMachineActivePercentage = .6;
                    this._nonFSMNRMachineActivePercentage = .4;
                    break;
                case MemoryType.Memory2:
                    this._FSMNRMachineActivePercentage = .3;
                    this._nonFSMNRMachineActivePercentage = .7;
                    break;
                case MemoryType.Memory3:
                    this._FSMNRMachineActivePercentage = .5;
                    this._nonFSMNRMachineActivePercentage = .5;
                    break;
                case MemoryType.Memory4:
                    this._FSMNRMachineActivePercentage = .8;
                    this._nonFSMNRMachineActivePercentage = .2;
                    break;
            }

            // Same NoiseManagement-into-NoiseOnly fold as in LoadData, but it is skipped when no
            // instrument is attached.
            if (_instrument != null && _instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MatchTraq2))
            {
                m_environmentPercentage[EnvironmentType.NoiseOnly] = m_environmentPercentage[EnvironmentType.NoiseOnly] + m_environmentPercentage[EnvironmentType.NoiseManagement];
                m_environmentPercentage[EnvironmentType.NoiseManagement] = 0;
            }

            // Runs after the fold, so the volume-control averaging weights the percentages as they
            // stand after it.
            LoadSampleData_VolumeControl();
        }

        /// <summary>
        /// Does nothing without an instrument or a volume-control gain adjustment. All six counts
        /// are set to 1, so every class passes the count test and validity depends only on the
        /// environment percentage. Memory1 to Memory3 get per-class positions and then the weighted
        /// average. Memory4 gets an overall position of 4 and leaves the per-class collection
        /// unchanged.
        /// </summary>
        protected virtual void LoadSampleData_VolumeControl()
        {
            if (null == _instrument)
                return;

            Zenrovio.Dormerex.Audiology.Instrument.IAdjustment vc = _instrument.VolumeControlManager.GainAdjustment;
            if (null == vc)
                return;

            _volumeControlQuietCount = 1;
            _volumeControlSpeechCount = 1;
            _volumeControlSpeechNoiseCount = 1;
            _volumeControlNoiseOnlyCount = 1;
            _volumeControlWindNoiseCount = 1;
            _volumeControlMachineNoiseCount = 1;

            switch (m_memoryType)
            {
                case MemoryType.NA:
                    double numerator = 0.0;
                    double denominator = 0.0;
                    m_isVolumeControlPositionValid = false;
                    // The loop bound compares the enum's integer value with NumberOfMemories, so
                    // which memories are visited depends on the MemoryType numbering.
                    for (MemoryType memType = MemoryType.Memory1; (int)memType < m_parentDataLog.NumberOfMemories; ++memType)
                    {
                        // Each visited memory must be a TatraDataLogMemoryV1 or a subclass of it,
                        // or the cast throws. The positions it reads are whatever those memories
                        // hold at the time of this call.
                        TatraDataLogMemoryV1 tatraDataLogMemory = (TatraDataLogMemoryV1)m_parentDataLog.GetDataLogMemory(memType);
                        if (tatraDataLogMemory.IsVolumeControlPositionValid == true)
                        {
                            m_isVolumeControlPositionValid = true;
                            // Only memories with a valid position contribute. For example,
                            // position 4 at 0.6 and position 6 at 0.4 give 4.8 / 1.0, which rounds
                            // to 5.
                            numerator += (tatraDataLogMemory.VolumeControlPosition * m_parentDataLog.MemoryPercentage[memType]);
                            denominator += m_parentDataLog.MemoryPercentage[memType];
                        }
                    }
                    // Requires at least one valid memory and a non-zero total weight. Otherwise
                    // the overall position is set to -1 and marked invalid.
                    if ((m_isVolumeControlPositionValid == true) && denominator != 0)
                    {
                        this.m_volumeControlPosition = (int)Math.Round(numerator / (denominator), MidpointRounding.AwayFromZero);
                    }
                    else
                    {
                        m_isVolumeControlPositionValid = false;
                        m_volumeControlPosition = -1;
                    }
                    break;
                case MemoryType.Memory1:
                    _averageVCPositionPerSoundClass[EnvironmentType.MachineNoise] = 4;
                    _averageVCPositionPerSoundClass[EnvironmentType.NoiseManagement] = 3;
                    _averageVCPositionPerSoundClass[EnvironmentType.NoiseOnly] = 5;
                    _averageVCPositionPerSoundClass[EnvironmentType.Quiet] = 4;
                    _averageVCPositionPerSoundClass[EnvironmentType.SpeechOnly] = 3;
                    _averageVCPositionPerSoundClass[EnvironmentType.WindNoise] = 4;
                    // With MatchTraq2, the NoiseManagement percentage is 0, so this call marks
                    // that class -1 even though a sample value was set for it.
                    CalculateAvgOverallVolumeControl();
                    break;
                case MemoryType.Memory2:
                    _averageVCPositionPerSoundClass[EnvironmentType.MachineNoise] = 3;
                    _averageVCPositionPerSoundClass[EnvironmentType.NoiseManagement] = 7;
                    _averageVCPositionPerSoundClass[EnvironmentType.NoiseOnly] = 3;
                    _averageVCPositionPerSoundClass[EnvironmentType.Quiet] = 6;
                    _averageVCPositionPerSoundClass[EnvironmentType.SpeechOnly] = 6;
                    _averageVCPositionPerSoundClass[EnvironmentType.WindNoise] = 8;
                    CalculateAvgOverallVolumeControl();
                    break;
                case MemoryType.Memory3:
                    _averageVCPositionPerSoundClass[EnvironmentType.MachineNoise] = 4;
                    _averageVCPositionPerSoundClass[EnvironmentType.NoiseManagement] = 4;
                    _averageVCPositionPerSoundClass[EnvironmentType.NoiseOnly] = 3;
                    _averageVCPositionPerSoundClass[EnvironmentType.Quiet] = 4;
                    _averageVCPositionPerSoundClass[EnvironmentType.SpeechOnly] = 5;
                    _averageVCPositionPerSoundClass[EnvironmentType.WindNoise] = 4;
                    CalculateAvgOverallVolumeControl();
                    break;
                case MemoryType.Memory4:
                    m_volumeControlPosition = 4;
                    m_isVolumeControlPositionValid = true;
                    break;
            }
        }

        /// <summary>
        /// Memory1 to Memory3 all receive the same values. Indices 0 to 3 are written
        /// unconditionally, so the array must have at least four entries. Further blocks are gated
        /// by length: an 8-channel array gets indices 0 to 7, and a 10-channel array also gets only
        /// 0 to 7. Other memory types keep zeros.
        /// </summary>
        private void PopulateSampleFSMNRNoiseGainReductionData()
        {
            switch (m_memoryType)
            {
                case MemoryType.Memory1:
                    _FSMNRNoiseInSpeechInNoiseGainReduction[0] = -6;
                    _FSMNRNoiseInSpeechInNoiseGainReduction[1] = -5;
                    _FSMNRNoiseInSpeechInNoiseGainReduction[2] = -7;
                    _FSMNRNoiseInSpeechInNoiseGainReduction[3] = -2;
                    if (_FSMNRNoiseInSpeechInNoiseGainReduction.Length >= 6)
                    {
                        _FSMNRNoiseInSpeechInNoiseGainReduction[4] = -3;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[5] = -4;
                    }
                    if (_FSMNRNoiseInSpeechInNoiseGainReduction.Length >= 8)
                    {
                        _FSMNRNoiseInSpeechInNoiseGainReduction[6] = -5;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[7] = -5;
                    }
                    if (_FSMNRNoiseInSpeechInNoiseGainReduction.Length >= channelsForFBC)
                    {
                        _FSMNRNoiseInSpeechInNoiseGainReduction[8] = -8;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[9] = -7;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[10] = -6;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[11] = -5;
                    }
                    if (_FSMNRNoiseInSpeechInNoiseGainReduction.Length >= 16)
                    {
                        _FSMNRNoiseInSpeechInNoiseGainReduction[12] = -4;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[13] = -2;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[14] = -3;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[15] = -2;
                    }
                    break;
                case MemoryType.Memory2:
                    _FSMNRNoiseInSpeechInNoiseGainReduction[0] = -6;
                    _FSMNRNoiseInSpeechInNoiseGainReduction[1] = -5;
                    _FSMNRNoiseInSpeechInNoiseGainReduction[2] = -7;
                    _FSMNRNoiseInSpeechInNoiseGainReduction[3] = -2;
                    if (_FSMNRNoiseInSpeechInNoiseGainReduction.Length >= 6)
                    {
                        _FSMNRNoiseInSpeechInNoiseGainReduction[4] = -3;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[5] = -4;
                    }
                    if (_FSMNRNoiseInSpeechInNoiseGainReduction.Length >= 8)
                    {
                        _FSMNRNoiseInSpeechInNoiseGainReduction[6] = -5;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[7] = -5;
                    }
                    if (_FSMNRNoiseInSpeechInNoiseGainReduction.Length >= channelsForFBC)
                    {
                        _FSMNRNoiseInSpeechInNoiseGainReduction[8] = -8;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[9] = -7;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[10] = -6;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[11] = -5;
                    }
                    if (_FSMNRNoiseInSpeechInNoiseGainReduction.Length >= 16)
                    {
                        _FSMNRNoiseInSpeechInNoiseGainReduction[12] = -4;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[13] = -2;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[14] = -3;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[15] = -2;
                    }
                    break;
                case MemoryType.Memory3:
                    _FSMNRNoiseInSpeechInNoiseGainReduction[0] = -6;
                    _FSMNRNoiseInSpeechInNoiseGainReduction[1] = -5;
                    _FSMNRNoiseInSpeechInNoiseGainReduction[2] = -7;
                    _FSMNRNoiseInSpeechInNoiseGainReduction[3] = -2;
                    if (_FSMNRNoiseInSpeechInNoiseGainReduction.Length >= 6)
                    {
                        _FSMNRNoiseInSpeechInNoiseGainReduction[4] = -3;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[5] = -4;
                    }
                    if (_FSMNRNoiseInSpeechInNoiseGainReduction.Length >= 8)
                    {
                        _FSMNRNoiseInSpeechInNoiseGainReduction[6] = -5;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[7] = -5;
                    }
                    if (_FSMNRNoiseInSpeechInNoiseGainReduction.Length >= channelsForFBC)
                    {
                        _FSMNRNoiseInSpeechInNoiseGainReduction[8] = -8;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[9] = -7;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[10] = -6;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[11] = -5;
                    }
                    if (_FSMNRNoiseInSpeechInNoiseGainReduction.Length >= 16)
                    {
                        _FSMNRNoiseInSpeechInNoiseGainReduction[12] = -4;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[13] = -2;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[14] = -3;
                        _FSMNRNoiseInSpeechInNoiseGainReduction[15] = -2;
                    }
                    break;
            }
        }

        /// <summary>
        /// Fills the speech array with the same values and the same length gates as the noise array
        /// above. It needs at least four entries for the same reason.
        /// </summary>
        private void PopulateSampleFSMNRSpeechGainReductionData()
        {
            switch (m_memoryType)
            {
                case MemoryType.Memory1:
                    _FSMNRSpeechInSpeechInNoiseGainReduction[0] = -6;
                    _FSMNRSpeechInSpeechInNoiseGainReduction[1] = -5;
                    _FSMNRSpeechInSpeechInNoiseGainReduction[2] = -7;
                    _FSMNRSpeechInSpeechInNoiseGainReduction[3] = -2;
                    if (_FSMNRSpeechInSpeechInNoiseGainReduction.Length >= 6)
                    {
                        _FSMNRSpeechInSpeechInNoiseGainReduction[4] = -3;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[5] = -4;
                    }
                    if (_FSMNRSpeechInSpeechInNoiseGainReduction.Length >= 8)
                    {
                        _FSMNRSpeechInSpeechInNoiseGainReduction[6] = -5;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[7] = -5;
                    }
                    if (_FSMNRSpeechInSpeechInNoiseGainReduction.Length >= channelsForFBC)
                    {
                        _FSMNRSpeechInSpeechInNoiseGainReduction[8] = -8;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[9] = -7;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[10] = -6;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[11] = -5;
                    }
                    if (_FSMNRSpeechInSpeechInNoiseGainReduction.Length >= 16)
                    {
                        _FSMNRSpeechInSpeechInNoiseGainReduction[12] = -4;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[13] = -2;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[14] = -3;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[15] = -2;
                    }
                    break;
                case MemoryType.Memory2:
                    _FSMNRSpeechInSpeechInNoiseGainReduction[0] = -6;
                    _FSMNRSpeechInSpeechInNoiseGainReduction[1] = -5;
                    _FSMNRSpeechInSpeechInNoiseGainReduction[2] = -7;
                    _FSMNRSpeechInSpeechInNoiseGainReduction[3] = -2;
                    if (_FSMNRSpeechInSpeechInNoiseGainReduction.Length >= 6)
                    {
                        _FSMNRSpeechInSpeechInNoiseGainReduction[4] = -3;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[5] = -4;
                    }
                    if (_FSMNRSpeechInSpeechInNoiseGainReduction.Length >= 8)
                    {
                        _FSMNRSpeechInSpeechInNoiseGainReduction[6] = -5;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[7] = -5;
                    }
                    if (_FSMNRSpeechInSpeechInNoiseGainReduction.Length >= channelsForFBC)
                    {
                        _FSMNRSpeechInSpeechInNoiseGainReduction[8] = -8;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[9] = -7;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[10] = -6;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[11] = -5;
                    }
                    if (_FSMNRSpeechInSpeechInNoiseGainReduction.Length >= 16)
                    {
                        _FSMNRSpeechInSpeechInNoiseGainReduction[12] = -4;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[13] = -2;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[14] = -3;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[15] = -2;
                    }
                    break;
                case MemoryType.Memory3:
                    _FSMNRSpeechInSpeechInNoiseGainReduction[0] = -6;
                    _FSMNRSpeechInSpeechInNoiseGainReduction[1] = -5;
                    _FSMNRSpeechInSpeechInNoiseGainReduction[2] = -7;
                    _FSMNRSpeechInSpeechInNoiseGainReduction[3] = -2;
                    if (_FSMNRSpeechInSpeechInNoiseGainReduction.Length >= 6)
                    {
                        _FSMNRSpeechInSpeechInNoiseGainReduction[4] = -3;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[5] = -4;
                    }
                    if (_FSMNRSpeechInSpeechInNoiseGainReduction.Length >= 8)
                    {
                        _FSMNRSpeechInSpeechInNoiseGainReduction[6] = -5;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[7] = -5;
                    }
                    if (_FSMNRSpeechInSpeechInNoiseGainReduction.Length >= channelsForFBC)
                    {
                        _FSMNRSpeechInSpeechInNoiseGainReduction[8] = -8;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[9] = -7;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[10] = -6;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[11] = -5;
                    }
                    if (_FSMNRSpeechInSpeechInNoiseGainReduction.Length >= 16)
                    {
                        _FSMNRSpeechInSpeechInNoiseGainReduction[12] = -4;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[13] = -2;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[14] = -3;
                        _FSMNRSpeechInSpeechInNoiseGainReduction[15] = -2;
                    }
                    break;
            }
        }
        #endregion
        
        #region Public methods and properties
        /// <summary>
        /// The field passes through the inherited GetPercentageArrayBasedOnDataAmountLogged with
        /// EnvironmentType.NoiseOnly. What callers see therefore depends on that method, not only
        /// on the stored array.
        /// </summary>
        public double[] FSMNRNoiseInSpeechInNoiseGainReduction
        {
            get { return GetPercentageArrayBasedOnDataAmountLogged(_FSMNRNoiseInSpeechInNoiseGainReduction, EnvironmentType.NoiseOnly); }
        }

        /// <summary>
        /// This getter is also keyed to EnvironmentType.NoiseOnly, the same as the noise getter
        /// above.
        /// </summary>
        public double[] FSMNRSpeechInSpeechInNoiseGainReduction
        {
            get { return GetPercentageArrayBasedOnDataAmountLogged(_FSMNRSpeechInSpeechInNoiseGainReduction, EnvironmentType.NoiseOnly); }
        }
        /// <summary>
        /// Both histogram getters return the stored arrays themselves. They are null until a load
        /// or deserialization sets them.
        /// </summary>
        public double[] FeedbackDetectionHistogram => _feedbackDetectionHistogram;
        public double[] FeedbackFalseAlarmHistogram => _feedbackFalseAlarmHistogram;
        /// <summary>
        /// Both time shares pass through the inherited GetPercentageBasedOnDataAmountLogged before
        /// they are returned.
        /// </summary>
        public double FSMNRMachineActivePercentage => GetPercentageBasedOnDataAmountLogged(this._FSMNRMachineActivePercentage);
        public double NonFSMNRMachineActivePercentage => GetPercentageBasedOnDataAmountLogged(this._nonFSMNRMachineActivePercentage);
        /// <summary>
        /// When the parent reports insufficient data, this returns a new collection with 0.0 for
        /// every supported class; note that the value is 0.0, not the -1 used elsewhere. Otherwise
        /// it returns the live field, so a caller's changes also alter this object.
        /// </summary>
        public EnvironmentTypeDoubleCollection AverageVCPositionPerSoundClass
        {
            get
            {
                EnvironmentTypeDoubleCollection returnVal = _averageVCPositionPerSoundClass;

                if(false == m_parentDataLog.SufficientDataLogged())
                {
                    returnVal = new EnvironmentTypeDoubleCollection();
                    foreach(EnvironmentType env in GetSupportedEnvironmentTypes())
                    {
                        returnVal[env] = 0.0;
                    }
                }
                return returnVal;
            }
        }
        #endregion
    }
}
