/*
 * The version 4 log adds streaming time and average daily streaming use, the latter also as
 * formatted text.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IDataLogV4 : IDataLogV2
    {
        string AverageDailyStreamingUsageInHoursPerDayFormattedString { get; }
        TimeSpan AverageDailyStreamingUsageInHoursPerDay { get; }
        TimeSpan AidStreamTime { get; }
    }
}
