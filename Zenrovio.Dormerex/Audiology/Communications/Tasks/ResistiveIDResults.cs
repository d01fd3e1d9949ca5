using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.IO;
using System.Xml.Linq;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Holds the result of identifying a fitted receiver from the two resistance counts the device
    /// reports. Status tells whether the remaining fields came from a lookup table or are left at
    /// their defaults.
    /// </summary>
    public class ResistiveIDResults
    {
        #region Private Members

        /// <summary>
        /// A device reports this value for both counts when it measured but could not resolve a
        /// receiver. Both counts equal to 511 gives UnableToDetermineReceiver without reading any
        /// table.
        /// </summary>
        private const int DEFAULT_RID_COUNT_VALUE = 511;
        /// <summary>
        /// Both counts at zero mean no measurement has finished yet, and this is reported as
        /// DeviceIsBusy.
        /// </summary>
        private const int RID_COUNT_NOT_MEASURED_VALUE = 0;

        private const string RESISTIVE_ID_DEFAULT_XML_FILENAME = "ResistiveIDReceivers.xml";
        private const string RESISTIVE_ID_PELVITIX_XML_FILENAME = "ResistiveIDReceiversPelvitix.xml";

        #endregion

        #region Public Interface

        /// <summary>
        /// Side (e.g. right or left)
        /// </summary>
        public Side Side { get; private set; }

        /// <summary>
        /// Receiver type is stored in the xml file
        /// </summary>
        public RICReceiverTypeEnum ReceiverType { get; private set; }

        /// <summary>
        /// Output is stored in the xml file
        /// </summary>
        public int Output { get; private set; }

        /// <summary>
        /// Gain is stored in the xml file
        /// </summary>
        public int Gain { get; private set; }

        /// <summary>
        /// This is the first count we got from the device
        /// </summary>
        public int Count1 { get; private set; }

        /// <summary>
        /// This is the second count we got from the device
        /// </summary>
        public int Count2 { get; private set; }

        /// <summary>
        /// Result status matches resistive id parser results
        /// </summary>
        public ResistiveIDStatus Status { get; private set; }
        #endregion

        #region Private Helpers 

        /// <summary>
        /// Builds a Successful result from one matching Receiver element. Any child element that is
        /// absent keeps its default from SetDefaults. Enum.Parse and int.Parse throw on text they
        /// cannot parse, and ParseFromResistiveIDCounts wraps that in an XmlException.
        /// </summary>
        private static ResistiveIDResults GenerateFromXMLReceiver(XElement receiver, int count1, int count2)
        {
            // The status is Successful as soon as a receiver matched, even when none of the detail
            // elements are present.
            ResistiveIDResults results = new ResistiveIDResults(ResistiveIDStatus.Successful, count1, count2);
            
            // What gets returned... 
            XElement elmReceiverType = receiver.Element("ReceiverType");
            if (elmReceiverType != null) { results.ReceiverType = (RICReceiverTypeEnum)Enum.Parse(typeof(RICReceiverTypeEnum), elmReceiverType.Value); }
            XElement elmSide = receiver.Element("Side");
            if (elmSide != null) { results.Side = (Side)Enum.Parse(typeof(Side), elmSide.Value); }
            XElement elmOutput = receiver.Element("Output");
            if (elmOutput != null) { results.Output = int.Parse(elmOutput.Value, CultureInfo.InvariantCulture); }
            XElement elmGain = receiver.Element("Gain");
            if (elmGain != null) { results.Gain = int.Parse(elmGain.Value, CultureInfo.InvariantCulture); }

            // Return the results
            return results;
        }

        #endregion

        #region Public Methods

        public ResistiveIDResults()
        {
            SetDefaults();
        }

        /// <summary>
        /// Chains to the parameterless constructor so SetDefaults runs first and the status and
        /// counts given here then override it. Without explicit counts, both stay at the
        /// not-measured value of zero.
        /// </summary>
        public ResistiveIDResults(ResistiveIDStatus status, int count1 = RID_COUNT_NOT_MEASURED_VALUE, int count2 = RID_COUNT_NOT_MEASURED_VALUE) : this()
        {
            Status = status;
            Count1 = count1;
            Count2 = count2;
        }

        private void SetDefaults()
        {
            Side = Side.None;
            ReceiverType = RICReceiverTypeEnum.Unknown;
            Output = 0;
            Gain = 0;
            Status = ResistiveIDStatus.UnableToDetermineReceiver;
        }

        /// <summary>
        /// Turns the two raw counts into a result. A null array gives DataNotReady and any length
        /// other than two gives InvalidData. Counts of both 511 or both 0 return early without
        /// loading a file. Otherwise the first Receiver whose ranges contain both counts wins, and
        /// no match gives UnableToDetermineReceiver. A failure while loading or parsing the file is
        /// rethrown as an XmlException that names the file.
        /// </summary>
        public static ResistiveIDResults ParseFromResistiveIDCounts(int[] ridCounts, ResistiveIDCatalog catalog)
        {
            ResistiveIDResults results;

            // Make sure we got something back from the device...
            if (ridCounts == null)
            {
                results = new ResistiveIDResults(ResistiveIDStatus.DataNotReady);
                return results;
            }

            // Else report we are good to go on the count...
            
            // We know our indexes are outside the realm of something conceivably real
            if (ridCounts.Length != 2) {
                results = new ResistiveIDResults(ResistiveIDStatus.InvalidData);
                return results;
            }

            int count1 = ridCounts[0];
            int count2 = ridCounts[1];

            // Only both counts equal to the same sentinel count as a sentinel. A pair such as 511
            // and 0 still goes on to the table lookup.
            if(count1 == DEFAULT_RID_COUNT_VALUE && count2 == DEFAULT_RID_COUNT_VALUE)
            {
                results = new ResistiveIDResults(ResistiveIDStatus.UnableToDetermineReceiver, count1, count2);
                return results;
            }
            else if(count1 == RID_COUNT_NOT_MEASURED_VALUE && count2 == RID_COUNT_NOT_MEASURED_VALUE)
            {
                results = new ResistiveIDResults(ResistiveIDStatus.DeviceIsBusy);
                return results;
            }

            // Only the Pelvitix catalog selects its own table, and every other catalog value
            // falls back to the default file.
            string xmlDocumentToParse = GetResistiveIDLookupFileForCatalog(catalog);


            // lets see if we have something to parse through...
            try
            {
                XElement matchingReceiver = FindMatchingXMLReceiverForRIDCounts(xmlDocumentToParse, count1, count2);
                return matchingReceiver != null
                    ? GenerateFromXMLReceiver(matchingReceiver, count1, count2)
                    : new ResistiveIDResults(ResistiveIDStatus.UnableToDetermineReceiver, count1, count2);
            }
            catch (Exception ex)
            {
                throw new XmlException(string.Format(CultureInfo.InvariantCulture, "Unable to parse XML document: {0}", xmlDocumentToParse), ex);
            }
        }

        private static string GetResistiveIDLookupFileForCatalog(ResistiveIDCatalog catalog)
        {
            if (catalog == ResistiveIDCatalog.Pelvitix)
            {
                return RESISTIVE_ID_PELVITIX_XML_FILENAME;
            }
            else
            {
                return RESISTIVE_ID_DEFAULT_XML_FILENAME;
            }
        }

        /// <summary>
        /// Loads the file again from the config folder on every call, so edits to the file take
        /// effect without a restart. Table order matters because the first receiver whose ranges
        /// match is returned when ranges overlap. A missing RID_Data root makes topLevelElement
        /// null, and the throw that follows becomes the XmlException in the caller.
        /// </summary>
        private static XElement FindMatchingXMLReceiverForRIDCounts(string xmlLookupDocument, int count1, int count2)
        {
            XElement topLevelElement = XDocument.Load(Path.Combine(SDKAppSettings.ConfigPath, xmlLookupDocument)).Element("RID_Data");
            return topLevelElement.Descendants("Receiver").FirstOrDefault(receiver => ReceiverMatchesCountsWithinTolerance(receiver, count1, count2));
        }

        /// <summary>
        /// Within the receiver xml element, this method will look deeper to find the data on the count elements given.
        /// This allows for a 2-count check on the actual values
        /// Note count parameters passed in should be expected WITHOUT any tolerance, ie, it is the counts that were actually read from the device
        /// </summary>
        /// <param name="receiver">An XML initialized receiver - XML Receiver object that has xml data for the device we are going to be reading</param>
        /// <param name="countOne">int</param>
        /// <param name="countTwo">int</param>
        private static bool ReceiverMatchesCountsWithinTolerance(XElement receiver, int countOne, int countTwo)
        {
            /*
             <Count1Min>...</Count1Min> = Min count1 value 
             <Count1Max>...</Count1Max> = Max count1 value 
             <Count2Min>...</Count2Min> = Min count2 value 
             <Count2Max>...</Count2Max> = Max count2 value 
             */
            XElement count1Min = receiver.Element("Count1Min");
            XElement count2Min = receiver.Element("Count2Min");
            XElement count1Max = receiver.Element("Count1Max");
            XElement count2Max = receiver.Element("Count2Max");

            // A receiver that lacks any of the four bounds can never match, and is skipped instead
            // of raising an error.
            if(count1Min == null || count2Min == null || count1Max == null || count2Max == null)
            {
                return false;
            }

            // Convert - Count1
            int min1 = int.Parse(count1Min.Value, CultureInfo.InvariantCulture);
            int max1 = int.Parse(count1Max.Value, CultureInfo.InvariantCulture);

            // Convert - Count2
            int min2 = int.Parse(count2Min.Value, CultureInfo.InvariantCulture);
            int max2 = int.Parse(count2Max.Value, CultureInfo.InvariantCulture);

            // Compare
            bool count1Compare = min1 <= countOne && countOne <= max1;
            bool count2Compare = min2 <= countTwo && countTwo <= max2;

            return count1Compare && count2Compare;
        }

        #endregion

        #region Public properties

        /// <summary>
        /// True when at least one count is neither 511 nor 0, so a single real reading is enough
        /// even if the other count is a sentinel.
        /// </summary>
        public bool NonDefaultCountsSuccessfullyMeasured
        {
            get
            {
                bool count1Measured = Count1 != DEFAULT_RID_COUNT_VALUE && Count1 != RID_COUNT_NOT_MEASURED_VALUE;
                bool count2Measured = Count2 != DEFAULT_RID_COUNT_VALUE && Count2 != RID_COUNT_NOT_MEASURED_VALUE;

                return count1Measured || count2Measured;
            }
        }

        #endregion
    }
}
