using System.Globalization;
using Zenrovio.Translation;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The audiology layer's display strings in the user's language, from the "Audiology" string
    /// tables of the translation manager. A string key's number is its key in the table.
    /// </summary>
    public static class AudiologyTranslator
    {
        private static readonly System.Lazy<TranslationManager> Manager = new System.Lazy<TranslationManager>(() => new TranslationManager("Audiology"));

        public static string GetString(AudiologyStringKeys key)
        {
            return Manager.Value.GetString(((int)key).ToString(CultureInfo.InvariantCulture));
        }

        public static string GetString(string key)
        {
            return Manager.Value.GetString(key);
        }

        /// <summary>
        /// The locale the strings are given in (e.g. "en", "zh-TW").
        /// </summary>
        public static string Locale()
        {
            return TranslationManager.Locale;
        }
    }
}
