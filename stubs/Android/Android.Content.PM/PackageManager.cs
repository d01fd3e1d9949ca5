// Stands in for Android.Content.PM: the package manager of the stand-in phone (the app's own package
// info, and the app's activities matched by intent), Permission, LaunchMode, ScreenOrientation and
// ConfigChanges.
using System;
using System.Collections.Generic;

namespace Android.Content.PM
{
	public enum Permission
	{
		Denied = -1,
		Granted = 0
	}

	public enum LaunchMode
	{
		Multiple = 0,
		SingleTop = 1,
		SingleTask = 2,
		SingleInstance = 3
	}

	public enum ScreenOrientation
	{
		Unspecified = -1,
		Landscape = 0,
		Portrait = 1,
		User = 2,
		Behind = 3,
		Sensor = 4,
		Nosensor = 5,
		SensorLandscape = 6,
		SensorPortrait = 7,
		FullSensor = 10,
		Locked = 14
	}

	[Flags]
	public enum ConfigChanges
	{
		Mcc = 1,
		Mnc = 2,
		Locale = 4,
		Touchscreen = 8,
		Keyboard = 16,
		KeyboardHidden = 32,
		Navigation = 64,
		Orientation = 128,
		ScreenLayout = 256,
		UiMode = 512,
		ScreenSize = 1024,
		SmallestScreenSize = 2048,
		FontScale = 1073741824
	}

	[Flags]
	public enum PackageInfoFlags
	{
		Activities = 1,
		MetaData = 128,
		MatchDefaultOnly = 65536
	}

	public class PackageInfo : Java.Lang.Object
	{
		public string PackageName;
		public string VersionName;
		public int VersionCode;
		public ApplicationInfo ApplicationInfo;
	}

	public class ApplicationInfo : Java.Lang.Object
	{
		public string PackageName;
		public int LabelRes;
		public string DataDir;
	}

	public class ResolveInfo : Java.Lang.Object
	{
		public ActivityInfo ActivityInfo;
	}

	public class ActivityInfo : Java.Lang.Object
	{
		public string Name;
		public string PackageName;
	}

	public class PackageManager : Java.Lang.Object
	{
		internal static readonly PackageManager Shared = new PackageManager();

		public class NameNotFoundException : Exception
		{
			public NameNotFoundException() { }
			public NameNotFoundException(string name) : base(name) { }
		}

		internal ApplicationInfo AppInfo
		{
			get { return new ApplicationInfo { PackageName = Android.App.ActivityThread.PackageName, LabelRes = Android.App.ActivityThread.LabelRes, DataDir = Android.App.ActivityThread.Folder("") }; }
		}

		public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
		{
			// Only the app's own package is known here, so any other name throws
			// NameNotFoundException, even for a package Android would find installed. The flags
			// are ignored, and no activity list or metadata is filled in.
			if (packageName != Android.App.ActivityThread.PackageName)
				throw new NameNotFoundException(packageName);
			return new PackageInfo
			{
				PackageName = packageName,
				VersionName = Android.App.ActivityThread.VersionName,
				VersionCode = Android.App.ActivityThread.VersionCode,
				ApplicationInfo = AppInfo
			};
		}

		public PackageInfo GetPackageInfo(string packageName, int flags) { return GetPackageInfo(packageName, (PackageInfoFlags)flags); }

		/// <summary>The app's own activities that take the intent; no other app is on the phone.</summary>
		public IList<ResolveInfo> QueryIntentActivities(Intent intent, PackageInfoFlags flags)
		{
			var result = new List<ResolveInfo>();
			// At most one activity is returned, and the flags are ignored; Android can return
			// several matches.
			var type = Android.App.ActivityThread.ResolveActivity(intent);
			if (type != null)
				result.Add(new ResolveInfo { ActivityInfo = new ActivityInfo { Name = type.FullName, PackageName = Android.App.ActivityThread.PackageName } });
			return result;
		}

		public Intent GetLaunchIntentForPackage(string packageName)
		{
			var type = Android.App.ActivityThread.LauncherActivity;
			return packageName == Android.App.ActivityThread.PackageName && type != null ? new Intent(Android.App.ActivityThread.AppContext, type) : null;
		}
	}
}
