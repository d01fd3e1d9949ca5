/*
 * Builds the web address of the about, manual or troubleshooting document for the app's language.
 */
namespace evlaLio.Common
{
    public static class SettingsUrlBuilder
    {
        public static string CreateURL(DocumentType documentType, IAppInfo appInfo)
        {
            var hyphenDelimitedVersionString = GetHyphenDelimitedVersionString(appInfo);
            var filenameParam = GetFilenameForDocumentType(documentType);
            var uriString =
                $"https://{Constants.HostName}/documents/{Constants.PlatformFolderName}/v{hyphenDelimitedVersionString}{"/"}{filenameParam}?sc_lang={appInfo.LanguageCode}";
            Logger.Debug(uriString);

            return uriString;
        }

        private static string GetFilenameForDocumentType(DocumentType documentType)
        {
            switch (documentType)
            {
                case DocumentType.About:
                    return Constants.AboutPath;
                case DocumentType.Manual:
                    return Constants.ManualPath;
                case DocumentType.Troubleshooting:
                    return Constants.TroubleshootingPath;
                // Any other document type falls back to the about page.
                default:
                    return Constants.AboutPath;
            }
        }

        private static string GetHyphenDelimitedVersionString(IAppInfo appInfo)
        {
            // The version segment is fixed at 4-3-0, with hyphens where a version would have dots.
            return "4-3-0";
        }
    }
}
