/*
 * Design-mode check that always returns false, so TranslationManager.Initialize never skips a
 * missing file.
 */
namespace Zenrovio.Translation
{
    internal static class Utilities
    {
        internal static bool IsInDesignMode()
        {
            return false;
        }
    }
}
