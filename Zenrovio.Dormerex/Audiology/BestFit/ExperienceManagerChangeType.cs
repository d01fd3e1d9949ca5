namespace Zenrovio.Dormerex.Audiology.BestFit
{
    /// <summary>
    /// Why a memory is being refitted, which tells the experience manager whether to keep or
    /// reconsider the wearer's experience level: a target change, a technician's fit, a fixed
    /// level, or a replaced level.
    /// </summary>
    public enum ExperienceManagerChangeType
    {
        TargetChange = 0,
        TechFit = 1,
        Fixed = 2,
        ReplaceExperienceManagerLevel = 3
    }
}
