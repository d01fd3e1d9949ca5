namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// There is no zero member, so default gives an unnamed value.
	/// </summary>
	public enum AudiologyIdentityMdaAccessMode
	{
		FullAccess = 1,
		ReadOnly = 2
	}
}
