/*
 * Wraps one Bluetooth LE peripheral, identified by its address, behind blocking calls on top of a
 * BluetoothLeService: read, write, RSSI, notification and SSI exchange. Each operation subscribes
 * handlers to a private event, starts the request on the service, and returns a
 * TaskCompletionSource task that the public wrapper waits on with Result. Results arrive as
 * broadcasts, which the nested receiver filters by address and turns into raises of those events.
 * A per-operation timer or a shared cancellation event ends any operation that gets no answer.
 * CreateConnection builds the object, enables notifications and picks the SSI write
 * characteristics before handing it out, and Release must run to unregister the receiver and stop
 * its thread.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Util;
using Com.Zenrovio.Bledevice;
using Zenrovio.Programming.Communication;
using Zenrovio.Programming;
using System.Threading;
using evlaLio.Common;
using evlaLio.Common.Android;

namespace evlaLio.Bluetooth {
    public class AndroidDeviceConnection : DeviceConnection, IBluetoothConnection
    {
        /// <summary>
        /// Used both as the argument to every service call and as the value the receiver compares
        /// against each broadcast's address extra.
        /// </summary>
        private string _bleAddress;
        /// <summary>
        /// Asks the service on every read rather than caching, so it reflects the current link
        /// state, including after Dispose.
        /// </summary>
        public bool IsConnected => _bleService.IsConnected(_bleAddress);
        /// <summary>
        /// Set by CreateConnection only after the notification and SSI setup calls return, so it is
        /// taken after setup rather than when the object was constructed.
        /// </summary>
        private DateTimeOffset _connectStartTime;

        private static readonly string TAG = "AndroidDeviceConnection";
        private BluetoothLeService _bleService;
        /// <summary>
        /// Kept so Release can unregister the same instance that the constructor registered.
        /// </summary>
        private PeripheralBroadcastReceiver _broadcastReceiver;

        /// <summary>
        /// Handler for the dedicated looper thread on which every broadcast for this connection is
        /// delivered; Release quits its looper.
        /// </summary>
        private readonly Handler _handler;

        // SSI exchange timeout
        private int Timeoutms = 15000;

        // Characteristics notify timeout
        private int Notifytimeoutms = 5000;

        // Characteristic Read/Write Timeout
        private const int ReadWriteTimeout = 10000;
        
        /// <summary>
        /// The SSI write characteristic pair passed to the service on every exchange. It starts as
        /// the short pair and switches to the long pair only when the peripheral reports support.
        /// SetSSIWriteCharacteristics sets it, and CreateConnection calls that before returning, so
        /// the pair is non-null on any connection CreateConnection hands out.
        /// </summary>
        private string _ssiNextWriteCharacteristic;
        private string _ssiLastWriteCharacteristic;

        /// <summary>
        /// Registers the receiver during construction so that completion broadcasts can reach the
        /// setup calls CreateConnection makes right afterwards. Passing _handler makes OnReceive
        /// run on the dedicated thread, so broadcasts keep arriving while the calling thread is
        /// blocked in Result.
        /// </summary>
        private AndroidDeviceConnection(BluetoothLeService service, string address) {
            _bleAddress = address;
            _bleService = service;
            _broadcastReceiver = new PeripheralBroadcastReceiver(address, this);
            _handler= CreateHandler("androidDeviceConnection");
            Application.Context.RegisterReceiver(_broadcastReceiver, MakeGattUpdateIntentFilter(), null,_handler);
        }
        /// <summary>
        /// Starts a HandlerThread and returns a Handler bound to its looper; the thread keeps
        /// running until Release quits that looper.
        /// </summary>
        private Handler CreateHandler(string threadName)
        {
            var thread = new HandlerThread(threadName);
            thread.Start();
            return new Handler(thread.Looper);
        }
        /// <summary>
        /// Lists every action that OnReceive handles; an action missing here never reaches the
        /// receiver, so any new case in OnReceive needs a matching entry.
        /// </summary>
        private static IntentFilter MakeGattUpdateIntentFilter()
        {
            var intentFilter = new IntentFilter();
            intentFilter.AddAction("com.zenrovio.bledevice.BluetoothLeService.ACTION_CHARACTERISTIC_WROTE");
            intentFilter.AddAction("com.zenrovio.bledevice.BluetoothLeService.ACTION_DATA_AVAILABLE");
            intentFilter.AddAction("com.zenrovio.bledevice.BluetoothLeService.ACTION_DESCRIPTOR_WROTE");
            intentFilter.AddAction("com.zenrovio.bledevice.BluetoothLeService.ACTION_READ_REMOTE_RSSI");
            intentFilter.AddAction("com.zenrovio.bledevice.BluetoothLeService.ACTION_ACTION_GATT_READ_ERROR");
            intentFilter.AddAction("com.zenrovio.bledevice.BluetoothLeService.ACTION_ACTION_GATT_WRITE_ERROR");
            intentFilter.AddAction("com.zenrovio.bledevice.BluetoothLeService.ACTION_ACTION_GATT_SET_NOTIFY_ERROR");
            intentFilter.AddAction("com.zenrovio.bledevice.BluetoothLeService.ACTION_GATT_SSI_ERROR");
            intentFilter.AddAction("com.zenrovio.bledevice.BluetoothLeService.ACTION_SSI_DATA_AVAILABLE");
            intentFilter.AddAction("com.zenrovio.bledevice.BluetoothLeService.ACTION_LONG_SSI_CHARACTERISTIC_REQUEST_COMPLETED");

            return intentFilter;
        }
        
        /// <summary>
        /// Returns null when the service has no live link to the address, so callers must check for
        /// null. Otherwise the setup steps block one after another: each listed characteristic gets
        /// notifications enabled (up to 5 s each), then the long SSI request waits up to 10 s. With
        /// three characteristics that never answer, creation takes about 3 × 5 + 10 = 25 s.
        /// </summary>
        public static AndroidDeviceConnection CreateConnection(BluetoothLeService service, string address, List<string> characteristics)
        {
            if (!service.IsConnected(address))
            {
                return null;
            }
            var connection = new AndroidDeviceConnection(service, address);
            connection.InitializeNotifications(characteristics);
            connection.SetSSIWriteCharacteristics();
            connection._connectStartTime = DateTimeOffset.UtcNow;
            return connection;
        }
        

        /// <summary>
        /// Only drops the GATT link; the receiver and looper thread stay registered until Release
        /// is called.
        /// </summary>
        public override void Dispose() => _bleService.Disconnect(_bleAddress);
        /// <summary>
        /// A disposed connection is reused when its aid connects again, so the receiver and its
        /// thread are released only when the central manager that holds the connection is disposed.
        /// </summary>
        internal void Release() {
            Application.Context.UnregisterReceiver(_broadcastReceiver);
            _handler.Looper.Quit();
        }
        public override DateTimeOffset ConnectionStartTime => _connectStartTime;

        /// <summary>
        /// Returns null without sending anything when the service has no such characteristic.
        /// Otherwise it blocks until the value arrives. A timeout, a read error or CancelTasks
        /// surfaces as an AggregateException from Result, which this method does not catch.
        /// </summary>
        public Byte[] ReadCharacteristic(string uuid, string serviceUuid = null) {
            if (_bleService.GetGattCharacteristic(_bleAddress, serviceUuid, uuid) == null) return null;
            return ReadCharacteristicAsyncTask(uuid, serviceUuid).Result;
        }

        /// <summary>
        /// ConfigureAwait(false) keeps the continuation off any captured context, so blocking on
        /// Result in ReadCharacteristic does not wait on a context the caller is holding.
        /// </summary>
        private async Task<Byte[]> ReadCharacteristicAsyncTask(string uuid, string serviceUuid) {
            return await ReadCharacteristicTask(uuid, serviceUuid).ConfigureAwait(false);
        }

        //Task completion event for Characteristic Read.
        private event EventHandler<CharacteristicUpdatedEventArgs> _characteristicRead;
        /// <summary>
        /// Shared by every pending operation. Raising it, whether from CancelTasks or from a read
        /// or write error broadcast, cancels every operation in progress, not only the one that
        /// failed.
        /// </summary>
        private event EventHandler<EventArgs> _taskCancelled;
        /// <summary>
        /// Three paths can end the task: the 10 s timer, a data broadcast or the shared cancel
        /// event. Each path removes both handlers and disposes the timer registration before
        /// setting the task, and TrySet means whichever path loses the race does nothing.
        /// Completion is matched by address only, not by characteristic, so any data broadcast for
        /// this address completes every read pending at that moment.
        /// </summary>
        private Task<Byte[]> ReadCharacteristicTask(string uuid, string serviceUuid) {
            Log.Debug("AndroidDeviceConnection: ", "Reading characteristic: " + uuid);
            var charReadCompletionSource = new TaskCompletionSource<Byte[]>();
            EventHandler<CharacteristicUpdatedEventArgs> completeHandler = null;
            EventHandler<EventArgs> cancelledHandler = null;
            CancellationTokenRegistration ctr = default(CancellationTokenRegistration);
            // The callback can run before Register returns and ctr is assigned; ctr is then still
            // default, and the check below skips Dispose.
            ctr = new CancellationTokenSource(ReadWriteTimeout).Token.Register(() => {
                _taskCancelled -= cancelledHandler;
                _characteristicRead -= completeHandler;
                if (ctr != default(CancellationTokenRegistration)) {
                    ctr.Dispose();
                }
                Log.Debug("AndroidDeviceConnection", "Read task cancelled timeout");
                charReadCompletionSource.TrySetCanceled();
            });

            completeHandler = (sender, e) => {
                _characteristicRead -= completeHandler;
                _taskCancelled -= cancelledHandler;
                if (ctr != default(CancellationTokenRegistration)) {
                    ctr.Dispose();
                }
                // A broadcast flagged as an error cancels the task rather than faulting it, so
                // callers see a cancellation for both errors and timeouts.
                if (e.Error) {
                    Log.Debug("AndroidDeviceConnection", "Read task cancelled complete");
                    charReadCompletionSource.TrySetCanceled();
                    return;
                }
                charReadCompletionSource.TrySetResult((Byte[])e.Data);
            };

            cancelledHandler = (sender, e) => {
                Log.Debug("BluetoothLEDevice", "Read task cancelled called");
                _characteristicRead -= completeHandler;
                _taskCancelled -= cancelledHandler;
                if (ctr != default(CancellationTokenRegistration)) {
                    ctr.Dispose();
                }
                charReadCompletionSource.TrySetCanceled();
            };

            // Handlers are attached before the request is sent, so a fast reply cannot be raised
            // before anyone is listening.
            _characteristicRead += completeHandler;
            _taskCancelled += cancelledHandler;

            _bleService.ReadCharacteristic(_bleAddress, serviceUuid, uuid);
            return charReadCompletionSource.Task;
        }

        /// <summary>
        /// Blocks for up to 10 s; a timeout or a shared cancellation throws from Result.
        /// </summary>
        public int ReadRemoteRssi() {
            return ReadRSSITask().Result;
        }

        private async Task<int> ReadRSSITask() {
            return await ReadRSSI().ConfigureAwait(false);
        }

        private event EventHandler<RSSIUpdatedEventArgs> _rssiRead;
        /// <summary>
        /// Uses the same three-way completion as ReadCharacteristicTask: timer, RSSI broadcast or
        /// shared cancel event, whichever comes first.
        /// </summary>
        private Task<int> ReadRSSI() {
            Log.Debug(TAG, "Reading RSSI: " + _bleAddress);
            var rssiReadCompletionSource = new TaskCompletionSource<int>();
            EventHandler<RSSIUpdatedEventArgs> completeHandler = null;
            EventHandler<EventArgs> cancelledHandler = null;
            CancellationTokenRegistration ctr = default(CancellationTokenRegistration);
            ctr = new CancellationTokenSource(ReadWriteTimeout).Token.Register(() => {
                _taskCancelled -= cancelledHandler;
                _rssiRead -= completeHandler;
                if (ctr != default(CancellationTokenRegistration)) {
                    ctr.Dispose();
                }
                rssiReadCompletionSource.TrySetCanceled();
            });

            completeHandler = (sender, e) => {
                _rssiRead -= completeHandler;
                _taskCancelled -= cancelledHandler;
                if (ctr != default(CancellationTokenRegistration)) {
                    ctr.Dispose();
                }
                // The value comes from the broadcast extra, which OnReceive reads with 0 as its
                // default.
                rssiReadCompletionSource.TrySetResult(e.Rssi);
            };

            cancelledHandler = (sender, e) => {
                Log.Debug("BluetoothLEDevice", "Read RSSI task cancelled called");
                _rssiRead -= completeHandler;
                _taskCancelled -= cancelledHandler;
                if (ctr != default(CancellationTokenRegistration)) {
                    ctr.Dispose();
                }
                rssiReadCompletionSource.TrySetCanceled();
            };

            _rssiRead += completeHandler;
            _taskCancelled += cancelledHandler;
            _bleService.ReadRSSI(_bleAddress);
            return rssiReadCompletionSource.Task;
        }

        /// <summary>
        /// Blocks until the write is acknowledged, the 10 s timer fires or the shared cancel event
        /// is raised. In the last two cases the AggregateException is logged and swallowed, so the
        /// method returns normally either way.
        /// </summary>
        public void WriteCharacteristic(string characteristic, Byte[] value, string serviceUuid = null) {
            try {
                var result = WriteBytesCharacteristicAsync(characteristic, serviceUuid, value).Result;
            } catch (AggregateException e)
            {
                Logger.Debug("{**ERROR**} WriteCharacteristic ");
                foreach (var ie in e.InnerExceptions) { Logger.Debug(ie.Message + ie.StackTrace); }
            }
        }

        //Task completion event for Characteristic Write.
        private event EventHandler<BoolEventArgs> _charWritten;
        /// <summary>
        /// The bool comes from the write-acknowledged broadcast, which always carries true; a write
        /// error arrives as the shared cancel event instead. The task therefore either completes
        /// with true or is cancelled.
        /// </summary>
        private Task<bool> WriteBytesCharacteristicAsync(string characteristic, string serviceUuid, Byte[] inData) {
            Log.Debug(TAG, "Writing to: " + _bleAddress);

            var charWriteCompletionSource = new TaskCompletionSource<bool>();
            EventHandler<BoolEventArgs> completeHandler = null;
            EventHandler<EventArgs> cancelledHandler = null;
            CancellationTokenRegistration ctr = default(CancellationTokenRegistration);
            ctr = new CancellationTokenSource(ReadWriteTimeout).Token.Register(() => {
                _taskCancelled -= cancelledHandler;
                _charWritten -= completeHandler;
                if (ctr != default(CancellationTokenRegistration)) {
                    ctr.Dispose();
                }
                charWriteCompletionSource.TrySetCanceled();
            });

            completeHandler = (sender, e) => {
                _taskCancelled -= cancelledHandler;
                _charWritten -= completeHandler;
                if (ctr != default(CancellationTokenRegistration)) {
                    ctr.Dispose();
                }
                charWriteCompletionSource.TrySetResult(e.Result);
            };

            cancelledHandler = (sender, e) => {
                Log.Debug("BluetoothLEDevice", "Write task cancelled called");
                _charWritten -= completeHandler;
                _taskCancelled -= cancelledHandler;
                if (ctr != default(CancellationTokenRegistration)) {
                    ctr.Dispose();
                }
                charWriteCompletionSource.TrySetCanceled();
            };

            _charWritten += completeHandler;
            _taskCancelled += cancelledHandler;

            _bleService.WriteCharacteristic(_bleAddress, serviceUuid, characteristic, inData);
            return charWriteCompletionSource.Task;
        }

        /// <summary>
        /// Each service UUID has its hyphens removed and its byte order reversed by ToAndroidUuid.
        /// The service list is fetched when this method runs, but the conversion runs again each
        /// time the result is enumerated.
        /// </summary>
        public IEnumerable<string> AvailableServices() {
            var ret = _bleService.GetSupportedGattServices(_bleAddress).Select(supportedGattService => ToAndroidUuid(supportedGattService.Replace("-", "")));
            return ret;
        }

        /// <summary>
        /// Only the sign of recvCount is used. A positive count sends the buffer and blocks up to
        /// 15 s for the peripheral's reply. Zero or a negative count sends through TransmitSSI
        /// without waiting and returns an empty array.
        /// </summary>
        public Byte[] ExchangeData(Byte[] buffer, int recvCount) {
            if (recvCount > 0) {
                return SSIExchangeAsync(buffer).Result;
            }
            _bleService.TransmitSSI(_bleAddress, buffer, SHIPGattAttributes.ShipService, _ssiNextWriteCharacteristic, _ssiLastWriteCharacteristic);
            return new byte[0];
        }

        private async Task<Byte[]> SSIExchangeAsync(Byte[] buffer) {
            return await SSIExchange(buffer).ConfigureAwait(false);
        }
        private event EventHandler<CharacteristicUpdatedEventArgs> _ssiDataReady;
        /// <summary>
        /// Uses the longer 15 s timer. Replies come from the SSI data broadcast; an SSI error
        /// broadcast arrives with its error flag set and cancels the task.
        /// </summary>
        private Task<Byte[]> SSIExchange(Byte[] data) {
            Log.Debug(TAG, "SSi Exchange: " + _bleAddress);
            var ssiReadCompletionSource = new TaskCompletionSource<Byte[]>();
            EventHandler<CharacteristicUpdatedEventArgs> completeHandler = null;
            EventHandler<EventArgs> cancelledHandler = null;
            CancellationTokenRegistration ctr = default(CancellationTokenRegistration);
            ctr = new CancellationTokenSource(Timeoutms).Token.Register(() => {
                _taskCancelled -= cancelledHandler;
                _ssiDataReady -= completeHandler;
                if (ctr != default(CancellationTokenRegistration)) {
                    ctr.Dispose();
                }
                ssiReadCompletionSource.TrySetCanceled();
            });

            completeHandler = (sender, e) => {
                _taskCancelled -= cancelledHandler;
                _ssiDataReady -= completeHandler;
                if (ctr != default(CancellationTokenRegistration)) {
                    ctr.Dispose();
                }
                if (e.Error) {
                    ssiReadCompletionSource.TrySetCanceled();
                    return;
                }
                ssiReadCompletionSource.TrySetResult(e.Data);
            };

            cancelledHandler = (sender, e) => {
                Log.Debug("BluetoothLEDevice", "Read task cancelled called");
                _ssiDataReady -= completeHandler;
                _taskCancelled -= cancelledHandler;
                if (ctr != default(CancellationTokenRegistration)) {
                    ctr.Dispose();
                }
                ssiReadCompletionSource.TrySetCanceled();
            };

            _ssiDataReady += completeHandler;
            _taskCancelled += cancelledHandler;

            // Sends on whichever next/last characteristic pair SetSSIWriteCharacteristics chose.
            _bleService.ExchangeHearingAidData(_bleAddress, data, SHIPGattAttributes.ShipService, _ssiNextWriteCharacteristic, _ssiLastWriteCharacteristic);
            return ssiReadCompletionSource.Task;
        }

        /// <summary>
        /// Cancels every operation pending on this connection; each handler removes itself, so
        /// operations started later are unaffected.
        /// </summary>
        public void CancelTasks() {
            if (_taskCancelled != null) { _taskCancelled(this, new EventArgs()); }
        }

        /// <summary>
        /// Handles one characteristic at a time, each waiting up to 5 s. A timeout or exception is
        /// logged and the loop moves on. A false result from a notify-error broadcast is ignored,
        /// so this method never reports which characteristics failed.
        /// </summary>
        public void InitializeNotifications(List<string> characteristicsThatNeedNotificationSet) {
            foreach (var c in characteristicsThatNeedNotificationSet) {
                try {
                    var result = SetNotifyTask(SHIPGattAttributes.ShipService, c).Result;
                } catch (Exception) {
                    Log.Info(TAG, $"Error setting notifications for {_bleAddress}, characteristic {c}");
                }
            }
        }

        /// <summary>
        /// The short pair is assigned first, so it stays in use unless the peripheral answers the
        /// long request with true.
        /// </summary>
        public void SetSSIWriteCharacteristics() {
            _ssiNextWriteCharacteristic = SHIPGattAttributes.SSINext;
            _ssiLastWriteCharacteristic = SHIPGattAttributes.SSILast;
            try {
                var longSSISupported = SSILongCharacteristicTask().Result;
                if (longSSISupported) {
                    _ssiNextWriteCharacteristic = SHIPGattAttributes.SSINextLong;
                    _ssiLastWriteCharacteristic = SHIPGattAttributes.SSILastLong;
                }
            } catch (TaskCanceledException e) {
                Log.Debug(TAG, "Setting SSI Characteristics to default length " + e.Message + e.StackTrace);
            }
        }

        private async Task<bool> SSILongCharacteristicTask() {
            return await SetSSICharacteristic().ConfigureAwait(false);
        }

        //Task completion event for the long SSI characteristic request.
        private event EventHandler<BoolEventArgs> _ssiCharactericSet;
        /// <summary>
        /// The result is the boolean extra of the completion broadcast, read with false as its
        /// default, so a broadcast without that extra leaves the short pair selected.
        /// </summary>
        private Task<bool> SetSSICharacteristic() {
            Log.Debug(TAG, "Set SSI characteristics: " + _bleAddress);
            var ssiSetCompletionSource = new TaskCompletionSource<bool>();
            EventHandler<BoolEventArgs> completeHandler = null;
            EventHandler<EventArgs> cancelledHandler = null;
            CancellationTokenRegistration ctr = default(CancellationTokenRegistration);
            ctr = new CancellationTokenSource(ReadWriteTimeout).Token.Register(() => {
                _taskCancelled -= cancelledHandler;
                _ssiCharactericSet -= completeHandler;
                if (ctr != default(CancellationTokenRegistration)) {
                    ctr.Dispose();
                }
                ssiSetCompletionSource.TrySetCanceled();
            });

            completeHandler = (sender, e) => {
                _ssiCharactericSet -= completeHandler;
                _taskCancelled -= cancelledHandler;
                if (ctr != default(CancellationTokenRegistration)) {
                    ctr.Dispose();
                }
                ssiSetCompletionSource.TrySetResult(e.Result);
            };

            cancelledHandler = (sender, e) => {
                Log.Debug(TAG, "SetSSICharacteristic cancelled");
                _ssiCharactericSet -= completeHandler;
                _taskCancelled -= cancelledHandler;
                if (ctr != default(CancellationTokenRegistration)) {
                    ctr.Dispose();
                }
                ssiSetCompletionSource.TrySetCanceled();
            };

            _ssiCharactericSet += completeHandler;
            _taskCancelled += cancelledHandler;

            _bleService.RequestLongSSICharacteristics(_bleAddress);
            return ssiSetCompletionSource.Task;
        }


        private async Task<bool> SetNotifyTask(string service, string characteristic) {
            return await SetDescriptor(service, characteristic, true).ConfigureAwait(false);
        }

        //Task completion event for Notification Set.
        private event EventHandler<BoolEventArgs> _notificationSet;
        /// <summary>
        /// Uses the 5 s notify timer. A descriptor-written broadcast completes the task with true
        /// and a notify-error broadcast with false. Any descriptor-written broadcast for this
        /// address completes every pending request, whatever its characteristic.
        /// </summary>
        private Task<bool> SetDescriptor(string serviceUuid, string characteristic, bool enable = true) {
            Log.Debug(TAG, "Set Descriptor (Notification): " + _bleAddress + ",  " + characteristic);
            var charNotificationCompletionSource = new TaskCompletionSource<bool>();
            EventHandler<BoolEventArgs> completeHandler = null;
            EventHandler<EventArgs> cancelledHandler = null;
            CancellationTokenRegistration ctr = default(CancellationTokenRegistration);
            ctr = new CancellationTokenSource(Notifytimeoutms).Token.Register(() => {
                _taskCancelled -= cancelledHandler;
                _notificationSet -= completeHandler;
                if (ctr != default(CancellationTokenRegistration)) {
                    ctr.Dispose();
                }
                charNotificationCompletionSource.TrySetCanceled();
            });

            completeHandler = (sender, e) => {
                _notificationSet -= completeHandler;
                _taskCancelled -= cancelledHandler;
                if (ctr != default(CancellationTokenRegistration)) {
                    ctr.Dispose();
                }
                charNotificationCompletionSource.TrySetResult(e.Result);
            };

            cancelledHandler = (sender, e) => {
                Log.Debug(TAG, "SetSSICharacteristic cancelled");
                _notificationSet -= completeHandler;
                _taskCancelled -= cancelledHandler;
                if (ctr != default(CancellationTokenRegistration)) {
                    ctr.Dispose();
                }
                charNotificationCompletionSource.TrySetCanceled();
            };

            _notificationSet += completeHandler;
            _taskCancelled += cancelledHandler;

            // enable is always true when called through SetNotifyTask.
            _bleService.SetCharacteristicNotification(_bleAddress, serviceUuid, characteristic, enable);
            return charNotificationCompletionSource.Task;
        }
        
        /// <summary>
        /// Requests high connection priority; DisableLudicrousSpeed below returns the link to
        /// balanced priority.
        /// </summary>
        public void EnableLudicrousSpeed() {
            _bleService.RequestConnectionPriorityChange(_bleAddress, (int)global::Android.Bluetooth.GattConnectionPriority.High);
        }
        public void DisableLudicrousSpeed() {
            _bleService.RequestConnectionPriorityChange(_bleAddress, (int)global::Android.Bluetooth.GattConnectionPriority.Balanced);
        }

        #region Helper Methods

        /// <summary>
        /// Reverses the characters and then swaps each adjacent pair, which reverses the byte order
        /// while keeping each hex byte intact. Example: "0A1B2C" reverses to "C2B1A0", and the pair
        /// swaps give "2C1B0A", so bytes 0A 1B 2C become 2C 1B 0A.
        /// </summary>
        private static string ToAndroidUuid(string uuid) {
            char[] arr;
            arr = uuid.Reverse().ToArray();
            for (var i = 0; i < arr.Count(); i += 2) {
                var temp = arr[i];
                arr[i] = arr[i + 1];
                arr[i + 1] = temp;
            }
            return new string(arr);
        }

        #endregion


        #region Debugging

        /// <summary>
        /// Returns the peripheral address, so log lines that print the connection show which device
        /// it is.
        /// </summary>
        public override string ToString() {
            return string.Format(_bleAddress);
        }
        /// <summary>
        /// Receives the service's broadcasts for every device and forwards only those whose address
        /// extra matches this connection. Each action becomes a raise of one of the parent's
        /// private events.
        /// </summary>
        private class PeripheralBroadcastReceiver : BroadcastReceiver
        {
            private string _address;
            /// <summary>
            /// Weak so that the registration with the application context does not keep the
            /// connection alive; once the parent is collected, broadcasts are dropped.
            /// </summary>
            private WeakReference<AndroidDeviceConnection> _parent;
            public PeripheralBroadcastReceiver(string address,AndroidDeviceConnection parent)
            {
                _address = address;
                _parent = new WeakReference<AndroidDeviceConnection>(parent);
            }
            public override void OnReceive(Context context, Intent intent)
            {
                var address = intent.GetStringExtra("com.zenrovio.bledevice.BluetoothLeService.ADDRESS");
                if (address != _address) { return; }
                AndroidDeviceConnection parent;
                if (!_parent.TryGetTarget(out parent)) {
                    return;
                }

                var action = intent.Action;
                switch (action) {
                    case "com.zenrovio.bledevice.BluetoothLeService.ACTION_DATA_AVAILABLE":
                        var characteristic = intent.GetStringExtra(
                            "com.zenrovio.bledevice.BluetoothLeService.EXTRA_STRING_CHARACTERISTIC");
                        var t = intent.GetByteArrayExtra("com.zenrovio.bledevice.BluetoothLeService.EXTRA_BYTE_DATA");
                        Log.Debug(AndroidDeviceConnection.TAG,
                            "In CharacteristicReturned for : " + characteristic);
                        // The broadcast's address and characteristic are passed on, but the read
                        // handler checks neither.
                        parent._characteristicRead?.Invoke(this, new CharacteristicUpdatedEventArgs(characteristic, t, address));
                        break;
                    case "com.zenrovio.bledevice.BluetoothLeService.ACTION_CHARACTERISTIC_WROTE":
                        // The written characteristic is not read from the intent, so any
                        // acknowledgement completes every pending write.
                        parent._charWritten?.Invoke(this, new BoolEventArgs(true));
                        break;
                    case "com.zenrovio.bledevice.BluetoothLeService.ACTION_READ_REMOTE_RSSI":
                        var rssi = intent.GetIntExtra("com.zenrovio.bledevice.BluetoothLeService.EXTRA_RSSI", 0);
                        parent._rssiRead?.Invoke(this, new RSSIUpdatedEventArgs(rssi));
                        break;
                    case "com.zenrovio.bledevice.BluetoothLeService.ACTION_DESCRIPTOR_WROTE":
                        parent._notificationSet?.Invoke(this, new BoolEventArgs(true));
                        break;
                    case "com.zenrovio.bledevice.BluetoothLeService.ACTION_ACTION_GATT_SET_NOTIFY_ERROR":
                        parent._notificationSet?.Invoke(this, new BoolEventArgs(false));
                        break;
                    case "com.zenrovio.bledevice.BluetoothLeService.ACTION_ACTION_GATT_READ_ERROR":
                        // Read errors and write errors both raise the shared cancel event. Either
                        // one cancels every pending operation on this connection, including RSSI
                        // reads, SSI exchanges and notification requests.
                        parent._taskCancelled?.Invoke(this, new EventArgs());
                        break;
                    case "com.zenrovio.bledevice.BluetoothLeService.ACTION_SSI_DATA_AVAILABLE":
                        var ssiNextByteData = intent.GetByteArrayExtra("com.zenrovio.bledevice.BluetoothLeService.EXTRA_BYTE_DATA");
                        // Labels the data with SSILast and a placeholder address; SSIExchange uses
                        // only Data and Error.
                        parent._ssiDataReady?.Invoke(this, new CharacteristicUpdatedEventArgs(SHIPGattAttributes.SSILast,  ssiNextByteData, "Not Required"));
                        break;
                    case "com.zenrovio.bledevice.BluetoothLeService.ACTION_GATT_SSI_ERROR":
                        // Uses the error-flag constructor, which SSIExchange turns into a
                        // cancelled task.
                        parent._ssiDataReady?.Invoke(this, new CharacteristicUpdatedEventArgs(SHIPGattAttributes.SSILast, true));
                        break;
                    case "com.zenrovio.bledevice.BluetoothLeService.ACTION_LONG_SSI_CHARACTERISTIC_REQUEST_COMPLETED":
                        // The extra is read only when a request is waiting; with no subscriber the
                        // broadcast is dropped.
                        if (parent._ssiCharactericSet != null) {
                            var readWrite = intent.GetBooleanExtra("com.zenrovio.bledevice.BluetoothLeService.EXTRA_BOOL_DATA", false);
                            parent._ssiCharactericSet(this, new BoolEventArgs(readWrite));
                        }
                        break;
                    case "com.zenrovio.bledevice.BluetoothLeService.ACTION_ACTION_GATT_WRITE_ERROR":
                        parent._taskCancelled?.Invoke(this, new EventArgs());
                        break;
                }
            }
        }
        #endregion
    }
}
