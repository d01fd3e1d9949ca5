using System;
using System.Globalization;
using Zenrovio.Translation;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The audiology layer's user-facing text, from the "Audiology" string table of the current
    /// target audience and locale. A string key is looked up by its number.
    /// </summary>
    public static class AudiologyTranslator
    {
        private static readonly Lazy<TranslationManager> s_translationManager =
            new Lazy<TranslationManager>(() => new TranslationManager("Audiology"));

        public static string GetString(AudiologyStringKeys key)
        {
            return GetString(((int)key).ToString(CultureInfo.InvariantCulture));
        }

        public static string GetString(string key)
        {
            return s_translationManager.Value.GetString(key);
        }

        /// <summary>
        /// The locale the text is given in, e.g. "en" or "zh-TW".
        /// </summary>
        public static string Locale()
        {
            return TranslationManager.Locale;
        }
    }
}
