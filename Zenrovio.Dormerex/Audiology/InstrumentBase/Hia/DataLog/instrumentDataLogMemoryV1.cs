/*
 * Holds one hearing-instrument memory's share of a data log: input-level distribution, average
 * input level, program-mode, expansion and environment shares, and per-channel gain reduction.
 * Derived subclasses fill the fields through LoadData, LoadSampleData or ReadFromXml. Every gated
 * getter first asks the parent log whether enough data was logged and whether this memory's share
 * of logging time reaches 1 percent. If either test fails, it returns zeros instead of the stored
 * figures. The raw per-bin tick counts feed CalculateAverageInputLevel and
 * CalculateFirmwareInputLevelPercentages, and the average uses the decibel table that
 * InitializeFirmwareInputLevelDecibels fills, so that table is set up first. CopyTo moves all
 * state to another memory object by reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Reflection;

using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    #region InstrumentDataLogMemoryV1 Class

    public abstract partial class InstrumentDataLogMemoryV1 : IDataLogMemoryV1
    {
        #region Protected Member Variables

        #region ReportInfo

        /// <summary>
        /// Memory block identifier exposed through DataLogMemoryBlock.
        /// </summary>
        protected MemoryTypeID _dataLogMemoryBlock = MemoryTypeID.MemoryType_Datalog;
        /// <summary>
        /// Which memory this log slice belongs to; it is the key used to look up this memory's
        /// share in the parent's MemoryPercentage.
        /// </summary>
        protected MemoryType m_memoryType;
        /// <summary>
        /// Raw position returned by VolumeControlPosition only when the parent reports enough
        /// logged data.
        /// </summary>
        protected Int32 m_volumeControlPosition;
        protected bool m_isVolumeControlPositionValid;

        #endregion

        #region DataLogInfo

        #region InputLevelCriteria

        protected double m_averageInputLevel;
        /// <summary>
        /// Fraction of ticks per firmware input bin, filled by
        /// CalculateFirmwareInputLevelPercentages and returned by FirmwareInputLevelPercentage when
        /// the data checks pass.
        /// </summary>
        protected FirmwareInputLevelDoubleCollection m_firmwareInputLevelPercentageArray = new FirmwareInputLevelDoubleCollection();
        /// <summary>
        /// Display-level distribution returned by InputLevelPercentage; nothing in this class
        /// computes it, so subclasses fill it.
        /// </summary>
        protected DisplayInputLevelDoubleCollection m_inputLevelPercentageArray = new DisplayInputLevelDoubleCollection();
        #endregion

        #region Program Mode Criteria
        protected double m_omniDirectionalPercentage;
        protected double m_directionalPercentage;
        protected double m_noiseManagementPercentage;
        #endregion

        #region Environment Criteria
        protected double m_noiseOnlyAGRCount;
        protected double m_machineNoiseAGRCount;
        protected double m_speechInNoiseAGRCount;
        protected double m_quietAGRCount;
        protected double m_windNoiseAGRCount;
        protected double m_volumeControlSampleCount;
        /// <summary>
        /// Per-channel arrays returned through the matching PerChannel getters, which substitute
        /// zero arrays of the same length when data is insufficient.
        /// </summary>
        protected double[] m_noiseManagementGainReduction;
        protected double[] m_noiseOnlyGainReduction;
        protected double[] m_machineNoiseGainReduction;
        protected double[] m_windNoiseGainReduction;
        protected double[] m_quietGainReduction;
        /// <summary>
        /// Share of time per environment type, returned by EnvironmentPercentage when the data
        /// checks pass.
        /// </summary>
        protected EnvironmentTypeDoubleCollection m_environmentPercentage = new EnvironmentTypeDoubleCollection();
        #endregion

        #region ExpansionCriteria
        protected double m_expansionPercentage;
        protected double m_speechOnlyPercentage;
        protected double m_noiseOnlyPercentage;
        #endregion

        #region GainRecommendations
        /// <summary>
        /// Plain read-write flags; unlike the logged figures they are never zeroed by the data
        /// checks.
        /// </summary>
        protected bool m_increaseGainRecommendationHasBeenApplied;
        protected bool m_decreaseGainRecommendationHasBeenApplied;
        #endregion

        #endregion

        #region Internal DATALOG Use Variables

        /// <summary>
        /// Raw tick counts per firmware input bin, the input to both the average and the percentage
        /// calculations.
        /// </summary>
        protected FirmwareInputLevelDoubleCollection m_firmwareInputLevelTicks = new FirmwareInputLevelDoubleCollection();
        /// <summary>
        /// Representative decibel level per bin, set by InitializeFirmwareInputLevelDecibels and
        /// used as the weight in the average.
        /// </summary>
        protected FirmwareInputLevelDoubleCollection m_firmwareInputLevelDecibels = new FirmwareInputLevelDoubleCollection();
        protected MemoryEnvironment m_memoryEnvironmentWhenDataLogWasRead = new MemoryEnvironment();

        /// <summary>
        /// Supplies SufficientDataLogged and MemoryPercentage, which every gated getter calls, so
        /// it has to be set before those getters run or they throw a NullReferenceException.
        /// </summary>
        protected InstrumentDataLogV1 m_parentDataLog;
        protected int m_numberOfChannels;
        /// <summary>
        /// May be null; the only use here, the telephone check in FirmwareInputLevelPercentage,
        /// tests for null first.
        /// </summary>
        protected IAudiologyInstrument _instrument;
        #endregion

        #endregion

        #region Public Member Variables
        /// <summary>Xml serialization support</summary>
        public abstract void WriteToXml(XmlWriter writer);
        public abstract void ReadFromXml(XmlReader reader, InstrumentDataLogV1 parentDataLog);

        #endregion

        #region Protected Methods

        protected abstract void LoadSampleData();
        protected abstract void LoadData(IAudiologyInstrument ai);

        protected MemoryTypeID DataLogMemoryBlock
        {
            get { return _dataLogMemoryBlock; }
        }

        #endregion

        #region IDataLogMemory Members

        public int Version
        {
            get
            {
                // Fixed at 1 for this layout of the log memory.
                return 1;
            }
        }

        public MemoryType MemoryType
        {
            get
            {
                return m_memoryType;
            }
        }

        public int VolumeControlPosition
        {
            get
            {
                // Returns -1 as a sentinel when too little data was logged; unlike the other
                // figures, the position is not subject to the 1 percent per-memory check.
                if (!m_parentDataLog.SufficientDataLogged())
                {
                    return -1;
                }
                return m_volumeControlPosition;
            }
        }

        public bool IsVolumeControlPositionValid
        {
            get
            {
                // Returned as stored, with no data-amount check.
                return m_isVolumeControlPositionValid;
            }
        }

        public Double AverageInputLevel
        {
            get
            {

                // The stored average in decibels is passed through the same gate as the
                // percentages, so it reads 0 when data is insufficient.
                return GetPercentageBasedOnDataAmountLogged(m_averageInputLevel);
            }
        }

        public FirmwareInputLevelDoubleCollection FirmwareInputLevelPercentage
        {
            get
            {
                FirmwareInputLevelDoubleCollection retFirmwareInputLevelPercentageArray = m_firmwareInputLevelPercentageArray;
                // With too little data overall, a fresh collection with every firmware bin set to
                // 0 is returned and the stored one is left untouched.
                if (!m_parentDataLog.SufficientDataLogged())
                {
                    retFirmwareInputLevelPercentageArray = new FirmwareInputLevelDoubleCollection();
                    foreach (FirmwareInputLevel level in Enum.GetValues(typeof(FirmwareInputLevel)))
                    {
                        retFirmwareInputLevelPercentageArray[level] = 0;
                    }
                }
                // If one of the memory types has less than 1% data, all data in datalog will be invalid.
                else if ((Math.Floor(m_parentDataLog.MemoryPercentage[m_memoryType] * 100) == 0))
                {
                    // The share floors to 0 percent here, for example 0.004 times 100 gives 0.4,
                    // which floors to 0. Zeros are returned unless the instrument's memory at this
                    // index is set to a telephone environment and the share is above exactly zero.
                    // In that case the stored array is returned.
                    int memorypointer = GetMemoryIndex(m_memoryType);
                    // The instrument memory is looked up by the position GetMemoryIndex derives
                    // from m_memoryType.
                    if((_instrument != null) && IsTelephone(_instrument.GetMemory(memorypointer).MemoryEnvironment)
                        && ((m_parentDataLog.MemoryPercentage[m_memoryType] != 0)))
                    {

                    }
                    else
                    {
                        retFirmwareInputLevelPercentageArray = new FirmwareInputLevelDoubleCollection();
                        foreach (FirmwareInputLevel level in Enum.GetValues(typeof(FirmwareInputLevel)))
                        {
                            retFirmwareInputLevelPercentageArray[level] = 0;
                        }
                    }
                }
                return retFirmwareInputLevelPercentageArray;
            }
        }

        private static bool IsTelephone(MemoryEnvironment memoryEnvironment)
        {
            // True only for the five listed telephone or TC environments; every other environment
            // counts as non-telephone.
            return ((memoryEnvironment == MemoryEnvironment.Telephoneleft) ||
                (memoryEnvironment == MemoryEnvironment.Telephoneright) ||
                (memoryEnvironment == MemoryEnvironment.TelephoneBL) ||
                (memoryEnvironment == MemoryEnvironment.TelephoneBR) ||
                (memoryEnvironment == MemoryEnvironment.TC1));
        }

        internal static int GetMemoryIndex(MemoryType memoryType)
        {
            // Memory1 to Memory6 map to positions 0 to 5; any other value falls to position 0, the
            // same slot as Memory1.
            switch (memoryType)
            {
                case MemoryType.Memory1:
                    return 0;
                case MemoryType.Memory2:
                    return 1;
                case MemoryType.Memory3:
                    return 2;
                case MemoryType.Memory4:
                    return 3;
                case MemoryType.Memory5:
                    return 4;
                case MemoryType.Memory6:
                    return 5;
                default:
                    return 0;
            }
        }

        public DisplayInputLevelDoubleCollection InputLevelPercentage
        {
            get
            {
                // Same two gates as FirmwareInputLevelPercentage but without the telephone
                // exception, so a share below 1 percent always yields all zeros here.
                DisplayInputLevelDoubleCollection retInputLevelPercentageArray = m_inputLevelPercentageArray;
                if (!m_parentDataLog.SufficientDataLogged())
                {
                    retInputLevelPercentageArray = new DisplayInputLevelDoubleCollection();
                    foreach (DisplayInputLevel level in Enum.GetValues(typeof(DisplayInputLevel)))
                    {
                        retInputLevelPercentageArray[level] = 0;
                    }
                }
                // If one of the memory types has less than 1% data, all data in datalog will be invalid.
                else if ((Math.Floor(m_parentDataLog.MemoryPercentage[m_memoryType] * 100) == 0))
                {
                    retInputLevelPercentageArray = new DisplayInputLevelDoubleCollection();
                    foreach (DisplayInputLevel level in Enum.GetValues(typeof(DisplayInputLevel)))
                    {
                        retInputLevelPercentageArray[level] = 0;
                    }
                }
                return retInputLevelPercentageArray;
            }
        }

        public double OmniDirectionalPercentage
        {
            get
            {
                return GetPercentageBasedOnDataAmountLogged(m_omniDirectionalPercentage);
            }
        }

        public double DirectionalPercentage
        {
            get
            {
                return GetPercentageBasedOnDataAmountLogged(m_directionalPercentage);
            }
        }

        public double NoiseManagementPercentage
        {
            get
            {
                return GetPercentageBasedOnDataAmountLogged(m_noiseManagementPercentage);
            }
        }

        public double[] NoiseManagementGainReductionPerChannel
        {
            get
            {
                // The environment type is passed so an override of the array helper can vary its
                // behaviour per environment.
                return GetPercentageArrayBasedOnDataAmountLogged(m_noiseManagementGainReduction, EnvironmentType.NoiseManagement);


            }
        }

        public double[] NoiseOnlyGainReductionPerChannel
        {
            get
            {
                return GetPercentageArrayBasedOnDataAmountLogged(m_noiseOnlyGainReduction, EnvironmentType.NoiseOnly);
            }
        }

        public double[] WindNoiseGainReductionPerChannel
        {
            get
            {
                return GetPercentageArrayBasedOnDataAmountLogged(m_windNoiseGainReduction, EnvironmentType.WindNoise);
            }
        }

        public double[] MachineNoiseGainReductionPerChannel
        {
            get
            {
                return GetPercentageArrayBasedOnDataAmountLogged(m_machineNoiseGainReduction, EnvironmentType.MachineNoise);
            }
        }

        public double[] QuietGainReductionPerChannel
        {
            get
            {
                return GetPercentageArrayBasedOnDataAmountLogged(m_quietGainReduction, EnvironmentType.Quiet);
            }
        }


        public double ExpansionPercentage
        {
            get
            {
                return GetPercentageBasedOnDataAmountLogged(m_expansionPercentage);
            }
        }

        public double SpeechOnlyPercentage
        {
            get
            {
                return GetPercentageBasedOnDataAmountLogged(m_speechOnlyPercentage);
            }
        }

        public double NoiseOnlyPercentage
        {
            get
            {
                return GetPercentageBasedOnDataAmountLogged(m_noiseOnlyPercentage);
            }
        }

        public EnvironmentTypeDoubleCollection EnvironmentPercentage
        {
            get
            {
                EnvironmentTypeDoubleCollection retEnvironmentPercentage = m_environmentPercentage;
                if (!m_parentDataLog.SufficientDataLogged())
                {
                    retEnvironmentPercentage = new EnvironmentTypeDoubleCollection();
                    // The zeroed collection covers only the types from
                    // GetSupportedEnvironmentTypes, so a subclass that narrows that list also
                    // narrows this fallback.
                    foreach (EnvironmentType envType in GetSupportedEnvironmentTypes())
                    {
                        retEnvironmentPercentage[envType] = 0;
                    }
                }
                // If one of the memory types has less than 1% data, all data in datalog will be invalid.
                else if ((Math.Floor(m_parentDataLog.MemoryPercentage[m_memoryType] * 100) == 0))
                {
                    retEnvironmentPercentage = new EnvironmentTypeDoubleCollection();
                    foreach (EnvironmentType envType in GetSupportedEnvironmentTypes())
                    {
                        retEnvironmentPercentage[envType] = 0;
                    }


                }
                return retEnvironmentPercentage;
            }
        }

        public bool IncreaseGainRecommendationHasBeenApplied
        {
            get
            {
                // Tracks whether the increase-gain recommendation was already applied; callers set
                // it through the setter.
                return m_increaseGainRecommendationHasBeenApplied;
            }
            set
            {
                m_increaseGainRecommendationHasBeenApplied = value;
            }
        }

        public bool DecreaseGainRecommendationHasBeenApplied
        {
            get
            {
                return m_decreaseGainRecommendationHasBeenApplied;
            }
            set
            {
                m_decreaseGainRecommendationHasBeenApplied = value;
            }
        }

        public MemoryEnvironment MemoryEnvironmentWhenDataLogWasRead
        {
            get
            {
                // The environment the memory had when the log was read, kept for comparison with
                // later settings.
                return m_memoryEnvironmentWhenDataLogWasRead;
            }
        }

        #endregion

        #region IDataLogMemory Helper Methods

        /// <summary>
        /// The sound classes this memory's log keeps a share of time for: every environment type
        /// the instrument classifies (each value once).
        /// </summary>
        protected virtual IEnumerable<EnvironmentType> GetSupportedEnvironmentTypes()
        {
            // Enum.GetValues lists one entry per declared name, so two names sharing a value would
            // appear twice; Distinct keeps each value once.
            return ((EnvironmentType[])Enum.GetValues(typeof(EnvironmentType))).Distinct();
        }

        protected double[] DeserializeDoubleArray(XmlReader reader, string nodeName)
        {
            // Expected shape: the named wrapper element, then one element holding the count, then
            // that many value elements. The child element names are not checked.
            reader.ReadStartElement(nodeName);
            // The first child gives the array length; a count of 0 yields an empty array, and a
            // non-numeric value makes XmlConvert throw a FormatException.
            double[] cutPoints = new double[XmlConvert.ToInt32(reader.ReadElementString())];
            for (int i = 0; i < cutPoints.Length; i++)
                cutPoints[i] = XmlConvert.ToDouble(reader.ReadElementString());
            // Consumes the wrapper's end tag so the reader sits after the array for the next read.
            reader.ReadEndElement();

            return cutPoints;
        }

        /// <summary>
        /// Central gate for single values. With sufficient data and a share of 0.25, 25 is not
        /// floored to 0, so the stored value comes back unchanged. With a share of 0.009, 0.9
        /// floors to 0, so 0 is returned.
        /// </summary>
        protected double GetPercentageBasedOnDataAmountLogged(double currentPercentage)
        {
            double retVal = currentPercentage;

            if (!m_parentDataLog.SufficientDataLogged())
            {
                retVal = 0;
            }
            // If one of the memory types has less than 1% data, all data in datalog will be invalid.
            else if ((Math.Floor(m_parentDataLog.MemoryPercentage[m_memoryType] * 100) == 0))
            {
                retVal = 0;
            }
            return retVal;
        }

        protected virtual double[] GetPercentageArrayBasedOnDataAmountLogged(double[] currentPercentages, EnvironmentType envType)
        {
            // When both checks pass, the stored array itself is returned rather than a copy, so
            // changes by the caller reach this object's state.
            double[] retVal = currentPercentages;

            if (!m_parentDataLog.SufficientDataLogged())
            {
                // The zero array keeps the stored length so callers can still index it per
                // channel.
                int numberOfElements = currentPercentages.Length;
                retVal = new double[numberOfElements];
                for (int channelCnt = 0; channelCnt < numberOfElements; channelCnt++)
                {
                    retVal[channelCnt] = 0;
                }
            }
            // If one of the memory types has less than 1% data, all data in datalog will be invalid.
            else if ((Math.Floor(m_parentDataLog.MemoryPercentage[m_memoryType] * 100) == 0))
            {
                int numberOfElements = currentPercentages.Length;
                retVal = new double[numberOfElements];
                for (int channelCnt = 0; channelCnt < numberOfElements; channelCnt++)
                {
                    retVal[channelCnt] = 0;
                }
            }
            return retVal;
        }

        protected void InitializeFirmwareInputLevelDecibels()
        {
            // Each open-ended bin gets a level outside its edge, 35 below 40 dB and 95 above 90
            // dB; the others get a level inside their 5 dB band.
            m_firmwareInputLevelDecibels[FirmwareInputLevel.Below40] = 35;
            m_firmwareInputLevelDecibels[FirmwareInputLevel.Between40and45] = 42.5;
            m_firmwareInputLevelDecibels[FirmwareInputLevel.Between45and50] = 47.5;
            m_firmwareInputLevelDecibels[FirmwareInputLevel.Between50and55] = 52.6;
            m_firmwareInputLevelDecibels[FirmwareInputLevel.Between55and60] = 57.5;
            m_firmwareInputLevelDecibels[FirmwareInputLevel.Between60and65] = 62.5;
            m_firmwareInputLevelDecibels[FirmwareInputLevel.Between65and70] = 67.5;
            m_firmwareInputLevelDecibels[FirmwareInputLevel.Between70and75] = 72.5;
            m_firmwareInputLevelDecibels[FirmwareInputLevel.Between75and80] = 77.5;
            m_firmwareInputLevelDecibels[FirmwareInputLevel.Between80and85] = 82.5;
            m_firmwareInputLevelDecibels[FirmwareInputLevel.Between85and90] = 87.5;
            m_firmwareInputLevelDecibels[FirmwareInputLevel.Above90] = 95.0;
        }

        /// <summary>
        /// Tick-weighted mean. For example, 10 ticks at Below40 (35 dB) and 30 at Between65and70 (67.5 dB)
        /// give (350 + 2025) / 40 = 59.375 dB.
        /// </summary>
        protected void CalculateAverageInputLevel()
        {
            double totalInputDecibels = 0;
            double totalTicksCounted = 0;
            foreach (FirmwareInputLevel level in Enum.GetValues(typeof(FirmwareInputLevel)))
            {
                totalInputDecibels += (m_firmwareInputLevelTicks[level] * m_firmwareInputLevelDecibels[level]);
                totalTicksCounted += m_firmwareInputLevelTicks[level];
            }

            // With no ticks logged, the average is set to 0 instead of dividing 0 by 0, which
            // would give NaN.
            if (totalTicksCounted == 0)
            {
                m_averageInputLevel = 0;
            }
            else
            {
                m_averageInputLevel = (totalInputDecibels / totalTicksCounted);
            }
        }

        protected void CalculateFirmwareInputLevelPercentages()
        {
            // First pass totals all ticks so the second pass can scale each bin; the results are
            // fractions between 0 and 1.
            double totalInputTicks = 0;
            foreach (FirmwareInputLevel level in Enum.GetValues(typeof(FirmwareInputLevel)))
            {
                totalInputTicks += m_firmwareInputLevelTicks[level];
            }
            foreach (FirmwareInputLevel level in Enum.GetValues(typeof(FirmwareInputLevel)))
            {
                if (totalInputTicks == 0)
                {
                    m_firmwareInputLevelPercentageArray[level] = 0;
                }
                else
                {
                    // For example, 10 ticks in one bin and 30 in another give 0.25 and 0.75, which
                    // sum to 1 across all bins.
                    m_firmwareInputLevelPercentageArray[level] = (m_firmwareInputLevelTicks[level] / totalInputTicks);
                }
            }
        }

        public void CopyTo(IDataLogMemory destination)
        {
            // Uses the runtime type, so non-public instance and static fields declared on the
            // subclass are included along with the inherited protected fields.
            FieldInfo[] myObjectFields = this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);

            foreach (FieldInfo fi in myObjectFields)
            {
                // The destination must be of a type that declares these fields, or SetValue
                // throws. Reference-type fields such as the collections, arrays, parent log and
                // instrument are assigned by reference, so source and destination then share them.
                fi.SetValue(destination, fi.GetValue(this));
            }
        }
        #endregion
    }
    #endregion
}
