/*
 * Carries two unsigned settings, BulkDelay and TapToUpdate, both read-write.
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications.Tatra
{
    public interface IFBCInitializationParameters
    {
        uint BulkDelay { get; set; }
        uint TapToUpdate { get; set; }
    }
}
