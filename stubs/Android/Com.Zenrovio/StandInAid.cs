// Stands in for the hearing aids themselves (a device, reached through the BLE binding in Bledevice.cs):
// each aid the host pairs is bonded with the phone and in range until taken away, and holds the values
// of its GATT characteristics under the app's identifiers (evlaLio.Common/Constants.Bluetooth.cs), in the byte formats the
// app's readers take. A write changes the value held, a read returns it; the host changes the battery
// level, which the aid notifies when the app listens to it. Aids pair in twos: the first
// of two is a left aid, the second its right partner, and each holds its own id (its Bluetooth address
// as a number) and its partner's. Every write is logged (tag StandInAid).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Android.Util;

namespace Com.Zenrovio.Bledevice
{
	internal class StandInAid
	{
		internal const string DeviceInformationService = "0000180A-0000-1000-8000-00805F9B34FB";
		const string ManufacturerName = "00002A29-0000-1000-8000-00805F9B34FB";
		const string Side = "896C990A-D4EA-11E1-AF54-58B035FEA743";
		const string HearingAidId = "896C9932-D4EA-11E1-AF55-58B035FEA743";
		const string OtherHearingAidId = "896C9950-D4EA-11E1-AF56-58B035FEA743";
		const string AudioConfiguration = "896C9748-D4EA-11E1-AF48-58B035FEA743";
		const string TinnitusConfiguration = "5446daa2-d711-11e4-b9d6-1681e6b88ec1";
		const string HAConfiguration = "5446e04c-d711-11e4-b9d6-1681e6b88ec1";
		const string MemorySelection = "896C978E-D4EA-11E1-AF4A-58B035FEA743";
		const string AvailableProgramsBitmask = "896C9978-D4EA-11E1-AF57-58B035FEA743";
		const string SelectedProgramID = "896C9874-D4EA-11E1-AF50-58B035FEA743";
		const string SelectedProgramName = "896C9770-D4EA-11E1-AF49-58B035FEA743";
		internal const string BatteryLevel = "896C9720-D4EA-11E1-AF47-58B035FEA743";
		const string HaInfo = "896C98BA-d4EA-11E1-AF52-58B035FEA743";
		/// <summary>The product family of the aids (demo mode's Lion flagship).</summary>
		const int ProductFamily = 900;

		static readonly List<StandInAid> _aids = new List<StandInAid>();

		readonly Dictionary<string, byte[]> _values = new Dictionary<string, byte[]>(StringComparer.OrdinalIgnoreCase);
		readonly Dictionary<string, string> _names = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		readonly HashSet<string> _notifying = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
		readonly List<string> _programNames = new List<string> { "Normal", "Restaurant", "Music", "Outdoor", "Custom" };
		StandInAid _partner;

		StandInAid(string address, string name, bool right)
		{
			ulong number;
			if (address == null || !ulong.TryParse(address.Replace(":", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out number))
				throw new ArgumentException("'" + address + "' is not a Bluetooth address");
			Address = address;
			Name = name;
			Id = number.ToString(CultureInfo.InvariantCulture);
			Right = right;
			Rssi = right ? -64 : -58;
			Hold(Side, "Side", (byte)(right ? 1 : 0));
			Hold(HearingAidId, "HearingAidId", Encoding.UTF8.GetBytes(Id));
			Hold(OtherHearingAidId, "OtherHearingAidId");
			// Mute state, volume (of 255) and noise control.
			Hold(AudioConfiguration, "AudioConfiguration", 0, 104, 0);
			// Mute state and stimulus level.
			Hold(TinnitusConfiguration, "TinnitusConfiguration", 0, 104);
			// Default mic volume, default tinnitus level and the memories (bits) with tinnitus on.
			Hold(HAConfiguration, "HAConfiguration", 104, 104, 1);
			Hold(MemorySelection, "MemorySelection", 0);
			Hold(AvailableProgramsBitmask, "AvailableProgramsBitmask", (byte)((1 << _programNames.Count) - 1));
			Hold(SelectedProgramID, "SelectedProgramID", 0);
			Hold(SelectedProgramName, "SelectedProgramName");
			// Of 10.
			Hold(BatteryLevel, "BatteryLevel", 8);
			// Firmware version 8.1.0.0, two reserved bytes, firmware configuration 8.1.1.1.1 (demo
			// mode's) and the SSI application id.
			Hold(SHIPGattAttributes.VersionNumbers, "VersionNumbers", 8, 1, 0, 0, 0, 0, 8, 1, 1, 1, 1, 0);
			Hold(HaInfo, "HaInfo");
			Hold(ManufacturerName, "ManufacturerName", Encoding.UTF8.GetBytes("Zenrovio"));
		}

		public string Address { get; }
		public string Name { get; private set; }
		public string Id { get; }
		public bool Right { get; }
		public bool InRange { get; private set; }
		public bool Connected { get; set; }
		public int Rssi { get; }

		void Hold(string uuid, string name, params byte[] value)
		{
			_values[uuid] = value;
			_names[uuid] = name;
		}

		// ---- the aids around the phone

		/// <summary>Pairs an aid with the phone and puts it in range (an aid paired before comes back
		/// in range); the aid made after a lone left aid is its right partner.</summary>
		internal static StandInAid PutInRange(string address, string name)
		{
			lock (_aids)
			{
				var aid = Find(address);
				if (aid == null)
				{
					var single = _aids.LastOrDefault(a => !a.Right && a._partner == null);
					aid = new StandInAid(address, name, single != null);
					if (single != null)
					{
						aid._partner = single;
						single._partner = aid;
						aid._values[OtherHearingAidId] = Encoding.UTF8.GetBytes(single.Id);
						single._values[OtherHearingAidId] = Encoding.UTF8.GetBytes(aid.Id);
					}
					_aids.Add(aid);
				}
				aid.Name = name;
				aid.InRange = true;
				return aid;
			}
		}

		/// <summary>Takes an aid out of range (switched off); true when it was connected.</summary>
		internal static bool TakeAway(string address)
		{
			lock (_aids)
			{
				var aid = Find(address);
				if (aid == null)
					throw new ArgumentException("No aid at " + address + " was paired");
				aid.InRange = false;
				var connected = aid.Connected;
				aid.Connected = false;
				return connected;
			}
		}

		/// <summary>Forgets every aid; returns the addresses of those that were connected.</summary>
		internal static string[] RemoveAll()
		{
			lock (_aids)
			{
				var connected = _aids.Where(a => a.Connected).Select(a => a.Address).ToArray();
				_aids.Clear();
				return connected;
			}
		}

		internal static StandInAid Find(string address)
		{
			lock (_aids)
				return _aids.FirstOrDefault(a => a.Address == address);
		}

		internal static StandInAid[] AllInRange
		{
			get { lock (_aids) return _aids.Where(a => a.InRange).ToArray(); }
		}

		// ---- its characteristics

		internal bool Has(string serviceUuid, string uuid)
		{
			if (uuid == null || !_values.ContainsKey(uuid))
				return false;
			bool information = string.Equals(uuid, ManufacturerName, StringComparison.OrdinalIgnoreCase);
			return serviceUuid == null || string.Equals(serviceUuid, information ? DeviceInformationService : SHIPGattAttributes.ShipService, StringComparison.OrdinalIgnoreCase);
		}

		internal byte[] Read(string uuid)
		{
			lock (this)
			{
				if (string.Equals(uuid, SelectedProgramName, StringComparison.OrdinalIgnoreCase))
					return Encoding.UTF8.GetBytes(ProgramName(_values[SelectedProgramID][0]) ?? "");
				if (string.Equals(uuid, HaInfo, StringComparison.OrdinalIgnoreCase))
					return VendorData();
				return (byte[])_values[uuid].Clone();
			}
		}

		/// <summary>Takes a written value; returns the notifications the aid sends in answer (its HA
		/// info, in transfer-size pieces, when the app asks for it and listens).</summary>
		internal List<byte[]> Write(string uuid, byte[] value)
		{
			lock (this)
			{
				Log.Info("StandInAid", Address + " (" + (Right ? "right" : "left") + ") " + _names[uuid] + " <- " + BitConverter.ToString(value));
				var answer = new List<byte[]>();
				if (string.Equals(uuid, SelectedProgramName, StringComparison.OrdinalIgnoreCase))
				{
					int index = _values[SelectedProgramID][0];
					if (index < _programNames.Count)
						_programNames[index] = Encoding.UTF8.GetString(value);
				}
				else if (string.Equals(uuid, HaInfo, StringComparison.OrdinalIgnoreCase))
				{
					if (_notifying.Contains(HaInfo))
					{
						var info = VendorData();
						for (int i = 0; i < info.Length; i += SHIPGattAttributes.BleTransferSize)
							answer.Add(info.Skip(i).Take(SHIPGattAttributes.BleTransferSize).ToArray());
					}
				}
				else
					_values[uuid] = (byte[])value.Clone();
				return answer;
			}
		}

		/// <summary>The aid's battery level changes; returns the notification the aid sends (its new
		/// value) when the app listens to it, else null.</summary>
		internal byte[] SetBatteryLevel(byte level)
		{
			lock (this)
			{
				Log.Info("StandInAid", Address + " (" + (Right ? "right" : "left") + ") BatteryLevel = " + level);
				_values[BatteryLevel] = new[] { level };
				return Connected && _notifying.Contains(BatteryLevel) ? new[] { level } : null;
			}
		}

		internal void SetNotifying(string uuid, bool enabled)
		{
			lock (this)
			{
				if (enabled)
					_notifying.Add(uuid);
				else
					_notifying.Remove(uuid);
			}
		}

		string ProgramName(int index)
		{
			return index < _programNames.Count ? _programNames[index] : null;
		}

		/// <summary>The HA info: a byte that counts what follows, then V6 vendor data (the layout of
		/// evlaLio.Logic's VendorDataFieldDecoder.BluetoothV6Decoders): version, product family, the right-side
		/// flag, and the aid's own and its partner's id as ASCII digits (wireless and paired aid
		/// address).</summary>
		byte[] VendorData()
		{
			var data = new byte[102];
			data[0] = 6;
			data[1] = ProductFamily >> 8;
			data[2] = ProductFamily & 0xFF;
			if (Right)
				data[17] |= 1 << 1;
			Encoding.ASCII.GetBytes(Id, 0, Id.Length, data, 62);
			if (_partner != null)
				Encoding.ASCII.GetBytes(_partner.Id, 0, _partner.Id.Length, data, 82);
			return new[] { (byte)data.Length }.Concat(data).ToArray();
		}
	}
}
