/*
 * String and comparison helpers for Version, mainly for showing firmware versions, including a
 * translated label wrapper.
 */
using System;
using System.Globalization;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
	public static class VersionExtensions
	{
		/// <summary>
		/// True only for a value equal to new Version(), which is 0.0 with Build and Revision
		/// undefined; 0.0.0 compares greater and returns false.
		/// </summary>
		public static bool IsDefaultValue(this Version v)
		{
			return v.CompareTo(new Version()) == 0;
		}

		/// <summary>
		/// Only Minor is padded to two digits, so 3.5 gives "3.05".
		/// </summary>
		public static string ToMajorMinorString(this Version v)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", v.Major, v.Minor.ToString("D2", CultureInfo.InvariantCulture));
		}

		/// <summary>
		/// Every part is padded to two digits, so 1.2.3 gives "01.02.03", while an undefined Build
		/// of -1 prints as "-01".
		/// </summary>
		public static string ToMajorMinorBuildString(this Version v)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}", v.Major.ToString("D2", CultureInfo.InvariantCulture), v.Minor.ToString("D2", CultureInfo.InvariantCulture), v.Build.ToString("D2", CultureInfo.InvariantCulture));
		}

		public static string ToMajorMinorBuildRevisionString(this Version v)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}.{1}.{2}.{3}", v.Major.ToString("D2", CultureInfo.InvariantCulture), v.Minor.ToString("D2", CultureInfo.InvariantCulture), v.Build.ToString("D2", CultureInfo.InvariantCulture), v.Revision.ToString("D2", CultureInfo.InvariantCulture));
		}

		public static string FormattedForDisplay(this Version v)
		{
			return FormatFirmwareVersion(v.FormattedForDisplayWOLabel());
		}

		private static string FormatFirmwareVersion(string firmwareVersion)
		{
			// Puts the version text into the translated label format, using the current culture.
			return string.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.FirmwareVersion), firmwareVersion);
		}

		/// <summary>
		/// Ignores the given version and always shows the fixed "?.??" inside the translated label.
		/// </summary>
		public static string UnknownFirmwareDisplayString(this Version v)
		{
			return FormatFirmwareVersion("?.??");
		}

		public static string FormattedForDisplayWOLabel(this Version v)
		{
			if (v.Build == 0 && v.Revision == 0)
				return v.ToString(2);

			return v.ToString();

		}


	}
}
