// Stands in for the maker's BLE device binding (Com.Zenrovio.Bledevice, Com.Zenrovio.Bledevice.Scan):
// the hearing-aid link is a device, so this is a plain stand-in over the stand-in aids (StandInAid.cs)
// that the host pairs. A scan reports the aids in range (and those that come in range while it runs);
// a connect reaches an aid in range, else fails after a while; reads, writes and notifications go to
// the connected aid's characteristics, each answered by the broadcast the binding sends. The aids speak
// no SSI (the instrument protocol is absent) and offer no long SSI characteristics.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.OS;

namespace Com.Zenrovio.Bledevice
{
	/// <summary>The GATT names of the aids' service and characteristics: the app's (evlaLio.Common/Constants.Bluetooth.cs);
	/// the app names no long SSI characteristics, which no stand-in aid offers.</summary>
	public static class SHIPGattAttributes
	{
		public const string ShipService = "896C9518-D4EA-11E1-AF45-58B035FEA743";
		public const string SSINext = "896c97b6-d4ea-11e1-af4b-58b035fea743";
		public const string SSILast = "896c97de-d4ea-11e1-af4c-58b035fea743";
		public const string SSINextLong = "5a000000-0000-4000-8000-00000000f003";
		public const string SSILastLong = "5a000000-0000-4000-8000-00000000f004";
		public const string VersionNumbers = "896C96EE-D4EA-11E1-AF46-58B035FEA743";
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

		internal static void Broadcast(string action, string address, string characteristic = null, byte[] data = null)
		{
			var intent = new Intent(action);
			intent.PutExtra(Address, address);
			if (characteristic != null)
				intent.PutExtra(ExtraStringCharacteristic, characteristic.ToLowerInvariant());
			if (data != null)
				intent.PutExtra(ExtraByteData, data);
			Application.Context.SendBroadcast(intent);
		}

		/// <summary>The connected aid at an address, else null.</summary>
		static StandInAid Aid(string address)
		{
			var aid = StandInAid.Find(address);
			return aid != null && aid.Connected ? aid : null;
		}

		public bool IsConnected(string address) { return Aid(address) != null; }

		/// <summary>How long an attempt to connect waits for an aid out of range.</summary>
		const int ConnectTimeoutMillis = 3000;

		/// <summary>An aid in range connects (reported by broadcast); else the attempt waits for it and
		/// fails when it does not come in range.</summary>
		public bool Connect(string address)
		{
			if (!Reach(address))
				new Handler(Looper.MainLooper).PostDelayed(() =>
				{
					if (!Reach(address))
						Broadcast(ActionActionGattConnectFailed, address);
				}, ConnectTimeoutMillis);
			return true;
		}

		static bool Reach(string address)
		{
			var aid = StandInAid.Find(address);
			if (aid == null || !aid.InRange)
				return false;
			aid.Connected = true;
			Broadcast(ActionGattConnected, address);
			return true;
		}

		public void Disconnect(string address)
		{
			var aid = Aid(address);
			if (aid == null)
				return;
			aid.Connected = false;
			Broadcast(ActionGattDisconnected, address);
		}

		public IList<string> GetSupportedGattServices(string address)
		{
			return Aid(address) != null ? new List<string> { SHIPGattAttributes.ShipService, StandInAid.DeviceInformationService } : new List<string>();
		}

		public BluetoothGattCharacteristic GetGattCharacteristic(string address, string serviceUuid, string characteristicUuid)
		{
			var aid = Aid(address);
			return aid != null && aid.Has(serviceUuid, characteristicUuid) ? new BluetoothGattCharacteristic(Java.Util.UUID.FromString(characteristicUuid), 0, 0) : null;
		}

		public void ReadCharacteristic(string address, string serviceUuid, string characteristicUuid)
		{
			var aid = Aid(address);
			if (aid != null && aid.Has(serviceUuid, characteristicUuid))
				Broadcast(ActionDataAvailable, address, characteristicUuid, aid.Read(characteristicUuid));
			else
				Broadcast(ActionActionGattReadError, address, characteristicUuid);
		}

		public void WriteCharacteristic(string address, string serviceUuid, string characteristicUuid, byte[] data)
		{
			var aid = Aid(address);
			if (aid == null || !aid.Has(serviceUuid, characteristicUuid))
			{
				Broadcast(ActionActionGattWriteError, address, characteristicUuid);
				return;
			}
			var answer = aid.Write(characteristicUuid, data);
			Broadcast(ActionCharacteristicWrote, address, characteristicUuid);
			foreach (var piece in answer)
				Broadcast(ActionCharUpdated, address, characteristicUuid, piece);
		}

		public void SetCharacteristicNotification(string address, string serviceUuid, string characteristicUuid, bool enabled)
		{
			var aid = Aid(address);
			if (aid == null || !aid.Has(serviceUuid, characteristicUuid))
			{
				Broadcast(ActionActionGattSetNotifyError, address, characteristicUuid);
				return;
			}
			aid.SetNotifying(characteristicUuid, enabled);
			Broadcast(ActionDescriptorWrote, address, characteristicUuid);
		}

		public void ReadRSSI(string address)
		{
			var aid = Aid(address);
			if (aid == null)
				return;
			var intent = new Intent(ActionReadRemoteRssi);
			intent.PutExtra(Address, address);
			intent.PutExtra(ExtraRssi, aid.Rssi);
			Application.Context.SendBroadcast(intent);
		}

		public void TransmitSSI(string address, byte[] data, string serviceUuid, string nextCharacteristic, string lastCharacteristic) { Broadcast(ActionGattSsiError, address); }
		public void ExchangeHearingAidData(string address, byte[] data, string serviceUuid, string nextCharacteristic, string lastCharacteristic) { Broadcast(ActionGattSsiError, address); }

		/// <summary>Answers whether the aid offers the long SSI characteristics: none does.</summary>
		public void RequestLongSSICharacteristics(string address)
		{
			var intent = new Intent(ActionLongSsiCharacteristicRequestCompleted);
			intent.PutExtra(Address, address);
			intent.PutExtra(ExtraBoolData, false);
			Application.Context.SendBroadcast(intent);
		}

		public bool RequestConnectionPriorityChange(string address, int priority) { return IsConnected(address); }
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

		/// <summary>How long a scan runs.</summary>
		const int ScanMillis = 5000;
		static BLEScanService _scanning;

		/// <summary>Scans for aids: reports those in range and those that come in range while the scan
		/// runs (each with its bond state), then completes.</summary>
		public void GetZenrovioAids()
		{
			_scanning = this;
			foreach (var aid in StandInAid.AllInRange)
				Found(aid);
			new Handler(Looper.MainLooper).PostDelayed(() =>
			{
				if (_scanning != this)
					return;
				_scanning = null;
				SendBroadcast(new Intent(ActionScanComplete));
			}, ScanMillis);
		}

		/// <summary>An aid came in range: a running scan reports it.</summary>
		internal static void Report(StandInAid aid)
		{
			_scanning?.Found(aid);
		}

		void Found(StandInAid aid)
		{
			var intent = new Intent(ActionNewDeviceFound);
			intent.PutExtra(ExtraAddress, aid.Address);
			intent.PutExtra(ExtraName, aid.Name);
			intent.PutExtra(ExtraBonded, BluetoothAdapter.DefaultAdapter.IsPaired(aid.Address));
			SendBroadcast(intent);
		}

	}
}
