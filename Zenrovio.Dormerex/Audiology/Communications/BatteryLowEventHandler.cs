/*
 * Delegate type for handlers of the battery-low notification.
 */
namespace Zenrovio.Dormerex.Audiology.Communications
{
    public delegate void BatteryLowEventHandler(object source, BatteryLowEventArgs e);
}
