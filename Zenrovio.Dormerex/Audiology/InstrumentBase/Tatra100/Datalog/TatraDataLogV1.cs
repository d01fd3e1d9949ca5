using System;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Zenrovio.Framework.Collections;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InternalProviders;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
	/// <summary>
    /// BaseClass: InstrumentDatalogV1
    /// COMPANION: TatraDataLogV3
    /// Instrument datalog variant 1 for Bijou 100 Internal and other related instruments
	/// Contains datalog for the Bijoux 100 instrument.
    /// Children classes must have their constructor in the class, to keep serialization/deserialization intact.
	/// </summary>
    public class TatraDataLogV1 : InstrumentDataLogV1
    {
        /// <summary>
        /// When set, EndDateIsValid accepts an end date earlier than the start date.
        /// </summary>
        private bool _ResetDataLogRecommendationHasBeenApplied;

        /// <summary>
        /// Root element name that ReadXml and WriteXml both use; a subclass that changes it must do
        /// so before either call.
        /// </summary>
        protected string _startTagForXML = "TatraDataLogV1";
        /// <summary>
        /// Construct an Instrument Data Log Variant 1 from the audiology instrument and simulated config flag specified.
        /// Use this constructor to initialize new datalog.
        /// </summary>
        /// <param name="ai">Audiology instrument from which to populate datalog memory.</param>
        /// <param name="useSampleLogData">True if a simulated instrument; otherwise false.</param>
        public TatraDataLogV1(IAudiologyInstrument ai, bool useSampleLogData)
        {
            // Virtual call made from the constructor, so a subclass override runs before that
            // subclass's own constructor body.
            Initialize(ai,  useSampleLogData);
        }

        protected virtual void Initialize(IAudiologyInstrument ai, bool useSampleLogData)
        {
            // Start date is set in BaseDataLog constructor.
            m_endDate = DateTime.UtcNow;

            // The instrument can have hidden memories that are supported in an application, but are not shown
            // to the clinician.  E.g.  Jade Dual Dynamic HI Ears will have 4 memories, two of which are hidden.
            _baseMemoryIndexes = new List<int>(from m in ai.BaseMemories select m.MemoryIndex into mi orderby mi select mi);
            // Hidden memories are every instrument memory that is not a base memory, kept sorted
            // so the serialized order stays the same.
            _hiddenMemoryIndexes = new List<int>(from m in ai.GetAllMemories() select m.MemoryIndex into mi where !_baseMemoryIndexes.Contains(mi) orderby mi select mi);

            //amount of time it should take (under ideal conditions) to deplete a full battery
            //all instruments are in the range of 120 to 140 hours...
            //so let's use 120, except for specific instruments
            if(ai.Definition.AudiologyInstrumentConfig.Style == Style.Riv)
            {
                // Battery life is given in hours of wear on a full battery.
                m_batteryLife = 60;
            }
            else if(ai.Definition.AudiologyInstrumentConfig.Style == Style.EseMosFet)
            {
                m_batteryLife = 140;
            }
            else
            {
                m_batteryLife = 120;
            }

            // Must be set before the memories are created, because InitializeMemoryData passes it
            // to each memory.
            m_isDataSimulated = useSampleLogData;

            if(useSampleLogData)
            {
                // The same path is used for sample and live data: load the data, then derive the
                // statistics from it.
                LoadSampleData();

                ComputeStatistics();
            }
            else
            {
                LoadData(ai);
                ComputeStatistics();
            }

            // Memories are created last, after the statistics they depend on have been computed.
            InitializeMemoryData(ai);
        }

        /// <summary>
        /// Construct an Instrument Data Log Variant 1.  This is used for de-serializationg from XML.
        /// </summary>
        protected TatraDataLogV1()
        {
            // normally m_endDate would be set via the Initialize method from a live instrument, however we want the ability to serialize this class, hence this must bet set.
            m_endDate = DateTime.MinValue;
        }

        /// <summary>
        /// Gets a Boolean value indicating whether the data log End Date is valid.
        /// </summary>
        /// <returns>Returns false if the end date is earlier than the start date (fitting date updated); otherwise, returns true.</returns>
        public override bool EndDateIsValid
        {
            // If the reset recommendation has been applied, the end date is allowed to be before
            // the start date.
            get
            {
                // If _ResetDataLogRecommendationHasBeenApplied is true, end date may be before start date.
                return (m_startDate <= m_endDate ) || _ResetDataLogRecommendationHasBeenApplied;
            }
        }

        /// <summary>
        /// Gets and sets a Boolean value indicating whether the "Reset datalog" recommendation has been applied. (from instrument)
        /// </summary>
        /// <value>Returns true if the "Reset datalog" recommendation has been applied; otherwise, returns false.</value>
        public override bool ResetDataLogRecommendationHasBeenApplied
        {
            get { return _ResetDataLogRecommendationHasBeenApplied; }
            set { _ResetDataLogRecommendationHasBeenApplied = value; }
        }

        /// <summary>
        /// Recalculates the usage statistics of the instrument.
        /// </summary>
        public override void RecalculateStatistics()
        {
            // Only a live log is recalculated; a log read from XML or filled with sample data
            // keeps its stored figures.
            if(IsDataRetrieved == false 
                && IsDataSimulated == false)
            {
                // Recalculate elapsed time to last
                m_usageTime = DateTime.UtcNow - m_startDate;
                // Uses the current UTC time as the end of the usage period.
                m_endDate = DateTime.UtcNow;

                ComputeStatistics();
            }
        }

        /// <summary>
        /// Returns a TimeSpan representing the average daily wear time that the hearing instrument has been worn
        /// in hours where each day is 24 hours.
        /// </summary>
        /// <value>Returns a TimeSpan value representing the average daily wear time in hours where each day is 24 hours. </value>
        public override TimeSpan AverageDailyUsageInHoursPerDay
        {
            get
            {
                // -1 hour is the invalid marker, which
                // AverageDailyUsageInHoursPerDayFormattedString turns into the invalid label.
                TimeSpan averageDailyUsageInHoursPerDay = GetTimeSpanBasedOnDataAmountLogged(m_averageDailyUsageInHoursPerDay);

                // Validity checks
                if(averageDailyUsageInHoursPerDay.TotalHours > 24.0 ||
                    m_startDate > m_endDate)
                {
                    // More than 24 hours a day, or a start date after the end date, cannot happen,
                    // so the value is marked invalid.
                    averageDailyUsageInHoursPerDay = new TimeSpan(0, -1, 0, 0);
                }

                return averageDailyUsageInHoursPerDay;
            }
        }

        /// <summary>
        /// Returns a string representing the average daily wear time that the hearing instrument has been worn
        /// in hours where each day is 24 hours.
        /// </summary>
        /// <value>Returns a string value representing the average daily wear time in hours where each day is 
        /// 24 hours.  This will round to the nearest hour.
        /// </value>
        public override string AverageDailyUsageInHoursPerDayFormattedString
        {
            get
            {
                // Starts as the invalid label, which is kept when none of the branches match, for
                // example when the rounded hours exceed 24.
                string averageDailyUsageInHoursPerDay = AudiologyTranslator.GetString(AudiologyStringKeys.InvalidLabel);
                int averageDailyUsageHours = Convert.ToInt32(Math.Round(AverageDailyUsageInHoursPerDay.TotalHours, MidpointRounding.AwayFromZero));

                // Branch order matters: invalid first, then less than one hour of total use, then
                // under half an hour a day, and only after that whole hours.
                if(AverageDailyUsageInHoursPerDay.TotalHours < 0.0)
                {
                    averageDailyUsageInHoursPerDay = AudiologyTranslator.GetString(AudiologyStringKeys.InvalidLabel);
                }
                else if(m_timeSpan.TotalHours < 1.0)
                {
                    averageDailyUsageInHoursPerDay = AudiologyTranslator.GetString(AudiologyStringKeys.LessThan1HourLabel);
                }
                else if(AverageDailyUsageInHoursPerDay.TotalHours > 0.0
                    && AverageDailyUsageInHoursPerDay.TotalHours < 0.5)
                {
                    averageDailyUsageInHoursPerDay = AudiologyTranslator.GetString(AudiologyStringKeys.FewerThan30MinutesLabel);
                }
                else if(averageDailyUsageHours >= 0
                    && averageDailyUsageHours <= 24)
                {
                    averageDailyUsageInHoursPerDay = string.Format(System.Globalization.CultureInfo.CurrentCulture, "{0} {1}", averageDailyUsageHours, AudiologyTranslator.GetString(AudiologyStringKeys.HoursUpperLabel));
                }
                return averageDailyUsageInHoursPerDay;
            }
        }

        /// <summary>
        /// Computes usage statistics from base instrument and the information that has been stored in the datalog memory.
        /// </summary>
        protected override void ComputeStatistics()
        {
            base.ComputeStatistics();

            double averageDailyUsageInHoursPerDay = 0.0;
            // With zero usage days the average stays 0, which avoids dividing by zero.
            if(m_usageTime.TotalDays != 0)
            {
                if(m_usageTime.TotalDays < 1)
                {
                    // With less than a day of use, the total hours are reported as the daily
                    // figure.
                    averageDailyUsageInHoursPerDay = m_timeSpan.TotalHours;
                }
                else
                {
                    // Calculations for a new datalog
                    averageDailyUsageInHoursPerDay = m_timeSpan.TotalHours / m_usageTime.TotalDays;
                }
            }

            // Round to the nearest hour unless the value lies between 0 and half an hour.
            if(!((averageDailyUsageInHoursPerDay > 0.0) && (averageDailyUsageInHoursPerDay < 0.5)))
            {
                // Rounds half away from zero, so 2.5 becomes 3; values between 0 and 0.5 are kept
                // exact so they can show as "fewer than 30 minutes".
                averageDailyUsageInHoursPerDay = Math.Round(averageDailyUsageInHoursPerDay, MidpointRounding.AwayFromZero);
            }

            // Turn all integer down to the minute as per CD
            int minutes = (int)(averageDailyUsageInHoursPerDay * 60.0);
            // Truncates to whole minutes, for example 0.4 hours becomes 24 minutes.
            m_averageDailyUsageInHoursPerDay = new TimeSpan(0, 0, minutes, 0);
        }

        #region XML Serialize/Deserialize
        /// <summary>
        /// Serialize this instrument log data to the specified Xml Writer.
        /// </summary>
        /// <param name="writer">Stream writer to which to write xml.</param>
        public override void WriteXml(XmlWriter writer)
        {
            // Everything is written inside one root element named by _startTagForXML, which
            // ReadXml expects.
            writer.WriteStartElement(_startTagForXML);

            SerializeGlobalData(writer);

            writer.WriteEndElement();

            // Ensure the data transferred to the underlying buffer
            writer.Flush();
        }

        protected virtual void SerializeGlobalData(XmlWriter writer)
        {
			// Log data
            writer.WriteElementString("m_numberOfMemories", XmlConvert.ToString(NumberOfMemories));
            // The count elements are written before the index arrays, so on reading the explicit
            // arrays replace the ranges built from the counts.
            writer.WriteElementString("m_numberOfHiddenMemories", XmlConvert.ToString(NumberOfHiddenMemories));
            SerializeIntegerArray(writer, "_baseMemoryIndexes", _baseMemoryIndexes.ToArray());
            SerializeIntegerArray(writer, "_hiddenMemoryIndexes", _hiddenMemoryIndexes.ToArray());
            // Written before the statistics so the reader knows early whether to regenerate sample
            // data.
            writer.WriteElementString("m_isDataSimulated", XmlConvert.ToString(m_isDataSimulated));
            writer.WriteElementString("m_startDate", XmlConvert.ToString(m_startDate, XmlDateTimeSerializationMode.Utc));
            writer.WriteElementString("m_endDate", XmlConvert.ToString(m_endDate, XmlDateTimeSerializationMode.Utc));

            // Statistics... not written for simulated datalog
            if(IsDataSimulated == false)
            {
                writer.WriteElementString("m_aidActiveTime", XmlConvert.ToString(m_aidActiveTime));
                writer.WriteElementString("m_timeSpan", XmlConvert.ToString(m_timeSpan));
                writer.WriteElementString("m_timePerBatteryComplete", XmlConvert.ToString(m_timePerBatteryComplete));
                writer.WriteElementString("m_timePerBatteryRecent", XmlConvert.ToString(m_timePerBatteryRecent));                
                writer.WriteElementString("m_averageDailyUsageInHoursPerDay", XmlConvert.ToString(m_averageDailyUsageInHoursPerDay));
                writer.WriteElementString("m_batteryCount", XmlConvert.ToString(m_batteryCount));
                writer.WriteElementString("_ResetDataLogRecommendationHasBeenApplied", XmlConvert.ToString(_ResetDataLogRecommendationHasBeenApplied));

                // The memory elements are written in a fixed order, BaseValue first and then the
                // base indexes in order, because the reader assigns them by position.
                writer.WriteStartElement("m_memoryPercentage");
                m_memoryPercentage.WriteToXml(writer);
                writer.WriteEndElement();

                writer.WriteStartElement("m_dataLogMemoryArray");
                // Operator MemoryType BaseValue
                ((TatraDataLogMemoryV1)GetDataLogMemory(MemoryType.NA)).WriteToXml(writer);

                // Memories indexes for the Datalog
                foreach(int mi in _baseMemoryIndexes)
                {
                    ((TatraDataLogMemoryV1)GetDataLogMemory((MemoryType)mi)).WriteToXml(writer);
                }
                writer.WriteEndElement();

                // Memories indexes for the hidden Datalog
                if(_hiddenMemoryIndexes.Any())
                {
                    // Written only when hidden memories exist; the reader also accepts an empty
                    // element.
                    writer.WriteStartElement("m_hiddenDataLogMemoryArray");
                    foreach(int mi in _hiddenMemoryIndexes)
                    {
                        TatraDataLogMemoryV1 tatraDataLogMemoryV2 = (TatraDataLogMemoryV1)GetDataLogMemory((MemoryType)mi);
                        if(tatraDataLogMemoryV2 != null)
                        {
                            tatraDataLogMemoryV2.WriteToXml(writer);
                        }
                    }
                    writer.WriteEndElement();
                }
            }
        }

        /// <summary>
        /// Deserialize this instrument log data from the specified XmlReader.
        /// </summary>
        /// <param name="reader">Xml reader from which to deserialize log data.</param>
        public override void ReadXml(XmlReader reader)
        {
            reader.Read();
            // The reader is first moved forward by one node, then must be on the root start tag.
            reader.ReadStartElement(_startTagForXML);

            DeserializeGlobalData(reader);
            reader.ReadEndElement();
        }

        protected virtual void DeserializeGlobalData(XmlReader reader)
        {
			// Marks the log as read from XML, so RecalculateStatistics leaves it unchanged;
			// simulated data clears this flag.
			m_isDataRetrieved = true;
            while(reader.NodeType != XmlNodeType.EndElement)
            {
                switch(reader.Name)
                {
                    case "m_isDataSimulated":
                        m_isDataSimulated = XmlConvert.ToBoolean(reader.ReadElementString());
                        if(m_isDataSimulated)
                        {
							m_isDataRetrieved = false;
                            // Sample data is regenerated at this point, so values read afterwards
                            // overwrite the generated ones.
                            LoadSampleData();
                            ComputeStatistics();
                            // Without an instrument the memories are filled from sample data.
                            InitializeMemoryData(null);
                        }
                        break;
                    case "m_aidActiveTime":
                        m_aidActiveTime = XmlConvert.ToTimeSpan(reader.ReadElementString());
                        break;
                    case "m_timeSpan":
                        m_timeSpan = XmlConvert.ToTimeSpan(reader.ReadElementString());
                        break;
                    case "m_startDate":
                        m_startDate = XmlConvert.ToDateTime(reader.ReadElementString(), XmlDateTimeSerializationMode.Utc);
                        break;
                    case "m_endDate":
                        m_endDate = XmlConvert.ToDateTime(reader.ReadElementString(), XmlDateTimeSerializationMode.Utc);
                        break;
                    case "m_timePerBatteryComplete":
                        m_timePerBatteryComplete = XmlConvert.ToTimeSpan(reader.ReadElementString());
                        break;
                    case "m_timePerBatteryRecent":
                        m_timePerBatteryRecent = XmlConvert.ToTimeSpan(reader.ReadElementString());
                        break;
                    case "m_averageDailyUsageInHoursPerDay":
                        m_averageDailyUsageInHoursPerDay = XmlConvert.ToTimeSpan(reader.ReadElementString());
                        break;
                    case "m_batteryCount":
                        m_batteryCount = XmlConvert.ToInt32(reader.ReadElementString());
                        break;
                    case "m_numberOfMemories":
                        int count = XmlConvert.ToInt32(reader.ReadElementString());
                        // Fallback when no explicit index array follows: indexes 0 to count-1.
                        _baseMemoryIndexes = Enumerable.Range(0, count);
                        break;
                    case "m_numberOfHiddenMemories":
                        int hiddenMemoryCount = XmlConvert.ToInt32(reader.ReadElementString());
						// Hidden indexes follow the base ones; this depends on m_numberOfMemories
						// having been read first.
						_hiddenMemoryIndexes = Enumerable.Range(NumberOfMemories, hiddenMemoryCount);
                        break;
                    case "_baseMemoryIndexes":
                        // The explicit list replaces the range built from the count.
                        _baseMemoryIndexes = new List<int>(DeserializeIntegerArray(reader, "_baseMemoryIndexes"));
                        break;
                    case "_hiddenMemoryIndexes":
                        _hiddenMemoryIndexes = new List<int>(DeserializeIntegerArray(reader, "_hiddenMemoryIndexes"));
                        break;
                    case "m_memoryPercentage":
                        reader.ReadStartElement("m_memoryPercentage");
                        // The child reads its own content between the start and end tags of the
                        // wrapper element.
                        m_memoryPercentage = MemoryTypeDoubleCollection.ReadFromXml(reader);
                        reader.ReadEndElement();
                        break;
                    case "_ResetDataLogRecommendationHasBeenApplied":
                        _ResetDataLogRecommendationHasBeenApplied = XmlConvert.ToBoolean(reader.ReadElementString());
                        break;
                    case "m_dataLogMemoryArray":
                        {
                            reader.ReadStartElement("m_dataLogMemoryArray");

                            MemoryTypeInstrumentDataLogMemoryCollection baseMemoryArray = new MemoryTypeInstrumentDataLogMemoryCollection();
                            // Operator dimension
                            TatraDataLogMemoryV1 dataLogMemory = new TatraDataLogMemoryV1(this);
                            dataLogMemory.ReadFromXml(reader, this);
                            baseMemoryArray[MemoryType.NA] = dataLogMemory;

                            // The remaining children are matched to base indexes by position, so
                            // the index list must be read before this element.
                            foreach(int mi in _baseMemoryIndexes)
                            {
                                dataLogMemory = new TatraDataLogMemoryV1(this);
                                dataLogMemory.ReadFromXml(reader, this);
                                baseMemoryArray[(MemoryType)mi] = dataLogMemory;
                            }
                            m_dataLogMemoryArray = baseMemoryArray;

                            reader.ReadEndElement();
                        }
                        break;
                    case "m_hiddenDataLogMemoryArray":
                        {
                            reader.ReadStartElement("m_hiddenDataLogMemoryArray");
                            // Could be empty for partners where there are no hidden memories
                            if(reader.NodeType != XmlNodeType.EndElement)
                            {
                                MemoryTypeInstrumentDataLogMemoryCollection hiddenMemoryArray = new MemoryTypeInstrumentDataLogMemoryCollection();
                                while(reader.NodeType != XmlNodeType.EndElement)
                                {
                                    TatraDataLogMemoryV1 dataLogMemory = new TatraDataLogMemoryV1(this);
                                    dataLogMemory.ReadFromXml(reader, this);
                                    hiddenMemoryArray[dataLogMemory.MemoryType] = dataLogMemory;
                                }
                                m_hiddenDataLogMemoryArray = hiddenMemoryArray;

                                // The end tag is read only in the non-empty branch.
                                reader.ReadEndElement();
                            }
                        }
                        break;
                    default:
                        // Skips an unknown simple element so logs with extra fields still load.
                        reader.ReadStartElement();
                        reader.Read(); // read contents of element
                        reader.ReadEndElement();
                        break;
                }
            }
        }
        #endregion XML Serialize/Deserialize

        #region Method implementations
        /// <summary>
        /// Gets the IDataLogMemoryV1 instance from the specified MemoryType. If the instance does not exist in
        /// the dictionary the first memory is returned.
        /// </summary>
        /// <param name="memoryType">Memory type from which to retrieve data log memory data.</param>
        /// <returns>Data Log Memory V1 from the specified Memory Type.</returns>
        public override IDataLogMemoryV1 GetDataLogMemory(MemoryType memoryType)
        {
            int memoryTypeAsIntMemory = (int) memoryType;
            // BaseValue is returned only when it is present in the collection; without this check
            // the lookup would fall through to Memory1.
            if(_baseMemoryIndexes.Contains(memoryTypeAsIntMemory) ||
                (memoryType == MemoryType.NA &&
                    m_dataLogMemoryArray.Contains(memoryType)))
            {
                return m_dataLogMemoryArray[memoryType];
            }
            else if(_hiddenMemoryIndexes.Contains(memoryTypeAsIntMemory))
            {
                return m_hiddenDataLogMemoryArray[memoryType];
            }
            else
            {
                // Any unknown memory type maps to Memory1 rather than failing.
                return m_dataLogMemoryArray[MemoryType.Memory1];
            }
        }

        /// <summary>
        /// Initialize data for all of the data log memory for the audiology instrument specified.
        /// </summary>
        /// <param name="ai">Audiology instrument from which to populate datalog memory data.</param>
        protected override void InitializeMemoryData(IAudiologyInstrument ai)
        {
            foreach(int mi in _baseMemoryIndexes)
            {
                MemoryType memoryType = (MemoryType)mi;
                m_dataLogMemoryArray[memoryType] = new TatraDataLogMemoryV1(ai, m_isDataSimulated, memoryType, this);
            }
            // BaseValue is created from the same instrument source as the base memories.
            m_dataLogMemoryArray[MemoryType.NA] = new TatraDataLogMemoryV1(ai, m_isDataSimulated, MemoryType.NA, this);

            foreach(int mi in _hiddenMemoryIndexes)
            {
                m_hiddenDataLogMemoryArray[(MemoryType)mi] = new TatraDataLogMemoryV1(ai, m_isDataSimulated, (MemoryType)mi, this);
            }
        }

        /// <summary>
        /// Loads log data from the audiology instrument specified.
        /// </summary>
        /// <param name="ai">Audiology instrument from which to load data log data.</param>
        protected override void LoadData(IAudiologyInstrument ai)
        {
            base.LoadData(ai);

            // The flag is cleared on every load, so a fresh live or sample log never keeps a reset
            // state from an earlier one.
            _ResetDataLogRecommendationHasBeenApplied = false;

			//Data logs for Bijoux are initialized when there is a communication with the jaws interface.
			//for Bijoux, start date should be the first date data was logged.
        }

        /// <summary>
        /// Loads sample log data.
        /// </summary>
        protected override void LoadSampleData()
        {
            base.LoadSampleData();

            _ResetDataLogRecommendationHasBeenApplied = false;
        }
    }
    #endregion Method implementations
}
