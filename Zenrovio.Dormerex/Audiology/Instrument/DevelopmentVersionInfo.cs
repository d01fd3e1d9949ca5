using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
	/// <summary>
	/// Kept for old callers; an implicit conversion to Version exists.
	/// </summary>
	[Obsolete("Use System.Version and the extensions available in the Zenrovio.Dormerex.Audiology.Instrument namespace", false)]
	[Serializable]
	public struct DevelopmentVersionInfo
	{
		public int Major;
		public int Minor;
		public int Build;
		public int Revision;

		public bool IsDefaultValue
		{
			get
			{
				return Major == 0 && Minor == 0 && Build == 0 && Revision == 0;
			}
		}

		public string ToMajorMinorString()
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", Major, Minor.ToString("D2", CultureInfo.InvariantCulture));
		}

		public static DevelopmentVersionInfo FromMajorMinorString(string majorMinorString)
		{
			// Matches the first digits.digits found anywhere in the input, e.g. "v2.10b" gives
			// 2.10. A null input throws.
			var m = Regex.Match(majorMinorString, @"(\d+)\.(\d+)");

			if (m.Success)
			{
				// Build and Revision stay 0, so "1.2.3" parses as 1.2.0.0.
				var ret = new DevelopmentVersionInfo();
				// TryParse can still fail on digits that overflow an int, which gives the same
				// ArgumentException.
				if (int.TryParse(m.Groups[1].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out ret.Major) &&
					int.TryParse(m.Groups[2].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out ret.Minor))
				{
					return ret;
				}
			}

			throw new ArgumentException("Input string must be of the form Major.Minor");
		}

		public string FormattedForDisplay
		{
			get
			{
				return FormatFirmwareVersion(FormattedForDisplayWOLabel);
			}
		}

		private static string FormatFirmwareVersion(string firmwareVersion)
		{
			// The template is fetched by key and formatted with the current culture, with the
			// version text filling placeholder {0}.
			return string.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.FirmwareVersion), firmwareVersion);
		}

		public static string UnknownFirmwareDisplayString
		{
			get
			{
				// Static and independent of any instance; it reuses the same template with "?.??"
				// as the version text.
				return FormatFirmwareVersion("?.??");
			}
		}

		public string FormattedForDisplayWOLabel
		{
			get
			{
				string versionStr = String.Empty;

				if (Build == 0 && Revision == 0)
				{
					versionStr = String.Format(CultureInfo.InvariantCulture, "{0}.{1}", Major, Minor);
				}
				else if (Revision == 0)
				{
					versionStr = String.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", Major, Minor, Build);
				}
				else
				{
					versionStr = String.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", Major, Minor, Build, Revision);
				}
				return versionStr;
			}
		}

		public override int GetHashCode()
		{
			// XOR makes versions with the same parts in any order, such as 1.2 and 2.1, share a
			// hash; Equals still tells them apart.
			return (Major ^ Minor ^ Build ^ Revision);
		}

		/// <summary>
		/// Overwrites all four fields of this instance. Because this is a struct, calling it on a
		/// temporary copy, such as a property's return value, changes only that copy.
		/// </summary>
		public void Copy(DevelopmentVersionInfo version)
		{
			Major = version.Major;
			Minor = version.Minor;
			Build = version.Build;
			Revision = version.Revision;
		}


		public override bool Equals(object obj)
		{
			// Only a boxed DevelopmentVersionInfo can be equal. A Version or null gives false,
			// despite the implicit conversion.
			if (!(obj is DevelopmentVersionInfo))
				return false;
			var c = (DevelopmentVersionInfo)obj;
			return (this == c);
		}

		public static bool operator ==(DevelopmentVersionInfo version1, DevelopmentVersionInfo version2)
		{
			return (version1.Major == version2.Major &&
					version1.Minor == version2.Minor &&
					version1.Build == version2.Build &&
					version1.Revision == version2.Revision);
		}

		public static bool operator !=(DevelopmentVersionInfo version1, DevelopmentVersionInfo version2)
		{
			return !(version1 == version2);
		}

		/// <summary>
		/// Compares Major, then Minor, then Build, then Revision.
		/// </summary>
		public static bool operator >(DevelopmentVersionInfo version1, DevelopmentVersionInfo version2)
		{
			// The first part that differs decides the result. All parts equal ends at false, so
			// the comparison is strict.
			bool ret = false;

			if (version1.Major > version2.Major)
				ret = true;
			else if (version1.Major == version2.Major)
			{
				if (version1.Minor > version2.Minor)
					ret = true;
				else if (version1.Minor == version2.Minor)
				{
					if (version1.Build > version2.Build)
						ret = true;
					else if (version1.Build == version2.Build && version1.Revision > version2.Revision)
						ret = true;
				}
			}

			return ret;
		}

		public static bool operator >=(DevelopmentVersionInfo version1, DevelopmentVersionInfo version2)
		{
			return (version1 > version2 || version1 == version2);
		}

		public static bool operator <(DevelopmentVersionInfo version1, DevelopmentVersionInfo version2)
		{
			bool ret = false;

			if (version1.Major < version2.Major)
				ret = true;
			else if (version1.Major == version2.Major)
			{
				if (version1.Minor < version2.Minor)
					ret = true;
				else if (version1.Minor == version2.Minor)
				{
					if (version1.Build < version2.Build)
						ret = true;
					else if (version1.Build == version2.Build && version1.Revision < version2.Revision)
						ret = true;
				}
			}

			return ret;
		}

		public static bool operator <=(DevelopmentVersionInfo version1, DevelopmentVersionInfo version2)
		{
			return (version1 < version2 || version1 == version2);
		}

		/// <summary>
		/// A negative part makes the Version constructor throw.
		/// </summary>
		public static implicit operator Version(DevelopmentVersionInfo vi)
		{
			return new Version(vi.Major, vi.Minor, vi.Build, vi.Revision);
		}
	}
}
