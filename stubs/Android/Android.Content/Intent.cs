// Stands in for Android.Content Intent, IntentFilter, ComponentName, ActivityFlags and
// ActivityNotFoundException: an intent names an app class (by its .NET type) or an action, and carries
// extras in a Bundle.
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
	/// <summary>Thrown by Android when no activity takes an intent; the stand-in sends such intents
	/// outside the app instead (see ActivityThread).</summary>
	public class ActivityNotFoundException : Java.Lang.RuntimeException
	{
		public ActivityNotFoundException() { }
		public ActivityNotFoundException(string message) : base(message) { }
	}

	[Flags]
	public enum ActivityFlags
	{
		None = 0,
		NoHistory = 0x40000000,
		SingleTop = 0x20000000,
		NewTask = 0x10000000,
		MultipleTask = 0x08000000,
		ClearTop = 0x04000000,
		ForwardResult = 0x02000000,
		PreviousIsTop = 0x01000000,
		ExcludeFromRecents = 0x00800000,
		BroughtToFront = 0x00400000,
		ResetTaskIfNeeded = 0x00200000,
		ReorderToFront = 0x00020000,
		NoAnimation = 0x00010000,
		ClearTask = 0x00008000,
		TaskOnHome = 0x00004000,
		GrantReadUriPermission = 0x00000001,
		GrantWriteUriPermission = 0x00000002
	}

	/// <summary>Names an app class. The class name is the .NET type's full name.</summary>
	public sealed class ComponentName : Java.Lang.Object
	{
		public ComponentName(string pkg, string cls) { PackageName = pkg; ClassName = cls; }
		public ComponentName(Context pkg, string cls) : this(pkg.PackageName, cls) { }
		public ComponentName(Context pkg, Java.Lang.Class cls) : this(pkg.PackageName, cls.Name) { Type = cls.Type; }
		public ComponentName(Context pkg, Type cls) : this(pkg.PackageName, cls.FullName) { Type = cls; }

		public string PackageName { get; }
		public string ClassName { get; }
		/// <summary>
		/// The name is cut at its last dot whatever the package, so "a.b.C" gives ".C"; Android
		/// cuts only a leading package name and otherwise returns the full class name.
		/// </summary>
		public string ShortClassName { get { var i = ClassName.LastIndexOf('.'); return i < 0 ? ClassName : ClassName.Substring(i); } }

		/// <summary>The app or stand-in type the name stands for, when known.</summary>
		internal Type Type { get; private set; }

		public string FlattenToString() { return PackageName + "/" + ClassName; }
		public override string ToString() { return "ComponentInfo{" + FlattenToString() + "}"; }
		public override bool Equals(object obj) { return obj is ComponentName c && c.PackageName == PackageName && c.ClassName == ClassName; }
		public override int GetHashCode() { return ClassName.GetHashCode(); }
	}

	public class Intent : Java.Lang.Object, IParcelable
	{
		public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
		public const string ActionMain = "android.intent.action.MAIN";
		public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
		public const string ActionPick = "android.intent.action.PICK";
		public const string ActionScreenOff = "android.intent.action.SCREEN_OFF";
		public const string ActionScreenOn = "android.intent.action.SCREEN_ON";
		public const string ActionSend = "android.intent.action.SEND";
		public const string ActionSendto = "android.intent.action.SENDTO";
		public const string ActionUserPresent = "android.intent.action.USER_PRESENT";
		public const string ActionView = "android.intent.action.VIEW";
		public const string ActionGetContent = "android.intent.action.GET_CONTENT";
		public const string CategoryDefault = "android.intent.category.DEFAULT";
		public const string CategoryLauncher = "android.intent.category.LAUNCHER";
		public const string CategoryHome = "android.intent.category.HOME";
		public const string ExtraEmail = "android.intent.extra.EMAIL";
		public const string ExtraStream = "android.intent.extra.STREAM";
		public const string ExtraSubject = "android.intent.extra.SUBJECT";
		public const string ExtraText = "android.intent.extra.TEXT";

		Bundle _extras;
		readonly List<string> _categories = new List<string>();

		public Intent() { }
		public Intent(string action) { Action = action; }
		public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }
		public Intent(Context packageContext, Type type) { Component = new ComponentName(packageContext, type); }
		public Intent(Context packageContext, Java.Lang.Class cls) { Component = new ComponentName(packageContext, cls); }
		public Intent(string action, Android.Net.Uri uri, Context packageContext, Type type) : this(packageContext, type) { Action = action; Data = uri; }

		/// <summary>
		/// Package is not copied here, while Android's copy constructor carries it over.
		/// </summary>
		public Intent(Intent o)
		{
			Action = o.Action;
			Data = o.Data;
			Type = o.Type;
			Component = o.Component;
			Flags = o.Flags;
			_categories.AddRange(o._categories);
			if (o._extras != null)
				_extras = new Bundle(o._extras);
		}

		public string Action { get; set; }
		public Android.Net.Uri Data { get; set; }
		public string Type { get; set; }
		public string Package { get; set; }
		public ComponentName Component { get; set; }
		public ActivityFlags Flags { get; set; }
		public ICollection<string> Categories { get { return _categories; } }

		/// <summary>A copy of the extras, or null when there are none.</summary>
		public Bundle Extras { get { return _extras == null ? null : new Bundle(_extras); } }

		Bundle Bag { get { return _extras ?? (_extras = new Bundle()); } }

		public Intent SetAction(string action) { Action = action; return this; }
		/// <summary>
		/// Android's setData also clears the type, and setType clears the data; here each leaves
		/// the other field as it was.
		/// </summary>
		public Intent SetData(Android.Net.Uri data) { Data = data; return this; }
		public Intent SetType(string type) { Type = type; return this; }
		public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }
		public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
		public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
		/// <summary>
		/// Categories are a list here, so adding one twice keeps both; Android keeps them in a set.
		/// </summary>
		public Intent AddCategory(string category) { _categories.Add(category); return this; }
		public Intent SetComponent(ComponentName component) { Component = component; return this; }
		public Intent SetClass(Context packageContext, Type type) { Component = new ComponentName(packageContext, type); return this; }
		public Intent SetPackage(string packageName) { Package = packageName; return this; }

		public bool HasExtra(string name) { return _extras != null && _extras.ContainsKey(name); }
		public void RemoveExtra(string name) { if (_extras != null) _extras.Remove(name); }
		public Intent PutExtras(Bundle extras) { Bag.PutAll(extras); return this; }
		public Intent PutExtras(Intent src) { if (src._extras != null) Bag.PutAll(src._extras); return this; }

		public Intent PutExtra(string name, string value) { Bag.PutValue(name, value); return this; }
		public Intent PutExtra(string name, bool value) { Bag.PutValue(name, value); return this; }
		public Intent PutExtra(string name, int value) { Bag.PutValue(name, value); return this; }
		public Intent PutExtra(string name, long value) { Bag.PutValue(name, value); return this; }
		public Intent PutExtra(string name, float value) { Bag.PutValue(name, value); return this; }
		public Intent PutExtra(string name, double value) { Bag.PutValue(name, value); return this; }
		public Intent PutExtra(string name, string[] value) { Bag.PutValue(name, value); return this; }
		public Intent PutExtra(string name, int[] value) { Bag.PutValue(name, value); return this; }
		public Intent PutExtra(string name, long[] value) { Bag.PutValue(name, value); return this; }
		public Intent PutExtra(string name, byte[] value) { Bag.PutValue(name, value); return this; }
		public Intent PutExtra(string name, Bundle value) { Bag.PutValue(name, value); return this; }
		public Intent PutExtra(string name, IParcelable value) { Bag.PutValue(name, value); return this; }
		public Intent PutExtra(string name, Java.IO.ISerializable value) { Bag.PutValue(name, value); return this; }

		T Read<T>(string name, T defaultValue)
		{
			var v = _extras == null ? null : _extras.GetValue(name);
			return v is T t ? t : defaultValue;
		}

		public string GetStringExtra(string name) { return Read<string>(name, null); }
		public bool GetBooleanExtra(string name, bool defaultValue) { return Read(name, defaultValue); }
		public int GetIntExtra(string name, int defaultValue) { return Read(name, defaultValue); }
		public long GetLongExtra(string name, long defaultValue) { return Read(name, defaultValue); }
		public float GetFloatExtra(string name, float defaultValue) { return Read(name, defaultValue); }
		public double GetDoubleExtra(string name, double defaultValue) { return Read(name, defaultValue); }
		public string[] GetStringArrayExtra(string name) { return Read<string[]>(name, null); }
		public int[] GetIntArrayExtra(string name) { return Read<int[]>(name, null); }
		public long[] GetLongArrayExtra(string name) { return Read<long[]>(name, null); }
		public byte[] GetByteArrayExtra(string name) { return Read<byte[]>(name, null); }
		public Bundle GetBundleExtra(string name) { return Read<Bundle>(name, null); }
		public Java.Lang.Object GetParcelableExtra(string name) { return Read<Java.Lang.Object>(name, null); }
		public Java.IO.ISerializable GetSerializableExtra(string name) { return Read<Java.IO.ISerializable>(name, null); }

		public static Intent CreateChooser(Intent target, string title)
		{
			var chooser = new Intent("android.intent.action.CHOOSER");
			chooser.Bag.PutValue("android.intent.extra.INTENT", target);
			chooser.Bag.PutValue("android.intent.extra.TITLE", title);
			return chooser;
		}

		public override string ToString()
		{
			return "Intent { " + (Action != null ? "act=" + Action + " " : "") + (Data != null ? "dat=" + Data + " " : "")
				+ (Component != null ? "cmp=" + Component.FlattenToString() + " " : "") + "}";
		}
	}

	public class IntentFilter : Java.Lang.Object
	{
		readonly List<string> _actions = new List<string>();
		readonly List<string> _categories = new List<string>();

		public IntentFilter() { }
		public IntentFilter(string action) { AddAction(action); }

		public int Priority { get; set; }

		/// <summary>
		/// Android's IntentFilter skips an action or category it already has; here duplicates are
		/// kept, so CountActions can count one action twice.
		/// </summary>
		public void AddAction(string action) { _actions.Add(action); }
		public void AddCategory(string category) { _categories.Add(category); }
		public bool HasAction(string action) { return _actions.Contains(action); }
		public int CountActions() { return _actions.Count; }
		public string GetAction(int index) { return _actions[index]; }

		/// <summary>An intent matches when its action is one of the filter's and the filter has each of
		/// its categories.</summary>
		internal bool Matches(Intent intent)
		{
			if (intent.Action == null || !_actions.Contains(intent.Action))
				return false;
			foreach (var c in intent.Categories)
				if (!_categories.Contains(c))
					return false;
			return true;
		}
	}
}
