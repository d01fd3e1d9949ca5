/*
 * Test provider returning one fixed French string for a single software, audience and key
 * combination, whatever the locale, and "<not found>" for everything else.
 */
namespace Zenrovio.Translation
{
    public class MockObject : IStringProvider
    {
        public string GetTranslatedText(string software, string targetAudience, string locale, string stringKey)
        {
            if (software == "Audiology" && targetAudience == "Zenrovio Canada French" && stringKey == "Fitting_Reports_FittingReport_ConfigurationSubReport_SelfDiagnosticsStatus")
            {
                return "Statut de l'Auto Vérification";
            }
            return "<not found>";
        }
    }
}
