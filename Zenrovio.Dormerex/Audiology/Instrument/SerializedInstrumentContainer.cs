using Zenrovio.Framework.Serialization;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Container for an instrument that provides a product family id.  The contained instrument can be deserialized using our
    /// product family debug dictionary.
    /// </summary>
    public class SerializedInstrumentContainer : IGpbSerializable
    {
        #region ConstantFields

        /// <summary>
        /// Field Number of Product Family Id.
        /// </summary>
        private const int ProductFamilyIdField = 1;

        /// <summary>
        /// Field Number of the serialized Instrument.
        /// </summary>
        private const int InstrumentDataField = 2;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the product family id.
        /// </summary>
        /// <value>
        /// The product family id.
        /// </value>
        public int ProductFamilyId { get; set; }

        /// <summary>
        /// Gets or sets the instrument data.
        /// </summary>
        /// <value>
        /// The instrument data.
        /// </value>
        public byte[] InstrumentData { get; set; }
        #endregion

        #region IGpbSerializable members

        /// <summary>
        /// Begins the deserialize.
        /// </summary>
        /// <param name="stream">The stream.</param>
        public void BeginDeserialize(CodedInputStream stream)
        {
            // Each field read from the stream is handed to DeserializeField.
            stream.BeginDeserialize(DeserializeField);
        }

        /// <summary>
        /// Computes the size.
        /// </summary>
        /// <returns>The computed size.</returns>
        public int ComputeSize()
        {
            int size = 0;

            // Both values are written with tags, so these sizes must match what Serialize writes.
            size += CodedOutputStream.ComputeInt32Size(ProductFamilyIdField, this.ProductFamilyId);
            size += CodedOutputStream.ComputeBytesSize(InstrumentDataField, this.InstrumentData);

            return size;
        }

        /// <summary>
        /// Deserializes the field.
        /// </summary>
        /// <param name="fieldNumber">The field number.</param>
        /// <param name="stream">The read stream.</param>
        public void DeserializeField(int fieldNumber, CodedInputStream stream)
        {
            switch (fieldNumber)
            {
                case ProductFamilyIdField:
                    this.ProductFamilyId = stream.ReadInt32();
                    break;

                case InstrumentDataField:
                    this.InstrumentData = stream.ReadBytes();
                    break;

                // Unknown field numbers are ignored here rather than raising an error as
                // SelfLearningBase does.
                default:
                    break;
            }
        }

        /// <summary>
        /// Ends the deserialization.
        /// </summary>
        public void EndDeserialize()
        {
        }

        /// <summary>
        /// Serializes the specified stream.
        /// </summary>
        /// <param name="stream">The write stream.</param>
        public virtual void Serialize(CodedOutputStream stream)
        {
            // Serialize is virtual but ComputeSize is not, so an override that writes other data
            // also changes what ComputeSize must report.
            stream.WriteInt32(ProductFamilyIdField, this.ProductFamilyId);
            stream.WriteBytes(InstrumentDataField, this.InstrumentData);
        }
        #endregion
    }
}
