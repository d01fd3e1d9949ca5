/*
 * Two-valued enum with nHL stored as 0 and eHL as 1.
 */
namespace Zenrovio.Dormerex.Audiology
{
	public enum ABR_nHL_eHL
	{
		nHL = 0,
		eHL = 1
	}
}
