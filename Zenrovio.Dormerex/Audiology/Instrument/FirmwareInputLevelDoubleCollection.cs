/*
 * Maps every FirmwareInputLevel value to a double and converts the map to and from XML. Each entry
 * is written as an "item" element holding an integer "key" and a "value".
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class FirmwareInputLevelDoubleCollection : Dictionary<FirmwareInputLevel, Double>
    {
        private const string FirmwareInputLevelDoubleCollectionTag = "FirmwareInputLevelDoubleCollection";

        public FirmwareInputLevelDoubleCollection()
        {
            // Seeds one zero entry per enum member, so the indexer finds every defined level even
            // before any value is read.
            foreach (FirmwareInputLevel inLvl in Enum.GetValues(typeof(FirmwareInputLevel)))
            {
                this.Add(inLvl, default(Double));
            }
        }

        public void WriteToXml(XmlWriter w)
        {
            w.WriteStartElement(FirmwareInputLevelDoubleCollectionTag);
            foreach (var kvp in this)
            {
                w.WriteStartElement("item");
                w.WriteElementString("key", XmlConvert.ToString((int)kvp.Key));
                w.WriteElementString("value", XmlConvert.ToString(kvp.Value));
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }

        public static FirmwareInputLevelDoubleCollection ReadFromXml(XmlReader r)
        {
            FirmwareInputLevelDoubleCollection c = new FirmwareInputLevelDoubleCollection();

            r.ReadStartElement(FirmwareInputLevelDoubleCollectionTag);
            // MoveToContent skips whitespace after each item, so this test sees either the next
            // item or the closing tag. Inside an item the key element must come before the value
            // element.
            while (r.NodeType != XmlNodeType.EndElement)
            {
                r.ReadStartElement("item");
                FirmwareInputLevel key = (FirmwareInputLevel)XmlConvert.ToInt32(r.ReadElementString());
                double value = XmlConvert.ToDouble(r.ReadElementString());
                r.ReadEndElement();
                r.MoveToContent();
                // Assignment rather than Add, so a repeated key keeps its last value. An integer
                // outside the enum is still stored as a new key.
                c[key] = value;
            }
            r.ReadEndElement();

            return c;
        }
    }
}
