/*
 * Success is 0, failures are positive, and -1 marks a result that is not recognized.
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications.Tatra
{
    public enum DecryptReturnCode
    {
        Unrecognized = -1,
        Success = 0,
        CommChecksumFailure = 1,
        KeyChecksumFailure = 2,
    }
}
