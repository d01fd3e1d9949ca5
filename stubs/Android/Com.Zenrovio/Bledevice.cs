// Stands in for the maker's BLE device binding (Com.Zenrovio.Bledevice, Com.Zenrovio.Bledevice.Scan):
// the hearing-aid link is a device, so this is a plain stand-in with no aids in range. Scans finish
// without finding any; a connect attempt fails (its broadcast says so); no characteristic exists.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;

namespace Com.Zenrovio.Bledevice
{
	/// <summary>The GATT names of the aids' service and characteristics (stand-in identifiers: no aid
	/// answers to them).</summary>
	public static class SHIPGattAttributes
	{
		public const string ShipService = "5a000000-0000-4000-8000-00000000f000";
		public const string SSINext = "5a000000-0000-4000-8000-00000000f001";
		public const string SSILast = "5a000000-0000-4000-8000-00000000f002";
		public const string SSINextLong = "5a000000-0000-4000-8000-00000000f003";
		public const string SSILastLong = "5a000000-0000-4000-8000-00000000f004";
		public const string VersionNumbers = "5a000000-0000-4000-8000-00000000f005";
		public const int BleTransferSize = 20;
	}

	public class BluetoothLeService : Service
	{
		const string Prefix = "com.zenrovio.bledevice.BluetoothLeService.";

		public const string ActionGattConnected = Prefix + "ACTION_GATT_CONNECTED";
		public const string ActionGattDisconnected = Prefix + "ACTION_GATT_DISCONNECTED";
		public const string ActionGattServicesDiscovered = Prefix + "ACTION_GATT_SERVICES_DISCOVERED";
		public const string ActionActionGattConnectFailed = Prefix + "ACTION_ACTION_GATT_CONNECT_FAILED";
		public const string ActionCharUpdated = Prefix + "ACTION_CHAR_UPDATED";
		public const string ActionDataAvailable = Prefix + "ACTION_DATA_AVAILABLE";
		public const string ActionCharacteristicWrote = Prefix + "ACTION_CHARACTERISTIC_WROTE";
		public const string ActionDescriptorWrote = Prefix + "ACTION_DESCRIPTOR_WROTE";
		public const string ActionReadRemoteRssi = Prefix + "ACTION_READ_REMOTE_RSSI";
		public const string ActionActionGattReadError = Prefix + "ACTION_ACTION_GATT_READ_ERROR";
		public const string ActionActionGattWriteError = Prefix + "ACTION_ACTION_GATT_WRITE_ERROR";
		public const string ActionActionGattSetNotifyError = Prefix + "ACTION_ACTION_GATT_SET_NOTIFY_ERROR";
		public const string ActionGattSsiError = Prefix + "ACTION_GATT_SSI_ERROR";
		public const string ActionSsiDataAvailable = Prefix + "ACTION_SSI_DATA_AVAILABLE";
		public const string ActionLongSsiCharacteristicRequestCompleted = Prefix + "ACTION_LONG_SSI_CHARACTERISTIC_REQUEST_COMPLETED";
		public const string Address = Prefix + "ADDRESS";
		public const string ExtraByteData = Prefix + "EXTRA_BYTE_DATA";
		public const string ExtraStringCharacteristic = Prefix + "EXTRA_STRING_CHARACTERISTIC";
		public const string ExtraRssi = Prefix + "EXTRA_RSSI";
		public const string ExtraBoolData = Prefix + "EXTRA_BOOL_DATA";

		public class LocalBinder : Binder
		{
			public LocalBinder(BluetoothLeService service) { Service = service; }
			public BluetoothLeService Service { get; }
		}

		public override IBinder OnBind(Intent intent) { return new LocalBinder(this); }

		void Broadcast(string action, string address, string characteristic = null)
		{
			var intent = new Intent(action);
			intent.PutExtra(Address, address);
			if (characteristic != null)
				intent.PutExtra(ExtraStringCharacteristic, characteristic);
			SendBroadcast(intent);
		}

		public bool IsConnected(string address) { return false; }

		/// <summary>No aid answers: the attempt fails (reported by broadcast).</summary>
		public bool Connect(string address)
		{
			Broadcast(ActionActionGattConnectFailed, address);
			return false;
		}

		public void Disconnect(string address) { }
		public IList<string> GetSupportedGattServices(string address) { return new List<string>(); }
		public BluetoothGattCharacteristic GetGattCharacteristic(string address, string serviceUuid, string characteristicUuid) { return null; }
		public void ReadCharacteristic(string address, string serviceUuid, string characteristicUuid) { Broadcast(ActionActionGattReadError, address, characteristicUuid); }
		public void WriteCharacteristic(string address, string serviceUuid, string characteristicUuid, byte[] data) { Broadcast(ActionActionGattWriteError, address, characteristicUuid); }
		public void SetCharacteristicNotification(string address, string serviceUuid, string characteristicUuid, bool enabled) { Broadcast(ActionActionGattSetNotifyError, address, characteristicUuid); }
		public void ReadRSSI(string address) { }
		public void TransmitSSI(string address, byte[] data, string serviceUuid, string nextCharacteristic, string lastCharacteristic) { Broadcast(ActionGattSsiError, address); }
		public void ExchangeHearingAidData(string address, byte[] data, string serviceUuid, string nextCharacteristic, string lastCharacteristic) { Broadcast(ActionGattSsiError, address); }
		public void RequestLongSSICharacteristics(string address) { Broadcast(ActionGattSsiError, address); }
		public bool RequestConnectionPriorityChange(string address, int priority) { return false; }
	}
}

namespace Com.Zenrovio.Bledevice.Scan
{
	public class BLEScanService : Service
	{
		const string Prefix = "com.zenrovio.bledevice.scan.BLEScanService.";

		public const string ActionNewDeviceFound = Prefix + "ACTION_NEW_DEVICE_FOUND";
		public const string ActionScanComplete = Prefix + "ACTION_SCAN_COMPLETE";
		public const string ExtraAddress = Prefix + "EXTRA_ADDRESS";
		public const string ExtraName = Prefix + "EXTRA_NAME";
		public const string ExtraBonded = Prefix + "EXTRA_BONDED";

		public class LocalBinder : Binder
		{
			public LocalBinder(BLEScanService service) { Service = service; }
			public BLEScanService Service { get; }
		}

		public override IBinder OnBind(Intent intent) { return new LocalBinder(this); }

		public ICollection<BluetoothDevice> BondedDevices { get { return BluetoothAdapter.DefaultAdapter.BondedDevices; } }

		/// <summary>Scans for aids: none are in range, so the scan completes at once.</summary>
		public void GetZenrovioAids()
		{
			SendBroadcast(new Intent(ActionScanComplete));
		}

		public void StopScan() { }
	}
}
