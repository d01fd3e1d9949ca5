namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// The kind of fitting a best fit runs for (monaural, binaural, binaurally synchronized...).
	/// </summary>
	public enum BestFitFitting
	{
		Normal,
		Monaural,
		Binaural,
		BinauralSync,
		BestFit_NAL_RP
	}
}
