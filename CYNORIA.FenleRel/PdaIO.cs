/*
 * Splits a real signal into frames of frequency bins and puts such frames back into a signal,
 * using a weighted overlap-add filter bank of fixed size: a 64-sample analysis window, a 32-sample
 * synthesis window, a 32-point transform and 8-sample blocks. Analyze passes each new block to a
 * history buffer and weights that buffer with the analysis window. It folds the result to 32
 * samples, rotates it by an amount set by its block count, and returns the lower 17 transform
 * bins. Synthesize rebuilds the mirrored spectrum from 17 bins and inverts it, rotates it back by
 * its own block count, weights it and adds it into an overlap sum, from which it takes one block
 * per call. Both methods keep per-instance buffers and counters, so one instance serves one stream
 * in order. The file also declares a generic scalar interface and a stacking enum.
 */
namespace CYNORIA.FenleRel
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Weighted overlap-add filter bank toolbox.
    /// </summary>
    public class WolaToolbox
    {
        #region Constants and Fields
        /// <summary>
        /// Reported by GetScaleFactor: ORG is stored by LF_InitializeWindow, RENO by the Reno table
        /// fill and TATRA by the Tatra table fill, while a failed fill stores 1.0 instead.
        /// </summary>
        private const double LC_WOLATOOLBOX_SCALE_ORG = 1.62;
        private const double LC_WOLATOOLBOX_SCALE_RENO = 0.92;
        private const double LC_WOLATOOLBOX_SCALE_TATRA = 0.7908881027845972;

        /// <summary>
        /// The constructor accepts only these Reno lengths, and both window initializers succeed
        /// only when the buffers have exactly these sizes.
        /// </summary>
        private const uint LC_RENO_ANALYSIS_WINDOW_LENGTH = 64;
        private const uint LC_RENO_SYNTHESIS_WINDOW_LENGTH = 32;

        /// <summary>
        /// Equal to the Reno lengths, so SetTatraWindow finds matching buffers on any instance the
        /// constructor lets through.
        /// </summary>
        private const uint LC_TATRA_ANALYSIS_WINDOW_LENGTH = 64;
        private const uint LC_TATRA_SYNTHESIS_WINDOW_LENGTH = 32;
        #endregion

        #region Private Fields

        private const int WOLATOOLBOX_SYM = 1;  // symmetric filter
        private const int WOLATOOLBOX_NONSYM = 0;  // non-symmetric filter

        /// <summary>
        /// Written only by the window initializers; SetAnalysisWindow and SetSynthesisWindow leave
        /// it at its last value.
        /// </summary>
        private double _wolaToolboxScale;
        /// <summary>
        /// Counts finished Analyze calls and picks the rotation of each analysis frame;
        /// _synthesisBlockNumber does the same for Synthesize, and the two counters advance
        /// independently.
        /// </summary>
        private int _analysisBlockNumber;
        private int _synthesisBlockNumber;

        /// <summary>
        /// History that Analyze weights with the analysis window; sized AnalysisLength (64) and
        /// given one block per call through UpdateBuffer.
        /// </summary>
        private readonly DoubleVector _analysisBuffer;
        /// <summary>
        /// Overlap sum sized SynthesisLength (32): each Synthesize adds a whole weighted frame,
        /// returns its first BlockLength values, then advances it by one block.
        /// </summary>
        private readonly DoubleVector _synthesisBuffer;
        /// <summary>
        /// Not readonly because the setters and, through ref, the initializers replace these
        /// vectors.
        /// </summary>
        private DoubleVector _analysisWindow;
        private DoubleVector _synthesisWindow;
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="WolaToolbox"/> class.
        /// </summary>
        public WolaToolbox(int analysisLengthIn, int synthesisLengthIn, int blockLengthIn, int fftLengthIn)
        {
            // Only one size set is accepted (analysis 64, synthesis 32, transform 32, block 8);
            // any other value throws before any state is set.
            if (analysisLengthIn != (int)LC_RENO_ANALYSIS_WINDOW_LENGTH)
            {
                throw new ArgumentOutOfRangeException("analysisLengthIn");
            }

            if (synthesisLengthIn != (int)LC_RENO_SYNTHESIS_WINDOW_LENGTH)
            {
                throw new ArgumentOutOfRangeException("synthesisLengthIn");
            }

            // The transform length must equal the synthesis window length, 32.
            if (fftLengthIn != (int)LC_RENO_SYNTHESIS_WINDOW_LENGTH)
            {
                throw new ArgumentOutOfRangeException("fftLengthIn");
            }

            if (blockLengthIn != 8)
            {
                throw new ArgumentOutOfRangeException("blockLengthIn");
            }

            // With fftLength fixed at 32 this check passes: log2(32) = 5 and Floor(5) = 5, so the
            // difference is 0; a value such as 24 would give about 4.585 and throw.
            double log = Math.Log(fftLengthIn, 2.0);
            if (Math.Abs(log - Math.Floor(log)) > Double.Epsilon)
            {
                throw new ArgumentOutOfRangeException("fftLengthIn", "Must be a power of 2.");
            }

            _analysisBlockNumber = 0;
            _synthesisBlockNumber = 0;

            this.AnalysisLength = analysisLengthIn;
            this.SynthesisLength = synthesisLengthIn;
            this.BlockLength = blockLengthIn;
            this.FftLength = fftLengthIn;

            // The buffers are created before InitializeWindowReno because it compares their
            // lengths to decide whether its tables fit.
            _analysisBuffer = new DoubleVector(analysisLengthIn);
            _synthesisBuffer = new DoubleVector(synthesisLengthIn);

            _analysisWindow = new DoubleVector(analysisLengthIn);
            _synthesisWindow = new DoubleVector(synthesisLengthIn);

            // Passing the fields by ref lets the initializer replace them with new vectors when
            // its tables do not fit; on success it stores 0.92 as the scale.
            InitializeWindowReno(this.FftLength, ref _analysisWindow, ref _synthesisWindow);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Set only in the constructor, to 32, 8, 64 and 32; no shown member changes them
        /// afterwards.
        /// </summary>
        public int FftLength { get; private set; }

        public int BlockLength { get; private set; }

        public int AnalysisLength { get; private set; }

        public int SynthesisLength { get; private set; }

        #endregion


        #region WolaToolbox operations

        /// <summary>
        /// Sets a custom analysis window.
        /// </summary>
        /// <param name="analysisWindowIn">The analysis window.</param>
        /// <returns></returns>
        public bool SetAnalysisWindow(DoubleVector analysisWindowIn)
        {
            // Compared with the buffer length, so only a 64-value window is accepted; on false the
            // current window stays, and in both cases the scale factor is unchanged.
            if (analysisWindowIn.Length == _analysisBuffer.Length)
            {
                _analysisWindow = (DoubleVector)analysisWindowIn.Clone();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets a custom synthesis window.
        /// </summary>
        /// <param name="synthesisWindowIn">The synthesis window.</param>
        /// <returns></returns>
        public bool SetSynthesisWindow(DoubleVector synthesisWindowIn)
        {
            // Only a 32-value window is accepted; on false the current synthesis window stays in
            // place.
            if (synthesisWindowIn.Length == _synthesisBuffer.Length)
            {
                _synthesisWindow = (DoubleVector)synthesisWindowIn.Clone();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Analysis for Wave Overlap filter bank processing
        /// </summary>
        /// <param name="inData">The in data.</param>
        /// <param name="outData">The out data.</param>
        /// <param name="includeNyQuistBand">if set to <c>true</c> [nyquist band].</param>
        /// <returns></returns>
        public bool Analyze(DoubleVector inData, out ComplexVector outData, bool includeNyQuistBand = true)
        {
            // Fold target: the weighted 64-sample frame is summed down to FftLength samples here.
            var outDataBuffer = new DoubleVector(this.FftLength);

            // The new block enters the history, with BlockLength as the count, before weighting,
            // so this call's frame already contains it.
            _analysisBuffer.UpdateBuffer(this.BlockLength, inData);
            var buffer = _analysisBuffer * _analysisWindow;

            // Time-domain folding: with 64 history samples and FftLength 32 the loop runs for i =
            // 0 and i = 32, adding both 32-sample halves of the weighted frame into outDataBuffer.
            for (int i = 0; i < _analysisBuffer.Length; i += this.FftLength)
            {
                outDataBuffer.Accumulate(this.FftLength, 0, i, buffer);
            }

            // Circular Shift Right
            var circularVector = (ComplexVector)outDataBuffer;
            // The rotation follows the block count: ((n + 2) % 4) * 8 gives 16, 24, 0 and 8 for n
            // = 0, 1, 2 and 3, then repeats.
            CircularShiftRight(this.FftLength, this.BlockLength, _analysisBlockNumber, circularVector);


            var inverseVector = (ComplexVector)circularVector.Clone();
            // A new FourierTransform is set up for FftLength points on every call; Run with false
            // is the forward transform here, and Synthesize uses true for the inverse.
            var fft = new FourierTransform();
            fft.Initialize(this.FftLength);

            // FFT
            fft.Run(inverseVector, false);

            outData = (ComplexVector)inverseVector.Clone();
            // Keeps bins 0 to FftLength / 2, which is 17 bins for 32 points. The frame is real, so
            // the upper bins are complex conjugates of the lower ones, and Synthesize rebuilds
            // them.
            outData.Resize((this.FftLength / 2) + 1);
            // When false, bin 16 is zeroed but still returned, so the output has 17 entries either
            // way.
            if (!includeNyQuistBand)
            {
                // Nyquist Band
                outData[this.FftLength/2] = System.Numerics.Complex.Zero;
            }
            // Counted only after a full pass, so the next call uses the next rotation.
            _analysisBlockNumber++;
            return true;
        }

        /// <summary>
        /// Synthesizes the specified in data.
        /// </summary>
        /// <param name="inData">The in data.</param>
        /// <param name="outData">The out data.</param>
        /// <param name="includeNyQuistBand">if set to <c>true</c> [nyquist band].</param>
        /// <returns></returns>
        public bool Synthesize(ComplexVector inData, out DoubleVector outData, bool includeNyQuistBand = true)
        {
            // Mirroring
            var nyquistValue = inData[inData.Length - 1];
            // Drops the last bin, saved above, so that bins 0 to 15 remain to be conjugated.
            // inData is changed in place and holds 32 entries after the call.
            inData.Resize(inData.Length - 1);
            var conjVector = inData.ConjugateVector;
            // Doubles to 32, which equals FftLength only when inData came in with 17 bins as
            // Analyze returns them; any other count changes the transform size and breaks the
            // match with the rotation.
            inData.Resize(inData.Length * 2);
            // Starting at 1 skips the DC bin, which has no mirror: inData[17] = conj(X[15])
            // through inData[31] = conj(X[1]).
            for (int i = 1; i < conjVector.Length; i++)
            {
                inData[conjVector.Length + i] = conjVector[conjVector.Length - i];
            }

            // When false, index 16 keeps whatever Resize left there instead of the saved bin.
            if (includeNyQuistBand)
            {
                inData[conjVector.Length] = nyquistValue;
            }

            var inverseVector = (ComplexVector)inData.Clone();
            var fft = new FourierTransform();
            // The transform size comes from inData, not from FftLength, so the 17-bin input rule
            // is what keeps the two equal.
            fft.Initialize(inData.Length);

            // Inverse FFT
            fft.Run(inverseVector, true);

            // Turned into a real vector before rotating back by (n % 4) * 8, which gives 0, 8, 16
            // and 24 for n = 0 to 3, two blocks behind the pattern Analyze uses for the same
            // count.
            var doubleVector = (DoubleVector)inverseVector;
            CircularShiftLeft(this.FftLength, this.BlockLength, _synthesisBlockNumber, doubleVector);
            // The weighted frame is added onto the whole 32-sample sum, which still carries the
            // tails of earlier frames.
            doubleVector = _synthesisWindow * doubleVector;
            _synthesisBuffer.Accumulate(_synthesisBuffer.Length, 0, 0, doubleVector);
            // The output is the first BlockLength (8) samples of the running sum.
            outData = (DoubleVector)_synthesisBuffer.Clone();
            outData.Resize(this.BlockLength);
            // A new BlockLength vector goes to UpdateBuffer, the same call Analyze uses to take in
            // a block, so the overlap sum moves on by one block before the next frame is added.
            doubleVector = new DoubleVector(this.BlockLength);
            _synthesisBuffer.UpdateBuffer(this.BlockLength, doubleVector);

            _synthesisBlockNumber++;
            return true;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the number of analyzed blocks.
        /// </summary>
        public int GetWindowshift { get { return _analysisBlockNumber; } }
        /// <summary>
        /// Gets the scale factor of the current windows.
        /// </summary>
        public double GetScaleFactor { get { return _wolaToolboxScale; } }
        #endregion

        #region WolaToolbox error handling (no exceptions needed)
        /// <summary>
        /// Gets the last error; always returns 0.
        /// </summary>
        /// <param name="npError"></param>
        /// <returns></returns>
        public int GetLastError(ref int[] npError)
        {
            return 0;
        }

        /// <summary>
        /// Resets the error state; always returns 0.
        /// </summary>
        /// <returns></returns>
        public int ResetError()
        {
            return 0;
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Replaces both windows with the Tatra tables, including any custom windows set earlier,
        /// and sets the scale to LC_WOLATOOLBOX_SCALE_TATRA.
        /// </summary>
        public void SetTatraWindow()
        {
            InitializeWindowTatra(this.FftLength, ref _analysisWindow, ref _synthesisWindow);
        }

        /// <summary>
        /// Computes a windowed sinc analysis window and a downsampled synthesis window.
        /// </summary>
        /// <param name="fftLength"></param>
        /// <param name="analysisWindow"></param>
        /// <param name="synthesisWindow"></param>
        private void LF_InitializeWindow(uint fftLength, ref DoubleVector analysisWindow, ref DoubleVector synthesisWindow)
        {
            uint analysisLength = (uint)analysisWindow.Length;
            uint synthesisLength = (uint)synthesisWindow.Length;

            uint analysisLengthHalf = analysisLength / 2;
            int i;
            int k = 0;
            double temp;
            double val;
            // omegaAna sets the sinc spacing from fftLength; omega spreads the weighting curve
            // over the full analysis length.
            double omegaAna = Math.PI / fftLength;  /*Notch at Nyquist Freq. */
            double omega = Math.PI / analysisLength;

            // The scale is stored before either window is filled.
            _wolaToolboxScale = LC_WOLATOOLBOX_SCALE_ORG;

            // Lowpass
            for (i = -((int)analysisLengthHalf); i < 0; i++)
            {
                // Left half, indices 0 to 31 of a 64-value window: with fftLength 32, index 16 (i
                // = -16) gets sin(-π/2)/(-π/2) = 2/π ≈ 0.637, and index 0 gets sin(-π)/(-π) ≈ 0.
                temp = (i + 0.0) * omegaAna;
                analysisWindow[i + ((int)analysisLengthHalf)] = Math.Sin(temp) / temp; //Si switch
            }

            // After the loop i is 0, so this sets the centre, index 32, to 1.0 directly; this is
            // the limit of sin(x)/x, which would otherwise compute 0 divided by 0.
            analysisWindow[i + ((int)analysisLengthHalf)] = 1.0;

            // Right half, indices 33 to 63, mirrors the left half around index 32 because sin(x)/x
            // is even; index 0 has no partner.
            for (i = 1; i < analysisLengthHalf; i++)
            {
                temp = (i + 0.0) * omegaAna;
                analysisWindow[(int)(i + analysisLengthHalf)] = (Math.Sin(temp) / temp);           //Si switch
            }
            // Windowing
            for (i = 0; i < analysisLength; i++) {
                // Multiplies in 0.61 - 0.39·cos(2πi/64), which is 0.22 at index 0 and 1.0 at index
                // 32 where cos is -1, so the centre value stays 1.0.
                temp = 2.0 * (i + 0.0) * omega;
                temp = 0.61 - 0.39 * Math.Cos(temp);
                val = analysisWindow[i];
                analysisWindow[i] = temp * val;
            }

            // Downsampling
            k = 0;
            // Both divisions are integer divisions: the step is 64 / 32 = 2 and the read offset is
            // 2 / 2 = 1, so synthesisWindow[k] = analysisWindow[2k + 1] for k = 0 to 31.
            for (i = 0; i < analysisLength; i += (int)(analysisLength / synthesisLength))
            {
                val = analysisWindow[(int)(i + analysisLength / synthesisLength / 2)];
                synthesisWindow[k] = val;
                k++;
            }
        }

        private void InitializeWindowReno(int fftLength, ref DoubleVector analysisWindow, ref DoubleVector synthesisWindow)
        {
            bool success = true;

            // The tables are written only when both buffers have the lengths they were made for;
            // every other path ends in the reset below.
            if (_analysisBuffer.Length == LC_RENO_ANALYSIS_WINDOW_LENGTH && _synthesisBuffer.Length == LC_RENO_SYNTHESIS_WINDOW_LENGTH)
            {
                // i counts the writes, so the checks that follow confirm that each table filled
                // its whole window.
                int i = 0;
                analysisWindow[i++] = 0;
                analysisWindow[i++] = +4.57763671875e-4;
                analysisWindow[i++] = +0.006744384765625;
                analysisWindow[i++] = +0.01531982421875;
                analysisWindow[i++] = +0.026519775390625;
                analysisWindow[i++] = +0.040557861328125;
                analysisWindow[i++] = +0.0577392578125;
                analysisWindow[i++] = +0.078216552734375;
                analysisWindow[i++] = +0.102142333984375;
                analysisWindow[i++] = +0.12957763671875;
                analysisWindow[i++] = +0.160614013671875;
                analysisWindow[i++] = +0.19512939453125;
                analysisWindow[i++] = +0.233062744140625;
                analysisWindow[i++] = +0.274169921875;
                analysisWindow[i++] = +0.31817626953125;
                analysisWindow[i++] = +0.36480712890625;
                analysisWindow[i++] = +0.413543701171875;
                analysisWindow[i++] = +0.463958740234375;
                analysisWindow[i++] = +0.5155029296875;
                analysisWindow[i++] = +0.567535400390625;
                analysisWindow[i++] = +0.619476318359375;
                analysisWindow[i++] = +0.67059326171875;
                analysisWindow[i++] = +0.720245361328125;
                analysisWindow[i++] = +0.76776123046875;
                analysisWindow[i++] = +0.812408447265625;
                analysisWindow[i++] = +0.85357666015625;
                analysisWindow[i++] = +0.890625;
                analysisWindow[i++] = +0.923004150390625;
                analysisWindow[i++] = +0.950225830078125;
                analysisWindow[i++] = +0.97186279296875;
                analysisWindow[i++] = +0.987548828125;
                analysisWindow[i++] = +0.9970703125;

                analysisWindow[i++] = +1;

                analysisWindow[i++] = +0.9970703125;
                analysisWindow[i++] = +0.987548828125;
                analysisWindow[i++] = +0.97186279296875;
                analysisWindow[i++] = +0.950225830078125;
                analysisWindow[i++] = +0.923004150390625;
                analysisWindow[i++] = +0.890625;
                analysisWindow[i++] = +0.85357666015625;
                analysisWindow[i++] = +0.812408447265625;
                analysisWindow[i++] = +0.76776123046875;
                analysisWindow[i++] = +0.720245361328125;
                analysisWindow[i++] = +0.67059326171875;
                analysisWindow[i++] = +0.619476318359375;
                analysisWindow[i++] = +0.567535400390625;
                analysisWindow[i++] = +0.5155029296875;
                analysisWindow[i++] = +0.463958740234375;
                analysisWindow[i++] = +0.413543701171875;
                analysisWindow[i++] = +0.36480712890625;
                analysisWindow[i++] = +0.31817626953125;
                analysisWindow[i++] = +0.274169921875;
                analysisWindow[i++] = +0.233062744140625;
                analysisWindow[i++] = +0.19512939453125;
                analysisWindow[i++] = +0.160614013671875;
                analysisWindow[i++] = +0.12957763671875;
                analysisWindow[i++] = +0.102142333984375;
                analysisWindow[i++] = +0.078216552734375;
                analysisWindow[i++] = +0.0577392578125;
                analysisWindow[i++] = +0.040557861328125;
                analysisWindow[i++] = +0.026519775390625;
                analysisWindow[i++] = +0.01531982421875;
                analysisWindow[i++] = +0.006744384765625;
                analysisWindow[i++] = +4.57763671875e-4;

                // 64 writes match the 64-sample buffer, so the synthesis table is written next.
                if (i == _analysisBuffer.Length)
                {
                    i = 0;

                    synthesisWindow[i++] = 8.85009765625e-4;
                    synthesisWindow[i++] = 0.00433349609375;
                    synthesisWindow[i++] = 0.01177978515625;
                    synthesisWindow[i++] = 0.024993896484375;
                    synthesisWindow[i++] = 0.045867919921875;
                    synthesisWindow[i++] = 0.075958251953125;
                    synthesisWindow[i++] = 0.11627197265625;
                    synthesisWindow[i++] = 0.16680908203125;
                    synthesisWindow[i++] = 0.2265625;
                    synthesisWindow[i++] = 0.293182373046875;
                    synthesisWindow[i++] = 0.363189697265625;
                    synthesisWindow[i++] = 0.432281494140625;
                    synthesisWindow[i++] = 0.495574951171875;
                    synthesisWindow[i++] = 0.5482177734375;
                    synthesisWindow[i++] = 0.58599853515625;
                    synthesisWindow[i++] = 0.605743408203125;
                    synthesisWindow[i++] = 0.605743408203125;
                    synthesisWindow[i++] = 0.58599853515625;
                    synthesisWindow[i++] = 0.5482177734375;
                    synthesisWindow[i++] = 0.495574951171875;
                    synthesisWindow[i++] = 0.432281494140625;
                    synthesisWindow[i++] = 0.363189697265625;
                    synthesisWindow[i++] = 0.293182373046875;
                    synthesisWindow[i++] = 0.2265625;
                    synthesisWindow[i++] = 0.16680908203125;
                    synthesisWindow[i++] = 0.11627197265625;
                    synthesisWindow[i++] = 0.075958251953125;
                    synthesisWindow[i++] = 0.045867919921875;
                    synthesisWindow[i++] = 0.024993896484375;
                    synthesisWindow[i++] = 0.01177978515625;
                    synthesisWindow[i++] = 0.00433349609375;
                    synthesisWindow[i++] = 8.85009765625e-4;

                    // The scale is stored only once both tables are complete.
                    if (i == _synthesisBuffer.Length)
                    {
                        _wolaToolboxScale = LC_WOLATOOLBOX_SCALE_RENO;
                    }
                    else
                    {
                        success = false;
                    }
                }
                else
                {
                    success = false;
                }
            }
            else
            {
                success = false;
            }

            // no precomputed window for these lengths: clear the windows
            if (!success)
            {
                // Assigning through ref replaces the _analysisWindow and _synthesisWindow fields
                // with new vectors of the same lengths, and the scale falls back to 1.0.
                analysisWindow = new DoubleVector(_analysisWindow.Length);
                synthesisWindow = new DoubleVector(_synthesisWindow.Length);
                _wolaToolboxScale = 1.0;
            }
        }

        private void InitializeWindowTatra(int fftLength, ref DoubleVector analysisWindow, ref DoubleVector synthesisWindow)
        {
            bool success = true;
            // Same flow as InitializeWindowReno with different tables and
            // LC_WOLATOOLBOX_SCALE_TATRA; the length checks use the Tatra constants, which equal
            // the Reno ones.
            if (_analysisBuffer.Length == LC_TATRA_ANALYSIS_WINDOW_LENGTH && _synthesisBuffer.Length == LC_TATRA_SYNTHESIS_WINDOW_LENGTH)
            {
                int i = 0;

                analysisWindow[i++] = 0.0;
                analysisWindow[i++] = 0.0005798693076672009;
                analysisWindow[i++] = 0.00155649129952775;
                analysisWindow[i++] = 0.003204540910792425;
                analysisWindow[i++] = 0.00582921251391765;
                analysisWindow[i++] = 0.009766219918605486;
                analysisWindow[i++] = 0.01538179637180364;
                analysisWindow[i++] = 0.02316425286944239;
                analysisWindow[i++] = 0.03351034209571508;
                analysisWindow[i++] = 0.04687785560930633;
                analysisWindow[i++] = 0.06381614328063773;
                analysisWindow[i++] = 0.08469143835665695;
                analysisWindow[i++] = 0.109931012958803;
                analysisWindow[i++] = 0.1398095420222867;
                analysisWindow[i++] = 0.1746017004823187;
                analysisWindow[i++] = 0.2143074883388991;
                analysisWindow[i++] = 0.2588963861547823;
                analysisWindow[i++] = 0.3081242384320031;
                analysisWindow[i++] = 0.3615637730491225;
                analysisWindow[i++] = 0.4186046012612277;
                analysisWindow[i++] = 0.4784837371371775;
                analysisWindow[i++] = 0.5402550781223572;
                analysisWindow[i++] = 0.6028199244759237;
                analysisWindow[i++] = 0.664957498708051;
                analysisWindow[i++] = 0.7253859844544225;
                analysisWindow[i++] = 0.7827930459134753;
                analysisWindow[i++] = 0.8358053084091557;
                analysisWindow[i++] = 0.8831714750143923;
                analysisWindow[i++] = 0.9237318071138507;
                analysisWindow[i++] = 0.9564486438411792;
                analysisWindow[i++] = 0.980436921516254;
                analysisWindow[i++] = 0.9950862513941622;
                analysisWindow[i++] = 0.9999998807907104;
                analysisWindow[i++] = 0.9950862513941622;
                analysisWindow[i++] = 0.980436921516254;
                analysisWindow[i++] = 0.9564486438411792;
                analysisWindow[i++] = 0.9237318071138507;
                analysisWindow[i++] = 0.8831714750143923;
                analysisWindow[i++] = 0.8358053084091557;
                analysisWindow[i++] = 0.7827930459134753;
                analysisWindow[i++] = 0.7253859844544225;
                analysisWindow[i++] = 0.664957498708051;
                analysisWindow[i++] = 0.6028199244759237;
                analysisWindow[i++] = 0.5402550781223572;
                analysisWindow[i++] = 0.4784837371371775;
                analysisWindow[i++] = 0.4186046012612277;
                analysisWindow[i++] = 0.3615637730491225;
                analysisWindow[i++] = 0.3081242384320031;
                analysisWindow[i++] = 0.2588963861547823;
                analysisWindow[i++] = 0.2143074883388991;
                analysisWindow[i++] = 0.1746017004823187;
                analysisWindow[i++] = 0.1398095420222867;
                analysisWindow[i++] = 0.109931012958803;
                analysisWindow[i++] = 0.08469143835665695;
                analysisWindow[i++] = 0.06381614328063773;
                analysisWindow[i++] = 0.04687785560930633;
                analysisWindow[i++] = 0.03351034209571508;
                analysisWindow[i++] = 0.02316425286944239;
                analysisWindow[i++] = 0.01538179637180364;
                analysisWindow[i++] = 0.009766219918605486;
                analysisWindow[i++] = 0.00582921251391765;
                analysisWindow[i++] = 0.003204540910792425;
                analysisWindow[i++] = 0.00155649129952775;
                analysisWindow[i++] = 0.0005798693076672009;
                if (i == _analysisBuffer.Length)
                {
                    i = 0;
                    synthesisWindow[i++] = 0.001383268826030493;
                    synthesisWindow[i++] = 0.004693233516889175;
                    synthesisWindow[i++] = 0.01132963038463071;
                    synthesisWindow[i++] = 0.02290627305962401;
                    synthesisWindow[i++] = 0.04103697517223798;
                    synthesisWindow[i++] = 0.06718734297862398;
                    synthesisWindow[i++] = 0.1023289581542082;
                    synthesisWindow[i++] = 0.1466429630452565;
                    synthesisWindow[i++] = 0.1993224508365845;
                    synthesisWindow[i++] = 0.2584077906913155;
                    synthesisWindow[i++] = 0.3208854326670262;
                    synthesisWindow[i++] = 0.3828361150899632;
                    synthesisWindow[i++] = 0.4398300842196244;
                    synthesisWindow[i++] = 0.4874375863155073;
                    synthesisWindow[i++] = 0.5216734897597619;
                    synthesisWindow[i++] = 0.5395736470680375;
                    synthesisWindow[i++] = 0.5395736470680375;
                    synthesisWindow[i++] = 0.5216734897597619;
                    synthesisWindow[i++] = 0.4874375863155073;
                    synthesisWindow[i++] = 0.4398300842196244;
                    synthesisWindow[i++] = 0.3828361150899632;
                    synthesisWindow[i++] = 0.3208854326670262;
                    synthesisWindow[i++] = 0.2584077906913155;
                    synthesisWindow[i++] = 0.1993224508365845;
                    synthesisWindow[i++] = 0.1466429630452565;
                    synthesisWindow[i++] = 0.1023289581542082;
                    synthesisWindow[i++] = 0.06718734297862398;
                    synthesisWindow[i++] = 0.04103697517223798;
                    synthesisWindow[i++] = 0.02290627305962401;
                    synthesisWindow[i++] = 0.01132963038463071;
                    synthesisWindow[i++] = 0.004693233516889175;
                    synthesisWindow[i++] = 0.001383268826030493;

                    if (i == _synthesisBuffer.Length)
                    {
                        _wolaToolboxScale = LC_WOLATOOLBOX_SCALE_TATRA;
                    }
                    else
                    {
                        success = false;
                    }
                }
                else
                {
                    success = false;
                }
            }
            else
            {
                success = false;
            }

            // no precomputed window for these lengths: clear the windows
            if (!success)
            {
                // Through ref this replaces both window fields, and the scale falls back to 1.0
                // just as in the Reno path.
                analysisWindow = new DoubleVector(_analysisWindow.Length);
                synthesisWindow = new DoubleVector(_synthesisWindow.Length);
                _wolaToolboxScale = 1.0;
            }
        }

        /// <summary>
        /// Circularly shifts the vector right depending on the block number.
        /// </summary>
        /// <param name="fftLength"></param>
        /// <param name="blockLength"></param>
        /// <param name="blockNumber"></param>
        /// <param name="vector"></param>
        private static void CircularShiftRight(int fftLength, int blockLength, int blockNumber, ComplexVector vector)
        {
            // The shift is a whole number of blocks modulo fftLength / blockLength, which is 4
            // here: block 0 gives ((0 + 2) % 4) * 8 = 16, block 1 gives 24 and block 2 gives 0.
            // fftLength / blockLength must not be 0, and the constructor's fixed sizes ensure
            // that.
            int iShiftPos = ((blockNumber + 2) % (fftLength / blockLength)) * blockLength;
            // Both Copy calls read from circularVector, which is taken before either write, so the
            // two segments come from the unshifted order.
            Vector<System.Numerics.Complex> circularVector = vector.Clone();
            vector.Copy(iShiftPos, 0, fftLength - iShiftPos, circularVector);
            vector.Copy(fftLength - iShiftPos, iShiftPos, 0, circularVector);
        }

        /// <summary>
        /// Circularly shifts the vector left depending on the block number.
        /// </summary>
        /// <param name="fftLength"></param>
        /// <param name="blockLength"></param>
        /// <param name="blockNumber"></param>
        /// <param name="vector"></param>
        private static void CircularShiftLeft(int fftLength, int blockLength, int blockNumber, DoubleVector vector)
        {
            // Uses n instead of n + 2: block 0 gives 0, so the vector is unchanged; block 1 gives
            // 8, and block 5 gives 8 again.
            int iShiftPos = (blockNumber % (fftLength / blockLength)) * blockLength;
            Vector<double> circularVector = vector.Clone();
            // The Copy arguments mirror those in CircularShiftRight, so the same iShiftPos moves
            // the samples the other way.
            vector.Copy(fftLength - iShiftPos, 0, iShiftPos, circularVector);
            vector.Copy(iShiftPos, fftLength - iShiftPos, 0, circularVector);
        }
        #endregion
    }

    /// <summary>
    /// Represents a scalar data type.
    /// </summary>
    /// <typeparam name="T">The value data type.</typeparam>
    public interface IScalar<T> : ICloneable where T : struct, IEquatable<T> 
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        T Value { get; set; }
    }

    /// <summary>
    /// Three stacking options, numbered by default from Even = 0 to RealImaginary = 2.
    /// </summary>
    public enum WolaStacking
    {
        Even,
        Odd,
        RealImaginary
    }
}
