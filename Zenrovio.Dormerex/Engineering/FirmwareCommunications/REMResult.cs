/*
 * Per-side flag bits: 3 means both sides passed, and 0 means neither did.
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    [System.Flags]
    public enum REMResult : int
    {
        LeftPassed = 0x00000001,
        RightPassed = 0x00000002,
    }
}
