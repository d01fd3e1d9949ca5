namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// There is no zero member, so default gives an unnamed value.
	/// </summary>
	public enum AudiologyIdentityMdaAccessMode
	{
		FullAccess = 1,
		ReadOnly = 2,
		Clinician = 3,
		Developer = 4,
		Normal = 5,
		Privileged = 6,
		Read = 7,
		Write = 8,
	}
}
