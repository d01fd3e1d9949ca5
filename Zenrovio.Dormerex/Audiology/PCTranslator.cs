using Zenrovio.Translation;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The product catalog's display strings (keys "PC_...") in the user's language, from the "PC"
    /// string tables of the translation manager.
    /// </summary>
    public static class PCTranslator
    {
        private static readonly System.Lazy<TranslationManager> Manager = new System.Lazy<TranslationManager>(() => new TranslationManager("PC"));

        public static string GetString(string key)
        {
            return Manager.Value.GetString(key);
        }
    }
}
