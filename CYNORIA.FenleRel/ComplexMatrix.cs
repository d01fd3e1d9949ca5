using System;
using System.Linq;
using System.Numerics;

namespace CYNORIA.FenleRel
{
    /// <summary>
    /// Represents a matrix of complex numbers.
    /// </summary>
    public sealed class ComplexMatrix : Matrix<Complex>
    {
        /// <summary>
        /// Every row gets its own array of width elements, each holding Complex.Zero until set.
        /// </summary>
        public ComplexMatrix(int height, int width) : base(Allocate(height, width)) { }

        /// <summary>
        /// Wraps the jagged array as given, without copying, so later writes to that array show
        /// through this matrix and the reverse.
        /// </summary>
        private ComplexMatrix(Complex[][] matrix) : base(matrix) { }

        /// <summary>
        /// Computes the dot product a complex matrix and a complex vector, and returns the result as a complex vector.
        /// </summary>
        /// <param name="matrix"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        public static ComplexVector DotProduct(ComplexMatrix matrix, ComplexVector vector)
        {
            if(matrix==null) throw new ArgumentNullException("matrix");
            if(vector==null) throw new ArgumentNullException("vector");
            // Each row is dotted with the vector, so the vector must have exactly one element per
            // column; the result has one element per row.
            if(matrix.ColumnCount!=vector.Length) throw new ArgumentOutOfRangeException("vector");

            ComplexVector v = new ComplexVector(matrix.RowCount);
            for(int i=0; i<matrix.RowCount; i++)
                v[i] = ComplexVector.DotProduct(matrix[i], vector);
            return v;
        }

        /// <summary>
        /// Gets or sets a vector (row) of the matrix.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public ComplexVector this[int index]
        {
            // Returns a fresh copy of the row, so writing into the returned vector leaves this
            // matrix unchanged.
            get
            {
                if (index < 0 || index >= RowCount) throw new ArgumentOutOfRangeException("index");
                ComplexVector vec = new ComplexVector(ColumnCount);
                for (int j = 0; j < ColumnCount; j++)
                    vec[j] = this[index, j];
                return vec;
            }
            set
            {
                if (index < 0 || index >= RowCount) throw new ArgumentOutOfRangeException("index");
                if(value==null) throw new ArgumentNullException("value");
                // The row is copied element by element, so the caller's vector is not kept or
                // shared afterwards.
                if(value.Length!=ColumnCount) throw new ArgumentException("value has an invalid length.");
                for (int j = 0; j < ColumnCount; j++)
                    this[index, j] = value[j];
            }
        }

        /// <summary>
        /// Returns the conjugate matrix of this one.
        /// </summary>
        public ComplexMatrix ConjugateMatrix
        {
            get
            {
                ComplexMatrix mat = new ComplexMatrix(RowCount, ColumnCount);
                for (int i = 0; i < RowCount; i++)
                    for (int j = 0; j < ColumnCount; j++)
                        mat[i, j] = new Complex(this[i, j].Real, -1 * this[i, j].Imaginary);
                return mat;
            }
        }

        /// <summary>
        /// Returns the transpose matrix of this matrix.
        /// </summary>
        public ComplexMatrix TransposedMatrix
        {
            get
            {
                // The result has the dimensions swapped, so a 2x3 matrix gives a 3x2 one.
                ComplexMatrix mat = new ComplexMatrix(ColumnCount, RowCount);
                for (int i = 0; i < RowCount; i++)
                    for (int j = 0; j < ColumnCount; j++)
                        mat[j, i] = this[i, j];
                return mat;
            }
        }

        /// <summary>
        /// Returns the element (i,j) of lhs and rhs that has the maximum difference (Euclidean distance).
        /// The first item holds that difference, the first int contains 'i', and the other contains 'j'.
        /// </summary>
        /// <returns></returns>
        public static Tuple<Complex, int, int> MaxDifference(ComplexMatrix lhs, ComplexMatrix rhs)
        {
            if (object.ReferenceEquals(lhs, null)) throw new ArgumentNullException("lhs");
            if (object.ReferenceEquals(rhs, null)) throw new ArgumentNullException("rhs");
            if (lhs.RowCount != rhs.RowCount || lhs.ColumnCount != rhs.ColumnCount) throw new ArgumentException("The dimensions of both matrices must be the same.");
            // The search starts from element (0,0), so a matrix with no rows or columns fails when
            // that element is read.
            int k = 0, l = 0;
            double sum = Complex.Abs(lhs[0, 0] - rhs[0, 0]);
            for (int i = 0; i < lhs.RowCount; i++)
            {
                for (int j = 0; j < lhs.ColumnCount; j++)
                {
                    var val = Complex.Abs(lhs[i, j] - rhs[i, j]);
                    // Strict comparison keeps the first position found in row-major order when
                    // several elements tie for the largest distance.
                    if (val > sum)
                    {
                        sum = val;
                        k = i;
                        l = j;
                    }
                }
            }
            // The distance is a real number and is returned as a Complex whose imaginary part is
            // zero.
            return new Tuple<Complex, int, int>(sum, k, l);
        }

        /// <summary>
        /// Implicit conversion operator from complex arrays to complex matrices.
        /// </summary>
        /// <param name="matrix"></param>
        /// <returns></returns>
        public static implicit operator ComplexMatrix(Complex[][] matrix)
        {
            return new ComplexMatrix(matrix);
        }

        /// <summary>
        /// Implicit cast operator from double to complexmatrix.
        /// </summary>
        /// <param name="matrix"></param>
        /// <returns></returns>
        public static implicit operator ComplexMatrix(DoubleMatrix matrix)
        {
            ComplexMatrix converted = new ComplexMatrix(matrix.RowCount, matrix.ColumnCount);
            for (int i = 0; i < matrix.RowCount; i++)
                for (int j = 0; j < matrix.ColumnCount; j++)
                    converted[i, j] = new Complex(matrix[i, j], 0);
            return converted;
        }

        /// <summary>
        /// The bitwise and operator.
        /// </summary>
        /// <param name="matrix1"></param>
        /// <param name="matrix2"></param>
        /// <returns></returns>
        public static ComplexMatrix operator &(ComplexMatrix matrix1, ComplexMatrix matrix2)
        {
            if (object.ReferenceEquals(matrix1, null)) throw new ArgumentNullException("matrix1");
            if (object.ReferenceEquals(matrix2, null)) throw new ArgumentNullException("matrix2");
            // Matching dimensions are required, otherwise an ArithmeticException is thrown.
            if (matrix1.RowCount != matrix2.RowCount || matrix1.ColumnCount != matrix2.ColumnCount) throw new ArithmeticException("Cannot add two vectors of different length.");
            ComplexMatrix mat = new ComplexMatrix(matrix1.RowCount, matrix1.ColumnCount);
            for (int i = 0; i < matrix1.RowCount; i++)
                for (int j = 0; j < matrix1.ColumnCount; j++)
                    mat[i, j] = (int)matrix1[i, j].Real & (int)matrix2[i, j].Real;
            return mat;
        }

        /// <summary>
        /// The bitwise and operator.
        /// </summary>
        /// <param name="matrix1"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static ComplexMatrix operator &(ComplexMatrix matrix1, double value)
        {
            // The double is truncated toward zero before the AND, so 6.7 acts as 6.
            return matrix1 & (int)value;
        }

        /// <summary>
        /// The bitwise and operator.
        /// </summary>
        /// <param name="matrix1"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static ComplexMatrix operator &(ComplexMatrix matrix1, int value)
        {
            if (object.ReferenceEquals(matrix1, null)) throw new ArgumentNullException("matrix1");
            ComplexMatrix mat = new ComplexMatrix(matrix1.RowCount, matrix1.ColumnCount);
            for (int i = 0; i < matrix1.RowCount; i++)
                for (int j = 0; j < matrix1.ColumnCount; j++)
                    mat[i, j] = (int)matrix1[i, j].Real & value;
            return mat;
        }

        /// <summary>
        /// Computes the sum of a matrix and a scalar.
        /// </summary>
        /// <param name="matrix"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static ComplexMatrix operator +(ComplexMatrix matrix, Complex value)
        {
            // Every arithmetic operator builds a new jagged array, so its operands are never
            // modified.
            Complex[][] matrix2 = new Complex[matrix.RowCount][];
            for (int i = 0; i < matrix.RowCount; i++)
            {
                matrix2[i] = new Complex[matrix.ColumnCount];
                for (int j = 0; j < matrix.ColumnCount; j++)
                    matrix2[i][j] = matrix[i, j] + value;
            }
            return new ComplexMatrix(matrix2);
        }

        /// <summary>
        /// Computes the sum of a matrix and a scalar.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="matrix"></param>
        /// <returns></returns>
        public static ComplexMatrix operator +(Complex value, ComplexMatrix matrix)
        {
            return matrix + value;
        }

        /// <summary>
        /// Computes the sum of a matrix and another one.
        /// </summary>
        /// <param name="matrix1"></param>
        /// <param name="matrix2"></param>
        /// <returns></returns>
        public static ComplexMatrix operator +(ComplexMatrix matrix1, ComplexMatrix matrix2)
        {
            // No null check is made here, so a null operand fails when its dimensions are read.
            if(matrix1.ColumnCount!=matrix2.ColumnCount || matrix1.RowCount!=matrix2.RowCount)
                throw new InvalidOperationException("Both matrices must have the same dimensions.");

            Complex[][] matrix3 = new Complex[matrix1.RowCount][];
            for (int i = 0; i < matrix1.RowCount; i++)
            {
                matrix3[i] = new Complex[matrix1.ColumnCount];
                for (int j = 0; j < matrix1.ColumnCount; j++)
                    matrix3[i][j] = matrix1[i, j] + matrix2[i, j];
            }
            return new ComplexMatrix(matrix3);
        }

        /// <summary>
        /// Computes the difference between a matrix and a scalar.
        /// </summary>
        /// <param name="matrix"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static ComplexMatrix operator -(ComplexMatrix matrix, Complex value)
        {
            Complex[][] matrix2 = new Complex[matrix.RowCount][];
            for (int i = 0; i < matrix.RowCount; i++)
            {
                matrix2[i] = new Complex[matrix.ColumnCount];
                for (int j = 0; j < matrix.ColumnCount; j++)
                    matrix2[i][j] = matrix[i, j] - value;
            }
            return new ComplexMatrix(matrix2);
        }

        /// <summary>
        /// Returns the difference between a matrix and a scalar
        /// </summary>
        /// <param name="value"></param>
        /// <param name="matrix"></param>
        /// <returns></returns>
        public static ComplexMatrix operator -(Complex value, ComplexMatrix matrix)
        {
            // The order is kept for each element: the result is value minus element, not element
            // minus value.
            Complex[][] matrix2 = new Complex[matrix.RowCount][];
            for (int i = 0; i < matrix.RowCount; i++)
            {
                matrix2[i] = new Complex[matrix.ColumnCount];
                for (int j = 0; j < matrix.ColumnCount; j++)
                    matrix2[i][j] = value - matrix[i, j];
            }
            return new ComplexMatrix(matrix2);
        }

        /// <summary>
        /// Returns the difference between two matrices.
        /// </summary>
        /// <param name="matrix1"></param>
        /// <param name="matrix2"></param>
        /// <returns></returns>
        public static ComplexMatrix operator -(ComplexMatrix matrix1, ComplexMatrix matrix2)
        {
            if (matrix1.ColumnCount != matrix2.ColumnCount || matrix1.RowCount != matrix2.RowCount)
                throw new InvalidOperationException("Both matrices must have the same dimensions.");

            Complex[][] matrix3 = new Complex[matrix1.RowCount][];
            for (int i = 0; i < matrix1.RowCount; i++)
            {
                matrix3[i] = new Complex[matrix1.ColumnCount];
                for (int j = 0; j < matrix1.ColumnCount; j++)
                    matrix3[i][j] = matrix1[i, j] - matrix2[i, j];
            }
            return new ComplexMatrix(matrix3);
        }

        /// <summary>
        /// Returns the product of a matrix and a scalar.
        /// </summary>
        /// <param name="matrix"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static ComplexMatrix operator *(ComplexMatrix matrix, Complex value)
        {
            Complex[][] matrix2 = new Complex[matrix.RowCount][];
            for (int i = 0; i < matrix.RowCount; i++)
            {
                matrix2[i] = new Complex[matrix.ColumnCount];
                for (int j = 0; j < matrix.ColumnCount; j++)
                    matrix2[i][j] = matrix[i, j] * value;
            }
            return new ComplexMatrix(matrix2);
        }

        /// <summary>
        /// Returns the product of a matrix and a scalar.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="matrix"></param>
        /// <returns></returns>
        public static ComplexMatrix operator *(Complex value, ComplexMatrix matrix)
        {
            return matrix * value;
        }

        /// <summary>
        /// Returns the product of a matrix and a scalar.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="matrix"></param>
        /// <returns></returns>
        public static ComplexMatrix operator *(double value, ComplexMatrix matrix)
        {
            Complex[][] matrix2 = new Complex[matrix.RowCount][];
            for (int i = 0; i < matrix.RowCount; i++)
            {
                matrix2[i] = new Complex[matrix.ColumnCount];
                for (int j = 0; j < matrix.ColumnCount; j++)
                    matrix2[i][j] = matrix[i, j] * value;
            }
            return new ComplexMatrix(matrix2);
        }

        /// <summary>
        /// Returns the product of a matrix and a scalar.
        /// </summary>
        /// <param name="matrix"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static ComplexMatrix operator *(ComplexMatrix matrix, double value)
        {
            Complex[][] matrix2 = new Complex[matrix.RowCount][];
            for (int i = 0; i < matrix.RowCount; i++)
            {
                matrix2[i] = new Complex[matrix.ColumnCount];
                for (int j = 0; j < matrix.ColumnCount; j++)
                    matrix2[i][j] = value * matrix[i, j];
            }
            return new ComplexMatrix(matrix2);
        }

        /// <summary>
        /// Returns the product of a row vector by a matrix.
        /// </summary>
        /// <param name="vector"></param>
        /// <param name="matrix"></param>
        /// <returns></returns>
        public static ComplexMatrix operator *(ComplexVector vector, ComplexMatrix matrix)
        {
            if(object.ReferenceEquals(vector, null)) throw new ArgumentNullException("vector");
            if(object.ReferenceEquals(matrix, null)) throw new ArgumentNullException("matrix");
            // Each row is multiplied with the vector, so the result has the same dimensions as the
            // matrix.
            if(vector.Length!=matrix.ColumnCount) throw new ArgumentOutOfRangeException("matrix");
            ComplexMatrix mat = new ComplexMatrix(matrix.RowCount, matrix.ColumnCount);
            for(int i=0; i<matrix.RowCount; i++)
                mat[i] = vector * matrix[i];
            return mat;
        }

        /// <summary>
        /// Returns the product of a column vector by a matrix.
        /// </summary>
        /// <param name="matrix"></param>
        /// <param name="vector"></param>
        /// <returns></returns>
        public static ComplexMatrix operator *(ComplexMatrix matrix, ComplexVector vector)
        {
            // The operand order is swapped, so this gives the same result as vector * matrix.
            return vector*matrix;
        }

        /// <summary>
        /// Returns the division of a matrix by a scalar.
        /// </summary>
        /// <param name="matrix"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static ComplexMatrix operator /(ComplexMatrix matrix, Complex value)
        {
            Complex[][] matrix2 = new Complex[matrix.RowCount][];
            for (int i = 0; i < matrix.RowCount; i++)
            {
                matrix2[i] = new Complex[matrix.ColumnCount];
                for (int j = 0; j < matrix.ColumnCount; j++)
                    matrix2[i][j] = matrix[i, j] / value;
            }
            return new ComplexMatrix(matrix2);
        }

        /// <summary>
        /// Returns the division of a scalar by a matrix.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="matrix"></param>
        /// <returns></returns>
        public static ComplexMatrix operator /(Complex value, ComplexMatrix matrix)
        {
            Complex[][] matrix2 = new Complex[matrix.RowCount][];
            for (int i = 0; i < matrix.RowCount; i++)
            {
                matrix2[i] = new Complex[matrix.ColumnCount];
                // A zero element in the matrix follows Complex division rules and does not throw.
                for (int j = 0; j < matrix.ColumnCount; j++)
                    matrix2[i][j] = value / matrix[i, j];
            }
            return new ComplexMatrix(matrix2);
        }

        /// <summary>
        /// Creates a copy of this matrix.
        /// </summary>
        /// <returns></returns>
        public override Matrix<Complex> Clone()
        {
            // The rows are copied into new arrays, so the clone shares no storage with this
            // matrix.
            Complex[][] matrix = new Complex[RowCount][];
            for (int i = 0; i < RowCount; i++)
            {
                matrix[i] = new Complex[ColumnCount];
                for(int j=0; j<ColumnCount; j++)
                    matrix[i][j] = this[i, j];
            }
            return (ComplexMatrix)matrix;
        }
    }
}
