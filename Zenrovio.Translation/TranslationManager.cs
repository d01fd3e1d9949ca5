/*
 * Looks up localized strings for one software name, using a target audience and locale shared by
 * the whole process. Instances built with a software name register themselves in a static list.
 * SetContext updates the shared audience and locale, reloads each registered instance's resource
 * assembly from its directory and then raises ContextChanged. GetString goes through an optional
 * static override, the loaded resources or an IStringProvider, while GetObject reads only the
 * loaded resources. New-string events from a WCFService provider are forwarded to a static event
 * and queued until someone subscribes.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;

namespace Zenrovio.Translation
{
    public class TranslationManager
    {
        private ResourceManager _Resources;

        private string _Software;
        public TranslationManager(string software)
            : this(software, null)
        {
        }
        private string _ResourceDLLDirectory = string.Empty;

        private static bool? m_pullStringsFromCATEnabled;

        /// <summary>
        /// Holds forwarded events that arrived while NewStringRequested had no subscribers; they
        /// are flushed on the next forward once a subscriber exists.
        /// </summary>
        private ConcurrentQueue<NewStringRequestedEventArgs> _rememberStringsForLater = new ConcurrentQueue<NewStringRequestedEventArgs>();

        /// <summary>
        /// Only the (software, directory) constructor adds to this list, so only those instances
        /// are reinitialized by SetContext.
        /// </summary>
        private static ArrayList _TranslationManagerInstances = new ArrayList();

        private static bool _IgnoreForceEnglishString = false;

        private IStringProvider _iStringProvider;

        /// <summary>
        /// Instances made by this or the provider constructor have no Software, are not registered
        /// and never load _Resources, so GetString goes to the provider and GetObject returns null.
        /// </summary>
        public TranslationManager()
        {
            _iStringProvider = new MockObject();
        }

        public TranslationManager(IStringProvider iStringProvider)
        {
            if (iStringProvider == null)
            {
                _iStringProvider = new MockObject();
            }
            else
            {
                _iStringProvider = iStringProvider;
            }
        }

        /// <summary>
        /// A null directory falls back to the folder of this assembly; the directory is kept for
        /// Initialize, while the LocalResource created here finds assemblies by name. A WCFService
        /// is used when PullStringsFromCATEnabled is true, with its events forwarded. If creating
        /// it throws, the error is logged and LocalResource is used instead.
        /// </summary>
        public TranslationManager(string software, string resourceDLLDirectory)
        {
            if (resourceDLLDirectory == null)
            {
                System.Uri uri = new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                resourceDLLDirectory = System.IO.Path.GetDirectoryName(uri.LocalPath);
            }

            if (_iStringProvider == null && PullStringsFromCATEnabled)
            {
                try
                {
                    _iStringProvider = new WCFService();
                    ((WCFService)_iStringProvider).NewStringRequested += new EventHandler<NewStringRequestedEventArgs>(ForwardNewStringRequestedEvent);
                }
                catch (Exception ex)
                {
                    LogWCFError(ex);
                    _iStringProvider = new LocalResource();
                }
            }
            else if (_iStringProvider == null)
            {
                _iStringProvider = new LocalResource();
            }


            _Software = software;
            _ResourceDLLDirectory = resourceDLLDirectory;
            _TranslationManagerInstances.Add(this);
        }

        /// <summary>
        /// Appends the exception between separator lines to CatStringLog.log in the user's Personal
        /// folder; any failure while writing is swallowed so construction can continue.
        /// </summary>
        private void LogWCFError(Exception ex)
        {
            try
            {
                string errorMessage = "=============================================\r\n" +
                                      "Error when trying to pull strings from CAT:\r\n\r\n" +
                                      ex.ToString() + "\r\n" +
                                      "=============================================\r\n\r\n";

                File.AppendAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "CatStringLog.log"), errorMessage);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Reports false while the backing nullable is unset.
        /// </summary>
        public static bool PullStringsFromCATEnabled
        {
            get
            {
                if (!m_pullStringsFromCATEnabled.HasValue)
                {
                    return false;
                }
                return m_pullStringsFromCATEnabled.Value;
            }
        }

        /// <summary>
        /// _Resources stays null until the first SetContext. GetObject depends on it, and the
        /// override fallback in GetString uses it once loaded.
        /// </summary>
        private void Initialize()
        {
            // Builds the same Software_Audience.Locale name as LocalResource, e.g. App_Default.en,
            // and expects App_Default.en.dll in ResourceDLLDirectory.
            string context = Software + "_" + TargetAudience + "." + Locale;

            string value = Path.Combine(ResourceDLLDirectory, context + ".dll");
            // Since Utilities.IsInDesignMode returns false, a missing file throws, and _Resources
            // keeps whatever it held before.
            if (false == File.Exists(value))
            {
                if (Utilities.IsInDesignMode())
                {
                    return;
                }
                else
                {
                    throw new FileNotFoundException("Cannot find Resource file '" + value + "'.");
                }
            }
            // LoadFrom takes the explicit file path, unlike the name-based Assembly.Load in
            // LocalResource.
            _Resources = new ResourceManager(context, Assembly.LoadFrom(value));
        }

        public static event EventHandler ContextChanged;
        private static void OnContextChanged()
        {
            if (ContextChanged != null)
            {
                ContextChanged(null, EventArgs.Empty);
            }
        }

        public static bool IgnoreForceEnglishStringRequest
        {
            get { return _IgnoreForceEnglishString; }
            set { _IgnoreForceEnglishString = value; }
        }

        /// <summary>
        /// A null argument keeps the current value, so SetContext(null, "fr") changes only the
        /// locale. Registered instances reload in list order. If one throws, later instances are
        /// not reloaded and ContextChanged is not raised, though the new audience and locale are
        /// already stored.
        /// </summary>
        public static void SetContext(string targetAudience, string locale)
        {
            if (targetAudience != null)
            {
                _TargetAudience = targetAudience;
            }
            if (locale != null)
            {
                _Locale = locale;
            }
            foreach (TranslationManager tm in _TranslationManagerInstances)
            {
                tm.Initialize();
            }
            OnContextChanged();
        }

        protected string Software
        {
            get { return _Software; }
        }

        // I made this static because WPF objects cannot instantiate their own TranslationManagers (they have no reliable way to know the Software context).
        // For this reason, target audience and locale must be the same everywhere in an application. 
        // It is not possible to automatically set TargetAudience and Locale in the object's constructor since there is nothing for the constructor to pass it.
        private static string _TargetAudience = "Default";
        public static string TargetAudience
        {
            get { return _TargetAudience; }
        }

        private static string _Locale = "en";
        public static string Locale
        {
            get { return _Locale; }
        }

        public string ResourceDLLDirectory
        {
            get { return _ResourceDLLDirectory; }
        }

        /// <summary>
        /// Receives the key and the shared audience and locale; returning null lets GetString fall
        /// back.
        /// </summary>
        public delegate string TranslationOverrideDelegate(string key, string targetAudience, string locale);
        public static TranslationOverrideDelegate TranslationOverride { get; set; }

        public static event EventHandler<NewStringRequestedEventArgs> NewStringRequested;
        /// <summary>
        /// Queued events are raised first, in arrival order and with a null sender, then the
        /// current event with its original sender.
        /// </summary>
        private void ForwardNewStringRequestedEvent(object sender, NewStringRequestedEventArgs e)
        {
            if (NewStringRequested == null)
            {
                _rememberStringsForLater.Enqueue(e);
            }
            else
            {
                if (_rememberStringsForLater.Count > 0)
                {
                    NewStringRequestedEventArgs stringRequestedEventArgs;
                    while (_rememberStringsForLater.TryDequeue(out stringRequestedEventArgs))
                    {
                        NewStringRequested(null, stringRequestedEventArgs);
                    }
                }
                NewStringRequested(sender, e);
            }
        }

        /// <summary>
        /// An override bypasses the provider. If the override returns null, the text comes from
        /// _Resources instead, or from the provider while _Resources is not loaded.
        /// </summary>
        public string GetString(string key)
        {
            string foundText = string.Empty;

            if (TranslationOverride != null)
            {
                foundText = TranslationOverride(key, TargetAudience, Locale) ?? (_Resources != null ? _Resources.GetString(key) : _iStringProvider.GetTranslatedText(Software, TargetAudience, Locale, key));
            }
            else
            {
                // Without an override, the provider answers even when _Resources is loaded.
                foundText = _iStringProvider.GetTranslatedText(Software, TargetAudience, Locale, key);
            }

            return foundText;
        }

        /// <summary>
        /// Returns null until SetContext has loaded _Resources for this instance, and also for keys
        /// missing from them.
        /// </summary>
        public object GetObject(string key)
        {
            object rval;
            rval = _Resources != null ? _Resources.GetObject(key) : null;
            return rval;
        }

        public static bool IsTargetAudienceKorea()
        {
            // Compared in lower case with the invariant culture. The first six names match on
            // audience alone; the last three match only when Locale is "ko" in any case, so locale
            // "KO" gives true and "en" gives false.
            switch (TargetAudience.ToLower(CultureInfo.InvariantCulture))
            {
                case "zenrovio korea":
                case "zenrovio korea bravirio":
                case "zenrovio korea quavilor":
                case "micro - tech korea":
                case "micro-tech korea":
                case "microtech korea":
                    return true;
                case "micro - tech":
                case "micro-tech":
                case "microtech":
                    string loc = Locale.ToLower(CultureInfo.InvariantCulture);
                    if (loc == "ko")
                        return true;
                    break;
                default:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Unlike the Korea check, this is a case-sensitive substring match: "Zenrovio Indonesia"
        /// matches, "zenrovio indonesia" does not.
        /// </summary>
        public static bool IsTargetAudienceIndonesia()
        {
            return TargetAudience.Contains("Indonesia");
        }

        /// <summary>
        /// Same case-sensitive substring test as the Indonesia check.
        /// </summary>
        public static bool IsTargetAudienceThailand()
        {
            return TargetAudience.Contains("Thailand");
        }

        /// <summary>
        /// Same case-sensitive substring test, matching any audience containing "Japan".
        /// </summary>
        public static bool IsTargetAudienceJapan()
        {
            return TargetAudience.Contains("Japan");
        }
    }
}
