using System;
using System.Collections.Generic;
using System.Linq;

namespace CYNORIA.FenleRel
{
    /// <summary>
    /// Represents a 1x(n) vector.
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    public abstract class Vector<TValue> : IVector<TValue> where TValue : new()
    {
        /// <summary>
        /// Returns a textual representation of this vector.
        /// </summary>
        public abstract string Text { get; }

        /// <summary>
        /// Accumulates the specified vector.
        /// </summary>
        /// <param name="numberOfElements"></param>
        /// <param name="firstElementDestination"></param>
        /// <param name="firstElementSource"></param>
        /// <param name="source"></param>
        public abstract void Accumulate(int numberOfElements, int firstElementDestination, int firstElementSource, Vector<TValue> source);
        /// <summary>
        /// Clones this vector.
        /// </summary>
        /// <returns></returns>
        public abstract Vector<TValue> Clone();

        /// <summary>
        /// The array is kept as given, without copying, so the caller and this vector share the
        /// same storage.
        /// </summary>
        protected Vector(TValue[] array)
        {
            if (array == null) throw new ArgumentNullException("array");
            Value = array;
        }

        /// <summary>
        /// Gets the backing value of this object.
        /// </summary>
        public TValue[] Value { get; protected set; }
        /// <summary>
        /// Returns the length of this vector.
        /// </summary>
        public int Length { get { return Value.Length; } }
        /// <summary>
        /// Gets/sets the 'index'-th element of the vector.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public TValue this[int index]
        {
            get
            {
                return Value[index];
            }
            set
            {
                Value[index] = value;
            }
        }

        /// <summary>
        /// Sets all the elements of this vector to 'value'.
        /// </summary>
        /// <param name="value"></param>
        public void Set(TValue value)
        {
            for (int i = 0; i < Length; i++)
                this[i] = value;
        }

        /// <summary>
        /// The checks test the destination offset against this vector's length and the source
        /// offset against the source's length.
        /// </summary>
        public void Copy(int numberOfElements, int firstElementDestination, int firstElementSource, Vector<TValue> source)
        {
            if (numberOfElements == 0) return;
            if (firstElementDestination >= Length) throw new ArgumentOutOfRangeException("firstElementDestination");
            if (firstElementSource >= source.Length) throw new ArgumentOutOfRangeException("firstElementSource");
            // Each offset plus the count must fit its own vector, e.g. with length 8 and offset 5,
            // at most 3 elements.
            if ((numberOfElements + firstElementDestination) > Length || (numberOfElements + firstElementSource) > source.Length) throw new ArgumentOutOfRangeException("numberOfElements");
            for (int i = 0; i < numberOfElements; i++)
                this[i + firstElementDestination] = source[i + firstElementSource];
        }

        /// <summary>
        /// Moves the elements of this vector using source as source and destination. A move operation must be done in the right direction.
        /// </summary>
        /// <param name="numberOfElements"></param>
        /// <param name="firstElementDestination"></param>
        /// <param name="firstElementSource"></param>
        public void Move(int numberOfElements, int firstElementDestination, int firstElementSource)
        {
            // Copying forward when moving toward the start, and backward otherwise, stops
            // overlapping ranges from overwriting elements before they are read.
            if (firstElementDestination < firstElementSource)
            {
                for (int i = 0; i < numberOfElements; i++)
                    this[i + firstElementDestination] = this[i + firstElementSource];
            }
            else
            {
                for (int i = numberOfElements - 1; i >= 0; i--)
                    this[i + firstElementDestination] = this[i + firstElementSource];
            }
        }

        /// <summary>
        /// Copies vector to this objecy.
        /// </summary>
        /// <param name="vector"></param>
        public void CopyFrom(Vector<TValue> vector)
        {
            if (vector == null) throw new ArgumentNullException("vector");
            if (vector.Length != Length) throw new ArgumentOutOfRangeException("vector", "vector must be the same length as this one.");

            // Is this type cloneable?
            if (Length > 0 && this[0] is ICloneable)
            {
                for (int i = 0; i < Length; i++)
                    this[i] = (TValue)(vector[i] as ICloneable).Clone();
            }
            else
            {
                for (int i = 0; i < Length; i++)
                    this[i] = vector[i];
            }
        }

        /// <summary>
        /// Updates the buffer (this vector) by inserting the inputBlock at the end of this vector and discarding the oldest data.
        /// </summary>
        /// <param name="blockLength"></param>
        /// <param name="inputBlock"></param>
        /// <example>Block = 4, Pos = [0] = 0, [1] = 0, [2] = 0, [3] = 0; -> the next input block is 1 -> Pos=[0] = 0, [1] = 0, [2] = 0, [3] = 0, [4] = 1.</example>
        public void UpdateBuffer(int blockLength, Vector<TValue> inputBlock)
        {
            int myLength = Length;
            if (blockLength < myLength)
            {
                // Example: length 6 and a block of 2 move elements 2..5 down to 0..3, and the
                // block is then written to 4..5.
                Move(myLength - blockLength, 0, blockLength);
                Copy(blockLength, myLength - blockLength, 0, inputBlock);
            }
            else
            {
                // If the block is at least as long as the buffer, only its last Length elements
                // are kept, e.g. length 4 and block 6 take elements 2..5.
                Copy(myLength, 0, blockLength - myLength, inputBlock);
            }
        }

        /// <summary>
        /// Reverses the vector. A0 will be switched with Aend, A1 will be switched with Aend-1, and so on.
        /// </summary>
        public void ReverseOrder()
        {
            // A new reversed array replaces Value, so arrays read earlier through the conversion
            // keep the old order.
            this.Value = Value.Reverse<TValue>().ToArray();
        }

        /// <summary>
        /// Shifts 'shift' elements starting from the beginning. If 'shift' is negative, then the elements will be shifted from the end and towards the beginning.
        /// </summary>
        /// <param name="shift"></param>
        public void CircularShift(int shift)
        {
            if (shift == 0)
                return;
            // A positive shift is turned into the equivalent left rotation, e.g. length 5 and
            // shift 2 become a left shift of 3, which is a right rotation by 2.
            if (shift > 0)
                shift = Length - (shift % Length);
            else
                shift = (-shift) % Length;
            // A shift that is a multiple of Length leaves the order unchanged. An empty vector
            // makes the modulo divide by zero.
            if (shift == 0)
                return;
            TValue[] tmp = new TValue[shift];
            for (int i = 0; i < shift; i++)
                tmp[i] = this[i];
            for (int i = 0; i < Length - shift; i++)
                this[i] = this[i + shift];
            for (int i = 0; i < shift; i++)
                this[Length - shift + i] = tmp[i];
        }

        /// <summary>
        /// Resizes the vector to the specified size, by truncating/expanding all the extra values with ZERO.
        /// </summary>
        /// <param name="size"></param>
        public void Resize(int size)
        {
            TValue[] tmp = new TValue[size];
            int min = Math.Min(size, Length);
            for (int i = 0; i < size; i++)
                tmp[i] = i >= min ? new TValue() : this[i];
            Value = tmp;
        }

        /// <summary>
        /// Converts a vector to an array of its values.
        /// </summary>
        /// <param name="vector"></param>
        /// <returns></returns>
        public static implicit operator TValue[](Vector<TValue> vector)
        {
            return vector.Value;
        }

        protected static TValue[] Allocate(int length)
        {
            return new TValue[length];
        }

        /// <summary>
        /// Swaps the value of vector1[index1] with vector2[index2].
        /// </summary>
        /// <param name="vector1"></param>
        /// <param name="index1"></param>
        /// <param name="vector2"></param>
        /// <param name="index2"></param>
        public static void Swap<TVector>(TVector vector1, int index1, TVector vector2, int index2) where TVector : class, IVector<TValue>
        {
            TValue tmp = vector1[index1];
            vector1[index1] = vector2[index2];
            vector2[index2] = tmp;
        }

        /// <summary>
        /// Swaps the elements [index1] and [index2].
        /// </summary>
        /// <param name="index1"></param>
        /// <param name="index2"></param>
        public void Swap(int index1, int index2)
        {
            TValue tmp = this.Value[index1];
            this.Value[index1] = this[index2];
            this.Value[index2] = tmp;
        }

        public IEnumerator<TValue> GetEnumerator()
        {
            return Value.ToList().GetEnumerator();
        }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
