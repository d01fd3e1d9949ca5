namespace CYNORIA.FenleRel
{
    using System;

    /// <summary>
    /// A class that represents a two-dimensional matrix.
    /// </summary>
    public sealed class DoubleMatrix : Matrix<double>
    {
        /// <summary>
        ///   The small epsilon value.
        /// </summary>
        private const double SmallEpsilon = 5e-324;
        /// <summary>
        ///   The epsilon approximation.
        /// </summary>
        private const double DiffEpsilon = 1E-05;

        /// <summary>
        /// Calculates the DOT product between <paramref name="matrix" /> and <paramref name="vector" />.
        /// </summary>
        /// <param name="matrix">
        ///   The matrix.
        /// </param>
        /// <param name="vector">
        ///   The vector.
        /// </param>
        /// <returns>
        ///   The DOT product of <paramref name="matrix" /> and <paramref name="vector" />.
        /// </returns>
        /// <exception cref="ArgumentNullException">
        ///   <paramref name="matrix" /> or <paramref name="vector" /> is <see langword="null" />.</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///   <paramref name="vector" /> length is invalid with respect to the number of columns in <paramref name="matrix" />.</exception>
        public static DoubleVector DotProduct(DoubleMatrix matrix, DoubleVector vector)
        {
            if (ReferenceEquals(matrix, null)) throw new ArgumentNullException("matrix");
            // Unlike the matrix check, this uses the == operator of the vector type.
            if (vector == null) throw new ArgumentNullException("vector");
            if (matrix.ColumnCount != vector.Length) throw new ArgumentOutOfRangeException("vector");

            // Each result element is the dot product of one row with the vector, so the length
            // equals RowCount.
            var result = new DoubleVector(matrix.RowCount);
            for (var i = 0; i < matrix.RowCount; ++i)
                result[i] = DoubleVector.DotProduct(matrix[i], vector);

            return result;
        }

        /// <summary>
        /// Returns a copy of one of the rows in this matrix.
        /// </summary>
        /// <param name="index">The row index.</param>
        public DoubleVector this[int index]
        {
            get
            {
                if (index < 0 || index >= this.RowCount)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                // The getter returns a copy, so writing to it does not change the matrix; use the
                // setter to store a row.
                var result = new DoubleVector(this.ColumnCount);
                for (var j = 0; j < this.ColumnCount; j++)
                {
                    result[j] = this[index, j];
                }

                return result;
            }

            set
            {
                if (index < 0 || index >= this.RowCount)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                // A replacement row must have exactly ColumnCount elements.
                if (value.Length != this.ColumnCount)
                {
                    throw new ArgumentException("value has an invalid length.");
                }

                for (var j = 0; j < this.ColumnCount; j++)
                {
                    this[index, j] = value[j];
                }
            }
        }
        /// <summary>
        /// Gets the maximum difference and the index between <paramref name="lhs" /> and <paramref name="rhs" />, a
        /// <see cref="DoubleMatrix" /> and another <see cref="DoubleMatrix" />, respectively.
        /// </summary>
        /// <param name="lhs">The left hand side operand.</param>
        /// <param name="rhs">The right hand side operand.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more
        /// arguments are null.</exception>
        /// <exception cref="System.ArgumentException">Thrown when the parameters are of
        /// different dimensions.</exception>
        /// <returns>The maximum difference and the index in a tuple.</returns>
        public static Tuple<double, int, int> MaxDifference(DoubleMatrix lhs, DoubleMatrix rhs)
        {
            if (ReferenceEquals(lhs, null))
            {
                throw new ArgumentNullException("lhs");
            }

            if (ReferenceEquals(rhs, null))
            {
                throw new ArgumentNullException("rhs");
            }

            if (lhs.RowCount != rhs.RowCount || lhs.ColumnCount != rhs.ColumnCount)
            {
                throw new ArgumentException("The dimensions of both matrices must be the same.");
            }

            // Row and column start at 0, matching the initial maximum taken from element (0, 0).
            var row = 0;
            var col = 0;
            // Element (0, 0) is read before the loop, so empty matrices throw here.
            double max = Math.Abs(lhs[0, 0] - rhs[0, 0]);

            for (var i = 0; i < lhs.RowCount; i++)
            {
                for (var j = 0; j < lhs.ColumnCount; j++)
                {
                    var diff = Math.Abs(lhs[i, j] - rhs[i, j]);
                    // Strict comparison keeps the first position on ties, scanning row by row.
                    if (diff > max)
                    {
                        max = diff;
                        row = i;
                        col = j;
                    }
                }
            }

            return new Tuple<double, int, int>(max, row, col);
        }
        /// <summary>
        /// Returns a copy of the transpose of this matrix.
        /// </summary>
        public DoubleMatrix TransposedMatrix
        {
            get
            {
                // Dimensions are swapped: an R by C matrix yields C by R.
                var result = new DoubleMatrix(ColumnCount, RowCount);
                for (var i = 0; i < RowCount; ++i)
                {
                    for (var j = 0; j < ColumnCount; ++j)
                        result[j, i] = this[i, j];
                }

                return result;
            }
        }

        /// <inheritdoc />
        protected bool Equals(DoubleMatrix other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            if (this.ColumnCount != other.ColumnCount || this.RowCount != other.RowCount)
            {
                return false;
            }

            for (var i = 0; i < this.RowCount; i++)
            {
                for (var j = 0; j < this.ColumnCount; j++)
                {
                    // Values count as equal within an absolute tolerance of 1E-05, so equality is
                    // not transitive.
                    if (Math.Abs(this[i, j] - other[i, j]) > DoubleMatrix.DiffEpsilon)
                    {
                        return false;
                    }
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

            if (obj.GetType() != this.GetType())
            {
                return false;
            }

            return this.Equals((DoubleMatrix)obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            // The hash depends only on the dimensions, since equality uses a tolerance on values.
            return (this.RowCount * 397) ^ this.ColumnCount;
        }



        /// <summary>Initializes a new instance of the <see cref="DoubleMatrix" /> class.</summary>
        /// <param name="height">The height.</param>
        /// <param name="width">The width.</param>
        public DoubleMatrix(int height, int width)
            : base(Allocate(height, width))
        {
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="DoubleMatrix" /> class.
        /// </summary>
        /// <param name="matrix">
        ///     A two dimensional array.
        /// </param>
        /// <exception cref="ArgumentNullException">
        ///     <paramref name="matrix" /> is <see langword="null" />.</exception>
        private DoubleMatrix(double[][] matrix)
            : base(matrix)
        {
        }

        /// <summary>Converts an array of <see cref="double"/> to a <see cref="DoubleMatrix"/>.</summary>
        /// <param name="matrix">The matrix.</param>
        public static implicit operator DoubleMatrix(double[][] matrix)
        {
            return new DoubleMatrix(matrix);
        }

        /// <summary>Implements the operator ==.</summary>
        /// <param name="matrix1">The left hand side operand.</param>
        /// <param name="matrix2">The right hand side operand.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator ==(DoubleMatrix matrix1, DoubleMatrix matrix2)
        {
            // A null on one side gives false; two nulls compare as equal.
            if (ReferenceEquals(matrix1, null) || ReferenceEquals(matrix2, null))
            {
                return ReferenceEquals(matrix1, matrix2);
            }

            if (matrix1.ColumnCount != matrix2.ColumnCount || matrix1.RowCount != matrix2.RowCount)
            {
                return false;
            }

            for (var i = 0; i < matrix1.RowCount; i++)
            {
                for (var j = 0; j < matrix1.ColumnCount; j++)
                {
                    // Uses the same 1E-05 tolerance as Equals.
                    if (Math.Abs(matrix1[i, j] - matrix2[i, j]) > DoubleMatrix.DiffEpsilon)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>Implements the operator !=.</summary>
        /// <param name="matrix1">The left hand side operand.</param>
        /// <param name="matrix2">The right hand side operand.</param>
        /// <returns>The result of the operator.</returns>
        public static bool operator !=(DoubleMatrix matrix1, DoubleMatrix matrix2)
        {
            // Kept as the exact negation of ==, including the null case.
            if (ReferenceEquals(matrix1, null) || ReferenceEquals(matrix2, null))
            {
                return !ReferenceEquals(matrix1, matrix2);
            }

            if (matrix1.ColumnCount != matrix2.ColumnCount || matrix1.RowCount != matrix2.RowCount)
            {
                return true;
            }

            for (var i = 0; i < matrix1.RowCount; i++)
            {
                for (var j = 0; j < matrix1.ColumnCount; j++)
                {
                    if (Math.Abs(matrix1[i, j] - matrix2[i, j]) > DoubleMatrix.DiffEpsilon)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        ///   Elementwise addition of a value to a matrix.
        /// </summary>
        /// <param name="matrix">
        /// The matrix.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The result of the elementwise addition.
        /// </returns>
        public static DoubleMatrix operator +(DoubleMatrix matrix, double value)
        {
            // Null is not checked, so a null matrix throws when RowCount is read.
            var result = new double[matrix.RowCount][];
            for (var i = 0; i < matrix.RowCount; i++)
            {
                result[i] = new double[matrix.ColumnCount];
                for (var j = 0; j < matrix.ColumnCount; j++)
                {
                    result[i][j] = matrix[i, j] + value;
                }
            }

            return new DoubleMatrix(result);
        }

        /// <summary>Implements the operator &amp;.</summary>
        /// <param name="matrix1">The matrix1.</param>
        /// <param name="matrix2">The matrix2.</param>
        public static DoubleMatrix operator &(DoubleMatrix matrix1, DoubleMatrix matrix2)
        {
            if (ReferenceEquals(matrix1, null))
            {
                throw new ArgumentNullException("matrix1");
            }

            if (ReferenceEquals(matrix2, null))
            {
                throw new ArgumentNullException("matrix2");
            }

            if (matrix1.RowCount != matrix2.RowCount || matrix1.ColumnCount != matrix2.ColumnCount)
            {
                throw new ArithmeticException(
                    "Cannot add two vectors of different length.");
            }

            DoubleMatrix result = new DoubleMatrix(matrix1.RowCount, matrix1.ColumnCount);
            for (var i = 0; i < matrix1.RowCount; ++i)
                for (var j = 0; j < matrix1.ColumnCount; ++j)
                    result[i, j] = (int)matrix1[i, j] & (int)matrix2[i, j];

            return result;
        }

        /// <summary>Implements the operator &amp;.</summary>
        /// <param name="matrix1">The matrix1.</param>
        /// <param name="value">The value.</param>
        public static DoubleMatrix operator &(DoubleMatrix matrix1, double value)
        {
            // The double is truncated toward zero to int before masking.
            return matrix1 & (int)value;
        }

        /// <summary>Implements the operator &amp;.</summary>
        /// <param name="matrix1">The matrix1.</param>
        /// <param name="value">The value.</param>
        public static DoubleMatrix operator &(DoubleMatrix matrix1, int value)
        {
            if (ReferenceEquals(matrix1, null))
            {
                throw new ArgumentNullException("matrix1");
            }

            DoubleMatrix result = new DoubleMatrix(matrix1.RowCount, matrix1.ColumnCount);
            for (var i = 0; i < matrix1.RowCount; ++i)
                for (var j = 0; j < matrix1.ColumnCount; ++j)
                    result[i, j] = (int)matrix1[i, j] & value;

            return result;
        }

        /// <summary>
        ///   Elementwise addition of a value to a matrix.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="matrix">
        /// The matrix.
        /// </param>
        /// <returns>
        /// The result of the elementwise addition.
        /// </returns>
        public static DoubleMatrix operator +(double value, DoubleMatrix matrix)
        {
            return matrix + value;
        }

        /// <summary>
        ///   Adds two matrices elementwise.
        /// </summary>
        /// <param name="matrix1">
        /// The matrix1.
        /// </param>
        /// <param name="matrix2">
        /// The matrix2.
        /// </param>
        /// <returns>
        /// The result of the addition.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// Either both <paramref name="matrix1" /> or <paramref name="matrix2" /> have different dimensions.
        /// </exception>
        public static DoubleMatrix operator +(DoubleMatrix matrix1, DoubleMatrix matrix2)
        {
            // Null operands are not checked and fail on the first property access.
            if (matrix1.ColumnCount != matrix2.ColumnCount || matrix1.RowCount != matrix2.RowCount)
            {
                throw new InvalidOperationException("Both matrices must have the same dimensions.");
            }

            var result = new double[matrix1.RowCount][];
            for (var i = 0; i < matrix1.RowCount; ++i)
            {
                result[i] = new double[matrix1.ColumnCount];
                for (var j = 0; j < matrix1.ColumnCount; ++j)
                {
                    result[i][j] = matrix1[i, j] + matrix2[i, j];
                }
            }

            return new DoubleMatrix(result);
        }

        /// <summary>
        ///   Elementwise subtraction of a value from a matrix.
        /// </summary>
        /// <param name="matrix">
        /// The matrix.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The result of the elementwise subtraction.
        /// </returns>
        public static DoubleMatrix operator -(DoubleMatrix matrix, double value)
        {
            var result = new double[matrix.RowCount][];
            for (var i = 0; i < matrix.RowCount; i++)
            {
                result[i] = new double[matrix.ColumnCount];
                for (var j = 0; j < matrix.ColumnCount; j++)
                {
                    result[i][j] = matrix[i, j] - value;
                }
            }

            return new DoubleMatrix(result);
        }

        /// <summary>
        ///   Elementwise subtraction of a matrix from a value.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="matrix">
        /// The matrix.
        /// </param>
        /// <returns>
        /// The result of the elementwise subtraction.
        /// </returns>
        public static DoubleMatrix operator -(double value, DoubleMatrix matrix)
        {
            var result = new double[matrix.RowCount][];
            for (var i = 0; i < matrix.RowCount; i++)
            {
                result[i] = new double[matrix.ColumnCount];
                for (var j = 0; j < matrix.ColumnCount; j++)
                {
                    result[i][j] = value - matrix[i, j];
                }
            }

            return new DoubleMatrix(result);
        }

        /// <summary>
        ///   Subtracts two matrices elementwise.
        /// </summary>
        /// <param name="matrix1">
        /// The matrix1.
        /// </param>
        /// <param name="matrix2">
        /// The matrix2.
        /// </param>
        /// <returns>
        /// The result of the subtraction.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// Either both <paramref name="matrix1" /> or <paramref name="matrix2" /> have different dimensions.
        /// </exception>
        public static DoubleMatrix operator -(DoubleMatrix matrix1, DoubleMatrix matrix2)
        {
            if (matrix1.ColumnCount != matrix2.ColumnCount || matrix1.RowCount != matrix2.RowCount)
            {
                throw new InvalidOperationException("Both matrices must have the same dimensions.");
            }

            var result = new double[matrix1.RowCount][];
            for (var i = 0; i < matrix1.RowCount; ++i)
            {
                result[i] = new double[matrix1.ColumnCount];
                for (var j = 0; j < matrix1.ColumnCount; ++j)
                {
                    result[i][j] = matrix1[i, j] - matrix2[i, j];
                }
            }

            return new DoubleMatrix(result);
        }

        /// <summary>
        ///   Elementwise multiplication of a matrix by a value.
        /// </summary>
        /// <param name="matrix">
        /// The matrix.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The result of the multiplication.
        /// </returns>
        public static DoubleMatrix operator *(DoubleMatrix matrix, double value)
        {
            var result = new double[matrix.RowCount][];
            for (var i = 0; i < matrix.RowCount; i++)
            {
                result[i] = new double[matrix.ColumnCount];
                for (var j = 0; j < matrix.ColumnCount; j++)
                {
                    result[i][j] = matrix[i, j] * value;
                }
            }

            return new DoubleMatrix(result);
        }

        /// <summary>
        ///   Elementwise multiplication of a matrix by a value.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="matrix">
        /// The matrix.
        /// </param>
        /// <returns>
        /// The result of the multiplication.
        /// </returns>
        public static DoubleMatrix operator *(double value, DoubleMatrix matrix)
        {
            return matrix * value;
        }

        /// <summary>
        /// Operator for vector*matrix multiplication
        /// </summary>
        /// <param name="vector">Vector on the left</param>
        /// <param name="matrix">Matrix on the right</param>
        /// <exception cref="ArgumentNullException">Thrown when either vector or matrix is null</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///   <paramref name="matrix" /> is not compatible with multiplication by <paramref name="vector" />.</exception>
        /// <returns>Matrix, where every row of matrix has been multiplied by every element of vector</returns>
        public static DoubleMatrix operator *(DoubleVector vector, DoubleMatrix matrix)
        {
            if (ReferenceEquals(vector, null)) throw new ArgumentNullException("vector");
            if (ReferenceEquals(matrix, null)) throw new ArgumentNullException("matrix");
            if (vector.Length != matrix.ColumnCount) throw new ArgumentOutOfRangeException("matrix");

            // This is not a matrix product: each row is combined with the vector through the
            // row-times-vector operator, and the shape stays RowCount by ColumnCount.
            var result = new DoubleMatrix(matrix.RowCount, matrix.ColumnCount);

            for (var i = 0; i < matrix.RowCount; ++i)
            {

                // Assigning through the row indexer copies the values into the result row.
                result[i] = vector * matrix[i];
            }
            return result;
        }

        /// <summary>
        /// Operator for matrix*vector multiplication
        /// </summary>
        /// <param name="vector">Vector on the right</param>
        /// <param name="matrix">Matrix on the left</param>
        /// <exception cref="ArgumentNullException">Thrown when either vector or matrix is null</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        ///   <paramref name="matrix" /> is not compatible with multiplication by <paramref name="vector" />.</exception>
        /// <returns>Matrix, where every row of matrix has been multiplied by every element of vector</returns>
        public static DoubleMatrix operator *(DoubleMatrix matrix, DoubleVector vector)
        {
            // Operand order does not matter; this reuses the vector-first overload.
            return vector * matrix;
        }
        /// <summary>
        ///   Elementwise division of a matrix by a value.
        /// </summary>
        /// <param name="matrix">
        /// The matrix.
        /// </param>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <returns>
        /// The result of the operation.
        /// </returns>
        public static DoubleMatrix operator /(DoubleMatrix matrix, double value)
        {
            var result = new double[matrix.RowCount][];
            for (var i = 0; i < matrix.RowCount; i++)
            {
                result[i] = new double[matrix.ColumnCount];
                for (var j = 0; j < matrix.ColumnCount; j++)
                {
                    result[i][j] = matrix[i, j] / value;
                }
            }

            return new DoubleMatrix(result);
        }

        /// <summary>
        ///   Elementwise division of a value by a matrix.
        /// </summary>
        /// <param name="value">
        /// The value.
        /// </param>
        /// <param name="matrix">
        /// The matrix.
        /// </param>
        /// <returns>
        /// The result of the operation.
        /// </returns>
        public static DoubleMatrix operator /(double value, DoubleMatrix matrix)
        {
            var result = new double[matrix.RowCount][];
            for (var i = 0; i < matrix.RowCount; i++)
            {
                result[i] = new double[matrix.ColumnCount];
                for (var j = 0; j < matrix.ColumnCount; j++)
                {
                    result[i][j] = value / matrix[i, j];
                }
            }

            return new DoubleMatrix(result);
        }

        /// <inheritdoc />
        public override Matrix<double> Clone()
        {
            // Each row is copied into a new array, so the clone shares no storage with this matrix.
            var result = new double[RowCount][];
            for (var i = 0; i < RowCount; i++)
            {
                result[i] = (double[])Value[i].Clone();
            }

            return new DoubleMatrix(result);
        }
    }
}
