using System;

using Zenrovio.Framework.Serialization;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// Contains Information on a memory range to read.  
    /// Primarly used for partial EEPROM reads.  
    /// </summary>
    public class MemoryRange : IGpbSerializable
    {   
        private string m_MemoryTypeName;
        private int m_MemoryType; 
        private uint m_StartAddress;
        private uint m_Length;

        /// <summary>
        /// These are the wire tags. Changing a number makes previously serialized ranges read into
        /// the wrong field.
        /// </summary>
        private const int VersionField = 1;
        /// <summary>
        /// DeserializeField throws on any other version. Raising this value makes data written with
        /// the old version unreadable.
        /// </summary>
        private const int CurrentVersion = 1;
        private const int MemoryTypeField = 2;
        private const int StartAddressField = 3;
        private const int LengthField = 4;
        private const int ValidField = 5;

        /// <summary>
        /// Constructor.  Sets to invalid range.
        /// </summary>
        public MemoryRange()
        {
            // Length 0 makes a new range report Valid as false until a length is set.
            m_MemoryTypeName = "EEPROM";
            m_MemoryType = (int)MemoryTypeID.EEPROM;
            m_StartAddress = 0;
            m_Length = 0; //Set to Invalid.
        }

        /// <summary>
        /// Gets or sets the memory type id.
        /// </summary>
        public MemoryTypeID MemoryTypeID
        {
            // The stored int is cast back without a range check, so an unknown number read from a
            // stream comes out as an undefined enum value.
            get { return (MemoryTypeID)m_MemoryType; }
            set 
            { 
                m_MemoryType = (int)value;

                // Keeps the name matched to the ID just set.
                m_MemoryTypeName = MemoryBlockDefinition.GetMemoryTypeName(value);
            }
        }
        /// <summary>
        /// Gets or sets the memory type id.
        /// </summary>
        public string MemoryTypeName
        {
            get { return m_MemoryTypeName; }
            set 
            { 
                m_MemoryTypeName = value;

                // Keeps the ID matched to the name just set.
                m_MemoryType = MemoryBlockDefinition.GetIdOfMemoryString(value);
            }
        }
        /// <summary>
        /// Gets or sets the memory type id.
        /// </summary>
        public int MemoryType
        {
            get { return m_MemoryType; }
            // Only the number changes here, and MemoryTypeName keeps its previous value.
            // DeserializeField sets the type through MemoryTypeID so the name is kept matched.
            set { m_MemoryType = value; }
        }
        /// <summary>
        /// Gets or sets the start address of the range to read in words.
        /// </summary>
        public uint StartAddress
        {
            get { return m_StartAddress; }
            set { m_StartAddress = value; }
        }
        /// <summary>
        /// Gets or sets the lenght of the range to read in words.
        /// </summary>
        public uint Length
        {
            get { return m_Length; }
            set { m_Length = value; }
        }
        /// <summary>
        /// Returns true if the range is valid.
        /// </summary>
        public bool Valid
        {
            // Only Length is checked. Any start address or memory type counts as valid when Length
            // is non-zero.
            get { return (m_Length != 0); }
        }
        /// <summary>
        /// Begin deserializing.
        /// </summary>
        public void BeginDeserialize(CodedInputStream stream)
        {
            stream.BeginDeserialize(DeserializeField);
        }
        /// <summary>
        /// Compute the size of this class for serialization.
        /// </summary>
        /// <returns></returns>
        public int ComputeSize()
        {
            int size = 0;

            // This must count the same fields, with the same values, that Serialize writes, or the
            // computed size will not match the bytes written.
            size += CodedOutputStream.ComputeInt32Size(VersionField, CurrentVersion);
            size += CodedOutputStream.ComputeInt32Size(MemoryTypeField, m_MemoryType);
            size += CodedOutputStream.ComputeUInt32Size(StartAddressField, StartAddress);
            size += CodedOutputStream.ComputeUInt32Size(LengthField, Length);

            return size;
        }
        /// <summary>
        /// Deserialize the supplied field.
        /// </summary>
        /// <param name="fieldNumber"></param>
        /// <param name="stream"></param>
        public void DeserializeField(int fieldNumber, CodedInputStream stream)
        {
            switch (fieldNumber)
            {
                case VersionField:
                    // Any version other than 1 stops deserialization with
                    // VersionNotFoundException.
                    if(stream.ReadInt32() != CurrentVersion)
                        throw new System.Data.VersionNotFoundException("MemoryRange.DeserializeField: Version Mismatch");
                    break;
                case MemoryTypeField:
                    MemoryTypeID = (MemoryTypeID)stream.ReadInt32();
                    break;
                case StartAddressField:
                    StartAddress = stream.ReadUInt32();
                    break;
                case LengthField:
                    Length = stream.ReadUInt32();
                    break;
            }
        }
        /// <summary>
        /// Ends deserialization
        /// </summary>
        public void EndDeserialize()
        {
        }
        /// <summary>
        /// Serializes the class.
        /// </summary>
        /// <param name="stream"></param>
        public void Serialize(CodedOutputStream stream)
        {
            // The version is written first so that it comes before the other fields in the stream.
            stream.WriteInt32(VersionField, CurrentVersion);
            stream.WriteInt32(MemoryTypeField, MemoryType);
            stream.WriteUInt32(StartAddressField, StartAddress);
            stream.WriteUInt32(LengthField, Length);
        }
    }
}
