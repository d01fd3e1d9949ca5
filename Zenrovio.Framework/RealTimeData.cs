/*
 * Turns a flat array of doubles from a device into typed, read-only real-time values: band levels,
 * input level, per-channel expansion, adaptation and gain arrays, and detector flags. RealTimeData
 * reads each value from a fixed slot, treats a flag as set only when its slot equals exactly 1.0,
 * and derives the other-noise flag from the rest. TatraRealTimeData_v2 hands the same array to its
 * base class first, then reads FBC, signal-to-noise and voice-activity slots from index 83 onward.
 * When a log directory is configured, it also writes a comma-separated row of raw and parsed
 * values. TatraRealTimeData_v3 parses the same way but refuses to report directionality, and every
 * class also has a constructor that stores already parsed values as given.
 */
using System;
using System.Globalization;
using System.Text;

namespace Zenrovio.Framework
{
    /// <summary>
    /// Snapshot of one real-time reading; fields are set only in constructors (here or by
    /// subclasses, which assign the protected fields directly) and are exposed through get-only
    /// properties.
    /// </summary>
    public class RealTimeData : IRealTimeData
    {
        // Indexes into the raw real time data array.
        protected const int NUM_BANDS = 12;
        /// <summary>
        /// Band arrays hold 12 entries and per-channel arrays hold 8; the start indexes below are
        /// spaced by exactly these counts.
        /// </summary>
        protected const int NUM_CHANNELS = 8;

        /// <summary>
        /// Raw array layout: band levels 0-11, input level 12, expansion flags 13-20,
        /// directionality 21, own speech 22, wind 23, machine 24, adaptation gains 25-32, channel
        /// gains 33-40.
        /// </summary>
        protected const int FIRST_BAND_LEVEL_INDEX = 0;
        protected const int INPUT_LEVEL_INDEX = 12;
        protected const int FIRST_EXPANSION_INDEX = 13;
        protected const int DIRECTIONALITY_INDEX = 21;
        protected const int OWN_SPEECH_INDEX = 22;
        protected const int WIND_NOISE_INDEX = 23;
        protected const int MACHINE_NOISE_INDEX = 24;
        protected const int FIRST_ADAPTATION_GAIN_INDEX = 25;
        protected const int FIRST_CHANNEL_GAIN_INDEX = 33;

        // Real time data containers.
        protected double[] _BandLevels;
        protected double _InputLevelInDbSpl;
        protected bool[] _IsExpansionActive;
        protected double[] _ExpansionGainPerChannel;
        protected double _DirectionalityWeighting;
        protected bool _IsOwnSpeechDetected;
        protected bool _IsWindNoiseDetected;
        protected bool _IsMachineNoiseDetected;
        /// <summary>
        /// Not read from the array: the raw-array constructor derives it from the three detector
        /// flags and the adaptation gains, while the other constructor takes it as passed.
        /// </summary>
        protected bool _IsOtherNoiseDetected;
        protected double[] _AdaptationGainPerChannel;
        protected double[] _GainPerChannel;

        // These values should all be indexes into an array of length Zenrovio.Framework.RealTimeData.NUM_CHANNELS which
        // represents the entire range of channels on the device. It may not line up with the channel indexes used by
        // the GUI which may only represent a subset of the entire range of channels on the device.

        public RealTimeData(double[] rawRealTimeData)
        {
            // A null array fails here with NullReferenceException before any field is set.
            if (rawRealTimeData.Length < 40)
            {
                // Throws a plain Exception rather than an argument exception type, so callers
                // filtering by type must catch Exception itself.
                throw new Exception("Expected array length of at least 40 for RealTimeData constructor.");
            }

            // Retrieve relevant data from the raw real time data array.

            // Single value data.
            _BandLevels = new double[RealTimeData.NUM_BANDS];

            // Copies slots 0 through 11 one-to-one into bands 0 through 11, because
            // FIRST_BAND_LEVEL_INDEX is 0.
            for (int i = 0; i < RealTimeData.NUM_BANDS; i++)
            {
                // Level data. Only bands 1 through 12 are used by the GUI.
                _BandLevels[i] = rawRealTimeData[i + RealTimeData.FIRST_BAND_LEVEL_INDEX];
            }

            _InputLevelInDbSpl = rawRealTimeData[RealTimeData.INPUT_LEVEL_INDEX];

            _IsExpansionActive = new bool[RealTimeData.NUM_CHANNELS];
            // Channel i reads slot 13 + i; the flag is true only for exactly 1.0, so 0.0, 2.0 or
            // 0.999 all give false.
            for (int i = 0; i < RealTimeData.NUM_CHANNELS; i++)
            {
                // Expansion data.
                _IsExpansionActive[i] = (rawRealTimeData[i + RealTimeData.FIRST_EXPANSION_INDEX] == 1.0);
            }

            _ExpansionGainPerChannel = new double[RealTimeData.NUM_CHANNELS];
            for (int i = 0; i < RealTimeData.NUM_CHANNELS; i++)
            {
                _ExpansionGainPerChannel[i] = IsExpansionActive[i] ? 0.0 : 0.0;
            }

            _DirectionalityWeighting = rawRealTimeData[RealTimeData.DIRECTIONALITY_INDEX];

            // Becomes true when any channel's adaptation gain is below -2.0; it is used only to
            // derive the other-noise flag and is not stored.
            bool isAdapting = false;
            _AdaptationGainPerChannel = new double[RealTimeData.NUM_CHANNELS];
            for (int i = 0; i < RealTimeData.NUM_CHANNELS; i++)
            {
                // Channel i reads slot 25 + i, so channels 0-7 cover slots 25-32.
                _AdaptationGainPerChannel[i] = rawRealTimeData[i + RealTimeData.FIRST_ADAPTATION_GAIN_INDEX];
                // The test is strictly below, so a gain of exactly -2.0 does not count. For gains
                // 0, -1.5, -2.5 the flag turns on at the third channel; after that, !isAdapting
                // skips only the test, and the loop still copies every gain.
                if (!isAdapting && _AdaptationGainPerChannel[i] < -2.0)
                {
                    isAdapting = true;
                }
            }

            // Own speech, wind and machine noise come from slots 22, 23 and 24 under the same
            // exact-1.0 rule.
            _IsOwnSpeechDetected = (rawRealTimeData[RealTimeData.OWN_SPEECH_INDEX] == 1.0);
            _IsWindNoiseDetected = (rawRealTimeData[RealTimeData.WIND_NOISE_INDEX] == 1.0);
            // These three flags must be set before the derived other-noise flag that follows. That
            // flag is true only when none of them is set and some adaptation gain is below -2.0:
            // wind detected makes it false whatever the gains, and all flags clear with every gain
            // at -1.0 also gives false.
            _IsMachineNoiseDetected = (rawRealTimeData[RealTimeData.MACHINE_NOISE_INDEX] == 1.0);

            // Derived data. 
            _IsOtherNoiseDetected = !_IsOwnSpeechDetected && !_IsWindNoiseDetected && !_IsMachineNoiseDetected && isAdapting;

            // Channel i reads slot 33 + i, so the eight gains come from slots 33-40.
            _GainPerChannel = new double[RealTimeData.NUM_CHANNELS];
            for (int i = 0; i < RealTimeData.NUM_CHANNELS; i++)
            {
                _GainPerChannel[i] = rawRealTimeData[i + RealTimeData.FIRST_CHANNEL_GAIN_INDEX];
            }
        }

        /// <summary>
        /// Builds a snapshot from already parsed values with no null or length checks. Arrays are
        /// stored by reference, so later changes the caller makes to them show through the
        /// properties, and the other-noise flag is kept as passed instead of derived.
        /// </summary>
        public RealTimeData(double[] bandLevels,
            double inputLevel,
            bool[] isExpansionActive,
            double[] expansionGainPerChannel,
            double directionalityWeighting,
            bool isOwnSpeechDetected,
            bool isWindNoiseDetected,
            bool isMachineNoiseDetected,
            bool isOtherNoiseDetected,
            double[] adaptationGainPerChannel,
            double[] gainPerChannel)
        {
            _BandLevels = bandLevels;
            _InputLevelInDbSpl = inputLevel;
            _IsExpansionActive = isExpansionActive;
            _ExpansionGainPerChannel = expansionGainPerChannel;
            _DirectionalityWeighting = directionalityWeighting;
            _IsOwnSpeechDetected = isOwnSpeechDetected;
            _IsWindNoiseDetected = isWindNoiseDetected;
            _IsMachineNoiseDetected = isMachineNoiseDetected;
            _IsOtherNoiseDetected = isOtherNoiseDetected;
            _AdaptationGainPerChannel = adaptationGainPerChannel;
            _GainPerChannel = gainPerChannel;
        }

        /// <summary>
        /// Array properties return the stored arrays themselves, not copies, so a caller writing
        /// into one changes this snapshot for every other reader.
        /// </summary>
        public double[] BandLevels
        {
            get
            {
                return _BandLevels;
            }
        }

        public double InputLevelInDbSpl
        {
            get
            {
                return _InputLevelInDbSpl;
            }
        }

        public bool[] IsExpansionActive
        {
            get
            {
                return _IsExpansionActive;
            }
        }

        public double[] ExpansionGainPerChannel
        {
            get
            {
                return _ExpansionGainPerChannel;
            }
        }

        public double DirectionalityWeighting
        {
            get
            {
                return _DirectionalityWeighting;
            }
        }

        public bool IsOwnSpeechDetected
        {
            get
            {
                return _IsOwnSpeechDetected;
            }
        }

        public bool IsWindNoiseDetected
        {
            get
            {
                return _IsWindNoiseDetected;
            }
        }

        public bool IsMachineNoiseDetected
        {
            get
            {
                return _IsMachineNoiseDetected;
            }
        }

        /// <summary>
        /// Value fixed at construction: derived from the detector flags and adaptation gains in the
        /// raw-array constructor, or taken as passed in the other one.
        /// </summary>
        public bool IsOtherNoiseDetected
        {
            get
            {
                return _IsOtherNoiseDetected;
            }
        }

        public double[] AdaptationGainPerChannel
        {
            get
            {
                return _AdaptationGainPerChannel;
            }
        }

        public double[] GainPerChannel
        {
            get
            {
                return _GainPerChannel;
            }
        }
    }

    /// <summary>
    /// Extends the parsing with FBC detector, FBC false-alarm, whoop attenuation, signal-to-noise
    /// and voice-activity values read from slots 83 to 137, optionally logging each parse as a CSV
    /// row.
    /// </summary>
    public class TatraRealTimeData_v2 : TatraRealTimeData, ITatraRealTimeData_v2
    {
        // Indexes into the raw real time data array.
        protected const int FBC_NUM_CHANNELS = 12;
        /// <summary>
        /// FBC arrays hold 12 entries and the voice-activity array 3; the signal-to-noise array is
        /// sized by a literal 16 instead of a constant.
        /// </summary>
        protected const int FBC_VAD_NUM_CHANNELS = 3;

        /// <summary>
        /// Layout: FBC detector status 83-94, false-alarm status 95-106, whoop attenuation 107-118,
        /// signal-to-noise 119-134, voice activity 135-137.
        /// </summary>
        protected const int FIRST_FBC_DETECTOR_STATUS_INDEX = 83;
        protected const int FIRST_FBC_FALSE_ALARM_DETECTOR_STATUS_INDEX = 95;
        protected const int FIRST_FBC_WHOOP_MANAGEMENT_GAIN_ATTENUATION_INDEX = 107;
        protected const int FIRST_SIGNAL_TO_NOISE_RATIO_INDEX = 119;
        protected const int FIRST_VOICE_ACTIVITY_DETECTOR_RESULT_INDEX = 135;

        // Real time data containers.
        protected bool[] _FBCDetectorStatus;
        protected bool[] _FBCFalseAlarmDetectorStatus;
        protected double[] _FBCWhoopManagementGainAttenuation;
        protected double[] _SignalToNoiseRatio;
        protected double[] _VoiceActivityDetectorResult;

        /// <summary>
        /// base(rawRealTimeData) runs first, so the base class parses and checks the array before
        /// the length test here is reached.
        /// </summary>
        public TatraRealTimeData_v2(double[] rawRealTimeData)
            : base(rawRealTimeData)
        {
            // 135 + 3 = 138 is the smallest length that still contains the last voice-activity
            // slot, 137.
            if (rawRealTimeData.Length < FIRST_VOICE_ACTIVITY_DETECTOR_RESULT_INDEX + FBC_VAD_NUM_CHANNELS)
            {
                throw new Exception("Expected array length of at least " +
                    (FIRST_VOICE_ACTIVITY_DETECTOR_RESULT_INDEX + FBC_VAD_NUM_CHANNELS) +
                    " for TatraRealTimeData_v2 constructor.");
            }

            StringBuilder debugStringBuilder = null;
            StringBuilder debugHeaderStringBuilder = null;

            String dir = String.Empty;
            bool isDebugMode = false;

            // A non-empty configuration value both turns logging on and names the directory; null
            // or empty leaves isDebugMode false and skips all string building below.
            dir = ConfigurationManagerProxy.GetConfigurationValue("TatraRealTimeDataLogDirectory");
            isDebugMode = !String.IsNullOrEmpty(dir);

            if (isDebugMode)
            {
                // The header row is built only when OpenLogFile returns true; the data row is
                // built in debug mode either way, so the header builder must be null-checked at
                // every append.
                if (OpenLogFile(dir))
                {
                    debugHeaderStringBuilder = new StringBuilder(7000);
                    debugHeaderStringBuilder.Append("Time").Append(",");
                }

                debugStringBuilder = new StringBuilder(2500);
                // Each data row starts with the current time converted to UTC and formatted with
                // the invariant culture, under the header's Time column.
                debugStringBuilder.Append(DateTime.Now.ToUniversalTime().ToString(CultureInfo.InvariantCulture)).Append(",");
                int counter = 0;
                // First block of columns: every raw value in array order, labelled "n - Unparsed
                // Raw" in the header, where n is the position in the array.
                foreach (double value in rawRealTimeData)
                {
                    if (debugHeaderStringBuilder != null)
                    {
                        debugHeaderStringBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0} - Unparsed Raw", counter)).Append(",");
                    }
                    debugStringBuilder.Append(value).Append(",");
                    counter++;
                }
            }

            // Each parsed block below appends one header label and one data value per entry, in
            // the same order as the parse, which keeps header and data columns aligned.
            _FBCDetectorStatus = new bool[FBC_NUM_CHANNELS];
            for (int i = 0; i < FBC_NUM_CHANNELS; i++)
            {
                // Level data.
                _FBCDetectorStatus[i] = (rawRealTimeData[i + FIRST_FBC_DETECTOR_STATUS_INDEX] == 1.0);
                if (isDebugMode)
                {
                    if (debugHeaderStringBuilder != null)
                    {
                        debugHeaderStringBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0} - FBCDetectorStatus", i)).Append(",");
                    }
                    debugStringBuilder.Append(_FBCDetectorStatus[i]).Append(",");
                }
            }

            // Same exact-1.0 rule as the detector status, reading slots 95 to 106.
            _FBCFalseAlarmDetectorStatus = new bool[FBC_NUM_CHANNELS];
            for (int i = 0; i < FBC_NUM_CHANNELS; i++)
            {
                // Level data.
                _FBCFalseAlarmDetectorStatus[i] = (rawRealTimeData[i + FIRST_FBC_FALSE_ALARM_DETECTOR_STATUS_INDEX] == 1.0);
                if (isDebugMode)
                {
                    if (debugHeaderStringBuilder != null)
                    {
                        debugHeaderStringBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0} - FBC_FalseAlarmDetectorStatus", i)).Append(",");
                    }
                    debugStringBuilder.Append(_FBCFalseAlarmDetectorStatus[i]).Append(",");
                }
            }

            // Copied as plain doubles from slots 107 to 118, with no conversion.
            _FBCWhoopManagementGainAttenuation = new double[FBC_NUM_CHANNELS];
            for (int i = 0; i < FBC_NUM_CHANNELS; i++)
            {
                // Level data.
                _FBCWhoopManagementGainAttenuation[i] = rawRealTimeData[i + FIRST_FBC_WHOOP_MANAGEMENT_GAIN_ATTENUATION_INDEX];
                if (isDebugMode)
                {
                    if (debugHeaderStringBuilder != null)
                    {
                        debugHeaderStringBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0} - FBCWhoopManagementGainAttenuation", i)).Append(",");
                    }
                    debugStringBuilder.Append(_FBCWhoopManagementGainAttenuation[i]).Append(",");
                }
            }

            // Sixteen entries from slots 119 to 134, ending just before the voice-activity block.
            _SignalToNoiseRatio = new double[16];
            for (int i = 0; i < 16; i++)
            {
                // Level data.
                _SignalToNoiseRatio[i] = rawRealTimeData[i + FIRST_SIGNAL_TO_NOISE_RATIO_INDEX];
                if (isDebugMode)
                {
                    if (debugHeaderStringBuilder != null)
                    {
                        debugHeaderStringBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0} - Signal to Noice Ratio Per Channel", i)).Append(",");
                    }
                    debugStringBuilder.Append(_SignalToNoiseRatio[i]).Append(",");
                }
            }

            // Three values from slots 135 to 137, the last slots the length check above covers.
            _VoiceActivityDetectorResult = new double[FBC_VAD_NUM_CHANNELS];
            for (int i = 0; i < FBC_VAD_NUM_CHANNELS; i++)
            {
                // Level data.
                _VoiceActivityDetectorResult[i] = rawRealTimeData[i + FIRST_VOICE_ACTIVITY_DETECTOR_RESULT_INDEX];
                if (isDebugMode)
                {
                    if (debugHeaderStringBuilder != null)
                    {
                        debugHeaderStringBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0} - Voice Activity Detector per Channel", i)).Append(",");
                    }
                    debugStringBuilder.Append(_VoiceActivityDetectorResult[i]).Append(",");
                }
            }

            // The raw array is appended a second time, labelled "Raw Data After Parse"; the
            // parsing here only reads the array, so both raw blocks hold the same values.
            if (isDebugMode && debugStringBuilder != null)
            {
                int counter = 0;
                foreach (double value in rawRealTimeData)
                {
                    if (debugHeaderStringBuilder != null)
                    {
                        debugHeaderStringBuilder.Append(string.Format(CultureInfo.InvariantCulture, "{0} - Raw Data After Parse", counter)).Append(",");
                    }
                    debugStringBuilder.Append(value).Append(",");
                    counter++;
                }

                // Both rows end with a newline after a trailing comma; the header is written
                // before the data row, so it precedes the data in the log.
                if (debugHeaderStringBuilder != null)
                {
                    debugHeaderStringBuilder.Append(Environment.NewLine);
                }
                debugStringBuilder.Append(Environment.NewLine);

                if (debugHeaderStringBuilder != null)
                {
                    WriteStringBuilder(debugHeaderStringBuilder);
                }
                WriteStringBuilder(debugStringBuilder);
            }
        }

        /// <summary>
        /// Builds from parsed values: the base constructor receives the shared ones, then the same
        /// arguments are assigned again to the inherited fields, and the five arrays added here are
        /// stored by reference without checks.
        /// </summary>
        public TatraRealTimeData_v2(
            double[] bandLevels,
            double[] estimatedInputLevels,
            double inputLevel,
            bool[] isExpansionActive,
            double[] expansionGainPerChannel,
            double directionalityWeighting,
            double[] adaptationGainPerChannel,
            double[] gainPerChannel,
            bool isOwnSpeechDetected,
            bool isWindNoiseDetected,
            bool isMachineNoiseDetected,
            bool isSpeechInNoiseDetected,
            bool isSpeechDetected,
            bool isNoiseOnlyDetected,
            bool isOtherNoiseDetected,
            bool isQuietDetected,
            bool[] fbcDetectorStatus,
            bool[] fbcFalseAlarmDetectorStatus,
            double[] fbcWhoopManagementGainAttenuation,
            double[] signalToNoiseRatio,
            double[] voiceActivityDetectorResult)
            : base(
                bandLevels,
                estimatedInputLevels,
                inputLevel,
                isExpansionActive,
                expansionGainPerChannel,
                directionalityWeighting,
                adaptationGainPerChannel,
                gainPerChannel,
                isOwnSpeechDetected,
                isWindNoiseDetected,
                isMachineNoiseDetected,
                isSpeechInNoiseDetected,
                isSpeechDetected,
                isNoiseOnlyDetected,
                isOtherNoiseDetected,
                isQuietDetected)
        {
            _BandLevels = bandLevels;
            _EstimatedInputLevel = estimatedInputLevels;
            _InputLevelInDbSpl = inputLevel;
            _IsExpansionActive = isExpansionActive;
            _ExpansionGainPerChannel = expansionGainPerChannel;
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
            _FBCDetectorStatus = fbcDetectorStatus;
            _FBCFalseAlarmDetectorStatus = fbcFalseAlarmDetectorStatus;
            _FBCWhoopManagementGainAttenuation = fbcWhoopManagementGainAttenuation;
            _SignalToNoiseRatio = signalToNoiseRatio;
            _VoiceActivityDetectorResult = voiceActivityDetectorResult;
        }

        /// <summary>
        /// Returns the stored array itself; the same holds for the other four array properties
        /// below.
        /// </summary>
        public bool[] FBC_DetectorStatus
        {
            get
            {
                return _FBCDetectorStatus;
            }
        }

        public bool[] FBC_FalseAlarmDetectorStatus
        {
            get
            {
                return _FBCFalseAlarmDetectorStatus;
            }
        }

        public double[] FBC_WhoopManagementGainAttenuation
        {
            get
            {
                return _FBCWhoopManagementGainAttenuation;
            }
        }

        public double[] SignalToNoiseRatio
        {
            get
            {
                return _SignalToNoiseRatio;
            }
        }

        public double[] VoiceActivityDetectorResuts
        {
            get
            {
                return _VoiceActivityDetectorResult;
            }
        }
    }

    /// <summary>
    /// Parses exactly like TatraRealTimeData_v2; the only difference is that reading
    /// DirectionalityWeighting is rejected.
    /// </summary>
    public class TatraRealTimeData_v3 : TatraRealTimeData_v2, ITatraRealTimeData_v2
    {
        public TatraRealTimeData_v3(double[] rawRealTimeData)
            : base(rawRealTimeData)
        {
        }

        /// <summary>
        /// Takes no directionality argument: 0.0 is passed to the base in its place and is never
        /// exposed, because the property below throws.
        /// </summary>
        public TatraRealTimeData_v3(double[] bandLevels,
            double[] estimatedInputLevels,
            double inputLevel,
            bool[] isExpansionActive,
            double[] expansionGainPerChannel,
            double[] adaptationGainPerChannel,
            double[] gainPerChannel,
            bool isOwnSpeechDetected,
            bool isWindNoiseDetected,
            bool isMachineNoiseDetected,
            bool isSpeechInNoiseDetected,
            bool isSpeechDetected,
            bool isNoiseOnlyDetected,
            bool isOtherNoiseDetected,
            bool isQuietDetected,
            bool[] fbcDetectorStatus,
            bool[] fbcFalseAlarmDetectorStatus,
            double[] fbcWhoopManagementGainAttenuation,
            double[] signalToNoiseRatio,
            double[] voiceActivityDetectorResult)
            : base(
            bandLevels,
            estimatedInputLevels,
            inputLevel,
            isExpansionActive,
            expansionGainPerChannel,
            0.0,
            adaptationGainPerChannel,
            gainPerChannel,
            isOwnSpeechDetected,
            isWindNoiseDetected,
            isMachineNoiseDetected,
            isSpeechInNoiseDetected,
            isSpeechDetected,
            isNoiseOnlyDetected,
            isOtherNoiseDetected,
            isQuietDetected,
            fbcDetectorStatus,
            fbcFalseAlarmDetectorStatus,
            fbcWhoopManagementGainAttenuation,
            signalToNoiseRatio,
            voiceActivityDetectorResult)
        {
        }

        public override double DirectionalityWeighting
        {
            get
            {
                // Any read throws NotSupportedException, also when reached through a base-class
                // reference, because the property is an override.
                throw new NotSupportedException("DirectionalityWeighting is not supported");
            }
        }
    }
}
