using System;
using System.Collections.Generic;
using System.Xml;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Collection of double values hashed on memory type.  This will prevent from having to
    /// do insert/deletes when adding or removing memory types
    /// </summary>
    public class MemoryTypeDoubleCollection : Dictionary<MemoryType, double>
    {
        private const string memoryTypeDoubleCollectionTag = "MemoryTypeDoubleCollection";

        /// <summary>
        /// Populates the dictionary with all memory types and sets the values to 0.0
        /// </summary>
        public MemoryTypeDoubleCollection()
            : base()
        {
            foreach (MemoryType memoryType in Enum.GetValues(typeof(MemoryType)))
            {
                this.Add(memoryType, 0.0);
            }
        }

        public void WriteToXml(XmlWriter w)
        {
            w.WriteStartElement(memoryTypeDoubleCollectionTag);

            foreach (MemoryType type in Keys)
            {
                double val = (double)this[type];

                w.WriteStartElement("item");
                // The key is stored as the enum's integer value, so renumbering MemoryType changes
                // which type saved data maps to.
                w.WriteElementString("key", XmlConvert.ToString((Int32)type));
                // XmlConvert uses culture-independent formatting, so the value reads back the same
                // on any device locale.
                w.WriteElementString("value", XmlConvert.ToString(val));
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }

        public static MemoryTypeDoubleCollection ReadFromXml(XmlReader reader)
        {
            var ret = new MemoryTypeDoubleCollection();

            reader.ReadStartElement(memoryTypeDoubleCollectionTag);
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");
                // Elements are read by position, not by name, so "key" must come before "value"
                // inside each item.
                MemoryType type = (MemoryType)XmlConvert.ToInt32(reader.ReadElementString());
                double val = XmlConvert.ToDouble(reader.ReadElementString());
                reader.ReadEndElement();
                // This skips whitespace between items so the loop test sees the closing element.
                reader.MoveToContent();
                // Types missing from the XML keep their 0.0 default. An integer outside the enum
                // still becomes a new key, because the cast does not check it.
                ret[type] = val;
            }
            reader.ReadEndElement();

            return ret;
        }
    }
}
