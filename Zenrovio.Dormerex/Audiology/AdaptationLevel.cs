/*
 * Holds one adaptation level and its percentage-decrease offset multiplier as a flat record for
 * XmlSerializer, which writes both values as attributes of the element.
 */
namespace Zenrovio.Dormerex.Audiology
{
    using System;
    using System.Xml.Serialization;
    [Serializable]
    public class AdaptationLevel
    {
         int _level;
         double _percentageDecreaseOffsetMultiplier;
         [XmlAttribute]
        public int Level
        {
            get { return _level; }
            set { _level = value; }
        }
        [XmlAttribute]
        public double PercentageDecreaseOffsetMultiplier
        {
            get { return _percentageDecreaseOffsetMultiplier; }
            set { _percentageDecreaseOffsetMultiplier = value; }
        }
    }
}
