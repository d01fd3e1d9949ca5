/*
 * Declares a bit-flag selection of real-time data fields and a chain of read-only data interfaces,
 * each version adding properties to the ones it extends. ITatraRealTimeData builds on
 * IRealTimeData_v3, and two separate interfaces then build on ITatraRealTimeData.
 */
using System;

namespace Zenrovio.Framework
{
    /// <summary>
    /// Each single flag is a distinct power of two, so fields combine with bitwise OR and are
    /// tested with AND.
    /// </summary>
    [Flags]
    public enum RealTimeDataFlags
    {
        BandLevels = 1,
        InputLevelInDbSpl = 2,
        ExpansionPerChannel = 4,
        DirectionalityWeighting = 8,
        EnvironmentDetection = 16,
        AdaptationGainPerChannel = 32,
        GainPerChannel = 64,
        //Aggregations
        FittingRTDFields = BandLevels | InputLevelInDbSpl,
        /// <summary>
        /// Holds every single flag except BandLevels: 2+4+8+16+32+64 = 126.
        /// </summary>
        DemoRoomFields = InputLevelInDbSpl | ExpansionPerChannel | DirectionalityWeighting | EnvironmentDetection | AdaptationGainPerChannel | GainPerChannel,
        /// <summary>
        /// Adds BandLevels to DemoRoomFields: 126 | 1 = 127, with all seven single flags set.
        /// </summary>
        All = DemoRoomFields | BandLevels
    }

    public interface IRealTimeData
    {
        double[] BandLevels { get; }
        double InputLevelInDbSpl { get; }
        bool[] IsExpansionActive { get; }
        double[] ExpansionGainPerChannel { get; }

        double DirectionalityWeighting { get; }

        // General Environment
        bool IsOwnSpeechDetected { get; }
        bool IsWindNoiseDetected { get; }
        bool IsMachineNoiseDetected { get; }
        bool IsOtherNoiseDetected { get; }

        // Adaptivity
        double[] AdaptationGainPerChannel { get; }
        double[] GainPerChannel { get; }
    }

    public interface IRealTimeData_v2 : IRealTimeData
    {
        // Input levels (AGC-O)
        double[] EstimatedInputLevel { get; }
    }

    /// <summary>
    /// Naming IRealTimeData again beside IRealTimeData_v2 adds no members, since IRealTimeData_v2
    /// already extends it.
    /// </summary>
    public interface IRealTimeData_v3 : IRealTimeData_v2, IRealTimeData
    {
        //General Environment
        bool IsSpeechInNoiseDetected { get; }
        bool IsSpeechDetected { get; }
        bool IsNoiseOnlyDetected { get; }
    }

    public interface ITatraRealTimeData : IRealTimeData_v3, IRealTimeData_v2, IRealTimeData
    {
        // Quiet detection
        bool IsQuietDetected { get; }
    }

    public interface ITatraRealTimeData_v2 : ITatraRealTimeData, IRealTimeData_v3, IRealTimeData_v2, IRealTimeData
    {
        bool[] FBC_DetectorStatus { get; }
        bool[] FBC_FalseAlarmDetectorStatus { get; }
        double[] FBC_WhoopManagementGainAttenuation { get; }
        double[] SignalToNoiseRatio { get; }
        double[] VoiceActivityDetectorResuts { get; }
    }

    /// <summary>
    /// Extends ITatraRealTimeData rather than ITatraRealTimeData_v2, so this interface does not
    /// carry the FBC, signal-to-noise or voice activity members.
    /// </summary>
    public interface ITeslaRealTimeData : ITatraRealTimeData, IRealTimeData_v3, IRealTimeData_v2, IRealTimeData
    {
        // Music detection
        bool IsMusicDetected { get; }
    }

}
