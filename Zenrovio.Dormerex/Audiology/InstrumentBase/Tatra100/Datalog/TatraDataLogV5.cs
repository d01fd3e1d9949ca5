/*
 * Extends the Tatra V3 instrument data log with streaming time, a remote programming session count
 * and an average daily streaming figure, and gives every memory slot a V5 memory object. Values
 * come either from firmware parameters in LoadData or from fixed figures in LoadSampleData. Both
 * paths fill the same protected fields, which AidStreamTime, the average properties and the XML
 * methods then read. ComputeStatistics has to run after the stream fields are set, because it
 * divides AidStreamTime by the logged usage days. The XML writer and reader handle memories in the
 * same order: the generic NA memory first, then the base indexes, then the hidden ones.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    /// <summary>
    /// The Tatra Datalog is a subclass of the HIA Datalog; and as such, reproduces all the functionalities
    /// and data of which the HIA Datalog has, and any other newly added properties
    /// Focus Features
    /// </summary>
    public class TatraDataLogV5 : TatraDataLogV3
    {
        #region Private Fields
        /// <summary>
        /// Whole hours of streaming, rounded from the firmware's value; AidStreamTime adds
        /// m_aidStreamTimeSeconds on top of these hours.
        /// </summary>
        protected Int32 m_aidStreamTimeHours = 0;
        protected Int32 m_aidStreamTimeSeconds = 0;
        /// <summary>
        /// Read straight from firmware in LoadData, zero in sample mode, and returned unchanged by
        /// RemoteProgrammingSessionCount.
        /// </summary>
        protected Int32 m_remoteProgrammingSessionCount = 0;
        /// <summary>
        /// Set by ComputeStatistics as either whole hours or whole minutes per day, set by
        /// LoadSampleData in whole hours only, or restored from XML.
        /// </summary>
        protected TimeSpan m_averageStreamDailyUsageInHoursPerDay = TimeSpan.Zero;

        #endregion


        #region Constructor

        public TatraDataLogV5(IAudiologyInstrument ai, bool useSampleLogData)
            : base(ai, useSampleLogData)
        {
            // Both constructors set the same XML tag, so a log built empty for deserialization
            // matches one built from an instrument.
            _startTagForXML = "TatraDataLogV5";
        }

        public TatraDataLogV5()
        {
            _startTagForXML = "TatraDataLogV5";
        }

        /// <summary>
        /// Always creates a V5 memory for each base index and for the generic NA slot. A hidden
        /// index gets one only when data is real and the firmware reports its memory block, so a
        /// simulated log adds no hidden memories here.
        /// </summary>
        protected override void InitializeMemoryData(IAudiologyInstrument ai)
        {
            foreach (int memoryIndex in _baseMemoryIndexes)
            {
                var memory = (MemoryType)memoryIndex;
                m_dataLogMemoryArray[memory] = new TatraDataLogMemoryV5(ai, m_isDataSimulated, memory, this);
            }
            m_dataLogMemoryArray[MemoryType.NA] = new TatraDataLogMemoryV5(ai, m_isDataSimulated, MemoryType.NA, this);

            var hiaInstrument = (HIAInstrument)ai;
            foreach (int memoryIndex in _hiddenMemoryIndexes)
            {
                bool hiddenDataLogExists = false;
                if (!m_isDataSimulated)
                {
                    MemoryTypeID memoryBlock = GetMemoryBlock((MemoryType) memoryIndex);
                    hiddenDataLogExists =
                        hiaInstrument.FirmwareData.MemoryBlockExists(memoryBlock);
                }

                if (hiddenDataLogExists)
                {
                    m_hiddenDataLogMemoryArray[(MemoryType)memoryIndex] = new TatraDataLogMemoryV5(ai, m_isDataSimulated, (MemoryType)memoryIndex, this);
                }
            }
        }

        protected override void LoadData(IAudiologyInstrument ai)
        {
            // call the base constructor first
            base.LoadData(ai);

            var hia = (HIAInstrument)ai;
            var eng = (EngineeringInstrument)hia;

            //AidStreamingTimeInHours
            double fwAidStreamTime = hia.GetParamValue(DataLogMemoryBlock, ParamIdentifier.DataLogV4AidStreamTimeHours, 0);
            // The firmware value is divided by 3600, so it is taken as seconds; 5400 gives 1.5,
            // which rounds away from zero to 2 hours.
            m_aidStreamTimeHours = (Int32)Math.Round(fwAidStreamTime / 3600.0, MidpointRounding.AwayFromZero);

            m_aidStreamTimeSeconds = (Int32)Math.Round(hia.GetParamValue(DataLogMemoryBlock, ParamIdentifier.DataLogV4AidStreamTimeSeconds, 0), MidpointRounding.AwayFromZero);

            // Called only after both stream fields are loaded, since the average is derived from
            // AidStreamTime; base.LoadData has already run by this point.
            ComputeStatistics();

            //RemoteProgrammingSessionCount
            m_remoteProgrammingSessionCount = (Int32)hia.GetParamValue(DataLogMemoryBlock, ParamIdentifier.RemoteProgrammingSessionCount, 0);

        }


        protected override void LoadSampleData()
        {
            base.LoadSampleData();

            // Populate the Sample Usage
            m_aidStreamTimeHours = 180;
            // Sample streaming total is 180 hours plus 40 seconds.
            m_aidStreamTimeSeconds = 40;
            Int32 averageStreamDailyUsageInHours = 0;
            // With less than a day of usage, the whole stream time counts as one day's use.
            // Otherwise it is spread over the days: for example, 180 h 40 s over 30 days is about
            // 6.0, giving 6 hours. Unlike ComputeStatistics, this path never produces a minutes
            // value.
            if (m_usageTime.TotalDays < 1)
            {
                averageStreamDailyUsageInHours = (Int32)Math.Round(AidStreamTime.TotalHours, MidpointRounding.AwayFromZero);
            }
            else
            {
                averageStreamDailyUsageInHours = (Int32)Math.Round(AidStreamTime.TotalHours / m_usageTime.TotalDays, MidpointRounding.AwayFromZero);
            }
            m_averageStreamDailyUsageInHoursPerDay = new TimeSpan(0, averageStreamDailyUsageInHours, 0, 0);



            m_remoteProgrammingSessionCount = 0;
        }

        protected override void ComputeStatistics()
        {
            // Base statistics are computed first; the average below reads m_usageTime.
            base.ComputeStatistics();

            #region AverageStreamDailyUsageInHoursPerDay
            Int32 averageStreamDailyUsageInHours = 0;
            Int32 averageStreamDailyUsageInMinutes = 0;

            // With less than a day logged, the total stream time is taken as the daily figure
            // instead of being divided by a fraction of a day.
            if (m_usageTime.TotalDays < 1)
            {
                if (AidStreamTime.TotalHours < 1)
                {
                    // Below one hour, the value is kept in minutes so it does not round to zero
                    // hours; 0.4 h becomes 24 minutes.
                    averageStreamDailyUsageInMinutes = (Int32)Math.Round(60 * AidStreamTime.TotalHours, MidpointRounding.AwayFromZero);
                }
                else
                {
                    averageStreamDailyUsageInHours = (Int32)Math.Round(AidStreamTime.TotalHours, MidpointRounding.AwayFromZero);
                }
            }
            else
            {
                // Example: 20 h over 40 days is 0.5 h per day, which takes the minutes branch and
                // gives 30 minutes; 90 h over 30 days gives 3 hours.
                if (AidStreamTime.TotalHours / m_usageTime.TotalDays < 1)
                {
                    averageStreamDailyUsageInMinutes = (Int32)Math.Round(60 * AidStreamTime.TotalHours / m_usageTime.TotalDays, MidpointRounding.AwayFromZero);
                }
                else
                {
                    averageStreamDailyUsageInHours = (Int32)Math.Round(AidStreamTime.TotalHours / m_usageTime.TotalDays, MidpointRounding.AwayFromZero);
                }
            }
            #endregion
            // Create the TimeSpan
            m_averageStreamDailyUsageInHoursPerDay = new TimeSpan(0, averageStreamDailyUsageInHours, averageStreamDailyUsageInMinutes, 0);
        }        
        #endregion

        #region Public Properties
        public TimeSpan AverageDailyStreamingUsageInHoursPerDay
        {
            get
            {
                TimeSpan ts = GetTimeSpanBasedOnDataAmountLogged(m_averageStreamDailyUsageInHoursPerDay);
                // Return -1 if the average usage value is greater than 24 hours or 
                // if the start date value is greater than the end 
                if (ts.TotalHours > 24 || m_startDate > m_endDate)
                {
                    // This negative value is what the formatted-string property turns into the
                    // not-available text.
                    const int hours = -1;
                    const int minutes = 0;
                    ts = new TimeSpan(0, hours, minutes, 0);
                }

                return ts;
            }
        }

        public string AverageDailyStreamingUsageInHoursPerDayFormattedString
        {
            get
            {
                string averageStreamDailyUsageInHours = AudiologyTranslator.GetString(AudiologyStringKeys.NotAvailable);

                //only good for no seconds
                var averageInHours = System.Convert.ToInt32(Math.Round(AverageDailyStreamingUsageInHoursPerDay.TotalHours, MidpointRounding.AwayFromZero));

                // Catches the -1 hour value from AverageDailyStreamingUsageInHoursPerDay.
                if (AverageDailyStreamingUsageInHoursPerDay.TotalHours < 0)
                {
                    averageStreamDailyUsageInHours = AudiologyTranslator.GetString(AudiologyStringKeys.NotAvailable);
                }
                else if (AverageDailyStreamingUsageInHoursPerDay.TotalHours > 0 && AverageDailyStreamingUsageInHoursPerDay.TotalHours < 0.50)
                {
                    // Only spans strictly between zero and half an hour get this text. Exactly
                    // zero falls through to the else branch and prints as 0 hours per day.
                    averageStreamDailyUsageInHours = AudiologyTranslator.GetString(AudiologyStringKeys.LessThanHalfHours);
                }
                else
                {
                    averageStreamDailyUsageInHours = string.Format(CultureInfo.CurrentCulture,
                        "{0} {1}", averageInHours, AudiologyTranslator.GetString(AudiologyStringKeys.HoursPerDay));
                }

                return averageStreamDailyUsageInHours;
            }
        }

        /// <summary>
        /// Writes the base content first, then a DataLogV5 element. For simulated data that element
        /// is written with no children, which DeserializeGlobalData detects through IsEmptyElement.
        /// </summary>
        protected override void SerializeGlobalData(XmlWriter writer)
        {   // call the base class method
            base.SerializeGlobalData(writer);

            writer.WriteStartElement("DataLogV5");
            if (!IsDataSimulated)
            {
                writer.WriteElementString("_aidStreamTimeHours", XmlConvert.ToString(m_aidStreamTimeHours));
                writer.WriteElementString("_aidStreamTimeSeconds", XmlConvert.ToString(m_aidStreamTimeSeconds));
                writer.WriteElementString("_averageStreamDailyUsageInHoursPerDay", XmlConvert.ToString(m_averageStreamDailyUsageInHoursPerDay));
                writer.WriteElementString("_remoteProgrammingSessionCount", XmlConvert.ToString(m_remoteProgrammingSessionCount));

                writer.WriteStartElement("m_dataLogMemoryArray");
                // The reader rebuilds memories in exactly this order (NA, then base indexes in
                // array order), so changing the order here breaks reading saved logs.
                TatraDataLogMemoryV5 dlmGeneric = (TatraDataLogMemoryV5) GetDataLogMemory(MemoryType.NA);
                dlmGeneric.SerializeMemoryDataV5(writer);
                foreach (int memoryIndex in _baseMemoryIndexes)
                {
                    TatraDataLogMemoryV5 dlm = (TatraDataLogMemoryV5) GetDataLogMemory((MemoryType) memoryIndex);
                    dlm.SerializeMemoryDataV5(writer);
                }
                writer.WriteEndElement();

                // The hidden section is written whenever hidden indexes are defined, even if this
                // instrument has none of those memories; entries where GetDataLogMemory returns
                // null are skipped.
                if (_hiddenMemoryIndexes.Any())
                {
                    writer.WriteStartElement("m_hiddenDataLogMemoryArray");
                    foreach (int memoryIndex in _hiddenMemoryIndexes)
                    {
                        TatraDataLogMemoryV5 dlm = (TatraDataLogMemoryV5) GetDataLogMemory((MemoryType)memoryIndex);
                        if (dlm != null)
                        {
                            dlm.SerializeMemoryDataV5(writer);
                        }
                    }
                    writer.WriteEndElement();
                }
            }
            writer.WriteEndElement();
        }

        protected override void DeserializeGlobalData(XmlReader reader)
        {
            // call the base class method
            base.DeserializeGlobalData(reader);

            reader.MoveToContent();
            // A log saved from simulated data has an empty DataLogV5 element; consuming it keeps
            // the current field values.
            if (reader.IsEmptyElement)
            {
                reader.ReadStartElement("DataLogV5");
                return;
            }
            reader.ReadStartElement("DataLogV5");
            // Dispatches child elements by name until the closing tag. Each case must consume its
            // whole element, or the next iteration starts at the wrong node.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                string localName = reader.Name;
                switch (localName)
                {
                    case "_aidStreamTimeHours":
                        m_aidStreamTimeHours = XmlConvert.ToInt32(reader.ReadElementString());
                        break;

                    case "_aidStreamTimeSeconds":
                        m_aidStreamTimeSeconds = XmlConvert.ToInt32(reader.ReadElementString());
                        break;

                    case "_averageStreamDailyUsageInHoursPerDay":
                        m_averageStreamDailyUsageInHoursPerDay = XmlConvert.ToTimeSpan(reader.ReadElementString());
                        break;

                    case "_remoteProgrammingSessionCount":
                        m_remoteProgrammingSessionCount = XmlConvert.ToInt32(reader.ReadElementString());
                        break;

                    case "m_dataLogMemoryArray":
                        reader.ReadStartElement("m_dataLogMemoryArray");
                        MemoryTypeInstrumentDataLogMemoryCollection dlmaTemp = new MemoryTypeInstrumentDataLogMemoryCollection();

                        // Each new memory first copies the V3 data of the existing entry, then
                        // reads its V5 fields from the stream, in the same NA-then-base order used
                        // by the writer.
                        var genericDlm = new TatraDataLogMemoryV5(this);
                        genericDlm.CopyTatraDataLogMemoryV3((TatraDataLogMemoryV3)m_dataLogMemoryArray[MemoryType.NA]);
                        genericDlm.DeserializeMemoryDataV5(reader, this);
                        dlmaTemp[MemoryType.NA] = genericDlm;
                        foreach (int memoryIndex in _baseMemoryIndexes)
                        {
                            var dlm = new TatraDataLogMemoryV5(this);
                            dlm.CopyTatraDataLogMemoryV3((TatraDataLogMemoryV3)m_dataLogMemoryArray[(MemoryType) memoryIndex]);
                            dlm.DeserializeMemoryDataV5(reader, this);
                            dlmaTemp[(MemoryType)memoryIndex] = dlm;
                        }
                        // The whole collection is replaced, so only NA and base-index memories
                        // remain after reading.
                        m_dataLogMemoryArray = dlmaTemp;
                        reader.ReadEndElement();
                        break;

                    case "m_hiddenDataLogMemoryArray":
                        reader.ReadStartElement("m_hiddenDataLogMemoryArray");
                        if (reader.NodeType != XmlNodeType.EndElement)
                        {
                            MemoryTypeInstrumentDataLogMemoryCollection hiddenDlmaTemp = new MemoryTypeInstrumentDataLogMemoryCollection();
                            foreach (int memoryIndex in _hiddenMemoryIndexes)
                            {
                                // A hidden memory is skipped when GetDataLogMemory returns null
                                // for it. The log must therefore hold the same hidden memories as
                                // when the XML was written, so that each read lines up with the
                                // matching element.
                                if (GetDataLogMemory((MemoryType)memoryIndex) == null)
                                {
                                    continue;
                                }
                                var dlm = new TatraDataLogMemoryV5(this);
                                dlm.CopyTatraDataLogMemoryV3((TatraDataLogMemoryV3)m_hiddenDataLogMemoryArray[(MemoryType)memoryIndex]);
                                dlm.DeserializeMemoryDataV5(reader, this);
                                hiddenDlmaTemp[(MemoryType)memoryIndex] = dlm;
                            }
                            m_hiddenDataLogMemoryArray = hiddenDlmaTemp;
                            reader.ReadEndElement();
                        }
                        break;

                    default:
                        // An unrecognised element is consumed as a start tag, one content node and
                        // an end tag.
                        reader.ReadStartElement();
                        reader.Read();
                        reader.ReadEndElement();
                        break;
                }
            }
            reader.ReadEndElement();
        }

        public TimeSpan AidStreamTime
        {
            // Combines the two fields: 180 hours and 40 seconds give a span of 180:00:40.
            get { return new TimeSpan(0, m_aidStreamTimeHours, 0, m_aidStreamTimeSeconds); }
        }

        public Int32 RemoteProgrammingSessionCount
        {
            get { return m_remoteProgrammingSessionCount; }
        }
        #endregion
    }
}
