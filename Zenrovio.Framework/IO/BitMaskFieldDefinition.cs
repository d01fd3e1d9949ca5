namespace Zenrovio.Framework.IO
{
    /// <summary>
    /// Stores position information for bit fields inside a stream of bytes.
    /// </summary>
    public struct BitMaskFieldDefinition
    {
        /// <summary>
        /// The name of the bit mask
        /// </summary>
        public readonly string Name;

        /// <summary>
        /// The start byte will always point at the least signifcant byte of the bit field.
        /// If the bit field is a 16 bit field in Big Endian format it will start in byte 0.
        /// If the bit field is a 16 bit field in Little Endian format it will start in
        /// byte 1 and end in byte 0.
        /// </summary>
        public readonly int StartByte;

        /// <summary>
        /// The most significant bit index inside of our bit field.
        /// </summary>
        public readonly int MostSignificantBitIndex;

        /// <summary>
        /// The length of the bit field in bits.
        /// </summary>
        public readonly int BitLength;

        /// <summary>
        /// Allows for the instantiation of a BitMaskField class.  This indicates
        /// where a field is in the byte stream, how many bits it contains and
        /// what its bit ordering is.
        /// </summary>
        /// <param name="name">The name of the field</param>
        /// <param name="startByte">The start byte always indicates the least significant byte of the bit field.</param>
        /// <param name="mostSignificantBitIndex">the index of the most significant bit index</param>
        /// <param name="bitLength">the length in bits of the field</param>
        public BitMaskFieldDefinition(string name, int startByte, int mostSignificantBitIndex, int bitLength)
        {
            // The fields are stored unchecked, with no range tests on start byte, bit index or
            // length. Because this is a struct, default(BitMaskFieldDefinition) has a null Name
            // and all numbers zero.
            Name = name;
            StartByte = startByte;
            MostSignificantBitIndex = mostSignificantBitIndex;
            BitLength = bitLength;
        }
    }
}
