/*
 * Holds a byte buffer tagged with a word size and an Endianness, and swaps the byte order inside
 * each word on demand. The public constructor copies the input and checks that it is a whole
 * number of words. ConvertTo resolves CurrentPlatform and then either returns this same instance
 * or calls ReverseEndianness. ReverseEndianness builds a new instance through the private
 * constructor around a freshly reversed array. The static ReverseEndianness overloads do the byte
 * work and can also be called on raw arrays, while GetObjectData and the serialization constructor
 * exchange the three fields under the keys b, ws and e.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace evlaLio.Logic
{
    [Serializable]
    [DataContract]
    public class EndiannessAwareByteArray : ISerializable
    {
        /// <summary>
        /// The public constructor accepts null here only when ArrayEndianness is TargetPlatform;
        /// otherwise this is a positive byte count that divides the buffer length.
        /// </summary>
        [DataMember]
        public readonly int? WordSize;

        [DataMember]
        public readonly Endianness ArrayEndianness;

        [DataMember]
        private readonly byte[] buffer;

        [XmlIgnore, IgnoreDataMember]
        public IEnumerable<byte> Enumerable { get { return buffer.AsEnumerable(); } }

        /// <summary>
        /// Returns a clone, so changes to the returned array do not reach the stored buffer.
        /// </summary>
        public byte[] ToArray()
        {
            return (byte[])buffer.Clone();
        }

        /// <summary>
        /// Example: six bytes with wordSize 2 and the default CurrentPlatform pass; the same bytes
        /// with wordSize 4 throw because 6 % 4 is 2; a null wordSize throws unless endianness is
        /// TargetPlatform.
        /// </summary>
        public EndiannessAwareByteArray(IEnumerable<byte> buffer, int? wordSize, Endianness endianness = Endianness.CurrentPlatform)
        {
            if (!wordSize.HasValue && endianness != Endianness.TargetPlatform)
            {
                throw new ArgumentException("Word size must be specified if endianness is not TargetPlatform.");
            }

            if (wordSize.HasValue && wordSize.Value <= 0)
            {
                throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, "Word size {0} is invalid.", wordSize));
            }

            WordSize = wordSize;
            ArrayEndianness = endianness;

            // ToArray copies the input before the alignment check, so the check sees the final
            // length and later changes to the caller's collection do not affect this instance.
            this.buffer = buffer.ToArray();
            if (wordSize.HasValue && this.buffer.Length % wordSize.Value != 0)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Buffer size {0} is not word aligned with word size {1}", this.buffer.Length, wordSize));
            }
        }

        /// <summary>
        /// Stores internalBuffer as given, with no copy and no checks; ReverseEndianness passes it
        /// a new array that no one else holds.
        /// </summary>
        private EndiannessAwareByteArray(Endianness endianness, byte[] internalBuffer, int wordSize)
        {
            buffer = internalBuffer;
            WordSize = wordSize;
            ArrayEndianness = endianness;
        }

        [XmlIgnore, IgnoreDataMember]
        public Endianness EffectiveEndianness { get { return ArrayEndianness.EffectiveEndianness(Endianness.TargetPlatform); } }

        /// <summary>
        /// Neither side may be TargetPlatform. A CurrentPlatform target is resolved with
        /// EffectiveEndianness in the same way as the array's own endianness, so the two compare
        /// like for like. When they match, this same instance is returned rather than a copy;
        /// otherwise the bytes of each word are swapped.
        /// </summary>
        public EndiannessAwareByteArray ConvertTo(Endianness targetEndianness)
        {
            if (ArrayEndianness == Endianness.TargetPlatform || targetEndianness == Endianness.TargetPlatform)
            {
                throw new InvalidOperationException("Unable to convert endianness from or to TargetPlatform. TargetPlatform endianness may vary.");
            }

            var currentEndianness = EffectiveEndianness;

            if (targetEndianness == Endianness.CurrentPlatform)
            {
                targetEndianness = targetEndianness.EffectiveEndianness(Endianness.TargetPlatform);
            }

            if (currentEndianness == targetEndianness)
            {
                return this;
            }

            return ReverseEndianness();
        }

        /// <summary>
        /// Leaves this instance unchanged and returns a new one that carries the endianness given
        /// by ArrayEndianness.ReverseEndianness and the word-wise reversed bytes.
        /// </summary>
        public EndiannessAwareByteArray ReverseEndianness()
        {
            if (EffectiveEndianness == Endianness.TargetPlatform)
            {
                throw new InvalidOperationException("Unable to convert endianness from or to TargetPlatform. TargetPlatform endianness may vary.");
            }

            return new EndiannessAwareByteArray(ArrayEndianness.ReverseEndianness(Endianness.TargetPlatform), ReverseEndianness(buffer, WordSize.Value), WordSize.Value);
        }

        public static byte[] ReverseEndianness(IEnumerable<byte> input, int wordSize)
        {
            return ReverseEndianness(input.AsArray(), wordSize);
        }

        /// <summary>
        /// Reverses the bytes inside each consecutive word and keeps the words in place. Example
        /// with wordSize 2: input {1,2,3,4,5,6} gives {2,1,4,3,6,5}, since for i = 0 the inner loop
        /// writes result[0] = input[1] and result[1] = input[0]. An empty input passes the
        /// alignment check and yields an empty array, and a wordSize equal to the length reverses
        /// the whole array.
        /// </summary>
        public static byte[] ReverseEndianness(byte[] input, int wordSize)
        {
            if (wordSize <= 0)
            {
                throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, "Word size {0} is invalid.", wordSize));
            }

            if (input.Length % wordSize != 0)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Buffer size {0} is not word aligned with word size {1}", input.Length, wordSize));
            }

            var result = new byte[input.Length];

            for (int i = 0; i < result.Length; i += wordSize)
            {
                for (int j = 0; j < wordSize; j++)
                {
                    result[i + j] = input[i + wordSize - j - 1];
                }
            }
            return result;
        }

        /// <summary>
        /// Count and Length both give the size in bytes, not in words.
        /// </summary>
        [XmlIgnore, IgnoreDataMember]
        public int Count { get { return buffer.Length; } }

        [XmlIgnore, IgnoreDataMember]
        public int Length { get { return Count; } }

        [XmlIgnore, IgnoreDataMember]
        public int LengthInWords { get { return (Length / WordSize) ?? 1; } }

        /// <summary>
        /// The keys b, ws and e must match the ones the serialization constructor below reads.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("b", buffer);
            info.AddValue("ws", WordSize);
            info.AddValue("e", ArrayEndianness);
        }

        /// <summary>
        /// Restores the three fields directly, without the word size and alignment checks that the
        /// public constructor makes.
        /// </summary>
        public EndiannessAwareByteArray(SerializationInfo info, StreamingContext context)
        {
            WordSize = (int?)info.GetValue("ws", typeof(int?));
            ArrayEndianness = (Endianness)info.GetValue("e", typeof(Endianness));
            buffer = (byte[])info.GetValue("b", typeof(byte[]));
        }

        private EndiannessAwareByteArray()
        {            
        }
    }
}
