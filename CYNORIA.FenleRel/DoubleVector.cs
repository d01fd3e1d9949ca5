namespace CYNORIA.FenleRel
{
    using System;
    using System.Linq;
    using System.Text;

    /// <summary>
    ///  Double precision vector.
    /// </summary>
    public sealed class DoubleVector : Vector<double>
    {
        /// <summary>
        /// The small epsilon value used when comparing two vectors with exact values.
        /// </summary>
        private const double SmallEpsilon = 4.9406564584124654E-324;

        /// <summary>
        /// The diff epsilon value used when comparing this vector with zero.
        /// </summary>
        private const double DiffEpsilon = 1.0e-5;

        /// <summary>
        /// Calculates the dot product between two vectors.
        /// </summary>
        /// <param name="lhs">The left hand side vector.</param>
        /// <param name="rhs">The right hand side vector.</param>
        /// <returns>The dot product of the vectors.</returns>
        public static double DotProduct(DoubleVector lhs, DoubleVector rhs)
        {
            // Both operands must be non-null and of equal length; the sum runs over lhs indices
            // and reads rhs at the same index.
            if (ReferenceEquals(lhs, null))
            {
                throw new ArgumentNullException("lhs");
            }

            if (ReferenceEquals(rhs, null))
            {
                throw new ArgumentNullException("rhs");
            }

            if (rhs.Length != lhs.Length)
            {
                throw new ArgumentOutOfRangeException("rhs");
            }

            // ReSharper disable ConvertToLambdaExpression
            return lhs.Select((t, i) => t * rhs[i]).Sum();
            // ReSharper restore ConvertToLambdaExpression
        }

        /// <summary>
        /// Gets the matrix version of this vector.
        /// </summary>
        public DoubleMatrix TransposedMatrix
        {
            get
            {
                // The result is a 1 x Length matrix: a single row holding the elements in order.
                var result = new DoubleMatrix(1, this.Length);
                for (int i = 0; i < this.Length; i++)
                {
                    result[0, i] = this[i];
                }

                return result;
            }
        }

        /// <summary>
        /// Finds the maximum difference between two vectors.
        /// </summary>
        /// <param name="lhs">The left hand side vector.</param>
        /// <param name="rhs">The right hand side vector.</param>
        /// <returns>A tuple where the first parameter is the difference and the second parameter is the index.</returns>
        public static Tuple<double, int> MaxDifference(DoubleVector lhs, DoubleVector rhs)
        {
            if (ReferenceEquals(lhs, null))
            {
                throw new ArgumentNullException("lhs");
            }

            if (ReferenceEquals(rhs, null))
            {
                throw new ArgumentNullException("rhs");
            }

            if (lhs.Length != rhs.Length)
            {
                throw new ArgumentException("The length of both vectors must be the same.");
            }

            // The search starts from element 0, so both vectors need at least one element before
            // the loop.
            int index = 0;
            double maxDiff = Math.Abs(lhs[0] - rhs[0]);
            for (int i = 1; i < lhs.Length; i++)
            {
                var test = Math.Abs(lhs[i] - rhs[i]);
                // A strict comparison keeps the first index on ties. For lhs [1,5,2] and rhs
                // [0,2,-1] the differences are 1, 3 and 3, so the result is (3, 1).
                if (test > maxDiff)
                {
                    maxDiff = test;
                    index = i;
                }
            }

            return new Tuple<double, int>(maxDiff, index);
        }

        /// <summary>
        /// Overloaded method to compare two objects.
        /// </summary>
        /// <param name="other">The object this object is being compared to.</param>
        /// <returns>True if the vectors are equal, otherwise false.</returns>
        private bool Equals(DoubleVector other)
        {
            // This overload uses SmallEpsilon, so almost any difference between elements counts as
            // unequal. The == and != operators use the looser DiffEpsilon, so Equals and == can
            // disagree on the same pair.
            if (ReferenceEquals(null, other))
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            if (this.Length != other.Length)
            {
                return false;
            }

            for (int i = 0; i < this.Length; i++)
            {
                // A NaN difference fails the greater-than test, so NaN elements do not make this
                // method return false.
                if (Math.Abs(this[i] - other[i]) > SmallEpsilon)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks if two objects are equal.
        /// </summary>
        /// <param name="obj">The object this object is being compared to.</param>
        /// <returns>True if the objects are equal, otherwise false.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Only another DoubleVector can be equal; any other Vector<double> returns false even
            // when its elements match.
            return obj is DoubleVector && this.Equals((DoubleVector)obj);
        }

        /// <summary>
        /// Returns a hash code for this object.
        /// </summary>
        /// <returns>The HashCode of this object.</returns>
        public override int GetHashCode()
        {
            int hash;
            // An empty vector hashes to the hash of NaN, so every empty vector gets the same hash.
            if (this.Length == 0)
            {
                return Double.NaN.GetHashCode();
            }

            hash = this[0].GetHashCode();
            for (int i = 1; i < this.Length; i++)
            {
                // XOR ignores order and cancels pairs, so [a,b] and [b,a] hash alike, and [a,a]
                // hashes to 0. Tolerant equality can treat nearly equal vectors as equal while
                // their hashes differ.
                hash = hash ^ this[i].GetHashCode();
            }

            return hash;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleVector"/> class.
        /// </summary>
        /// <param name="length">The length of the vector.</param>
        public DoubleVector(int length)
            : base(Allocate(length))
        {
        }

        /// <summary>
        /// Determines if this vector is all zereos.
        /// </summary>
        public bool IsZero
        {
            get
            {
                for (int i = 0; i < this.Length; i++)
                {
                    // An element counts as zero when its absolute value is at most 1e-5, so
                    // [0.000001, -0.00001] is zero and [0.00002] is not.
                    if (Math.Abs(this[i]) > DiffEpsilon)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DoubleVector"/> class.
        /// </summary>
        /// <param name="array">The array that backs this vector.</param>
        private DoubleVector(double[] array)
            : base(array)
        {
        }

        /// <summary>
        /// A cast operator which creates a <see cref="DoubleVector"/> from a <see cref="double"/>[].
        /// </summary>
        /// <param name="array">The array to use.</param>
        /// <returns>The new <see cref="DoubleVector"/>.</returns>
        public static implicit operator DoubleVector(double[] array)
        {
            // The array is passed straight to the base constructor, which backs the vector with
            // it.
            return new DoubleVector(array);
        }

        /// <summary>
        /// An equality operator which compares two <see cref="DoubleVector"/>s.
        /// </summary>
        /// <param name="vector1">The left hand side vector.</param>
        /// <param name="vector2">The right hand side vector.</param>
        /// <returns>
        /// True if the vectors are of identical value otherwise false.
        /// </returns>
        public static bool operator ==(DoubleVector vector1, DoubleVector vector2)
        {
            // Two null operands are equal; a single null operand makes == false, and != mirrors
            // this, so the two operators stay opposite.
            if (ReferenceEquals(vector1, vector2))
            {
                return true;
            }

            if (ReferenceEquals(vector1, null) || ReferenceEquals(vector2, null))
            {
                return false;
            }

            if (vector1.Length != vector2.Length)
            {
                return false;
            }

            for (int i = 0; i < vector1.Value.Count(); i++)
            {
                // Elements within DiffEpsilon (1e-5) of each other count as equal, e.g. 1.0 and
                // 1.000005.
                if (Math.Abs(vector1[i]-vector2[i]) > DiffEpsilon)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// A not equal operator which compares two <see cref="DoubleVector"/>s.
        /// </summary>
        /// <param name="vector1">The left hand side vector.</param>
        /// <param name="vector2">The right hand side vector.</param>
        /// <returns>
        /// True if the vectors are of different size, or the values are different otherwise false.
        /// </returns>
        public static bool operator !=(DoubleVector vector1, DoubleVector vector2)
        {
            if (ReferenceEquals(vector1, vector2))
            {
                return false;
            }

            if (ReferenceEquals(vector1, null) || ReferenceEquals(vector2, null))
            {
                return true;
            }

            if (vector1.Length != vector2.Length)
            {
                return true;
            }

            for (int i = 0; i < vector1.Value.Count(); i++)
            {
                // This mirrors the == test element for element, so != is always the negation of
                // ==.
                if (Math.Abs(vector1[i]-vector2[i]) > DiffEpsilon)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// And operator between a <see cref="DoubleVector"/> and another <see cref="DoubleVector"/>.
        /// This performs the binary and of the two vectors.
        /// </summary>
        public static DoubleVector operator &(DoubleVector vector1, DoubleVector vector2)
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

            var result = new double[vector1.Length];
            for (int i = 0; i < vector1.Length; i++)
            {
                // Each element is cast to int, which drops the fraction toward zero, before the
                // bitwise and. For example 5.7 & 3.2 becomes 5 & 3 = 1, and -1.5 becomes -1.
                result[i] = (int)vector1[i] & (int)vector2[i];
            }

            // The double[] result becomes a DoubleVector through the implicit conversion.
            return result;
        }

        public static DoubleVector operator &(DoubleVector vector1, double value)
        {
            // The scalar is cast to int first, so 3.9 acts as the mask 3.
            return vector1 & (int)value;
        }

        /// <summary>
        /// And operator between a <see cref="DoubleVector"/> and an <see cref="int"/>.
        /// This performs the binary And between each value in the vector and the integer value.
        /// </summary>
        public static DoubleVector operator &(DoubleVector vector1, int value)
        {
            if (ReferenceEquals(vector1, null))
            {
                throw new ArgumentNullException("vector1");
            }

            var result = new double[vector1.Length];
            for (int i = 0; i < vector1.Length; i++)
            {
                // Uses the same truncating cast per element as the vector form, e.g. 6.9 & 4 = 6 &
                // 4 = 4.
                result[i] = (int)vector1[i] & value;
            }

            return result;
        }

        /// <summary>
        /// An addition operator between a <see cref="DoubleVector"/> and another <see cref="DoubleVector"/>. This
        /// performs an element wise addition of the two vectors.
        /// </summary>
        /// <param name="vector1">The left hand side vector.</param>
        /// <param name="vector2">The right hand side vector.</param>
        /// <returns>
        /// The result of the element wise addition.
        /// </returns>
        /// <exception cref="System.ArithmeticException">Cannot add two vectors of different length.</exception>
        public static DoubleVector operator +(DoubleVector vector1, DoubleVector vector2)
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

            // Every arithmetic operator writes into a new array, so neither operand is ever
            // modified.
            var result = new double[vector1.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = vector1[i] + vector2[i];
            }

            return new DoubleVector(result);
        }

        /// <summary>
        /// An addition operator between a <see cref="DoubleVector"/> and a <see cref="double"/>.
        /// This performs an element wise addition of the vector with the value.
        /// </summary>
        /// <param name="vector">The vector.</param>
        /// <param name="value">The value.</param>
        /// <returns>The result of the addition.</returns>
        public static DoubleVector operator +(DoubleVector vector, double value)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            var result = new double[vector.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = vector[i] + value;
            }

            return new DoubleVector(result);
        }

        /// <summary>
        /// An addition operator between a <see cref="double"/> and a <see cref="DoubleVector"/>.
        /// This performs an element wise addition of the vector with the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="vector">The vector.</param>
        /// <returns>The result of the addition.</returns>
        public static DoubleVector operator +(double value, DoubleVector vector)
        {
            // Addition commutes, so this reuses the vector-first overload, including its null
            // check.
            return vector + value;
        }

        /// <summary>
        /// A subtraction operator between a <see cref="DoubleVector"/> and another <see cref="DoubleVector"/>.
        /// This performs an element wise subtraction of the two vectors.
        /// </summary>
        /// <param name="vector1">The left hand side vector.</param>
        /// <param name="vector2">The right hand side vector.</param>
        /// <returns>
        /// The result of the element wise subtraction.
        /// </returns>
        /// <exception cref="System.ArithmeticException">Cannot add two vectors of different length.</exception>
        public static DoubleVector operator -(DoubleVector vector1, DoubleVector vector2)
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

            var result = new double[vector1.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = vector1[i] - vector2[i];
            }

            return new DoubleVector(result);
        }

        /// <summary>
        /// A subtraction operator between a <see cref="DoubleVector"/> and a <see cref="double"/>.
        /// This performs an element wise subtraction of the vector with the value.
        /// </summary>
        /// <param name="vector">The vector.</param>
        /// <param name="value">The value.</param>
        /// <returns>The result of the subtraction.</returns>
        public static DoubleVector operator -(DoubleVector vector, double value)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            var result = new double[vector.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = vector[i] - value;
            }

            return new DoubleVector(result);
        }

        /// <summary>
        /// A subtraction operator between a <see cref="double"/> and a <see cref="DoubleVector"/>.
        /// This performs an element wise subtraction of the vector from the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="vector">The vector.</param>
        /// <returns>The result of the subtraction.</returns>
        public static DoubleVector operator -(double value, DoubleVector vector)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            var result = new double[vector.Length];
            for (int i = 0; i < result.Length; i++)
            {
                // The operand order is reversed here: value minus element, so 10 - [1,2] = [9,8].
                result[i] = value - vector[i];
            }

            return new DoubleVector(result);
        }

        /// <summary>
        /// A multiplication operator between a <see cref="DoubleVector"/> and another <see cref="DoubleVector"/>.
        /// This performs an element wise multiplication of the two vectors.
        /// </summary>
        /// <param name="vector1">The left hand side vector.</param>
        /// <param name="vector2">The right hand side vector.</param>
        /// <returns>
        /// The result of the element wise multiplication.
        /// </returns>
        /// <exception cref="System.ArithmeticException">Cannot add two vectors of different length.</exception>
        public static DoubleVector operator *(DoubleVector vector1, DoubleVector vector2)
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

            var result = new double[vector1.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = vector1[i] * vector2[i];
            }

            return new DoubleVector(result);
        }

        /// <summary>
        /// A multiplication operator between a <see cref="DoubleVector"/> and a <see cref="double"/>.
        /// This performs an element wise multiplication of the vector with the value.
        /// </summary>
        /// <param name="vector">The vector.</param>
        /// <param name="value">The value.</param>
        /// <returns>The result of the multiplication.</returns>
        public static DoubleVector operator *(DoubleVector vector, double value)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            var result = new double[vector.Length];
            for (int i = 0; i < result.Length; i++)
            {
                result[i] = vector[i] * value;
            }

            return new DoubleVector(result);
        }

        /// <summary>
        /// A multiplication operator between a <see cref="double"/> and a <see cref="DoubleVector"/>.
        /// This performs an element wise multiplication of the vector with the value.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="vector">The vector.</param>
        /// <returns>The result of the multiplication.</returns>
        public static DoubleVector operator *(double value, DoubleVector vector)
        {
            // Multiplication commutes, so this reuses the vector-first overload.
            return vector * value;
        }

        /// <summary>
        /// A division operator between a <see cref="DoubleVector"/> and another <see cref="DoubleVector"/>.
        /// This performs an element wise division of the two vectors.
        /// </summary>
        /// <param name="vector1">The left hand side vector.</param>
        /// <param name="vector2">The right hand side vector.</param>
        /// <returns>
        /// The result of the element wise division.
        /// </returns>
        /// <exception cref="System.ArithmeticException">Cannot add two vectors of different length.</exception>
        public static DoubleVector operator /(DoubleVector vector1, DoubleVector vector2)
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

            var result = new double[vector1.Length];
            for (int i = 0; i < result.Length; i++)
            {
                // A zero divisor is replaced with SmallEpsilon instead of dividing by zero, so a
                // non-zero numerator gives a result of huge magnitude, and 0 / 0 gives 0.
                var value2 = vector2[i];
                result[i] = vector1[i] / (value2 == 0 ? SmallEpsilon : value2);
            }

            return new DoubleVector(result);
        }

        /// <summary>
        /// A division operator between a <see cref="DoubleVector"/> and a <see cref="double"/>.
        /// This performs an element wise division of the vector with the value. Where the value is zero a tiny
        /// number is used instead.
        /// </summary>
        /// <param name="vector">The vector.</param>
        /// <param name="value">The value.</param>
        /// <returns>The result of the division.</returns>
        public static DoubleVector operator /(DoubleVector vector, double value)
        {
            if (ReferenceEquals(vector, null) && ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            var result = new double[vector.Length];
            for (int i = 0; i < result.Length; i++)
            {
                // The scalar form applies the same substitution: a zero divisor becomes
                // SmallEpsilon for every element.
                result[i] = vector[i] / (value == 0.0 ? SmallEpsilon : value);
            }

            return new DoubleVector(result);
        }

        /// <summary>
        /// A division operator between a <see cref="double"/> and a <see cref="DoubleVector"/>.
        /// This performs an element wise division of the value by the vector.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="vector">The vector.</param>
        /// <returns>The result of the division.</returns>
        public static DoubleVector operator /(double value, DoubleVector vector)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            var result = new double[vector.Length];
            for (int i = 0; i < result.Length; i++)
            {
                // Unlike the other division forms, this one divides by the raw element, so a zero
                // element follows IEEE rules and gives an infinity or NaN.
                result[i] = value / vector[i];
            }

            return new DoubleVector(result);
        }

        /// <summary>
        /// Gets a textual representation of the vector
        /// </summary>
        public override string Text
        {
            get
            {
                var builder = new StringBuilder();
                for (int i = 0; i < this.Length; i++)
                {
                    // The first element opens the bracket and later ones are prefixed with a
                    // comma, e.g. [1,2.5,3] for three elements.
                    if (i == 0)
                    {
                        builder.Append('[').Append(this[i]);
                    }
                    else
                    {
                        // Numbers are formatted with the current culture, so decimal separators in
                        // the text can vary between machines.
                        builder.AppendFormat(",{0}", this[i]);
                    }
                }

                builder.Append(']');
                return builder.ToString();
            }
        }

        /// <summary>
        /// Accumulates part of the vector into this vector.
        /// </summary>
        /// <param name="numberOfElements">The number of elements to accumulate.</param>
        /// <param name="firstElementDestination">The first element in the destination to apply the result to.</param>
        /// <param name="firstElementSource">The first element in the source to use to calculate the results.</param>
        /// <param name="source">The source of the accumulation.</param>
        public override void Accumulate(int numberOfElements, int firstElementDestination, int firstElementSource, Vector<double> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // These checks reject start positions past the end and ranges that overrun either
            // vector before anything is added, so a rejected call leaves this vector unchanged.
            if (firstElementDestination >= this.Length)
            {
                throw new ArgumentOutOfRangeException("firstElementDestination");
            }

            if (firstElementSource >= source.Length)
            {
                throw new ArgumentOutOfRangeException("firstElementSource");
            }

            if (numberOfElements + firstElementDestination > this.Length || numberOfElements + firstElementSource > source.Length)
            {
                throw new ArgumentOutOfRangeException("numberOfElements");
            }

            for (uint i = 0; i < numberOfElements; i++)
            {
                // Adds into the existing values instead of overwriting them. With numberOfElements
                // 2, destination 1 and source 0, this[1] += source[0] and this[2] += source[1].
                this[(int)(i + firstElementDestination)] += source[(int)(i + firstElementSource)];
            }
        }

        /// <summary>
        /// Clones this vector into a new vector.
        /// </summary>
        /// <returns>The clone.</returns>
        public override Vector<double> Clone()
        {
            // The copy gets its own backing array, so later changes to either vector do not affect
            // the other.
            var vector = new DoubleVector(this.Length);
            for (int i = 0; i < this.Length; i++)
            {
                vector[i] = this[i];
            }

            return vector;
        }
    }
}
