/*
 * Resolves translated strings from resource assemblies, one per software, target audience and
 * locale. GetTranslatedText builds a resource name from those three parts and loads the assembly
 * of that name. It caches the assembly's ResourceManager under the triple, so later lookups for
 * the same triple reuse it. Files in the user's Personal folder can redirect the audience and
 * locale part of the name. That redirect is checked only when a triple is first seen.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.IO;

namespace Zenrovio.Translation
{
    public class LocalResource : IStringProvider
    {
        private ResourceManager _Resources;
        private string _resourceDLLDirectory = string.Empty;

        private object _lock = new object();
        /// <summary>
        /// Keyed by the caller's (software, audience, locale), not by the redirected name, so once
        /// a triple is cached its forced name stays fixed.
        /// </summary>
        private Dictionary<Tuple<string, string, string>, ResourceManager> _resourceManagerCache = new Dictionary<Tuple<string, string, string>, ResourceManager>();

        /// <summary>
        /// Without a directory argument, the folder holding this assembly is stored.
        /// </summary>
        public LocalResource()
        {
            if (string.IsNullOrEmpty(_resourceDLLDirectory))
            {
                System.Uri uri = new System.Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase);
                _resourceDLLDirectory = System.IO.Path.GetDirectoryName(uri.LocalPath);
            }
        }

        public LocalResource(string resourceDLLDirectory)
        {
            _resourceDLLDirectory = resourceDLLDirectory;
        }

        public string GetTranslatedText(string software, string targetAudience, string locale, string stringKey)
        {
            Tuple<string, string, string> key = new Tuple<string, string, string>(software, targetAudience, locale);

            // The second check inside the lock keeps two callers from both loading and adding the
            // same triple; Add would throw on the duplicate key.
            if (!_resourceManagerCache.ContainsKey(key))
            {
                lock (_lock)
                {
                    if (!_resourceManagerCache.ContainsKey(key))
                    {
                        string context;
                        string forceStrings = ForceParticularTargetAudienceLocale();
                        if (forceStrings.Length > 0)
                        {
                            context = software + "_" + forceStrings;
                        }
                        else
                        {
                            // For example App, Default and en give App_Default.en, which is used
                            // both as the assembly name and as the resource base name.
                            context = software + "_" + targetAudience + "." + locale;
                        }
                        // Assembly.Load throws if no assembly of that name can be found, and then
                        // nothing is cached for the key, so the next call tries again.
                        _Resources = new ResourceManager(context, Assembly.Load(context));

                        _resourceManagerCache.Add(key, _Resources);
                    }
                }
            }

            // ResourceManager.GetString returns null when the key is absent from the loaded
            // resources.
            return _resourceManagerCache[key].GetString(stringKey);
        }

        /// <summary>
        /// Returns the audience.locale part to force, or an empty string for no redirect. The
        /// ignore flag wins, then the presence of ForceEnglishStrings.txt, then the first two
        /// trimmed lines of ForceStrings.txt. For example, lines "Default" and " fr " give
        /// Default.fr. A file with fewer than two lines, or any exception while checking or
        /// reading, gives an empty string.
        /// </summary>
        private string ForceParticularTargetAudienceLocale()
        {
            try
            {
                if (TranslationManager.IgnoreForceEnglishStringRequest)
                {
                    return ""; //<-- FALSE means don't ignore "IsForceEnglishStringRequest"
                }

                if (File.Exists(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"ForceEnglishStrings.txt")))
                {
                    return "Default.en";
                }
                string ForceStrings = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), @"ForceStrings.txt");
                if (File.Exists(ForceStrings))
                {
                    using (StreamReader sr = new StreamReader(ForceStrings))
                    {
                        string li = sr.ReadLine();
                        if (li != null)
                        {
                            string ta = sr.ReadLine();
                            if (ta != null)
                            {
                                return li.Trim() + "." + ta.Trim();
                            }
                        }
                    }
                }
            }
            catch (Exception) { }
            return "";
        }
    }
}
