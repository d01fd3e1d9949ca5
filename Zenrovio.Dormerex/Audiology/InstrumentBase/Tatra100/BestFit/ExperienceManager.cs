namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.BestFit
{
    /// <summary>
    /// Positions of the ExperienceManagerLevel adjustment that the best fit sets or keeps. Tatra
    /// firmware with the new-ear migration option (HINTMigrationExperienceLevel) puts that option
    /// first, which moves None up by one.
    /// </summary>
    public enum ExperienceManager
    {
        None = 0,
        Migration = 4,
        Migration_Toledo = 0,
        None_Toledo = 1,
    }
}
