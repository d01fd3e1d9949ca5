/*
 * Splits a flat array of doubles into 16-band levels, 16-channel expansion flags and gains, an
 * input level, a directionality weighting and environment flags, and exposes them through
 * read-only properties. When the "TatraRealTimeDataLogDirectory" setting has a value, the parsing
 * constructor also builds a CSV row of raw and parsed values and writes it to a numbered file. The
 * file stream is static, so all instances in the process append to one file, and only the instance
 * that opens it writes the header line. A second constructor takes values that are already parsed
 * and does no logging.
 */
using System;
using System.Linq;
using System.Text;
using MathNet.Numerics.LinearAlgebra.Double;
using System.Globalization;

namespace Zenrovio.Framework
{
    public class TatraRealTimeData : ITatraRealTimeData
    {
        /// <summary>
        /// Each array block spans 16 consecutive slots, so band levels take 0 to 15 and expansion
        /// flags take 17 to 32.
        /// </summary>
        protected const int NUM_BANDS = 16;
        protected const int NUM_CHANNELS = 16;

        /// <summary>
        /// The blocks sit back to back. The last slot read is FIRST_ESTIMATED_INPUT_LEVEL_INDEX +
        /// 15 = 82, so the raw array needs at least 83 values.
        /// </summary>
        protected const int FIRST_BAND_LEVEL_INDEX = 0;
        protected const int INPUT_LEVEL_INDEX = 16;
        protected const int FIRST_EXPANSION_INDEX = 17;
        protected const int DIRECTIONALITY_INDEX = 33;
        protected const int Env_ADAPTATION_INDEX = 34;
        protected const int FIRST_ADAPTATION_GAIN_INDEX = 35;
        protected const int FIRST_CHANNEL_GAIN_INDEX = 51;
        protected const int FIRST_ESTIMATED_INPUT_LEVEL_INDEX = 67;

        
        /// <summary>
        /// Shared by every instance for the life of the process. Nothing here closes or replaces it
        /// once it is open, so later instances keep appending to the same file.
        /// </summary>
        private static System.IO.FileStream _fs = null;

        /// <summary>
        /// Returns true only on the call that actually opens the stream, and the constructor uses
        /// that result to decide whether to write headers. It returns false if the stream is
        /// already open, if the folder is null or empty, or if the folder does not exist. In the
        /// last two cases _fs stays null, so the next instance tries again.
        /// </summary>
        protected bool OpenLogFile(string logFolder)
        {
            if (_fs == null)
            {
                if (string.IsNullOrEmpty(logFolder))
                {
                    _fs = null;
                    return false;
                }

                const string fileExtension = "csv"; //different for different outputs
                string path = GetNextDumpPath(logFolder, "TatraRTDData", fileExtension);
                if (path != string.Empty)
                {
                    // FileMode.Create would overwrite a file, but GetNextDumpPath only returns
                    // names that don't exist yet. FileShare.None blocks other opens while the
                    // stream is held.
                    _fs = new System.IO.FileStream(path, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns the first unused number counting up from 0. For example, with TatraRTDData0.csv
        /// and TatraRTDData1.csv present it gives TatraRTDData2.csv, and with only
        /// TatraRTDData1.csv present it gives TatraRTDData0.csv. An empty string means the folder
        /// does not exist.
        /// </summary>
        private string GetNextDumpPath(string folder, string fileNamePrefix, string fileExtension)
        {
            if (!System.IO.Directory.Exists(folder)) return string.Empty;

            var version = 0;
            var nextDumpPath = System.IO.Path.Combine(folder, string.Format(CultureInfo.InvariantCulture, "{0}{1}.{2}", fileNamePrefix, version, fileExtension));

            while (System.IO.File.Exists(nextDumpPath))
            {
                version++;
                nextDumpPath = System.IO.Path.Combine(folder, string.Format(CultureInfo.InvariantCulture, "{0}{1}.{2}", fileNamePrefix, version, fileExtension));
            }
            return nextDumpPath;  
        }        

        /// <summary>
        /// Values past index 82 are not parsed, but they are still copied into the raw log columns.
        /// </summary>
        public TatraRealTimeData(double[] rawRealTimeData)
        {
            if (rawRealTimeData.Length < (FIRST_ESTIMATED_INPUT_LEVEL_INDEX + NUM_CHANNELS))
            {
                throw new Exception("Expected array length of at least 82 for RealTimeData_v4 constructor.");
            }

            // Start csv logging

            StringBuilder unparsedCsv = null;
            StringBuilder unparsedCsvHeaders = null;
            string logFolderPath = string.Empty;


            // A missing or empty value turns off all CSV building for this instance.
            logFolderPath = ConfigurationManagerProxy.GetConfigurationValue("TatraRealTimeDataLogDirectory");
            bool logDataParsing = !string.IsNullOrEmpty(logFolderPath);

            if (logDataParsing)
            {
                // Headers are built only when this call opened the file, so the header line
                // appears once at the top and later instances add data rows only.
                if (OpenLogFile(logFolderPath))
                {
                    // Log out unparsed raw data (only once on file open)
                    unparsedCsvHeaders = new StringBuilder(7000);
                    unparsedCsvHeaders.Append("Time").Append(",");
                }

                unparsedCsv = new StringBuilder(2500);
                // Each row starts with the current UTC time in invariant-culture format, under the
                // "Time" header.
                unparsedCsv.Append(System.DateTime.Now.ToUniversalTime().ToString(CultureInfo.InvariantCulture)).Append(",");

                var x = 0;

                // The raw values lead the row and the same array is appended again after the
                // parsed columns, so each row reads raw, then parsed, then raw. The column names
                // are numbered from 0 to match.
                foreach (var dblvalue in rawRealTimeData)
                {
                    if (unparsedCsvHeaders != null)
                        unparsedCsvHeaders.Append(string.Format(CultureInfo.InvariantCulture, "{0} - Unparsed Raw", x)).Append(",");

                    unparsedCsv.Append(dblvalue).Append(",");
                    x++;
                }
            }

            _BandLevels = new double[NUM_BANDS];
            for (int vol = 0; vol<NUM_BANDS; vol++)
            {
                // The stored band level is the raw value plus 50: a raw -20 becomes 30. The parsed
                // log column shows 30, while the raw columns still show -20.
                _BandLevels[vol] = rawRealTimeData[FIRST_BAND_LEVEL_INDEX + vol] + 50;

                if (logDataParsing)
                {
                    if (unparsedCsvHeaders != null)
                        unparsedCsvHeaders.Append(string.Format(CultureInfo.InvariantCulture, "{0} - Band Levels", vol)).Append(",");

                    unparsedCsv.Append(_BandLevels[vol]).Append(",");
                }
                
            }
            _InputLevelInDbSpl = rawRealTimeData[INPUT_LEVEL_INDEX];

            if (logDataParsing)
            {
                if (unparsedCsvHeaders != null)
                    unparsedCsvHeaders.Append("Input Level in dB SPL").Append(",");

                unparsedCsv.Append(_InputLevelInDbSpl).Append(",");
            }

            _IsExpansionActive = new bool[NUM_CHANNELS];
            for (int egt = 0; egt < NUM_CHANNELS; egt++)
            {
                // Only an exact 1.0 marks a channel active; 0, 0.5 or 2 all give false.
                _IsExpansionActive[egt] = (rawRealTimeData[FIRST_EXPANSION_INDEX+egt] == 1);

                if (logDataParsing)
                {
                    if (unparsedCsvHeaders != null)
                        unparsedCsvHeaders.Append(string.Format(CultureInfo.InvariantCulture, "{0} - Is Expansion Active", egt)).Append(",");

                    unparsedCsv.Append(_IsExpansionActive[egt]).Append(",");
                }
            }


            _DirectionalityWeighting = rawRealTimeData[DIRECTIONALITY_INDEX];

            if (logDataParsing)
            {
                if (unparsedCsvHeaders != null)
                    unparsedCsvHeaders.Append("Directionality Weighting").Append(",");

                unparsedCsv.Append(_DirectionalityWeighting).Append(",");
            }


            // The single value at index 34 selects the environment, and each of these flags
            // compares it with one code. A value outside 1 to 6 leaves all of them false. Own
            // speech has no code in this layout and is always false.
            _IsWindNoiseDetected = (rawRealTimeData[Env_ADAPTATION_INDEX] == 1);
            _IsMachineNoiseDetected = (rawRealTimeData[Env_ADAPTATION_INDEX] == 2);
            _IsSpeechInNoiseDetected = (rawRealTimeData[Env_ADAPTATION_INDEX] == 3);
            _IsOtherNoiseDetected = (rawRealTimeData[Env_ADAPTATION_INDEX] == 3);
            _IsNoiseOnlyDetected = (rawRealTimeData[Env_ADAPTATION_INDEX] == 4);
            _IsQuietDetected = (rawRealTimeData[Env_ADAPTATION_INDEX] == 5);
            _IsSpeechDetected = (rawRealTimeData[Env_ADAPTATION_INDEX] == 6);
            _IsOwnSpeechDetected = false;

            // These eight header names are written in the same order as the eight values below, so
            // the header and data columns line up.
            if (logDataParsing)
            {
                if (unparsedCsvHeaders != null)
                {
                    unparsedCsvHeaders.Append("Wind Noise Detected").Append(",");
                    unparsedCsvHeaders.Append("Machine Noise Detected").Append(",");
                    unparsedCsvHeaders.Append("Speech Noise Detected").Append(",");
                    unparsedCsvHeaders.Append("Other Noise Detected").Append(",");
                    unparsedCsvHeaders.Append("Noise Only Detected").Append(",");
                    unparsedCsvHeaders.Append("Quiet Detected").Append(",");
                    unparsedCsvHeaders.Append("Speech Detected").Append(",");
                    unparsedCsvHeaders.Append("Own Speech Detected").Append(",");
                }

                unparsedCsv.Append(_IsWindNoiseDetected).Append(",");
                unparsedCsv.Append(_IsMachineNoiseDetected).Append(",");
                unparsedCsv.Append(_IsSpeechInNoiseDetected).Append(",");
                unparsedCsv.Append(_IsOtherNoiseDetected).Append(",");
                unparsedCsv.Append(_IsNoiseOnlyDetected).Append(",");
                unparsedCsv.Append(_IsQuietDetected).Append(",");
                unparsedCsv.Append(_IsSpeechDetected).Append(",");
                unparsedCsv.Append(_IsOwnSpeechDetected).Append(",");
            }


            _ExpansionGainPerChannel = new double[NUM_CHANNELS];
            for (int egptch = 0; egptch < NUM_CHANNELS; egptch++)
            {
                if (!IsExpansionActive[egptch])
                    _ExpansionGainPerChannel[egptch] = 0;
                else _ExpansionGainPerChannel[egptch] = 0;

                if (logDataParsing)
                {
                    if (unparsedCsvHeaders != null)
                        unparsedCsvHeaders.Append(string.Format(CultureInfo.InvariantCulture, "{0} - Expansion Per Channel", egptch)).Append(",");

                    unparsedCsv.Append(_ExpansionGainPerChannel[egptch]).Append(",");
                }
            }


            _AdaptationGainPerChannel = new double[NUM_CHANNELS];
            for (int agptch = 0; agptch < NUM_CHANNELS; agptch++) 
            {
                // Adaptation gains are read unchanged from slots 35 to 50, channel gains from 51
                // to 66, and estimated input levels from 67 to 82.
                _AdaptationGainPerChannel[agptch] = rawRealTimeData[FIRST_ADAPTATION_GAIN_INDEX + agptch];

                if (logDataParsing)
                {
                    if (unparsedCsvHeaders != null)
                        unparsedCsvHeaders.Append(string.Format(CultureInfo.InvariantCulture, "{0} - Adaptation Gain Per Channel", agptch)).Append(",");

                    unparsedCsv.Append(_AdaptationGainPerChannel[agptch]).Append(",");
                }
            }


            _GainPerChannel = new double[NUM_CHANNELS];
            for (int gptch = 0; gptch < NUM_CHANNELS; gptch++) 
            {
                _GainPerChannel[gptch] = rawRealTimeData[gptch + FIRST_CHANNEL_GAIN_INDEX];

                if (logDataParsing)
                {
                    if (unparsedCsvHeaders != null)
                        unparsedCsvHeaders.Append(string.Format(CultureInfo.InvariantCulture, "{0} - Gain Per Channel", gptch)).Append(",");

                    unparsedCsv.Append(_GainPerChannel[gptch]).Append(",");
                }
            }


            _EstimatedInputLevel = new double[NUM_CHANNELS];
            for (int eilptch = 0; eilptch < NUM_CHANNELS; eilptch++) 
            {
                _EstimatedInputLevel[eilptch] = rawRealTimeData[eilptch + FIRST_ESTIMATED_INPUT_LEVEL_INDEX];

                if (logDataParsing)
                {
                    if (unparsedCsvHeaders != null)
                        unparsedCsvHeaders.Append(string.Format(CultureInfo.InvariantCulture, "{0} - Estimated Input Level", eilptch)).Append(",");

                    unparsedCsv.Append(_EstimatedInputLevel[eilptch]).Append(",");
                }
            }

            
            // The header line is finished and written before the data row, so in a new file it
            // comes first.
            if (logDataParsing && unparsedCsv != null)
            {
                int x = 0;
                foreach (var dblvalue in rawRealTimeData)
                {
                    if (unparsedCsvHeaders != null)
                        unparsedCsvHeaders.Append(string.Format(CultureInfo.InvariantCulture, "{0} - Raw Data After Parse", x)).Append(",");

                    unparsedCsv.Append(dblvalue).Append(",");
                    x++;
                }

                if (unparsedCsvHeaders != null)
                    unparsedCsvHeaders.Append(System.Environment.NewLine);

                unparsedCsv.Append(System.Environment.NewLine);

                if (unparsedCsvHeaders != null)
                    WriteStringBuilder(unparsedCsvHeaders);

                WriteStringBuilder(unparsedCsv);

            }
        }

        /// <summary>
        /// Writes the text as UTF-8 and flushes at once, so each row reaches disk without the
        /// stream being closed. It does nothing when the file isn't open, so rows built while the
        /// folder is missing are dropped.
        /// </summary>
        protected void WriteStringBuilder(StringBuilder sb)
        {

            if (sb != null && _fs != null)
            {
                var bytesToWrite = Encoding.UTF8.GetBytes(sb.ToString());
                _fs.Write(bytesToWrite, 0, bytesToWrite.Length);
                _fs.Flush();
            }
        }

        /// <summary>
        /// The caller's arrays become this instance's arrays with no copy, so later changes the
        /// caller makes show through the properties. This constructor does no length checks and no
        /// logging.
        /// </summary>
        public TatraRealTimeData(double[] bandLevels, double[] estimatedInputLevels, double inputLevel, bool[] isExpansionActive, double[] expansionGainPerChannel,
            double directionalityWeighting, double[] adaptationGainPerChannel, double[] gainPerChannel, bool isOwnSpeechDetected, bool isWindNoiseDetected, bool isMachineNoiseDetected,
            bool isSpeechInNoiseDetected, bool isSpeechDetected, bool isNoiseOnlyDetected, bool isOtherNoiseDetected, bool isQuietDetected)
        {
            _BandLevels = bandLevels;
            _EstimatedInputLevel =estimatedInputLevels;
            _InputLevelInDbSpl = inputLevel;
            _IsExpansionActive = isExpansionActive;
            _ExpansionGainPerChannel =   expansionGainPerChannel;
            _DirectionalityWeighting = directionalityWeighting;
            _IsOwnSpeechDetected = isOwnSpeechDetected;
            _IsWindNoiseDetected = isWindNoiseDetected;
            _IsMachineNoiseDetected = isMachineNoiseDetected;
            _IsSpeechInNoiseDetected = isSpeechInNoiseDetected;
            _IsOtherNoiseDetected = isOtherNoiseDetected;
            _IsSpeechDetected = isSpeechDetected;
            _IsNoiseOnlyDetected = isNoiseOnlyDetected;
            _IsQuietDetected = isQuietDetected;
            _AdaptationGainPerChannel = adaptationGainPerChannel;
            _GainPerChannel = gainPerChannel;
        }

        /// <summary>
        /// The fields are protected so derived types can set them. The properties return the stored
        /// arrays themselves, so callers can change elements in place.
        /// </summary>
        protected double[] _BandLevels;
        public double[] BandLevels
        {
            get
            {
                return _BandLevels;
            }
        }

        protected double _InputLevelInDbSpl;
        public double InputLevelInDbSpl
        {
            get
            {
                return _InputLevelInDbSpl;
            }
        }

        protected bool[] _IsExpansionActive;
        public bool[] IsExpansionActive
        {
            get
            {
                return _IsExpansionActive;
            }
        } 

        protected double[] _ExpansionGainPerChannel;
        public double[] ExpansionGainPerChannel
        {
            get
            {
                return _ExpansionGainPerChannel;
            }
        }


        protected double _DirectionalityWeighting;
        /// <summary>
        /// Virtual, so a derived type can report a different weighting.
        /// </summary>
        public virtual double DirectionalityWeighting
        {
            get
            {
                return _DirectionalityWeighting;
            }
        }

        protected bool _IsOwnSpeechDetected;
        public bool IsOwnSpeechDetected
        {
            get
            {
                return _IsOwnSpeechDetected;
            }
        }

        protected bool _IsWindNoiseDetected;
        public bool IsWindNoiseDetected
        {
            get
            {
                return _IsWindNoiseDetected;
            }
        }

        protected bool _IsMachineNoiseDetected;
        public bool IsMachineNoiseDetected
        {
            get
            {
                return _IsMachineNoiseDetected;
            }
        }

        protected bool _IsOtherNoiseDetected;
        public bool IsOtherNoiseDetected
        {
            get
            {
                return _IsOtherNoiseDetected;
            }
        }

        protected double[] _AdaptationGainPerChannel;
        public double[] AdaptationGainPerChannel
        {
            get
            {
                return _AdaptationGainPerChannel;
            }
        }

        protected double[] _GainPerChannel;
        public double[] GainPerChannel
        {
            get
            {
                return _GainPerChannel;
            }
        }

        protected double[] _EstimatedInputLevel;
        public double[] EstimatedInputLevel
        {
            get
            {
                return _EstimatedInputLevel;
            }
        }

        protected bool _IsSpeechInNoiseDetected;
        public bool IsSpeechInNoiseDetected
        {
            get
            {
                return _IsSpeechInNoiseDetected;
            }
        }

        protected bool _IsSpeechDetected;
        public bool IsSpeechDetected
        {
            get
            {
                return _IsSpeechDetected;
            }
        }

        protected bool _IsNoiseOnlyDetected;
        public bool IsNoiseOnlyDetected
        {
            get
            {
                return _IsNoiseOnlyDetected;
            }
        }

        protected bool _IsQuietDetected;
        /// <summary>
        /// Explicit interface implementation: it can only be read through an ITatraRealTimeData
        /// reference, not through a TatraRealTimeData variable.
        /// </summary>
        bool ITatraRealTimeData.IsQuietDetected
        {
            get
            {
                return _IsQuietDetected;
            }
        }
    }
}
