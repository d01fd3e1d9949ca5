/*
 * Extends the Tatra version 2 data log with aid stream time, kept as a whole-hours field plus a
 * seconds field, and with a derived average daily streaming figure. LoadData reads the two values
 * from the instrument's data log block and then recomputes statistics, while LoadSampleData fills
 * fixed sample values instead. Both divide AidStreamTime by the base usage time to set
 * m_averageStreamDailyUsageInHoursPerDay. The two public properties then bound that value and turn
 * it into display text. The two stream fields are also written to and read from a DataLogV4 XML
 * element placed after the base content.
 */
using System;
using System.Globalization;
using System.Xml;

using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    /// <summary>
    /// Represents a DataLogV4 for Tatra instruments (Zest). 
    /// The AI objact must reference a Tatra instrument.
    /// DataLogV4 introduced new elements that weren't in V3:
    ///     Aid Stream Time
    /// </summary>
    public class TatraDataLogV4 : TatraDataLogV2, IDataLogV4
    {
        /// <summary>
        /// Whole hours and extra seconds of stream time; AidStreamTime adds them, so the seconds
        /// are not a remainder of the hours.
        /// </summary>
        protected int m_aidStreamTimeHours;
        protected int m_aidStreamTimeSeconds;

        /// <summary>
        /// Holds either whole hours or whole minutes per day, never both at once, as set by
        /// ComputeStatistics and LoadSampleData.
        /// </summary>
        protected TimeSpan m_averageStreamDailyUsageInHoursPerDay = TimeSpan.Zero;

        public TatraDataLogV4(IAudiologyInstrument ai, bool useSampleLogData) : base(ai, useSampleLogData)
        {
            _startTagForXML = "TatraDataLogV4";
        }

        public TatraDataLogV4() : base()
        {
            _startTagForXML = "TatraDataLogV4";
        }

        /// <summary>
        /// Unlike the V3 log, every slot here, hidden ones included, gets a TatraDataLogMemoryV2.
        /// Hidden slots are created only when not simulated and the firmware has the matching
        /// memory block.
        /// </summary>
        protected override void InitializeMemoryData(IAudiologyInstrument ai)
        {
            foreach (int index in _baseMemoryIndexes)
            {
                MemoryType memoryIndex = (MemoryType)index;
                m_dataLogMemoryArray[memoryIndex] = new TatraDataLogMemoryV2(ai, m_isDataSimulated, memoryIndex, this);
            }

            m_dataLogMemoryArray[MemoryType.NA] = new TatraDataLogMemoryV2(ai, m_isDataSimulated, MemoryType.NA, this);

            HIAInstrument hiaInstrument = (HIAInstrument)ai;
            foreach (int index in _hiddenMemoryIndexes)
            {
                bool hiddenMemoryExists = false;
                if (!m_isDataSimulated)
                {
                    Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID memoryBlockId = GetMemoryBlock((MemoryType)index);
                    hiddenMemoryExists = hiaInstrument.FirmwareData.MemoryBlockExists(memoryBlockId);
                }

                if (hiddenMemoryExists)
                {
                    m_hiddenDataLogMemoryArray[(MemoryType)index] = new TatraDataLogMemoryV2(ai, m_isDataSimulated, (MemoryType)index, this);
                }
            }
        }

        protected override void LoadData(IAudiologyInstrument ai)
        {
            base.LoadData(ai);

            HIAInstrument hiaInstrument = (HIAInstrument)ai;
            EngineeringInstrument engInst = (EngineeringInstrument)hiaInstrument;

            // The hours parameter's raw value is divided by 3600 and rounded half away from zero,
            // so 5400 becomes 2 and 5399 becomes 1. The seconds parameter is kept as read.
            m_aidStreamTimeHours = (int)Math.Round(hiaInstrument.GetParamValue(DataLogMemoryBlock, ParamIdentifier.DataLogV4AidStreamTimeHours, 0) / (60.0 * 60.0), MidpointRounding.AwayFromZero);
            m_aidStreamTimeSeconds = (int)Math.Round((double)hiaInstrument.GetParamValue(DataLogMemoryBlock, ParamIdentifier.DataLogV4AidStreamTimeSeconds, 0), MidpointRounding.AwayFromZero);

            // ComputeStatistics runs after both fields are set, since the average depends on
            // AidStreamTime.
            ComputeStatistics();
        }

        protected override void LoadSampleData()
        {
            base.LoadSampleData();

            int averageStreamDailyUsageInHoursPerDay = 0;

            // Sample stream time is 180 h 40 s. The average here keeps whole hours only, with no
            // minutes branch. With m_usageTime of 30 days, 180.01 / 30 gives 6 hours; under one
            // day, the whole total of 180 hours is used.
            m_aidStreamTimeHours = 180;
            m_aidStreamTimeSeconds = 40;

            if (m_usageTime.TotalDays < 1)
            {
                averageStreamDailyUsageInHoursPerDay = (int)Math.Round(AidStreamTime.TotalHours, MidpointRounding.AwayFromZero);
            }
            else
            {
                averageStreamDailyUsageInHoursPerDay = (int)Math.Round(AidStreamTime.TotalHours/m_usageTime.TotalDays, MidpointRounding.AwayFromZero);
            }

            m_averageStreamDailyUsageInHoursPerDay = new TimeSpan(0, averageStreamDailyUsageInHoursPerDay, 0, 0);
        }

        protected override void ComputeStatistics()
        {
            base.ComputeStatistics();
            
            int averageStreamDailyUsageInHoursPerDay = 0;            
            int averageStreamDailyUsageInMinutesPerDay = 0;
           
            // Under one day of usage the whole stream time counts as one day; otherwise stream
            // hours are divided by usage days. Results below one hour are kept as rounded minutes
            // and others as rounded whole hours. For example, 5 h over 10 days gives 30 minutes,
            // 180 h over 10 days gives 18 hours, and 1.4 h per day gives 1 hour with the fraction
            // dropped.
            if (m_usageTime.TotalDays < 1)
            {
                // usage time is less than a day

                if (AidStreamTime.TotalHours < 1.0)
                {
                    averageStreamDailyUsageInMinutesPerDay = (int)Math.Round((AidStreamTime.TotalHours * 60.0), MidpointRounding.AwayFromZero);
                }
                else
                {
                    averageStreamDailyUsageInHoursPerDay = (int)Math.Round(AidStreamTime.TotalHours, MidpointRounding.AwayFromZero);
                }
            }
            else if (AidStreamTime.TotalHours / m_usageTime.TotalDays < 1.0)
            {
                // average daily streaming usage is fractional hours
                averageStreamDailyUsageInMinutesPerDay = (int)Math.Round((AidStreamTime.TotalHours / m_usageTime.TotalDays * 60.0), MidpointRounding.AwayFromZero);
            }
            else
            {
                // average daily streaming usage is full number of hours
                averageStreamDailyUsageInHoursPerDay = (int)Math.Round(AidStreamTime.TotalHours / m_usageTime.TotalDays, MidpointRounding.AwayFromZero);
            }

            m_averageStreamDailyUsageInHoursPerDay = new TimeSpan(0, averageStreamDailyUsageInHoursPerDay, averageStreamDailyUsageInMinutesPerDay, 0);
        }

        /// <summary>
        /// Takes the value as adjusted by GetTimeSpanBasedOnDataAmountLogged. Anything over 24
        /// hours, or any log whose start date is after its end date, is replaced with minus one
        /// hour, which the formatted string shows as unavailable.
        /// </summary>
        public TimeSpan AverageDailyStreamingUsageInHoursPerDay
        {
            get
            {
                TimeSpan ret = GetTimeSpanBasedOnDataAmountLogged(m_averageStreamDailyUsageInHoursPerDay);
                if (ret.TotalHours > 24 || m_startDate > m_endDate)
                {
                    ret = new TimeSpan(0, -1, 0, 0);
                }
                return ret;
            }
        }

        /// <summary>
        /// Negative values show as unavailable and values strictly between 0 and 0.5 hour as less
        /// than 30 minutes. Everything else shows as hours rounded half away from zero: 0.25 h gets
        /// the short text, 2.5 h shows 3, and exactly 0 shows 0 hours.
        /// </summary>
        public string AverageDailyStreamingUsageInHoursPerDayFormattedString
        {
            get
            {
                    string retval = AudiologyTranslator.GetString(AudiologyStringKeys.FormattedString_Unavailable);
                    int displayHours = Convert.ToInt32(Math.Round(this.AverageDailyStreamingUsageInHoursPerDay.TotalHours, MidpointRounding.AwayFromZero));

                    if (this.AverageDailyStreamingUsageInHoursPerDay.TotalHours < 0)
                    {
                        retval = AudiologyTranslator.GetString(AudiologyStringKeys.FormattedString_Unavailable);
                    }
                    else if (this.AverageDailyStreamingUsageInHoursPerDay.TotalHours > 0 && this.AverageDailyStreamingUsageInHoursPerDay.TotalHours < .5)
                    {
                        retval = AudiologyTranslator.GetString(AudiologyStringKeys.DataLog_UsageDetails_Less30Mins);
                    }
                    else
                    {
                        retval = string.Format(CultureInfo.CurrentCulture, "{0} {1}", displayHours, AudiologyTranslator.GetString(AudiologyStringKeys.Hours_plural));
                    }

                    return retval;
            }
        }

        protected override void SerializeGlobalData(XmlWriter writer)
        {
            base.SerializeGlobalData(writer);
            writer.WriteStartElement("DataLogV4");

            // Simulated logs get an empty DataLogV4 element, which DeserializeGlobalData detects
            // through IsEmptyElement.
            if (!IsDataSimulated)
            {
                writer.WriteElementString("_aidStreamTimeHours", XmlConvert.ToString(this.m_aidStreamTimeHours));
                writer.WriteElementString("_aidStreamTimeSeconds", XmlConvert.ToString(this.m_aidStreamTimeSeconds));
            }

            writer.WriteEndElement();
        }

        protected override void DeserializeGlobalData(XmlReader reader)
        {
            base.DeserializeGlobalData(reader);

            // IsEmptyElement must be read before ReadStartElement, because an empty element is
            // consumed whole and leaves no end tag to read afterwards. The loop then stops at the
            // next end element without running.
            reader.MoveToContent();
            bool isEmptyElement = reader.IsEmptyElement;
            reader.ReadStartElement("DataLogV4");

            // DataLog v4
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                switch (reader.Name)
                {
                    case "_aidStreamTimeHours":
                        this.m_aidStreamTimeHours = XmlConvert.ToInt32(reader.ReadElementString());
                        break;
                    case "_aidStreamTimeSeconds":
                        this.m_aidStreamTimeSeconds = XmlConvert.ToInt32(reader.ReadElementString());
                        break;
                    // Unknown children are skipped on the assumption that each holds exactly one
                    // content node.
                    default:
                        reader.ReadStartElement();
                        reader.Read();
                        reader.ReadEndElement();
                        break;
                }
            }

            if (!isEmptyElement)
            {
                reader.ReadEndElement();
            }
        }

        /// <summary>
        /// The TimeSpan constructor normalizes its parts, so seconds above 59 carry into minutes
        /// and hours; 2 h and 4000 s gives 3:06:40.
        /// </summary>
        public TimeSpan AidStreamTime
        {
            get
            {
                return new TimeSpan(0, this.m_aidStreamTimeHours, 0, this.m_aidStreamTimeSeconds);
            }
        }
    }
}
