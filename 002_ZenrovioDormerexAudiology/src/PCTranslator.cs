using System;
using Zenrovio.Translation;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The product catalog's display names (styles, product lines, circuit features, acoustic
    /// plumbing), from the "ProductCatalog" string table of the current target audience and
    /// locale, by their catalog string keys such as "PC_STYLE_3".
    /// </summary>
    public static class PCTranslator
    {
        private static readonly Lazy<TranslationManager> s_translationManager =
            new Lazy<TranslationManager>(() => new TranslationManager("ProductCatalog"));

        public static string GetString(string key)
        {
            return s_translationManager.Value.GetString(key);
        }
    }
}
