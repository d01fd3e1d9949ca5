using System;
using System.Collections.Generic;

namespace Zenrovio.Translation
{
    /// <summary>
    /// Provider that returns an empty string, never null, for every request.
    /// </summary>
    public class WCFService : IStringProvider
    {
        public event EventHandler<NewStringRequestedEventArgs> NewStringRequested;

        public WCFService()
        {

        }

        private static Dictionary<Tuple<string, string, string>, StringContextDetails> _stringCache = new Dictionary<Tuple<string, string, string>, StringContextDetails>();

        public string GetTranslatedText(string software, string targetAudience, string locale, string stringKey)
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Maps a string key to its details within one context.
    /// </summary>
    class StringContextDetails : Dictionary<string, StringDetails>
    {
    }


    class StringDetails
    {
        public string TranslationText = "";
        public bool Requested;
        public string EditUrl;
        public string MasterEditUrl;
        public string SoftwareReleaseVersion;
    }

    /// <summary>
    /// Describes one requested string. Values are set only through the constructor.
    /// </summary>
    public class NewStringRequestedEventArgs : EventArgs
    {
        /// <summary>
        /// Arguments are stored as given, with no check for null.
        /// </summary>
        public NewStringRequestedEventArgs(string key, string stringText, string softwareRelease, string translationUrl, string masterUrl)
        {
            Key = key;
            StringText = stringText;
            SoftwareRelease = softwareRelease;
            TranslationUrl = translationUrl;
            MasterUrl = masterUrl;
        }

        /// <summary>
        /// The message ID of the logged in English message.
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// The logged in text.
        /// </summary>
        public string StringText { get; private set; }

        /// <summary>
        /// The software (major) release containing the string.
        /// </summary>
        public string SoftwareRelease { get; private set; }

        /// <summary>
        /// A URL to the specific TMS string UID.
        /// </summary>
        public string TranslationUrl { get; private set; }

        /// <summary>
        /// If populated and not equal to TranslationUrl, the message is not in the Zenrovio Canada context. This URL should be shown to Zenrovio instead
        /// of the Global team.
        /// </summary>
        public string MasterUrl { get; private set; }
    }
}
