namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// There is no zero member, so default gives an unnamed value.
	/// </summary>
	public enum AudiologyIdentityMdaAccessMode
	{
		FullAccess = 1,
		ReadOnly = 2,
		// Modes that allow every field of the identity MDA to be written.
		Initialize = FullAccess,
		Initializing = FullAccess,
		Write = FullAccess,
		Developer = FullAccess,
		// Modes that allow the fields a fitting changes (such as fit depth) to be written.
		ReadWrite = 3,
		Normal = ReadWrite,
		Standard = ReadWrite,
		Clinician = ReadWrite,
		// Modes that allow no field to be written.
		Read = ReadOnly,
		Locked = ReadOnly,
		Privileged = 4
	}
}
