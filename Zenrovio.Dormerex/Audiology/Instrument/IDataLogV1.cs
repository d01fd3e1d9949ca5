using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// This interface is the access point to the data log of the instrument. 
    /// Consumers are able to check if the log has a tolerable amount of data, check the date range and get the results of the log per memory.
    /// </summary>
    /// <remarks>
    /// I'm creating this V1 interface because the V1DataLog needs to not get data it doesn't support when accessed
    /// through an IDataLog. This was difficult to do because the infrastructure is coded entirely within virtuals
    /// as is. In every base class *except* the concrete base. For these belligerently designed objects,
    /// consuming V1 and V2 seemed to me to be a lesser evil to modifying them.
    /// </remarks>
    public interface IDataLogV1 : IDataLog
    {
        /// <summary>
        /// Gets/removes a given memory's data log.
        /// </summary>
        /// <param name="memoryType">The memory type of the memory that the data log is requested for.</param>
        /// <returns>The <see cref="IDataLogMemory">Log</see> of the memory. null is returned if the log for the given memory type could not be found.</returns>
        IDataLogMemoryV1 GetDataLogMemory(MemoryType memoryType);

        /// <summary>
        /// Gives one memory's share of use as an integer.
        /// </summary>
        int GetMemoryPercentageValue(MemoryType memoryType);

        bool SufficientDataLogged();

        /// <summary>
        /// This method will recalculate all revalent statistics given the collected data.
        /// Any time a consumer of this interface changes data in the IDataLog, that consumer
        /// needs to call this method.
        /// </summary>
        void RecalculateStatistics();

        //----Built-in: includes a call to (RecalculateStatistics()) if not valid already and its built-in!

        TimeSpan AidActiveTime { get; }
        /// <summary>
        /// These statistics depend on RecalculateStatistics having run after any data change.
        /// </summary>
        TimeSpan TimeSpan { get; }
        DateTime StartDate { get; }
        DateTime EndDate { get; }
        int BatteryCount { get; }
        TimeSpan TimePerBatteryComplete { get; }
        string TimePerBatteryCompleteFormattedString { get; }
        TimeSpan TimePerBatteryRecent { get; }
        string TimePerBatteryRecentFormattedString { get; }
        MemoryTypeDoubleCollection MemoryPercentage { get; }
        TimeSpan AverageDailyUsageInHoursPerDay { get; }
        string AverageDailyUsageInHoursPerDayFormattedString { get; }
        int NumberOfMemories { get; }
        MaxEnvironmentGainAdaptationData MaxEnvironmentGainAdaptationData { get; }

        /// <summary>
        /// Check before using EndDate.
        /// </summary>
        bool EndDateIsValid { get; }
        /// <summary>
        /// Read-only, so the flag is set inside the implementation.
        /// </summary>
        bool ResetDataLogRecommendationHasBeenApplied { get; }
    }
}
