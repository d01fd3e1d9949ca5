namespace Zenrovio.Dormerex.Audiology.Instrument
{
    using System.Collections.Generic;
    using System.Xml;

    /// <summary>
    /// Local Dictionary type to workaround iOS generics deficiency.
    /// </summary>
    public class DisplayInputLevelDoubleCollection : Dictionary<DisplayInputLevel, double>
    {
        /// <summary>
        /// This is a constant for the Tag of the XML serialized stream.
        /// </summary>
        private const string DisplayInputLevelDoubleCollectionTag = "DisplayInputLevelDoubleCollection";

        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        public DisplayInputLevelDoubleCollection()
        {
            // Every enum value starts at 0.0, so lookups by DisplayInputLevel never miss even if
            // the XML leaves some out.
            foreach (DisplayInputLevel displayInputLevel in System.Enum.GetValues(typeof(DisplayInputLevel)))
            {
                this.Add(displayInputLevel, 0.0d);
            }
        }

        /// <summary>
        /// Write To XML writer.
        /// </summary>        
        /// <param name="w">XmlWriter object</param>
        public void WriteToXml(XmlWriter w)
        {
            w.WriteStartElement(DisplayInputLevelDoubleCollectionTag);
            foreach (DisplayInputLevel key in this.Keys)
            {
                double val = this[key];

                w.WriteStartElement("item");
                // Keys are written as their integer values, so renumbering DisplayInputLevel
                // changes the meaning of saved data.
                w.WriteElementString("key", XmlConvert.ToString((int)key));
                // XmlConvert uses invariant formatting, so the text reads back the same whatever
                // the device culture.
                w.WriteElementString("value", XmlConvert.ToString(val));
                w.WriteEndElement();
            }
            
            w.WriteEndElement();
        }

        /// <summary>
        /// Read From XML Reader
        /// </summary>        
        /// <param name="reader">An XMLReader instance.</param>
        /// <returns>An instance of an initialized DisplayInputLevelCollection.</returns>
        public static DisplayInputLevelDoubleCollection ReadFromXml(XmlReader reader)
        {
            var dict = new DisplayInputLevelDoubleCollection();

            reader.ReadStartElement(DisplayInputLevelDoubleCollectionTag);
            while (reader.NodeType != XmlNodeType.EndElement)
            {
                reader.ReadStartElement("item");
                // Each item must hold key before value; ReadElementString reads the children in
                // document order regardless of their names.
                DisplayInputLevel key = (DisplayInputLevel)XmlConvert.ToInt32(reader.ReadElementString());
                double value = XmlConvert.ToDouble(reader.ReadElementString());
                reader.ReadEndElement();
                // Skips whitespace, so the loop condition sees the next item or the closing tag.
                reader.MoveToContent();
                // The indexer overwrites the default entry; Add would throw because every key is
                // already present.
                dict[key] = value;
            }

            reader.ReadEndElement();
            return dict;
        }
    }
}
