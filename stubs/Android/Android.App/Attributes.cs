// Stands in for the manifest attributes of Mono.Android: Android.App's [Activity], [Service],
// [IntentFilter], [MetaData] and [Application], and Android.Content's [BroadcastReceiver]. The stand-in reads them to find the
// launcher activity, an activity's launch mode and the classes that take an intent's action.
using System;
using Android.Content.PM;
using Android.Views;

namespace Android.App
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class ActivityAttribute : Attribute
	{
		public bool AllowEmbedded { get; set; }
		public bool AlwaysRetainTaskState { get; set; }
		public ConfigChanges ConfigurationChanges { get; set; }
		public bool Enabled { get; set; }
		public bool ExcludeFromRecents { get; set; }
		public bool Exported { get; set; }
		public bool HardwareAccelerated { get; set; }
		public string Icon { get; set; }
		public string Label { get; set; }
		public LaunchMode LaunchMode { get; set; }
		public bool MainLauncher { get; set; }
		public string Name { get; set; }
		public bool NoHistory { get; set; }
		public Type ParentActivity { get; set; }
		public string Permission { get; set; }
		public string Process { get; set; }
		public ScreenOrientation ScreenOrientation { get; set; }
		public string TaskAffinity { get; set; }
		public string Theme { get; set; }
		public SoftInput WindowSoftInputMode { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class ServiceAttribute : Attribute
	{
		public bool Enabled { get; set; }
		public bool Exported { get; set; }
		public string Icon { get; set; }
		public bool IsolatedProcess { get; set; }
		public string Label { get; set; }
		public string Name { get; set; }
		public string Permission { get; set; }
		public string Process { get; set; }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class IntentFilterAttribute : Attribute
	{
		public IntentFilterAttribute(string[] actions) { Actions = actions; }
		public string[] Actions { get; }
		public string[] Categories { get; set; }
		public string DataHost { get; set; }
		public string DataMimeType { get; set; }
		public string DataPath { get; set; }
		public string DataPathPrefix { get; set; }
		public string[] DataPathPrefixes { get; set; }
		public string DataScheme { get; set; }
		public string Label { get; set; }
		public int Priority { get; set; }
	}

	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class MetaDataAttribute : Attribute
	{
		public MetaDataAttribute(string name) { Name = name; }
		public string Name { get; }
		public string Resource { get; set; }
		public string Value { get; set; }
	}

	[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class ApplicationAttribute : Attribute
	{
		public bool AllowBackup { get; set; }
		public bool Debuggable { get; set; }
		public string Icon { get; set; }
		public string Label { get; set; }
		public bool LargeHeap { get; set; }
		public string Name { get; set; }
		public string Theme { get; set; }
	}
}

namespace Android.Content
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class BroadcastReceiverAttribute : Attribute
	{
		public bool Enabled { get; set; }
		public bool Exported { get; set; }
		public string Icon { get; set; }
		public string Label { get; set; }
		public string Name { get; set; }
		public string Permission { get; set; }
		public string Process { get; set; }
	}
}
