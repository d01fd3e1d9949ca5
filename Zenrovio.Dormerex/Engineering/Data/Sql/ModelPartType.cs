namespace Zenrovio.Dormerex.Engineering.Data.Sql
{
	/// <summary>
	/// Enum defining the available model part types.
	/// </summary>
	public enum ModelPartType
	{
		/// <summary>
		/// The receiver part type.
		/// </summary>
		Receiver = 1,

		/// <summary>
		/// The microphone part type.
		/// </summary>
		Microphone = 2,

		/// <summary>
		/// The hybrid part type.
		/// </summary>
		Hybrid = 3,

		/// <summary>
		/// The shell part type.
		/// </summary>
		Shell = 4,

		/// <summary>
		/// Platform revisions.
		/// </summary>
		PlatformRevision = 5
	}
}
