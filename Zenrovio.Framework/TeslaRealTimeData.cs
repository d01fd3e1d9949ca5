/*
 * Splits a raw array of at least 122 doubles into 24-channel band levels, expansion flags,
 * adaptation gains, channel gains and estimated input levels, plus an input level and a bitmask of
 * environment flags. The parsing constructor always builds a CSV header and a data row and hands
 * both to LogIfAppropriate. That method writes them only when the "TeslaRealTimeDataLogDirectory"
 * app setting has a value. The log path is static, so one file per process receives every row, and
 * the header is written only when that file is first chosen.
 */
using System;
using System.Linq;
using System.Text;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace Zenrovio.Framework
{
    public class TeslaRealTimeData : ITeslaRealTimeData
    {
        /// <summary>
        /// With 24 channels the blocks sit back to back: bands at 0–23, expansion at 24–47,
        /// adaptation at 48–71, gains at 72–95 and estimated input at 96–119. The input level is at
        /// 120 and the environment status at 121.
        /// </summary>
        private const int _channelCount = 24;
        private readonly double _inputLevelIndBSPL;
        private readonly double[] _bandLevels;
        private readonly bool[] _isExpansionActive;
        private readonly double[] _adaptationGainPerChannel;
        private readonly double[] _gainPerChannel;
        private readonly double[] _estimatedInputLevel;
        private readonly bool _isQuietDetected;
        private readonly bool _isSpeechInNoiseDetected;
        private readonly bool _isSpeechDetected;
        private readonly bool _isNoiseOnlyDetected;
        private readonly bool _isWindNoiseDetected;
        private readonly bool _isMachineNoiseDetected;
        private readonly bool _isMusicDetected;
        /// <summary>
        /// Set on the first logged row and reused for the rest of the process; it stays null while
        /// logging is off.
        /// </summary>
        private static string _logFilePath;

        #region ITatraRealTimeData Implementation

        public bool IsQuietDetected
        {
            get { return _isQuietDetected; }
        }

        public bool IsSpeechInNoiseDetected
        {
            get { return _isSpeechInNoiseDetected; }
        }

        public bool IsSpeechDetected
        {
            get { return _isSpeechDetected; }
        }

        public bool IsNoiseOnlyDetected
        {
            get { return _isNoiseOnlyDetected; }
        }

        #endregion

        #region ITeslaRealTimeData Implementation

        public double[] EstimatedInputLevel
        {
            get { return _estimatedInputLevel; }
        }

        #endregion

        #region IRealTimeData_v3 Implementation

        public double[] BandLevels
        {
            get { return _bandLevels; }
        }

        public double InputLevelInDbSpl
        {
            get { return _inputLevelIndBSPL; }
        }

        public bool[] IsExpansionActive
        {
            get { return _isExpansionActive; }
        }

        #endregion

        #region IRealTimeData_v2 Implementation

        public double[] ExpansionGainPerChannel
        {
            // Reading this throws NotSupportedException, as does DirectionalityWeighting, so code
            // reading through the shared interfaces must not touch them for this type.
            get { throw new NotSupportedException(); }
        }

        public double DirectionalityWeighting
        {
            get { throw new NotSupportedException(); }
        }

        public bool IsOwnSpeechDetected
        {
            // Always false; the raw layout has no own-speech value.
            get { return false; }
        }

        public bool IsWindNoiseDetected
        {
            get { return _isWindNoiseDetected; }
        }

        public bool IsMachineNoiseDetected
        {
            get { return _isMachineNoiseDetected; }
        }

        public bool IsOtherNoiseDetected
        {
            get { return IsSpeechInNoiseDetected; }
        }

        #endregion

        #region IRealTimeData Implementation

        public double[] AdaptationGainPerChannel
        {
            get { return _adaptationGainPerChannel; }
        }

        public double[] GainPerChannel
        {
            get { return _gainPerChannel; }
        }

        #endregion

        public bool IsMusicDetected
        {
            get {return _isMusicDetected;}
        } 

        public TeslaRealTimeData(double[] rawRealTimeData)
        {
            // Values past index 121 are not parsed, but they are still logged as raw columns.
            if (rawRealTimeData.Length < 122)
            {
                throw new Exception("Expected array length of at least 122 for TeslaRealTimeData constructor.");
            }
            var headers = new StringBuilder().Append("Time,");
            // The time column uses the default ToString of the UTC time, so its format follows the
            // current culture.
            var rawData = new StringBuilder().Append(DateTime.Now.ToUniversalTime()).Append(",");
            for (int i = 0; i < rawRealTimeData.Length; i++)
            {
                headers.Append(i).Append(" - Unparsed Raw,");
                rawData.Append(rawRealTimeData[i]).Append(",");
            }


            // Current Hearing Aid Input Levels in dB SPL
            _bandLevels = new double[_channelCount];
            for (int i = 0; i < _channelCount; i++)
            {
                headers.Append(i).Append(" - Band Level,");
                _bandLevels[i] = rawRealTimeData[i];
            }
            // Each block's header loop and String.Join both cover 24 entries, so the header and
            // data columns stay aligned. Booleans are written as True or False.
            rawData.Append(String.Join(",", _bandLevels)).Append(",");


            // Current Hearing Aid Expansion Activity
            _isExpansionActive = new bool[_channelCount];
            for (int i = 0; i < _channelCount; i++)
            {
                headers.Append(i).Append(" - Is Expansion Active,");
                // Only an exact 1.0 counts as active.
                _isExpansionActive[i] = (rawRealTimeData[_channelCount + i] == 1);
            }
            rawData.Append(String.Join(",", _isExpansionActive)).Append(",");


            // Channel Specific Adaptation Gains
            _adaptationGainPerChannel = new double[_channelCount];
            for (int i = 0; i < _channelCount; i++)
            {
                headers.Append(i).Append(" - Adaptation Gain Per Channel,");
                _adaptationGainPerChannel[i] = rawRealTimeData[48 + i];
            }
            rawData.Append(String.Join(",", _adaptationGainPerChannel)).Append(",");


            // Channel Specific Gains (sum to get broadband gain)
            _gainPerChannel = new double[_channelCount];
            for (int i = 0; i < _channelCount; i++)
            {
                headers.Append(i).Append(" - Gain Per Channel,");
                _gainPerChannel[i] = rawRealTimeData[72 + i];
            }
            rawData.Append(String.Join(",", _gainPerChannel)).Append(",");


            // Real Time Input Level
            _estimatedInputLevel = new double[_channelCount];
            for (int i = 0; i < _channelCount; i++)
            {
                headers.Append(i).Append(" - Estimated Input Level,");
                _estimatedInputLevel[i] = rawRealTimeData[96 + i];
            }
            rawData.Append(String.Join(",", _estimatedInputLevel)).Append(",");


            // Real Time Environment
            headers.Append("Input Level In dB SPL,");
            _inputLevelIndBSPL = rawRealTimeData[120];
            rawData.Append(_inputLevelIndBSPL).Append(",");

            const int envStatusIndex = 121;
            headers.Append("Environment Adaptation Status,");
            // The cast drops any fraction before the bits are tested. For example, 72.0 becomes 72
            // = 0x48, which sets quiet (0x40) and speech (0x08) together, so several environment
            // flags can be true at once.
            int envStatus = (int)rawRealTimeData[envStatusIndex];
            rawData.Append(envStatus).Append(",");
            _isQuietDetected = (envStatus & 0x40) > 0;
            _isSpeechInNoiseDetected = (envStatus & 0x10) > 0;
            _isSpeechDetected = (envStatus & 0x08) > 0;
            _isNoiseOnlyDetected = (envStatus & 0x20) > 0;
            _isWindNoiseDetected = (envStatus & 0x01) > 0;
            _isMachineNoiseDetected = (envStatus & 0x02) > 0;
            _isMusicDetected = (envStatus & 0x04) > 0;
            // Called on every parse; when logging is off the built strings are simply discarded.
            LogIfAppropriate(headers.ToString(), rawData.ToString());
        }

        /// <summary>
        /// Stores the caller's arrays as they are, with no copying, checks or logging.
        /// </summary>
        public TeslaRealTimeData(double[] estimatedInputLevel, double[] bandLevels, double[] adaptationGainPerChannel, double[] gainPerChannel, bool[] isExpansionActive, double inputLevelIndBSPL,
            bool isQuietDetected, bool isSpeechInNoiseDetected, bool isSpeechDetected, bool isNoiseOnlyDetected, bool isWindNoiseDetected, bool isMachineNoiseDetected, bool isMusicDetected)
        {
            _estimatedInputLevel = estimatedInputLevel;
            _bandLevels = bandLevels;
            _adaptationGainPerChannel = adaptationGainPerChannel;
            _gainPerChannel = gainPerChannel;
            _isExpansionActive = isExpansionActive;

            _inputLevelIndBSPL = inputLevelIndBSPL;
            _isQuietDetected = isQuietDetected;
            _isSpeechInNoiseDetected = isSpeechInNoiseDetected;
            _isSpeechDetected = isSpeechDetected;
            _isNoiseOnlyDetected = isNoiseOnlyDetected;
            _isWindNoiseDetected = isWindNoiseDetected;
            _isMachineNoiseDetected = isMachineNoiseDetected;
            _isMusicDetected = isMusicDetected;
        }

        /// <summary>
        /// Looks up the folder on every call, and an empty or missing setting skips all file work.
        /// Each row is appended to the file as its own line.
        /// </summary>
        private void LogIfAppropriate(string columnHeaders, string data)
        {
            // Get path from config
            var folderPath = ConfigurationManager.AppSettings["TeslaRealTimeDataLogDirectory"];
            if (!string.IsNullOrEmpty(folderPath))
            {
                // The file name is chosen once per process. The folder is created if needed,
                // existing TeslaRTDData<N>.csv files are scanned, and the new file gets the
                // highest N plus 1, or 0 when none match. For example, files 0 and 3 give
                // TeslaRTDData4.csv.
                if (string.IsNullOrEmpty(_logFilePath))
                {
                    // we haven't assigned the log directory yet
                    Directory.CreateDirectory(folderPath);
                    var maxVersion = 0;
                    const string fileExtension = "csv";
                    var pattern = string.Format(CultureInfo.InvariantCulture, "{0}(?<FileVersion>\\d+).{1}",
                        Regex.Escape(Path.Combine(folderPath, "TeslaRTDData")), fileExtension);

                    // EnumerateFiles returns full paths, which is why the pattern is built from
                    // the escaped combined path rather than from the bare file name.
                    var matchResults = (from file in Directory.EnumerateFiles(folderPath, "TeslaRTDData*." + fileExtension)
                                        let result = Regex.Match(file, pattern)
                                        select result).ToList();
                                        
                    // Max would throw on an empty sequence, so it runs only when at least one name
                    // matched.
                    if (matchResults.Count(result => result.Success) > 0)
                    {
                        maxVersion = matchResults.Where(result => result.Success)
                            .Max(result => int.Parse(result.Groups["FileVersion"].Value, CultureInfo.InvariantCulture)) + 1;
                        
                    }

                        _logFilePath = Path.Combine(folderPath, "TeslaRTDData" + maxVersion + "." + fileExtension);

                        // The header line is written only here, once, right after the file name is
                        // chosen.
                        File.AppendAllLines(_logFilePath, new[] { columnHeaders });

                }

                // add realtime data row
                File.AppendAllLines(_logFilePath, new[] { data });
            }
        }
    }
}
