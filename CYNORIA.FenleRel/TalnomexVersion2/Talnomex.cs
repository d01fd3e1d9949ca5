/*
 * Derives front and rear impulse responses by deconvolving a stimulus from recorded responses,
 * scores how well an estimate reproduces a response, and finds a bulk delay from the centroid of
 * the strongest 20-sample window. The max-stable-gain methods take impulse responses, WOLA window
 * pairs and per-band FDAF coefficient matrices into a 256-bin spectrum. They sum the bands with
 * alternating signs and turn the loop response, with and without the delayed coefficient model,
 * into negated 20·log10 magnitudes. CalculateMaxStableGainPostProcess then reduces each 128-bin
 * curve to 25 band minima on the grid from CalculateMecoCenterFrequencies and blends them onto 120
 * points. CalculateSubbandCoefficients builds the per-band coefficient matrices from the
 * responses, the bulk delay and a stored inverse matrix. All methods are static and share no
 * state, and window and matrix data are loaded from embedded resources on each call.
 */
using System;
using System.Linq;
using System.Numerics;
using CYNORIA.FenleRel.IO;

namespace CYNORIA.FenleRel.TalnomexVersion2
{
    public static class Talnomex
    {
        public const bool NyQuistBandEnabled = false;

        /// <summary>
        /// Runs Convolution.Deconvolve once per channel with the same stimulus, so the front and
        /// rear results come from one common input and can be combined later, as
        /// CalculateSubbandCoefficients does.
        /// </summary>
        public static void GetImpulseResponse(
            DoubleVector stimulus,
            DoubleVector frontOmniResponse,
            DoubleVector rearOmniResponse,
            out DoubleVector frontOmniImpulseResponse,
            out DoubleVector rearOmniImpulseResponse)
        {
            frontOmniImpulseResponse = Convolution.Deconvolve(stimulus, frontOmniResponse);
            rearOmniImpulseResponse = Convolution.Deconvolve(stimulus, rearOmniResponse);
        }

        /// <summary>
        /// Predicts the response by passing the stimulus through the impulse response with
        /// Filter.Run (second argument 1) and treats the prediction error as noise. erledB is the
        /// response-to-noise power ratio in dB, and the response must be at least as long as the
        /// stimulus.
        /// </summary>
        public static void EvaluateImpulseResponse(
            DoubleVector stimulus,
            DoubleVector response,
            DoubleVector impulseResponse,
            out double erledB,
            out double validh)
        {
            DoubleVector responseEstimation = Filter.Run(impulseResponse, 1, stimulus);
            // noise is the sample-by-sample difference between the measured response and the
            // prediction.
            DoubleVector noise = response - responseEstimation;

            double responsePower = 0;
            double noisePower = 0;
            // Only the second half of the samples is summed; for 4096 samples that is indices
            // 2048..4095.
            for (int i = stimulus.Length / 2; i < stimulus.Length; i++)
            {
                responsePower += (response[i] * response[i]);
                noisePower += (noise[i] * noise[i]);
            }

            // The 1e-12 in the denominator keeps a zero-noise estimate finite. Example: response
            // power 200 and noise power 2 give a ratio of 100, which becomes 20 dB and so sets
            // validh to 1.
            erledB = (responsePower / (noisePower + 1e-12));
            // A ratio below 1e-12, when the response power is tiny next to the noise, is kept as
            // the raw value 1e-12 and not converted to dB.
            if (erledB < 1e-12)
            {
                erledB = 1e-12;
            }
            else
            {
                erledB = 10 * Math.Log10(erledB);
            }

            validh = 0;
            // validh is 1 when the estimate beats the noise by more than 5 dB, else it stays 0.
            if (erledB > 5)
            {
                validh = 1;
            }
        }

        /// <summary>
        /// Slides a 20-sample window over the magnitude of the response to find where it is
        /// strongest, takes the weighted centroid of the magnitudes inside that window, and backs
        /// off 12 samples from it, clamping at zero. The response needs more than 20 samples, since
        /// with exactly 20 there are no window averages for Max to pick from.
        /// </summary>
        public static uint EstimateBulkDelayCentroid(DoubleVector impulseResponse)
        {
            int length = impulseResponse.Length;
            // One average per start index 0..length-21, so every window lies fully inside the
            // response.
            DoubleVector averageOverWindow = new DoubleVector(length - 20);
            for (int index = 0; index < length - 20; index++)
            {
                double localAverage = 0;
                for (int ii = index; ii < index + 20; ii++)
                {
                    localAverage += Math.Abs(impulseResponse[ii]);
                }
                averageOverWindow[index] = localAverage / 20;
            }

            double averageOverWindowMax = averageOverWindow.Max();
            // Array.IndexOf returns the first start index that reaches the maximum, so ties go to
            // the earliest window.
            int localMaxInIr = Array.IndexOf((double[])averageOverWindow, averageOverWindowMax);

            double totalWeight = 0;
            double totalIr = 0;
            // Weights run 1..20 rather than 0..19. Example: a window starting at 30 with all its
            // magnitude on offset 5 gives weight 6, location 36 and a delay of 36-4-8 = 24.
            for (int i = 0; i < 20; i++)
            {
                var tempIr = Math.Abs(impulseResponse[i + localMaxInIr]);
                totalWeight += tempIr * (i + 1);
                totalIr += tempIr;
            }
            // Floor makes the offset whole, so the value handed to Convert.ToUInt32 is already an
            // integer.
            totalWeight = Math.Floor(totalWeight / totalIr);

            double location = localMaxInIr + totalWeight;
            // A centroid earlier than 12 samples yields a delay of 0 instead of a negative value.
            double outputBulkDelay = Math.Max(location - 4 - 8, 0);
            return Convert.ToUInt32(outputBulkDelay);
        }

        /// <summary>
        /// Builds the omni loop response over 256 bins from the impulse response and the window
        /// spectra, subtracts the bulk-delayed model built from fdafOmni, and returns smoothed
        /// curves for both. The loop-only curve goes to the Fbcoff outputs and the residual curve
        /// to the Fbcon outputs. Taps are placed at every 8th of 256 samples, so nTaps can be at
        /// most 32, and bulkDelay must be below 256.
        /// </summary>
        public static void CalculateMaxStableGainOmni(DoubleVector impulseResponse, uint bulkDelay,
            ComplexMatrix fdafOmni,
            out DoubleVector freq25, out DoubleVector freq120,
            out DoubleVector msgOmniFbcoffSmoothed120, out DoubleVector msgOmniFbconSmoothed120,
            out DoubleVector msgOmniFbcoffSmoothed25, out DoubleVector msgOmniFbconSmoothed25,
            double wolaScaleDb,
            int nTaps)
        {
            // convert the filter coefficients into the form D(w) = [wdCoffs, 0, conj(wCoffs(end:-1:2))]
            int wolaLength = (fdafOmni.ColumnCount - 1) * 2;

            // Both grids are overwritten by the post-process calls at the end.
            freq25 = null;
            freq120 = null;

            FourierTransform fourierTransform = new FourierTransform();
            // The transform is set up for 256 points, and every vector passed to Run below is
            // first resized to 256.
            fourierTransform.Initialize(256);

            DoubleVector wolaAnalysisWindow = CYNORIA.FenleRel.IO.VectorInputOutput.LoadDoubleVectorFromResource("CYNORIA.FenleRel.TalnomexVersion2.Data.AnalysisWindow.txt"); // channelWindow
            DoubleVector wolaSynthesisWindow = CYNORIA.FenleRel.IO.VectorInputOutput.LoadDoubleVectorFromResource("CYNORIA.FenleRel.TalnomexVersion2.Data.SynthesisWindow.txt"); // antiChannelWindow

            // The impulse response is resized to 256 samples and its spectrum taken; h holds the
            // spectrum afterwards.
            ComplexVector h = impulseResponse;
            h.Resize(256);
            fourierTransform.Run(h, false);

            // ks and js become the spectra of the analysis and synthesis windows loaded above.
            ComplexVector ks = wolaAnalysisWindow;
            ks.Resize(256);
            fourierTransform.Run(ks, false);

            ComplexVector js = wolaSynthesisWindow;
            js.Resize(256);
            fourierTransform.Run(js, false);

            // wolaLength comes from the column count: 17 columns give (17-1)*2 = 32 bands, so
            // shift is 256/32 = 8 bins per band. The tap spacing of 8 in the loops below is fixed
            // and equals this shift only for 32 bands.
            int shift = 256 / wolaLength;

            ComplexVector omniRes = new ComplexVector(256);
            ComplexVector temp8s = new ComplexVector(256);
            ComplexMatrix tempFdaf = new ComplexMatrix(nTaps, wolaLength);

            // Expands each tap row into a full conjugate-symmetric spectrum: columns
            // 0..wolaLength/2 are copied, and column wolaLength-m gets the conjugate of column m
            // for m = 1..wolaLength/2-1. With 32 bands, column 31 mirrors column 1 and column 17
            // mirrors column 15.
            for (int i = 0; i < nTaps; i++)
            {
                for (int m = 0; m < wolaLength / 2 + 1; m++)
                {
                    tempFdaf[i, m] = fdafOmni[i, m];
                }
                for (int m = 1; m < wolaLength / 2; m++)
                {
                    tempFdaf[i, wolaLength - m] = Complex.Conjugate(fdafOmni[i, m]);
                }
            }

            ComplexVector left = ks * js; // left : ks * js, to avoid being affected by the shift we multiple one more (sk*js)
            // Bands 0..wolaLength/2-1 are summed here. left is rotated by one shift after each
            // band, so at band m it has moved m shifts. The model term uses the same sign and
            // window product as the loop term.
            for (int m = 0; m < wolaLength / 2; m++)
            {
                omniRes += Math.Pow(-1, m) * left; // left times (-1)^j

                // get signal
                ComplexVector temp = new ComplexVector(256);
                for (int jj = 0; jj < nTaps; jj++)
                {
                    // Putting tap jj at sample jj*8 gives a spectrum that repeats every 32 bins
                    // across the 256, and the rotation by m*shift lines one copy up with band m.
                    temp[jj * 8] = tempFdaf[jj, m];
                }
                fourierTransform.Run(temp, false);
                temp.CircularShift(m * shift);
                temp8s += Math.Pow(-1, m) * left * temp;
                left.CircularShift(shift);
            }

            // This extra rotation steps over band wolaLength/2 (band 16 for 32 bands): that band
            // enters neither sum, yet the later bands stay aligned with their index m.
            left.CircularShift(shift);
            for (int m = wolaLength / 2 + 1; m < wolaLength; m++)
            {
                omniRes += Math.Pow(-1, m) * left;
                // get signal
                ComplexVector temp = new ComplexVector(256);
                for (int jj = 0; jj < nTaps; jj++)
                {
                    temp[jj * 8] = tempFdaf[jj, m];
                }
                fourierTransform.Run(temp, false);
                temp.CircularShift(m * shift);

                temp8s += Math.Pow(-1, m) * left * temp;
                left.CircularShift(shift);
            }

            // Multiplying by the loop spectrum h and dividing by 8 and then by 32 scales the
            // summed window response by 1/256.
            omniRes = omniRes * h / 8 / 32;

            ComplexVector msgOmni = new ComplexVector(omniRes.Length);
            for (int i = 0; i < omniRes.Length; i++)
            {
                // Each bin's magnitude is turned into negated dB, so a bin with magnitude 0.1
                // gives 20.
                msgOmni[i] = -20 * Complex.Log10(Complex.Abs(omniRes[i]));
            }

            ComplexVector bulkDelaySignal = new ComplexVector(256);
            // Transforming a unit impulse at bulkDelay gives the spectrum of a pure
            // bulkDelay-sample delay, which shifts the model in time; the index must lie in
            // 0..255.
            bulkDelaySignal[(int)bulkDelay] = new Complex(1, 0);
            fourierTransform.Run(bulkDelaySignal, false);

            temp8s = temp8s * bulkDelaySignal / 8 / 32;
            // residual is the loop response left after the delayed model is taken away, and its dB
            // curve becomes the Fbcon output.
            var residual = omniRes - temp8s;

            ComplexVector msgfdbc = new ComplexVector(residual.Length);
            for (int i = 0; i < residual.Length; i++)
            {
                msgfdbc[i] = -20 * Complex.Log10(Complex.Abs(residual[i]));
            }

            // wolaScaleDb is added to every bin of both curves.
            msgOmni += wolaScaleDb;
            msgfdbc += wolaScaleDb;

            // 257 / 2 is integer division, so both curves keep bins 0..127, the 128 entries the
            // post-process reads.
            msgOmni.Resize(257 / 2);
            msgfdbc.Resize(257 / 2);

            // Each post-process call rewrites freq25 and freq120 with the same grids, so the
            // second call's values are the ones returned.
            CalculateMaxStableGainPostProcess((DoubleVector)msgOmni, out freq25, out freq120, out msgOmniFbcoffSmoothed25, out msgOmniFbcoffSmoothed120);
            msgfdbc.Resize(257 / 2);
            CalculateMaxStableGainPostProcess((DoubleVector)msgfdbc, out freq25, out freq120, out msgOmniFbconSmoothed25, out msgOmniFbconSmoothed120);
        }

        /// <summary>
        /// Same computation as CalculateMaxStableGainDirectional, but on clones of the inputs in
        /// which bands 0..3 use the omni path instead. In those bands the front weight is 1, the
        /// rear weight is 0, the gain compensation is 0 dB and the taps come from fdafOmni; bands
        /// from 4 up keep the directional settings.
        /// </summary>
        public static void CalculateMaxStableGainHighFrequencyDirectional(
            DoubleVector omniImpulseResponse,
            DoubleVector directionalImpulseResponse,
            uint bulkDelay,
            double beta,
            ComplexMatrix fdafOmni,
            ComplexMatrix fdafDirectional,
            ComplexVector steeringVector,
            ComplexVector mdvrFront,
            ComplexVector mdvrRear,
            DoubleVector gainComp,
            double wolaScaleDb,
            int nTaps,
            out DoubleVector freq25, out DoubleVector freq120,
            out DoubleVector msgHfDirFbcoffSmoothed120, out DoubleVector msgHfDirFbconSmoothed120,
            out DoubleVector msgHfDirFbcoffSmoothed25, out DoubleVector msgHfDirFbconSmoothed25)
        {
            ComplexMatrix tempFdaf = (ComplexMatrix)fdafDirectional.Clone();

            ComplexVector tempMdvrFront = (ComplexVector)mdvrFront.Clone();
            ComplexVector tempMdvrRear = (ComplexVector)mdvrRear.Clone();

            DoubleVector tempGc = (DoubleVector)gainComp.Clone();

            //to extract the directional components, set the first 4   channels MDVR vector to [1 0];
            for (int m = 0; m < 4; m++)
            {
                tempMdvrFront[m] = new Complex(1, 0);
                tempMdvrRear[m] = new Complex(0, 0);
                // A 0 dB entry becomes a factor of 1 once converted to linear gain below.
                tempGc[m] = 0;
                for (int i = 0; i < nTaps; i++)
                {
                    tempFdaf[i, m] = fdafOmni[i, m];
                }
            }

            // convert the filter coefficients into the form D(w) = [wdCoffs, 0, conj(wCoffs(end:-1:2))]
            int wolaLength = (tempFdaf.ColumnCount - 1) * 2;
            freq25 = null;
            freq120 = null;

            //### 1 construct D(w)
            ComplexVector dsFront = (ComplexVector)tempMdvrFront.Clone();
            // The front weights are extended to the full band count, for example 17 to 32 entries.
            // Entry 0 keeps only its real part, and entries 31..17 become the conjugates of 1..15;
            // entry 16 is not read by the band loops.
            dsFront.Resize((tempMdvrFront.Length - 1) * 2);
            dsFront[0] = new Complex(dsFront[0].Real, 0);
            for (int ii = 1; ii < dsFront.Length / 2; ii++)
            {
                dsFront[dsFront.Length - ii] = Complex.Conjugate(dsFront[ii]);
            }

            // The rear weights get the same conjugate-symmetric extension.
            ComplexVector dsRear = (ComplexVector)tempMdvrRear.Clone();
            dsRear.Resize((tempMdvrRear.Length - 1) * 2);
            dsRear[0] = new Complex(dsRear[0].Real, 0);
            for (int ii = 1; ii < dsRear.Length / 2; ii++)
            {
                dsRear[dsRear.Length - ii] = Complex.Conjugate(dsRear[ii]);
            }

            // Gain compensation in dB becomes linear amplitude, for example 6 dB gives 10^(6/20) ≈
            // 1.995. With 16 entries gc has 32: 0..15 converted, 16 set to 0, and 31..17 mirroring
            // 1..15. tempGc therefore needs at least wolaLength/2 entries.
            DoubleVector gc = new DoubleVector(tempGc.Length * 2);
            for (int ii = 0; ii < tempGc.Length; ii++)
            {
                gc[ii] = Math.Pow(10, tempGc[ii] / 20);
            }
            gc[tempGc.Length] = 0;
            for (int ii = 1; ii < tempGc.Length; ii++)
            {
                gc[gc.Length - ii] = gc[ii];
            }

            DoubleVector wolaAnalysisWindow = CYNORIA.FenleRel.IO.VectorInputOutput.LoadDoubleVectorFromResource("CYNORIA.FenleRel.TalnomexVersion2.Data.AnalysisWindow.txt");
            DoubleVector wolaSynthesisWindow = CYNORIA.FenleRel.IO.VectorInputOutput.LoadDoubleVectorFromResource("CYNORIA.FenleRel.TalnomexVersion2.Data.SynthesisWindow.txt");

            FourierTransform fourierTransform = new FourierTransform();
            fourierTransform.Initialize(256);
            ComplexVector h = omniImpulseResponse;
            h.Resize(256);
            ComplexVector hdif = directionalImpulseResponse;
            hdif.Resize(256);
            ComplexVector k = wolaAnalysisWindow;
            k.Resize(256);
            ComplexVector j = wolaSynthesisWindow;
            j.Resize(256);

            fourierTransform.Run(h, false);
            fourierTransform.Run(hdif, false);
            fourierTransform.Run(k, false);
            fourierTransform.Run(j, false);

            // ks is the product of the analysis and synthesis window spectra, the same per-band
            // weighting used in the omni method.
            ComplexVector ks = k * j;

            int shift = 256 / wolaLength;

            ComplexVector dirRes = new ComplexVector(256);
            ComplexVector dirResDif = new ComplexVector(256);
            ComplexVector temp8s = new ComplexVector(256);

            //process tempFdaf to get fft coefficient
            ComplexMatrix tempFDAF = new ComplexMatrix(nTaps, wolaLength);
            // The band coefficients, with the omni taps already copied into bands 0..3, are
            // expanded to a conjugate-symmetric matrix as in the omni method.
            for (int ii = 0; ii < nTaps; ii++)
            {
                for (int m = 0; m < wolaLength / 2 + 1; m++)
                {
                    tempFDAF[ii, m] = tempFdaf[ii, m];
                }
                for (int m = 1; m < wolaLength / 2; m++)
                {
                    tempFDAF[ii, wolaLength - m] = Complex.Conjugate(tempFdaf[ii, m]);
                }
            }
            // The expanded coefficient matrix is passed to TalnomexDebug.Write under a fixed label
            // before use.
            TalnomexDebug.Write(tempFDAF, "CalculateMaxStableGainHighFrequencyDirectional_filterCoef");

            ComplexVector left = ks;
            // For band m, the front and rear loop sums weight the rotated window product by
            // (-1)^m, by that band's front or rear weight and by its linear gain. The model sum
            // uses the same sign and gain with the band's taps.
            for (int m = 0; m < wolaLength / 2; m++)
            {
                dirRes += Math.Pow(-1, m) * left * dsFront[m] * gc[m];
                dirResDif += Math.Pow(-1, m) * left * dsRear[m] * gc[m];
                // get signal
                ComplexVector temp = new ComplexVector(256);
                for (int jj = 0; jj < nTaps; jj++)
                {
                    temp[jj * 8] = tempFDAF[jj, m];
                }
                fourierTransform.Run(temp, false);
                temp.CircularShift(m * shift);

                temp8s += Math.Pow(-1, m) * left * temp * gc[m];
                left.CircularShift(shift);
            }

            // As in the omni method, this extra rotation steps over band wolaLength/2 so that the
            // later bands keep their alignment.
            left.CircularShift(shift);
            for (int m = (wolaLength / 2 + 1); m < wolaLength; m++)
            {
                dirRes += Math.Pow(-1, m) * left * dsFront[m] * gc[m];
                dirResDif += Math.Pow(-1, m) * left * dsRear[m] * gc[m];
                // get signal
                ComplexVector temp = new ComplexVector(256);
                for (int jj = 0; jj < nTaps; jj++)
                {
                    temp[jj * 8] = tempFDAF[jj, m];
                }
                fourierTransform.Run(temp, false);
                temp.CircularShift(m * shift);

                temp8s += Math.Pow(-1, m) * left * temp * gc[m];
                left.CircularShift(shift);
            }

            // ### 4 ###
            ComplexVector dirRespOmni = (dirRes * h + dirResDif * hdif) / 8 / 32;

            // The line above combines the front path through h and the rear path through hdif,
            // scaled by 1/256; temphd is the bulk-delay spectrum applied to the model.
            ComplexVector temphd = new ComplexVector(256);
            temphd[(int)bulkDelay] = new Complex(1, 0);
            fourierTransform.Run(temphd, false);
            temp8s = temp8s * temphd / 8 / 32;

            // msgfdbc is the directional loop response minus the delayed model.
            ComplexVector msgfdbc = dirRespOmni - temp8s;
            ComplexVector msgfdbcOff = new ComplexVector(temp8s.Length);
            ComplexVector msgfdbcOn = new ComplexVector(temp8s.Length);
            for (int ii = 0; ii < msgfdbcOff.Length; ii++)
            {
                msgfdbcOff[ii] = -20 * Complex.Log10(Complex.Abs(msgfdbc[ii]));
                msgfdbcOn[ii] = -20 * Complex.Log10(Complex.Abs(dirRespOmni[ii]));
            }

            msgfdbcOn += wolaScaleDb;
            msgfdbcOff += wolaScaleDb;

            msgfdbcOn.Resize(257 / 2);
            // The curve from dirRespOmni alone goes to the Fbcoff outputs and the residual curve
            // to the Fbcon outputs, the same pairing as in the omni method.
            CalculateMaxStableGainPostProcess((DoubleVector)msgfdbcOn, out freq25, out freq120, out msgHfDirFbcoffSmoothed25, out msgHfDirFbcoffSmoothed120);
            msgfdbcOff.Resize(257 / 2);
            CalculateMaxStableGainPostProcess((DoubleVector)msgfdbcOff, out freq25, out freq120, out msgHfDirFbconSmoothed25, out msgHfDirFbconSmoothed120);
        }

        /// <summary>
        /// Computes the directional loop response from the omni and directional impulse responses,
        /// weighted per band by mdvrFront, mdvrRear and gainComp. It then subtracts the
        /// bulk-delayed model built from fdafDirectional and returns the smoothed curves. Unlike
        /// the high-frequency variant, every band uses the given weights and coefficients.
        /// </summary>
        public static void CalculateMaxStableGainDirectional(
            DoubleVector omniImpulseResponse,
            DoubleVector directionalImpulseResponse,
            uint bulkDelay,
            double beta,
            ComplexMatrix fdafDirectional,
            ComplexVector steeringVector,
            ComplexVector mdvrFront,
            ComplexVector mdvrRear,
            DoubleVector gainComp,
            double wolaScaleDb,
            int nTaps,
            out DoubleVector freq25, out DoubleVector freq120,
            out DoubleVector msgDirFbcoffSmoothed120, out DoubleVector msgDirFbconSmoothed120,
            out DoubleVector msgDirFbcoffSmoothed25, out DoubleVector msgDirFbconSmoothed25)
        {
            // convert the filter coefficients into the form D(w) = [wdCoffs, 0, conj(wCoffs(end:-1:2))]
            int wolaLength = (fdafDirectional.ColumnCount - 1) * 2;
            freq25 = null;
            freq120 = null;

            //### 1 construct D(w) ###
            ComplexVector dsFront = (ComplexVector)mdvrFront.Clone();
            // Front and rear band weights are extended to conjugate-symmetric form exactly as in
            // the high-frequency variant.
            dsFront.Resize((mdvrFront.Length - 1) * 2);
            dsFront[0] = new Complex(dsFront[0].Real, 0);
            for (int i = 1; i < dsFront.Length / 2; i++)
            {
                dsFront[dsFront.Length - i] = Complex.Conjugate(dsFront[i]);
            }

            ComplexVector dsRear = (ComplexVector)mdvrRear.Clone();
            dsRear.Resize((mdvrRear.Length - 1) * 2);
            dsRear[0] = new Complex(dsRear[0].Real, 0);
            for (int i = 1; i < dsRear.Length / 2; i++)
            {
                dsRear[dsRear.Length - i] = Complex.Conjugate(dsRear[i]);
            }

            // gainComp in dB becomes linear amplitude over 2*gainComp.Length bands, with the
            // middle entry set to 0 and the upper half mirroring the lower.
            DoubleVector gc = new DoubleVector(gainComp.Length * 2);
            for (int i = 0; i < gainComp.Length; i++)
            {
                gc[i] = Math.Pow(10, gainComp[i] / 20);
            }
            gc[gainComp.Length] = 0;
            for (int i = 1; i < gainComp.Length; i++)
            {
                gc[gc.Length - i] = gc[i];
            }

            DoubleVector wolaAnalysisWindow = CYNORIA.FenleRel.IO.VectorInputOutput.LoadDoubleVectorFromResource("CYNORIA.FenleRel.TalnomexVersion2.Data.AnalysisWindow.txt");
            DoubleVector wolaSynthesisWindow = CYNORIA.FenleRel.IO.VectorInputOutput.LoadDoubleVectorFromResource("CYNORIA.FenleRel.TalnomexVersion2.Data.SynthesisWindow.txt");

            FourierTransform fourierTransform = new FourierTransform();
            fourierTransform.Initialize(256);
            ComplexVector h = omniImpulseResponse;
            h.Resize(256);
            ComplexVector hdif = directionalImpulseResponse;
            hdif.Resize(256);
            ComplexVector k = wolaAnalysisWindow;
            k.Resize(256);
            ComplexVector j = wolaSynthesisWindow;
            j.Resize(256);

            fourierTransform.Run(h, false);
            fourierTransform.Run(hdif, false);
            fourierTransform.Run(k, false);
            fourierTransform.Run(j, false);

            ComplexVector ks = k * j;

            int shift = 256 / wolaLength;

            ComplexVector dirRes = new ComplexVector(256);
            ComplexVector dirResDif = new ComplexVector(256);
            ComplexVector temp8s = new ComplexVector(256);

            // process tempFdaf to get fft coefficient
            ComplexMatrix tempFDAF = new ComplexMatrix(nTaps, wolaLength);
            // The band coefficients are expanded to a conjugate-symmetric matrix in the same way
            // as in the omni method.
            for (int i = 0; i < nTaps; i++)
            {
                for (int m = 0; m < wolaLength / 2 + 1; m++)
                {
                    tempFDAF[i, m] = fdafDirectional[i, m];
                }
                for (int m = 1; m < wolaLength / 2; m++)
                {
                    tempFDAF[i, wolaLength - m] = Complex.Conjugate(fdafDirectional[i, m]);
                }
            }
            TalnomexDebug.Write(tempFDAF, "CalculateMaxStableGainDirectional_filterCoef");
            ComplexVector left = ks;
            // Band loops as in the high-frequency variant: sign (-1)^m, the band's weight and its
            // linear gain per term, with left rotated by one shift after each band.
            for (int m = 0; m < wolaLength / 2; m++)
            {
                dirRes += Math.Pow(-1, m) * left * dsFront[m] * gc[m];
                dirResDif += Math.Pow(-1, m) * left * dsRear[m] * gc[m];
                // get signal
                ComplexVector temp = new ComplexVector(256);
                for (int jj = 0; jj < nTaps; jj++)
                {
                    temp[jj * 8] = tempFDAF[jj, m];
                }
                fourierTransform.Run(temp, false);
                temp.CircularShift(m * shift);

                temp8s += Math.Pow(-1, m) * left * temp * gc[m];
                left.CircularShift(shift);
            }

            // This extra rotation steps over band wolaLength/2 so that the bands after it stay
            // aligned.
            left.CircularShift(shift);
            for (int m = (wolaLength / 2 + 1); m < wolaLength; m++)
            {
                dirRes += Math.Pow(-1, m) * left * dsFront[m] * gc[m];
                dirResDif += Math.Pow(-1, m) * left * dsRear[m] * gc[m];

                // get signal
                ComplexVector temp = new ComplexVector(256);
                for (int jj = 0; jj < nTaps; jj++)
                {
                    temp[jj * 8] = tempFDAF[jj, m];
                }
                fourierTransform.Run(temp, false);
                temp.CircularShift(m * shift);

                temp8s += Math.Pow(-1, m) * left * temp * gc[m];
                left.CircularShift(shift);
            }

            // ### 4 ###
            ComplexVector dirRespOmni = (dirRes * h + dirResDif * hdif) / 8 / 32;

            // The delay spectrum from a unit impulse at bulkDelay shifts the model before it is
            // subtracted.
            ComplexVector temphd = new ComplexVector(256);
            temphd[(int)bulkDelay] = new Complex(1, 0);
            fourierTransform.Run(temphd, false);
            temp8s = temp8s * temphd / 8 / 32;

            ComplexVector msgfdbc = dirRespOmni - temp8s;
            ComplexVector msgfdbcOff = new ComplexVector(temp8s.Length);
            ComplexVector msgfdbcOn = new ComplexVector(temp8s.Length);
            for (int i = 0; i < msgfdbcOff.Length; i++)
            {
                msgfdbcOff[i] = -20 * Complex.Log10(Complex.Abs(msgfdbc[i]));
                msgfdbcOn[i] = -20 * Complex.Log10(Complex.Abs(dirRespOmni[i]));
            }

            msgfdbcOn += wolaScaleDb;
            msgfdbcOff += wolaScaleDb;

            msgfdbcOn.Resize(257 / 2);
            // The loop-only curve goes to the Fbcoff outputs and the residual curve to the Fbcon
            // outputs.
            CalculateMaxStableGainPostProcess((DoubleVector)msgfdbcOn, out freq25, out freq120, out msgDirFbcoffSmoothed25, out msgDirFbcoffSmoothed120);

            msgfdbcOff.Resize(257 / 2);
            CalculateMaxStableGainPostProcess((DoubleVector)msgfdbcOff, out freq25, out freq120, out msgDirFbconSmoothed25, out msgDirFbconSmoothed120);
        }

        /// <summary>
        /// Averages msgTalnomexOn minus msgTalnomexOff over indices 2..Length-2, leaving out the
        /// first two points and the last. With 120 points that is indices 2..118, 117 differences
        /// divided by 120-3 = 117, so the vectors need more than 3 entries.
        /// </summary>
        public static double CalculateOverallMsgImprovement(DoubleVector msgTalnomexOff, DoubleVector msgTalnomexOn)
        {
            double result = 0;
            for (int i = 2; i < msgTalnomexOff.Length - 1; i++)
            {
                result += (msgTalnomexOn[i] - msgTalnomexOff[i]);
            }
            return result / (msgTalnomexOff.Length - 3);
        }

        /// <summary>
        /// Reduces a 128-bin dB curve to 25 band values by taking the minimum in each band, then
        /// spreads them to 120 points with a sigmoid blend between neighbouring band centres. Bins
        /// are 20000/2/128 = 78.125 Hz wide, so 4 bins span 312.5 Hz and 8 bins span 625 Hz, the
        /// two centre spacings of CalculateMecoCenterFrequencies(24).
        /// </summary>
        static void CalculateMaxStableGainPostProcess(DoubleVector msgDb,
            out DoubleVector freq25, out DoubleVector freq120, out DoubleVector msgSmoothed25, out DoubleVector msgSmoothed120)
        {
            DoubleVector freq = new DoubleVector(128);
            for (int i = 0; i < 128; i++)
            {
                freq[i] = i * 20000.0 / 2 / 128;
            }

            DoubleVector at25 = CalculateMecoCenterFrequencies(24);
            freq25 = (DoubleVector)at25.Clone();
            msgSmoothed25 = new DoubleVector(25);
            // Bands 0..16 take the minimum of 4 bins each (0-3 up to 64-67), and bands 17..23 the
            // minimum of 8 bins each (68-75 up to 116-123). Band 24 takes the minimum of the last
            // 4 bins, 124-127 for a 128-entry input.
            for (int i = 0; i < 17; i++)
            {
                msgSmoothed25[i] = GetMin(msgDb, i * 4, i * 4 + 3);
            }
            for (int i = 17; i < 24; i++)
            {
                msgSmoothed25[i] = GetMin(msgDb, 68 + (i - 17) * 8, 68 + (i - 17) * 8 + 7);
            }
            msgSmoothed25[24] = GetMin(msgDb, msgDb.Length - 4, msgDb.Length - 1);
            TalnomexDebug.Write(msgSmoothed25, "CalculateMaxStableGainPostProcess.msgSmoothed25");

            // Each of the 24 gaps between neighbouring centres gets 5 points at 1/5..5/5 of the
            // way, so the fifth point of gap m equals at25[m+1]. Example: between 156.25 and
            // 468.75 the points are 218.75, 281.25, 343.75, 406.25 and 468.75.
            DoubleVector at120 = new DoubleVector(120);
            for (int m = 0; m < 24; m++)
            {
                for (int jj = 0; jj < 5; jj++)
                {
                    at120[m * 5 + jj] = at25[m] + (jj + 1) * (at25[m + 1] - at25[m]) / 5;
                }
            }
            TalnomexDebug.Write(at120, "CalculateMaxStableGainPostProcess.interMsgFreq");

            freq120 = (DoubleVector)at120.Clone();

            msgSmoothed120 = new DoubleVector(120);
            for (int m = 0; m < 24; m++)
            {
                double x1 = at25[m];
                double x2 = at25[m + 1];
                double y1 = msgSmoothed25[m];
                double y2 = msgSmoothed25[m + 1];

                for (int jj = 0; jj < 5; jj++)
                {
                    double x = at120[m * 5 + jj];
                    // a places the point relative to the gap midpoint in units of the gap width,
                    // from -0.3 for the first point to 0.5 for the last. b = 1/(1+e^(-8a)) then
                    // runs from about 0.083 to about 0.982, so the last point is nearly y2 and the
                    // first leans toward y1.
                    double a = (x - 0.5 * (x2 + x1)) / (x2 - x1);
                    double b = 1 / (1 + Math.Exp(-8 * a));

                    double y = b * y2 + (1 - b) * y1;
                    msgSmoothed120[m * 5 + jj] = y;
                }
            }
        }

        /// <summary>
        /// Stretches gainComp to desiredLength by repeating entries: entry 0 once, entries
        /// 1..(desiredLength-gainComp.Length) twice each, and the rest once. Example: 17 entries to
        /// 25 gives 1 + 8*2 + 8 = 25. The difference must stay below gainComp.Length so that the
        /// doubled indices exist.
        /// </summary>
        static DoubleVector AdjustGainCompenstationLength(DoubleVector gainComp, int desiredLength = 25)
        {
            if (gainComp == null) throw new ArgumentNullException("gainComp");
            if (desiredLength <= gainComp.Length)
                throw new ArgumentOutOfRangeException("desiredLength", "The desired length shouold be greater than the length of the input gain compenstation vector.");
            DoubleVector result = new DoubleVector(desiredLength);
            int k = 0;
            result[k++] = gainComp[0];
            for (int m = 1; m < desiredLength - gainComp.Length + 1; m++)
            {
                result[k++] = gainComp[m];
                result[k++] = gainComp[m];
            }
            for (int m = desiredLength - gainComp.Length + 1; m < gainComp.Length; m++)
            {
                result[k++] = gainComp[m];
            }
            return result;
        }

        /// <summary>
        /// Returns the minimum over the inclusive range start..end; an empty range (start &gt; end)
        /// returns 0.
        /// </summary>
        static double GetMin(DoubleVector vector, int start, int end)
        {
            double? result = null;
            for (int i = start; i <= end; i++)
            {
                result = result.HasValue ? Math.Min(result.Value, vector[i]) : vector[i];
            }
            if (!result.HasValue) return 0;
            return result.Value;
        }

        /// <summary>
        /// Lists start, start+step, ... up to end, with the length worked out first. Example: start
        /// 0, step 0.5, end 2 gives (2-0)/0.5+1 = 5 entries: 0, 0.5, 1, 1.5, 2.
        /// </summary>
        static DoubleVector CreateVectorByStep(double start, double step, double end)
        {
            int resultLength = (int)((end - start) / step + 1);
            DoubleVector result = new DoubleVector(resultLength);
            int k = 0;
            for (double index = start; index <= end; index += step)
            {
                result[k++] = index;
            }
            return result;
        }

        /// <summary>
        /// For each of 17 bands, correlates the delayed front spectrum, and the band's weighted
        /// front-plus-rear spectrum, with nTaps phase terms 8 samples apart under the squared
        /// window magnitude. Multiplying by the stored aInverse matrix then gives that band's
        /// column of coefficients. The outputs have nTaps rows and 17 columns, and aInverse must be
        /// sized for nTaps.
        /// </summary>
        public static void CalculateSubbandCoefficients(
            DoubleVector frontOmniImpulseResponse,
            DoubleVector rearOmniImpulseResponse,
            uint bulkDelay,
            int nTaps,
            ComplexVector mvdrFront, ComplexVector mvdrRear,
            out ComplexMatrix omniFilterCoef,
            out ComplexMatrix dirFilterCoef)
        {
            Complex img = new Complex(0, 1);

            DoubleVector w = new DoubleVector(256);
            ComplexVector expdelay = new ComplexVector(256);
            // expdelay holds the linear phase exp(i·bulkDelay·2πk/256) over the 256 bins; it is
            // rotated together with the responses below.
            for (int i = 0; i < 256; i++)
            {
                w[i] = i * 2 * Math.PI / 256;
                expdelay[i] = Complex.Exp(img * bulkDelay * w[i]);
            }

            DoubleVector wolaAnalysisWindow = CYNORIA.FenleRel.IO.VectorInputOutput.LoadDoubleVectorFromResource("CYNORIA.FenleRel.TalnomexVersion2.Data.AnalysisWindow.txt");

            FourierTransform fourierTransform = new FourierTransform();
            fourierTransform.Initialize(256);

            // temp is the analysis window's spectrum. It is never rotated, so it stays the
            // weighting for every band.
            ComplexVector temp = wolaAnalysisWindow;
            temp.Resize(256);
            fourierTransform.Run(temp, false);

            ComplexVector hbfront = frontOmniImpulseResponse;
            hbfront.Resize(256);
            fourierTransform.Run(hbfront, false);

            ComplexVector hbrear = rearOmniImpulseResponse;
            hbrear.Resize(256);
            fourierTransform.Run(hbrear, false);

            DoubleMatrix ainverse = CYNORIA.FenleRel.IO.MatrixInputOutput.LoadDoubleMatrixFromResource("CYNORIA.FenleRel.TalnomexVersion2.Data.aInverse.txt");

            omniFilterCoef = new ComplexMatrix(nTaps, 17);
            dirFilterCoef = new ComplexMatrix(nTaps, 17);
            for (int i = 0; i < 17; i++)
            {
                // hb mixes the two microphone spectra with this band's weights; the omni
                // coefficients below use hbfront alone.
                ComplexVector hb = hbfront * mvdrFront[i] + hbrear * mvdrRear[i];
                ComplexVector c = new ComplexVector(nTaps);
                for (int j = 0; j < nTaps; j++)
                {
                    for (int m = 0; m < 256; m++)
                    {
                        // temp times its conjugate is the squared window magnitude, and
                        // exp(i·8·j·w) is the phase of tap j, since taps are 8 samples apart; c[j]
                        // sums over all 256 bins.
                        c[j] = c[j] + temp[m] * Complex.Conjugate(temp[m]) * hbfront[m] * expdelay[m] * Complex.Exp(img * 8 * j * w[m]);
                    }
                }
                // The product of aInverse and c gives this band's nTaps coefficients, stored as
                // column i.
                ComplexVector ftemp1 = ComplexMatrix.DotProduct(ainverse, c);
                for (int jj = 0; jj < omniFilterCoef.RowCount; jj++)
                {
                    omniFilterCoef[jj, i] = ftemp1[jj];
                }

                // c is cleared before reuse, because the second accumulation adds onto it.
                c.Set(0);
                for (int j = 0; j < nTaps; j++)
                {
                    for (int m = 0; m < 256; m++)
                    {
                        c[j] = c[j] + temp[m] * Complex.Conjugate(temp[m]) * hb[m] * expdelay[m] * Complex.Exp(img * 8 * j * w[m]);
                    }
                }
                var ftemp2 = ComplexMatrix.DotProduct(ainverse, c);
                for (int jj = 0; jj < dirFilterCoef.RowCount; jj++)
                {
                    dirFilterCoef[jj, i] = ftemp2[jj];
                }

                // Rotating the responses and the delay phase by 8 bins brings the next band under
                // the fixed window; after 17 bands they have turned 136 bins in all.
                hbfront.CircularShift(-8);
                hbrear.CircularShift(-8);
                expdelay.CircularShift(-8);
            }

            // Columns 0, 1 and 16 are zeroed in both matrices after the loop, so those bands carry
            // no coefficients whatever the responses.
            for (int i = 0; i < nTaps; i++)
            {
                omniFilterCoef[i, 0] = 0;
                omniFilterCoef[i, 1] = 0;
                omniFilterCoef[i, 16] = 0;
                dirFilterCoef[i, 0] = 0;
                dirFilterCoef[i, 1] = 0;
                dirFilterCoef[i, 16] = 0;
            }
        }

        /// <summary>
        /// Adds the scalar volumeControl and the constant -0.6747 to the sum of the three gain
        /// vectors, which therefore need equal lengths. frequencies is the 25-point grid from
        /// CalculateMecoCenterFrequencies(24).
        /// </summary>
        public static void CalculateDigitalGain(int volumeControl,
            DoubleVector expGain,
            DoubleVector productionGainAdjust,
            DoubleVector fogShaping,
            out DoubleVector digitalGain,
            out DoubleVector frequencies)
        {
            frequencies = CalculateMecoCenterFrequencies(24);
            digitalGain = volumeControl + expGain + productionGainAdjust + fogShaping + -0.6747;
        }

        /// <summary>
        /// Builds mecoChannelCount centres in two runs, 312.5 Hz apart at the low end and then 625
        /// Hz apart up to 9375, and puts 10000 in the extra last slot. For 24, the first run gives
        /// 17 values from 156.25 to 156.25 + 8*625 = 5156.25. The second starts at 9*625 = 5625 and
        /// gives 7 values up to 9375, and entry 24 is 10000.
        /// </summary>
        public static DoubleVector CalculateMecoCenterFrequencies(int mecoChannelCount)
        {
            DoubleVector mecoCenterFrequencies = new DoubleVector(mecoChannelCount + 1);
            double step = 312.5;
            double headerHigh = 156.25 + (mecoChannelCount - 16) * 20000.0 / 32;
            double frequency = 156.25;

            int k = 0;

            while (frequency <= headerHigh && k < mecoChannelCount)
            {
                mecoCenterFrequencies[k++] = frequency;
                frequency += step;
            }
            frequency = (mecoChannelCount - 16 + 1) * 20000.0 / 32;
            step = 625;
            headerHigh = 9375;
            while (frequency <= headerHigh && k < mecoChannelCount)
            {
                mecoCenterFrequencies[k++] = frequency;
                frequency += step;
            }

            mecoCenterFrequencies[mecoChannelCount] = 10000;

            TalnomexDebug.Write(mecoCenterFrequencies, "mecoCenterFrequencies");

            return mecoCenterFrequencies;
        }

        // Below are helper methods
        public static void CalculateCenterFrequencies(int mecoChannelCount, out DoubleVector wolaCenterFrequencies, out DoubleVector mecoCenterFrequencies)
        {
            // wolaCenterFrequencies holds 156.25 followed by 625, 1250, ... 9375 in steps of 625,
            // 16 entries. mecoCenterFrequencies follows the same two runs as
            // CalculateMecoCenterFrequencies, since 20000/2/16 equals 20000/32 = 625, but has only
            // mecoChannelCount entries and no 10000 endpoint.
            wolaCenterFrequencies = new DoubleVector(16);
            mecoCenterFrequencies = new DoubleVector(mecoChannelCount);

            wolaCenterFrequencies[0] = 156.25;

            double stepLow = 625;
            double headerHigh = 9375;
            double i = 625;

            int k = 1;
            while (i <= headerHigh && k < wolaCenterFrequencies.Length)
            {
                wolaCenterFrequencies[k++] = i;
                i += stepLow;
            }

            double headerLow = 156.25;
            double stepHigh = 312.5;
            headerHigh = headerLow + (mecoChannelCount - 16) * 20000.0 / 2 / 16;
            i = headerLow;
            k = 0;
            while (i <= headerHigh && k < mecoCenterFrequencies.Length)
            {
                mecoCenterFrequencies[k++] = i;
                i += stepHigh;
            }
            i = (mecoChannelCount - 16 + 1) * 20000.0 / 2 / 16;
            stepHigh = 625;
            headerHigh = 9375;

            while (i <= headerHigh && k < mecoCenterFrequencies.Length)
            {
                mecoCenterFrequencies[k++] = i;
                i += stepHigh;
            }
        }

        /// <summary>
        /// Rounds the real and imaginary parts separately with the same mode; with 0 decimals and
        /// the default AwayFromZero, 2.5 - 1.5i becomes 3 - 2i.
        /// </summary>
        public static Complex ComplexRound(Complex a, int decimals, MidpointRounding mode = MidpointRounding.AwayFromZero)
        {
            return new Complex(Math.Round(a.Real, decimals, mode), Math.Round(a.Imaginary, decimals, mode));
        }

        /// <summary>
        /// Expands an 18-entry vector to the given length, which must be at least 18. Entries 0..4
        /// are kept, entries 5..(length-14) are repeated twice each, and the rest are copied once.
        /// Example for 24: new 5..16 come from old 5,5,6,6,...,10,10 and new 17..23 from old
        /// 11..17. The caller's variable is replaced by the new vector.
        /// </summary>
        public static void AdjustChannelLength(int length, ref DoubleVector vector)
        {
            DoubleVector newResult = new DoubleVector(length);
            for (int i = 0; i < 5; i++)
            {
                newResult[i] = vector[i];
            }
            int oldIndex = 4;
            for (int newIndex = 5; newIndex < 5 + (length - 18) * 2; newIndex++)
            {
                // oldIndex advances only on odd newIndex, which pairs each old entry with two new
                // slots.
                oldIndex = oldIndex + newIndex % 2;
                newResult[newIndex] = vector[oldIndex];
            }
            for (int i = 5 + (length - 18) * 2; i < length; i++)
            {
                newResult[i] = vector[i - (length - 18)];
            }

            vector = newResult;
        }
    }
}
