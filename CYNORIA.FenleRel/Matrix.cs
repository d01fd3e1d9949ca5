/*
 * Wraps a jagged array as a row-major matrix; the constructor keeps the given array itself, so
 * element writes, Set and the implicit array conversion all act on that same array.
 */
using System;
using System.Linq;

namespace CYNORIA.FenleRel
{
    /// <summary>
    /// Represents a matrix.
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    public abstract class Matrix<TValue> : IMatrix<TValue> where TValue : new()
    {
        public abstract Matrix<TValue> Clone();

        protected Matrix(TValue[][] matrix)
        {
            if (matrix == null) throw new ArgumentNullException("matrix");
            // Rows are checked only for null, not for equal length.
            if (matrix.Any<TValue[]>(v => v == null)) throw new ArgumentNullException("matrix", "A vector in the matrix cannot be null.");
            Value = matrix;
        }

        public TValue[][] Value { get; private set; }

        /// <summary>
        /// The width is read from the first row, so a matrix with no rows throws here.
        /// </summary>
        public int ColumnCount { get { return Value[0].Length; } }
        public int RowCount { get { return Value.Length; } }

        public TValue this[int i, int j]
        {
            get
            {
                return Value[i][j];
            }
            set
            {
                Value[i][j] = value;
            }
        }

        public void Set(TValue value)
        {
            for (int i = 0; i < RowCount; i++)
                for (int j = 0; j < ColumnCount; j++)
                    this[i, j] = value;
        }

        /// <summary>
        /// Returns the backing array itself, so changes made through it show in the matrix.
        /// </summary>
        public static implicit operator TValue[][](Matrix<TValue> matrix)
        {
            return matrix.Value;
        }

        /// <summary>
        /// Builds height rows of width default elements; for example, 2 and 3 give two rows of
        /// three.
        /// </summary>
        protected static TValue[][] Allocate(int height, int width)
        {
            TValue[][] matrix = new TValue[height][];
            for (int i = 0; i < height; i++)
                matrix[i] = new TValue[width];
            return matrix;
        }

        object ICloneable.Clone()
        {
            return Clone();
        }
    }
}
