/*
 * Reads dates for individual features from DateDrivenFeatures.xml under SDKAppSettings.ConfigPath.
 * The root element is loaded on first use and cached. Each lookup then finds the child named after
 * the Feature value and builds a DateTime from its Year, Month and Day children. Bad or missing
 * date parts surface as AudiologyException.
 */
using System;
using System.Globalization;
using System.IO;
using System.Xml.Linq;



namespace Zenrovio.Dormerex.Audiology
{
	public class DateDrivenFeatures
    {
        // Initializing Private Variables
        private static readonly String DATE_DRIVEN_FEATURES_FILE_NAME = "DateDrivenFeatures.xml";
        private static readonly String DATE_DRIVEN_FEATURES_DATA_NAME = "DateDrivenFeatures";
        private static readonly String YEAR = "Year";
        private static readonly String MONTH = "Month";
        private static readonly String DAY = "Day";
        /// <summary>
        /// Stays null until DateDrivenFeaturesElement first loads the file.
        /// </summary>
        private XElement m_DateDrivenFeaturesElement = null;

        /// <summary>
        /// Set of Features subject to date availability restrictions
        /// ***Note: please keep these sorted alphabetically
        /// ***Note: please keep these one per line
        /// </summary>
        public enum Feature
        {
            CPEDAvailable
        }

        public DateTime DateTimeOfFeature(Feature feature)
        {
            // A feature with no element in the file yields DateTime.MaxValue, so any test of
            // whether the current time is later than it fails.
            DateTime value = DateTime.MaxValue;
            // The element name is the enum member's name, for example CPEDAvailable.
            XElement element = this.DateDrivenFeaturesElement.Element(feature.ToString());
            if (element != null)
            {
                value = ReadDateTimeFromElement(element);
            }
            return value;
        }


        private XElement DateDrivenFeaturesElement
        {
            get
            {
                // If loading throws, the field is never assigned, so the next access tries to load
                // again.
                if (this.m_DateDrivenFeaturesElement == null)
                {
                    this.m_DateDrivenFeaturesElement = this.OpenDataElement(DATE_DRIVEN_FEATURES_FILE_NAME, DATE_DRIVEN_FEATURES_DATA_NAME);
                }

                return this.m_DateDrivenFeaturesElement;
            }
        }

        private XElement OpenDataElement(String xmlFileName, String dataElementName)
        {
            string configPath = SDKAppSettings.ConfigPath;
            // XDocument.Load throws for a missing or malformed file. The returned element is null
            // when the root has a different name.
            XDocument doc = XDocument.Load(configPath + Path.DirectorySeparatorChar.ToString() + xmlFileName);
            return doc.Element(dataElementName);
        }

        private static DateTime ReadDateTimeFromElement(XElement element)
        {
            int year = DateTypeElementValue(element, YEAR);
            int month = DateTypeElementValue(element, MONTH);
            int day = DateTypeElementValue(element, DAY);

            // Each part only has to parse as an integer, so range checks are left to the DateTime
            // constructor: a Month of 13 throws ArgumentOutOfRangeException, not
            // AudiologyException.
            return new DateTime(year, month, day);
        }

        private static int DateTypeElementValue(XElement currentElement, String elementNameToConvert)
        {
            var element = currentElement.Element(elementNameToConvert);
            if (element == null)
                throw new AudiologyException(String.Format(CultureInfo.InvariantCulture, "Missing <{0}> element", elementNameToConvert));

            String text = element.Value;
            int restrictedResponseWaitTimeInSeconds = -1;
            // The invariant culture with NumberStyles.Integer accepts surrounding whitespace and a
            // leading sign. Text such as '3x' fails and throws; the message fills {0} with the
            // text, {1} with a line break and {2} with the element name.
            if (!Int32.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out restrictedResponseWaitTimeInSeconds))
                throw new AudiologyException(String.Format(CultureInfo.InvariantCulture, "Invalid <{2}> element '{0}'.{1} Could not successfully convert to integer value", text, Environment.NewLine, elementNameToConvert));

            return restrictedResponseWaitTimeInSeconds;
        }

    }
}
