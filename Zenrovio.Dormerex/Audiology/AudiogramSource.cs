namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// Fitting is 0, so it is the default for an unset field.
	/// </summary>
	public enum AudiogramSource
	{
		Fitting = 0,
		InSitu = 1,
		Manufacturing = 2,
		NoAudiogram = 3,
		Manufacturer = Manufacturing
	}
}
