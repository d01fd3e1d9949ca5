namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// The acoustic reference a response or target is given for: a coupler, the real ear or an
	/// ear simulator. Real_Ear and Zc (the historical name for the RECD measured at the occluded
	/// eardrum) are other names of RealEar; Audioscan2CC, the 2cc coupler the best fit matches
	/// targets on, is another name of the default 2cc coupler.
	/// </summary>
	public enum Coupler
	{
		/// <summary>
		/// The default: a model's coupler until one is chosen.
		/// </summary>
		SK2ccDefault,
		Coupling,
		Standard,
		IEC711,
		HA_IEC711,
		RealEar,
		REAR,
		RECD,
		REUM,
		ReferenceEquivalentEar,
		ANSIRealEar,
		CoreLink2cc,
		TwoCCMill,
		DTKEMC,
		Ear,
		I0cm,
		O,
		SourceReference,
		Real_Ear = RealEar,
		Zc = RealEar,
		Audioscan2CC = SK2ccDefault,
		NoEarMold = 19,
	}
}
