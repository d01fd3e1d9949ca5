/*
 * Decides whether a post-release feature is switched on by re-reading DateDrivenFeatures.xml under
 * the config path on every call. It finds the child named after the feature and compares that
 * child's Year/Month/Day date with the clock held in the static Today provider. A missing file,
 * missing root or missing feature element all answer false. Malformed date parts throw
 * AudiologyException out of the lock.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace Zenrovio.Dormerex.Audiology
{
    internal class FeatureAvailablePostDate : IFeatureAvailablePostRelease
    {
        #region Private Data

        /// <summary>
        /// Serialises calls on the same instance while the file is opened and parsed; separate
        /// instances do not share this lock.
        /// </summary>
        readonly object xmlLock = new object();

        #endregion Private Data

        static readonly String DATE_DRIVEN_FEATURES_FILE_NAME = "DateDrivenFeatures.xml";
        static readonly String DATE_DRIVEN_FEATURES_DATA_NAME = "DateDrivenFeatures";

        internal static String FeatureAvailableDatePath()
        {
            String dateFilePath =
                SDKAppSettings.ConfigPath +
                Path.DirectorySeparatorChar +
                DATE_DRIVEN_FEATURES_FILE_NAME;

            return dateFilePath;
        }

        /// <summary>
        /// Static and writable, so every instance shares it; assigning a
        /// MockCurrentDateTimeProvider fixes the time used in the comparison.
        /// </summary>
        public static ICurrentDateTimeProvider Today = new CurrentDateTimeProvider();

        #region IFeatureAvailablePostRelease

        public bool IsFeatureAvailable(PostReleaseFeature feature)
        {
            lock (xmlLock)
            {
                String filePath = FeatureAvailableDatePath();
                if (File.Exists(filePath))
                {
                    // The stream is disposed before the method returns, including when parsing
                    // throws.
                    using (Stream dateFileStream = File.OpenRead(filePath))
                    {
                        XDocument doc = XDocument.Load(dateFileStream);

                        XElement rootElement = doc.Element(DATE_DRIVEN_FEATURES_DATA_NAME);
                        if (rootElement != null)
                        {
                            XElement featureElement = rootElement.Element(feature.ToString());
                            if (featureElement != null)
                            {
                                // The date is built as midnight and the comparison is strict. A
                                // feature dated for a given day therefore becomes available at any
                                // moment after that midnight, but not at exactly midnight.
                                if (Today.Now > ReadDateTimeFromElement(featureElement))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        static DateTime ReadDateTimeFromElement(XElement element)
        {
            int year = DateTypeElementValue(element, YEAR);
            int month = DateTypeElementValue(element, MONTH);
            int day = DateTypeElementValue(element, DAY);

            return new DateTime(year, month, day);
        }

        static int DateTypeElementValue(XElement currentElement, String elementNameToConvert)
        {
            var element = currentElement.Element(elementNameToConvert);
            if (element == null)
                throw new AudiologyException(String.Format(CultureInfo.InvariantCulture, "Missing <{0}> element", elementNameToConvert));

            String text = element.Value;
            int restrictedResponseWaitTimeInSeconds = -1;
            if (!Int32.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out restrictedResponseWaitTimeInSeconds))
                throw new AudiologyException(String.Format(CultureInfo.InvariantCulture, "Invalid <{2}> element '{0}'.{1} Could not successfully convert to integer value", text, Environment.NewLine, elementNameToConvert));

            return restrictedResponseWaitTimeInSeconds;
        }

        const String YEAR = "Year";
        const String MONTH = "Month";
        const String DAY = "Day";

        #endregion // IFeatureAvailablePostRelease
    }
}
