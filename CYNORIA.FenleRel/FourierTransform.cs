/*
 * Computes an in-place radix-2 fast Fourier transform over a linked chain of elements. Initialize
 * must run before Run: it sizes the chain to the transform length, links each element to the next
 * and stores the bit-reversed output index of each. Run copies the input into the chain, scaling
 * by 1/N for the inverse, and applies log2(N) stages of butterflies that leave the results in
 * bit-reversed order. It then writes each element back to its stored index, overwriting the
 * caller's vector with the transform.
 */
namespace CYNORIA.FenleRel
{
    using System;
    using System.Numerics;

    /// <summary>
    /// Provides a fast fourier implementation.
    /// </summary>
    public class FourierTransform
    {
        /// <summary>
        /// Number of butterfly stages, floor(log2(fftLength)); for a length of 8 it is 3.
        /// </summary>
        private int _logN;
        private int _fftLength;
        private FftElement[] _vector;

        /// <summary>
        /// Constructs a <see cref="FourierTransform"/> object.
        /// </summary>
        public FourierTransform()
        {
        }

        /// <summary>
        /// Initializes the <see cref="FourierTransform"/> object for the specified fft length.
        /// </summary>
        /// <param name="fftLength">The length fft to compute.</param>
        public void Initialize(int fftLength)
        {
            _logN = (int)Math.Floor(Math.Log(fftLength, 2.0));
            _fftLength = fftLength;

            _vector = new FftElement[_fftLength];
            for (uint i = 0; i < _fftLength; i++)
            {
                _vector[i] = new FftElement();
            }

            for (uint i = 0; i < _fftLength - 1; i++)
            {
                _vector[i].Next = _vector[i + 1];
            }

            for (uint i = 0; i < _fftLength; i++)
            {
                // Each element records the output slot it maps to; for length 8, element 1 (001)
                // goes to slot 4 (100) and element 6 (110) to slot 3 (011).
                _vector[i].RevTgt = BitReverse(i, (uint)_logN);
            }
        }

        /// <summary>
        /// Computes the fft or inverse fft for the specified complex vector.
        /// </summary>
        /// <param name="complexVector">The <see cref="ComplexVector"/> data to analyze.</param>
        /// <param name="inverse"><b>false</b> for forward fft, <b>true</b> for inverse fft analysis.</param>
        public void Run(ComplexVector complexVector, bool inverse = false)
        {
            // In the first stage each butterfly pairs element k with element k + N/2 inside one
            // block of N elements. All three values halve after every stage, while numBf, which
            // scales the twiddle angle, doubles.
            int xStep = _fftLength >> 1;
            int xOffset = _fftLength >> 1;
            int wEntryOffset = _fftLength;
            uint numBf = 1;
            uint wEntry;
            int ptr;
            double scalar = inverse ? 1.0 / _fftLength : 1.0;

            FftElement root = _vector[0];
            int loopCounter = 0;
            while (root != null)
            {
                // Reads complexVector[0] through [fftLength-1], so the vector needs at least that
                // many entries; the last element's null Next ends the loop.
                root.ComplexNumber = new Complex(scalar * complexVector[loopCounter].Real, scalar * complexVector[loopCounter].Imaginary);
                root = root.Next;
                loopCounter++;
            }

            for (wEntry = 0; wEntry < _logN; wEntry++)
            {
                // Twiddle step for this stage is 2π·numBf/N, negated for the forward transform;
                // for N = 8 it is -π/4 in stage 0 and -π/2 in stage 1.
                double wX = numBf * 2.0 * Math.PI / _fftLength;
                if (!inverse)
                {
                    wX *= -1;
                }

                double wD = Math.Cos(wX);
                double wE = Math.Sin(wX);
                FftElement tempTarget;
                uint x;
                for (x = 0; x < _fftLength; x += Convert.ToUInt32(wEntryOffset))
                {
                    ptr = (int)x;
                    FftElement ptr1 = _vector[ptr];
                    FftElement ptr2 = _vector[ptr + xOffset];
                    double wR = 1.0;
                    double wI = 0.0;
                    uint xx;
                    for (xx = 0; xx < xStep; xx++)
                    {
                        double oldReal = ptr1.Real;
                        double oldImaginary = ptr1.Imaginary;
                        tempTarget = ptr2;
                        double real = tempTarget.Real;
                        double imaginary = tempTarget.Imaginary;
                        // The sum stays in the upper element, and the difference, rotated by the
                        // current twiddle w, goes to the lower element.
                        ptr1.ComplexNumber = new Complex(oldReal + real, oldImaginary + imaginary);
                        real = oldReal - real;
                        imaginary = oldImaginary - imaginary;
                        ptr2.ComplexNumber = new Complex((real * wR) - (imaginary * wI), (real * wI) + (imaginary * wR));
                        ptr1 = ptr1.Next;
                        ptr2 = ptr2.Next;
                        // Advances w by multiplying it by (wD + i·wE), a rotation by wX, so cos
                        // and sin are computed once per stage; wS keeps the old wR for the
                        // imaginary part.
                        double wS = wR;
                        wR = (wR * wD) - (wI * wE);
                        wI = (wS * wE) + (wI * wD);
                    }
                }

                xStep >>= 1;
                xOffset >>= 1;
                wEntryOffset >>= 1;
                numBf <<= 1;
            }

            root = _vector[0];
            while (root != null)
            {
                // Undoes the bit-reversed order the stages leave by writing each result to its
                // natural index.
                int target = (int)root.RevTgt;

                complexVector[target] = root.ComplexNumber;
                root = root.Next;
            }
        }

        private uint BitReverse(uint x, uint numBits)
        {
            // Moves the low numBits bits of x into tmp in reverse order; any higher bits of x are
            // dropped.
            uint tmp = 0;
            for (uint i = 0; i < numBits; i++)
            {
                tmp <<= 1;
                tmp |= (x & 1);
                x >>= 1;
            }

            return tmp;
        }

        private class FftElement
        {
            public FftElement()
            {
                ComplexNumber = new Complex(0.0, 0.0);
            }

            public Complex ComplexNumber
            {
                get;
                set;
            }

            public FftElement Next
            {
                get;
                set;
            }

            public uint RevTgt
            {
                get;
                set;
            }

            public double Real
            {
                get
                {
                    return ComplexNumber.Real;
                }
            }

            public double Imaginary
            {
                get
                {
                    return ComplexNumber.Imaginary;
                }
            }
        }
    }
}
