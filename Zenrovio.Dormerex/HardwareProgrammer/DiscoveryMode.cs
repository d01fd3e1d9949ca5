/*
 * Lists the discovery modes a wireless programmer can be set to.
 */
namespace Zenrovio.Dormerex.HardwareProgrammer
{
	public enum DiscoveryMode
	{
		Off = 0,
		CallForAllAids = 1,
		CallForAllAidsPeriodic = 2,
		ListenForSelfAnnouncePeriodic = 3,
		Long = 4,
	}
}
