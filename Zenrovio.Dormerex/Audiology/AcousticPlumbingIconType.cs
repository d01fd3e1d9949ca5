/*
 * Icon types for acoustic plumbing, with Unspecified as 0 and five named kinds.
 */
namespace Zenrovio.Dormerex.Audiology
{
	public enum AcousticPlumbingIconType
	{
		Unspecified = 0,
		ClosedUnfiltered = 1,
		ClosedGreenFilter = 2,
		ClosedWhiteFilter = 3,
		OpenEar = 4,
		Occluded = 5
	}
}
