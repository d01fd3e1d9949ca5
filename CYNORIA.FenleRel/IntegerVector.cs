namespace CYNORIA.FenleRel
{
    using System;
    using System.Text;

    /// <summary>
    /// Defines a vector of int values.
    /// </summary>
    public sealed class IntegerVector : Vector<int>
    {
        /// <summary>
        /// Constructs a <see cref="IntegerVector"/>.
        /// </summary>
        /// <param name="length">Specifies the length of the vector.</param>
        public IntegerVector(int length)
            : base(Allocate(length))
        {
        }

        /// <summary>
        /// Wraps the array without copying.
        /// </summary>
        private IntegerVector(int[] array)
            : base(array)
        {
        }

        /// <summary>
        /// Determines casting to a <see cref="IntegerVector"/> from an int array.
        /// </summary>
        /// <param name="array">The int valued array to convert to a vector.</param>
        /// <returns>The IntegerVector if the cast is successful.</returns>
        public static implicit operator IntegerVector(int[] array)
        {
            // The vector shares the caller's array.
            return new IntegerVector(array);
        }

        /// <summary>
        /// Determines casting to a <see cref="DoubleVector"/> from a <see cref="IntegerVector"/>.
        /// </summary>
        /// <param name="vector">The <see cref="IntegerVector"/> to obtain the resulting <see cref="DoubleVector"/> from.</param>
        /// <returns>The <see cref="DoubleVector"/> if the cast is successful.</returns>
        public static implicit operator DoubleVector(IntegerVector vector)
        {
            double[] result = new double[vector.Length];
            for (int i = 0; i < result.Length; i++)
            {
                // Every int converts exactly to a double.
                result[i] = vector[i];
            }

            return result;
        }

        /// <summary>
        /// Defines the + operator between two vectors.
        /// </summary>
        /// <param name="vector1">Specifies the first vector.</param>
        /// <param name="vector2">Specifies the second vector.</param>
        /// <returns>The sum of the two vectors.</returns>
        public static IntegerVector operator +(IntegerVector vector1, IntegerVector vector2)
        {
            if (ReferenceEquals(vector1, null))
            {
                throw new ArgumentNullException("vector1");
            }

            if (ReferenceEquals(vector2, null))
            {
                throw new ArgumentNullException("vector2");
            }

            // Lengths must match; the exception message says "add" even for the other operators.
            if (vector1.Length != vector2.Length)
            {
                throw new ArithmeticException("Cannot add two vectors of different length.");
            }

            int[] result = new int[vector1.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = vector1[i] + vector2[i];
            }

            return new IntegerVector(result);
        }

        /// <summary>
        /// Defines the + operator between <see cref="IntegerVector"/> and a <see cref="int"/>.
        /// </summary>
        /// <param name="vector">Specifies the <see cref="IntegerVector"/>.</param>
        /// <param name="value">The <see cref="int"/> to add to each element in the vector.</param>
        /// <returns>The resulting <see cref="IntegerVector"/>.</returns>
        public static IntegerVector operator +(IntegerVector vector, int value)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            int[] result = new int[vector.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = vector[i] + value;
            }

            return new IntegerVector(result);
        }

        /// <summary>
        /// Defines the + operator between <see cref="IntegerVector"/> and a <see cref="int"/>.
        /// </summary>
        /// <param name="value">The <see cref="int"/> to add to each element in the vector.</param>
        /// <param name="vector">Specifies the <see cref="IntegerVector"/>.</param>
        /// <returns>The resulting <see cref="IntegerVector"/>.</returns>
        public static IntegerVector operator +(int value, IntegerVector vector)
        {
            return vector + value;
        }

        /// <summary>
        /// Defines the - operator between two <see cref="IntegerVector"/>.
        /// </summary>
        /// <param name="vector1">The first <see cref="IntegerVector"/> to subtract from.</param>
        /// <param name="vector2">The <see cref="IntegerVector"/> to subtract.</param>
        /// <returns>The resulting <see cref="IntegerVector"/>.</returns>
        public static IntegerVector operator -(IntegerVector vector1, IntegerVector vector2)
        {
            if (ReferenceEquals(vector1, null))
            {
                throw new ArgumentNullException("vector1");
            }

            if (ReferenceEquals(vector2, null))
            {
                throw new ArgumentNullException("vector2");
            }

            if (vector1.Length != vector2.Length)
            {
                throw new ArithmeticException("Cannot add two vectors of different length.");
            }

            int[] result = new int[vector1.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = vector1[i] - vector2[i];
            }

            return new IntegerVector(result);
        }

        /// <summary>
        /// Defines the - operator between a <see cref="IntegerVector"/> and a <see cref="int"/>.
        /// </summary>
        /// <param name="vector">The <see cref="IntegerVector"/> to subtract from.</param>
        /// <param name="value">The int value to subtract from the vector.</param>
        /// <returns>The resulting <see cref="IntegerVector"/>.</returns>
        public static IntegerVector operator -(IntegerVector vector, int value)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            int[] result = new int[vector.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = vector[i] - value;
            }
            
            return new IntegerVector(result);
        }

        /// <summary>
        /// Defines the - operator for a <see cref="IntegerVector"/> from a <see cref="int"/>.
        /// </summary>
        /// <param name="value">The int value to subtract from the vector.</param>
        /// <param name="vector">The <see cref="IntegerVector"/> to subtract from.</param>
        /// <returns>The resulting <see cref="IntegerVector"/>.</returns>
        public static IntegerVector operator -(int value, IntegerVector vector)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            int[] result = new int[vector.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = value - vector[i];
            }

            return new IntegerVector(result);
        }

        /// <summary>
        /// Defines the * operator for two <see cref="IntegerVector"/>.
        /// </summary>
        /// <param name="vector1">The first <see cref="IntegerVector"/> multiply.</param>
        /// <param name="vector2">The second <see cref="IntegerVector"/> to multiply.</param>
        /// <returns>The resulting <see cref="IntegerVector"/>.</returns>
        public static IntegerVector operator *(IntegerVector vector1, IntegerVector vector2)
        {
            if (ReferenceEquals(vector1, null))
            {
                throw new ArgumentNullException("vector1");
            }

            if (ReferenceEquals(vector2, null))
            {
                throw new ArgumentNullException("vector2");
            }

            if (vector1.Length != vector2.Length)
            {
                throw new ArithmeticException("Cannot add two vectors of different length.");
            }

            int[] result = new int[vector1.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = vector1[i] * vector2[i];
            }

            return new IntegerVector(result);
        }

        /// <summary>
        /// Defines the * operator between <see cref="IntegerVector"/> and a <see cref="int"/>.
        /// </summary>
        /// <param name="vector">Specifies the <see cref="IntegerVector"/>.</param>
        /// <param name="value">The <see cref="int"/> to multiply with each element in the vector.</param>
        /// <returns>The resulting <see cref="IntegerVector"/>.</returns>
        public static IntegerVector operator *(IntegerVector vector, int value)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            int[] result = new int[vector.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = vector[i] * value;
            }

            return new IntegerVector(result);
        }

        /// <summary>
        /// Defines the * operator between <see cref="IntegerVector"/> and a <see cref="int"/>.
        /// </summary>
        /// <param name="value">The <see cref="int"/> to multiply with each element in the vector.</param>
        /// <param name="vector">Specifies the <see cref="IntegerVector"/>.</param>
        /// <returns>The resulting <see cref="IntegerVector"/>.</returns>
        public static IntegerVector operator *(int value, IntegerVector vector)
        {
            return vector * value;
        }

        /// <summary>
        /// Defines the / operator for two <see cref="IntegerVector"/>.
        /// </summary>
        /// <param name="vector1">The first <see cref="IntegerVector"/> to divide.</param>
        /// <param name="vector2">The second <see cref="IntegerVector"/> to divide.</param>
        /// <returns>The resulting <see cref="IntegerVector"/>.</returns>
        public static IntegerVector operator /(IntegerVector vector1, IntegerVector vector2)
        {
            if (ReferenceEquals(vector1, null))
            {
                throw new ArgumentNullException("vector1");
            }

            if (ReferenceEquals(vector2, null))
            {
                throw new ArgumentNullException("vector2");
            }

            if (vector1.Length != vector2.Length)
            {
                throw new ArithmeticException("Cannot add two vectors of different length.");
            }

            int[] result = new int[vector1.Length];
            for (int i = 0; i < result.Length; i++)
            {
                // Integer division; a zero divisor throws DivideByZeroException.
                result[i] = vector1[i] / vector2[i];
            }

            return new IntegerVector(result);
        }

        /// <summary>
        /// Defines the / operator between <see cref="IntegerVector"/> and a <see cref="int"/>.
        /// </summary>
        /// <param name="vector">Specifies the <see cref="IntegerVector"/>.</param>
        /// <param name="value">The <see cref="int"/> to divide with each element in the vector.</param>
        /// <returns>The resulting <see cref="IntegerVector"/>.</returns>
        public static IntegerVector operator /(IntegerVector vector, int value)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            int[] result = new int[vector.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = vector[i] / value;
            }

            return new IntegerVector(result);
        }

        /// <summary>
        /// Defines the / operator between <see cref="IntegerVector"/> and a <see cref="int"/>.
        /// </summary>
        /// <param name="value">The <see cref="int"/> to divide with each element in the vector.</param>
        /// <param name="vector">Specifies the <see cref="IntegerVector"/>.</param>
        /// <returns>The resulting <see cref="IntegerVector"/>.</returns>
        public static IntegerVector operator /(int value, IntegerVector vector)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            int[] result = new int[vector.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = value / vector[i];
            }

            return new IntegerVector(result);
        }

        /// <summary>
        /// Gets the vector as text.  For example [1,2,3,4].
        /// </summary>
        public override string Text
        {
            get
            {
                StringBuilder result = new StringBuilder();
                for (int i = 0; i < Length; i++)
                {
                    // An empty vector gives just "]" because the opening bracket is written with
                    // the first element.
                    if (i == 0)
                    {
                        result.Append('[').Append(this[i]);
                    }
                    else
                    {
                        result.AppendFormat(",{0}", this[i]);
                    }
                }

                result.Append(']');
                return result.ToString();
            }
        }

        /// <summary>
        /// Accumulates the vector by the contents of another non-overlapping vector.
        /// </summary>
        /// <param name="numberOfElements">Specifies the number of elements to accumulate.</param>
        /// <param name="firstElementDestination">Specifies the first destination element.</param>
        /// <param name="firstElementSource">Specifies the first source element to accumluate with.</param>
        /// <param name="source">The source <see cref="Vector{T}"/> to accumulate with the destination.</param>
        public override void Accumulate(int numberOfElements, int firstElementDestination, int firstElementSource, Vector<int> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Negative starting indexes are not rejected here; they fail in the indexer instead.
            if (firstElementDestination >= Length)
            {
                throw new ArgumentOutOfRangeException("firstElementDestination");
            }

            if (firstElementSource >= source.Length)
            {
                throw new ArgumentOutOfRangeException("firstElementSource");
            }

            // The range must fit within both vectors; for example 3 elements from destination 2
            // needs Length of at least 5.
            if ((numberOfElements + firstElementDestination) > Length || (numberOfElements + firstElementSource) > source.Length)
            {
                throw new ArgumentOutOfRangeException("numberOfElements");
            }

            for (uint i = 0; i < numberOfElements; i++)
            {
                // Per-element adds are correct only when source and destination do not overlap in
                // the same storage.
                this[(int)(i + firstElementDestination)] += source[(int)(i + firstElementSource)];
            }
        }

        /// <summary>
        /// Clones the value.
        /// </summary>
        /// <returns>The cloned vector.</returns>
        public override Vector<int> Clone()
        {
            int[] result = new int[Length];
            // BlockCopy counts bytes, which is why Length is multiplied by sizeof(int).
            System.Buffer.BlockCopy(Value, 0, result, 0, Length * sizeof(int));
            return (IntegerVector)result;
        }
    }
}
