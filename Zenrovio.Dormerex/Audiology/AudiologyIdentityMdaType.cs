namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// AudiologyIdentityMda is 0, so it is the default for an unset field.
	/// </summary>
	public enum AudiologyIdentityMdaType
	{
        AudiologyIdentityMda = 0,
        FittingMda = 1,
        ReadWrite = 5101,
        ReadOnly = 5102,
	}
}
