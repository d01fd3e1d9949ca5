using System;
using System.Text;

namespace CYNORIA.FenleRel
{
    /// <summary>
    ///   Represents unsigned integer vectors.
    /// </summary>
    /// 
    /// <example>
    ///   <code>
    ///   // Create a vector of {1, 2, 3, 4}
    ///   UnsignedIntegerVector vector = new uint[] { 1, 2, 3, 4 };
    ///   // Multiply each value by 2
    ///   vector = vector * 2;
    ///   </code>
    /// </example>
    /// 
    public sealed class UnsignedIntegerVector : Vector<UInt32>
    {
        #region Constructors
        /// <summary>
        ///   Initializes a new instance of the <see cref="UnsignedIntegerVector"/> class.
        /// </summary>
        /// 
        /// <param name="length">The length (<see cref="Vector{TValue}.Length"/>) of the new instance.</param>
        /// 
        public UnsignedIntegerVector(Int32 length)
            : base(Vector<uint>.Allocate(length))
        {
        }

        /// <summary>
        ///   Initializes a new instance of the <see cref="UnsignedIntegerVector"/> class with a given preallocated array.
        /// </summary>
        /// 
        /// <param name="array">The pre allcoated array to use as the instance values.</param>
        /// 
        private UnsignedIntegerVector(UInt32[] array)
            : base(array)
        {
        }
        #endregion

        #region Operators
        /// <summary>
        ///   Implicit cast operation from an 32-bit unsigned integer .NET array to a <see cref="UnsignedIntegerVector"/>.
        /// </summary>
        /// 
        /// <param name="array">The 32-bit unsigned integer array.</param>
        /// 
        public static implicit operator UnsignedIntegerVector(UInt32[] array)
        {
            // The array is wrapped as given, not copied, so the caller's array and the vector
            // share their elements.
            return new UnsignedIntegerVector(array);
        }

        /// <summary>
        ///   Implicit cast operation from <see cref="UnsignedIntegerVector"/> to <see cref="DoubleVector"/>.
        /// </summary>
        /// 
        /// <param name="vector">The 32-bit unsigned integer vector.</param>
        /// 
        public static implicit operator DoubleVector(UnsignedIntegerVector vector)
        {
            Double[] result = new Double[vector.Length];
            for (Int32 i = 0; i < result.Length; i++)
            {
                // Every UInt32 fits exactly in a Double, which has 53 bits of mantissa, so this
                // widening never loses precision.
                result[i] = vector[i];
            }
            // The Double[] becomes a DoubleVector through an implicit conversion.
            return result;
        }

        /// <summary>
        ///   Operator + (addition) between two 32-bit unsigned integer vectors (<see cref="T:UInt32[]"/>).
        /// </summary>
        /// 
        /// <param name="vector1">The vector on the left side of the operator.</param>
        /// <param name="vector2">The vector on the right side of the operator.</param>
        /// 
        /// <exception cref="ArgumentNullException"><paramref name="vector1"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="vector2"/> is null.</exception>
        /// <exception cref="ArithmeticException">vectors have different length</exception>
        /// 
        /// <returns>Returns a new <see cref="UnsignedIntegerVector"/> representing the sum of <paramref name="vector1"/>
        /// and <paramref name="vector2"/>.</returns>
        /// 
        public static UnsignedIntegerVector operator +(UnsignedIntegerVector vector1, UnsignedIntegerVector vector2)
        {
            // ReferenceEquals is used so that the null check does not depend on any equality
            // operator defined on the vector types.
            if (object.ReferenceEquals(vector1, null))
            {
                throw new ArgumentNullException("vector1");
            }
            if (object.ReferenceEquals(vector2, null))
            {
                throw new ArgumentNullException("vector2");
            }

            if (vector1.Length != vector2.Length)
            {
                throw new ArithmeticException("Cannot add two vectors of different length.");
            }

            UInt32[] result = new UInt32[vector1.Length];
            for (Int32 i = 0; i < result.Length; i++)
            {
                // Sums past UInt32.MaxValue wrap around: 4294967295 + 1 gives 0.
                result[i] = vector1[i] + vector2[i];
            }
            return new UnsignedIntegerVector(result);
        }

        /// <summary>
        ///   Operator + (addition) between <see cref="UnsignedIntegerVector"/> (<see cref="T:UInt32[]"/>) and an 32-bit unsigned integer value.
        /// </summary>
        /// 
        /// <param name="vector">The vector on the left side of the operator.</param>
        /// <param name="value">The 32-bit unsigned integer value on the right side of the operator.</param>
        /// 
        /// <exception cref="ArgumentNullException"><paramref name="vector"/> is null.</exception>
        /// 
        /// <returns>Returns a new <see cref="UnsignedIntegerVector"/> representing the sum of <paramref name="vector"/> and
        /// <paramref name="value"/>.</returns>
        /// 
        public static UnsignedIntegerVector operator +(UnsignedIntegerVector vector, UInt32 value)
        {
            if (object.ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            UInt32[] result = new UInt32[vector.Length];
            for (Int32 i = 0; i < result.Length; i++)
            {
                // Each element wraps modulo 2^32 on overflow; an empty vector gives an empty
                // result.
                result[i] = vector[i] + value;
            }
            return new UnsignedIntegerVector(result);
        }

        /// <summary>
        ///   Operator + (addition) between a 32-bit unsigned integer value and <see cref="UnsignedIntegerVector"/> (<see cref="T:UInt32[]"/>).
        /// </summary>
        /// 
        /// <param name="value">The 32-bit unsigned integer value on the right side of the operator.</param>
        /// <param name="vector">The vector on the left side of the operator.</param>
        /// 
        /// <exception cref="ArgumentNullException"><paramref name="vector"/> is null.</exception>
        /// 
        /// <returns>Returns a new <see cref="UnsignedIntegerVector"/> representing the sum of <paramref name="value"/> and
        /// <paramref name="vector"/>.</returns>
        /// 
        public static UnsignedIntegerVector operator +(UInt32 value, UnsignedIntegerVector vector)
        {
            // Addition is commutative, so this reuses the vector-plus-scalar form, including its
            // null check.
            return vector + value;
        }

        /// <summary>
        ///   Operator - (subtraction) between two 32-bit unsigned integer vectors (<see cref="T:UInt32[]"/>).
        /// </summary>
        /// 
        /// <param name="vector1">The vector on the left side of the operator.</param>
        /// <param name="vector2">The vector on the right side of the operator.</param>
        /// 
        /// <exception cref="ArgumentNullException"><paramref name="vector1"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="vector2"/> is null.</exception>
        /// <exception cref="ArithmeticException"> vectors have different length.</exception>
        /// 
        /// <returns>Returns a new <see cref="UnsignedIntegerVector"/> representing the subtraction of <paramref name="vector1"/>
        /// and <paramref name="vector2"/>.</returns>
        /// 
        public static UnsignedIntegerVector operator -(UnsignedIntegerVector vector1, UnsignedIntegerVector vector2)
        {
            if (object.ReferenceEquals(vector1, null))
            {
                throw new ArgumentNullException("vector1");
            }
            if (object.ReferenceEquals(vector2, null))
            {
                throw new ArgumentNullException("vector2");
            }

            if (vector1.Length != vector2.Length)
            {
                // The message says "add" although this is a subtraction; the length rule is the
                // same one that addition uses.
                throw new ArithmeticException("Cannot add two vectors of different length.");
            }

            UInt32[] result = new UInt32[vector1.Length];
            for (Int32 i = 0; i < result.Length; i++)
            {
                // If vector2[i] is larger than vector1[i], the result wraps around: 1 - 2 gives
                // 4294967295.
                result[i] = vector1[i] - vector2[i];
            }
            return new UnsignedIntegerVector(result);
        }

        /// <summary>
        ///   Operator - (subtraction) between <see cref="UnsignedIntegerVector"/> (<see cref="T:UInt32[]"/>) and an 32-bit unsigned integer value.
        /// </summary>
        /// 
        /// <param name="vector">The vector on the left side of the operator.</param>
        /// <param name="value">The 32-bit unsigned integer value on the right side of the operator.</param>
        /// 
        /// <exception cref="ArgumentNullException"><paramref name="vector"/> is null.</exception>
        /// 
        /// <returns>Returns a new <see cref="UnsignedIntegerVector"/> representing the subtraction of <paramref name="vector"/>
        /// and <paramref name="value"/>.</returns>
        /// 
        public static UnsignedIntegerVector operator -(UnsignedIntegerVector vector, UInt32 value)
        {
            if (object.ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            UInt32[] result = new UInt32[vector.Length];
            for (Int32 i = 0; i < result.Length; i++)
            {
                // Subtracting more than the element wraps around: 0 - 1 gives 4294967295.
                result[i] = vector[i] - value;
            }
            return new UnsignedIntegerVector(result);
        }

        /// <summary>
        ///   Operator - (subtraction) between an 32-bit unsigned integer value and <see cref="UnsignedIntegerVector"/> (<see cref="T:UInt32[]"/>).
        /// </summary>
        /// 
        /// <param name="value">The 32-bit unsigned integer value on the left side of the operator.</param>
        /// <param name="vector">The vector on the right side of the operator.</param>
        /// 
        /// <exception cref="ArgumentNullException"><paramref name="vector"/> is null.</exception>
        /// 
        /// <returns>Returns a new <see cref="UnsignedIntegerVector"/> representing the subtraction of <paramref name="value"/>
        /// and <paramref name="vector"/>.</returns>
        /// 
        public static UnsignedIntegerVector operator -(UInt32 value, UnsignedIntegerVector vector)
        {
            if (object.ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            UInt32[] result = new UInt32[vector.Length];
            for (Int32 i = 0; i < result.Length; i++)
            {
                // Order matters: each result is value minus element, so this cannot reuse the
                // vector-minus-scalar form.
                result[i] = value - vector[i];
            }
            return new UnsignedIntegerVector(result);
        }

        /// <summary>
        ///   Operator * (multiplication) between a two 32-bit unsigned integer vectors (<see cref="T:UInt32[]"/>).
        /// </summary>
        /// 
        /// <param name="vector1">The vector on the left side of the operator.</param>
        /// <param name="vector2">The vector on the right side of the operator.</param>
        /// 
        /// <exception cref="ArgumentNullException"><paramref name="vector1"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="vector2"/> is null.</exception>
        /// <exception cref="ArithmeticException"> vectors have different length.</exception>
        /// 
        /// <returns>Returns a new <see cref="UnsignedIntegerVector"/> representing the multiplication of <paramref name="vector1"/>
        /// and <paramref name="vector2"/>.</returns>
        /// 
        public static UnsignedIntegerVector operator *(UnsignedIntegerVector vector1, UnsignedIntegerVector vector2)
        {
            if (object.ReferenceEquals(vector1, null))
            {
                throw new ArgumentNullException("vector1");
            }
            if (object.ReferenceEquals(vector2, null))
            {
                throw new ArgumentNullException("vector2");
            }

            if (vector1.Length != vector2.Length)
            {
                throw new ArithmeticException("Cannot add two vectors of different length.");
            }

            UInt32[] result = new UInt32[vector1.Length];
            for (Int32 i = 0; i < result.Length; i++)
            {
                // This is an element-wise product, not a dot product; only the low 32 bits are
                // kept.
                result[i] = vector1[i] * vector2[i];
            }
            return new UnsignedIntegerVector(result);
        }
        /// <summary>
        ///   Operator * (multiplication) between <see cref="UnsignedIntegerVector"/> (<see cref="T:UInt32[]"/>) and an 32-bit unsigned integer value.
        /// </summary>
        /// 
        /// <param name="vector">The vector on the left side of the operator.</param>
        /// <param name="value">The 32-bit unsigned integer value on the right side of the operator.</param>
        /// 
        /// <exception cref="ArgumentNullException"><paramref name="vector"/> is null.</exception>
        /// 
        /// <returns>Returns a new <see cref="UnsignedIntegerVector"/> representing the multiplication of <paramref name="vector"/>
        /// and <paramref name="value"/>.</returns>
        /// 
        public static UnsignedIntegerVector operator *(UnsignedIntegerVector vector, UInt32 value)
        {
            if (object.ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            UInt32[] result = new UInt32[vector.Length];
            for (Int32 i = 0; i < result.Length; i++)
            {
                // Overflowing products keep their low 32 bits: 65536 * 65536 gives 0.
                result[i] = vector[i] * value;
            }
            return new UnsignedIntegerVector(result);
        }

        /// <summary>
        ///   Operator * (multiplication) between an 32-bit unsigned integer value and <see cref="UnsignedIntegerVector"/> (<see cref="T:UInt32[]"/>).
        /// </summary>
        /// 
        /// <param name="value">The 32-bit unsigned integer value on the left side of the operator.</param>
        /// <param name="vector">The vector on the right side of the operator.</param>
        /// 
        /// <exception cref="ArgumentNullException"><paramref name="vector"/> is null.</exception>
        /// 
        /// <returns>Returns a new <see cref="UnsignedIntegerVector"/> representing the multiplication of <paramref name="value"/>
        /// and <paramref name="vector"/>.</returns>
        /// 
        public static UnsignedIntegerVector operator *(UInt32 value, UnsignedIntegerVector vector)
        {
            // Multiplication is commutative, so this reuses the vector-times-scalar form,
            // including its null check.
            return vector * value;
        }

        /// <summary>
        ///   Operator / (division) between a two 32-bit unsigned integer vectors (<see cref="T:UInt32[]"/>).
        /// </summary>
        /// 
        /// <param name="vector1">The vector on the left side of the operator.</param>
        /// <param name="vector2">The vector on the right side of the operator.</param>
        /// 
        /// <exception cref="ArgumentNullException"><paramref name="vector1"/> is null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="vector2"/> is null.</exception>
        /// <exception cref="ArithmeticException"> vectors have different length.</exception>
        /// 
        /// <returns>Returns a new <see cref="UnsignedIntegerVector"/> representing the division of <paramref name="vector1"/>
        /// and <paramref name="vector2"/>.</returns>
        /// 
        public static UnsignedIntegerVector operator /(UnsignedIntegerVector vector1, UnsignedIntegerVector vector2)
        {
            if (object.ReferenceEquals(vector1, null))
            {
                throw new ArgumentNullException("vector1");
            }
            if (object.ReferenceEquals(vector2, null))
            {
                throw new ArgumentNullException("vector2");
            }

            if (vector1.Length != vector2.Length)
            {
                throw new ArithmeticException("Cannot add two vectors of different length.");
            }

            UInt32[] result = new UInt32[vector1.Length];
            for (Int32 i = 0; i < result.Length; i++)
            {
                // A zero in vector2 throws DivideByZeroException; quotients are truncated, so 5 /
                // 2 gives 2.
                result[i] = vector1[i] / vector2[i];
            }
            return new UnsignedIntegerVector(result);
        }

        /// <summary>
        ///   Operator / (division) between <see cref="UnsignedIntegerVector"/> (<see cref="T:UInt32[]"/>) and an 32-bit unsigned integer value.
        /// </summary>
        /// 
        /// <param name="vector">The vector on the left side of the operator.</param>
        /// <param name="value">The 32-bit unsigned integer value on the right side of the operator.</param>
        /// 
        /// <exception cref="ArgumentNullException"><paramref name="vector"/> is null.</exception>
        /// 
        /// <returns>Returns a new <see cref="UnsignedIntegerVector"/> representing the division of <paramref name="vector"/>
        /// and <paramref name="value"/>.</returns>
        /// 
        public static UnsignedIntegerVector operator /(UnsignedIntegerVector vector, UInt32 value)
        {
            if (object.ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            UInt32[] result = new UInt32[vector.Length];
            for (Int32 i = 0; i < result.Length; i++)
            {
                // A value of zero throws DivideByZeroException unless the vector is empty, in
                // which case the loop never runs.
                result[i] = vector[i] / value;
            }
            return new UnsignedIntegerVector(result);
        }

        /// <summary>
        ///   Operator / (division) between an 32-bit unsigned integer value and <see cref="UnsignedIntegerVector"/> (<see cref="T:UInt32[]"/>).
        /// </summary>
        /// 
        /// <param name="value">The 32-bit unsigned integer value on the left side of the operator.</param>
        /// <param name="vector">The vector on the right side of the operator.</param>
        /// 
        /// <exception cref="ArgumentNullException"><paramref name="vector"/> is null.</exception>
        /// 
        /// <returns>Returns a new <see cref="UnsignedIntegerVector"/> representing the division of <paramref name="value"/>
        /// and <paramref name="vector"/>.</returns>
        /// 
        public static UnsignedIntegerVector operator /(UInt32 value, UnsignedIntegerVector vector)
        {
            if (object.ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            UInt32[] result = new UInt32[vector.Length];
            for (Int32 i = 0; i < result.Length; i++)
            {
                // Any zero element throws DivideByZeroException; elements larger than value give
                // 0.
                result[i] = value / vector[i];
            }
            return new UnsignedIntegerVector(result);
        }
        #endregion

        #region Methods
        /// <summary>
        ///   Accumulates the specified values on the vector.
        /// </summary>
        /// 
        /// <param name="numberOfElements">The number of elements.</param>
        /// <param name="firstElementDestination">The first element destination.</param>
        /// <param name="firstElementSource">The first element source.</param> 
        /// <param name="source">The source.</param>
        /// 
        public override void Accumulate(Int32 numberOfElements, Int32 firstElementDestination, Int32 firstElementSource, Vector<UInt32> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Only upper bounds are checked; negative start indexes pass these checks and fail
            // later at indexing.
            if (firstElementDestination >= this.Length)
            {
                throw new ArgumentOutOfRangeException("firstElementDestination");
            }
            if (firstElementSource >= source.Length)
            {
                throw new ArgumentOutOfRangeException("firstElementSource");
            }

            // The range of numberOfElements must fit within both vectors. With Length 5,
            // firstElementDestination 3 and numberOfElements 3, the total of 6 is greater than 5,
            // so the call throws. A count of zero or less copies nothing.
            if ((numberOfElements + firstElementDestination > this.Length) ||
                (numberOfElements + firstElementSource > source.Length))
            {
                throw new ArgumentOutOfRangeException("numberOfElements");
            }
            // The unsigned counter is compared against an Int32 count, so both are widened to
            // long; a negative count therefore ends the loop at once.
            for (UInt32 i = 0; i < numberOfElements; i++)
            {
                // Sums add into this vector in place, and past UInt32.MaxValue they wrap around.
                this[(Int32)(i + firstElementDestination)] += source[(Int32)(i + firstElementSource)];
            }
        }

        /// <summary>
        ///   Represents this vector in string format.
        /// </summary>
        /// 
        public override string Text
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                for (Int32 i = 0; i < this.Length; i++)
                {
                    if (i == 0)
                    {
                        // The opening bracket is written only together with the first element, so
                        // an empty vector prints just "]".
                        sb.Append('[').Append(this[i]);
                    }
                    else
                    {
                        // The output has no spaces between elements: {1, 2, 3} prints "[1,2,3]".
                        sb.AppendFormat(",{0}", this[i]);
                    }
                }
                sb.Append(']');
                return sb.ToString();
            }
        }

        /// <summary>
        ///   Creates a new object that is a copy of the current instance.
        /// </summary>
        /// 
        /// <returns>A new object that is a copy of this instance.</returns>
        public override Vector<uint> Clone()
        {
            UInt32[] copy = new UInt32[this.Length];
            // BlockCopy counts in bytes, so the length is scaled by 4, the size of UInt32: 3
            // elements need 12 bytes.
            System.Buffer.BlockCopy(this.Value, 0, copy, 0, this.Length * sizeof(UInt32));

            // The copied array becomes a new vector through the implicit conversion from UInt32[],
            // so the clone shares no storage with this vector.
            return (UnsignedIntegerVector)copy;
        }
        #endregion Methods
    }
}
