// Stands in for Android.OS Bundle, IParcelable, IBinder/Binder, Build, Environment and the other small
// Android.OS types the app reads.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
	public interface IParcelable : IJavaObject
	{
	}

	public interface IBinder : IJavaObject
	{
	}

	public class Binder : Java.Lang.Object, IBinder
	{
		public Binder() { }
		protected Binder(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
	}

	/// <summary>A key/value map of the values an intent or a saved state carries.</summary>
	public sealed class Bundle : Java.Lang.Object, IParcelable
	{
		readonly Dictionary<string, object> _values;

		/// <summary>
		/// This shared empty bundle can be written to in this stub, so a put on it is seen by every
		/// later reader; Android's empty bundle rejects changes.
		/// </summary>
		public static readonly Bundle Empty = new Bundle();

		public Bundle() { _values = new Dictionary<string, object>(); }
		public Bundle(Bundle other) { _values = other == null ? new Dictionary<string, object>() : new Dictionary<string, object>(other._values); }

		public int Size() { return _values.Count; }
		public bool IsEmpty { get { return _values.Count == 0; } }
		public ICollection<string> KeySet() { return _values.Keys; }
		public bool ContainsKey(string key) { return key != null && _values.ContainsKey(key); }
		public void Remove(string key) { _values.Remove(key); }
		public void Clear() { _values.Clear(); }
		public void PutAll(Bundle bundle) { foreach (var kv in bundle._values) _values[kv.Key] = kv.Value; }

		internal void PutValue(string key, object value) { _values[key] = value; }
		internal object GetValue(string key) { object v; return key != null && _values.TryGetValue(key, out v) ? v : null; }

		T Read<T>(string key, T defaultValue)
		{
			object v;
			if (key == null || !_values.TryGetValue(key, out v) || !(v is T))
				return defaultValue;
			return (T)v;
		}

		public Java.Lang.Object Get(string key) { return Java.Lang.Object.Wrap(GetValue(key)); }

		/// <summary>
		/// Keys go into a Dictionary, so a put with a null key throws an ArgumentNullException and
		/// reads treat it as missing, whereas Android's bundle accepts a null key.
		/// </summary>
		public void PutString(string key, string value) { _values[key] = value; }
		public string GetString(string key) { return Read<string>(key, null); }
		public string GetString(string key, string defaultValue) { return Read(key, defaultValue); }
		public void PutInt(string key, int value) { _values[key] = value; }
		public int GetInt(string key) { return Read(key, 0); }
		public int GetInt(string key, int defaultValue) { return Read(key, defaultValue); }
		public void PutLong(string key, long value) { _values[key] = value; }
		public long GetLong(string key) { return Read(key, 0L); }
		public long GetLong(string key, long defaultValue) { return Read(key, defaultValue); }
		public void PutBoolean(string key, bool value) { _values[key] = value; }
		public bool GetBoolean(string key) { return Read(key, false); }
		public bool GetBoolean(string key, bool defaultValue) { return Read(key, defaultValue); }
		public void PutFloat(string key, float value) { _values[key] = value; }
		public float GetFloat(string key) { return Read(key, 0f); }
		public float GetFloat(string key, float defaultValue) { return Read(key, defaultValue); }
		public void PutDouble(string key, double value) { _values[key] = value; }
		public double GetDouble(string key) { return Read(key, 0d); }
		public double GetDouble(string key, double defaultValue) { return Read(key, defaultValue); }
		public void PutStringArray(string key, string[] value) { _values[key] = value; }
		public string[] GetStringArray(string key) { return Read<string[]>(key, null); }
		public void PutIntArray(string key, int[] value) { _values[key] = value; }
		public int[] GetIntArray(string key) { return Read<int[]>(key, null); }
		public void PutLongArray(string key, long[] value) { _values[key] = value; }
		public long[] GetLongArray(string key) { return Read<long[]>(key, null); }
		public void PutByteArray(string key, byte[] value) { _values[key] = value; }
		public byte[] GetByteArray(string key) { return Read<byte[]>(key, null); }
		public void PutBundle(string key, Bundle value) { _values[key] = value; }
		public Bundle GetBundle(string key) { return Read<Bundle>(key, null); }
		public void PutParcelable(string key, IParcelable value) { _values[key] = value; }
		public Java.Lang.Object GetParcelable(string key) { return Read<Java.Lang.Object>(key, null); }
		public void PutSerializable(string key, Java.IO.ISerializable value) { _values[key] = value; }
		public Java.IO.ISerializable GetSerializable(string key) { return Read<Java.IO.ISerializable>(key, null); }
	}

	public enum BuildVersionCodes
	{
		Base = 1,
		IceCreamSandwich = 14,
		JellyBean = 16,
		JellyBeanMr1 = 17,
		JellyBeanMr2 = 18,
		Kitkat = 19,
		Lollipop = 21,
		LollipopMr1 = 22,
		M = 23,
		N = 24,
		NMr1 = 25,
		O = 26
	}

	/// <summary>The stand-in phone: Android 7.1 (API 25).</summary>
	public static class Build
	{
		public static string Model { get { return "StandIn"; } }
		public static string Manufacturer { get { return "StandIn"; } }
		public static string Brand { get { return "StandIn"; } }
		public static string Device { get { return "standin"; } }

		public static class VERSION
		{
			public static BuildVersionCodes SdkInt { get { return BuildVersionCodes.NMr1; } }
			public static string Sdk { get { return ((int)SdkInt).ToString(); } }
			public static string Release { get { return "7.1.1"; } }
		}
	}

	/// <summary>External storage: a folder under the stand-in's data folder.</summary>
	public static class Environment
	{
		public const string MediaMounted = "mounted";

		public static string DirectoryPictures { get { return "Pictures"; } }
		public static string DirectoryDownloads { get { return "Download"; } }

		/// <summary>
		/// It is always mounted in this stub, whereas Android reports the storage's actual state,
		/// such as unmounted or removed.
		/// </summary>
		public static string ExternalStorageState { get { return MediaMounted; } }

		public static Java.IO.File ExternalStorageDirectory
		{
			get { return new Java.IO.File(Android.App.ActivityThread.Folder("external")); }
		}

		public static Java.IO.File GetExternalStoragePublicDirectory(string type)
		{
			return new Java.IO.File(Android.App.ActivityThread.Folder(System.IO.Path.Combine("external", type ?? "")));
		}
	}
}
