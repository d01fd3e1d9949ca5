using System;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Audiology.TargetGeneration;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Interface for FittingMda 
    /// </summary>
    public interface IFittingMda : IManufacturerDataArea
    {
        /// <summary>
        /// Writes the MDA as xml directly to the xml writer in a special mode designed for database audit log undo 
        /// XML written by this method is not guaranteed to be compatible with the deserialize methods and should not be
        /// used for any other purpose other then capture of values to be stored in database audit log
        /// </summary>
        /// <param name="writer">the desired xmlwriter</param>
        void WriteXmlForUndo (System.Xml.XmlWriter writer);

        /// <summary>
        /// Deserializes the contents of the reader into this object replacing existing data.
        ///  This method is logically similar to the ISerialize.DeserializeInto however the deserialization is performed into this object and raises a notification event
        ///  Database audit log undo (changing the contents of this MDA to that pulled from a database) and subsequent call to this method will cause the object to behave
        /// as if it were not undo-ed.
        /// </summary>
        /// <param name="reader">The Xml reader</param>
        void DeserializeIntoForUndo (System.Xml.XmlReader reader);

        /// <summary>
        /// Deserializes the contents of the byte array into this object replacing existing data.
        ///  This method is logically similar to the ISerialize.DeserializeInto however the deserialization is performed into this object and raises a notification event
        ///  Database audit log undo (changing the contents of this MDA to that pulled from a database) and subsequent call to this method will cause the object to behave
        /// as if it were not undo-ed.
        /// </summary>
        /// <param name="byteBuffer"> byte array that contains the serialized contents</param>
        void DeserializeIntoForUndo(byte[] byteBuffer);

        /// <summary>
        /// Plays an event when the MDA is deserialized for undo, so that subscriber can re-draw etc.
        /// </summary>
        event EventHandler FittingMDADeserializedForUndo;

        /// <summary>
        /// Restores THIS fitting MDA to factory settings.
        /// </summary>
        void SetToFactorySettings();

        /// <summary>
        /// Sets a specific release version for speficis HA, OMNI, TAT, etc that are
        /// playing games w/ versioning
        /// use with caution.
        /// </summary>
        /// <param name="releaseVersion">release version</param>
        void SetReleaseVersionFittingMDA(int releaseVersion);
    }
}
