/*
 * Maps a Java Locale to a language code through a fixed table built in the static constructor,
 * falling back to "en" for any locale not in the table.
 */
using System;
using Java.Util;
using System.Collections.Generic;

namespace evlaLio.Common.Android
{
	public static class LocaleExtensions
	{
		private static Dictionary<string, string> _languageMappings;

		public static string ToSitecoreLanguageCode(this Locale locale)
		{
			var languageCode = string.Empty;
			var iso6391 = locale.ToString();

			// Locale.ToString joins parts with underscores, so "de_AT" becomes "de-AT", which the
			// table maps to "de-DE".
			iso6391 = iso6391.Replace('_', '-');
			Logger.Debug("languageCode is " + iso6391);

			// The lookup uses the default, case-sensitive string comparer, so only exact keys
			// match; "es_ES" is not listed and returns "en", as does "en_GB".
			if (_languageMappings.TryGetValue(iso6391, out languageCode))
			{
				return languageCode;
			}

			return "en";
		}

		static LocaleExtensions()
		{
			// Many regional keys share one result, such as "pt-BR" mapping to "pt-PT", and both
			// "no" and "nb" map to "nb-NO".
			_languageMappings = new Dictionary<string, string>() {
				{ "de", "de-DE" },
				{ "de-DE", "de-DE" },
				{ "de-AT", "de-DE" },
				{ "de-LI", "de-DE" },
				{ "de-LU", "de-DE" },
				{ "de-CH", "de-DE" },
				{ "de-US", "de-DE" },


				{ "es", "es-MX" },
				{ "es-MX", "es-MX" },
				{ "es-US", "es-MX" },

				{ "fr", "fr-FR" },
				{ "fr-US", "fr-FR" },
				{ "fr-FR", "fr-FR" },
				{ "fr-CA", "fr-FR" },

				{ "hu", "hu-HU" },
				{ "hu-US", "hu-HU" },
				{ "hu-HU", "hu-HU" },

				{ "it", "it-IT" },
				{ "it-US", "it-IT" },
				{ "it-IT", "it-IT" },
				{ "ja", "ja-JP" },
				{ "ja-JP", "ja-JP" },
				{ "ko", "ko-KR" },
				{ "ko-KR", "ko-KR" },

				{ "nl", "nl-NL" },
				{ "nl-US", "nl-NL" },
				{ "nl-BE", "nl-NL" },
				{ "nl-NL", "nl-NL" },

				{ "nb", "nb-NO" },
				{ "nb-US", "nb-NO" },
				{ "no", "nb-NO" },
				{ "nb-NO", "nb-NO" },

				{ "pl", "pl-PL" },
				{ "pl-US", "pl-PL" },
				{ "pl-PL", "pl-PL" },

				{ "pt", "pt-PT" },
				{ "pt-US", "pt-PT" },
				{ "pt-PT", "pt-PT" },
				{ "pt-BR", "pt-PT" },

				{ "ru", "ru-RU" },
				{ "ru-US", "ru-RU" },
				{ "ru-RU", "ru-RU" },

				{ "sv", "sv-SE" },
				{ "sv-US", "sv-SE" },
				{ "sv-SE", "sv-SE" },

				{ "zh-CN", "zh-CN" },
				{ "zh-Hans", "zh-CN" },
				{ "zh-Hant", "zh-TW" },
				{ "zh-TW", "zh-TW" },
			};
		}
	}
}
