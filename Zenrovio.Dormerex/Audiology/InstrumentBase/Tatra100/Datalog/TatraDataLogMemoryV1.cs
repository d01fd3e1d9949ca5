/*
 * Builds one memory's datalog summary for Tatra instruments, or the summary of all memories
 * together, in one of two ways: from the firmware datalog block, or from built-in sample rows. The
 * firmware path reads raw counters (input level bins, sound class ticks, gain reduction counts,
 * omni and directional ticks, and per band gain reductions) and turns them into shares and
 * percentages. The sample path builds rows per memory and, for the entry of all memories, weights
 * them by each memory's share of use taken from the parent datalog. The full constructor picks the
 * channel count and datalog block, then calls the virtual Initialize, whose hooks set the channel
 * index and the gain reduction parameter identifiers before either load path runs. WriteToXml and
 * ReadFromXml round-trip the results, and the short constructor gives the empty object that
 * ReadFromXml fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Datalog
{
    /// <summary>
    /// Datalog memory variant 1 of the Tatra instruments: input level histogram, sound class
    /// times, directional times, gain reduction counts and per channel gain reductions of one
    /// memory (or of all memories together, MemoryType.NA), read from the memory's datalog block or
    /// filled with sample data.
    /// </summary>
    public class TatraDataLogMemoryV1 : InstrumentDataLogMemoryV1
    {
        #region Private & Protected Fields

        /// <summary>
        /// Sample rows, one per memory in memory order.
        /// </summary>
        protected List<double[]> _simulatedFirmwareInputLevels = new List<double[]>();
        /// <summary>
        /// The remaining sample lists use the same per memory layout. Environment rows hold one
        /// share per EnvironmentType value, and directional rows hold an omni share and a
        /// directional share. Each gain reduction row holds one value per firmware band, and
        /// PopulateSimulatedGainReductionData clears and refills all five gain reduction lists.
        /// </summary>
        protected List<double[]> _simulatedEnvironmentPercentages = new List<double[]>();
        protected List<double[]> _simulatedDirectionalPercentages = new List<double[]>();
        protected List<double[]> _simulatedMachineNoiseGainReduction = new List<double[]>();
        protected List<double[]> _simulatedWindNoiseGainReduction = new List<double[]>();
        protected List<double[]> _simulatedSpeechInNoiseGainReduction = new List<double[]>();
        protected List<double[]> _simulatedNoiseOnlyGainReduction = new List<double[]>();
        protected List<double[]> _simulatedQuietGainReduction = new List<double[]>();

        /// <summary>
        /// Index used to read single value parameters of the memory's block.
        /// </summary>
        protected int _channelIndexToUse;

        /// <summary>
        /// Number of bands the firmware logs the gain reductions in. Properties, not constants:
        /// CopyTo copies every non-public field, and a constant field cannot be set.
        /// </summary>
        private static int FirmwareBandCount => 16;

        /// <summary>
        /// This is the root element name that WriteToXml writes and that ReadFromXml demands in
        /// ReadStartElement. Renaming it makes XML already written under the old name unreadable by
        /// this class.
        /// </summary>
        private static string StartTagForXML => "TatraDataLogMemoryV1";

        #endregion

        #region Constructors

        /// <summary>
        /// Construct an empty datalog memory; used before ReadFromXml.
        /// </summary>
        public TatraDataLogMemoryV1(TatraDataLogV1 parentDataLog)
        {
            // The parent is kept here, and ReadFromXml replaces it with the parent its caller
            // passes in.
            m_parentDataLog = parentDataLog;
            m_memoryType = MemoryType.NA;
            // No instrument is at hand, so the channel count starts at the firmware's 16 bands.
            // ReadFromXml overwrites it from the stored m_numberOfChannels element.
            m_numberOfChannels = FirmwareBandCount;
            InitializeFirmwareInputLevelDecibels();
        }

        /// <summary>
        /// Construct the datalog memory of the memory type specified from the instrument, or from
        /// sample data. The instrument is null for sample data read back from XML.
        /// </summary>
        internal TatraDataLogMemoryV1(IAudiologyInstrument ai, bool useSampleLogData, MemoryType memoryType, TatraDataLogV1 parentDataLog)
        {
            m_parentDataLog = parentDataLog;
            m_memoryType = memoryType;
            _instrument = ai;
            // This falls back to 16 when ai is null or its first memory has no channels, so sample
            // data built without an instrument still gets one value per firmware band.
            m_numberOfChannels = GetNumberOfChannels(ai);
            // Memory1 to Memory4 each get their own datalog block. Any other memory type, NA
            // included, reads the shared datalog block.
            _dataLogMemoryBlock = GetDataLogMemoryBlock(memoryType);

            // Virtual call: the variants set their own block and arrays before this one runs.
            Initialize(ai, useSampleLogData, memoryType, parentDataLog);
        }

        #endregion

        #region Initialization methods

        /// <summary>
        /// The order is required: LoadData_GainReductionArrays reads the firmware through the gain
        /// reduction parameter identifiers, so InitializeCommonGainReductionParams, and any
        /// override of it, must run before either load path.
        /// </summary>
        protected virtual void Initialize(IAudiologyInstrument ai, bool useSampleLogData, MemoryType memoryType, TatraDataLogV1 parentDataLog)
        {
            SetChannelIndexToUse();
            InitializeCommonGainReductionParams();
            InitializeFirmwareInputLevelDecibels();

            // The sample path needs no firmware access. LoadData calls ai.GetAllMemories and reads
            // the datalog block, so it needs a non-null ai.
            if (useSampleLogData)
            {
                LoadSampleData();
            }
            else
            {
                LoadData(ai);
            }
        }

        /// <summary>
        /// Single value parameters of a shared block are indexed by memory.
        /// </summary>
        protected virtual void SetChannelIndexToUse()
        {
            // For a memory type at or above Memory1 the index is the memory type's numeric value.
            // NA, and any type below Memory1, use index 0.
            _channelIndexToUse = IsBaseOrHiddenMemory ? (int)m_memoryType : 0;
        }

        /// <summary>
        /// Gain reduction parameters per sound class.
        /// </summary>
        protected virtual void InitializeCommonGainReductionParams()
        {
            // A variant overrides this method to swap in its own identifiers. The five set here
            // are the ones LoadData_GainReductionArrays uses when nothing overrides them.
            NoiseMgmtGainParam = ParamIdentifier.SPNRColdStart;
            SpeechOtherNoiseGainParam = ParamIdentifier.SPNRActive;
            MachineNoiseGainParam = ParamIdentifier.SPNRColdStartLoudState;
            WindNoiseGainParam = ParamIdentifier.SPNRColdStartMediumState;
            QuietGainParam = ParamIdentifier.SPNRColdStartQuietState;
        }

        /// <summary>
        /// In this class only LoadData_GainReductionArrays reads these identifiers. It maps
        /// NoiseMgmtGainParam to the noise only array and SpeechOtherNoiseGainParam to the noise
        /// management array.
        /// </summary>
        protected ParamIdentifier NoiseMgmtGainParam { get; set; }
        protected ParamIdentifier SpeechOtherNoiseGainParam { get; set; }
        protected ParamIdentifier MachineNoiseGainParam { get; set; }
        protected ParamIdentifier WindNoiseGainParam { get; set; }
        protected ParamIdentifier QuietGainParam { get; set; }

        private bool IsBaseOrHiddenMemory
        {
            // NA is excluded by name as well as by the comparison, so the result does not depend
            // on where NA sits in the MemoryType numbering.
            get { return m_memoryType != MemoryType.NA && m_memoryType >= MemoryType.Memory1; }
        }

        private static int GetNumberOfChannels(IAudiologyInstrument ai)
        {
            if (ai != null)
            {
                // Only the first memory's channel count is used; the other memories are not
                // checked.
                IMemory memory = ai.GetAllMemories().FirstOrDefault();
                if (memory != null && memory.Channels.Count > 0)
                {
                    return memory.Channels.Count;
                }
            }
            return FirmwareBandCount;
        }

        private static MemoryTypeID GetDataLogMemoryBlock(MemoryType memoryType)
        {
            switch (memoryType)
            {
                case MemoryType.Memory1: return MemoryTypeID.DataLogMemory1;
                case MemoryType.Memory2: return MemoryTypeID.DataLogMemory2;
                case MemoryType.Memory3: return MemoryTypeID.DataLogMemory3;
                case MemoryType.Memory4: return MemoryTypeID.DataLogMemory4;
                default: return MemoryTypeID.MemoryType_Datalog;
            }
        }

        /// <summary>
        /// The sound classes the Tatra environment detection logs.
        /// </summary>
        protected override IEnumerable<EnvironmentType> GetSupportedEnvironmentTypes()
        {
            // Each type's numeric value, not its position in this list, is the index used for the
            // firmware parameter and for the sample row. Adding a type here also makes
            // SetEnvironmentPercentages include its amount in the total.
            return new[]
            {
                EnvironmentType.NoiseOnly,
                EnvironmentType.MachineNoise,
                EnvironmentType.NoiseManagement,
                EnvironmentType.Quiet,
                EnvironmentType.SpeechOnly,
                EnvironmentType.WindNoise
            };
        }

        #endregion

        #region Public methods

        /// <summary>
        /// True when the firmware counted at least one gain reduction sample for the sound class.
        /// Speech has no counter of its own: the noise only counter covers the reduction applied
        /// while speech is detected.
        /// </summary>
        public bool HasValidAGRCount(EnvironmentType environmentType)
        {
            switch (environmentType)
            {
                case EnvironmentType.NoiseOnly:
                case EnvironmentType.SpeechOnly:
                    return m_noiseOnlyAGRCount > 0;
                case EnvironmentType.MachineNoise:
                    return m_machineNoiseAGRCount > 0;
                case EnvironmentType.NoiseManagement:
                    return m_speechInNoiseAGRCount > 0;
                case EnvironmentType.Quiet:
                    return m_quietAGRCount > 0;
                case EnvironmentType.WindNoise:
                    return m_windNoiseAGRCount > 0;
                // Any other sound class has no counter here and reports false.
                default:
                    return false;
            }
        }

        #endregion

        #region Load methods

        /// <summary>
        /// Every read goes through ReadLoggedValue or ReadGainReductionBand. A parameter the
        /// firmware does not define, or a NaN value, therefore counts as 0 instead of failing the
        /// load.
        /// </summary>
        protected override void LoadData(IAudiologyInstrument ai)
        {
            _instrument = ai;
            EngineeringInstrument instrument = (EngineeringInstrument)(HIAInstrument)ai;

            // The memory is matched by comparing its MemoryIndex with the memory type's numeric
            // value. When no memory matches, m_memoryEnvironmentWhenDataLogWasRead keeps its
            // earlier value.
            IMemory memory = ai.GetAllMemories().FirstOrDefault(m => m.MemoryIndex == (int)m_memoryType);
            if (memory != null)
            {
                m_memoryEnvironmentWhenDataLogWasRead = memory.MemoryEnvironment;
            }

            // Input levels
            foreach (FirmwareInputLevel level in Enum.GetValues(typeof(FirmwareInputLevel)))
            {
                // Each level's count sits at the parameter index equal to the level's numeric
                // value.
                m_firmwareInputLevelTicks[level] = ReadLoggedValue(instrument, ParamIdentifier.TatraInputLevelCount, (int)level);
            }
            // The display percentages add up the firmware percentages, so
            // CalculateFirmwareInputLevelPercentages must run before
            // CalculateDisplayInputLevelPercentages.
            CalculateAverageInputLevel();
            CalculateFirmwareInputLevelPercentages();
            CalculateDisplayInputLevelPercentages();

            // Sound classes
            var soundClassCounts = new Dictionary<EnvironmentType, double>();
            foreach (EnvironmentType environmentType in GetSupportedEnvironmentTypes())
            {
                // The counts are raw ticks that SetEnvironmentPercentages turns into shares of
                // their sum. For example, counts of 30 and 10 in two classes, with the rest at 0,
                // give shares of 0.75 and 0.25.
                soundClassCounts[environmentType] = ReadLoggedValue(instrument, ParamIdentifier.TatraSoundClassCount, (int)environmentType);
            }
            SetEnvironmentPercentages(soundClassCounts);

            // All AGR counters share one parameter, indexed by the sound class value. SpeechOnly
            // is not read, which matches HasValidAGRCount answering SpeechOnly from the noise only
            // counter.
            m_noiseOnlyAGRCount = ReadLoggedValue(instrument, ParamIdentifier.TatraAGRCount, (int)EnvironmentType.NoiseOnly);
            m_machineNoiseAGRCount = ReadLoggedValue(instrument, ParamIdentifier.TatraAGRCount, (int)EnvironmentType.MachineNoise);
            m_speechInNoiseAGRCount = ReadLoggedValue(instrument, ParamIdentifier.TatraAGRCount, (int)EnvironmentType.NoiseManagement);
            m_quietAGRCount = ReadLoggedValue(instrument, ParamIdentifier.TatraAGRCount, (int)EnvironmentType.Quiet);
            m_windNoiseAGRCount = ReadLoggedValue(instrument, ParamIdentifier.TatraAGRCount, (int)EnvironmentType.WindNoise);

            // Directionality: time in omni and in directional mode
            double omniCount = ReadLoggedValue(instrument, ParamIdentifier.TatraDirectionalCount, 0);
            // Index 0 of the directional parameter holds the omni count read just above, and index
            // 1 holds the directional count.
            double directionalCount = ReadLoggedValue(instrument, ParamIdentifier.TatraDirectionalCount, 1);
            SetDirectionalPercentages(omniCount, directionalCount);

            // Both calls are virtual, so a variant can read its gain reductions differently or
            // read a logged volume control position.
            LoadData_GainReductionArrays(ai);
            LoadData_VolumeControl(ai);
        }

        /// <summary>
        /// Reads the per channel gain reduction of each sound class.
        /// </summary>
        protected virtual void LoadData_GainReductionArrays(IAudiologyInstrument ai)
        {
            EngineeringInstrument instrument = (EngineeringInstrument)(HIAInstrument)ai;

            // Each array gets m_numberOfChannels values, built through ReadGainReduction from the
            // parameter identifier of its sound class.
            m_noiseOnlyGainReduction = ReadGainReduction(instrument, NoiseMgmtGainParam);
            m_noiseManagementGainReduction = ReadGainReduction(instrument, SpeechOtherNoiseGainParam);
            m_machineNoiseGainReduction = ReadGainReduction(instrument, MachineNoiseGainParam);
            m_windNoiseGainReduction = ReadGainReduction(instrument, WindNoiseGainParam);
            m_quietGainReduction = ReadGainReduction(instrument, QuietGainParam);
        }

        /// <summary>
        /// The first datalog variant logs no volume control position.
        /// </summary>
        protected virtual void LoadData_VolumeControl(IAudiologyInstrument ai)
        {
            // A position of -1 together with the false flag marks the position as not logged;
            // WriteToXml stores both values as they are.
            m_volumeControlPosition = -1;
            m_isVolumeControlPositionValid = false;
        }

        private double[] ReadGainReduction(EngineeringInstrument instrument, ParamIdentifier param)
        {
            double[] gainReduction = new double[m_numberOfChannels];
            // With 6, 8 or 12 channels, the 16 firmware bands are averaged down to the channel
            // count. Any other count reads band i straight into channel i. Sixteen channels
            // therefore read bands 0 to 15 one to one, and fewer channels read only the first
            // bands.
            if (m_numberOfChannels == 6) { MapToSixChannels(instrument, ref gainReduction, param); }
            else if (m_numberOfChannels == 8) { MapToEightChannels(instrument, ref gainReduction, param); }
            else if (m_numberOfChannels == 12) { MapToTwelveChannels(instrument, ref gainReduction, param); }
            else
            {
                for (int i = 0; i < gainReduction.Length; i++)
                {
                    gainReduction[i] = ReadGainReductionBand(instrument, param, i);
                }
            }
            return gainReduction;
        }

        protected void MapToSixChannels(EngineeringInstrument instrument, ref double[] gainReduction, ParamIdentifier param)
        {
            MapBandsToChannels(instrument, ref gainReduction, param, 6);
        }

        protected void MapToEightChannels(EngineeringInstrument instrument, ref double[] gainReduction, ParamIdentifier param)
        {
            MapBandsToChannels(instrument, ref gainReduction, param, 8);
        }

        protected void MapToTwelveChannels(EngineeringInstrument instrument, ref double[] gainReduction, ParamIdentifier param)
        {
            MapBandsToChannels(instrument, ref gainReduction, param, 12);
        }

        /// <summary>
        /// The firmware logs 16 bands; each channel gets the mean of the bands it spans (channel c
        /// of n spans bands c*16/n up to (c+1)*16/n).
        /// </summary>
        private void MapBandsToChannels(EngineeringInstrument instrument, ref double[] gainReduction, ParamIdentifier param, int channelCount)
        {
            // The array is replaced when its length does not match the channel count, which is why
            // it is passed by ref. ReadGainReduction already allocates the right length, so its
            // array is filled in place.
            if (gainReduction == null || gainReduction.Length != channelCount)
            {
                gainReduction = new double[channelCount];
            }

            for (int channel = 0; channel < channelCount; channel++)
            {
                // Integer division splits the 16 bands as evenly as whole bands allow. For 6
                // channels the spans are bands 0-1, 2-4, 5-7, 8-9, 10-12 and 13-15. For 12
                // channels, channel 0 gets band 0, channel 1 gets band 1 and channel 2 gets bands
                // 2 and 3.
                int firstBand = channel * FirmwareBandCount / channelCount;
                int endBand = (channel + 1) * FirmwareBandCount / channelCount;
                double sum = 0;
                for (int band = firstBand; band < endBand; band++)
                {
                    sum += ReadGainReductionBand(instrument, param, band);
                }
                // With at most 16 channels, every span holds at least one band, so the divisor is
                // never 0 for the 6, 8 and 12 channel callers. For example, bands of -3, -4 and -5
                // give a channel value of -4.
                gainReduction[channel] = sum / (endBand - firstBand);
            }
        }

        private double ReadGainReductionBand(EngineeringInstrument instrument, ParamIdentifier param, int band)
        {
            // A band the firmware does not define reads as 0, the same value a NaN gives.
            if (!instrument.FirmwareData.ParamExists(DataLogMemoryBlock, param, band))
            {
                return 0;
            }
            double value = instrument.GetParamValue(DataLogMemoryBlock, param, band);
            // A NaN from the firmware is stored as 0.
            return double.IsNaN(value) ? 0 : value;
        }

        private double ReadLoggedValue(EngineeringInstrument instrument, ParamIdentifier param, int index)
        {
            // These are the same guards ReadGainReductionBand uses. A missing counter therefore
            // adds 0 to the sums and totals built from it.
            if (!instrument.FirmwareData.ParamExists(DataLogMemoryBlock, param, index))
            {
                return 0;
            }
            double value = instrument.GetParamValue(DataLogMemoryBlock, param, index);
            return double.IsNaN(value) ? 0 : value;
        }

        /// <summary>
        /// Each supported sound class's share of the logged time; the derived percentages follow
        /// from the shares (expansion works in quiet, noise management in the noise classes).
        /// </summary>
        private void SetEnvironmentPercentages(IDictionary<EnvironmentType, double> soundClassAmounts)
        {
            // A total of 0, as with an all-zero sample row, gives every class a share of 0 instead
            // of dividing by zero.
            double total = soundClassAmounts.Values.Sum();
            foreach (var soundClass in soundClassAmounts)
            {
                m_environmentPercentage[soundClass.Key] = total > 0 ? soundClass.Value / total : 0;
            }

            // Both callers pass an entry for every supported class, so each key read here was
            // written by the loop above.
            m_speechOnlyPercentage = m_environmentPercentage[EnvironmentType.SpeechOnly];
            m_noiseOnlyPercentage = m_environmentPercentage[EnvironmentType.NoiseOnly];
            m_expansionPercentage = m_environmentPercentage[EnvironmentType.Quiet];
            // Four noise classes add up to the noise management share. For example, shares of
            // 0.10, 0.20, 0.30 and 0.05 give 0.65.
            m_noiseManagementPercentage = m_environmentPercentage[EnvironmentType.NoiseOnly]
                + m_environmentPercentage[EnvironmentType.MachineNoise]
                + m_environmentPercentage[EnvironmentType.NoiseManagement]
                + m_environmentPercentage[EnvironmentType.WindNoise];
        }

        private void SetDirectionalPercentages(double omniAmount, double directionalAmount)
        {
            double total = omniAmount + directionalAmount;
            // For example, 300 omni and 100 directional ticks give 0.75 and 0.25. No logged time
            // at all leaves both at 0.
            m_omniDirectionalPercentage = total > 0 ? omniAmount / total : 0;
            m_directionalPercentage = total > 0 ? directionalAmount / total : 0;
        }

        /// <summary>
        /// Soft is below 55 dB, average 55 up to 70 dB, loud 70 dB and above.
        /// </summary>
        private void CalculateDisplayInputLevelPercentages()
        {
            // The three totals are cleared first because the loop adds into them. Without the
            // reset, each recalculation would add onto the previous result.
            m_inputLevelPercentageArray[DisplayInputLevel.Soft] = 0;
            m_inputLevelPercentageArray[DisplayInputLevel.Average] = 0;
            m_inputLevelPercentageArray[DisplayInputLevel.Loud] = 0;
            foreach (FirmwareInputLevel level in Enum.GetValues(typeof(FirmwareInputLevel)))
            {
                // Bins are classed by comparing enum values against the 55 to 60 and 70 to 75
                // bins, so the result is right only while FirmwareInputLevel values ascend with
                // the level.
                DisplayInputLevel displayLevel = level < FirmwareInputLevel.Between55and60 ? DisplayInputLevel.Soft
                    : level < FirmwareInputLevel.Between70and75 ? DisplayInputLevel.Average
                    : DisplayInputLevel.Loud;
                m_inputLevelPercentageArray[displayLevel] += m_firmwareInputLevelPercentageArray[level];
            }
        }

        #endregion

        #region Sample data

        /// <summary>
        /// Fills the memory from the sample rows: a memory takes the row of its index, the entry of
        /// all memories the rows weighted by each memory's share of use.
        /// </summary>
        protected override void LoadSampleData()
        {
            // This is computed before the rows are built because the coil case replaces the second
            // memory's environment and directional rows with zeros.
            bool is2MemAidwithCoilOn2ndMem = IsTwoMemoryAidWithCoilOnSecondMemory();

            // The Populate methods only add rows, so the lists are cleared first to keep one row
            // per memory when sample data is loaded again.
            _simulatedFirmwareInputLevels.Clear();
            _simulatedEnvironmentPercentages.Clear();
            _simulatedDirectionalPercentages.Clear();
            PopulateFirmwareInputLevelData();
            PopulateEnvironmentPercentages(is2MemAidwithCoilOn2ndMem);
            PopulateDirectionalPercentages(is2MemAidwithCoilOn2ndMem);
            PopulateSimulatedGainReductionData();

            double[] inputLevelTicks = GetSampleRow(_simulatedFirmwareInputLevels);
            int levelIndex = 0;
            foreach (FirmwareInputLevel level in Enum.GetValues(typeof(FirmwareInputLevel)))
            {
                // Levels are filled by their position in enum order, not by their numeric value as
                // LoadData does. A level past the end of the 12 bin sample row gets 0.
                m_firmwareInputLevelTicks[level] = levelIndex < inputLevelTicks.Length ? inputLevelTicks[levelIndex] : 0;
                levelIndex++;
            }
            CalculateAverageInputLevel();
            CalculateFirmwareInputLevelPercentages();
            CalculateDisplayInputLevelPercentages();

            // The rows hold one share per sound class, in EnvironmentType order.
            double[] environmentShares = GetSampleRow(_simulatedEnvironmentPercentages);
            var soundClassAmounts = new Dictionary<EnvironmentType, double>();
            foreach (EnvironmentType environmentType in GetSupportedEnvironmentTypes())
            {
                // The sample rows hold seven entries. Entries at indexes that no supported class
                // uses are ignored, and SetEnvironmentPercentages rescales the rest over their own
                // sum.
                int index = (int)environmentType;
                soundClassAmounts[environmentType] = index < environmentShares.Length ? environmentShares[index] : 0;
            }
            SetEnvironmentPercentages(soundClassAmounts);

            double[] directionalShares = GetSampleRow(_simulatedDirectionalPercentages);
            // A row shorter than two entries counts each missing share as 0.
            SetDirectionalPercentages(directionalShares.Length > 0 ? directionalShares[0] : 0,
                                      directionalShares.Length > 1 ? directionalShares[1] : 0);

            // ToChannels copies the 16 band values of a sample row, cut to the channel count,
            // instead of averaging them as MapBandsToChannels does. For example, 6 channels keep
            // bands 0 to 5 unchanged.
            m_machineNoiseGainReduction = ToChannels(GetSampleRow(_simulatedMachineNoiseGainReduction));
            m_windNoiseGainReduction = ToChannels(GetSampleRow(_simulatedWindNoiseGainReduction));
            m_noiseManagementGainReduction = ToChannels(GetSampleRow(_simulatedSpeechInNoiseGainReduction));
            m_noiseOnlyGainReduction = ToChannels(GetSampleRow(_simulatedNoiseOnlyGainReduction));
            m_quietGainReduction = ToChannels(GetSampleRow(_simulatedQuietGainReduction));

            // Every sound class counts as sampled, so the gain reductions are valid.
            m_noiseOnlyAGRCount = 1;
            m_machineNoiseAGRCount = 1;
            m_speechInNoiseAGRCount = 1;
            m_quietAGRCount = 1;
            m_windNoiseAGRCount = 1;

            // The sample data holds no volume control position either.
            m_volumeControlPosition = -1;
            m_isVolumeControlPositionValid = false;
        }

        private bool IsTwoMemoryAidWithCoilOnSecondMemory()
        {
            // The coil case needs an instrument, a parent and exactly two memories; otherwise it
            // never applies.
            if (_instrument == null || m_parentDataLog == null || m_parentDataLog.NumberOfMemories != 2)
            {
                return false;
            }
            // The second memory is the one with MemoryIndex 1. It counts as a coil memory when
            // CommonAdjustmentFunctions classes its environment that way.
            IMemory secondMemory = _instrument.GetAllMemories().FirstOrDefault(m => m.MemoryIndex == 1);
            return secondMemory != null && CommonAdjustmentFunctions.IsCoilMemoryEnvironment(secondMemory.MemoryEnvironment);
        }

        /// <summary>
        /// The row of this memory; for the entry of all memories, the rows weighted by the
        /// memories' shares. Memories without a row give zeros.
        /// </summary>
        private double[] GetSampleRow(List<double[]> rows)
        {
            // With no rows the result is an empty array, which every caller turns into zeros
            // through its length checks or through ToChannels.
            if (rows.Count == 0)
            {
                return new double[0];
            }

            if (m_memoryType != MemoryType.NA)
            {
                int rowIndex = (int)m_memoryType;
                // A memory type whose numeric value is past the last row gets zeros of the first
                // row's length.
                return rowIndex >= 0 && rowIndex < rows.Count ? rows[rowIndex] : new double[rows[0].Length];
            }

            // For the entry of all memories, the result is sized to the longest row, so a shorter
            // row only adds to the first entries.
            double[] combined = new double[rows.Max(r => r.Length)];
            double totalShare = 0;
            // Only memories whose numeric value is below both NumberOfMemories and the row count
            // take part. Each row is scaled by that memory's share in the parent's
            // MemoryPercentage.
            for (MemoryType memoryType = MemoryType.Memory1; (int)memoryType < m_parentDataLog.NumberOfMemories && (int)memoryType < rows.Count; memoryType++)
            {
                double share = m_parentDataLog.MemoryPercentage[memoryType];
                double[] row = rows[(int)memoryType];
                for (int i = 0; i < row.Length; i++)
                {
                    combined[i] += row[i] * share;
                }
                totalShare += share;
            }
            // Dividing by the summed share keeps the result a weighted mean when the shares do not
            // add up to 1. For example, shares of 0.3 and 0.2 with values of 100 and 50 give 40 /
            // 0.5 = 80. A total share of 0 returns the sums undivided instead of dividing by zero.
            if (totalShare > 0)
            {
                for (int i = 0; i < combined.Length; i++)
                {
                    combined[i] /= totalShare;
                }
            }
            return combined;
        }

        private double[] ToChannels(double[] bandValues)
        {
            double[] channels = new double[m_numberOfChannels];
            // At most m_numberOfChannels values are copied. Channels beyond the input stay 0, and
            // values beyond the channel count are dropped.
            Array.Copy(bandValues, channels, Math.Min(bandValues.Length, channels.Length));
            return channels;
        }

        /// <summary>
        /// Sample input level histograms, 12 bins per memory.
        /// </summary>
        protected virtual void PopulateFirmwareInputLevelData()
        {
            // The four rows cover memory indexes 0 to 3; a memory past them gets zeros from
            // GetSampleRow.
            _simulatedFirmwareInputLevels.Add(new double[] { 120, 540, 1210, 1480, 1020, 760, 540, 380, 210, 90, 30, 10 });
            _simulatedFirmwareInputLevels.Add(new double[] { 90, 430, 980, 1120, 940, 820, 610, 420, 260, 120, 50, 20 });
            _simulatedFirmwareInputLevels.Add(new double[] { 60, 310, 760, 1340, 1150, 980, 720, 510, 330, 150, 60, 20 });
            _simulatedFirmwareInputLevels.Add(new double[] { 40, 210, 380, 640, 520, 410, 300, 160, 40, 0, 0, 0 });
        }

        /// <summary>
        /// Sample sound class shares per memory, in EnvironmentType order. The coil memory of a
        /// two memory aid logs no sound classes.
        /// </summary>
        protected virtual void PopulateEnvironmentPercentages(bool is2MemAidwithCoilOn2ndMem)
        {
            // Each of the first three rows sums to 1. SetEnvironmentPercentages renormalizes over
            // the supported classes only, so a share at an index no supported class uses is
            // dropped and the rest are scaled up.
            _simulatedEnvironmentPercentages.Add(new double[] { 0.05, 0.02, 0.35, 0.25, 0, 0.32, 0.01 });
            _simulatedEnvironmentPercentages.Add(is2MemAidwithCoilOn2ndMem
                ? new double[] { 0, 0, 0, 0, 0, 0, 0 }
                : new double[] { 0.04, 0.03, 0.45, 0.30, 0, 0.17, 0.01 });
            _simulatedEnvironmentPercentages.Add(new double[] { 0.02, 0.02, 0.55, 0.20, 0, 0.20, 0.01 });
            // The fourth row is all zeros, which SetEnvironmentPercentages turns into shares of 0
            // for every class.
            _simulatedEnvironmentPercentages.Add(new double[] { 0, 0, 0, 0, 0, 0, 0 });
        }

        /// <summary>
        /// Sample omni and directional shares per memory.
        /// </summary>
        protected virtual void PopulateDirectionalPercentages(bool is2MemAidwithCoilOn2ndMem)
        {
            // Each pair is omni then directional, and the non-zero pairs sum to 1. The zero pair
            // of the coil memory leaves both percentages at 0.
            _simulatedDirectionalPercentages.Add(new double[] { 0.80, 0.20 });
            _simulatedDirectionalPercentages.Add(is2MemAidwithCoilOn2ndMem ? new double[] { 0, 0 } : new double[] { 0.70, 0.30 });
            _simulatedDirectionalPercentages.Add(new double[] { 0.75, 0.25 });
            _simulatedDirectionalPercentages.Add(new double[] { 0.85, 0.15 });
        }

        /// <summary>
        /// Sample gain reductions per sound class, 16 bands per memory.
        /// </summary>
        protected virtual void PopulateSimulatedGainReductionData()
        {
            _simulatedMachineNoiseGainReduction.Clear();
            _simulatedWindNoiseGainReduction.Clear();
            _simulatedSpeechInNoiseGainReduction.Clear();
            _simulatedNoiseOnlyGainReduction.Clear();
            _simulatedQuietGainReduction.Clear();

            // The four memories match the other sample lists. The depth runs 1.0, 1.5, 2.0 and
            // 2.5, so machine noise starts at -4.0 in memory index 0 and at -10.0 in index 3.
            for (int memoryIndex = 0; memoryIndex < 4; memoryIndex++)
            {
                // Deeper reductions in the higher memories, and in the noisier sound classes.
                double depth = 1.0 + memoryIndex * 0.5;
                _simulatedMachineNoiseGainReduction.Add(SampleBands(-4.0 * depth));
                _simulatedWindNoiseGainReduction.Add(SampleBands(-3.0 * depth));
                _simulatedSpeechInNoiseGainReduction.Add(SampleBands(-2.5 * depth));
                _simulatedNoiseOnlyGainReduction.Add(SampleBands(-3.5 * depth));
                _simulatedQuietGainReduction.Add(SampleBands(-1.0 * depth));
            }
        }

        /// <summary>
        /// A reduction that is deepest in the low bands and halves toward the highest band.
        /// </summary>
        private static double[] SampleBands(double lowBandReduction)
        {
            double[] bands = new double[FirmwareBandCount];
            for (int band = 0; band < FirmwareBandCount; band++)
            {
                // 0.5 * band is evaluated first as a double, so the division by 15 is not integer
                // division. A low band reduction of -4.0 gives -4.0 at band 0, -3.333 at band 5
                // and -2.0 at band 15.
                bands[band] = Math.Round(lowBandReduction * (1.0 - 0.5 * band / (FirmwareBandCount - 1)), 3);
            }
            return bands;
        }

        #endregion

        #region Serialization/XML methods

        /// <summary>
        /// Each value goes into an element named after its field and is written through XmlConvert,
        /// so numbers use a culture-independent format and enums are stored as their numeric
        /// values. The parent, the channel index, the gain reduction identifiers and the sample
        /// rows are not written.
        /// </summary>
        public override void WriteToXml(XmlWriter writer)
        {
            writer.WriteStartElement(StartTagForXML);

            writer.WriteElementString("m_memoryType", XmlConvert.ToString((int)m_memoryType));
            writer.WriteElementString("m_numberOfChannels", XmlConvert.ToString(m_numberOfChannels));
            writer.WriteElementString("m_volumeControlPosition", XmlConvert.ToString(m_volumeControlPosition));
            writer.WriteElementString("m_isVolumeControlPositionValid", XmlConvert.ToString(m_isVolumeControlPositionValid));
            writer.WriteElementString("m_averageInputLevel", XmlConvert.ToString(m_averageInputLevel));
            writer.WriteElementString("m_omniDirectionalPercentage", XmlConvert.ToString(m_omniDirectionalPercentage));
            writer.WriteElementString("m_directionalPercentage", XmlConvert.ToString(m_directionalPercentage));
            writer.WriteElementString("m_noiseManagementPercentage", XmlConvert.ToString(m_noiseManagementPercentage));
            writer.WriteElementString("m_noiseOnlyAGRCount", XmlConvert.ToString(m_noiseOnlyAGRCount));
            writer.WriteElementString("m_machineNoiseAGRCount", XmlConvert.ToString(m_machineNoiseAGRCount));
            writer.WriteElementString("m_speechInNoiseAGRCount", XmlConvert.ToString(m_speechInNoiseAGRCount));
            writer.WriteElementString("m_quietAGRCount", XmlConvert.ToString(m_quietAGRCount));
            writer.WriteElementString("m_windNoiseAGRCount", XmlConvert.ToString(m_windNoiseAGRCount));
            writer.WriteElementString("m_expansionPercentage", XmlConvert.ToString(m_expansionPercentage));
            writer.WriteElementString("m_speechOnlyPercentage", XmlConvert.ToString(m_speechOnlyPercentage));
            writer.WriteElementString("m_noiseOnlyPercentage", XmlConvert.ToString(m_noiseOnlyPercentage));
            writer.WriteElementString("m_increaseGainRecommendationHasBeenApplied", XmlConvert.ToString(m_increaseGainRecommendationHasBeenApplied));
            writer.WriteElementString("m_decreaseGainRecommendationHasBeenApplied", XmlConvert.ToString(m_decreaseGainRecommendationHasBeenApplied));
            writer.WriteElementString("m_memoryEnvironmentWhenDataLogWasRead", XmlConvert.ToString((int)m_memoryEnvironmentWhenDataLogWasRead));

            SerializeDoubleArray(writer, "m_noiseManagementGainReduction", m_noiseManagementGainReduction);
            SerializeDoubleArray(writer, "m_noiseOnlyGainReduction", m_noiseOnlyGainReduction);
            SerializeDoubleArray(writer, "m_machineNoiseGainReduction", m_machineNoiseGainReduction);
            SerializeDoubleArray(writer, "m_windNoiseGainReduction", m_windNoiseGainReduction);
            SerializeDoubleArray(writer, "m_quietGainReduction", m_quietGainReduction);

            // Each of the four collections writes its own content inside a wrapper element.
            // ReadFromXml opens and closes that wrapper around the matching collection's
            // ReadFromXml.
            writer.WriteStartElement("m_firmwareInputLevelTicks");
            m_firmwareInputLevelTicks.WriteToXml(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("m_firmwareInputLevelPercentageArray");
            m_firmwareInputLevelPercentageArray.WriteToXml(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("m_inputLevelPercentageArray");
            m_inputLevelPercentageArray.WriteToXml(writer);
            writer.WriteEndElement();

            writer.WriteStartElement("m_environmentPercentage");
            m_environmentPercentage.WriteToXml(writer);
            writer.WriteEndElement();

            writer.WriteEndElement();
        }

        /// <summary>
        /// Reads what WriteToXml wrote; elements may come in any order, unknown simple elements are
        /// skipped.
        /// </summary>
        public override void ReadFromXml(XmlReader reader, InstrumentDataLogV1 parentDataLog)
        {
            // The XML does not hold the parent, so the caller supplies it.
            m_parentDataLog = parentDataLog;

            reader.ReadStartElement(StartTagForXML);
            // Each case consumes its whole element, leaving the reader on the next sibling or on
            // the closing tag that ends the loop. A case that left the reader in place would see
            // the same name again and never finish.
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                switch (reader.Name)
                {
                    case "m_memoryType": m_memoryType = (MemoryType)XmlConvert.ToInt32(reader.ReadElementString()); break;
                    case "m_numberOfChannels": m_numberOfChannels = XmlConvert.ToInt32(reader.ReadElementString()); break;
                    case "m_volumeControlPosition": m_volumeControlPosition = XmlConvert.ToInt32(reader.ReadElementString()); break;
                    case "m_isVolumeControlPositionValid": m_isVolumeControlPositionValid = XmlConvert.ToBoolean(reader.ReadElementString()); break;
                    case "m_averageInputLevel": m_averageInputLevel = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    case "m_omniDirectionalPercentage": m_omniDirectionalPercentage = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    case "m_directionalPercentage": m_directionalPercentage = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    case "m_noiseManagementPercentage": m_noiseManagementPercentage = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    case "m_noiseOnlyAGRCount": m_noiseOnlyAGRCount = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    case "m_machineNoiseAGRCount": m_machineNoiseAGRCount = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    case "m_speechInNoiseAGRCount": m_speechInNoiseAGRCount = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    case "m_quietAGRCount": m_quietAGRCount = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    case "m_windNoiseAGRCount": m_windNoiseAGRCount = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    case "m_expansionPercentage": m_expansionPercentage = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    case "m_speechOnlyPercentage": m_speechOnlyPercentage = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    case "m_noiseOnlyPercentage": m_noiseOnlyPercentage = XmlConvert.ToDouble(reader.ReadElementString()); break;
                    case "m_increaseGainRecommendationHasBeenApplied": m_increaseGainRecommendationHasBeenApplied = XmlConvert.ToBoolean(reader.ReadElementString()); break;
                    case "m_decreaseGainRecommendationHasBeenApplied": m_decreaseGainRecommendationHasBeenApplied = XmlConvert.ToBoolean(reader.ReadElementString()); break;
                    case "m_memoryEnvironmentWhenDataLogWasRead": m_memoryEnvironmentWhenDataLogWasRead = (MemoryEnvironment)XmlConvert.ToInt32(reader.ReadElementString()); break;
                    case "m_noiseManagementGainReduction": m_noiseManagementGainReduction = DeserializeDoubleArray(reader, "m_noiseManagementGainReduction"); break;
                    case "m_noiseOnlyGainReduction": m_noiseOnlyGainReduction = DeserializeDoubleArray(reader, "m_noiseOnlyGainReduction"); break;
                    case "m_machineNoiseGainReduction": m_machineNoiseGainReduction = DeserializeDoubleArray(reader, "m_machineNoiseGainReduction"); break;
                    case "m_windNoiseGainReduction": m_windNoiseGainReduction = DeserializeDoubleArray(reader, "m_windNoiseGainReduction"); break;
                    case "m_quietGainReduction": m_quietGainReduction = DeserializeDoubleArray(reader, "m_quietGainReduction"); break;
                    case "m_firmwareInputLevelTicks":
                        reader.ReadStartElement("m_firmwareInputLevelTicks");
                        m_firmwareInputLevelTicks = FirmwareInputLevelDoubleCollection.ReadFromXml(reader);
                        reader.ReadEndElement();
                        break;
                    case "m_firmwareInputLevelPercentageArray":
                        reader.ReadStartElement("m_firmwareInputLevelPercentageArray");
                        m_firmwareInputLevelPercentageArray = FirmwareInputLevelDoubleCollection.ReadFromXml(reader);
                        reader.ReadEndElement();
                        break;
                    case "m_inputLevelPercentageArray":
                        reader.ReadStartElement("m_inputLevelPercentageArray");
                        m_inputLevelPercentageArray = DisplayInputLevelDoubleCollection.ReadFromXml(reader);
                        reader.ReadEndElement();
                        break;
                    case "m_environmentPercentage":
                        reader.ReadStartElement("m_environmentPercentage");
                        m_environmentPercentage = EnvironmentTypeDoubleCollection.ReadFromXml(reader);
                        reader.ReadEndElement();
                        break;
                    default:
                        // This steps over the start tag, one text node and the end tag, which fits
                        // only an element holding nothing but text.
                        reader.ReadStartElement();
                        reader.Read();
                        reader.ReadEndElement();
                        break;
                }
            }
            // Consumes the root element's closing tag, so the caller's reader stands after this
            // memory.
            reader.ReadEndElement();
        }

        /// <summary>
        /// Writes the layout DeserializeDoubleArray reads: the length, then one value element per
        /// item. A missing array is written empty.
        /// </summary>
        protected static void SerializeDoubleArray(XmlWriter writer, string nodeName, double[] values)
        {
            // A null array is written with length 0, which gives the same XML as an empty array.
            values = values ?? new double[0];
            writer.WriteStartElement(nodeName);
            // The length element is named after the array with ".Length" appended, for example
            // "m_quietGainReduction.Length", and comes before the value elements.
            writer.WriteElementString(nodeName + ".Length", XmlConvert.ToString(values.Length));
            foreach (double value in values)
            {
                writer.WriteElementString("value", XmlConvert.ToString(value));
            }
            writer.WriteEndElement();
        }

        #endregion
    }
}
