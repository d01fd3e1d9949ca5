using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using System.ComponentModel;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// A source of simulated detection information for a member of <see cref="EnvironmentType"/>.
    /// </summary>
    [DebuggerDisplay("{m_Environment}, {MemoryEnvironmentType}")]
    public class EnvironmentItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Readonly and set only in the constructor, so the environment an item represents never
        /// changes after construction.
        /// </summary>
        private readonly MemoryEnvironment m_Environment;
        private readonly string m_Name = "";

        /// <summary>
        /// Initializes a new instance of the <see cref="EnvironmentItem"/> class.
        /// </summary>
        /// <param name="environment">The environment.</param>
        /// <param name="name">Environment Name.</param>
        public EnvironmentItem(MemoryEnvironment environment, string name)
        {
            m_Environment = environment;
            m_Name = name;
        }

        /// <summary>
        /// The MemoryEnvironment that the <see cref="EnvironmentItem"/> represents.
        /// </summary>
        public MemoryEnvironment MemoryEnvironment
        {
            get { return m_Environment; }
        }

        /// <summary>
        /// Gets the Name of the EnvironmentItem.
        /// </summary>
        /// <value>The name.</value>
        public string Name
        {
            get { return m_Name; }
        }

        /// <summary>
        /// A <c>MemoryEnvironmentType</c> that exists for every possible 
        /// <see cref="MemoryEnvironment"/>.
        /// </summary>
        public MemoryEnvironmentType MemoryEnvironmentType
        {
            // Derived from m_Environment on every read rather than stored, so it always matches
            // MemoryEnvironment.
            get { return m_Environment.GetMemoryEnvironmentType(); }
        }

        /// <summary>
        /// Obsolete. Use <see cref="EnumExtensions.GetMemoryEnvironmentType(Zenrovio.Dormerex.Audiology.Instrument.MemoryEnvironment)"/>.
        /// </summary>
        [Obsolete("Please use the GetMemoryEnvironment() extension off of MemoryEnvironment.")]
        public static MemoryEnvironmentType GetMemoryEnvironmentType(MemoryEnvironment environment)
        {
            // Forwards to the extension method, so both calls always give the same result.
            return environment.GetMemoryEnvironmentType();
        }


        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when [property changed].
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }

    /// <summary>
    /// Represents a collection of simulated detection values for each member of EnvironmentType.
    /// Keyed by an EnvironmentType, contains a double value of 0.0 - 100.0.
    /// The detection value represents the simulated percentage of time that Speech Processing was
    /// able to detect an environment.
    /// </summary>
    public class EnvironmentTypeDoubleCollection : Dictionary<EnvironmentType, double>
    {
        /// <summary>
        /// Default constructor. Initializes all keys with default values (0.0).
        /// </summary>
        public EnvironmentTypeDoubleCollection()
        {
            // Every EnvironmentType member gets a key with 0. Because of this, the indexer works
            // for any defined member, and WriteToXml writes one item per member even before any
            // value is set. If two member names share one numeric value, Add throws
            // ArgumentException.
            foreach (EnvironmentType environmentType in Enum.GetValues(typeof(EnvironmentType)))
            {
                Add(environmentType, 0);
            }
        }

        private const string environmentTypeDoubleCollectionTag = "EnvironmentTypeDoubleCollection";
        /// <summary>
        /// Serializes the EnvironmentTypeDoubleCollection to XML.
        /// </summary>
        /// <param name="w">The System.Xml.XmlWriter stream to which to write the XML.</param>
        public void WriteToXml(XmlWriter w)
        {
            w.WriteStartElement(environmentTypeDoubleCollectionTag);

            foreach (EnvironmentType envType in Keys)
            {
                double dblVal = this[envType];
                w.WriteStartElement("item");
                // The key is written as the member's integer value, not its name, so stored XML
                // depends on the enum's numbers staying fixed. XmlConvert keeps both numbers
                // independent of the current culture.
                w.WriteElementString("key", XmlConvert.ToString((int)envType));
                w.WriteElementString("value", XmlConvert.ToString(dblVal));
                w.WriteEndElement();
            }

            w.WriteEndElement();
        }

        /// <summary>
        /// Deserializes the EnvironmentTypeDoubleCollection from XML.
        /// </summary>
        /// <param name="r">The System.Xml.XmlReader stream from which to read the XML.</param>
        /// <returns>Returns a reference of the EnvironmentTypeDoubleCollection self reference.</returns>
        public static EnvironmentTypeDoubleCollection ReadFromXml(XmlReader r)
        {
            EnvironmentTypeDoubleCollection rvlt = new EnvironmentTypeDoubleCollection();

            // The reader must be positioned on the collection element. The layout must match
            // WriteToXml: each item holds the key first, then the value.
            r.ReadStartElement(environmentTypeDoubleCollectionTag);

            // Items absent from the XML keep the 0 set by the constructor. An empty collection
            // element gives all zeros.
            while (r.NodeType != XmlNodeType.EndElement)
            {
                r.ReadStartElement("item");
                // ReadElementString takes the next element whatever its name, so key and value are
                // read by position. An integer outside the defined members is still cast and added
                // as a new key.
                EnvironmentType envType = (EnvironmentType)XmlConvert.ToInt32(r.ReadElementString());
                double dblVal = XmlConvert.ToDouble(r.ReadElementString());
                r.ReadEndElement();
                // Skips whitespace between items so the loop test sees either the next item or the
                // collection's end element.
                r.MoveToContent();

                // The indexer overwrites, so a key repeated in the XML keeps its last value.
                rvlt[envType] = dblVal;
            }
            r.ReadEndElement();

            return rvlt;
        }
    }
}
