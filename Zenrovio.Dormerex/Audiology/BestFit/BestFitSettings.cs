/*
 * Loads best fit rules from an XML file in the SDK config folder into one Rules collection and
 * caches them in static fields. GetBestFitRules checks the cache under a lock and, on a miss,
 * queries three sections of the matching ProductFamily element in a fixed order: Defaults,
 * TargetMatching, Rules. Each section is handed to NavigateBestFitRulesToAdd, which walks section,
 * then memory node, then rule element, and turns each rule element's attributes into a RuleData.
 * The cache key is the pair of file name and product family ID.
 */
using System;
using System.Xml.XPath;
using System.Globalization;
using System.IO;

namespace Zenrovio.Dormerex.Audiology.BestFit
{
    /// <summary>
    /// This class controls access to the Config files that contains the settings for the BestFitService.
    /// </summary>
    public sealed class BestFitSettings
    {
        /// <summary>
        /// The rules for best fit
        /// </summary>
        private static readonly object m_Rules_Lock = new object();
        /// <summary>
        /// Together with m_ProductFamilyID this is the cache key; the empty string and
        /// Int32.MinValue starting values are irrelevant on the first call because m_Rules is still
        /// null.
        /// </summary>
        private static string m_FileName = string.Empty;
        private static int m_ProductFamilyID = Int32.MinValue;
        /// <summary>
        /// Cached result. All callers with the same key get this same Rules instance, not a copy.
        /// </summary>
        private static Rules m_Rules = null;

        /// <summary>
        /// Attribute names matched in NavigateBestFitRulesToAdd. An attribute with any other name
        /// is ignored.
        /// </summary>
        private const string ADJUSTMENT = "adjustment";
        private const string POSTION = "position";
        private const string POSITIONIFPRESENT = "positionIfPresent";
        private const string POSITIONIFNOTPRESENT = "positionIfNotPresent";
        private const string FEATURE = "feature";
        private const string SOURCEADJUSTMENT = "sourceAdjustment";
        private const string TARGETADJUSTMENT = "targetAdjustment";
        private const string RELATIVEPOSTION = "relativePosition";
        private const string LELVELOFFSETFROMTHRESHOLD = "levelOffsetFromThreshold";
        private const string MINIMUMLEVEL = "minimumLevel";
        private const string MAXIMUMLEVEL = "maximumLevel";
        private const string CHANNELINDEX = "channelIndex";
        /// <summary>
        /// A list of the best fit rules.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="productFamilyID"></param>
        /// <returns></returns>
        public static Rules GetBestFitRules(string fileName, int productFamilyID)
        {
            // The lock covers both the cache check and the load, so concurrent callers with the
            // same key parse the file only once.
            lock (m_Rules_Lock)
            {
                // A changed file name or product family reloads and replaces the cache, so
                // alternating between two keys reparses the file on every switch.
                if (m_Rules == null || m_FileName != fileName || m_ProductFamilyID != productFamilyID)
                {
                    // The file name is resolved relative to SDKAppSettings.ConfigPath, joined with
                    // the platform directory separator.
                    string bestFitRulesPath = SDKAppSettings.ConfigPath + System.IO.Path.DirectorySeparatorChar + fileName;

                    // A missing file throws before any parsing and leaves the existing cache
                    // untouched.
                    if (File.Exists(bestFitRulesPath) == false)
                        throw new FileNotFoundException(string.Format(CultureInfo.CurrentCulture, "The best fit file {0} cannont be found.", bestFitRulesPath));

                    // XPathDocument loads the whole file into memory once, and all three section
                    // queries below run against it.
                    XPathDocument document = new XPathDocument(bestFitRulesPath);

                    // Create a new BestFitRules
                    Rules rules = new Rules();

                    // Populate the Default CorrectiveRules
                    string defaultPath = string.Format(CultureInfo.InvariantCulture, "//BestFitRules/ProductFamily[@ProductFamilyID='{0}']/Defaults", productFamilyID);
                    XPathNavigator defaultNavigator = document.CreateNavigator();
                    XPathExpression defaultExpression = defaultNavigator.Compile(defaultPath);
                    // If no ProductFamily element has this ID, Select yields no nodes and nothing
                    // is added. A missing family therefore produces an empty, cached Rules rather
                    // than an error.
                    NavigateBestFitRulesToAdd(defaultNavigator.Select(defaultExpression), rules);

                    // Then, populate the named CorrectiveRules
                    string targetMatchingPath = string.Format(CultureInfo.InvariantCulture, "//BestFitRules/ProductFamily[@ProductFamilyID='{0}']/TargetMatching", productFamilyID);
                    XPathNavigator targetMatchingNavigator = document.CreateNavigator();
                    XPathExpression targetMatchingExpression = targetMatchingNavigator.Compile(targetMatchingPath);
                    // TargetMatching rules are appended after Defaults, so position in the
                    // collection reflects section order.
                    NavigateBestFitRulesToAdd(targetMatchingNavigator.Select(targetMatchingExpression), rules);

                    // Then, populate the named BestFit rules
                    string rulesPath = string.Format(CultureInfo.InvariantCulture, "//BestFitRules/ProductFamily[@ProductFamilyID='{0}']/Rules", productFamilyID);
                    XPathNavigator rulesNavigator = document.CreateNavigator();
                    XPathExpression rulesExpression = rulesNavigator.Compile(rulesPath);
                    // Rules-section entries come last. Each entry's RuleType records which of the
                    // three sections it came from.
                    NavigateBestFitRulesToAdd(rulesNavigator.Select(rulesExpression), rules);

                    // The cache fields are assigned only after all three sections parse. A
                    // FormatException from int.Parse or an XML error therefore leaves the previous
                    // cache in place.
                    m_FileName = fileName;
                    m_ProductFamilyID = productFamilyID;
                    m_Rules = rules; // Rules are cached. Load it fresh if the fileName or product line changes.
                }
                // Returns either the freshly built collection or the cached one.
                return m_Rules;
            }
        }

        /// <summary>
        /// Reads the best fit rules file and adds the rules for best fit to collection.
        /// </summary>
        /// <param name="nodeIterator">The XPathNodeIterator</param>
        /// <param name="rules">Rules</param>
        private static void NavigateBestFitRulesToAdd(XPathNodeIterator nodeIterator, Rules rules)
        {
            // Both arguments are checked before iterating, so a null fails immediately with the
            // parameter name.
            if (nodeIterator == null)
                throw new ArgumentNullException("nodeIterator", "Invalid XPathNodeIterator passed to NavigateBestFitRulesToAdd.");
            if (rules == null)
                throw new ArgumentNullException("rules", "Invalid Rules passed to NavigateBestFitRulesToAdd.");

            // Each node here is one section element matched by the XPath, for example a Defaults
            // element. If several elements match, each is processed in document order.
            while (nodeIterator.MoveNext())
            {
                // This loop looks for a node that has children.
                XPathNodeIterator iterator = nodeIterator.Clone();
                // Cloning lets the navigator move down into children while nodeIterator stays on
                // the section node for the next MoveNext. A section with no children adds nothing.
                if (iterator.Current.HasChildren)
                {
                    // The section element's name becomes RuleType for every rule beneath it; for
                    // example, rules under Defaults get RuleType "Defaults".
                    string ruleType = nodeIterator.Current.Name;
                    // The do-while needs a first child, which the HasChildren check guarantees.
                    // Each child at this level is a memory node.
                    iterator.Current.MoveToFirstChild();
                    do
                    {
                        // Initialize the rule memory to all memories.
                        int memory = Int32.MinValue;
                        // A fresh clone per memory node, so the attribute and child moves below
                        // don't shift iterator, which steps to the next memory sibling.
                        XPathNodeIterator iteratorChildNode = iterator.Clone();
                        // A memory node without attributes keeps Int32.MinValue, which marks the
                        // rules as applying to all memories.
                        if (iteratorChildNode.Current.HasAttributes)
                        {
                            // Get the memory attribute or all memories.
                            iteratorChildNode.Current.MoveToFirstAttribute();
                            // Only the first attribute is read, whatever its name, and it must be
                            // an integer. For example, index="2" gives MemoryIndex 2, while a
                            // non-numeric value throws FormatException out of GetBestFitRules.
                            memory = int.Parse(iteratorChildNode.Current.Value, CultureInfo.InvariantCulture);
                            // Returns from the attribute to the element so that HasChildren below
                            // tests the memory node, not the attribute.
                            iteratorChildNode.Current.MoveToParent();
                        }

                        // A memory node with no children contributes no rules.
                        if (iteratorChildNode.Current.HasChildren)
                        {
                            // This loop gets all elements below the memory.
                            iteratorChildNode.Current.MoveToFirstChild();
                            do
                            {
                                // XML comments among rule elements are skipped, so they never
                                // become RuleData entries.
                                if (iteratorChildNode.Current.NodeType != XPathNodeType.Comment)
                                {
                                    // Int fields not given in the XML keep Int32.MinValue as a
                                    // "not supplied" marker, and string fields keep string.Empty.
                                    // MaximumLevel is the exception: it defaults to
                                    // Int32.MaxValue, so an unset level range spans the whole int
                                    // range.
                                    RuleData tempData = new RuleData();

                                    // rule name is the X path element name.
                                    string ruleName = iteratorChildNode.Current.Name;
                                    // default value, in case not supplied
                                    int targetAdjChannelIndex = Int32.MinValue;

                                    // default value, in case not supplied. string.Empty is used because all available adjustments
                                    // will be altered by rule.
                                    string adjustmentName = string.Empty;

                                    // Adjustment positions for SetAdjustment rule type
                                    int targetAdjustmentPosition = Int32.MinValue;

                                    // default value, in case not supplied. string.Empty is used because all available adjustments
                                    // will be altered by rule.
                                    string sourceAdjustmentName = string.Empty;

                                    // default value, in case not supplied.
                                    string targetAdjustmentName = string.Empty;

                                    // default value, in case not supplied.
                                    string featureState = string.Empty;

                                    // Adjustment position if feature is PositionIfPresent
                                    int positionIfPresent = Int32.MinValue;

                                    // Adjustment position if feature is PositionIfAbsent
                                    int positionIfAbsent = Int32.MinValue;

                                    // Relative position to the source for SetRelativeAdjusment rule type.
                                    int relativePosition = Int32.MinValue;

                                    // Level Offset from threshold for SetTargetLevel rule type.
                                    int levelOffsetFromThreshold = Int32.MinValue;

                                    // Minimum output level for SetTargetLevel rule type.
                                    int minimumLevel = Int32.MinValue;

                                    // Maximum output level for SetTargetLevel rule type.
                                    int maximumLevel = Int32.MaxValue;

                                    // Iterate over all the Attributes of this node.
                                    XPathNodeIterator attributesIterator = iteratorChildNode.Clone();
                                    // A rule element with no attributes still produces a RuleData,
                                    // holding only its name, type, memory and the defaults.
                                    if (attributesIterator.Current.HasAttributes)
                                    {
                                        attributesIterator.Current.MoveToFirstAttribute();
                                        do
                                        {
                                            // XML forbids duplicate attribute names on one
                                            // element, so each case is set at most once per rule.
                                            switch (attributesIterator.Current.Name)
                                            {
                                                    case ADJUSTMENT:
                                                    adjustmentName = attributesIterator.Current.Value;
                                                    break;

                                                case POSTION:
                                                    // The position attribute fills AdjustmentPosition.
                                                    // For example, adjustment="X" position="5" yields
                                                    // AdjustmentName "X" and AdjustmentPosition 5, with
                                                    // every other int left at its default.
                                                    targetAdjustmentPosition = int.Parse(attributesIterator.Current.Value, CultureInfo.InvariantCulture);
                                                    break;

                                                case POSITIONIFPRESENT:
                                                    positionIfPresent = int.Parse(attributesIterator.Current.Value, CultureInfo.InvariantCulture);
                                                    break;

                                                case POSITIONIFNOTPRESENT:
                                                    positionIfAbsent = int.Parse(attributesIterator.Current.Value, CultureInfo.InvariantCulture);
                                                    break;

                                                case FEATURE:
                                                    featureState = attributesIterator.Current.Value;
                                                    break;

                                                case SOURCEADJUSTMENT:
                                                    sourceAdjustmentName = attributesIterator.Current.Value;
                                                    break;

                                                case TARGETADJUSTMENT:
                                                    targetAdjustmentName = attributesIterator.Current.Value;
                                                    break;

                                                case RELATIVEPOSTION:
                                                    relativePosition = int.Parse(attributesIterator.Current.Value, CultureInfo.InvariantCulture);
                                                    break;

                                                case LELVELOFFSETFROMTHRESHOLD:
                                                    levelOffsetFromThreshold = int.Parse(attributesIterator.Current.Value, CultureInfo.InvariantCulture);
                                                    break;

                                                case MINIMUMLEVEL:
                                                    minimumLevel = int.Parse(attributesIterator.Current.Value, CultureInfo.InvariantCulture);
                                                    break;

                                                case MAXIMUMLEVEL:
                                                    maximumLevel = int.Parse(attributesIterator.Current.Value, CultureInfo.InvariantCulture);
                                                    break;

                                                case CHANNELINDEX:
                                                    // The attribute is named channelIndex but is stored
                                                    // as ChannelIndex on the rule. When absent it stays
                                                    // Int32.MinValue.
                                                    targetAdjChannelIndex = int.Parse(attributesIterator.Current.Value, CultureInfo.InvariantCulture);
                                                    break;

                                            }
                                        } while (attributesIterator.Current.MoveToNextAttribute()); // while Attribues to process
                                    }

                                    // Add a new rule
                                    tempData.RuleName = ruleName;
                                    // RuleType is the section name and RuleName is the element
                                    // name. For example, a SetAdjustment element under a memory
                                    // with index 2 in the Rules section gives RuleType "Rules",
                                    // RuleName "SetAdjustment" and MemoryIndex 2.
                                    tempData.RuleType = ruleType;
                                    tempData.MemoryIndex = memory;
                                    // Same memory and section values are repeated on every rule in
                                    // the group, since they were read once per memory node.
                                    tempData.ChannelIndex = targetAdjChannelIndex;
                                    tempData.AdjustmentName = adjustmentName;
                                    tempData.AdjustmentPosition = targetAdjustmentPosition;
                                    tempData.Feature = featureState;
                                    tempData.PositionIfPresent = positionIfPresent;
                                    tempData.PositionIfNotPresent = positionIfAbsent;
                                    tempData.SourceAdjustmentName = sourceAdjustmentName;
                                    tempData.TargetAdjustmentName = targetAdjustmentName;
                                    tempData.RelativePosition = relativePosition;
                                    tempData.LevelOffsetFromThreshold = levelOffsetFromThreshold;
                                    tempData.MinimumLevel = minimumLevel;
                                    tempData.MaximumLevel = maximumLevel;
                                    // RuleData is a struct, so the collection stores a boxed copy.
                                    // A fresh tempData is built for each rule element.
                                    rules.Add(tempData);
                                }
                            }
                            while (iteratorChildNode.Current.MoveToNext()); // while valid child node
                        }
                    }
                    while (iterator.Current.MoveToNext()); // while more memory nodes
                }
            }
        }  
    }
}
