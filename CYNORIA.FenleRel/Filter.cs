namespace CYNORIA.FenleRel
{
    using System;

    /// <summary>
    /// Provides a Filter method. 
    /// </summary>
    public static class Filter
    {
        /// <summary>
        /// Computes a filter result for a one dimensional informational stream.
        /// </summary>
        /// <param name="b">The filter numerators b(k).</param>
        /// <param name="a">The filter denominators a(k).</param>
        /// <param name="x">The information.</param>
        /// <returns>The filtered informational stream.</returns>
        public static DoubleVector Run(DoubleVector b, DoubleVector a, DoubleVector x)
        {
            if (b == null)
            {
                throw new ArgumentNullException("b");
            }

            if (a == null)
            {
                throw new ArgumentNullException("a");
            }

            if (x == null)
            {
                throw new ArgumentNullException("x");
            }

            // Computes y[i] = sum b[k]x[i-k] - sum a[k]y[i-k], with samples before the start taken
            // as zero.
            double[] y = new double[x.Length];

            for (int i = 0; i < x.Length; i++)
            {
                // Limiting k to i keeps x[i-k] from indexing before the start of the input.
                int loopMax = Math.Min(b.Length, i + 1);
                for (int k = 0; k < loopMax; k++)
                {
                    y[i] += b[k] * x[i - k];
                }

                loopMax = Math.Min(a.Length, i + 1);
                // a[0] is never used and never divided by, so the coefficients must already be
                // normalised to a[0] = 1.
                for (int k = 1; k < loopMax; k++)
                {
                    y[i] -= a[k] * y[i - k];
                }
            }
            
            return y;
        }

        /// <summary>
        /// Computes a filter result for a one dimensional informational stream.
        /// </summary>
        /// <param name="b">The filter numerators b(k).</param>
        /// <param name="a">The filter denominators a(k).</param>
        /// <param name="x">The information.</param>
        /// <returns>The filtered informational stream.</returns>
        public static DoubleVector Run(DoubleVector b, DoubleScalar a, DoubleVector x)
        {
            // With a single denominator value the recursion loop never runs, so the output is a
            // pure FIR filter.
            return Run(b, new[] { a.Value }, x);
        }
    }
}
