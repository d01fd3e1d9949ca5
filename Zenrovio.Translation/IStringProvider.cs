/*
 * Contract for looking up one translated string by software, audience, locale and key.
 */
namespace Zenrovio.Translation
{
    public interface IStringProvider
    {
        string GetTranslatedText(string software, string targetAudience, string locale, string stringKey);
    }
}
