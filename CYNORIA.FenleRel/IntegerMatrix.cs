using System;

namespace CYNORIA.FenleRel
{
    /// <summary>
    /// This is the matrix type that holds any number of elements.
    /// </summary>
    public sealed class IntegerMatrix : Matrix<int>
    {
        /// <summary>
        /// Constructs a <see cref="IntegerMatrix"/> of the specified height (rows) and width (columns).
        /// </summary>
        /// <param name="height">Specifies the matrix height, or number of rows.</param>
        /// <param name="width">Specifies the matrix width, or number of columns.</param>
        public IntegerMatrix(int height, int width)
            : base(Allocate(height, width))
        {
        }

        /// <summary>
        /// Wraps the given jagged array directly and does not copy it.
        /// </summary>
        private IntegerMatrix(int[][] matrix)
            : base(matrix) 
        { 
        }

        /// <summary>
        /// Determines casting to an IntegerMatrix from a jagged int array.
        /// </summary>
        /// <param name="matrix">The jagged int array to convert to a matrix.</param>
        /// <returns>The IntegerMatrix if the cast is successful.</returns>
        public static implicit operator IntegerMatrix(int[][] matrix)
        {
            // The matrix keeps a reference to the caller's array, so later changes to that array
            // show through.
            return new IntegerMatrix(matrix);
        }

        /// <summary>
        /// Adds a value to each element of the matrix.
        /// </summary>
        /// <param name="matrix">The <see cref="IntegerMatrix"/> to operate on.</param>
        /// <param name="value">The value to add to the matrix.</param>
        /// <returns>The resulting <see cref="IntegerMatrix"/>.</returns>
        public static IntegerMatrix operator +(IntegerMatrix matrix, int value)
        {
            // Each operator allocates a new result, so the operands are left unchanged.
            int[][] result = Allocate(matrix.RowCount, matrix.ColumnCount);

            for (int row = 0; row < matrix.RowCount; row++)
            {
                for (int column = 0; column < matrix.ColumnCount; column++)
                {
                    // int addition is unchecked by default and wraps on overflow.
                    result[row][column] = matrix[row, column] + value;
                }
            }

            return new IntegerMatrix(result);
        }

        /// <summary>
        /// Adds a value to each element of the matrix.
        /// </summary>
        /// <param name="value">The value to add to the matrix.</param>
        /// <param name="matrix">The <see cref="IntegerMatrix"/> to operate on.</param>
        /// <returns>The resulting <see cref="IntegerMatrix"/>.</returns>
        public static IntegerMatrix operator +(int value, IntegerMatrix matrix)
        {
            return matrix + value;
        }

        /// <summary>
        /// Adds two matrices of equal dimensions elementwise.
        /// </summary>
        /// <param name="matrix1">The first <see cref="IntegerMatrix"/> to operate on.</param>
        /// <param name="matrix2">The second <see cref="IntegerMatrix"/> to operate on.</param>
        /// <returns>The resulting <see cref="IntegerMatrix"/>.</returns>
        public static IntegerMatrix operator +(IntegerMatrix matrix1, IntegerMatrix matrix2)
        {
            // The dimensions must match exactly; the check throws InvalidOperationException, not
            // ArgumentException.
            if ((matrix1.ColumnCount != matrix2.ColumnCount) || (matrix1.RowCount != matrix2.RowCount))
            {
                throw new InvalidOperationException("Both matrices must have the same dimensions.");
            }

            int[][] result = Allocate(matrix1.RowCount, matrix1.ColumnCount);

            for (int row = 0; row < matrix1.RowCount; row++)
            {
                for (int column = 0; column < matrix1.ColumnCount; column++)
                {
                    result[row][column] = matrix1[row, column] + matrix2[row, column];
                }
            }

            return new IntegerMatrix(result);
        }

        /// <summary>
        /// Subtracts a value from each element of the matrix.
        /// </summary>
        /// <param name="matrix">The <see cref="IntegerMatrix"/> to operate on.</param>
        /// <param name="value">The value to subtract from the matrix.</param>
        /// <returns>The resulting <see cref="IntegerMatrix"/>.</returns>
        public static IntegerMatrix operator -(IntegerMatrix matrix, int value)
        {
            int[][] result = Allocate(matrix.RowCount, matrix.ColumnCount);

            for (int row = 0; row < matrix.RowCount; row++)
            {
                for (int column = 0; column < matrix.ColumnCount; column++)
                {
                    result[row][column] = matrix[row, column] - value;
                }
            }

            return new IntegerMatrix(result);
        }

        /// <summary>
        /// Subtracts each element in the matrix from the value.
        /// </summary>
        /// <param name="value">The value to subtract from the matrix.</param>
        /// <param name="matrix">The <see cref="IntegerMatrix"/> to operate on.</param>
        /// <returns>The resulting <see cref="IntegerMatrix"/>.</returns>
        public static IntegerMatrix operator -(int value, IntegerMatrix matrix)
        {
            int[][] result = Allocate(matrix.RowCount, matrix.ColumnCount);

            for (int row = 0; row < matrix.RowCount; row++)
            {
                for (int column = 0; column < matrix.ColumnCount; column++)
                {
                    result[row][column] = value - matrix[row, column];
                }
            }

            return new IntegerMatrix(result);
        }

        /// <summary>
        /// Subtracts two matrices of equal dimensions elementwise.
        /// </summary>
        /// <param name="matrix1">The first <see cref="IntegerMatrix"/> to operate on.</param>
        /// <param name="matrix2">The second <see cref="IntegerMatrix"/> to operate on.</param>
        /// <returns>The resulting <see cref="IntegerMatrix"/>.</returns>
        public static IntegerMatrix operator -(IntegerMatrix matrix1, IntegerMatrix matrix2)
        {
            if ((matrix1.ColumnCount != matrix2.ColumnCount) || (matrix1.RowCount != matrix2.RowCount))
            {
                throw new InvalidOperationException("Both matrices must have the same dimensions.");
            }

            int[][] result = Allocate(matrix1.RowCount, matrix1.ColumnCount);

            for (int row = 0; row < matrix1.RowCount; row++)
            {
                for (int column = 0; column < matrix1.ColumnCount; column++)
                {
                    result[row][column] = matrix1[row, column] - matrix2[row, column];
                }
            }

            return new IntegerMatrix(result);
        }

        /// <summary>
        /// Multiplies each element in the <see cref="IntegerMatrix"/> with the specified value.
        /// </summary>
        /// <param name="matrix">The <see cref="IntegerMatrix"/> to operate on.</param>
        /// <param name="value">The value to multiply each element in the matrix.</param>
        /// <returns>The resulting <see cref="IntegerMatrix"/>.</returns>
        public static IntegerMatrix operator *(IntegerMatrix matrix, int value)
        {
            int[][] result = Allocate(matrix.RowCount, matrix.ColumnCount);

            for (int row = 0; row < matrix.RowCount; row++)
            {
                for (int column = 0; column < matrix.ColumnCount; column++)
                {
                    result[row][column] = matrix[row, column] * value;
                }
            }

            return new IntegerMatrix(result);
        }

        /// <summary>
        /// Multiplies each element in the <see cref="IntegerMatrix"/> with the specified value.
        /// </summary>
        /// <param name="value">The value to multiply each element in the matrix.</param>
        /// <param name="matrix">The <see cref="IntegerMatrix"/> to operate on.</param>
        /// <returns>The resulting <see cref="IntegerMatrix"/>.</returns>
        public static IntegerMatrix operator *(int value, IntegerMatrix matrix)
        {
            return matrix * value;
        }

        /// <summary>
        /// Divides each element in the <see cref="IntegerMatrix"/> by the specified value.
        /// </summary>
        /// <param name="matrix">The <see cref="IntegerMatrix"/> to operate on.</param>
        /// <param name="value">The value to divide each element in the matrix.</param>
        /// <returns>The resulting <see cref="IntegerMatrix"/>.</returns>
        public static IntegerMatrix operator /(IntegerMatrix matrix, int value)
        {
            int[][] result = Allocate(matrix.RowCount, matrix.ColumnCount);

            for (int row = 0; row < matrix.RowCount; row++)
            {
                for (int column = 0; column < matrix.ColumnCount; column++)
                {
                    // Integer division truncates toward zero, and a zero value throws
                    // DivideByZeroException.
                    result[row][column] = matrix[row, column] / value;
                }
            }

            return new IntegerMatrix(result);
        }

        /// <summary>
        /// Divides the specified value by each element in the <see cref="IntegerMatrix"/>.
        /// </summary>
        /// <param name="value">The value to divide into.</param>
        /// <param name="matrix">The <see cref="IntegerMatrix"/> to operate on.</param>
        /// <returns>The resulting <see cref="IntegerMatrix"/>.</returns>
        public static IntegerMatrix operator /(int value, IntegerMatrix matrix)
        {
            int[][] result = Allocate(matrix.RowCount, matrix.ColumnCount);

            for (int row = 0; row < matrix.RowCount; row++)
            {
                for (int column = 0; column < matrix.ColumnCount; column++)
                {
                    // Any zero element throws DivideByZeroException.
                    result[row][column] = value / matrix[row, column];
                }
            }

            return new IntegerMatrix(result);
        }

        /// <summary>
        /// Clones the matrix.
        /// </summary>
        /// <returns>The cloned matrix.</returns>
        public override Matrix<int> Clone()
        {
            // The elements are copied into new storage, so the clone is independent of this matrix.
            int[][] result = Allocate(RowCount, ColumnCount);

            for (int row = 0; row < RowCount; row++)
            {
                for (int column = 0; column < ColumnCount; column++)
                {
                    result[row][column] = this[row, column];
                }
            }

            return new IntegerMatrix(result);
        }
    }
}
