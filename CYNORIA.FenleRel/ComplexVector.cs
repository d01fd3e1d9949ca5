namespace CYNORIA.FenleRel
{
    using System;
    using System.Numerics;
    using System.Text;

    /// <summary>
    /// A structure for an immutable vector with components that are complex numbers.
    /// </summary>
    public sealed class ComplexVector : Vector<Complex>
    {
        /// <summary>
        ///   Calculates the DOT product between two vectors.
        /// </summary>
        /// <param name="lhs">
        ///   The left-hand vector.
        /// </param>
        /// <param name="rhs">
        ///   The right-hand vector.
        /// </param>
        /// <returns>
        ///   The DOT product between <paramref name="lhs" /> and <paramref name="rhs" />
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="lhs" /> or <paramref name="rhs" /> is <see langword="null" />.</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///   <paramref name="rhs" /> has a different length.</exception>
        public static Complex DotProduct(ComplexVector lhs, ComplexVector rhs)
        {
            // Both operands must be non-null and of equal length; an empty pair yields zero.
            if (ReferenceEquals(lhs, null)) throw new ArgumentNullException("lhs");
            if (ReferenceEquals(rhs, null)) throw new ArgumentNullException("rhs");
            if (rhs.Length != lhs.Length) throw new ArgumentOutOfRangeException("rhs");

            // No conjugate is taken on either side, so this is the plain sum of products: [1+i]
            // with [1+i] gives 2i, not 2.
            var result = new Complex(0, 0);
            for (var i = 0; i < lhs.Length; ++i)
                result += lhs[i] * rhs[i];

            return result;
        }
        /// <summary>
        /// Gets the maximum difference and the index between <paramref name="lhs" /> and <paramref name="rhs" />, a
        /// <see cref="ComplexVector" /> and another <see cref="ComplexVector" />, respectively.
        /// </summary>
        /// <param name="lhs">The left hand side operand.</param>
        /// <param name="rhs">The right hand side operand.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more
        /// arguments are null.</exception>
        /// <exception cref="System.ArgumentException">Thrown when the parameters are of
        /// different dimensions.</exception>
        /// <returns>The maximum difference and the index in a tuple.</returns>
        public static Tuple<Complex, int> MaxDifference(ComplexVector lhs, ComplexVector rhs)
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

            // Index starts at 0, so position 0 is reported when element 0 holds the largest
            // difference.
            var index = 0;
            // Element 0 is read before the loop, so two empty vectors of equal length throw here
            // instead of returning.
            double max = Complex.Abs(lhs[0] - rhs[0]);

            // Starting at 1 relies on element 0 having seeded max above.
            for (var i = 1; i < lhs.Length; i++)
            {
                var diff = Complex.Abs(lhs[i] - rhs[i]);
                // Strict comparison keeps the first position on ties.
                if (diff > max)
                {
                    max = diff;
                    index = i;
                }
            }

            // The magnitude is returned as a complex number with zero imaginary part.
            return new Tuple<Complex, int>((Complex)max, index);
        }
        /// <inheritdoc />
        protected bool Equals(ComplexVector other)
        {
            // Unlike Equals(object), this overload throws on null instead of returning false.
            if (ReferenceEquals(other, null))
            {
                throw new ArgumentNullException("other");
            }

            if (this.Length != other.Length)
            {
                return false;
            }

            for (var i = 0; i < this.Length; i++)
            {
                // Elements are compared exactly with no tolerance, so rounding differences make
                // vectors unequal.
                if (this[i] != other[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <inheritdoc />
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

            // Exact type match is required, so an instance of any other type is never equal.
            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((ComplexVector)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The hash depends on the element values, matching Equals.
            var hash = 17;
            for (var i = 0; i < this.Length; i++)
            {
                hash = unchecked(hash * 31 + this[i].GetHashCode());
            }

            return hash;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ComplexVector"/> class.
        /// </summary>
        /// <param name="length">The length.</param>
        public ComplexVector(int length) : base(Allocate(length))
        {
            // Every slot is explicitly set to zero, 0+0i.
            for (var i = 0; i < length; i++)
            {
                Value[i] = new Complex();
            }
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="ComplexVector"/> class.
        /// </summary>
        /// <param name="array">The array.</param>
        private ComplexVector(Complex[] array)
            : base(array)
        {
        }

        /// <summary>
        ///   Gets a value indicating whether this vector is a zero-vector.
        /// </summary>
        /// <value>
        ///   <see langword="True" /> if this vector is zero-vector, <see langword="false" /> otherwise.
        /// </value>
        public bool IsZero
        {
            get
            {
                // An empty vector counts as zero.
                for (var i = 0; i < Length; ++i)
                {
                    var value = this[i];
                    // Epsilon here is the smallest positive double, so only components that are
                    // exactly zero or plus or minus that value pass; any larger magnitude makes
                    // the vector non-zero.
                    if ((Math.Abs(value.Real) > double.Epsilon) || (Math.Abs(value.Imaginary) > double.Epsilon))
                        return false;
                }

                return true;
            }
        }


        /// <summary>
        /// Gets the conjugate of this <see cref="ComplexVector"/>.
        /// </summary>
        public ComplexVector ConjugateVector
        {
            get
            {
                // A new vector is returned and this one is left unchanged.
                var conjugateVector = new ComplexVector(Length);
                for (var i = 0; i < Length; i++)
                {
                    // For 3+4i this stores 3-4i.
                    conjugateVector[i] = new Complex(this[i].Real, -1.0 * this[i].Imaginary);
                }

                return conjugateVector;
            }
        }

        /// <summary>
        /// Gets the transpose of this vector.
        /// </summary>
        public ComplexMatrix TransposedMatrix
        {
            get
            {
                // The result is a single-row matrix, 1 by Length, holding the elements in order.
                var result = new ComplexMatrix(1, this.Length);
                for (var i = 0; i < this.Length; i++)
                {
                    result[0, i] = this[i];
                }

                return result;
            }
        }

        /// <summary>
        /// Gets a text representation of the vector in the form of "[value_1,value_2, ...,value_n]".
        /// </summary>
        public override string Text
        {
            get
            {
                // An empty vector yields only "]" because the opening bracket is appended with the
                // first element.
                var sb = new StringBuilder();
                for (var i = 0; i < Length; i++)
                {
                    if (i == 0)
                    {
                        sb.Append('[').Append(this[i]);
                    }
                    else
                    {
                        // No space follows the comma, so two elements print as "[a,b]".
                        sb.AppendFormat(",{0}", this[i]);
                    }
                }

                sb.Append(']');

                return sb.ToString();
            }
        }

        /// <summary>
        /// Accumulates a vector into another.
        /// </summary>
        /// <param name="numberOfElements">
        ///     The number of elements.
        /// </param>
        /// <param name="firstElementDestination">
        ///     The first element in the destination vector.
        /// </param>
        /// <param name="firstElementSource">
        ///     The first element in the source vector.
        /// </param>
        /// <param name="source">
        ///     The source vector.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="source" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///     One of the following:
        ///     <list type="bullet">
        ///         <item>
        ///             <description>
        ///         <paramref name="firstElementDestination" /> is outside the range of the destination vector.
        ///     </description>
        ///         </item>
        ///         <item>
        ///             <description>
        ///         <paramref name="firstElementSource" /> is outside the range of the source vector.
        ///     </description>
        ///         </item>
        ///         <item>
        ///             <description>
        ///         <paramref name="numberOfElements" /> is outside the ranges of both vectors.
        ///     </description>
        ///         </item>
        ///     </list>
        /// </exception>
        public override void Accumulate(int numberOfElements, int firstElementDestination, int firstElementSource, Vector<Complex> source)
        {
            // Negative start offsets are not checked here and fail only when the indexer is used.
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (firstElementDestination >= Length)
            {
                throw new ArgumentOutOfRangeException("firstElementDestination");
            }
            if (firstElementSource >= source.Length)
            {
                throw new ArgumentOutOfRangeException("firstElementSource");
            }
            // Both the destination and source windows must fit inside their vectors. Example:
            // Length 8, firstElementDestination 6, numberOfElements 3 gives 9 > 8 and throws.
            if ((numberOfElements + firstElementDestination > Length) ||
                (numberOfElements + firstElementSource > source.Length))
            {
                throw new ArgumentOutOfRangeException("numberOfElements");
            }

            // The destination is updated in place, element by element, adding the source values.
            for (uint i = 0; i < numberOfElements; ++i)
                this[(int)(i + firstElementDestination)] += source[(int)(i + firstElementSource)];
        }

        /// <summary>Converts an arary of <see cref="System.Numerics.Complex"/> to a <see cref="ComplexVector"/>.</summary>
        /// <param name="array">The array.</param>
        public static implicit operator ComplexVector(Complex[] array)
        {
            // The array is passed straight to the base constructor.
            return new ComplexVector(array);
        }

        /// <summary>
        /// Performs an AND operation between two <see cref="ComplexVector"/>s.
        /// </summary>
        /// <param name="vector1">The left hand side operand.</param>
        /// <param name="vector2">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is the AND of the real parts of the corresponding elements in 
        /// <paramref name="vector1"/> and <paramref name="vector2"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more
        /// arguments are null.</exception>
        /// <exception cref="System.ArithmeticException">Thrown when both vectors 
        /// do not have the same dimensions.</exception>
        public static ComplexVector operator &(ComplexVector vector1, ComplexVector vector2)
        {
            // Both operands must be non-null and of equal length.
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
                throw new ArithmeticException(
                    "Cannot add two vectors of different length.");
            }

            // Each real part is truncated toward zero to int before the bitwise AND; imaginary
            // parts are ignored and the result has zero imaginary part. Example: 6.9 and 3.2
            // become 6 & 3 = 2.
            var result = new ComplexVector(vector1.Length);
            for (var i = 0; i < vector1.Length; ++i)
                result[i] = (int)vector1[i].Real & (int)vector2[i].Real;

            return result;
        }

        /// <summary>
        /// Perfors the AND operation between a vector and a value.
        /// </summary>
        /// <param name="vector1">The left hand side operand.</param>
        /// <param name="value">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is the AND of the real part of the corresponding
        /// element in <paramref name="vector1"/> and the value.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more 
        /// arguments are null.</exception>
        public static ComplexVector operator &(ComplexVector vector1, double value)
        {
            // The double is truncated toward zero to int first, so 5.7 masks with 5.
            return vector1 & (int)value;
        }

        /// <summary>
        /// Perfors the AND operation between a vector and a value.
        /// </summary>
        /// <param name="vector1">The left hand side operand.</param>
        /// <param name="value">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is the AND of the real part of the corresponding
        /// element in <paramref name="vector1"/> and the value.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more 
        /// arguments are null.</exception>
        public static ComplexVector operator &(ComplexVector vector1, int value)
        {
            if (ReferenceEquals(vector1, null))
            {
                throw new ArgumentNullException("vector1");
            }

            // Only real parts are masked, after truncation to int; imaginary parts become zero.
            var result = new ComplexVector(vector1.Length);
            for (var i = 0; i < vector1.Length; ++i)
                result[i] = (int)vector1[i].Real & value;

            return result;
        }

        /// <summary>
        /// Adds two <see cref="ComplexVector"/>s.
        /// </summary>
        /// <param name="vector1">The left hand side operand.</param>
        /// <param name="vector2">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is the sum of the corresponding elements 
        /// in <paramref name="vector1"/> and <paramref name="vector2"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more
        /// arguments are null.</exception>
        /// <exception cref="System.ArithmeticException">Thrown when both vectors 
        /// do not have the same dimensions.</exception>
        public static ComplexVector operator +(ComplexVector vector1, ComplexVector vector2)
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
                throw new ArithmeticException(
                    "Cannot add two vectors of different length.");
            }

            // A fresh array holds the sums, so neither operand is modified.
            var result = new Complex[vector1.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = vector1[i] + vector2[i];
            }

            return new ComplexVector(result);
        }

        /// <summary>
        /// Adds a value to a vector.
        /// </summary>
        /// <param name="vector">The left hand side operand.</param>
        /// <param name="value">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is the sum of the corresponding element in 
        /// <paramref name="vector"/> and <paramref name="value"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more 
        /// arguments are null.</exception>
        public static ComplexVector operator +(ComplexVector vector, Complex value)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            var result = new Complex[vector.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = vector[i] + value;
            }

            return new ComplexVector(result);
        }

        /// <summary>
        /// Adds a value to a vector.
        /// </summary>
        /// <param name="vector">The left hand side operand.</param>
        /// <param name="value">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is the sum of the corresponding element in 
        /// <paramref name="vector"/> and <paramref name="value"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more 
        /// arguments are null.</exception>
        public static ComplexVector operator +(ComplexVector vector, double value)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            var result = new Complex[vector.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = vector[i] + value;
            }

            return new ComplexVector(result);
        }

        /// <summary>
        /// Adds a value to a vector.
        /// </summary>
        /// <param name="value">The left hand side operand.</param>
        /// <param name="vector">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is the sum of the corresponding element in 
        /// <paramref name="vector"/> and <paramref name="value"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more 
        /// arguments are null.</exception>
        public static ComplexVector operator +(Complex value, ComplexVector vector)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            var result = new Complex[vector.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = value + vector[i];
            }

            return new ComplexVector(result);
        }

        /// <summary>
        /// Adds a value to a vector.
        /// </summary>
        /// <param name="value">The left hand side operand.</param>
        /// <param name="vector">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is the sum of the corresponding element in 
        /// <paramref name="vector"/> and <paramref name="value"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more 
        /// arguments are null.</exception>
        public static ComplexVector operator +(double value, ComplexVector vector)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            // Addition commutes, so this reuses the vector-first overload.
            return vector + value;
        }

        /// <summary>
        /// Subtracts two <see cref="ComplexVector"/>s.
        /// </summary>
        /// <param name="vector1">The left hand side operand.</param>
        /// <param name="vector2">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is the difference of the corresponding elements 
        /// in <paramref name="vector1"/> and <paramref name="vector2"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more
        /// arguments are null.</exception>
        /// <exception cref="System.ArithmeticException">Thrown when both vectors 
        /// do not have the same dimensions.</exception>
        public static ComplexVector operator -(ComplexVector vector1, ComplexVector vector2)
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
                throw new ArithmeticException(
                    "Cannot add two vectors of different length.");
            }

            var result = new Complex[vector1.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = vector1[i] - vector2[i];
            }

            return new ComplexVector(result);
        }

        /// <summary>
        /// Subtracts a value from a vector.
        /// </summary>
        /// <param name="vector">The left hand side operand.</param>
        /// <param name="value">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is the corresponding element in 
        /// <paramref name="vector"/> subtracted by <paramref name="value"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more 
        /// arguments are null.</exception>
        public static ComplexVector operator -(ComplexVector vector, Complex value)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            var result = new Complex[vector.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = vector[i] - value;
            }

            return new ComplexVector(result);
        }

        /// <summary>
        /// Subtracts a value from a vector.
        /// </summary>
        /// <param name="vector">The left hand side operand.</param>
        /// <param name="value">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is the corresponding element in 
        /// <paramref name="vector"/> subtracted by <paramref name="value"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more 
        /// arguments are null.</exception>
        public static ComplexVector operator -(ComplexVector vector, double value)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            var result = new Complex[vector.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = vector[i] - value;
            }

            return new ComplexVector(result);
        }

        /// <summary>
        /// Subtracts a vector from a value.
        /// </summary>
        /// <param name="value">The left hand side operand.</param>
        /// <param name="vector">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is <paramref name="value"/> minus the
        /// corresponding element in <paramref name="vector"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more 
        /// arguments are null.</exception>
        public static ComplexVector operator -(Complex value, ComplexVector vector)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            var result = new Complex[vector.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = value - vector[i];
            }

            return new ComplexVector(result);
        }

        /// <summary>
        /// Subtracts a vector from a value.
        /// </summary>
        /// <param name="value">The left hand side operand.</param>
        /// <param name="vector">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is <paramref name="value"/> minus the
        /// corresponding element in <paramref name="vector"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more 
        /// arguments are null.</exception>
        public static ComplexVector operator -(double value, ComplexVector vector)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            var result = new Complex[vector.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = value - vector[i];
            }

            return new ComplexVector(result);
        }

        /// <summary>
        /// Multiplies two <see cref="ComplexVector"/>s.
        /// </summary>
        /// <param name="vector1">The left hand side operand.</param>
        /// <param name="vector2">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is the product of the corresponding elements 
        /// in <paramref name="vector1"/> and <paramref name="vector2"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more
        /// arguments are null.</exception>
        /// <exception cref="System.ArithmeticException">Thrown when both vectors 
        /// do not have the same dimensions.</exception>
        public static ComplexVector operator *(ComplexVector vector1, ComplexVector vector2)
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
                throw new ArithmeticException(
                    "Cannot multiply two vectors of different length.");
            }

            var result = new Complex[vector1.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = vector1[i] * vector2[i];
            }

            return new ComplexVector(result);
        }

        /// <summary>
        /// Multiplies a vector with a value.
        /// </summary>
        /// <param name="vector">The left hand side operand.</param>
        /// <param name="value">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is the corresponding element in 
        /// <paramref name="vector"/> multiplied by <paramref name="value"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more 
        /// arguments are null.</exception>
        public static ComplexVector operator *(ComplexVector vector, Complex value)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            var result = new Complex[vector.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = vector[i] * value;
            }

            return new ComplexVector(result);
        }

        /// <summary>
        /// Multiplys a vector with a value.
        /// </summary>
        /// <param name="vector">The left hand side operand.</param>
        /// <param name="value">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is the corresponding element 
        /// in <paramref name="vector"/> multiplied by <paramref name="value"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more 
        /// arguments are null.</exception>
        public static ComplexVector operator *(ComplexVector vector, double value)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            var result = new Complex[vector.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = vector[i] * value;
            }

            return new ComplexVector(result);
        }

        /// <summary>
        /// Multiplys a vector with a value.
        /// </summary>
        /// <param name="value">The left hand side operand.</param>
        /// <param name="vector">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is the corresponding element 
        /// in <paramref name="vector"/> multiplied by <paramref name="value"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more 
        /// arguments are null.</exception>
        public static ComplexVector operator *(Complex value, ComplexVector vector)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            // Complex multiplication commutes, so the vector-first overload is reused.
            return vector * value;
        }

        /// <summary>
        /// Multiplys a vector with a value.
        /// </summary>
        /// <param name="value">The left hand side operand.</param>
        /// <param name="vector">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is the corresponding element 
        /// in <paramref name="vector"/> multiplied by <paramref name="value"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more 
        /// arguments are null.</exception>
        public static ComplexVector operator *(double value, ComplexVector vector)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            // Scaling by a double commutes, so the vector-first overload is reused.
            return vector * value;
        }

        /// <summary>
        /// Divids two <see cref="ComplexVector"/>s.
        /// </summary>
        /// <param name="vector1">The left hand side operand.</param>
        /// <param name="vector2">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is the division of the corresponding 
        /// elements in <paramref name="vector1"/> by <paramref name="vector2"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more
        /// arguments are null.</exception>
        /// <exception cref="System.ArithmeticException">Thrown when both vectors 
        /// do not have the same dimensions.</exception>
        public static ComplexVector operator /(ComplexVector vector1, ComplexVector vector2)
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
                throw new ArithmeticException(
                    "Cannot add two vectors of different length.");
            }

            var result = new Complex[vector1.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                // Division by a zero element follows System.Numerics.Complex rules and throws
                // nothing.
                result[i] = vector1[i] / vector2[i];
            }

            return new ComplexVector(result);
        }

        /// <summary>
        /// Divides a vector by value.
        /// </summary>
        /// <param name="vector">The left hand side operand.</param>
        /// <param name="value">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is the corresponding element 
        /// in <paramref name="vector"/> divided by <paramref name="value"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more 
        /// arguments are null.</exception>
        public static ComplexVector operator /(ComplexVector vector, Complex value)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            var result = new Complex[vector.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = vector[i] / value;
            }

            return new ComplexVector(result);
        }

        /// <summary>
        /// Divides a vector by value.
        /// </summary>
        /// <param name="vector">The left hand side operand.</param>
        /// <param name="value">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is the corresponding element 
        /// in <paramref name="vector"/> divided by <paramref name="value"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more 
        /// arguments are null.</exception>
        public static ComplexVector operator /(ComplexVector vector, double value)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            var result = new Complex[vector.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = vector[i] / value;
            }

            return new ComplexVector(result);
        }

        /// <summary>
        /// Divides a value by a vector.
        /// </summary>
        /// <param name="value">The left hand side operand.</param>
        /// <param name="vector">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is <paramref name="value"/> divided by the
        /// corresponding element in <paramref name="vector"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more 
        /// arguments are null.</exception>
        public static ComplexVector operator /(Complex value, ComplexVector vector)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            var result = new Complex[vector.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                // Each result is value divided by the element, the reverse of the vector-first
                // overload.
                result[i] = value / vector[i];
            }

            return new ComplexVector(result);
        }

        /// <summary>
        /// Divides a value by a vector.
        /// </summary>
        /// <param name="value">The left hand side operand.</param>
        /// <param name="vector">The right hand side operand.</param>
        /// <returns>
        /// A <see cref="ComplexVector"/> where each element is <paramref name="value"/> divided by the
        /// corresponding element in <paramref name="vector"/>.
        /// </returns>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more 
        /// arguments are null.</exception>
        public static ComplexVector operator /(double value, ComplexVector vector)
        {
            if (ReferenceEquals(vector, null))
            {
                throw new ArgumentNullException("vector");
            }

            var result = new Complex[vector.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = value / vector[i];
            }

            return new ComplexVector(result);
        }

        /// <summary>Performs an implicit conversion from a <see cref="DoubleVector"/> to a <see cref="ComplexVector"/>.</summary>
        /// <param name="doubleVector">The double vector.</param>
        /// <returns>The result of the conversion.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="doubleVector"/> is <see langword="null"/>.</exception>
        public static implicit operator ComplexVector(DoubleVector doubleVector)
        {
            if (ReferenceEquals(doubleVector, null))
            {
                throw new ArgumentNullException("doubleVector");
            }

            var result = new Complex[doubleVector.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                // Each real value becomes a complex with zero imaginary part.
                result[i] = new Complex(doubleVector[i], 0.0);
            }

            return (ComplexVector)result;
        }

        /// <summary>Performs an explicit conversion from a <see cref="System.Double"/> array to a <see cref="ComplexVector"/>.</summary>
        /// <param name="doubleArray">The double array.</param>
        /// <returns>The result of the conversion.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="doubleArray"/> is <see langword="null"/>.</exception>
        public static explicit operator ComplexVector(double[] doubleArray)
        {
            if (ReferenceEquals(doubleArray, null))
            {
                throw new ArgumentNullException("doubleArray");
            }

            var result = new Complex[doubleArray.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = new Complex(doubleArray[i], 0.0);
            }

            return (ComplexVector)result;
        }

        /// <summary>Performs an explicit conversion from a <see cref="ComplexVector"/> to a <see cref="DoubleVector"/>.</summary>
        /// <param name="complexVector">The complex vector.</param>
        /// <returns>The result of the conversion.</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="complexVector"/> is <see langword="null" />.</exception>
        public static explicit operator DoubleVector(ComplexVector complexVector)
        {
            if (ReferenceEquals(complexVector, null))
            {
                throw new ArgumentNullException("complexVector");
            }

            var result = new double[complexVector.Length];
            for (var i = 0; i < result.Length; ++i)
            {
                // Only real parts are kept; imaginary parts are dropped.
                result[i] = complexVector[i].Real;
            }

            return (DoubleVector)result;
        }

        /// <summary>Implements the operator ==.</summary>
        /// <param name="lhs">The left hand side operand.</param>
        /// <param name="rhs">The right hand side operand.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(ComplexVector lhs, ComplexVector rhs)
        {
            // A null on one side only gives false; two nulls compare as equal.
            if (ReferenceEquals(lhs, null))
            {
                return ReferenceEquals(rhs, null);
            }

            if (ReferenceEquals(rhs, null))
            {
                return false;
            }

            if (lhs.Length != rhs.Length)
            {
                return false;
            }

            for (var i = 0; i < lhs.Length; ++i)
            {
                if (lhs[i] != rhs[i])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>Implements the operator !=.</summary>
        /// <param name="lhs">The left hand side operand.</param>
        /// <param name="rhs">The right hand side operand.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(ComplexVector lhs, ComplexVector rhs)
        {
            // Like ==, this answers for null operands, so != is always the negation of ==.
            if (ReferenceEquals(lhs, null))
            {
                return !ReferenceEquals(rhs, null);
            }

            if (ReferenceEquals(rhs, null))
            {
                return true;
            }

            if (lhs.Length != rhs.Length)
            {
                return true;
            }

            for (var i = 0; i < lhs.Length; ++i)
            {
                if (lhs[i] != rhs[i])
                {
                    return true;
                }
            }

            return false;
        }

        /// <inheritdoc />
        public override Vector<Complex> Clone()
        {
            // Elements are copied into a new array, so the clone does not share storage with this
            // vector.
            var result = new Complex[Length];
            for (var i = 0; i < result.Length; ++i)
            {
                result[i] = this[i];
            }

            return (ComplexVector)result;
        }
    }
}
