namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Represents a single memory's data log information. These are retrieved by enumerating a data log 
    /// until the list is exhausted.
    /// </summary>
    public interface IDataLogMemoryV2 : IDataLogMemoryV1
    {
        /// <summary>
        /// These arrays are per channel, kept apart from V1's gain reduction arrays.
        /// </summary>
        double[] FSMNRNoiseInSpeechInNoiseGainReduction { get; }

        double[] FSMNRSpeechInSpeechInNoiseGainReduction { get; }

        double FSMNRMachineActivePercentage { get; }

        double NonFSMNRMachineActivePercentage { get; }

        double[] FeedbackDetectionHistogram { get; }

        double[] FeedbackFalseAlarmHistogram { get; }

        /// <summary>
        /// Average VC per sound class; check IsEnvironmentVCValid before reading a class's entry.
        /// </summary>
        EnvironmentTypeDoubleCollection AverageVCPositionPerSoundClass { get; }

        bool IsEnvironmentVCValid(EnvironmentType envType);
    }
}
