namespace Zenrovio.Dormerex.Audiology.Instrument
{
	/// <summary>
	/// Which kind of change an instrument was forced to when it was brought into the fitting.
	/// </summary>
	public enum ForcedChangeType
	{
		/// <summary>
		/// Nothing was forced.
		/// </summary>
		None = 0,
		/// <summary>
		/// The instrument needs further changes.
		/// </summary>
		AdditionalChangesRequired,
		/// <summary>
		/// The default fix was applied.
		/// </summary>
		OpalDefaultFixForDenver,
		/// <summary>
		/// The default fix was applied and an audio streaming setting was changed.
		/// </summary>
		OpalDefaultFixForDenverAS,
	}
}
