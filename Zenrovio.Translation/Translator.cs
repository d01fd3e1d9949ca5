using System;
using System.Text;

/*******************************************************************************
 * Translator class added to make use of the already existing+tested 
 * TranslationManager with a static interface.
 * 
 * The main idea is to remove the headache of managing your own Manager and to
 * make localizing code easier and more flexible...
 * 
 * e.g.
 * 
 * ReportTitleMessageBox.Text = FitLogReport.RegistrationDetails[RealEarAdjustment.RegistrationReferencePoint].RegisteredError + "\n" + Translator.GetString("ValuesOutOfLimits");
 *******************************************************************************/
namespace Zenrovio.Translation
{
    /// <summary>
    /// Static entry point over a single TranslationManager, created on first use.
    /// </summary>
    public class Translator
    {

        static string _Software;
        static string _ResourceDLLDirectory;
        static TranslationManager _TranslationManager;
        

        /****************
         * PUBLIC
         ****************/
        public static string GetString(string key)
        {
            return TranslationManager.GetString(key);
        }

        public static object GetObject(string key)
        {
            return TranslationManager.GetObject(key);
        }

        /// <summary>
        /// Only stores the values. The manager is built on the first GetString or GetObject, so
        /// calls made after that have no effect on it.
        /// </summary>
        public static void Initialize(String software, String resourceDLLDirectory)
        {
            _Software = software;
            _ResourceDLLDirectory = resourceDLLDirectory;
        }

        /// <summary>
        /// Leaves any directory set earlier unchanged. A null directory makes the manager use the
        /// assembly's folder.
        /// </summary>
        public static void Initialize(String software)
        {
            _Software = software;
        }

        /****************
         * PRIVATE
         ****************/

        private static TranslationManager TranslationManager
        {
            get
            {
                if (_TranslationManager == null)
                {
                    // Only software is required. Without it, the first lookup throws.
                    if (_Software == null)
                    {
                        throw new Exception("You must call Initialize before getting your first resource.");
                    }
                    _TranslationManager = new TranslationManager(_Software, _ResourceDLLDirectory);
                }
                return _TranslationManager;
            }
        }
    }
}
