namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// How a best fit treats the experience manager level of the instruments.
	/// </summary>
	public enum ExperienceManagerChangeType
	{
		Fixed,
		TargetChange,
		ReplaceExperienceManagerLevel,
		TechFit
	}
}
