using System.Xml;
using Zenrovio.Framework.Serialization;
using Zenrovio.Framework.Xml;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// This class supports data logging functionality regardless of a RealInstrument (HiI) or MyInstrument (Mako).
    /// It is intended to be subclassed by a platform specific version.
    /// </summary>
    public abstract class DataLogBase : IDataLog, IXmlTextSerializable
    {
        /// <summary>
        /// Gets data log format version.
        /// </summary>
        public abstract int Version { get; }

        /// <summary>
        /// Gets a value indicating whether the data is simulated.
        /// </summary>
        public abstract bool IsDataSimulated { get; }

        /// <summary>
        /// Gets a value indicating whether the data was retrieved.
        /// </summary>
        public abstract bool IsDataRetrieved { get; }

        /// <summary>
        /// Serializes StateData to a string.
        /// </summary>
        /// <returns> Serialized state data. </returns>
        public abstract string SerializeStateData();

        /// <summary>
        /// Deserializes state data from a string.
        /// </summary>
        /// <param name="serializedState"> Serialized state data string. </param>
        public abstract void DeserializeStateData(string serializedState);

        /// <summary>
        /// Gets all State flags from the datalog structure.
        /// </summary>
        /// <returns> DataLogState State associated with DataLog. </returns>
        public abstract DataLogState GetStateData();

        /// <summary>
        /// Sets the State flags in the datalog structure.
        /// </summary>
        /// <param name="state"> State associated with DataLog.
        /// </param>
        public abstract void SetStateData(DataLogState state);

        /// <summary>
        /// Serializes this data to an XML text representation.
        /// </summary>
        /// <param name="writer">The destination for this serialization.</param>
        public abstract void WriteXml(XmlWriter writer);

        /// <summary>Loads the data from its XML representation.</summary>
        /// <param name="reader">The source from which to deserialize.
        /// (Note also that reader may be a Navigator, whose semantics
        /// may differ from those of XmlReader.)
        /// </param>
        public abstract void ReadXml(XmlReader reader);
    }
}
