// Stands in for Mono.Android's Java.Util and Java.Util.Concurrent bindings (java.util): Locale from the
// host culture and TimeUnit.
using System;
using System.Globalization;

namespace Java.Util
{
	public sealed class Locale : Java.Lang.Object
	{
		readonly CultureInfo _culture;

		/// <summary>
		/// An unknown language tag throws CultureNotFoundException here, while Java's Locale
		/// accepts any string.
		/// </summary>
		public Locale(string language) : this(new CultureInfo(language)) { }

		public Locale(string language, string country) : this(new CultureInfo(language + "-" + country)) { }

		internal Locale(CultureInfo culture) { _culture = culture; }

		/// <summary>The host's current culture, as the phone's locale.</summary>
		public static Locale Default { get { return new Locale(CultureInfo.CurrentCulture); } }

		public string Language
		{
			get { return _culture == CultureInfo.InvariantCulture ? "en" : _culture.TwoLetterISOLanguageName; }
		}

		public string Country
		{
			get
			{
				var name = _culture.Name;
				var dash = name.IndexOf('-');
				return dash < 0 ? "" : name.Substring(dash + 1).ToUpperInvariant();
			}
		}

		/// <summary>
		/// EnglishName adds the country ("German (Austria)" for de-AT), unlike Java's
		/// getDisplayLanguage, which gives only the language.
		/// </summary>
		public string DisplayLanguage { get { return _culture.EnglishName; } }

		/// <summary>Java's form, language and country joined by an underscore ("de_AT").</summary>
		public override string ToString()
		{
			return Country.Length == 0 ? Language : Language + "_" + Country;
		}
	}
}

namespace Java.Util.Concurrent
{
	public enum TimeUnit
	{
		Nanoseconds,
		Microseconds,
		Milliseconds,
		Seconds,
		Minutes,
		Hours,
		Days
	}
}

namespace Java.Util
{
	public sealed class UUID : Java.Lang.Object
	{
		readonly Guid _value;

		UUID(Guid value) { _value = value; }

		public static UUID FromString(string name) { return new UUID(Guid.Parse(name)); }
		public static UUID RandomUUID() { return new UUID(Guid.NewGuid()); }

		public override string ToString() { return _value.ToString("D"); }
		public override bool Equals(object obj) { return obj is UUID u && u._value == _value; }
		public override int GetHashCode() { return _value.GetHashCode(); }
	}
}

namespace Java.Text
{
	public abstract class NumberFormat : Java.Lang.Object
	{
	}
}
