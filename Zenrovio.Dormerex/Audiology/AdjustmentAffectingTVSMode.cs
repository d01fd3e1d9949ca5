/*
 * Adjustments affecting TVS mode; the first two use 0 and 1, the rest 1100 to 1102.
 */
namespace Zenrovio.Dormerex.Audiology
{
	public enum AdjustmentAffectingTVSMode
	{
		AudioStreamingEnabled = 0,
		AudioStreamingMode = 1,
		AudioRemoteAuto = 1100,
		InvalidSelection = 1101,
		TelephoneStreamingEnabled = 1102,
	}
}
