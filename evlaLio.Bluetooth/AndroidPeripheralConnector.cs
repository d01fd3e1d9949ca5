/*
 * Tracks the Bluetooth hearing-aid connections reported by an Android central manager and the side
 * assigned to each, and passes connection, disconnection and data events on to subscribers and to
 * a PeripheralDataExchange. Start must run first because it creates the central manager and hooks
 * its events. PrepareToStartAgain unhooks and disposes that manager so Start can run again.
 * Connections and sides are matched by each connection's ToString text, which is compared with the
 * addresses the manager reports, and both collections are guarded by one static lock.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Android.OS;
using Zenrovio.Programming.Communication;
using evlaLio.Bluetooth.Android;
using evlaLio.Common;

namespace evlaLio.Bluetooth
{
    internal partial class AndroidPeripheralConnector : IConnectPeripherals, IPeripheralProvider, IConnect
    {
        /// <summary>
        /// Created in Start and set to null in PrepareToStartAgain, so members that use it,
        /// DeviceConnected included, need Start to have run first.
        /// </summary>
        private AndroidBluetoothCentralManager _centralManager;
        /// <summary>
        /// A new connection replaces any entry with the same ToString text instead of being added a
        /// second time.
        /// </summary>
        private readonly List<IBluetoothConnection> _androidConnections;
        /// <summary>
        /// Holds the side for each peripheral, keyed by the peripheral's ToString text; AddSide
        /// keeps the first side given for a key.
        /// </summary>
        private readonly Dictionary<string, Side> _peripheralSides;
        /// <summary>
        /// Static, so list and dictionary access is serialized across every connector instance, not
        /// only this one.
        /// </summary>
        private static readonly object _connectionListLock = new object();
        private IPeripheralDataExchange _peripheralDataExchange;
        private Handler _communicationHandler;

        public AndroidPeripheralConnector(Handler communicationHandler)
        {
            // Passing this lets the data exchange call back into the connector.
            _peripheralDataExchange = new PeripheralDataExchange(this);
            _androidConnections = new List<IBluetoothConnection>();
            _peripheralSides = new Dictionary<string, Side>();
            _communicationHandler = communicationHandler;
        }

        public event EventHandler<NoAidsRetrievedEventArgs> NeedAllAidsRetrieved;
        public event EventHandler<ErrorMessageEventArgs> BluetoothErrorOccurred;
        public event EventHandler<ErrorMessageEventArgs> BluetoothIsNotWorkingErrorOccurred;
        public event EventHandler<SideEventArgs> AidDisconnected;
        public event EventHandler<EventArgs> BluetoothPoweredOn;
        public event EventHandler<StringEventArgs> AidConnectFailure;
        public event EventHandler<StringEventArgs> AidsAreNotAPairError;
        public event EventHandler<PeripheralArgs> DeviceConnected
        {
            // Forwards straight to the central manager, so handlers added here do not pass through
            // HandlePeripheralConnected and stay on whichever manager existed when they were
            // added.
            add { _centralManager.AidConnected += value; }
            remove { _centralManager.AidConnected -= value; }
        }
        /// <summary>
        /// AsReadOnly wraps the live list, so later adds and removes show through the returned
        /// collection.
        /// </summary>
        public ReadOnlyCollection<IBluetoothConnection> ConnectedPeripherals { get { return _androidConnections.AsReadOnly(); } }
        public int NumberOfRetrievedConnectedPeripherals { get { return _androidConnections.Count; } }
        public IPeripheralDataExchange PeripheralDataExchange { get { return _peripheralDataExchange; } }

        public IBluetoothConnection GetPeripheral(Side side)
        {
            lock (_connectionListLock)
            {
                // Finds the first key mapped to the side and returns the connection whose ToString
                // equals that key; returns null when no key has that side or no connection matches
                // it.
                foreach (var pair in _peripheralSides)
                {
                    if (pair.Value == side)
                    {
                        return _androidConnections.SingleOrDefault(x => x.ToString() == pair.Key);
                    }
                }
            }

            return null;
        }

        public Side GetPeripheralSide(IBluetoothConnection peripheral)
        {
            Side result;
            // TryGetValue leaves result at default(Side) when the peripheral has no recorded side,
            // and that default is what gets returned.
            _peripheralSides.TryGetValue(peripheral.ToString(), out result);
            return result;
        }

        public void Start()
        {
            _centralManager = new AndroidBluetoothCentralManager(_communicationHandler);
            // These four handlers are the same ones PrepareToStartAgain removes before it disposes
            // the manager.
            _centralManager.AidConnected += HandlePeripheralConnected;
            _centralManager.AidDisconnected += HandleAidDisconnected;
            _centralManager.AidConnectedFailure += HandleAidConnectedFailure;
            _centralManager.CharacteristicUpdated += HandleCharacteristicUpdated;
        }

        void HandleCharacteristicUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            IBluetoothConnection blHandler;
            lock (_connectionListLock)
            {
                // Matches on the reported address, and updates from a device that is not in the
                // list are dropped.
                blHandler = _androidConnections.FirstOrDefault(x => x.ToString() == e.Address);
            }
            if (blHandler != null)
            {
                _peripheralDataExchange.HandleCharacteristicUpdated(blHandler, e);
            }
        }

        public List<string> RetrieveConnectedPeripherals()
        {
            var addresses = _centralManager.GetBondedAddresses();
            // A null result from the manager is returned as null, which callers can tell apart
            // from an empty list when no bonded address is saved.
            if (addresses == null) 
                return null;
            else
                return addresses.Where(address => PersistentApplicationDefaults.IsSavedAddress(address)).ToList();
        }

        public void PrepareToStartAgain()
        {
            // Reports a disconnect for each side still recorded, before the dictionary is cleared
            // below.
            foreach (var side in _peripheralSides.Values)
            {
                _peripheralDataExchange.UpdateBasicInfoForDisconnect(side);
            }

            _peripheralDataExchange.ClearPendingActions();

            lock (_connectionListLock)
            {
                _androidConnections.Clear();
                _peripheralSides.Clear();
            }

            // Handlers are detached before Dispose so that events from the old manager no longer
            // reach this connector.
            _centralManager.AidConnected -= HandlePeripheralConnected;
            _centralManager.AidDisconnected -= HandleAidDisconnected;
            _centralManager.AidConnectedFailure -= HandleAidConnectedFailure;
            _centralManager.CharacteristicUpdated -= HandleCharacteristicUpdated;
            _centralManager.Dispose();
            _centralManager = null;
        }

        public void AddSide(IBluetoothConnection peripheral, Side side, Action sideAddedCallback)
        {
            // Invalid sides are logged and ignored, and the callback is not run.
            if (!side.IsValidSide())
            {
                Logger.Debug("in AndroidPeripheralConnector.AddSide for peripheral " + peripheral.ToString() + " side " + side);
                return;
            }

            bool added = false;
            lock (_connectionListLock)
            {
                // A peripheral that already has a side keeps it; the new side is dropped and the
                // callback is skipped.
                if (!_peripheralSides.ContainsKey(peripheral.ToString()))
                {
                    _peripheralSides.Add(peripheral.ToString(), side);
                    added = true;
                }
            }
            if (added)
            {
                Logger.Debug("Added side in AndroidPeripheralConnector.AddSide for peripheral " + peripheral.ToString() + " side " + side);
                // Runs after the lock is released.
                sideAddedCallback();
                // Because the check runs after each add, a second peripheral given an already used
                // side triggers DisconnectFromAllPeripherals.
                ValidateThatPeripheralsHaveUniqueSides();
            }
            else
            {
                Logger.Debug("Did not add side in AndroidPeripheralConnector.AddSide for peripheral " + peripheral.ToString() + " side " + side);
            }
        }

        public bool IsThereAValidNumberOfConnectedZenrovioHearingAids()
        {
            // True only for one or two connections; for example, 0 gives false and 3 gives false.
            return _androidConnections.Count > 0 && _androidConnections.Count <= 2;
        }

        public void DisconnectFromAllPeripherals()
        {
            lock (_connectionListLock)
            {
                // Clears only the local state; this method makes no call on the central manager.
                _androidConnections.Clear();
                _peripheralSides.Clear();
            }
            _peripheralDataExchange.ClearPendingActions();
            // Both sides are reported, even if only one was connected.
            AidDisconnected.SafeInvoke(this, new SideEventArgs(Side.Left));
            AidDisconnected.SafeInvoke(this, new SideEventArgs(Side.Right));
        }

        public void AddConnectedHearingAid(IBluetoothConnection peripheral)
        {
            lock (_connectionListLock)
            {
                // Drops any earlier entry with the same ToString text so that the new object takes
                // its place.
                _androidConnections.RemoveAll(x => x.ToString() == peripheral.ToString());
                _androidConnections.Add(peripheral);
            }
        }

        public void Remove(IBluetoothConnection peripheral)
        {
            lock (_connectionListLock)
            {
                _peripheralSides.Remove(peripheral.ToString());
                // Removes by reference, so a different object with the same text stays in the
                // list.
                _androidConnections.Remove(peripheral);
            }
        }

        public void RaiseNeedAllAidRetrieved()
        {
            // The event is raised only when it has a subscriber.
            if (NeedAllAidsRetrieved != null)
            {
                NeedAllAidsRetrieved(this, new NoAidsRetrievedEventArgs());
            }
        }

        public void ConnectToRetrievedPeripherals(IEnumerable<string> addresses)
        {
            _centralManager.Connect(addresses);
        }

        public void Refresh()
        {
            Logger.Debug("Refreshing bluetooth...");
            _centralManager.Refresh();
        }

        void HandlePeripheralConnected(object sender, PeripheralArgs e)
        {
            Logger.EnterMethod();
            string btName;
            IBluetoothConnection peripheral;
            lock (_connectionListLock)
            {
                // The old entry is removed and the new one added in a single locked step.
                peripheral = e.Peripheral;
                btName = peripheral.ToString();
                Logger.Debug("in HandlePeripheralConnected for " + btName);

                // Remove any blHandler that has the same name.
                foreach (IBluetoothConnection blHandler in _androidConnections)
                {
                    if (blHandler.ToString() == btName)
                    {
                        _androidConnections.Remove(blHandler);
                        // The break is required because the loop would otherwise keep enumerating
                        // a list it has just modified, which throws.
                        break;
                    }
                }

                _androidConnections.Add(peripheral);
            }

            try
            {
                // Runs outside the lock. The narrower HearingAidNotPairException catch has to come
                // before the general one, which turns every other failure into AidConnectFailure.
                // In both cases the peripheral stays in the list.
                _peripheralDataExchange.DiscoverServices(peripheral);
            }
            catch (HearingAidNotPairException)
            {
                HandleAidsNotPair(this, new StringEventArgs() { Value = btName });
            }
            catch (Exception)
            {
                HandleAidConnectedFailure(this, new StringEventArgs() { Value = btName });
            }

            Logger.ExitMethod();
        }

        void HandleAidsNotPair(object sender, StringEventArgs e)
        {
            Logger.Error("Aids not pair " + e.Value);
            AidsAreNotAPairError.SafeInvoke(this, e);
        }

        void HandleAidConnectedFailure(object sender, StringEventArgs e)
        {
            Logger.Error("Aid connect failure " + e.Value);
            AidConnectFailure.SafeInvoke(this, e);
        } 

        void HandleAidDisconnected(object sender, StringEventArgs e)
        {
            try
            {
                Logger.EnterMethod();
                Side side;
                IBluetoothConnection peripheral = null;
                // e.Value is the address, and only addresses with a recorded side get the
                // disconnect update and the event; this lookup happens outside the lock.
                if (_peripheralSides.ContainsKey(e.Value))
                {
                    side = _peripheralSides[e.Value];
                    peripheral = GetPeripheral(side);
                    _peripheralDataExchange.UpdateBasicInfoForDisconnect(side);
                    AidDisconnected.SafeInvoke(this, new SideEventArgs(side));
                }

                // Logged for every disconnect, whether or not the address had a side.
                Logger.Error("in HandleAidDisconnected for aid: " + e.Value);
                Logger.AnalyticsEvent(string.Format("HA {0} disconnected", e.Value));

                if (peripheral != null)
                {
                    lock (_connectionListLock)
                    {
                        // Checked again under the lock because another locked method, such as
                        // DisconnectFromAllPeripherals, can empty the list after GetPeripheral
                        // returns.
                        if (_androidConnections.Contains(peripheral))
                        {
                            _peripheralSides.Remove(e.Value);
                            _androidConnections.Remove(peripheral);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and not rethrown, so it does not go back to the manager
                // that raised the event.
                Logger.Error("Exception in PeripheralConnector.HandleAidDisconnected" + ex.Message + ex.StackTrace);
            }
            finally
            {
                Logger.ExitMethod();
            }
        }      

        private void ValidateThatPeripheralsHaveUniqueSides()
        {
            // A distinct count below the total count means a side is used twice; for example, {A:
            // Left, B: Left} gives 1 against 2.
            if (_peripheralSides.Values.Distinct().Count() != _peripheralSides.Values.Count)
            {
                Logger.Error(string.Format("duplicate side found. _peripheralSides.Values.Count is {0}", _peripheralSides.Values.Count));

                foreach (KeyValuePair<string, Side> pair in _peripheralSides)
                {
                    Logger.Error(string.Format("peripheral is {0}, side is {1}", pair.Key, pair.Value.ToString()));
                }

                // Drops every connection and side, not only the later duplicate, and raises
                // AidDisconnected for both sides.
                DisconnectFromAllPeripherals();
            }
        }
    }
}
