namespace Zenrovio.Framework.Serialization
{
    /// <summary>
    /// For GPB classes that are rarely used and do not
    /// have a good way of validating you have delegated
    /// methods appropriately, we can mitigate this problem
    /// by breaking it out into a separate interface.
    /// </summary>
    public interface IGpbSerializable
    {
        int ComputeSize();
        void Serialize(CodedOutputStream stream);
        /// <summary>
        /// Called for each field number read from the stream, in between BeginDeserialize and
        /// EndDeserialize.
        /// </summary>
        void DeserializeField(int fieldNumber, CodedInputStream stream);
        void BeginDeserialize(CodedInputStream stream);
        void EndDeserialize();
    }
}
