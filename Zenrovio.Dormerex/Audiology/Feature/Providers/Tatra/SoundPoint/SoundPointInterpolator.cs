namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.SoundPoint
{
    using System;
    using MathNet.Numerics.LinearAlgebra;

    /// <summary>
    /// Thin plate spline over the sound map: it passes exactly through the parameter values of
    /// every gain target and bends as little as possible between them. T holds the target map
    /// points (one row of x, y per target), W the spline weight of each target for each tracked
    /// parameter (targets x parameters) and b the affine part (rows 1, x, y x parameters). All
    /// three are kept row by row, as stored and read back through IRetrievedMatrices.
    /// </summary>
    public class SoundPointInterpolator : IRetrievedMatrices
    {
        private readonly Matrix<double> m_points;
        private readonly Matrix<double> m_weights;
        private readonly Matrix<double> m_affine;

        private SoundPointInterpolator(Matrix<double> points, Matrix<double> weights, Matrix<double> affine)
        {
            m_points = points;
            m_weights = weights;
            m_affine = affine;
        }

        public MatrixConstructionData T { get { return ToData(m_points); } }

        public MatrixConstructionData W { get { return ToData(m_weights); } }

        public MatrixConstructionData b { get { return ToData(m_affine); } }

        /// <summary>
        /// Number of values each interpolation gives (the columns of W).
        /// </summary>
        public int ValueCount { get { return m_weights.ColumnCount; } }

        /// <summary>
        /// Solves the spline through the given map points (n x 2) and their values (n x m). The
        /// points must not all lie on one line.
        /// </summary>
        public static SoundPointInterpolator Build(double[,] points, double[,] values)
        {
            int n = points.GetLength(0);
            int m = values.GetLength(1);
            var system = Matrix<double>.Build.Dense(n + 3, n + 3);
            var rightSide = Matrix<double>.Build.Dense(n + 3, m);
            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    system[i, j] = Kernel(points[i, 0] - points[j, 0], points[i, 1] - points[j, 1]);
                }
                system[i, n] = system[n, i] = 1.0;
                system[i, n + 1] = system[n + 1, i] = points[i, 0];
                system[i, n + 2] = system[n + 2, i] = points[i, 1];
                for (int k = 0; k < m; k++)
                {
                    rightSide[i, k] = values[i, k];
                }
            }
            Matrix<double> solution = system.Solve(rightSide);
            return new SoundPointInterpolator(
                Matrix<double>.Build.DenseOfArray(points),
                solution.SubMatrix(0, n, 0, m),
                solution.SubMatrix(n, 3, 0, m));
        }

        /// <summary>
        /// Sets the spline up again from matrices that Build made earlier.
        /// </summary>
        public static SoundPointInterpolator FromMatrices(IRetrievedMatrices matrices)
        {
            Matrix<double> points = FromData(matrices.T);
            Matrix<double> weights = FromData(matrices.W);
            Matrix<double> affine = FromData(matrices.b);
            if (points.ColumnCount != 2 || weights.RowCount != points.RowCount || affine.RowCount != 3 || affine.ColumnCount != weights.ColumnCount)
            {
                throw new ArgumentException("The matrices do not describe one sound map interpolation.", "matrices");
            }
            return new SoundPointInterpolator(points, weights, affine);
        }

        /// <summary>
        /// The interpolated values at one map point.
        /// </summary>
        public double[] Interpolate(double x, double y)
        {
            var result = new double[m_weights.ColumnCount];
            for (int k = 0; k < result.Length; k++)
            {
                result[k] = m_affine[0, k] + m_affine[1, k] * x + m_affine[2, k] * y;
            }
            for (int i = 0; i < m_points.RowCount; i++)
            {
                double kernel = Kernel(x - m_points[i, 0], y - m_points[i, 1]);
                if (kernel == 0.0)
                {
                    continue;
                }
                for (int k = 0; k < result.Length; k++)
                {
                    result[k] += m_weights[i, k] * kernel;
                }
            }
            return result;
        }

        // r^2 ln r, written with the squared distance; zero at the target itself.
        private static double Kernel(double dx, double dy)
        {
            double squared = dx * dx + dy * dy;
            return squared <= 0.0 ? 0.0 : 0.5 * squared * Math.Log(squared);
        }

        private static MatrixConstructionData ToData(Matrix<double> matrix)
        {
            return new MatrixConstructionData(matrix.RowCount, matrix.ColumnCount, matrix.ToRowMajorArray());
        }

        private static Matrix<double> FromData(MatrixConstructionData data)
        {
            if (data == null || data.Data == null || data.Data.Length != data.Rows * data.Columns)
            {
                throw new ArgumentException("A stored sound map matrix is missing or incomplete.");
            }
            return Matrix<double>.Build.Dense(data.Rows, data.Columns, (i, j) => data.Data[i * data.Columns + j]);
        }
    }
}
