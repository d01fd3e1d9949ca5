namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Serialization
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using Zenrovio.Framework.Serialization;
    using Zenrovio.Dormerex.Audiology.Instrument;

    /// <summary>
    /// Contains HIA data to be serialized.
    /// </summary>
    /// <remarks>
    /// WARNING!! This class has been deprecated. Older devices may be serialized with this class stored as an attribute in a binary stream. 
    ///																						Removing this class will break the ability to read older data.
    /// </remarks>
    public class TatraDataForGpbSerialization : IContainerForFastSerialization, IGpbSerializable
    {
        #region Constant Data

        #region Private Constants

        /// <summary>Version Number</summary>
        private const int Version = 1;

        /// <summary>Version Field Tag</summary>
        private const int VersionField = 1;

        /// <summary>Product Family Field Tag</summary>
        private const int ProductFamilyIdField = 2;

        /// <summary>Engineering Instrument Field Tag</summary>
        private const int EngineeringInstrumentField = 3;

        /// <summary>Fitting MDA Field Tag</summary>
        private const int FittingMdaField = 4;

        /// <summary>Identity MDA Field Tag</summary>
        private const int IdentityMdaField = 5;

        /// <summary>Self Learning States Field Tag</summary>
        private const int SelfLearningStatesField = 6;

        /// <summary>Linked Memories Field Tag</summary>
        private const int LinkedMemoriesField = 7;

        /// <summary>Datalog State Field Tag</summary>
        private const int DataLogField = 8;

        /// <summary>Model State Field Tag</summary>
        private const int ModelStateField = 9;

        /// <summary>Date Time String Field Tag</summary>
        private const int DateTimeStringField = 10;

        /// <summary>Self Diagnostics Field Tag</summary>
        private const int SelfDiagnosticsField = 11;

        /// <summary>Memory Serialized Field Tag</summary>
        private const int MemorySerializedField = 12;

        #endregion
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="TatraDataForGpbSerialization"/> class. 
        /// </summary>
        public TatraDataForGpbSerialization()
        {
            // The lists start empty, not null, so ComputeSize and Serialize can enumerate them
            // even when no repeated fields were read.
            this.SelfLearningStates = new List<IGpbSerializable>();
            this.LinkedMemories = new List<int>();
            this.DateTimeString = string.Empty;

            // Holds one serialized flag per memory index.
            this.MemorySerialized = new bool[6];
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets product family identifier
        /// </summary>
        public int ProductFamilyId { get; set; }

        /// <summary>
        /// Gets or sets EngineeringInstrument byte array
        /// </summary>
        public byte[] EngineeringInstrument { get; set; }

        /// <summary>
        /// Gets or sets FittingMda byte array
        /// </summary>
        public byte[] FittingMda { get; set; }

        /// <summary>
        /// Gets or sets AudiologyIdentity byte array
        /// </summary>
        public byte[] AudiologyIdentity { get; set; }

        /// <summary>
        /// Gets or sets the self learning states
        /// </summary>
        public List<IGpbSerializable> SelfLearningStates { get; set; }

        /// <summary>
        /// Gets or sets the linked memories
        /// </summary>
        public List<int> LinkedMemories { get; set; }

        /// <summary>
        /// Gets or sets the current DataLogState
        /// </summary>
        public IGpbSerializable DataLogState { get; set; }

        /// <summary>
        /// Gets or sets the current ModelState
        /// </summary>
        public IGpbSerializable ModelState { get; set; }

        /// <summary>
        /// Gets or sets the serialized date time
        /// </summary>
        public string DateTimeString { get; set; }

        /// <summary>
        /// Gets or sets the SelfDiagnostics byte array
        /// </summary>
        public byte[] SelfDiagnostics { get; set; }

        /// <summary>
        /// Gets or sets the serialized status for each memory index. 1 true 0 false which corresponds to the array of bool index
        /// </summary>
        public bool[] MemorySerialized { get; set; }

        #endregion



        #region Public Methods

        /// <summary>
        /// GPB deserialization implementation (IGpbSerializable).
        /// </summary>
        /// <param name="stream">CodedInputStream for deserialization.</param>
        public void BeginDeserialize(CodedInputStream stream)
        {
            stream.BeginDeserialize(((IGpbSerializable)this).DeserializeField);
        }

        /// <summary>
        /// GPB field count (IGpbSerializable).
        /// </summary>
        /// <returns>size</returns>
        public int ComputeSize()
        {
            int size = 0;
            size += CodedOutputStream.ComputeInt32Size(VersionField, Version);
            size += CodedOutputStream.ComputeBytesSize(EngineeringInstrumentField, EngineeringInstrument);
            size += CodedOutputStream.ComputeInt32Size(ProductFamilyIdField, this.ProductFamilyId);
            size += CodedOutputStream.ComputeBytesSize(FittingMdaField, this.FittingMda);
            size += CodedOutputStream.ComputeBytesSize(IdentityMdaField, this.AudiologyIdentity);
            // Each repeated entry carries its own tag, so the size is summed per element; an empty
            // list adds zero.
            size += this.SelfLearningStates.Sum(selfLearningState => CodedOutputStream.ComputeObjectSize(SelfLearningStatesField, selfLearningState));
            size += this.LinkedMemories.Sum(item => CodedOutputStream.ComputeInt32Size(LinkedMemoriesField, item));
            size += CodedOutputStream.ComputeObjectSize(DataLogField, this.DataLogState);
            size += CodedOutputStream.ComputeObjectSize(ModelStateField, this.ModelState);
            size += CodedOutputStream.ComputeStringSize(DateTimeStringField, this.DateTimeString);
            if (this.SelfDiagnostics != null)
            {
                size += CodedOutputStream.ComputeBytesSize(SelfDiagnosticsField, this.SelfDiagnostics);
            }

            // Only the first flag carries the field tag; the other five follow as bare bools, so
            // the size must count one tag plus six values, matching what Serialize writes.
            size += CodedOutputStream.ComputeBoolSize(MemorySerializedField, this.MemorySerialized[0]);
            size += CodedOutputStream.ComputeBoolSizeWithoutTag(this.MemorySerialized[1])
                    + CodedOutputStream.ComputeBoolSizeWithoutTag(this.MemorySerialized[2])
                    + CodedOutputStream.ComputeBoolSizeWithoutTag(this.MemorySerialized[3])
                    + CodedOutputStream.ComputeBoolSizeWithoutTag(this.MemorySerialized[4])
                    + CodedOutputStream.ComputeBoolSizeWithoutTag(this.MemorySerialized[5]);

            return size;
        }

        /// <summary>
        /// GPB field deserialization implementation (IGpbSerializable).
        /// </summary>
        /// <param name="fieldNumber">Field number.</param>
        /// <param name="stream">CodedInputStream for deserialization.</param>
        public void DeserializeField(int fieldNumber, CodedInputStream stream)
        {
            switch (fieldNumber)
            {
                // The stored version must equal the constant exactly; any other value stops
                // deserialization with an exception instead of reading fields in an unknown
                // layout.
                case VersionField:
                    if (stream.ReadInt32() != Version)
                    {
                        throw new AudiologyException("EngineeringInstrument.DeserializeField: Version Mismatch");
                    }

                    break;
                case EngineeringInstrumentField:
                    EngineeringInstrument = stream.ReadBytes();
                    break;
                case ProductFamilyIdField:
                    this.ProductFamilyId = stream.ReadInt32();
                    break;
                case FittingMdaField:
                    this.FittingMda = stream.ReadBytes();
                    break;
                case IdentityMdaField:
                    this.AudiologyIdentity = stream.ReadBytes();
                    break;
                case SelfLearningStatesField:
                    // Repeated field: each occurrence appends one state, so the list grows in
                    // stream order and is never cleared here.
                    this.SelfLearningStates.Add(stream.ReadObject(new SelfLearningBase()));
                    break;
                case LinkedMemoriesField:
                    // Written as Int32 in Serialize, and ComputeSize counts it as Int32 as well,
                    // so both use the same encoding length.
                    this.LinkedMemories.Add(stream.ReadInt32());
                    break;
                case DataLogField:
                    this.DataLogState = new DataLogState();
                    stream.ReadObject(this.DataLogState);
                    break;
                case ModelStateField:
                    this.ModelState = stream.ReadObject(new ModelStateForGPBSerialization());
                    break;
                case DateTimeStringField:
                    this.DateTimeString = stream.ReadString();
                    break;
                case SelfDiagnosticsField:
                    this.SelfDiagnostics = stream.ReadBytes();
                    break;
                case MemorySerializedField:
                    // The reader expects one tag followed by exactly as many bools as the array
                    // holds (six from the constructor). A writer that emitted a different count
                    // would leave the stream misaligned for every field after this one.
                    for (int i = 0; i < this.MemorySerialized.Length; ++i)
                    {
                        this.MemorySerialized[i] = stream.ReadBool();
                    }

                    break;
                // Unknown tags are ignored, so newer writers can add fields without breaking this
                // reader.
                default:
                    break;
            }
        }

        /// <summary>
        /// GPB deserialization implementation (IGpbSerializable).
        /// </summary>
        public void EndDeserialize()
        {
        }

        /// <summary>
        /// GPB serialization implementation (IGpbSerializable).
        /// </summary>
        /// <param name="stream">CodedOutputStream for serialization.</param>
        public void Serialize(CodedOutputStream stream)
        {
            // Field order here does not have to match tag numbers, because the reader dispatches
            // on the tag of each field.
            stream.WriteInt32(VersionField, Version);
            stream.WriteInt32(ProductFamilyIdField, this.ProductFamilyId);
            stream.WriteBytes(EngineeringInstrumentField, EngineeringInstrument);

            stream.WriteBytes(FittingMdaField, this.FittingMda);
            stream.WriteBytes(IdentityMdaField, this.AudiologyIdentity);

            foreach (var selfLearningState in this.SelfLearningStates)
            {
                stream.WriteObject(SelfLearningStatesField, selfLearningState);
            }

            foreach (var linkedMemory in this.LinkedMemories)
            {
                stream.WriteInt32(LinkedMemoriesField, linkedMemory);
            }

            stream.WriteObject(DataLogField, this.DataLogState);

            stream.WriteObject(ModelStateField, this.ModelState);
            stream.WriteString(DateTimeStringField, this.DateTimeString);

            // Self diagnostics are optional: with null the field is omitted entirely and
            // ComputeSize skips it too, so both places must keep the same null check.
            if (this.SelfDiagnostics != null)
            {
                stream.WriteBytes(SelfDiagnosticsField, this.SelfDiagnostics);
            }

            // The six memory flags go out as one tagged value followed by untagged values. The
            // order of indices 0..5 is the order DeserializeField reads them back, so changing the
            // array length breaks older data.
            stream.WriteBool(MemorySerializedField, this.MemorySerialized[0]);
            for (int i = 1; i < this.MemorySerialized.Length; ++i)
            {
                stream.WriteBoolWithoutTag(this.MemorySerialized[i]);
            }
        }

        #endregion
    }
}
