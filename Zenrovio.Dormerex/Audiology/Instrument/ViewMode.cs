namespace Zenrovio.Dormerex.Audiology.Instrument
{
	/// <summary>
	/// How the model's responses are viewed: in the real ear or on the instrument (coupler), as gain
	/// or as output, and for whom the targets are shown.
	/// </summary>
	public enum ViewMode
	{
		/// <summary>
		/// Responses in the real ear.
		/// </summary>
		Real = 0,
		REAL_EAR = Real,
		/// <summary>
		/// Responses of the instrument in its coupler.
		/// </summary>
		Instrument,
		Gain,
		Output,
		Clinician,
		Consumer,
		Complex,
		Trends,
	}
}
