// Stands in for Android.Util: Log (written to the stand-in's log writer), IAttributeSet (the attributes of
// an inflated layout element), DisplayMetrics of the stand-in phone, TypedValue and ComplexUnitType.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.Runtime;

namespace Android.Util
{
	public enum LogPriority
	{
		Verbose = 2,
		Debug = 3,
		Info = 4,
		Warn = 5,
		Error = 6,
		Assert = 7
	}

	/// <summary>The phone's log (logcat): lines go to Log.Writer, standard error unless the host sets
	/// another writer.</summary>
	public static class Log
	{
		static TextWriter _writer = Console.Error;
		static readonly object _lock = new object();

		/// <summary>Where log lines go (stand-in only).</summary>
		internal static TextWriter Writer
		{
			get { return _writer; }
			set { lock (_lock) _writer = value ?? TextWriter.Null; }
		}

		static int Write(string level, string tag, string msg)
		{
			lock (_lock)
			{
				_writer.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff", CultureInfo.InvariantCulture) + " " + level + "/" + tag + ": " + msg);
				_writer.Flush();
			}
			return msg == null ? 0 : msg.Length;
		}

		public static int Verbose(string tag, string msg) { return Write("V", tag, msg); }
		public static int Debug(string tag, string msg) { return Write("D", tag, msg); }
		public static int Debug(string tag, string format, params object[] args) { return Write("D", tag, string.Format(format, args)); }
		public static int Info(string tag, string msg) { return Write("I", tag, msg); }
		public static int Info(string tag, string format, params object[] args) { return Write("I", tag, string.Format(format, args)); }
		public static int Warn(string tag, string msg) { return Write("W", tag, msg); }
		public static int Warn(string tag, string format, params object[] args) { return Write("W", tag, string.Format(format, args)); }
		public static int Error(string tag, string msg) { return Write("E", tag, msg); }
		public static int Error(string tag, string format, params object[] args) { return Write("E", tag, string.Format(format, args)); }
		public static int Error(string tag, Java.Lang.Throwable tr, string msg) { return Write("E", tag, msg + "\n" + tr); }
		public static int WriteLine(LogPriority priority, string tag, string msg) { return Write(priority.ToString().Substring(0, 1), tag, msg); }
		/// <summary>
		/// Always true in this stub. Android checks the level set for the tag, which is Info by
		/// default, so Verbose and Debug calls are not loggable unless that level is lowered.
		/// </summary>
		public static bool IsLoggable(string tag, LogPriority level) { return true; }
	}

	public class AndroidException : Java.Lang.Exception
	{
		public AndroidException() { }
		public AndroidException(string message) : base(message) { }
	}

	public interface IAttributeSet : IJavaObject
	{
		int AttributeCount { get; }
		string GetAttributeName(int index);
		string GetAttributeValue(int index);
		string GetAttributeValue(string namespaceURI, string name);
		bool GetAttributeBooleanValue(string namespaceURI, string attribute, bool defaultValue);
		int GetAttributeIntValue(string namespaceURI, string attribute, int defaultValue);
		float GetAttributeFloatValue(string namespaceURI, string attribute, float defaultValue);
		int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue);
		string IdAttribute { get; }
		int StyleAttribute { get; }
	}

	/// <summary>The attributes of one layout XML element.</summary>
	internal sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
	{
		internal const string AndroidNs = "http://schemas.android.com/apk/res/android";

		readonly List<XAttribute> _attributes;

		internal XmlAttributeSet(XElement element)
		{
			Element = element;
			_attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
		}

		internal XElement Element { get; }

		/// <summary>The value of android:name (platform) or of an app attribute of that name (any other
		/// namespace).</summary>
		internal string GetValue(string name, bool platform)
		{
			foreach (var a in _attributes)
			{
				bool isAndroid = a.Name.NamespaceName == AndroidNs;
				if (isAndroid == platform && string.Equals(a.Name.LocalName, name, platform ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal))
					return a.Value;
			}
			return null;
		}

		internal string AndroidValue(string name) { return GetValue(name, true); }

		internal static int ParseInt(string text)
		{
			text = text.Trim();
			if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
				return int.Parse(text.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
			return int.Parse(text, CultureInfo.InvariantCulture);
		}

		public int AttributeCount { get { return _attributes.Count; } }
		public string GetAttributeName(int index) { return _attributes[index].Name.LocalName; }
		public string GetAttributeValue(int index) { return _attributes[index].Value; }

		public string GetAttributeValue(string namespaceURI, string name)
		{
			var a = _attributes.FirstOrDefault(x => x.Name.LocalName == name && (namespaceURI == null || x.Name.NamespaceName == namespaceURI));
			return a == null ? null : a.Value;
		}

		public bool GetAttributeBooleanValue(string namespaceURI, string attribute, bool defaultValue)
		{
			var v = GetAttributeValue(namespaceURI, attribute);
			return v == null ? defaultValue : v == "true";
		}

		public int GetAttributeIntValue(string namespaceURI, string attribute, int defaultValue)
		{
			var v = GetAttributeValue(namespaceURI, attribute);
			return v == null ? defaultValue : ParseInt(v);
		}

		public float GetAttributeFloatValue(string namespaceURI, string attribute, float defaultValue)
		{
			var v = GetAttributeValue(namespaceURI, attribute);
			return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
		}

		public int GetAttributeResourceValue(string namespaceURI, string attribute, int defaultValue)
		{
			var v = GetAttributeValue(namespaceURI, attribute);
			var id = v == null ? 0 : global::Android.Content.Res.ResourceTable.ParseReference(v);
			return id == 0 ? defaultValue : id;
		}

		public string IdAttribute { get { return AndroidValue("id"); } }
		public int StyleAttribute { get { var s = GetAttributeValue("", "style"); return s == null ? 0 : global::Android.Content.Res.ResourceTable.ParseReference(s); } }
	}

	/// <summary>The stand-in phone's screen: 1080 x 1920 pixels at 480 dpi (density 3).</summary>
	public class DisplayMetrics : Java.Lang.Object
	{
		/// <summary>
		/// These are fixed values for one screen. On Android the system fills DisplayMetrics from
		/// the device's display, so they differ between phones and can change with the
		/// configuration.
		/// </summary>
		public float Density = 3f;
		public DisplayMetricsDensity DensityDpi = (DisplayMetricsDensity)480;
		public int HeightPixels = 1920;
		public float ScaledDensity = 3f;
		public int WidthPixels = 1080;
		public float Xdpi = 480f;
		public float Ydpi = 480f;
	}

	public enum DisplayMetricsDensity
	{
		Low = 120,
		Medium = 160,
		High = 240,
		Xhigh = 320,
		Xxhigh = 480,
		Xxxhigh = 640
	}

	public enum ComplexUnitType
	{
		Px = 0,
		Dip = 1,
		Sp = 2,
		Pt = 3,
		In = 4,
		Mm = 5
	}

	public class TypedValue : Java.Lang.Object
	{
		public int Data;
		public int ResourceId;
		public int Type;
		public Java.Lang.ICharSequence String;

		public static float ApplyDimension(ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			switch (unit)
			{
				case ComplexUnitType.Dip: return value * metrics.Density;
				case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
				case ComplexUnitType.Pt: return value * metrics.Xdpi / 72f;
				case ComplexUnitType.In: return value * metrics.Xdpi;
				case ComplexUnitType.Mm: return value * metrics.Xdpi / 25.4f;
				default: return value;
			}
		}

		/// <summary>Data holds a dimension in pixels in the stand-in (ResolveAttribute resolves nothing).</summary>
		public static int ComplexToDimensionPixelSize(int data, DisplayMetrics metrics) { return data; }
	}
}
