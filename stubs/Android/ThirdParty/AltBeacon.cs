// Stands in for the AltBeacon binding (AltBeaconOrg.BoundBeacon): a beacon manager that binds at once
// and keeps the regions it is asked to monitor and range. There is no Bluetooth radio: the beacons in
// range are those the host places (and takes away). Each scan cycle (on the beacon service's own
// thread) a monitored region that a beacon in range matches is entered, one that none matches any more
// is left, and each ranged region hears of the beacons in range that match it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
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
		internal Beacon(string uuid, int major, int minor, double meters)
		{
			Id1 = Identifier.Parse(uuid);
			Id2 = Identifier.FromInt(major);
			Id3 = Identifier.FromInt(minor);
			Distance = meters;
			// Log-distance path loss from a 1 m power of -59 dBm.
			Rssi = (int)Math.Round(-59 - 20 * Math.Log10(Math.Max(meters, 0.01)));
		}

		protected Beacon() { }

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

		/// <summary>A beacon is in the region when each identifier the region names is the beacon's.</summary>
		internal bool Matches(Beacon b)
		{
			return (Id1 == null || Id1.Equals(b.Id1)) && (Id2 == null || Id2.Equals(b.Id2)) && (Id3 == null || Id3.Equals(b.Id3));
		}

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
		readonly List<Region> _inside = new List<Region>();
		readonly List<Beacon> _inRange = new List<Beacon>();
		Android.OS.Handler _scanner;
		bool _background;
		long _foregroundScan = 1100, _foregroundBetween, _backgroundScan = 10000, _backgroundBetween = 300000;
		long _cycle = 1100;

		BeaconManager() { }

		public static BeaconManager GetInstanceForApplication(Context context)
		{
			return _instance ?? (_instance = new BeaconManager());
		}

		/// <summary>A beacon comes into range (or, with the same identifiers, moves; with no distance,
		/// goes out of range): the next scan cycle sees it.</summary>
		internal static void Place(string uuid, int major, int minor, double? meters)
		{
			var beacon = new Beacon(uuid, major, minor, meters ?? 0);
			var manager = GetInstanceForApplication(null);
			lock (manager._inRange)
			{
				manager._inRange.RemoveAll(b => b.Id1.Equals(beacon.Id1) && b.Id2.Equals(beacon.Id2) && b.Id3.Equals(beacon.Id3));
				if (meters != null)
					manager._inRange.Add(beacon);
			}
		}

		public IList<BeaconParser> BeaconParsers { get; } = new List<BeaconParser>();
		public ICollection<Region> MonitoredRegions { get { lock (_monitored) return new List<Region>(_monitored); } }
		public ICollection<Region> RangedRegions { get { lock (_ranged) return new List<Region>(_ranged); } }
		internal IMonitorNotifier MonitorNotifier { get; private set; }
		internal IRangeNotifier RangeNotifier { get; private set; }

		/// <summary>The beacon service is in-process: the consumer is connected on the main looper, and
		/// the service starts scanning.</summary>
		public void Bind(IBeaconConsumer consumer)
		{
			lock (_consumers)
			{
				if (_consumers.Contains(consumer))
					return;
				_consumers.Add(consumer);
				if (_scanner == null)
				{
					var thread = new Android.OS.HandlerThread("BeaconService");
					thread.Start();
					_scanner = new Android.OS.Handler(thread.Looper);
					_scanner.PostDelayed(Scan, _cycle);
				}
			}
			Android.App.ActivityThread.Post(consumer.OnBeaconServiceConnect);
		}

		public void Unbind(IBeaconConsumer consumer) { lock (_consumers) _consumers.Remove(consumer); }
		public bool IsBound(IBeaconConsumer consumer) { lock (_consumers) return _consumers.Contains(consumer); }

		public void SetBackgroundMode(bool backgroundMode) { _background = backgroundMode; UpdateScanPeriods(); }
		public void SetForegroundScanPeriod(long p) { _foregroundScan = p; }
		public void SetForegroundBetweenScanPeriod(long p) { _foregroundBetween = p; }
		public void SetBackgroundScanPeriod(long p) { _backgroundScan = p; }
		public void SetBackgroundBetweenScanPeriod(long p) { _backgroundBetween = p; }
		/// <summary>The new periods take effect at once: the next cycle starts over.</summary>
		public void UpdateScanPeriods()
		{
			_cycle = Math.Max(1, _background ? _backgroundScan + _backgroundBetween : _foregroundScan + _foregroundBetween);
			lock (_consumers)
				if (_scanner != null)
				{
					_scanner.RemoveCallbacks(Scan);
					_scanner.PostDelayed(Scan, _cycle);
				}
		}

		/// <summary>One scan cycle: regions entered or left, then ranging results (every ranged region
		/// hears, with no beacon too).</summary>
		void Scan()
		{
			_scanner.PostDelayed(Scan, _cycle);
			Beacon[] beacons;
			lock (_inRange)
				beacons = _inRange.ToArray();
			var monitor = MonitorNotifier;
			foreach (var region in MonitoredRegions)
			{
				bool inside = beacons.Any(region.Matches);
				lock (_inside)
				{
					if (inside == _inside.Contains(region))
						continue;
					if (inside)
						_inside.Add(region);
					else
						_inside.Remove(region);
				}
				if (monitor != null && inside)
					monitor.DidEnterRegion(region);
				else if (monitor != null)
					monitor.DidExitRegion(region);
				if (monitor != null)
					monitor.DidDetermineStateForRegion(inside ? 1 : 0, region);
			}
			var range = RangeNotifier;
			if (range != null)
				foreach (var region in RangedRegions)
				{
					var found = beacons.Where(region.Matches).ToList();
					if (found.Count > 0)
						Android.Util.Log.Debug("BeaconService", "Ranged " + found.Count + " beacon(s) in region " + region.UniqueId);
					range.DidRangeBeaconsInRegion(found, region);
				}
		}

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
		public void StopMonitoringBeaconsInRegion(Region region) { Take(_monitored, region); Take(_inside, region); }
		public void StartRangingBeaconsInRegion(Region region) { Put(_ranged, region); }
		public void StopRangingBeaconsInRegion(Region region) { Take(_ranged, region); }
	}
}
