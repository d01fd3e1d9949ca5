using System.Collections.Generic;
using System.Linq;

using Android.App;
using Android.OS;

using evlaLio.Bluetooth;
using evlaLio.Common;
using evlaLio.Logic;

namespace AndroidApp
{
    /// <summary>
    /// Process-wide connection state: the Bluetooth link and aid dispenser in use (real or demo),
    /// the remote-control logic the screens share, the side(s) on display, and the aid addresses
    /// waiting to be connected.
    /// </summary>
    public class ConnectionState : IDisplaySide
    {
        private static readonly ConnectionState _instance = new ConnectionState();

        private readonly object _lock = new object();
        private IEnumerable<string> _pendingConnections;
        private readonly List<string> _connectionNameLookup = new List<string>();

        private ConnectionState()
        {
            DisplaySide = FittingSide.None;
        }

        public static ConnectionState Instance
        {
            get { return _instance; }
        }

        public IFittingDispenser AidDispenser { get; private set; }

        public IBluetooth Bluetooth { get; private set; }

        /// <summary>
        /// One instance for the life of the process, so screens that hold it keep working after the
        /// dispenser is replaced.
        /// </summary>
        public RemoteControlViewLogic RemoteControlManager { get; private set; }

        public FittingSide DisplaySide { get; set; }

        public bool ShowBeacons { get; set; }

        public string AppManufacturerName { get; set; }

        /// <summary>
        /// The looper the remote-control logic posts aid communication to.
        /// </summary>
        public Handler CommunicationHandler { get; set; }

        public NotificationBuilder NotificationBuilder { get; set; }

        public IAppInformation AppInformation { get; } = new AppInformation();

        /// <summary>
        /// Addresses to connect at the next ConnectToPendingDevices. Null means no request; an
        /// empty list is a request with no address (demo mode, whose link connects its simulated
        /// aids).
        /// </summary>
        public IEnumerable<string> PendingConnections
        {
            get { lock (_lock) { return _pendingConnections; } }
            set { lock (_lock) { _pendingConnections = value == null ? null : value.ToList(); } }
        }

        /// <summary>
        /// Every address handed to the link so far, to connect again after the link asks for a
        /// reconnect.
        /// </summary>
        public IEnumerable<string> ConnectionNameLookup
        {
            get { lock (_lock) { return _connectionNameLookup.ToList(); } }
        }

        public void SetAidDispenser(IFittingDispenser aidDispenser)
        {
            AidDispenser = aidDispenser;
        }

        public void SetBluetooth(IBluetooth bluetooth)
        {
            Bluetooth = bluetooth;
        }

        /// <summary>
        /// Points the remote-control logic at the current dispenser and link, creating it on the
        /// first call.
        /// </summary>
        public void ResetRemoteControlManager()
        {
            if (RemoteControlManager == null)
            {
                RemoteControlManager = new RemoteControlViewLogic(AidDispenser, this, Bluetooth, CommunicationHandler, UpdateWidget);
            }
            else
            {
                RemoteControlManager.UpdateDispenser(AidDispenser, Bluetooth);
            }
        }

        public bool HasConnectionOrPending()
        {
            return PendingConnections != null || (AidDispenser != null && AidDispenser.ActiveSide != FittingSide.None);
        }

        /// <summary>
        /// Hands the pending addresses to the link once and clears the request; the aids' addresses
        /// are kept as the trusted ones (setup connects them again on the next start).
        /// </summary>
        public void ConnectToPendingDevices()
        {
            List<string> addresses;
            lock (_lock)
            {
                if (_pendingConnections == null || Bluetooth == null)
                {
                    return;
                }
                addresses = _pendingConnections.ToList();
                _pendingConnections = null;
                foreach (var address in addresses.Where(a => !_connectionNameLookup.Contains(a)))
                {
                    _connectionNameLookup.Add(address);
                }
            }

            if (addresses.Count > 0)
            {
                PersistentApplicationDefaults.SaveTrustedAddresses(addresses);
            }
            Logger.Debug("ConnectionState connecting to " + addresses.Count + " pending devices");
            Bluetooth.ConnectToRetrievedPeripherals(addresses);
        }

        /// <summary>
        /// Brings what shows the aids' state outside the app up to date: the widget and, while an aid
        /// is there, the ongoing notification (its mute button) and the watch.
        /// </summary>
        private void UpdateWidget()
        {
            Application.Context.StartService(WidgetService.GetUpdateIntent(Application.Context));
            if (NotificationBuilder != null && (AidDispenser?.LeftAid != null || AidDispenser?.RightAid != null))
            {
                CoreServiceNotificationMessanger.StartCoreServiceNotification(NotificationBuilder.BuildNotification());
                CoreServiceNotificationMessanger.StartWearService();
            }
        }
    }
}
