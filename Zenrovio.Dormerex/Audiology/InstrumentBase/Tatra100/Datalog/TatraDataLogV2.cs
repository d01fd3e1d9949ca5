/*
 * Extends the version-one Tatra data log with more usage statistics: daily-average control counts,
 * T2 event counters and a current battery-hours figure. Initialization sets the data-log block to
 * DATALOGCLEAR0. It then creates version-two memory objects for the global NA entry, for each base
 * memory index, and for each hidden index whose firmware block exists. LoadData and LoadSampleData
 * fill the fields, and ComputeStatistics turns battery hours into a time per battery. Each public
 * count property reads its field through GetCountBasedOnDataAmountLogged, which returns zero until
 * enough data is logged. XML output puts the base data inside DataLogV1 and this class's fields
 * and memories inside DataLogV2, and deserialization reads them back in the same order.
 */
using System;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.FirmwareEnums;
using System.Xml;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
	/// <summary>
	/// Relies on base fields such as m_dataLogMemoryArray, m_hiddenDataLogMemoryArray, m_usageTime,
	/// m_batteryCount and m_aidResetTimeHours, and fills the version-two parts of the log on top of
	/// them.
	/// </summary>
	public class TatraDataLogV2 : TatraDataLogV1, IDataLogV2
	{
		#region Member Variables
		/// <summary>
		/// Battery hours counted since the aid's last reset, never below zero after LoadData; it is
		/// written to XML as an integer and is the numerator of the per-battery average in
		/// ComputeStatistics.
		/// </summary>
		private int _currentBatteryHours;
		#endregion Member Variables


		#region Constructors

        /// <summary>
        /// Applies the version-two block and XML tag right after the base constructor, without
        /// touching any instrument.
        /// </summary>
        protected TatraDataLogV2()
            : base()
        {
            V2_Initialize();
        }

        /// <summary>
        /// Adds no setup of its own; the version-two block and start tag are set by the Initialize
        /// override whenever that method runs.
        /// </summary>
        public TatraDataLogV2(IAudiologyInstrument ai, bool useSampleLogData)
            : base(ai, useSampleLogData)
		{
		}

		#endregion Constructors


		#region Protected Methods

        protected override void Initialize(IAudiologyInstrument ai, bool useSampleLogData)
        {
            // Runs before base.Initialize so that base initialization already sees the version-two
            // memory block and start tag rather than the base settings.
            V2_Initialize();
            base.Initialize(ai, useSampleLogData);
        }

        private void V2_Initialize()
        {
            // These two assignments are all that set this version apart during setup: the block
            // the log is read from and the root tag name used for XML.
            _dataLogMemoryBlock = MemoryTypeID.DATALOGCLEAR0;
            _startTagForXML = "TatraDataLogV2";
        }

        protected override void SerializeGlobalData(XmlWriter writer)
        {
            //serialize base version 1
            writer.WriteStartElement("DataLogV1");
            // Base output goes inside its own DataLogV1 wrapper, and DeserializeGlobalData reads
            // that wrapper before anything else, so the two wrappers must keep this order.
            base.SerializeGlobalData(writer);
            writer.WriteEndElement();

            //serialize V2
            writer.WriteStartElement("DataLogV2");
            // For simulated data DataLogV2 gets no children, so XmlWriter closes it as an empty
            // element. The element names below match the cases of the reader's switch, so renaming
            // one on only one side makes that value fall into the reader's skip branch.
            if (!IsDataSimulated)
            {
                // Global data
                writer.WriteElementString("_avgDailySweepUpCount", XmlConvert.ToString(_avgDailySweepUpCount));
                writer.WriteElementString("_avgDailySweepDownCount", XmlConvert.ToString(_avgDailySweepDownCount));
                writer.WriteElementString("_avgDailyTapCount", XmlConvert.ToString(_avgDailyTapCount));
                writer.WriteElementString("_avgDailyDTMFVolumeUpCount", XmlConvert.ToString(_avgDailyDTMFVolumeUpCount));
                writer.WriteElementString("_avgDailyDTMFVolumeDownCount", XmlConvert.ToString(_avgDailyDTMFVolumeDownCount));
                writer.WriteElementString("_avgDailyDTMFMemoryUpCount", XmlConvert.ToString(_avgDailyDTMFMemoryUpCount));
                writer.WriteElementString("_avgDailyDTMFMemoryDownCount", XmlConvert.ToString(_avgDailyDTMFMemoryDownCount));
                writer.WriteElementString("_avgDailyDTMFMuteUnmuteCount", XmlConvert.ToString(_avgDailyDTMFMuteUnmuteCount));
                writer.WriteElementString("_avgDailyDTMFWakeCount", XmlConvert.ToString(_avgDailyDTMFWakeCount));
                writer.WriteElementString("_T2StartProgrammingCount", XmlConvert.ToString(_T2StartProgrammingCount));
                writer.WriteElementString("_T2SaveProgrammingCount", XmlConvert.ToString(_T2SaveProgrammingCount));
                writer.WriteElementString("_T2EndProgrammingCount", XmlConvert.ToString(_T2EndProgrammingCount));
                writer.WriteElementString("_T2DiscardChangesCount", XmlConvert.ToString(_T2DiscardChangesCount));
                writer.WriteElementString("_T2IncreaseOutputCount", XmlConvert.ToString(_T2IncreaseOutputCount));
                writer.WriteElementString("_T2DecreaseOutputCount", XmlConvert.ToString(_T2DecreaseOutputCount));
                writer.WriteElementString("_T2GainIncreaseCount", XmlConvert.ToString(_T2GainIncreaseCount));
                writer.WriteElementString("_T2GainDecreaseCount", XmlConvert.ToString(_T2GainDecreaseCount));
                writer.WriteElementString("_T2LowFreqDecreaseCount", XmlConvert.ToString(_T2LowFreqDecreaseCount));
                writer.WriteElementString("_T2LowFreqIncreaseCount", XmlConvert.ToString(_T2LowFreqIncreaseCount));
                writer.WriteElementString("_T2HighFreqDecreaseCount", XmlConvert.ToString(_T2HighFreqDecreaseCount));
                writer.WriteElementString("_T2HighFreqIncreaseCount", XmlConvert.ToString(_T2HighFreqIncreaseCount));
                writer.WriteElementString("_T2OcclusionControlDecreaseCount", XmlConvert.ToString(_T2OcclusionControlDecreaseCount));
                writer.WriteElementString("_T2OcclusionControlIncreaseCount", XmlConvert.ToString(_T2OcclusionControlIncreaseCount));
                writer.WriteElementString("_T2InitiatedSelfCheckDiagnostics", XmlConvert.ToString(_T2InitiatedSelfCheckDiagnostics));
                // Battery hours is the only integer value here; the others are doubles. XmlConvert
                // writes every value in culture-invariant form, so the reader parses it the same
                // way on any machine.
                writer.WriteElementString("_currentBatteryHours", XmlConvert.ToString(_currentBatteryHours));

                // Base
                writer.WriteStartElement("m_dataLogMemoryArray");

                // Global/Overlay
                ((TatraDataLogMemoryV2)(GetDataLogMemory(MemoryType.NA))).SerializeMemoryDataV2(writer);

                //write out an each memory that is in the base list or currently in the memory array
                foreach (int myIndex in _baseMemoryIndexes)
                {
                    ((TatraDataLogMemoryV2)(GetDataLogMemory((MemoryType)myIndex))).SerializeMemoryDataV2(writer);
                }
                // Closes the base array after the NA entry and then each base index in
                // _baseMemoryIndexes order. The reader matches these entries by position, not by
                // name, so the order and the index list must be the same when the XML is read
                // back.
                writer.WriteEndElement();


                // Hidden
                if (_hiddenMemoryIndexes.Any())
                {
                    // The hidden array element is written only when there are hidden indexes to
                    // consider; otherwise it is left out entirely and the reader never enters its
                    // case.
                    writer.WriteStartElement("m_hiddenDataLogMemoryArray");
                    foreach (int myIndex in _hiddenMemoryIndexes)
                    {
                        TatraDataLogMemoryV2 mem = (TatraDataLogMemoryV2)(GetDataLogMemory((MemoryType)myIndex));

                        // Hidden memories exist only for blocks the firmware reported, so missing
                        // ones are skipped. The reader skips the same indexes when it finds no
                        // existing memory, which keeps the positional entries aligned.
                        if (mem != null)
                        {
                            mem.SerializeMemoryDataV2(writer);
                        }
                    }
                    writer.WriteEndElement();
                }

            }
            // Closes DataLogV2 in both the simulated and the real case.
            writer.WriteEndElement();
        }

        /// <summary>
        /// Reverses SerializeGlobalData. It reads the DataLogV1 wrapper through the base type, then
        /// the DataLogV2 fields by name and the memory arrays by position.
        /// </summary>
        protected override void DeserializeGlobalData(XmlReader reader)
        {
            //deserialize base version one
            reader.ReadStartElement("DataLogV1");
            // The memory case below copies each V2 object's version-one data from the current
            // m_dataLogMemoryArray entries, so whatever base reading leaves there is carried into
            // the new objects.
            base.DeserializeGlobalData(reader);
            reader.ReadEndElement();

            //deserialize version two
            reader.ReadStartElement("DataLogV2");
            // In the simulated case DataLogV2 was written empty. ReadStartElement has already
            // stepped past that self-closing element, so there is no end tag to read here.
            if (!(m_isDataSimulated))
            {
                // Children may come in any order because each one is dispatched by name. Each case
                // must consume exactly one whole element, or the loop would stop on the wrong end
                // tag or misread the next sibling.
                while (reader.NodeType != XmlNodeType.EndElement)
                {
                    switch (reader.Name)
                    {
                        //Global Data
                        case "_avgDailySweepUpCount":
                            // XmlConvert parses in invariant form and throws FormatException on
                            // malformed text, which aborts the whole deserialization.
                            _avgDailySweepUpCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_avgDailySweepDownCount":
                            _avgDailySweepDownCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_avgDailyTapCount":
                            _avgDailyTapCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_avgDailyDTMFVolumeUpCount":
                            _avgDailyDTMFVolumeUpCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_avgDailyDTMFVolumeDownCount":
                            _avgDailyDTMFVolumeDownCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_avgDailyDTMFMemoryUpCount":
                            _avgDailyDTMFMemoryUpCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_avgDailyDTMFMemoryDownCount":
                            _avgDailyDTMFMemoryDownCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_avgDailyDTMFMuteUnmuteCount":
                            _avgDailyDTMFMuteUnmuteCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_avgDailyDTMFWakeCount":
                            _avgDailyDTMFWakeCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_T2StartProgrammingCount":
                            _T2StartProgrammingCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_T2SaveProgrammingCount":
                            _T2SaveProgrammingCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_T2EndProgrammingCount":
                            _T2EndProgrammingCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_T2DiscardChangesCount":
                            _T2DiscardChangesCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_T2IncreaseOutputCount":
                            _T2IncreaseOutputCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_T2DecreaseOutputCount":
                            _T2DecreaseOutputCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_T2GainIncreaseCount":
                            _T2GainIncreaseCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_T2GainDecreaseCount":
                            _T2GainDecreaseCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_T2LowFreqDecreaseCount":
                            _T2LowFreqDecreaseCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_T2LowFreqIncreaseCount":
                            _T2LowFreqIncreaseCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_T2HighFreqDecreaseCount":
                            _T2HighFreqDecreaseCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_T2HighFreqIncreaseCount":
                            _T2HighFreqIncreaseCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_T2OcclusionControlDecreaseCount":
                            _T2OcclusionControlDecreaseCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_T2OcclusionControlIncreaseCount":
                            _T2OcclusionControlIncreaseCount = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_T2InitiatedSelfCheckDiagnostics":
                            _T2InitiatedSelfCheckDiagnostics = XmlConvert.ToDouble(reader.ReadElementString());
                            break;
                        case "_currentBatteryHours":
                            // Written as an integer by the serializer, so it is parsed as Int32
                            // rather than as a double like the other values.
                            _currentBatteryHours = XmlConvert.ToInt32(reader.ReadElementString());
                            break;

                        //Base
                        case "m_dataLogMemoryArray":
                            reader.ReadStartElement("m_dataLogMemoryArray");
                            // A fresh collection is filled while the old m_dataLogMemoryArray is
                            // still readable for the V1 copies. The swap happens only after every
                            // entry is read, so an exception part way through leaves the old array
                            // in place.
                            MemoryTypeInstrumentDataLogMemoryCollection dataLogMemoryArray = new MemoryTypeInstrumentDataLogMemoryCollection();
                            TatraDataLogMemoryV2 newGlobalMemory = new TatraDataLogMemoryV2(this);
                            // The NA entry is read first because the serializer writes it before
                            // the base indexes.
                            newGlobalMemory.CopyTatraDataLogMemoryV1((TatraDataLogMemoryV1)m_dataLogMemoryArray[MemoryType.NA]);
                            newGlobalMemory.DeserializeMemoryDataV2(reader, this);
                            dataLogMemoryArray[MemoryType.NA] = newGlobalMemory;
                            //loop exacty what we expect to see to populate into our list
                            foreach (int myIndex in _baseMemoryIndexes)
                            {
                                TatraDataLogMemoryV2 newMemory = new TatraDataLogMemoryV2(this);
                                // Each entry takes its version-one values from the existing memory
                                // of the same type and then overlays the version-two values read
                                // next from the stream. With base indexes {0,1}, the order is: NA,
                                // then index 0, then index 1.
                                newMemory.CopyTatraDataLogMemoryV1((TatraDataLogMemoryV1)m_dataLogMemoryArray[(MemoryType)myIndex]);
                                newMemory.DeserializeMemoryDataV2(reader, this);
                                dataLogMemoryArray[(MemoryType)myIndex] = newMemory;
                            }
                            m_dataLogMemoryArray = dataLogMemoryArray;
                            reader.ReadEndElement();
                            break;

                        //Hidden
                        case "m_hiddenDataLogMemoryArray":
                            reader.ReadStartElement("m_hiddenDataLogMemoryArray");
                            // An array with no entries ends right after its start tag, so nothing
                            // is read and the existing hidden collection stays as it was.
                            if (reader.NodeType == XmlNodeType.EndElement) // If null array
                            {
                                break;
                            }

                            MemoryTypeInstrumentDataLogMemoryCollection hiddenMemories = new MemoryTypeInstrumentDataLogMemoryCollection();
                            // Expects one saved entry for each hidden memory that exists, in list order.
                            foreach (int myIndex in _hiddenMemoryIndexes)
                            {
                                // Uses the hidden memories that already exist to decide which
                                // saved entries to expect. An index with no memory consumes no
                                // entry, so both sides must agree on which hidden memories exist.
                                TatraDataLogMemoryV1 v1Mem = (TatraDataLogMemoryV1)GetDataLogMemory((MemoryType)myIndex);
                                if (v1Mem == null)
                                {
                                    continue;
                                }
                                TatraDataLogMemoryV2 tdlMem = new TatraDataLogMemoryV2(this);
                                tdlMem.CopyTatraDataLogMemoryV1(v1Mem);
                                tdlMem.DeserializeMemoryDataV2(reader, this);
                                hiddenMemories[(MemoryType)myIndex] = tdlMem;
                            }

                            // Replaces the hidden collection only after every expected entry has
                            // been read.
                            m_hiddenDataLogMemoryArray = hiddenMemories;
                            reader.ReadEndElement();
                            break;

                        //Right now we don't return an error if we find non-blank incorrect data,
                        //This is mostly because we've never been good about cleaning up our apps that originally
                        //weren't wriging XML data for blank data if it was blank.
                        default:
                            // Consumes the start tag, one inner node such as a text value, and the
                            // end tag. This matches an element holding a single value.
                            reader.ReadStartElement();
                            reader.Read();

                            reader.ReadEndElement();
                            break;
                    }
                }
                // Consumes the DataLogV2 end tag that stopped the loop.
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// Builds the V2 memory objects. Base indexes always get one, and NA is added after them.
        /// Hidden indexes get one only when the instrument's firmware has the matching block.
        /// </summary>
        protected override void InitializeMemoryData(IAudiologyInstrument ai)
        {
            foreach (int myIndex in _baseMemoryIndexes)
            {
                MemoryType myType = (MemoryType)myIndex;
                m_dataLogMemoryArray[myType] = new TatraDataLogMemoryV2(ai, m_isDataSimulated, myType, this);
            }
			m_dataLogMemoryArray[MemoryType.NA] = new TatraDataLogMemoryV2(ai, m_isDataSimulated, MemoryType.NA, this);

            // The instrument must be an HIAInstrument, or this cast throws InvalidCastException
            // before any hidden memory is created.
            HIAInstrument hiaInstrument = (HIAInstrument)ai;
            //just see which hidden memory indexes are available
            foreach (int myIndex in _hiddenMemoryIndexes)
            {
                bool mbExists = false;
                // Simulated data never queries firmware, so mbExists stays false and no hidden
                // memories are created in that mode.
                if (!m_isDataSimulated)
                {
                    // GetMemoryBlock maps the memory type to its data-log block. Any type outside
                    // its switch is checked against DATALOGMEM0.
                    MemoryTypeID myBlock = GetMemoryBlock((MemoryType)myIndex);
                    mbExists = hiaInstrument.FirmwareData.MemoryBlockExists(myBlock);
                }

                if (mbExists)
                {
                    m_hiddenDataLogMemoryArray[(MemoryType)myIndex] = new TatraDataLogMemoryV2(ai, m_isDataSimulated, (MemoryType)myIndex, this);
                }
            }
		}

		protected override void LoadData(IAudiologyInstrument ai)
        {
            // Base loading runs first, so the base state, including m_usageTime, is set before the
            // averages below divide by it.
            base.LoadData(ai);
			HIAInstrument hiaInstrument = (HIAInstrument)ai;
			#region Variables
			double dailySweepUpCount = 0.0d;
			double dailySweepDownCount = 0.0d;
			double dailyTapCount = 0.0d;
			double dailyDTMFVolumeUpCount = 0.0d;
			double dailyDTMFVolumeDownCount = 0.0d;
            double dailyDTMFMemoryUpCount = 0.0d;
            double dailyDTMFMemoryDownCount = 0.0d;
            double dailyDTMFMuteUnmuteCount = 0.0d;
            double dailyDTMFWakeCount = 0.0d;
			#endregion Variables

			// All averages are reset first so that no value from an earlier load survives.
			_avgDailySweepUpCount = 0;
            _avgDailySweepDownCount = 0;
			_avgDailyTapCount = 0;
            _avgDailyDTMFVolumeUpCount = 0;
            _avgDailyDTMFVolumeDownCount = 0;
            _avgDailyDTMFMemoryUpCount = 0;
            _avgDailyDTMFMemoryDownCount = 0;
            _avgDailyDTMFMuteUnmuteCount = 0;
            _avgDailyDTMFWakeCount = 0;
            // With less than a full day of use, the count is used as is. Dividing by a fraction of
            // a day would inflate it: 10 events over 0.5 days would give 20.
            if (m_usageTime.TotalDays < 1.0)
            {
                _avgDailySweepUpCount = dailySweepUpCount;
                _avgDailySweepDownCount = dailySweepDownCount;
                _avgDailyTapCount = dailyTapCount;
                _avgDailyDTMFVolumeUpCount = dailyDTMFVolumeUpCount;
                _avgDailyDTMFVolumeDownCount = dailyDTMFVolumeDownCount;
                _avgDailyDTMFMemoryUpCount = dailyDTMFMemoryUpCount;
                _avgDailyDTMFMemoryDownCount = dailyDTMFMemoryDownCount;
                _avgDailyDTMFMuteUnmuteCount = dailyDTMFMuteUnmuteCount;
                _avgDailyDTMFWakeCount = dailyDTMFWakeCount;
            }
            else
            {
                // Per-day averages: for example, 30 events over 7.5 days of use give 4.0.
                _avgDailySweepUpCount = dailySweepUpCount / m_usageTime.TotalDays;
                _avgDailySweepDownCount = dailySweepDownCount / m_usageTime.TotalDays;
            	_avgDailyTapCount = dailyTapCount / m_usageTime.TotalDays;
                _avgDailyDTMFVolumeUpCount = dailyDTMFVolumeUpCount / m_usageTime.TotalDays;
                _avgDailyDTMFVolumeDownCount = dailyDTMFVolumeDownCount / m_usageTime.TotalDays;
                _avgDailyDTMFMemoryUpCount = dailyDTMFMemoryUpCount / m_usageTime.TotalDays;
                _avgDailyDTMFMemoryDownCount = dailyDTMFMemoryDownCount / m_usageTime.TotalDays;
                _avgDailyDTMFMuteUnmuteCount = dailyDTMFMuteUnmuteCount / m_usageTime.TotalDays;
                _avgDailyDTMFWakeCount = dailyDTMFWakeCount / m_usageTime.TotalDays;
            }

			//Current Battery Usage
			int curBatteryHours = (int)Math.Round(hiaInstrument.GetParamValue(DataLogMemoryBlock, ParamIdentifier.ACCUMET_SIG_ZBat, 0) / (60.0 * 60.0), MidpointRounding.AwayFromZero);
            // The ZBat value read from DataLogMemoryBlock is treated as seconds, divided by 3600
            // and rounded away from zero. For example, 5400 seconds gives 1.5, which rounds to 2
            // hours; the hours at the last reset are then subtracted.
            _currentBatteryHours = curBatteryHours - m_aidResetTimeHours;
            // A reset figure above the current one would make the result negative, so it is
            // clamped: 2 − 5 gives 0.
            if (_currentBatteryHours < 0)
                _currentBatteryHours = 0;
        }

        /// <summary>
        /// Fixed demonstration values, set after the base sample data, so the properties return
        /// these whenever SufficientDataLogged allows. Battery hours stays 0, so ComputeStatistics
        /// then gives a zero time per battery.
        /// </summary>
        protected override void LoadSampleData()
        {
            base.LoadSampleData();
            _avgDailySweepUpCount = 5;
            _avgDailySweepDownCount = 10;
            _avgDailyTapCount = 3;
            _avgDailyDTMFVolumeUpCount = 6;
            _avgDailyDTMFVolumeDownCount = 7;
            _avgDailyDTMFMemoryUpCount = 4;
            _avgDailyDTMFMemoryDownCount = 2;
            _avgDailyDTMFMuteUnmuteCount = 8;
            _avgDailyDTMFWakeCount = 9;
            _T2StartProgrammingCount = 6;
            _T2SaveProgrammingCount = 6;
            _T2EndProgrammingCount = 6;
            _T2DiscardChangesCount = 1;
            _T2IncreaseOutputCount = 2;
            _T2DecreaseOutputCount = 1;
            _T2GainIncreaseCount = 1;
            _T2GainDecreaseCount = 4;
            _T2LowFreqDecreaseCount = 3;
            _T2LowFreqIncreaseCount = 2;
            _T2HighFreqDecreaseCount = 6;
            _T2HighFreqIncreaseCount = 5;
            _T2OcclusionControlDecreaseCount = 2;
            _T2OcclusionControlIncreaseCount = 1;
            _T2InitiatedSelfCheckDiagnostics = 3;
            _currentBatteryHours = 0;
        }

        protected override void ComputeStatistics()
        {
            // Runs after the base statistics and uses m_batteryCount as it stands once the base
            // calculation has finished.
            base.ComputeStatistics();
            
            int AvgBatteryCompleteMinutes = 0;
            // Guards against dividing by zero; with no batteries counted, the average stays 0.
            if (m_batteryCount != 0)
            {
                // Rounds away from zero. For example, 10 hours over 4 batteries gives 2.5, which
                // rounds to 3.
                AvgBatteryCompleteMinutes = (int)Math.Round((double)_currentBatteryHours / m_batteryCount, 
                                                            MidpointRounding.AwayFromZero);
            }
            // TimeSpan(days, hours, minutes, seconds) puts the value in the hours slot, so an
            // average of 3 becomes a 3-hour TimeSpan.
            m_timePerBatteryComplete = new TimeSpan(0, AvgBatteryCompleteMinutes, 0, 0);
        }

		#endregion Protected Methods
		#region Public Methods

		/// <summary>
		/// Gate shared by every public count property: while SufficientDataLogged is false the
		/// result is 0, otherwise the stored value is returned unchanged.
		/// </summary>
		protected double GetCountBasedOnDataAmountLogged(double currentCount)
		{
			if (!SufficientDataLogged())
				currentCount = 0;
			return currentCount;   
		}
		#endregion Public Methods


		
		#region Properties
		#region TatraDataLog Version 1
		// daily averages
		private double		_avgDailySweepUpCount;
		/// <summary>
		/// Raw per-day averages. LoadData, LoadSampleData and deserialization set them, and they
		/// are read only through the gated properties and the serializer.
		/// </summary>
		private double		_avgDailySweepDownCount;
		private double		_avgDailyTapCount;
		private double		_avgDailyDTMFVolumeUpCount;
		private double		_avgDailyDTMFVolumeDownCount;
		private double		_avgDailyDTMFMemoryUpCount;
		private double		_avgDailyDTMFMemoryDownCount;
		private double		_avgDailyDTMFMuteUnmuteCount;
		private double		_avgDailyDTMFWakeCount;

		#endregion TatraDataLog Version 1

		#region TatraDataLog Version2
		#region T2 Programming
		/// <summary>
		/// In this class the T2 counters are set only by LoadSampleData and DeserializeGlobalData;
		/// LoadData leaves them as they are.
		/// </summary>
		private double _T2StartProgrammingCount;
		private double _T2SaveProgrammingCount;
		private double _T2EndProgrammingCount;
		private double _T2DiscardChangesCount;
		#endregion T2 Programming

		#region T2 Volume/Mem
		private double _T2IncreaseOutputCount;
		public double T2IncreaseOutputCount
		{
			// Like every count property here, it returns the stored value only once
			// SufficientDataLogged holds, and 0 before that.
			get { return GetCountBasedOnDataAmountLogged(_T2IncreaseOutputCount); }
		}
		private double _T2DecreaseOutputCount;
		public double T2DecreaseOutputCount
		{
			get { return GetCountBasedOnDataAmountLogged(_T2DecreaseOutputCount); }
		}
		private double _T2GainIncreaseCount;
		public double T2GainIncreaseCount
		{
			get { return GetCountBasedOnDataAmountLogged(_T2GainIncreaseCount); }
		}
		private double _T2GainDecreaseCount;
		public double T2GainDecreaseCount
		{
			get { return GetCountBasedOnDataAmountLogged(_T2GainDecreaseCount); }
		}
		private double _T2LowFreqDecreaseCount;
		public double T2LowFreqDecreaseCount
		{
			get { return GetCountBasedOnDataAmountLogged(_T2LowFreqDecreaseCount); }
		}
		private double _T2LowFreqIncreaseCount;
		public double T2LowFreqIncreaseCount
		{
			get { return GetCountBasedOnDataAmountLogged(_T2LowFreqIncreaseCount); }
		}
		private double _T2HighFreqDecreaseCount;
		public double T2HighFreqDecreaseCount
		{
			get { return GetCountBasedOnDataAmountLogged(_T2HighFreqDecreaseCount); }
		}
		private double _T2HighFreqIncreaseCount;
		public double T2HighFreqIncreaseCount
		{
			get { return GetCountBasedOnDataAmountLogged(_T2HighFreqIncreaseCount); }
		}
		private double _T2OcclusionControlDecreaseCount;
		public double T2OcclusionControlDecreaseCount
		{
			get { return GetCountBasedOnDataAmountLogged(_T2OcclusionControlDecreaseCount); }
		}
		private double _T2OcclusionControlIncreaseCount;
		public double T2OcclusionControlIncreaseCount
		{
			get { return GetCountBasedOnDataAmountLogged(_T2OcclusionControlIncreaseCount); }
		}

		#endregion T2 Volume/Mem

		#region T2 Other
		private double _T2InitiatedSelfCheckDiagnostics;
		#endregion T2 Other

		#endregion TatraDataLog Version2

		#region IDataLogV2 Members
		#region Version 1 Props
		// daily averages
		public double AvgDailySweepUpCount
		{
			// Daily averages are gated the same way as the T2 counters, so they read 0 until
			// enough data is logged, whatever LoadData computed.
			get { return GetCountBasedOnDataAmountLogged(_avgDailySweepUpCount); }
		}
		public double AvgDailySweepDownCount
		{
			get { return GetCountBasedOnDataAmountLogged(_avgDailySweepDownCount); }
		}
		public double AvgDailyTapCount
		{
			get { return GetCountBasedOnDataAmountLogged(_avgDailyTapCount); }
		}
		public double AvgDailyDTMFVolumeUpCount
		{
			get { return GetCountBasedOnDataAmountLogged(_avgDailyDTMFVolumeUpCount); }
		}
		public double AvgDailyDTMFVolumeDownCount
		{
			get { return GetCountBasedOnDataAmountLogged(_avgDailyDTMFVolumeDownCount); }
		}
        public double AvgDailyDTMFMemoryUpCount
        {
            get { return GetCountBasedOnDataAmountLogged(_avgDailyDTMFMemoryUpCount); }
        }
        public double AvgDailyDTMFMemoryDownCount
        {
            get { return GetCountBasedOnDataAmountLogged(_avgDailyDTMFMemoryDownCount); }
        }
        public double AvgDailyDTMFMuteUnmuteCount
        {
            get { return GetCountBasedOnDataAmountLogged(_avgDailyDTMFMuteUnmuteCount); }
        }
        public double AvgDailyDTMFWakeCount
        {
            get { return GetCountBasedOnDataAmountLogged(_avgDailyDTMFWakeCount); }
        }
		#endregion Version 1 Props

        #region Version2 Props
		#region T2 Programming
	
		public double T2StartProgrammingCount
		{
			get { return GetCountBasedOnDataAmountLogged(_T2StartProgrammingCount); }
		}
		public double T2SaveProgrammingCount
		{
			get { return GetCountBasedOnDataAmountLogged(_T2SaveProgrammingCount); }
		}
		public double T2EndProgrammingCount
		{
			get { return GetCountBasedOnDataAmountLogged(_T2EndProgrammingCount); }
		}
		public double T2DiscardChangesCount
		{
			get { return GetCountBasedOnDataAmountLogged(_T2DiscardChangesCount); }
		}
		#endregion T2 Programming

		#region T2 Other
		public double T2InitiatedSelfCheckDiagnostics
		{
			get { return GetCountBasedOnDataAmountLogged(_T2InitiatedSelfCheckDiagnostics); }
		}
		#endregion T2 Other

		#endregion Version2 Props
		#endregion IDataLogV2 Members
		#endregion Properties

        #region Memory Blocks

        /// <summary>
        /// Maps each memory type to its own data-log block in firmware. InitializeMemoryData uses
        /// it to test whether a hidden memory's block exists. Subclasses may override the mapping.
        /// </summary>
        protected virtual MemoryTypeID GetMemoryBlock(MemoryType memoryType)
        {
            switch (memoryType)
            {
                case MemoryType.Memory0:
                    return MemoryTypeID.DATALOGMEM0;

                case MemoryType.Memory1:
                    return MemoryTypeID.DATALOGMEM1;

                case MemoryType.Memory2:
                    return MemoryTypeID.DATALOGMEM2;

                case MemoryType.Memory3:
                    return MemoryTypeID.DATALOGMEM3;

                case MemoryType.TinnitusMemory:
                    return MemoryTypeID.DATALOGTINNITUSMEMORY;

                case MemoryType.BackupMemory:
                    return MemoryTypeID.DATALOGBACKUPMEMORY;
            }
            // NA and any type not listed above fall through to DATALOGMEM0.
            return MemoryTypeID.DATALOGMEM0; // Arbitrary.
        }

        #endregion
    }
}
