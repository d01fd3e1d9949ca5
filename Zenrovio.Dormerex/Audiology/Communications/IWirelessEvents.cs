using Zenrovio.Dormerex.HardwareProgrammer;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Obtained from IProgrammingService.WirelessEvents; subscribers receive programmer-level
    /// wireless notifications.
    /// </summary>
    public interface IWirelessEvents
    {
        /// <summary>
        /// Get notfied if we enter a battery low condition.  Will not fire for standard connect cables.
        /// </summary>
        event BatteryLowEventHandler BatteryLow;
        
        /// <summary>
        /// Number of packet errors briging above an internal threshold
        /// </summary>
        event ChannelErrorEventHandler ChannelError;

        /// <summary>
        /// Received an notification that we have powered up an OLD instrument.  This event is scaled to
        /// non-wireless instruments. They are expected to fire the event as soon as they start recieveing power.
        /// </summary>
        event PowerOffEventHandler PowerOff;

        /// <summary>
        /// System error was experienced.  This will force invalidation of allow communications.  Client
        /// applications might consider restarting the programming service.
        /// </summary>
        event SystemErrorEventHandler SystemError;
    }
}
