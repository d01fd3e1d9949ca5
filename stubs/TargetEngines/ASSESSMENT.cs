// Stand-in for the NAL-NL2 engine's band positions (ASSESSMENT), part of the NAL-NL2 library that
// is not among the parts; the SDK's NL2 wrapper reads 19-band tables at the nine assessment frequencies
// through it.
namespace Zenrovio.Dormerex.Audiology.NL2Wrapper
{
	/// <summary>
	/// Positions used when a 19-band table is read at the nine assessment frequencies. The FI
	/// values index the 9-point arrays (500 to 8000 Hz); the F values index the 19 third-octave
	/// bands (125 Hz = 0 ... 8000 Hz = 18). Points between two bands name both neighbours: F1500
	/// and F1600 are the 1250 and 1600 Hz bands, F2500 and F3000 the 2500 and 3150 Hz bands, F5000
	/// and F6000 the 5000 and 6300 Hz bands; F750 is the 800 Hz band.
	/// </summary>
	internal enum ASSESSMENT
	{
		FI500 = 0,
		FI750 = 1,
		FI1000 = 2,
		FI1500 = 3,
		FI2000 = 4,
		FI3000 = 5,
		FI4000 = 6,
		FI6000 = 7,
		FI8000 = 8,

		F500 = 6,
		F750 = 8,
		F1000 = 9,
		F1500 = 10,
		F1600 = 11,
		F2000 = 12,
		F2500 = 13,
		F3000 = 14,
		F4000 = 15,
		F5000 = 16,
		F6000 = 17,
		F8000 = 18
	}
}
