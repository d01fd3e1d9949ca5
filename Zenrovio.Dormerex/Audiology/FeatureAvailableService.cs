using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The post-release features: the sources that tell whether one may be used yet (the unlock
    /// dates of DateDrivenFeatures.xml), and the parameter values a feature sets, listed in the
    /// same file under the feature's element.
    /// </summary>
    public class FeatureAvailableService
    {
        public IEnumerable<IFeatureAvailablePostRelease> GetFeaturesAvailable()
        {
            return new IFeatureAvailablePostRelease[] { new FeatureAvailablePostDate() };
        }

        /// <summary>
        /// The Parameter elements (Block, Name, Chan and Value attributes) under the feature's
        /// element; none when the file or the element is missing.
        /// </summary>
        public IEnumerable<HIAParameterStateExtended> GetParameters(PostReleaseFeature feature)
        {
            string filePath = FeatureAvailablePostDate.FeatureAvailableDatePath();
            if (!File.Exists(filePath))
            {
                return Enumerable.Empty<HIAParameterStateExtended>();
            }

            XElement root = XDocument.Load(filePath).Root;
            XElement featureElement = root == null ? null : root.Element(feature.ToString());
            if (featureElement == null)
            {
                return Enumerable.Empty<HIAParameterStateExtended>();
            }

            return featureElement.Elements("Parameter").Select(parameter => new HIAParameterStateExtended(
                (string)parameter.Attribute("Block"),
                (ParamIdentifier)Enum.Parse(typeof(ParamIdentifier), (string)parameter.Attribute("Name")),
                Convert.ToInt32((string)parameter.Attribute("Chan"), CultureInfo.InvariantCulture),
                Convert.ToDouble((string)parameter.Attribute("Value"), CultureInfo.InvariantCulture))).ToList();
        }
    }
}
