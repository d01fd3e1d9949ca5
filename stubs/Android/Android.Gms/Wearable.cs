// Stands in for Google Play services' Android.Gms.Wearable (the watch data layer) and Android.Gms.Analytics:
// no watch is connected (no nodes); data items are kept (and logged) by the in-process data layer; messages
// to the watch go nowhere, and a message from the watch (the host's) goes to the app's WearableListenerService.
// Analytics hits are counted, not sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Common.Data;
using Android.OS;
using Android.Runtime;

namespace Android.Gms.Wearable
{
	public interface INode : IJavaObject
	{
		string Id { get; }
		string DisplayName { get; }
	}

	public interface INodeApiGetConnectedNodesResult : IResult
	{
		IList<INode> Nodes { get; }
	}

	public interface IDataItem : IJavaObject
	{
		Android.Net.Uri Uri { get; }
		byte[] GetData();
	}

	public interface IDataEvent : IJavaObject
	{
		int Type { get; }
		IDataItem DataItem { get; }
	}

	public interface IMessageEvent : IJavaObject
	{
		string Path { get; }
		byte[] GetData();
	}

	public static class DataEvent
	{
		public const int TypeChanged = 1;
		public const int TypeDeleted = 2;
	}

	/// <summary>Values by key, written to bytes as JSON.</summary>
	public class DataMap : Java.Lang.Object
	{
		readonly Dictionary<string, object> _values = new Dictionary<string, object>();

		public void PutString(string key, string value) { _values[key] = value; }
		public void PutInt(string key, int value) { _values[key] = value; }
		public void PutLong(string key, long value) { _values[key] = value; }
		public void PutBoolean(string key, bool value) { _values[key] = value; }
		public void PutStringArray(string key, string[] value) { _values[key] = value; }
		public void PutLongArray(string key, long[] value) { _values[key] = value; }

		public string GetString(string key) { object v; return _values.TryGetValue(key, out v) ? v as string : null; }
		public int GetInt(string key) { object v; return _values.TryGetValue(key, out v) ? Convert.ToInt32(v) : 0; }
		public bool GetBoolean(string key) { object v; return _values.TryGetValue(key, out v) && v is bool b && b; }
		public bool ContainsKey(string key) { return _values.ContainsKey(key); }
		internal void Put(string key, object value) { _values[key] = value; }

		/// <summary>
		/// The values are written as JSON in this stub, not in the binary form Play services uses,
		/// so FromByteArray reads back only bytes made here.
		/// </summary>
		public byte[] ToByteArray() { return JsonSerializer.SerializeToUtf8Bytes(_values); }

		public static DataMap FromByteArray(byte[] bytes)
		{
			var map = new DataMap();
			using (var doc = JsonDocument.Parse(bytes))
			{
				foreach (var p in doc.RootElement.EnumerateObject())
				{
					switch (p.Value.ValueKind)
					{
						case JsonValueKind.String: map._values[p.Name] = p.Value.GetString(); break;
						case JsonValueKind.True: case JsonValueKind.False: map._values[p.Name] = p.Value.GetBoolean(); break;
						// Every number comes back as a long, so a value put with PutInt is a long
						// after a round trip (GetInt converts it back); an empty array comes back
						// as a string array even if it was put with PutLongArray.
						case JsonValueKind.Number: map._values[p.Name] = p.Value.GetInt64(); break;
						case JsonValueKind.Array:
							var items = p.Value.EnumerateArray().ToArray();
							map._values[p.Name] = items.Length > 0 && items[0].ValueKind == JsonValueKind.Number ? (object)items.Select(i => i.GetInt64()).ToArray() : items.Select(i => i.GetString()).ToArray();
							break;
					}
				}
			}
			return map;
		}
	}

	public class PutDataRequest : Java.Lang.Object
	{
		internal PutDataRequest(string path, byte[] data) { Uri = Android.Net.Uri.Parse("wear://local" + path); Data = data; }
		public Android.Net.Uri Uri { get; }
		internal byte[] Data { get; }
		public bool IsUrgent { get; private set; }
		public PutDataRequest SetUrgent() { IsUrgent = true; return this; }
	}

	public class PutDataMapRequest : Java.Lang.Object
	{
		readonly string _path;

		PutDataMapRequest(string path) { _path = path; }

		public DataMap DataMap { get; } = new DataMap();

		public static PutDataMapRequest Create(string path) { return new PutDataMapRequest(path); }

		public PutDataRequest AsPutDataRequest() { return new PutDataRequest(_path, DataMap.ToByteArray()); }
	}

	public sealed class DataMapItem : Java.Lang.Object
	{
		DataMapItem(IDataItem item) { DataMap = DataMap.FromByteArray(item.GetData()); }
		public DataMap DataMap { get; }
		public static DataMapItem FromDataItem(IDataItem dataItem) { return new DataMapItem(dataItem); }
	}

	public class DataEventBuffer : AbstractDataBuffer
	{
		public void Close() { Release(); }
	}

	public interface IDataApi : IJavaObject
	{
		PendingResult PutDataItem(GoogleApiClient client, PutDataRequest request);
	}

	public interface INodeApi : IJavaObject
	{
		PendingResult GetConnectedNodes(GoogleApiClient client);
	}

	public interface IMessageApi : IJavaObject
	{
		PendingResult SendMessage(GoogleApiClient client, string nodeId, string path, byte[] data);
	}

	public static class WearableClass
	{
		public static readonly Api API = new Api("Wearable.API");
		public static readonly IDataApi DataApi = new DataLayer();
		public static readonly INodeApi NodeApi = new Nodes();
		public static readonly IMessageApi MessageApi = new Messages();

		sealed class DataLayer : Java.Lang.Object, IDataApi
		{
			readonly Dictionary<string, byte[]> _items = new Dictionary<string, byte[]>();

			public PendingResult PutDataItem(GoogleApiClient client, PutDataRequest request)
			{
				lock (_items)
					_items[request.Uri.ToString()] = request.Data;
				Android.Util.Log.Debug("Wearable", "Data item " + request.Uri + " " + System.Text.Encoding.UTF8.GetString(request.Data));
				return new PendingResult(Statuses.ResultSuccess);
			}
		}

		sealed class Nodes : Java.Lang.Object, INodeApi
		{
			public PendingResult GetConnectedNodes(GoogleApiClient client) { return new PendingResult(new NodesResult()); }
		}

		sealed class NodesResult : Java.Lang.Object, INodeApiGetConnectedNodesResult
		{
			public IList<INode> Nodes { get; } = new List<INode>();
			public Statuses Status { get { return Statuses.ResultSuccess; } }
		}

		sealed class Messages : Java.Lang.Object, IMessageApi
		{
			public PendingResult SendMessage(GoogleApiClient client, string nodeId, string path, byte[] data)
			{
				return new PendingResult(new Statuses(CommonStatusCodes.Error, "No node " + nodeId));
			}
		}
	}

	sealed class MessageEvent : Java.Lang.Object, IMessageEvent
	{
		readonly byte[] _data;

		public MessageEvent(string path, byte[] data) { Path = path; _data = data; }

		public string Path { get; }
		public byte[] GetData() { return _data; }
	}

	/// <summary>The service the data layer calls with the watch's events.</summary>
	public abstract class WearableListenerService : Service
	{
		const string MessageReceived = "com.google.android.gms.wearable.MESSAGE_RECEIVED";

		/// <summary>A message from the paired watch: a DataMap of the values reaches the app's listener
		/// service (started when it is not running) on the main looper.</summary>
		internal static bool Receive(string path, IDictionary<string, object> values)
		{
			var map = new DataMap();
			foreach (var kv in values)
				map.Put(kv.Key, kv.Value);
			var message = new MessageEvent(path, map.ToByteArray());
			return ActivityThread.WithService(new Intent(MessageReceived), s => ((WearableListenerService)s).OnMessageReceived(message));
		}

		public override IBinder OnBind(Intent intent) { return null; }
		public virtual void OnDataChanged(DataEventBuffer dataEvents) { }
		public virtual void OnMessageReceived(IMessageEvent messageEvent) { }
		public virtual void OnPeerConnected(INode peer) { }
		public virtual void OnPeerDisconnected(INode peer) { }
	}
}

namespace Android.Gms.Analytics
{
	public class GoogleAnalytics : Java.Lang.Object
	{
		static readonly GoogleAnalytics _instance = new GoogleAnalytics();
		public static GoogleAnalytics GetInstance(Context context) { return _instance; }
		public Tracker NewTracker(string trackingId) { return new Tracker(); }
		public void SetLocalDispatchPeriod(int dispatchPeriodInSeconds) { }
	}

	/// <summary>Counts the hits it is given; nothing is sent.</summary>
	public class Tracker : Java.Lang.Object
	{
		public int HitCount { get; private set; }
		public string ScreenName { get; private set; }
		public void EnableExceptionReporting(bool enable) { }
		public void EnableAutoActivityTracking(bool enabled) { }
		public void SetScreenName(string screenName) { ScreenName = screenName; }
		public void Send(IDictionary<string, string> parameters) { HitCount++; }
	}

	public static class HitBuilders
	{
		public class HitBuilder : Java.Lang.Object
		{
			protected readonly Dictionary<string, string> Values = new Dictionary<string, string>();
			public IDictionary<string, string> Build() { return new Dictionary<string, string>(Values); }
		}

		public class EventBuilder : HitBuilder
		{
			public EventBuilder() { Values["&t"] = "event"; }
			public EventBuilder(string category, string action) : this() { SetCategory(category); SetAction(action); }
			public EventBuilder SetCategory(string category) { Values["&ec"] = category; return this; }
			public EventBuilder SetAction(string action) { Values["&ea"] = action; return this; }
			public EventBuilder SetLabel(string label) { Values["&el"] = label; return this; }
			public EventBuilder SetValue(long value) { Values["&ev"] = value.ToString(); return this; }
		}

		public class ScreenViewBuilder : HitBuilder
		{
			public ScreenViewBuilder() { Values["&t"] = "screenview"; }
		}
	}
}
