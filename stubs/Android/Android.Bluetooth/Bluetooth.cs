// Stands in for Android.Bluetooth: the stand-in phone has a Bluetooth adapter
// that is on, has no bonded devices but those the host pairs (Device.PairDevice: stand-in aids, which the
// BLE binding reaches) and finds none itself
// (no radio: nothing leaves the process).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Bluetooth
{
	public enum GattConnectionPriority
	{
		Balanced = 0,
		High = 1,
		LowPower = 2
	}

	public enum Bond
	{
		None = 10,
		Bonding = 11,
		Bonded = 12
	}

	public enum State
	{
		Off = 10,
		TurningOn = 11,
		On = 12,
		TurningOff = 13
	}

	public sealed class BluetoothDevice : Java.Lang.Object, Android.OS.IParcelable
	{
		public const string ActionBondStateChanged = "android.bluetooth.device.action.BOND_STATE_CHANGED";
		public const string ExtraBondState = "android.bluetooth.device.extra.BOND_STATE";
		public const string ExtraDevice = "android.bluetooth.device.extra.DEVICE";

		internal BluetoothDevice(string address, string name) { Address = address; Name = name; }

		public string Address { get; }
		public string Name { get; }
		public Bond BondState { get { return BluetoothAdapter.Instance.IsPaired(Address) ? Bond.Bonded : Bond.None; } }
	}

	public sealed class BluetoothAdapter : Java.Lang.Object
	{
		public const string ActionRequestEnable = "android.bluetooth.adapter.action.REQUEST_ENABLE";
		public const string ActionStateChanged = "android.bluetooth.adapter.action.STATE_CHANGED";
		public const string ExtraState = "android.bluetooth.adapter.extra.STATE";
		public const string ExtraPreviousState = "android.bluetooth.adapter.extra.PREVIOUS_STATE";

		internal static readonly BluetoothAdapter Instance = new BluetoothAdapter();

		public static BluetoothAdapter DefaultAdapter { get { return Instance; } }

		public bool IsEnabled { get { return true; } }
		public State State { get { return State.On; } }
		public string Name { get { return "StandIn"; } }
		readonly List<BluetoothDevice> _paired = new List<BluetoothDevice>();

		public ICollection<BluetoothDevice> BondedDevices { get { lock (_paired) return new List<BluetoothDevice>(_paired); } }

		/// <summary>Pairs a device with the phone (as in its Bluetooth settings); null unpairs all.</summary>
		internal void Pair(string address, string name)
		{
			lock (_paired)
			{
				if (address == null)
					_paired.Clear();
				else if (!IsPaired(address))
					_paired.Add(new BluetoothDevice(address, name));
			}
		}

		internal bool IsPaired(string address)
		{
			lock (_paired)
				return _paired.Exists(d => d.Address == address);
		}
		public bool IsDiscovering { get { return false; } }
		/// <summary>
		/// A scan never starts here and false comes back, where Android returns true once discovery
		/// has begun.
		/// </summary>
		public bool StartDiscovery() { return false; }
		public bool CancelDiscovery() { return true; }
		/// <summary>
		/// Any address string is accepted, and the device's name is always null. Android throws
		/// IllegalArgumentException for an address that is not a valid Bluetooth address.
		/// </summary>
		public BluetoothDevice GetRemoteDevice(string address) { return new BluetoothDevice(address, null); }
	}

	public sealed class BluetoothManager : Java.Lang.Object
	{
		public BluetoothAdapter Adapter { get { return BluetoothAdapter.Instance; } }
	}

	public class BluetoothGattCharacteristic : Java.Lang.Object
	{
		public BluetoothGattCharacteristic(Java.Util.UUID uuid, int properties, int permissions) { Uuid = uuid; }
		public Java.Util.UUID Uuid { get; }
	}
}
