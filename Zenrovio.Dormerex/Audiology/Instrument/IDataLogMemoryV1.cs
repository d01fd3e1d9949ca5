/*
 * Version 1 per-memory data log view. It adds memory type, volume control position with a validity
 * flag, and average input level. It also holds input level percentages in display and firmware
 * buckets, directional and noise percentages, per-channel gain reductions for several sound
 * classes, expansion and environment percentages, and the environment when the log was read. The
 * two recommendation flags are the only settable members, so applied gain recommendations are
 * marked on the memory itself.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Represents a single memory's data log information. These are retrieved by enumerating a data log 
    /// until the list is exhausted.
    /// </summary>
    public interface IDataLogMemoryV1 : IDataLogMemory
    {
        MemoryType MemoryType { get; }

        int VolumeControlPosition { get; }

        bool IsVolumeControlPositionValid { get; }

        double AverageInputLevel { get; }

        DisplayInputLevelDoubleCollection InputLevelPercentage { get; }

        FirmwareInputLevelDoubleCollection FirmwareInputLevelPercentage { get; }

        double OmniDirectionalPercentage { get; }

        double DirectionalPercentage { get; }

        double NoiseManagementPercentage { get; }

        double[] NoiseManagementGainReductionPerChannel { get; }

        double[] NoiseOnlyGainReductionPerChannel { get; }

        double[] WindNoiseGainReductionPerChannel { get; }

        double[] MachineNoiseGainReductionPerChannel { get; }

        double[] QuietGainReductionPerChannel { get; }

        double ExpansionPercentage { get; }

        EnvironmentTypeDoubleCollection EnvironmentPercentage { get; }

        bool IncreaseGainRecommendationHasBeenApplied { get; set; }
        bool DecreaseGainRecommendationHasBeenApplied { get; set; }

        MemoryEnvironment MemoryEnvironmentWhenDataLogWasRead { get; }
    }
}
