using System;

namespace CYNORIA.FenleRel
{
    /// <summary>
    ///   Represents matrices of unsigned 32-bit integers (<see cref="uint"/>).
    /// </summary>
    /// 
    /// <example>
    ///   <code>
    ///   // Create a new 2x3 matrix of integers
    ///   UnsignedIntegerMatrix matrix = new UnsignedIntegerMatrix(2, 3);
    ///   // Fill with values 1 and 2
    ///   matrix[0, 0] = 1;
    ///   matrix[0, 1] = 1;
    ///   matrix[0, 2] = 1;
    ///   matrix[1, 0] = 2;
    ///   matrix[1, 1] = 2;
    ///   matrix[1, 2] = 2;
    ///   // Multiply by 2
    ///   matrix *= 2;
    ///   </code>
    /// </example>
    /// 
    public sealed class UnsignedIntegerMatrix : Matrix<uint>
    {

        #region Constructors
        /// <summary>
        ///   Initializes a new instance of the <see cref="UnsignedIntegerMatrix"/> class.
        /// </summary>
        /// 
        /// <param name="height">The rows (<see cref="Matrix{TValue}.RowCount"/>) of the new instance.</param>
        /// <param name="width">The columns (<see cref="Matrix{TValue}.ColumnCount"/>) of the new instance.</param>
        /// 
        public UnsignedIntegerMatrix(Int32 height, Int32 width)
            : base(Matrix<uint>.Allocate(height, width))
        {
        }


        /// <summary>
        ///   Initializes a new instance of the <see cref="UnsignedIntegerMatrix"/> class with a given pre allocated matrix data.
        /// </summary>
        /// 
        /// <param name="matrix">The matrix values.</param>
        /// 
        private UnsignedIntegerMatrix(UInt32[][] matrix)
            : base(matrix)
        {
        }
        #endregion

        #region Operators

        /// <summary>
        ///   Implicit cast operation from <see cref="UnsignedIntegerMatrix"/> to a .NET 32-bit unsigned integer two dimensional array with same length.
        /// </summary>
        /// 
        /// <param name="matrix">The matrix to perform the cast.</param>
        /// 
        public static implicit operator UnsignedIntegerMatrix(UInt32[][] matrix)
        {
            // The jagged array is wrapped as given, not copied, so later writes to it show through
            // this matrix and the reverse.
            return new UnsignedIntegerMatrix(matrix);
        }

        /// <summary>
        ///   Operator + (addition) between a <see cref="UnsignedIntegerMatrix"/> and an 32-bit unsigned integer value.
        /// </summary>
        /// 
        /// <param name="matrix">The matrix on the left side of the operator.</param>
        /// <param name="value">The 32-bit int value on the right side of the operator.</param>
        /// 
        /// <returns>A result of addition between each element on the <see cref="Matrix{TValue}"/> and the specified value.</returns>
        /// 
        public static UnsignedIntegerMatrix operator +(UnsignedIntegerMatrix matrix, UInt32 value)
        {
            // Each operator builds a fresh result array, so the operands are never modified and
            // the result shares no storage with them.
            UInt32[][] result = Matrix<uint>.Allocate(matrix.RowCount, matrix.ColumnCount);
            for (Int32 row = 0; row < matrix.RowCount; ++row)
            {
                for (Int32 column = 0; column < matrix.ColumnCount; ++column)
                {
                    // Unsigned addition here is unchecked by default, so a sum past
                    // UInt32.MaxValue wraps around: 4294967295 + 2 gives 1. The cast does not
                    // change the value.
                    result[row][column] = (UInt32)(matrix[row, column] + value);
                }
            }
            return new UnsignedIntegerMatrix(result);
        }

        /// <summary>
        ///   Operator + (addition) between a 32-bit unsigned integer value and a <see cref="UnsignedIntegerMatrix"/>.
        /// </summary>
        /// 
        /// <param name="value">The 32-bit int value on the left side of the operator.</param>
        /// <param name="matrix">The matrix on the right side of the operator.</param>
        /// 
        /// <returns>A result of addition between each element on the <see cref="Matrix{TValue}"/> and the specified value.</returns>
        /// 
        public static UnsignedIntegerMatrix operator +(UInt32 value, UnsignedIntegerMatrix matrix)
        {
            // Addition is commutative, so the left-scalar form just reuses the right-scalar form.
            return matrix + value;
        }

        /// <summary>
        ///   Operator + (addition) between a two <see cref="UnsignedIntegerMatrix"/>'s.
        /// </summary>
        /// 
        /// <param name="matrix1">The matrix on the left side of the operator.</param>
        /// <param name="matrix2">The matrix on the right side of the operator.</param>
        /// 
        /// <returns>Returns a new <see cref="UnsignedIntegerMatrix"/> representing the sum between the two matrices.</returns>
        /// <exception cref="System.InvalidOperationException">Both colume count and row count of <paramref name="matrix1"/> and
        /// <paramref name="matrix2"/> must match</exception>
        /// 
        public static UnsignedIntegerMatrix operator +(UnsignedIntegerMatrix matrix1, UnsignedIntegerMatrix matrix2)
        {
            // Only an exact match of both row and column counts is accepted; no broadcasting of a
            // single row or column is done.
            if (matrix1.ColumnCount != matrix2.ColumnCount || matrix1.RowCount != matrix2.RowCount)
            {
                throw new InvalidOperationException("Both matrices must have the same dimensions.");
            }

            UInt32[][] result = Matrix<uint>.Allocate(matrix1.RowCount, matrix1.ColumnCount);
            for (Int32 row = 0; row < matrix1.RowCount; ++row)
            {
                for (Int32 column = 0; column < matrix1.ColumnCount; ++column)
                {
                    // Element sums wrap modulo 2^32 on overflow in the same way as the scalar
                    // form.
                    result[row][column] = matrix1[row, column] + matrix2[row, column];
                }
            }
            return new UnsignedIntegerMatrix(result);
        }

        /// <summary>
        ///   Operator - (subtraction) between a <see cref="UnsignedIntegerMatrix"/> and an 32-bit unsigned integer value.
        /// </summary>
        /// 
        /// <param name="matrix">The matrix on the left side of the operator.</param>
        /// <param name="value">The 32-bit int value on the right side of the operator.</param>
        /// 
        /// <returns>A result of subtraction between each element on the <see cref="Matrix{TValue}"/> and the specified value.</returns>
        /// 
        public static UnsignedIntegerMatrix operator -(UnsignedIntegerMatrix matrix, UInt32 value)
        {
            UInt32[][] result = Matrix<uint>.Allocate(matrix.RowCount, matrix.ColumnCount);
            for (Int32 row = 0; row < matrix.RowCount; ++row)
            {
                for (Int32 column = 0; column < matrix.ColumnCount; ++column)
                {
                    // Subtracting more than the element wraps around instead of going negative: 3
                    // - 5 gives 4294967294.
                    result[row][column] = matrix[row, column] - value;
                }
            }
            return new UnsignedIntegerMatrix(result);
        }

        /// <summary>
        ///   Operator - (subraction) between a 32-bit unsigned integer value  and a <see cref="UnsignedIntegerMatrix"/> .
        /// </summary>
        /// 
        /// <param name="value">The 32-bit integer int value on the left side of the operator.</param>
        /// <param name="matrix">The matrix on the right side of the operator.</param>
        /// 
        /// <returns>A result of subtraction between each element on the <see cref="Matrix{TValue}"/> and the specified value.</returns>
        /// 
        public static UnsignedIntegerMatrix operator -(UInt32 value, UnsignedIntegerMatrix matrix)
        {
            UInt32[][] result = Matrix<uint>.Allocate(matrix.RowCount, matrix.ColumnCount);
            for (Int32 row = 0; row < matrix.RowCount; ++row)
            {
                for (Int32 column = 0; column < matrix.ColumnCount; ++column)
                {
                    // Order matters here: each result is value minus element, not element minus
                    // value, so this cannot delegate to the matrix-minus-scalar form. 2 - 7 wraps
                    // to 4294967291.
                    result[row][column] = value - matrix[row, column];
                }
            }
            return new UnsignedIntegerMatrix(result);
        }

        /// <summary>
        ///   Operator - (subtraction) between a two <see cref="UnsignedIntegerMatrix"/>'s.
        /// </summary>
        /// 
        /// <param name="matrix1">The matrix on the left side of the operator.</param>
        /// <param name="matrix2">The matrix on the right side of the operator.</param>
        /// 
        /// <returns>Returns a new <see cref="UnsignedIntegerMatrix"/> representing the subtraction between the two matrices.</returns>
        /// <exception cref="System.InvalidOperationException">Both colume count and row count of <paramref name="matrix1"/> and
        /// <paramref name="matrix2"/> must match</exception>
        /// 
        public static UnsignedIntegerMatrix operator -(UnsignedIntegerMatrix matrix1, UnsignedIntegerMatrix matrix2)
        {
            if (matrix1.ColumnCount != matrix2.ColumnCount || matrix1.RowCount != matrix2.RowCount)
            {
                throw new InvalidOperationException("Both matrices must have the same dimensions.");
            }

            UInt32[][] result = Matrix<uint>.Allocate(matrix1.RowCount, matrix1.ColumnCount);
            for (Int32 row = 0; row < matrix1.RowCount; ++row)
            {
                for (Int32 column = 0; column < matrix1.ColumnCount; ++column)
                {
                    // An element of matrix2 larger than the one in matrix1 wraps around: 1 - 2
                    // gives 4294967295.
                    result[row][column] = matrix1[row, column] - matrix2[row, column];
                }
            }
            return new UnsignedIntegerMatrix(result);
        }

        /// <summary>
        ///   Operator * (multiplication) between a <see cref="UnsignedIntegerMatrix"/> and an 32-bit unsigned integer value.
        /// </summary>
        /// 
        /// <param name="matrix">The matrix on the left side of the operator.</param>
        /// <param name="value">The 32-bit int value on the right side of the operator.</param>
        /// 
        /// <returns>A result of multiplication between each element on the <see cref="Matrix{TValue}"/> and the specified value.</returns>
        /// 
        public static UnsignedIntegerMatrix operator *(UnsignedIntegerMatrix matrix, UInt32 value)
        {
            UInt32[][] result = Matrix<uint>.Allocate(matrix.RowCount, matrix.ColumnCount);
            for (Int32 row = 0; row < matrix.RowCount; ++row)
            {
                for (Int32 column = 0; column < matrix.ColumnCount; ++column)
                {
                    // Products past UInt32.MaxValue keep only their low 32 bits: 65536 * 65536
                    // gives 0.
                    result[row][column] = matrix[row, column] * value;
                }
            }
            return new UnsignedIntegerMatrix(result);
        }

        /// <summary>
        ///   Operator * (multiplication) between a 32-bit unsigned integer value and a <see cref="UnsignedIntegerMatrix"/>.
        /// </summary>
        /// 
        /// <param name="value">The 32-bit int value on the left side of the operator.</param>
        /// <param name="matrix">The matrix on the right side of the operator.</param>
        /// 
        /// <returns>A result of multiplication between each element on the <see cref="Matrix{TValue}"/> and the specified value.</returns>
        /// 
        public static UnsignedIntegerMatrix operator *(UInt32 value, UnsignedIntegerMatrix matrix)
        {
            // Multiplication is commutative, so the left-scalar form reuses the right-scalar form.
            return matrix * value;
        }

        /// <summary>
        ///   Operator / (division) between a <see cref="UnsignedIntegerMatrix"/> and an 32-bit integer value.
        /// </summary>
        /// 
        /// <param name="matrix">The matrix on the left side of the operator.</param>
        /// <param name="value">The 32-bit int value on the right side of the operator.</param>
        /// 
        /// <returns>A result of division between each element on the <see cref="Matrix{TValue}"/> and the specified value.</returns>
        /// 
        public static UnsignedIntegerMatrix operator /(UnsignedIntegerMatrix matrix, UInt32 value)
        {
            UInt32[][] result = Matrix<uint>.Allocate(matrix.RowCount, matrix.ColumnCount);
            for (Int32 row = 0; row < matrix.RowCount; ++row)
            {
                for (Int32 column = 0; column < matrix.ColumnCount; ++column)
                {
                    // Integer division truncates toward zero: 7 / 2 gives 3. A value of zero
                    // throws DivideByZeroException on the first element.
                    result[row][column] = matrix[row, column] / value;
                }
            }
            return new UnsignedIntegerMatrix(result);
        }

        /// <summary>
        ///   Operator / (division) between a 32-bit unsigned integer value and a <see cref="UnsignedIntegerMatrix"/>.
        /// </summary>
        /// 
        /// <param name="value">The 32-bit int value on the left side of the operator.</param>
        /// <param name="matrix">The matrix on the right side of the operator.</param>
        /// 
        /// <returns>A result of division between each element on the <see cref="Matrix{TValue}"/> and the specified value.</returns>
        /// 
        public static UnsignedIntegerMatrix operator /(UInt32 value, UnsignedIntegerMatrix matrix)
        {
            UInt32[][] result = Matrix<uint>.Allocate(matrix.RowCount, matrix.ColumnCount);
            for (Int32 row = 0; row < matrix.RowCount; ++row)
            {
                for (Int32 column = 0; column < matrix.ColumnCount; ++column)
                {
                    // Any zero element in the matrix throws DivideByZeroException; elements larger
                    // than value give 0.
                    result[row][column] = value / matrix[row, column];
                }
            }
            return new UnsignedIntegerMatrix(result);
        }
        #endregion

        #region Methods
        /// <summary>
        ///   Creates a new object that is a copy of the current instance.
        /// </summary>
        /// 
        /// <returns>A new object that is a copy of this instance.</returns>
        public override Matrix<uint> Clone()
        {
            // Each row is copied into a new array, so the clone shares no storage with this matrix.
            UInt32[][] result = new UInt32[RowCount][];
            for (Int32 row = 0; row < RowCount; ++row)
                result[row] = (UInt32[])Value[row].Clone();
            return new UnsignedIntegerMatrix(result);
        }
        #endregion Methods
    }
}
