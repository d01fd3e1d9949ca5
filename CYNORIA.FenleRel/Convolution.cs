namespace CYNORIA.FenleRel
{
    using System;
    using System.Numerics;

    /// <summary>
    /// A static class with methods for convolution and deconvolution.
    /// </summary>
    public static class Convolution
    {
        /// <summary>
        /// Performs a convolution of two vectors.
        /// </summary>
        /// <param name="u">The first vector</param>
        /// <param name="v">The second vector</param>
        /// <returns>The result of the convolution</returns>
        public static DoubleVector Convolve(DoubleVector u, DoubleVector v)
        {
            if (ReferenceEquals(u, null)) throw new ArgumentNullException("u");
            if (ReferenceEquals(v, null)) throw new ArgumentNullException("v");

            // For lengths n and m, the full linear convolution has n + m - 1 samples.
            var n = u.Length;
            var m = v.Length;
            // Empty inputs give a length of zero or less, which the padding calculation below
            // cannot size.
            var fullConvolutionLength = n + m - 1;

            // length of zero padded vector
            var newLength = (int)Math.Pow(2.0, Math.Ceiling(Math.Log10(fullConvolutionLength) / Math.Log10(2.0)));

            // zero-padded vectors
            var uVectorComplex = (ComplexVector)u;
            var vVectorComplex = (ComplexVector)v;

            // resize them
            uVectorComplex.Resize(newLength);
            vVectorComplex.Resize(newLength);

            // Fourier Transform
            var fourierTransform = new FourierTransform();
            fourierTransform.Initialize(newLength);
            fourierTransform.Run(uVectorComplex, false);
            fourierTransform.Run(vVectorComplex, false);

            // Multiplying the spectra element by element corresponds to convolution in the time
            // domain.
            var resultComplex = uVectorComplex * vVectorComplex;
            fourierTransform.Run(resultComplex, true);

            // Only real parts are kept; imaginary parts are dropped.
            var result = (DoubleVector)resultComplex;
            // The padding tail is cut off so only n + m - 1 samples remain.
            result.Resize(fullConvolutionLength);

            return result;
        }

        /// <summary>
        /// Performs a deconvolution of two vectors.
        /// </summary>
        /// <param name="u">The first vector, e.g. f*g</param>
        /// <param name="v">The second vector, e.g. g</param>
        /// <returns>The result of the deconvolution</returns>
        /// <exception cref="System.ArgumentNullException">Thrown when <paramref name="u"/> or <paramref name="v"/>
        /// is null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">Thrown when <paramref name="v"/> is not the same length
        /// as <paramref name="u"/>.</exception>
        public static DoubleVector Deconvolve(DoubleVector u, DoubleVector v)
        {
            if (ReferenceEquals(u, null)) throw new ArgumentNullException("u");
            if (ReferenceEquals(v, null)) throw new ArgumentNullException("v");

            if (u.Length != v.Length)
                throw new ArgumentOutOfRangeException("v", "Vectors u and v should be of the same length.");

            // Doubling the power-of-two length leaves room for the padding; length 5 gives 8, then
            // 16.
            var fftLength = GetFftLength(u) * 2;

            var uVectorComplex = (ComplexVector)u;
            var vVectorComplex = (ComplexVector)v;

            uVectorComplex.Resize(fftLength);
            vVectorComplex.Resize(fftLength);

            var fourierTransform = new FourierTransform();
            fourierTransform.Initialize(fftLength);
            fourierTransform.Run(uVectorComplex, false);
            fourierTransform.Run(vVectorComplex, false);

            vVectorComplex.Resize(fftLength);
            // Multiplying by the conjugate and dividing by the squared magnitude of u's spectrum;
            // adding the smallest positive double keeps exact zero bins from dividing by zero.
            var resultComplex = (vVectorComplex * uVectorComplex.ConjugateVector) /
                                ((uVectorComplex * uVectorComplex.ConjugateVector) + Double.Epsilon);
            int index;
            // The first ten bins are cleared, so fftLength must be at least 10.
            for (index = 0; index < 10; index++)
            {
                resultComplex[index] = Complex.Zero;
            }
            // The last nine bins are zeroed as well.
            for (index = resultComplex.Length - 9; index < resultComplex.Length; index++)
            {
                resultComplex[index] = resultComplex[index] * 0.0;
            }
            fourierTransform.Run(resultComplex, true);
            // Only the first half of the input length is kept; an odd length is rounded down.
            resultComplex.Resize(u.Length/2);
            return (DoubleVector) resultComplex;
        }
        /// <summary>
        /// Gets the fft length.
        /// </summary>
        /// <typeparam name="T">The element type of the vector.</typeparam>
        /// <param name="vector">The vector.</param>
        /// <returns>The smallest power of two not less than the vector length.</returns>
        private static int GetFftLength<T>(IVector<T> vector) where T : new()
        {
            // The smallest power of two not below the length, e.g. 5 gives 8 and 8 stays 8.
            return (int)Math.Pow(2.0, Math.Ceiling(Math.Log(vector.Length, 2)));
        }
    }
}
