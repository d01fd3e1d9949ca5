using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument;
using System.Xml.Serialization;
using System.Globalization;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    /// Base for version 1 data logs. Statistics derived from less than one hour of logged time read
    /// as zero, and the gain recommendation flags are persisted per base memory index.
    /// </summary>
    public abstract class InstrumentDataLogV1 : DataLogBase, IDataLogV1
    {
        #region Sample Data

        /// <summary>
        /// Filled by PopulateMemoryPercentages, one row per memory count, and indexed by
        /// NumberOfMemories - 1 when seeding sample data.
        /// </summary>
        private List<double[]> _simulatedMemoryPercentages = new List<double[]>();
        protected bool m_isDataSimulated = false;

        #endregion Sample Data

        #region Data

        protected MemoryTypeID _dataLogMemoryBlock = MemoryTypeID.EarlyDetectionMemoryBlock;

        protected bool m_isDataRetrieved = false;

        // total time aid is on
        protected TimeSpan m_aidActiveTime = TimeSpan.Zero;

        // total time with data
        protected TimeSpan m_timeSpan = TimeSpan.Zero;

        protected TimeSpan m_timePerBatteryComplete = TimeSpan.Zero;
        protected TimeSpan m_timePerBatteryRecent = TimeSpan.Zero;

        protected TimeSpan m_averageDailyUsageInHoursPerDay = TimeSpan.Zero;

        // in-use time since last dataLog reset
        protected TimeSpan m_usageTime;
        [XmlIgnoreAttribute]
        protected MemoryTypeDoubleCollection m_memoryPercentage = new MemoryTypeDoubleCollection();

        // memory data
        protected IEnumerable<int> _baseMemoryIndexes = new[] { 0, 1, 2, 3 };
        protected IEnumerable<int> _hiddenMemoryIndexes = new int[0];

        // data logging time stamps
        protected DateTime m_startDate;
        protected DateTime m_endDate;

        // number of batteries used
        protected int m_batteryCount;

        // battery life
        protected int m_batteryLife;

        protected int m_aidResetTimeHours;

        /// <summary>
        /// Holds ticks for memory indexes 0 to 3, so every entry of _baseMemoryIndexes must stay
        /// below 4 or LoadData and ComputeMemoryPercentage go out of range.
        /// </summary>
        private int[] m_memoryTicks = new int[4];

        /// <summary>
        /// Flags are stored as "1" and "0" in the serialized state; any other text reads back as
        /// false.
        /// </summary>
        private const string TRUE_STRING = "1";
        private const string FALSE_STRING = "0";

        protected MemoryTypeInstrumentDataLogMemoryCollection m_dataLogMemoryArray = new MemoryTypeInstrumentDataLogMemoryCollection();
        protected MemoryTypeInstrumentDataLogMemoryCollection m_hiddenDataLogMemoryArray = new MemoryTypeInstrumentDataLogMemoryCollection();

        #endregion Data

        #region Properties

        public override int Version
        {
            get { return 1; }
        }

        public override bool IsDataSimulated
        {
            get { return m_isDataSimulated; }
        }

        public override bool IsDataRetrieved
        {
            get { return m_isDataRetrieved; }
        }

        public abstract override void WriteXml(XmlWriter writer);

        public abstract override void ReadXml(XmlReader reader);

        /// <summary>
        /// Get a data log memory for the provided memory type.
        /// </summary>
        /// <param name="memoryType"></param>
        /// <returns></returns>
        public abstract IDataLogMemoryV1 GetDataLogMemory(MemoryType memoryType);

        protected abstract void InitializeMemoryData(IAudiologyInstrument ai);

        bool _rechargeableBatteryHasBeenUsed;

        protected InstrumentDataLogV1()
        {
        }

        /// <summary>
        /// Produces "d0,d1,d2,d3|i0,i1,i2,i3", decrease flags before the bar and increase flags
        /// after it, in _baseMemoryIndexes order. All flags false gives "0,0,0,0|0,0,0,0".
        /// </summary>
        public override string SerializeStateData()
        {
            //Start with default state so we ensure that all memory indexes in the state are accounted for.
            //To handle future changes where any memories could be added or removed.

            var decreaseValues = new string[NumberOfMemories];
            // Both arrays are sized from NumberOfMemories so they have exactly one slot per base
            // memory index.
            var increaseValues = new string[NumberOfMemories];
            int index = 0;

            // Pull state from the corresponding memory
            foreach (var memoryIndex in _baseMemoryIndexes)
            {
                var dataLogMemory = GetDataLogMemory((MemoryType)memoryIndex);

                decreaseValues[index] = dataLogMemory.DecreaseGainRecommendationHasBeenApplied ? TRUE_STRING : FALSE_STRING;
                increaseValues[index] = dataLogMemory.IncreaseGainRecommendationHasBeenApplied ? TRUE_STRING : FALSE_STRING;

                index++;
            }

            // Serialize memory state
            string decreaseString = string.Join(",", decreaseValues);
            string increaseString = string.Join(",", increaseValues);

            // DeserializeStateData splits on this bar, so the decrease and increase halves must
            // keep this order.
            return decreaseString + '|' + increaseString;
        }

        public override DataLogState GetStateData()
        {
            var state = new DataLogState();

            // Pull state from the corresponding memory
            foreach (var memoryIndex in _baseMemoryIndexes)
            {
                var dlm = GetDataLogMemory((MemoryType)memoryIndex);

                state.Add(memoryIndex, dlm.DecreaseGainRecommendationHasBeenApplied, dlm.IncreaseGainRecommendationHasBeenApplied);
            }

            return state;
        }

        public override void SetStateData(DataLogState state)
        {
            // Pull state from the corresponding memory
            foreach (var memoryIndex in _baseMemoryIndexes)
            {
                var dlm = GetDataLogMemory((MemoryType)memoryIndex);

                // Only base memory indexes are restored; hidden memories keep whatever state they
                // already have.
                dlm.DecreaseGainRecommendationHasBeenApplied = state.DecreaseHasBeenApplied(memoryIndex);
                dlm.IncreaseGainRecommendationHasBeenApplied = state.IncreaseHasBeenApplied(memoryIndex);
            }
        }

        /// <summary>
        /// Reverses SerializeStateData. Values are read by position, not by memory index, so the
        /// saved string must list memories in the same order as _baseMemoryIndexes.
        /// </summary>
        public override void DeserializeStateData(string serializedState)
        {
            string[] decreaseValues;
            string[] increaseValues;

            // An empty string means no saved state, so every memory starts with both
            // recommendations unapplied.
            if (serializedState == string.Empty)
            {
                // Early memory has no state data associated with it, default state to false
                decreaseValues = new[] { FALSE_STRING, FALSE_STRING, FALSE_STRING, FALSE_STRING };
                // This default has four entries, so it covers at most four base memories.
                increaseValues = new[] { FALSE_STRING, FALSE_STRING, FALSE_STRING, FALSE_STRING };
            }
            else
            {
                // A string with no '|' leaves one element, and states[1] then throws; a half with
                // fewer entries than base memories throws on indexing below.
                string[] states = serializedState.Split('|');

                decreaseValues = states[0].Split(',');
                increaseValues = states[1].Split(',');
            }

            int index = 0;

            // Deserialize memory state
            foreach (var memoryIndex in _baseMemoryIndexes)
            {
                var dlm = GetDataLogMemory((MemoryType)memoryIndex);

                dlm.DecreaseGainRecommendationHasBeenApplied = decreaseValues[index] == TRUE_STRING;
                dlm.IncreaseGainRecommendationHasBeenApplied = increaseValues[index] == TRUE_STRING;

                index++;
            }
        }


        /// <summary>
        /// Converts the stored 0..1 fraction to a whole percent, rounding halves up, for example
        /// 0.125 gives 13. Below one hour of logged data it is always 0.
        /// </summary>
        public int GetMemoryPercentageValue(MemoryType memoryType)
        {
            double memPercent = m_memoryPercentage[memoryType];

            if (!this.SufficientDataLogged())
            {
                memPercent = 0;
            }
            return Convert.ToInt32(Math.Round((memPercent * 100.0), MidpointRounding.AwayFromZero));
        }

        /// <summary>
        /// Returns true if data log has been accumulated for one hour or more.
        /// </summary>
        /// <returns></returns>
        public bool SufficientDataLogged()
        {
            bool sufficientDataLogged = false;

            // One hour of logged time is the threshold for every value guarded by
            // SufficientDataLogged.
            if (this.TimeSpan.TotalHours >= 1)
            {
                sufficientDataLogged = true;
            }

            return sufficientDataLogged;
        }

        /// <summary>
        /// Time aid is on.
        /// </summary>
        public TimeSpan AidActiveTime
        {
            get { return m_aidActiveTime; }
        }

        /// <summary>
        /// Time with data.
        /// </summary>
        public TimeSpan TimeSpan
        {
            get { return m_timeSpan; }
        }

        /// <summary>
        /// For internal use only. Resets all statistics for the prevailing data log.
        /// </summary>
        public virtual void RecalculateStatistics()
        {
        }

        public DateTime StartDate
        {
            get { return m_startDate; }
        }

        /// <summary>
        /// DateTime when the data logging ended. 
        /// </summary>
        public DateTime EndDate
        {
            get { return m_endDate; }
        }

        /// <summary>
        /// Number of batteries used.
        /// </summary>
        public int BatteryCount
        {
            get
            {
                if (!SufficientDataLogged())
                {
                    return 0;
                }
                return m_batteryCount;
            }
        }
        /// <summary>
        /// Average time in hrs per battery based on estimated battery life.
        /// </summary>
        public TimeSpan TimePerBatteryComplete
        {
            get { return GetTimeSpanBasedOnDataAmountLogged(m_timePerBatteryComplete); }
        }

        public String TimePerBatteryCompleteFormattedString
        {
            get
            {
                String timePerBatteryFormatted = AudiologyTranslator.GetString(AudiologyStringKeys.NaTimeString);

                // Disable this calculation for rechargeable battery devices.
                if (_rechargeableBatteryHasBeenUsed)
                {
                    timePerBatteryFormatted = AudiologyTranslator.GetString(AudiologyStringKeys.DecoratedMaskingTimePerBatteryComplete);
                    return timePerBatteryFormatted;
                }

                int timePerBatteryComplete = Convert.ToInt32(Math.Round(this.TimePerBatteryComplete.TotalHours, MidpointRounding.AwayFromZero));
                // Fewer than four batteries, or an average that rounds to zero hours, shows the
                // "not available" text instead of a number.
                if (m_batteryCount >= 4 && timePerBatteryComplete > 0)
                {
                    timePerBatteryFormatted = String.Format(CultureInfo.CurrentCulture, "{0} {1}",
                        timePerBatteryComplete, AudiologyTranslator.GetString(AudiologyStringKeys.DecoratedTimeThresholdHrsPerBattery));
                }
                return timePerBatteryFormatted;
            }
        }

        /// <summary>
        /// Average time in hrs per battery based on recent battery time and the number of batteries used.
        /// </summary>
        public TimeSpan TimePerBatteryRecent
        {
            get { return GetTimeSpanBasedOnDataAmountLogged(m_timePerBatteryRecent); }
        }

        public String TimePerBatteryRecentFormattedString
        {
            get
            {
                String timePerBatteryFormatted = AudiologyTranslator.GetString(AudiologyStringKeys.NaTimeString);

                // Disable this calculation for rechargeable battery devices.
                if (_rechargeableBatteryHasBeenUsed)
                {
                    timePerBatteryFormatted = AudiologyTranslator.GetString(AudiologyStringKeys.DecoratedMaskingTimePerBatteryComplete);
                    return timePerBatteryFormatted;
                }

                int timePerBatteryRecent = Convert.ToInt32(Math.Round(this.TimePerBatteryRecent.TotalHours, MidpointRounding.AwayFromZero));
                // Same four-battery and non-zero rule as the complete figure.
                if (m_batteryCount >= 4 && timePerBatteryRecent > 0)
                {
                    timePerBatteryFormatted = String.Format(CultureInfo.CurrentCulture, "{0} {1}",
                        timePerBatteryRecent, AudiologyTranslator.GetString(AudiologyStringKeys.DecoratedTimeThresholdHrsPerBattery));
                }
                return timePerBatteryFormatted;
            }
        }

        /// <summary>
        /// Below one hour a fresh all-zero collection is returned, so the stored percentages are
        /// left untouched.
        /// </summary>
        [XmlIgnoreAttribute]
        /// <summary>
        /// Percentage of time in each memory. It is a double value between 0 and 1 where 0 is 0% and 1 is 100%. 
        /// </summary>
        public MemoryTypeDoubleCollection MemoryPercentage
        {
            get 
            {
                MemoryTypeDoubleCollection memoryPercentage = m_memoryPercentage;
                if (!this.SufficientDataLogged())
                {
                    // If the data log duration is less than 1 hour, the 'percentage' values
                    // are returned with 0 value. In this case, each memory returns 0 (NA).
                    memoryPercentage = new MemoryTypeDoubleCollection();
                    // Every MemoryType value is zeroed, including NA, so callers can index any
                    // memory without a missing key.
                    foreach (MemoryType memoryType in Enum.GetValues(typeof(MemoryType)))
                    {
                        memoryPercentage[memoryType] = 0;
                    }
                }

                return memoryPercentage;
            }
        }


        /// <summary>
        /// Average daily usage (hrs/day) based on total time and number of days the instrument has been worn.
        /// </summary>
        public virtual TimeSpan AverageDailyUsageInHoursPerDay
        {
            get { return GetTimeSpanBasedOnDataAmountLogged(m_averageDailyUsageInHoursPerDay); }
        }

        public virtual String AverageDailyUsageInHoursPerDayFormattedString
        {
            get
            {
                String averageDailyUsageFormatted = AudiologyTranslator.GetString(AudiologyStringKeys.NaTimeString);
                int averageDailyUsage = Convert.ToInt32(Math.Round(this.AverageDailyUsageInHoursPerDay.TotalHours, MidpointRounding.AwayFromZero));
                // Rounded hours are never negative for the values ComputeStatistics produces, so
                // this always formats a number, and 0 shows as "0".
                if (averageDailyUsage >= 0)
                {
                    averageDailyUsageFormatted = String.Format(CultureInfo.CurrentCulture, "{0} {1}",
                        averageDailyUsage, AudiologyTranslator.GetString(AudiologyStringKeys.DecoratedTimeThresholdHrsPerBattery));
                }

                return averageDailyUsageFormatted;
            }
        }


        /// <summary>
        /// Number of memories supported by instrument
        /// </summary>
        public int NumberOfMemories
        {
            get { return _baseMemoryIndexes.Count(); }
        }

        public int NumberOfHiddenMemories
        {
            get { return _hiddenMemoryIndexes.Count(); }
        }

        public MaxEnvironmentGainAdaptationData MaxEnvironmentGainAdaptationData
        {
            get
            {
                // Built fresh on each read, so changing the returned object does not affect later
                // reads.
                return new MaxEnvironmentGainAdaptationData
                {
                    MachineNoise = -20, 
                    NoiseManagement = -20,
                    NoiseOnly = -20,
                    Quiet = -20,
                    WindNoise = -20,
                    WindNoisePdiSupported = -40, 
                };
            }            
        }
        
        /// <summary>
        ///  This flag, when used, helps the UI decide if the dates are really valid or not.
        /// </summary>
        public virtual bool EndDateIsValid
        {
            get { return true; }
        }

        public virtual bool ResetDataLogRecommendationHasBeenApplied
        {
            get { return false; }
            set { }
        }
        #endregion Properties

        #region Miscellaneous


        /// <summary>
        /// Keeps the stored value and only masks it to zero while less than an hour is logged.
        /// </summary>
        protected TimeSpan GetTimeSpanBasedOnDataAmountLogged(TimeSpan currentTimeSpan)
        {
            TimeSpan newTimeSpan = currentTimeSpan;
            if (!SufficientDataLogged())
            {
                newTimeSpan = new TimeSpan(0, 0, 0, 0);
            }
            return newTimeSpan;
        }

        /// <summary>
        /// Get the default percentages for how much the datalog memory indices should be used for simulated data.
        /// </summary>
        private void PopulateMemoryPercentages()
        {
            // Works for indices 0  - 3 like normal.
            var defaultDistribution = new[] { 1.0, 0, 0, 0 };
            var twoMemoryDistribution = new[] { .75, .25, 0, 0 };
            var threeMemoryDistribution = new[] { .6, .25, .15, 0 };
            var fourMemoryDistribution = new[] { .6, .2, .15, .05 };

            _simulatedMemoryPercentages.Add(defaultDistribution);
            _simulatedMemoryPercentages.Add(twoMemoryDistribution);
            _simulatedMemoryPercentages.Add(threeMemoryDistribution);
            _simulatedMemoryPercentages.Add(fourMemoryDistribution);
        }

        protected virtual void LoadSampleData()
        {
            PopulateMemoryPercentages();

            // Sample data covers 60 days at 14 hours a day: m_timeSpan is 840 hours, and with the
            // default 120-hour battery life m_batteryCount is 840 / 120 = 7.
            int dataLoggingDays = 60;
            int averageDailyHours = 14;

            // about two years
            m_aidActiveTime = new TimeSpan(731, 0, 0, 0);

            // about 2 months
            m_startDate = DateTime.Now.AddDays(-dataLoggingDays);
            m_usageTime = DateTime.UtcNow - m_startDate;

            m_timeSpan = new TimeSpan(0, averageDailyHours * dataLoggingDays, 0, 0);

            // A zero battery life would divide by zero in the battery count below.
            if (m_batteryLife == 0)
                m_batteryLife = 120;

            m_batteryCount = (averageDailyHours * dataLoggingDays) / m_batteryLife;

            m_timePerBatteryRecent = new TimeSpan(0, m_batteryLife, 0, 0);

            // Seed data
            foreach (var memoryIndex in _baseMemoryIndexes)
            {
                var memType = (MemoryType)memoryIndex;
                // The row is picked by memory count. With three memories the percentages are 0.6,
                // 0.25 and 0.15; more than four memories would index past the table.
                m_memoryPercentage[memType] = _simulatedMemoryPercentages[NumberOfMemories - 1][memoryIndex];
            }

            if (NumberOfMemories > 0)
            {
                // And everything else is NA.
                m_memoryPercentage[MemoryType.NA] = 1;
            }
        }

        /// <summary>
        /// Polls the instrument for all data and populates the datalog.
        /// </summary>
        protected virtual void LoadData(IAudiologyInstrument ai)
        {
            // Both casts throw if the instrument is not of these types.
            var instrument = (HIAInstrument)ai;
            var engInstrument = (EngineeringInstrument)instrument;
            _rechargeableBatteryHasBeenUsed = instrument.RechargeableBatteryHasBeenUsed;

            // aid active time
            int activeHours = 0;
            // AidOnSeconds index 0 is seconds converted to whole hours, for example 5400 s gives 2
            // h, rounding halves up. Early detection parameters are used when it is absent.
            if (engInstrument.FirmwareData.ParamExists(DataLogMemoryBlock, ParamIdentifier.AidOnSeconds, 0))
                activeHours = (int)Math.Round(instrument.GetParamValue(DataLogMemoryBlock, ParamIdentifier.AidOnSeconds, 0) / 3600.0, MidpointRounding.AwayFromZero);
            else
                activeHours = (int)Math.Round(instrument.GetParamValue(DataLogMemoryBlock, ParamIdentifier.AidOnSecondsEarlyDetection, 0) / 3600.0, MidpointRounding.AwayFromZero);

            int activeMinutes = 0;
            // This second value is used below as seconds, not minutes, despite the variable name.
            if (engInstrument.FirmwareData.ParamExists(DataLogMemoryBlock, ParamIdentifier.AidOnSeconds, 1))
                activeMinutes = (int)Math.Round(instrument.GetParamValue(DataLogMemoryBlock, ParamIdentifier.AidOnSeconds, 1), MidpointRounding.AwayFromZero);
            else
                activeMinutes = (int)Math.Round(instrument.GetParamValue(DataLogMemoryBlock, ParamIdentifier.AidOnMinutesEarlyDetection, 0), MidpointRounding.AwayFromZero);

            // last aid reset time
            if (engInstrument.FirmwareData.ParamExists(DataLogMemoryBlock, ParamIdentifier.DataLogResetTimeInPowerCycles, 0))
                m_aidResetTimeHours = (int)Math.Round(instrument.GetParamValue(DataLogMemoryBlock, ParamIdentifier.DataLogResetTimeInPowerCycles, 0) / 3600.0, MidpointRounding.AwayFromZero);
            else
                m_aidResetTimeHours = (int)Math.Round(instrument.GetParamValue(DataLogMemoryBlock, ParamIdentifier.DataLogResetTimeInPowerCyclesEarlyDetection, 0) / 3600.0, MidpointRounding.AwayFromZero);


            int aidResetTimeMinutes = 0;
            if (engInstrument.FirmwareData.ParamExists(DataLogMemoryBlock, ParamIdentifier.DataLogResetTimeInPowerCycles, 1))
                aidResetTimeMinutes = (int)Math.Round(instrument.GetParamValue(DataLogMemoryBlock, ParamIdentifier.DataLogResetTimeInPowerCycles, 1), MidpointRounding.AwayFromZero);
            else
                aidResetTimeMinutes = (int)Math.Round(instrument.GetParamValue(DataLogMemoryBlock, ParamIdentifier.DataLogResetTimeMinutesEarlyDetection, 0), MidpointRounding.AwayFromZero);

            // A reset time later than the active time is treated as a reset at the current active
            // time, which makes the logged span zero instead of negative.
            if ((m_aidResetTimeHours + ((double)aidResetTimeMinutes / 3600)) > (activeHours + ((double)activeMinutes / 3600)))
            {
                // assume that aid reset time is 0
                m_aidResetTimeHours = activeHours;
                aidResetTimeMinutes = activeMinutes;
            }

            m_aidActiveTime = new TimeSpan(0, activeHours, 0, activeMinutes);
            // Logged time is active time minus reset time. For example 100 h with a reset at 40 h
            // gives 60 h of data.
            m_timeSpan = new TimeSpan(0, (activeHours - m_aidResetTimeHours), 0, (activeMinutes - aidResetTimeMinutes));

            // dates
            var datalogMda = (IFittingMdaV1)ai.FittingMDA; 
            m_startDate = datalogMda.DataLogClearedTimeInUTC;
            // The span from the clear time to now is used as days in ComputeStatistics for the
            // daily average.
            m_usageTime = DateTime.UtcNow - m_startDate; // Utc time ensures this doesn't get off due to timezone changes in device

            // battery
            m_batteryCount = (int)instrument.GetParamValue(DataLogMemoryBlock, ParamIdentifier.DataLogSupportUsageBatteryCount, 0);
            m_timePerBatteryRecent = new TimeSpan(0, 0, (int)Math.Round(instrument.GetParamValue(DataLogMemoryBlock, ParamIdentifier.DataLogSupportUsageBatteryRecentLife, 0), MidpointRounding.AwayFromZero));


            // If it's a pocket style instrument, account for the fact that it doesn't have battery life time stamps
            if (ai.Definition.AudiologyInstrumentConfig.ProductFamilyID == 721)
            {
                // For this family and style, battery count and recent battery life are zeroed,
                // which hides the per-battery figures.
                if (ai.Definition.AudiologyInstrumentConfig.StyleID == 17)
                {
                    m_timePerBatteryRecent = TimeSpan.Zero;
                    m_batteryCount = 0;
                }
            }
            // memory ticks
            foreach (var memoryIndex in _baseMemoryIndexes)
            {
                m_memoryTicks[memoryIndex] = (int)Math.Round(instrument.GetParamValue(DataLogMemoryBlock, ParamIdentifier.DataLogSupportTimeInMemory, memoryIndex), MidpointRounding.AwayFromZero);
            }

            // memory percentage
            ComputeMemoryPercentage();


        }

        /// <summary>
        /// Calculation of statistical data like average daily use etc.
        /// </summary>
        protected virtual void ComputeStatistics()
        {
            // average daily usage
            int averageDailyUsageInHours = 0;
            // A usage span under one day uses the total hours as the daily figure; otherwise hours
            // are divided by days. For example 840 h over 60 days gives 14 h/day.
            if (m_usageTime.TotalDays != 0)
            {
                if (m_usageTime.TotalDays < 1)
                    averageDailyUsageInHours = (int)Math.Round(m_timeSpan.TotalHours, MidpointRounding.AwayFromZero);
                else
                    averageDailyUsageInHours = (int)Math.Round(m_timeSpan.TotalHours / m_usageTime.TotalDays, MidpointRounding.AwayFromZero);
            }
            m_averageDailyUsageInHoursPerDay = new TimeSpan(0, averageDailyUsageInHours, 0, 0);

            // time per battery
            int timePerBatteryInHours = 0;
            // A battery count of zero leaves time per battery at 0 instead of dividing by zero.
            if (m_batteryCount != 0)
            {
                timePerBatteryInHours = (int)Math.Round((m_timeSpan.TotalHours / m_batteryCount), MidpointRounding.AwayFromZero);
            }
            m_timePerBatteryComplete = new TimeSpan(0, timePerBatteryInHours, 0, 0);
        }

        /// <summary>
        /// Each base memory gets its share of the total ticks. For example ticks 30, 10, 0, 0 give
        /// 0.75, 0.25, 0 and 0.
        /// </summary>
        protected void ComputeMemoryPercentage()
        {
            // number of ticks in all memories combined
            double sum = 0;
            foreach (var memoryIndex in _baseMemoryIndexes)
            {
                sum += m_memoryTicks[memoryIndex];
            }

            // If they are all 0, set everything to 0.
            if (sum == 0)
            {
                // All zero ticks would divide by zero, so the percentages are set to 0 directly.
                m_memoryPercentage[MemoryType.Memory1] = 0;
                m_memoryPercentage[MemoryType.Memory2] = 0;
                m_memoryPercentage[MemoryType.Memory3] = 0;
                m_memoryPercentage[MemoryType.Memory4] = 0;
            }
            else
            {
                // ratio of each memory type
                m_memoryPercentage[MemoryType.Memory1] = m_memoryTicks[(int)MemoryType.Memory1] / sum;
                m_memoryPercentage[MemoryType.Memory2] = m_memoryTicks[(int)MemoryType.Memory2] / sum;
                m_memoryPercentage[MemoryType.Memory3] = m_memoryTicks[(int)MemoryType.Memory3] / sum;
                m_memoryPercentage[MemoryType.Memory4] = m_memoryTicks[(int)MemoryType.Memory4] / sum;
            }

            // Add NA to our collection with 100% , since this instrument doesn't really support it, but the UI needs it to display the lists.
            m_memoryPercentage[MemoryType.NA] = 1;
        }

        #endregion Miscellaneous

        /// <summary>
        /// Gets the memory block for which datalog calculations are made. The prevailing memory block's
        /// datalog might not help make calculations correctly, so provide a memory block to use explicitly.
        /// </summary>
        protected MemoryTypeID DataLogMemoryBlock
        {
            get { return _dataLogMemoryBlock; }
        }

        /// <summary>
        /// Custom serializer method to serialize Integer array.
        /// </summary>
        protected void SerializeIntegerArray(XmlWriter writer, string nodeName, int[] integerArray)
        {
            // Writes a "<name>.Length" element followed by one "value" element per item, and
            // DeserializeIntegerArray reads them in that same order.
            writer.WriteStartElement(nodeName);
            writer.WriteElementString(nodeName + ".Length", XmlConvert.ToString(integerArray.Length));

            foreach (int i in integerArray)
                writer.WriteElementString("value", XmlConvert.ToString(i));

            writer.WriteEndElement();
        }

        /// <summary>
        /// Custom deserializer method to deserialize Integer array.
        /// </summary>
        protected int[] DeserializeIntegerArray(XmlReader reader, string nodeName)
        {
            reader.ReadStartElement(nodeName);
            // The length element is read first and sizes the array, so a count that does not match
            // the number of value elements breaks the read.
            int count = XmlConvert.ToInt32(reader.ReadElementString());

            int[] integerArray = new int[count];

            for (int i = 0; i < integerArray.Length; i++)
            {
                integerArray[i] = XmlConvert.ToInt32(reader.ReadElementString());
            }
            reader.ReadEndElement();
            return integerArray;
        }
    }
}
