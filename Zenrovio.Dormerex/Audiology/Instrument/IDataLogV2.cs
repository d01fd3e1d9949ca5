/*
 * The version 2 data log adds daily averages of user actions: sweep and tap gestures, and DTMF
 * volume, memory, mute and wake commands. It also adds T2 programming and adjustment counts, plus
 * self-check diagnostics started through T2. All values are doubles, so averaged counts can be
 * fractional.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IDataLogV2 : IDataLogV1
    {
        double AvgDailySweepUpCount { get; }
        double AvgDailySweepDownCount { get; }
        double AvgDailyTapCount { get; }

        double AvgDailyDTMFVolumeUpCount { get; }
        double AvgDailyDTMFVolumeDownCount { get; }
        double AvgDailyDTMFMemoryUpCount { get; }
        double AvgDailyDTMFMemoryDownCount { get; }
        double AvgDailyDTMFMuteUnmuteCount { get; }
        double AvgDailyDTMFWakeCount { get; }  //DTMF & SwPr

        /// <summary>
        /// The T2 members lack the AvgDaily prefix, so their names alone do not say whether they
        /// are totals or averages.
        /// </summary>
        double T2StartProgrammingCount { get; }
        double T2SaveProgrammingCount { get; }
        double T2EndProgrammingCount { get; }
        double T2DiscardChangesCount { get; }
        double T2IncreaseOutputCount { get; }
        double T2DecreaseOutputCount { get; }
        double T2GainIncreaseCount { get; }
        double T2GainDecreaseCount { get; }
        double T2LowFreqDecreaseCount { get; }
        double T2LowFreqIncreaseCount { get; }
        double T2HighFreqDecreaseCount { get; }
        double T2HighFreqIncreaseCount { get; }
        double T2OcclusionControlDecreaseCount { get; }
        double T2OcclusionControlIncreaseCount { get; }

        double T2InitiatedSelfCheckDiagnostics { get; }
    }
}
