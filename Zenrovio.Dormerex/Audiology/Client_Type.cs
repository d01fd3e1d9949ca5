namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// The client group a target is prescribed for. Undefined (-1) is the value before one is
	/// chosen, which lets the formula pick the group from the age.
	/// </summary>
	public enum Client_Type
	{
		Undefined = -1,
		Unknown = Undefined,
		Adult = 0,
		Pediatric = 1,
		PEDIATRIC = Pediatric
	}
}
