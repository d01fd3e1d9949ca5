// Stands in for the AltBeacon binding (AltBeaconOrg.BoundBeacon): a beacon manager that binds at once
// and keeps the regions it is asked to monitor; with no Bluetooth radio it never ranges a beacon or
// sees a region entered.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Content;
using Android.Runtime;

namespace AltBeaconOrg.BoundBeacon
{
	public sealed class Identifier : Java.Lang.Object
	{
		readonly string _text;

		Identifier(string text) { _text = text; }

		public static Identifier Parse(string stringValue)
		{
			if (stringValue == null)
				throw new Java.Lang.IllegalArgumentException("Identifiers cannot be constructed from null pointers");
			return new Identifier(stringValue.ToLowerInvariant());
		}

		public static Identifier FromInt(int intValue)
		{
			if (intValue < 0 || intValue > 0xffff)
				throw new Java.Lang.IllegalArgumentException("Identifiers can only be constructed from integers between 0 and 65535.");
			return new Identifier(intValue.ToString(CultureInfo.InvariantCulture));
		}

		public int ToInt()
		{
			if (_text.StartsWith("0x", StringComparison.Ordinal))
				return int.Parse(_text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			return int.Parse(_text, CultureInfo.InvariantCulture);
		}

		public override string ToString() { return _text; }
		public override bool Equals(object obj) { return obj is Identifier i && i._text == _text; }
		public override int GetHashCode() { return _text.GetHashCode(); }
	}

	public class Beacon : Java.Lang.Object
	{
		public Identifier Id1 { get; protected set; }
		public Identifier Id2 { get; protected set; }
		public Identifier Id3 { get; protected set; }
		public double Distance { get; protected set; }
		public int Rssi { get; protected set; }
	}

	public class Region : Java.Lang.Object
	{
		public Region(string uniqueId, Identifier id1, Identifier id2, Identifier id3)
		{
			UniqueId = uniqueId; Id1 = id1; Id2 = id2; Id3 = id3;
		}

		public string UniqueId { get; }
		public Identifier Id1 { get; }
		public Identifier Id2 { get; }
		public Identifier Id3 { get; }

		public override bool Equals(object obj) { return obj is Region r && r.UniqueId == UniqueId; }
		public override int GetHashCode() { return UniqueId.GetHashCode(); }
	}

	public class BeaconParser : Java.Lang.Object
	{
		public string Layout { get; private set; }
		public BeaconParser SetBeaconLayout(string beaconLayout) { Layout = beaconLayout; return this; }
	}

	public interface IBeaconConsumer : IJavaObject
	{
		Context ApplicationContext { get; }
		bool BindService(Intent intent, IServiceConnection serviceConnection, Bind flags);
		void OnBeaconServiceConnect();
		void UnbindService(IServiceConnection serviceConnection);
	}

	public interface IRangeNotifier : IJavaObject
	{
		void DidRangeBeaconsInRegion(ICollection<Beacon> beacons, Region region);
	}

	public interface IMonitorNotifier : IJavaObject
	{
		void DidDetermineStateForRegion(int state, Region region);
		void DidEnterRegion(Region region);
		void DidExitRegion(Region region);
	}

	public sealed class BeaconManager : Java.Lang.Object
	{
		static BeaconManager _instance;
		readonly List<IBeaconConsumer> _consumers = new List<IBeaconConsumer>();
		readonly List<Region> _monitored = new List<Region>();
		readonly List<Region> _ranged = new List<Region>();

		BeaconManager() { }

		public static BeaconManager GetInstanceForApplication(Context context)
		{
			return _instance ?? (_instance = new BeaconManager());
		}

		public IList<BeaconParser> BeaconParsers { get; } = new List<BeaconParser>();
		public ICollection<Region> MonitoredRegions { get { lock (_monitored) return new List<Region>(_monitored); } }
		public ICollection<Region> RangedRegions { get { lock (_ranged) return new List<Region>(_ranged); } }
		internal IMonitorNotifier MonitorNotifier { get; private set; }
		internal IRangeNotifier RangeNotifier { get; private set; }

		/// <summary>The beacon service is in-process: the consumer is connected on the main looper.</summary>
		public void Bind(IBeaconConsumer consumer)
		{
			lock (_consumers)
			{
				if (_consumers.Contains(consumer))
					return;
				_consumers.Add(consumer);
			}
			Android.App.ActivityThread.Post(consumer.OnBeaconServiceConnect);
		}

		public void Unbind(IBeaconConsumer consumer) { lock (_consumers) _consumers.Remove(consumer); }
		public bool IsBound(IBeaconConsumer consumer) { lock (_consumers) return _consumers.Contains(consumer); }

		public void SetBackgroundMode(bool backgroundMode) { }
		public void SetForegroundScanPeriod(long p) { }
		public void SetForegroundBetweenScanPeriod(long p) { }
		public void SetBackgroundScanPeriod(long p) { }
		public void SetBackgroundBetweenScanPeriod(long p) { }
		public void UpdateScanPeriods() { }

		public void SetMonitorNotifier(IMonitorNotifier notifier) { MonitorNotifier = notifier; }
		public void SetRangeNotifier(IRangeNotifier notifier) { RangeNotifier = notifier; }

		static void Put(List<Region> list, Region region)
		{
			lock (list)
			{
				list.Remove(region);
				list.Add(region);
			}
		}

		static void Take(List<Region> list, Region region)
		{
			lock (list)
				list.Remove(region);
		}

		public void StartMonitoringBeaconsInRegion(Region region) { Put(_monitored, region); }
		public void StopMonitoringBeaconsInRegion(Region region) { Take(_monitored, region); }
		public void StartRangingBeaconsInRegion(Region region) { Put(_ranged, region); }
		public void StopRangingBeaconsInRegion(Region region) { Take(_ranged, region); }
	}
}
