// Stands in for Android.Content.Res Resources, Resources.Theme, Configuration, TypedArray, AssetManager
// and Orientation: strings, colors, dimensions and integers read from the app's Resources/values/*.xml
// by the name the Resource class gives an id; the platform's own strings ("OK", "Cancel") built in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Android.Content.Res
{
	public enum Orientation
	{
		Undefined = 0,
		Portrait = 1,
		Landscape = 2
	}

	public sealed class Configuration : Java.Lang.Object
	{
		public Orientation Orientation { get; set; } = Orientation.Portrait;
		public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;
		public float FontScale { get; set; } = 1f;
		/// <summary>
		/// The screen size is fixed at 360 by 640 dp here and does not change with Orientation,
		/// unlike Android, where it follows the actual screen.
		/// </summary>
		public int ScreenWidthDp { get { return 360; } }
		public int ScreenHeightDp { get { return 640; } }
	}

	public class Resources : Java.Lang.Object
	{
		internal static readonly Resources Shared = new Resources();

		static readonly Dictionary<string, string> _platformStrings = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
		{
			{ "ok", "OK" }, { "cancel", "Cancel" }, { "yes", "Yes" }, { "no", "No" }, { "copy", "Copy" },
			{ "paste", "Paste" }, { "untitled", "<Untitled>" }, { "dialogalerttitle", "Attention" }
		};

		readonly DisplayMetrics _metrics = new DisplayMetrics();
		readonly Configuration _configuration = new Configuration();

		/// <summary>
		/// This is the same shared instance the app's contexts use, so app resources resolve
		/// through it as well, where Android's system resources hold only the platform's own
		/// resources.
		/// </summary>
		public static Resources System { get { return Shared; } }

		public DisplayMetrics DisplayMetrics { get { return _metrics; } }
		public Configuration Configuration { get { return _configuration; } }

		public class NotFoundException : Exception
		{
			public NotFoundException() { }
			public NotFoundException(string message) : base(message) { }
		}

		internal static XElement Value(int id, string kind)
		{
			var entry = ResourceTable.GetEntry(id);
			if (entry.Type != kind)
				throw new NotFoundException("Resource ID #0x" + id.ToString("x") + " is a " + entry.Type + ", not a " + kind);
			return ResourceTable.FindValue(kind, entry.Name);
		}

		/// <summary>The text of a value, following "@kind/name" references.</summary>
		internal static string Resolve(string text)
		{
			for (int depth = 0; text != null && text.StartsWith("@", StringComparison.Ordinal) && !text.StartsWith("@null", StringComparison.Ordinal) && depth < 16; depth++)
			{
				var id = ResourceTable.ParseReference(text);
				if (id == 0)
					break;
				var entry = ResourceTable.GetEntry(id);
				if (entry.Type == "string")
					return Shared.GetString(id);
				if (entry.Platform)
					break;
				text = ResourceTable.FindValue(entry.Type, entry.Name).Value.Trim();
			}
			return text;
		}

		/// <summary>Android's string escaping: surrounding quotes kept text as is; \n, \t, \' and \" and
		/// runs of white space collapsed.</summary>
		internal static string Unescape(string raw)
		{
			var sb = new StringBuilder();
			bool quoted = false;
			bool space = false;
			for (int i = 0; i < raw.Length; i++)
			{
				var c = raw[i];
				if (c == '\\' && i + 1 < raw.Length)
				{
					var n = raw[++i];
					sb.Append(n == 'n' ? '\n' : n == 't' ? '\t' : n);
					space = false;
				}
				else if (c == '"')
					quoted = !quoted;
				else if (!quoted && char.IsWhiteSpace(c))
				{
					if (!space)
						sb.Append(' ');
					space = true;
				}
				else
				{
					sb.Append(c);
					space = false;
				}
			}
			return sb.ToString().Trim();
		}

		public string GetString(int id)
		{
			var entry = ResourceTable.GetEntry(id);
			if (entry.Platform)
			{
				string text;
				if (entry.Type == "string" && _platformStrings.TryGetValue(entry.Name, out text))
					return text;
				// Only the few platform strings in _platformStrings are known here; any other
				// android: string throws, where Android has them all.
				throw new NotFoundException("Platform string " + entry.Name + " is not in the stand-in");
			}
			// As on Android, another value resource gives its value as text: a colour as #aarrggbb.
			if (entry.Type == "color")
				return "#" + ((uint)GetColor(id).ToArgb()).ToString("x8");
			if (entry.Type == "dimen" || entry.Type == "integer" || entry.Type == "bool")
				return Resolve(Value(id, entry.Type).Value.Trim());
			var e = Value(id, "string");
			var raw = e.Value;
			if (raw.StartsWith("@", StringComparison.Ordinal))
				return Resolve(raw.Trim());
			return Unescape(raw);
		}

		public string GetString(int id, params Java.Lang.Object[] formatArgs)
		{
			return JavaFormat.Format(GetString(id), formatArgs == null ? new object[0] : formatArgs.Select(Java.Lang.Object.Unwrap).ToArray());
		}

		public string GetText(int id) { return GetString(id); }
		public Java.Lang.ICharSequence GetTextFormatted(int id) { return new Java.Lang.String(GetString(id)); }

		public string[] GetStringArray(int id)
		{
			return Value(id, "array").Elements("item").Select(i => i.Value.StartsWith("@", StringComparison.Ordinal) ? Resolve(i.Value.Trim()) : Unescape(i.Value)).ToArray();
		}

		public int[] GetIntArray(int id)
		{
			return Value(id, "array").Elements("item").Select(i => int.Parse(Resolve(i.Value.Trim()), CultureInfo.InvariantCulture)).ToArray();
		}

		public int GetInteger(int id) { return int.Parse(Resolve(Value(id, "integer").Value.Trim()), CultureInfo.InvariantCulture); }
		public bool GetBoolean(int id) { return Resolve(Value(id, "bool").Value.Trim()) == "true"; }

		public Color GetColor(int id)
		{
			var entry = ResourceTable.GetEntry(id);
			if (entry.Platform)
				return PlatformColor(entry.Name);
			return Color.ParseColor(ResolveColor(Value(id, "color").Value.Trim()));
		}

		/// <summary>
		/// The theme is ignored here.
		/// </summary>
		public Color GetColor(int id, Theme theme) { return GetColor(id); }

		/// <summary>
		/// Only a plain color value is read, and it becomes a list with that one default color.
		/// Android also loads selector files that give a color per state; here those are not read.
		/// </summary>
		public ColorStateList GetColorStateList(int id) { return ColorStateList.ValueOf(GetColor(id)); }

		/// <summary>
		/// Only white, black and transparent are known here. Any other platform color throws,
		/// unlike Android.
		/// </summary>
		static Color PlatformColor(string name)
		{
			switch (name.ToLowerInvariant())
			{
				case "white": return Color.White;
				case "black": return Color.Black;
				case "transparent": return Color.Transparent;
				default: throw new NotFoundException("Platform color " + name + " is not in the stand-in");
			}
		}

		static string ResolveColor(string text)
		{
			if (text.StartsWith("@android:color/", StringComparison.Ordinal))
			{
				var c = PlatformColor(text.Substring("@android:color/".Length).Replace("_", ""));
				return "#" + ((uint)c.ToArgb()).ToString("X8");
			}
			return Resolve(text);
		}

		/// <summary>A dimension in pixels: dp and sp scaled by the display density, pt/in/mm by its dpi.</summary>
		internal float ParseDimension(string text)
		{
			text = Resolve(text.Trim());
			var units = new[] { "dip", "dp", "sp", "px", "pt", "in", "mm" };
			foreach (var u in units)
			{
				if (!text.EndsWith(u, StringComparison.Ordinal))
					continue;
				var v = float.Parse(text.Substring(0, text.Length - u.Length), CultureInfo.InvariantCulture);
				switch (u)
				{
					case "dip": case "dp": return v * _metrics.Density;
					case "sp": return v * _metrics.ScaledDensity;
					case "pt": return v * _metrics.Xdpi / 72f;
					case "in": return v * _metrics.Xdpi;
					case "mm": return v * _metrics.Xdpi / 25.4f;
					default: return v;
				}
			}
			return float.Parse(text, CultureInfo.InvariantCulture);
		}

		public float GetDimension(int id) { return ParseDimension(Value(id, "dimen").Value); }
		/// <summary>
		/// Negative sizes round differently from Android, which rounds them away from zero and
		/// gives -1 for a small negative value. Here -1.7 gives -1, and -0.3 gives 0.
		/// </summary>
		public int GetDimensionPixelSize(int id) { var v = GetDimension(id); var r = (int)(v + 0.5f); return r == 0 && v > 0 ? 1 : r; }
		public int GetDimensionPixelOffset(int id) { return (int)GetDimension(id); }

		/// <summary>A drawable that names its resource; images are not drawn on the stand-in.</summary>
		public Drawable GetDrawable(int id)
		{
			var entry = ResourceTable.GetEntry(id);
			if (entry.Type == "color")
				return new ColorDrawable(GetColor(id));
			return new Drawable { ResourceName = entry.Type + "/" + entry.Name };
		}

		/// <summary>
		/// The theme is ignored here.
		/// </summary>
		public Drawable GetDrawable(int id, Theme theme) { return GetDrawable(id); }

		public Stream OpenRawResource(int id) { return File.OpenRead(ResourceTable.FindFile(id)); }

		public int GetIdentifier(string name, string defType, string defPackage)
		{
			bool platform = defPackage == "android";
			var colon = name.IndexOf(':');
			if (colon >= 0)
			{
				platform = name.Substring(0, colon) == "android";
				name = name.Substring(colon + 1);
			}
			var slash = name.IndexOf('/');
			if (slash >= 0)
			{
				defType = name.Substring(0, slash);
				name = name.Substring(slash + 1);
			}
			return ResourceTable.GetId(defType, name, platform);
		}

		public string GetResourceEntryName(int resid) { return ResourceTable.GetEntry(resid).Name; }
		public string GetResourceTypeName(int resid) { return ResourceTable.GetEntry(resid).Type; }
		public string GetResourceName(int resid)
		{
			var e = ResourceTable.GetEntry(resid);
			return (e.Platform ? "android" : Android.App.ActivityThread.PackageName) + ":" + e.Type + "/" + e.Name;
		}

		/// <summary>
		/// This does nothing here, so neither the configuration nor the metrics passed in take
		/// effect, unlike Android.
		/// </summary>
		public void UpdateConfiguration(Configuration config, DisplayMetrics metrics) { }

		public sealed class Theme : Java.Lang.Object
		{
			internal static readonly Theme Shared = new Theme();

			/// <summary>
			/// With no attribute set, every index reads as having no value, since nothing comes
			/// from the theme here.
			/// </summary>
			public TypedArray ObtainStyledAttributes(int[] attrs) { return new TypedArray(null, attrs); }

			/// <summary>
			/// defStyleAttr and defStyleRes are ignored. Values come only from the attribute set
			/// itself, not from styles or the theme as on Android.
			/// </summary>
			public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
			{
				return new TypedArray(set, attrs);
			}

			/// <summary>Theme attributes are not kept by the stand-in: nothing resolves.</summary>
			public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs) { return false; }

			/// <summary>
			/// This does nothing here, so the style's attributes are not added to the theme.
			/// </summary>
			public void ApplyStyle(int resId, bool force) { }
		}
	}

	/// <summary>The values of styled attributes, read from the attribute set of an inflated view.</summary>
	public sealed class TypedArray : Java.Lang.Object
	{
		readonly IAttributeSet _set;
		readonly int[] _attrs;

		internal TypedArray(IAttributeSet set, int[] attrs)
		{
			_set = set;
			_attrs = attrs ?? new int[0];
		}

		public int Length() { return _attrs.Length; }
		public int IndexCount { get { return Enumerable.Range(0, _attrs.Length).Count(HasValue); } }

		string Raw(int index)
		{
			if (_set == null || index < 0 || index >= _attrs.Length)
				return null;
			ResourceTable.Entry entry;
			if (!ResourceTable.TryGetEntry(_attrs[index], out entry))
				return null;
			return (_set as XmlAttributeSet)?.GetValue(entry.Name, entry.Platform);
		}

		public bool HasValue(int index) { return Raw(index) != null; }

		public string GetString(int index) { var r = Raw(index); return r == null ? null : Resources.Resolve(r); }
		public Java.Lang.ICharSequence GetTextFormatted(int index) { var s = GetString(index); return s == null ? null : new Java.Lang.String(s); }
		public string GetText(int index) { return GetString(index); }
		public bool GetBoolean(int index, bool defValue) { var r = GetString(index); return r == null ? defValue : r == "true"; }
		public int GetInt(int index, int defValue) { var r = GetString(index); return r == null ? defValue : XmlAttributeSet.ParseInt(r); }
		public int GetInteger(int index, int defValue) { return GetInt(index, defValue); }
		public float GetFloat(int index, float defValue) { var r = GetString(index); return r == null ? defValue : float.Parse(r, CultureInfo.InvariantCulture); }
		public int GetColor(int index, int defValue) { var r = Raw(index); return r == null ? defValue : Color.ParseColor(Resources.Resolve(r)).ToArgb(); }
		public float GetDimension(int index, float defValue) { var r = Raw(index); return r == null ? defValue : Resources.Shared.ParseDimension(r); }
		/// <summary>
		/// Unlike Resources.GetDimensionPixelSize and Android, there is no rounding up to 1 here.
		/// For example, 0.3 px gives 0.
		/// </summary>
		public int GetDimensionPixelSize(int index, int defValue) { var r = Raw(index); return r == null ? defValue : (int)(Resources.Shared.ParseDimension(r) + 0.5f); }
		public int GetDimensionPixelOffset(int index, int defValue) { var r = Raw(index); return r == null ? defValue : (int)Resources.Shared.ParseDimension(r); }
		public int GetResourceId(int index, int defValue) { var r = Raw(index); var id = r == null ? 0 : ResourceTable.ParseReference(r); return id == 0 ? defValue : id; }
		public Drawable GetDrawable(int index) { var id = GetResourceId(index, 0); return id == 0 ? null : Resources.Shared.GetDrawable(id); }

		public void Recycle() { }
	}

	public class ColorStateList : Java.Lang.Object
	{
		public Color DefaultColor { get; private set; }
		public static ColorStateList ValueOf(Color color) { return new ColorStateList { DefaultColor = color }; }
	}

	/// <summary>The app's assets, read from the Assets folder beside its Resources folder.</summary>
	public sealed class AssetManager : Java.Lang.Object
	{
		internal static readonly AssetManager Shared = new AssetManager();

		static string Root
		{
			get
			{
				var res = ResourceTable.Directory;
				if (res == null)
					throw new Java.IO.FileNotFoundException("The app's Resources folder is not set");
				return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(res).TrimEnd(Path.DirectorySeparatorChar)), "Assets");
			}
		}

		public Stream Open(string fileName)
		{
			var path = Path.Combine(Root, fileName);
			if (!File.Exists(path))
				throw new Java.IO.FileNotFoundException(fileName);
			return File.OpenRead(path);
		}

		/// <summary>The names of the files and folders in an assets folder (none when it is absent).</summary>
		public string[] List(string path)
		{
			var dir = Path.Combine(Root, path ?? "");
			if (!System.IO.Directory.Exists(dir))
				return new string[0];
			return System.IO.Directory.GetFileSystemEntries(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
		}
	}

	/// <summary>Java's String.format for the conversions app strings use: %s %d %f %x %% %n with
	/// optional argument index (%1$s), flags, width and precision.</summary>
	internal static class JavaFormat
	{
		internal static string Format(string format, object[] args)
		{
			var sb = new StringBuilder();
			int next = 0;
			for (int i = 0; i < format.Length; i++)
			{
				var c = format[i];
				if (c != '%' || i + 1 >= format.Length)
				{
					sb.Append(c);
					continue;
				}
				int j = i + 1;
				int argIndex = -1;
				int k = j;
				while (k < format.Length && char.IsDigit(format[k])) k++;
				if (k < format.Length && format[k] == '$' && k > j)
				{
					argIndex = int.Parse(format.Substring(j, k - j)) - 1;
					j = k + 1;
				}
				var flagsStart = j;
				while (j < format.Length && "-#+ 0,(".IndexOf(format[j]) >= 0) j++;
				var flags = format.Substring(flagsStart, j - flagsStart);
				var widthStart = j;
				while (j < format.Length && char.IsDigit(format[j])) j++;
				int width = j > widthStart ? int.Parse(format.Substring(widthStart, j - widthStart)) : 0;
				int precision = -1;
				if (j < format.Length && format[j] == '.')
				{
					var ps = ++j;
					while (j < format.Length && char.IsDigit(format[j])) j++;
					precision = int.Parse(format.Substring(ps, j - ps));
				}
				if (j >= format.Length)
				{
					sb.Append(format, i, format.Length - i);
					break;
				}
				var conv = format[j];
				string text;
				if (conv == '%') text = "%";
				else if (conv == 'n') text = "\n";
				else
				{
					var arg = argIndex >= 0 ? args[argIndex] : args[next++];
					switch (char.ToLowerInvariant(conv))
					{
						case 'd': text = Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString(flags.Contains(",") ? "N0" : "D", CultureInfo.InvariantCulture); break;
						case 'f': text = Convert.ToDouble(arg, CultureInfo.InvariantCulture).ToString((flags.Contains(",") ? "N" : "F") + (precision < 0 ? 6 : precision), CultureInfo.InvariantCulture); break;
						// A negative number is widened to 64 bits first, so -1 gives sixteen f
						// digits. For an int argument, Java gives eight.
						case 'x': text = Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString("x"); break;
						case 'b': text = arg == null ? "false" : arg is bool b ? (b ? "true" : "false") : "true"; break;
						default: text = arg == null ? "null" : arg is bool bb ? (bb ? "true" : "false") : Convert.ToString(arg, CultureInfo.InvariantCulture); break;
					}
					if (precision >= 0 && char.ToLowerInvariant(conv) == 's' && text.Length > precision)
						text = text.Substring(0, precision);
					if (char.IsUpper(conv))
						text = text.ToUpperInvariant();
					if (text.Length < width)
						text = flags.Contains("-") ? text.PadRight(width) : text.PadLeft(width, flags.Contains("0") ? '0' : ' ');
				}
				sb.Append(text);
				i = j;
			}
			return sb.ToString();
		}
	}
}
