using System;
using System.Linq;
using System.Numerics;

using CYNORIA;
using CYNORIA.FenleRel.IO;

namespace CYNORIA.FenleRel.TalnomexVersion1
{
	/// <summary>
	/// Implements algorithms pertinent to the Feedback Cancellation and Impulse Response Calculation (TALNOMEX) methods.
	/// </summary>
	public static class Talnomex
	{
		/// <summary>
		/// TALNOMEX now supports configurations that have Nyquist bands. Configurations without this Nyquist
		/// band will use a different limiter gain scaling array.
		/// </summary>
		public const bool NyQuistBandEnabled = false;


        /// <summary>
        /// Calculates the front omni and rear omni impulse responses based on the measured stimulus and omni responses.
        /// </summary>
        public static void GetImpulseResponse(DoubleVector stimulus, DoubleVector frontOmniResponse, DoubleVector rearOmniResponse, out DoubleVector frontOmniImpulseResponse, out DoubleVector rearOmniImpulseResponse)
        {
            frontOmniImpulseResponse = Convolution.Deconvolve(stimulus, frontOmniResponse);
            rearOmniImpulseResponse = Convolution.Deconvolve(stimulus, rearOmniResponse);
        }

		/// <summary>
		/// Calculates the front omni impulse response based on the measured volume control response.
		/// </summary>
		public static void GetImpulseResponse(DoubleVector stimulus, DoubleVector frontOmniResponse, out DoubleVector frontOmniImpulseResponse )
		{
			frontOmniImpulseResponse = Convolution.Deconvolve(stimulus, frontOmniResponse);
		}
				
		/// <summary>
		/// Summarizes the quality of the impulse response based on error to reulst where smaller is better.
		/// </summary>
		public static void EvaluateImpulseResponse(DoubleVector stimulus, DoubleVector response, DoubleVector impulseResponse, out double erledB, out double validh)
		{
			DoubleVector estimatedRespondse = Filter.Run(impulseResponse, (DoubleScalar)1.0, stimulus);
			DoubleVector err = response - estimatedRespondse;

			double pwrResp = 0.0;
			double pwrErr = 0.0;
			// Only the second half of each signal is summed, so the leading samples, where the
			// filter output is still building up from zero state, do not count toward either
			// power.
			for (int i = stimulus.Length/2; i < stimulus.Length; i++)
			{
				pwrResp += response[i] * response[i];
				pwrErr += err[i] * err[i];
			}

			// The ratio is a linear power ratio. The 1e-12 keeps the division finite when the
			// estimate matches the response exactly.
			erledB = pwrResp / (pwrErr + 1e-12);

			// A ratio below 1e-12 is stored as 1e-12 without taking the log, so erledB then holds
			// a linear floor, not a dB value. For example, pwrResp = 100 and pwrErr = 1 give
			// 10·log10(100) = 20 dB.
			if (erledB < 1e-12)
				erledB = 1e-12;
			else
				erledB = 10.0 * Math.Log10(erledB);

			validh = 0.0;
			// validh is 1 when the error is more than 5 dB below the response; otherwise it is 0.
			if (erledB > 5)
				validh = 1.0;
		}

		/// <summary>
		/// Esitmates the Bulk Delay.
		/// </summary>
		public static uint EstimateBulkDelayCentroid(DoubleVector impulseResponse)
		{
			// The length must exceed 20, or the averaging vector below gets a negative size.
			int n = impulseResponse.Length;

			// This holds a moving average of |h| over 20 samples. For example, n = 256 gives 236
			// averages, each covering samples i to i+19.
			DoubleVector avgEnergy = new DoubleVector(n - 20);
			for (int i = 0; i < n - 20; i++)
			{
				double temp = 0;
				for (int k = i; k < i + 20; k++)
					temp += Math.Abs(impulseResponse[k]);

				avgEnergy[i] = temp / 20.0;
			}

			double max_value = avgEnergy.Max();
			// IndexOf returns the first position of the maximum, so with ties the earliest window
			// wins.
			int idx = Array.IndexOf((double[])avgEnergy, max_value);

			double weightedSum = 0;
			double magnitudeSum = 0;
			// This is the centroid of |h| inside the 20-sample window that starts at the peak.
			// Weights run 1 to 20, so centroid lies between 1 and 20. Because idx is at most n-21, i
			// + idx never passes n-1.
			for (int i = 0; i < 20; i++)
			{
				double magnitude = Math.Abs(impulseResponse[i + idx]);
				weightedSum += magnitude * (i + 1);
				magnitudeSum += magnitude;
			}

			double centroid = Math.Floor( weightedSum / magnitudeSum);
			double index = idx + centroid;
			// A total of 12 samples is taken off the centroid position, and the result is clamped
			// at 0. For example, idx = 30 and a centroid of 5 give 35 - 12 = 23.
			double bulkDelay = Math.Max(index + (-4) - 8, 0);

			// The value is a non-negative whole number here, so the conversion only changes its
			// type.
			return Convert.ToUInt32(bulkDelay);
		}

		/// <summary>
		/// Calculates the Maximum Stable Gain (MSG) based on a 256-point FFT.
		/// </summary>
		public static void CalculateMaxStableGainOmni(DoubleVector impulseResponse, uint bulkDelay, ComplexMatrix fdafOmni, out DoubleVector msgOmniFbcoffSmoothed80, out DoubleVector msgOmniFbconSmoothed80, out DoubleVector msgOmniFbcoffSmoothed17, out DoubleVector msgOmniFbconSmoothed17, double wolaScaleDb, int nTaps)
		{
			// n is the full subband spectrum length, rebuilt from the n/2+1 stored columns. For
			// example, 9 columns give n = 16 and factor = 256/16 = 16. Integer division means 256
			// should be a multiple of n.
			int n = (fdafOmni.ColumnCount - 1) * 2;
			FourierTransform fft = new FourierTransform();
			fft.Initialize(256);

			// load window data
			DoubleVector window_a = VectorInputOutput.LoadDoubleVectorFromResource("CYNORIA.FenleRel.TalnomexVersion1.Data.AnalysisWindow.txt");
			DoubleVector window_s = VectorInputOutput.LoadDoubleVectorFromResource("CYNORIA.FenleRel.TalnomexVersion1.Data.SynthesisWindow.txt");

			// irSpec = fft( imp_omni_front, 256 )
			ComplexVector impSpec = (ComplexVector)impulseResponse;
			impSpec.Resize(256);
			fft.Run(impSpec, false);

			// winanSpec = fft(wanaroundle,256)
			ComplexVector winAnalysisSpec = (ComplexVector)window_a;
			winAnalysisSpec.Resize(256);
			fft.Run(winAnalysisSpec, false);

			// winsynSpec = fft(winsynround,256)
			ComplexVector winSynthesisSpec = (ComplexVector)window_s;
			winSynthesisSpec.Resize(256);
			fft.Run(winSynthesisSpec, false);

			// factor=256/n
			int factor = 256 / n;

			// sumLoopsOpenLoop = zeros(256,1)
			ComplexVector sumLoopsOpenLoop = new ComplexVector(256);

			// sumLoopsSubband = zeros(256,1)
			ComplexVector sumLoopsSubband = new ComplexVector(256);

			// Wopt_spec(1:9,:) 
			ComplexMatrix optimalWeightSpec = new ComplexMatrix(nTaps, n);
			// This builds the full n-point spectrum from the stored half by conjugate symmetry.
			// Column 0 and column n/2 are copied once and not mirrored. fdafOmni must have at
			// least nTaps rows.
			for (int index_y = 0; index_y < nTaps; index_y++)
			{
				for (int index_x = 0; index_x < n / 2 + 1; index_x++)
					optimalWeightSpec[index_y, index_x] = fdafOmni[index_y, index_x];

				for (int index_x = 1; index_x < n / 2; index_x++)
					optimalWeightSpec[index_y, n - index_x] = Complex.Conjugate(fdafOmni[index_y, index_x]);
			}

			// winSpecCircshift = winanSpec . * winsynSpec
			ComplexVector winSpecCircshift = winAnalysisSpec * winSynthesisSpec;
			// for k = 0
			// to 4
			for (int k = 0; k < n / 2; k++)
			{
				//   sumLoopsOpenLoop = sumLoopsOpenLoop + (-1)^k * winSpecCircshift
				sumLoopsOpenLoop += Math.Pow(-1, k) * winSpecCircshift;

				//   wCircshift1 = zeros(256,1)
				ComplexVector optimalWeightSpecTemp1 = new ComplexVector(256);

				//   wCircshift1(1:8:72) = Wopt_spec(1:9,k+1)
				for (int i = 0; i < nTaps; i++)
					optimalWeightSpecTemp1[i * 8] = optimalWeightSpec[i, k];

				//   wFilt1 = fft(wCircshift1)
				fft.Run(optimalWeightSpecTemp1, false);

				//   wCircshift1 = circshift(wFilt1, k * factor)
				optimalWeightSpecTemp1.CircularShift(k * factor);

				//   sumLoopsSubband = sumLoopsSubband + (-1)^k * winSpecCircshift . * wCircshift1
				sumLoopsSubband += Math.Pow(-1, k) * winSpecCircshift * optimalWeightSpecTemp1;

				//   winSpecCircshift = circshift(winSpecCircshift, factor)
				winSpecCircshift.CircularShift(factor);
			} // end

			// winSpecCircshift = circshift(winSpecCircshift, factor)
			winSpecCircshift.CircularShift(factor);

			// for k = 5
			// to 15
			for (int k = n / 2 + 1; k < n; k++)
			{
				// sumLoopsOpenLoop = sumLoopsOpenLoop + (-1) ^ k * winSpecCircshift
				sumLoopsOpenLoop += Math.Pow(-1, k) * winSpecCircshift;

				// wCircshift1 = zeros(256, 1)
				ComplexVector optimalWeightSpecTemp1 = new ComplexVector(256);

				// wCircshift1(1: 8: 72) = Wopt_spec(1: 9, k + 1)
				for (int i = 0; i < nTaps; i++)
					optimalWeightSpecTemp1[i * 8] = optimalWeightSpec[i, k];

				// wFilt1 = fft(wCircshift1)
				fft.Run(optimalWeightSpecTemp1, false);

				// wCircshift1 = circshift(wFilt1, k * factor)
				optimalWeightSpecTemp1.CircularShift(k * factor);

				// sumLoopsSubband = sumLoopsSubband + (-1) ^ k * winSpecCircshift . * wCircshift1
				sumLoopsSubband += Math.Pow(-1, k) * winSpecCircshift * optimalWeightSpecTemp1;

				// winSpecCircshift = circshift(winSpecCircshift, factor)
				winSpecCircshift.CircularShift(factor);
			}

			// The division by 8 and by 32 is the fixed scaling applied to both loop sums before
			// the dB conversion.
			ComplexVector closedLoop = sumLoopsOpenLoop * impSpec / 8.0 / 32.0;
			ComplexVector closedLoop_open = new ComplexVector(closedLoop.Length);
			for (int i = 0; i < closedLoop.Length; i++)
				closedLoop_open[i] = -20.0 * Complex.Log10(Complex.Abs(closedLoop[i]));

			ComplexVector impSpecNew = new ComplexVector(256);
			// A unit impulse at bulkDelay transforms to a pure delay spectrum. bulkDelay must be
			// below 256.
			impSpecNew[(int)bulkDelay] = new Complex(1, 0);
			fft.Run(impSpecNew, false);
			sumLoopsSubband = sumLoopsSubband * impSpecNew / 8.0 / 32.0;
			// This is the residual loop left after the subband model of the delayed path is
			// subtracted, which is the feedback-cancellation-on case.
			ComplexVector sumLoops_sub = closedLoop - sumLoopsSubband;
			ComplexVector sumLoops_open = new ComplexVector(sumLoops_sub.Length);
			for (int i = 0; i < sumLoops_sub.Length; i++)
                sumLoops_open[i] = -20.0 * Complex.Log10((Complex)Complex.Abs(sumLoops_sub[i]));

			// The same WOLA offset in dB is applied to both the off and on curves, so their
			// difference is unchanged by it.
			closedLoop_open = closedLoop_open + wolaScaleDb;
			sumLoops_open = sumLoops_open + wolaScaleDb;

			// 129 bins are kept, covering bins 0 to 128 of the 256-point spectrum, which are the
			// non-negative frequencies.
			closedLoop_open.Resize(129);
			sumLoops_open.Resize(129);
			closedLoop_open.Resize(129);
			// The post-process takes the 17-point output first and the 80-point output second,
			// which is the reverse of the argument order of this method.
			CalculateMaxStableGainPostProcess((DoubleVector)closedLoop_open, out msgOmniFbcoffSmoothed17, out msgOmniFbcoffSmoothed80);
			sumLoops_open.Resize(129);
			CalculateMaxStableGainPostProcess((DoubleVector)sumLoops_open, out msgOmniFbconSmoothed17, out msgOmniFbconSmoothed80);
		}


		/// <summary>
		/// Calculates the Overall MSG improvement due to feedback cancellation.
		/// </summary>
		public static double CalculateOverallMsgImprovement(DoubleVector msgTalnomexOff, DoubleVector msgTalnomexOn)
		{
			// Performance overall measure
			double msg = 0;
			double msgWithLimiter = 0;
			// Bands 2 through 15 are combined in the linear power domain, then converted back to
			// dB. The result is off minus on. For example, 14 bands at 10 dB off and 20 dB on give
			// 10·log10(1.4) - 10·log10(0.14) = 10 dB.
			for (int index = 2; index < 16; index++)
			{
				msg += Math.Pow(10, -msgTalnomexOff[index] / 10.0);
				msgWithLimiter += Math.Pow(10, -msgTalnomexOn[index] / 10.0);
			}

			msg = 10 * Math.Log10(msg);
			msgWithLimiter = 10 * Math.Log10(msgWithLimiter);
			return msg - msgWithLimiter;
		}

		/// <summary>
		/// Calculates the Maximum Stable Gain (MSG) for the directional microphone based on a 256-point FFT.
		/// </summary>
		public static void CalculateMaxStableGainDirectional(DoubleVector omniImpulseResponse, DoubleVector directionalImpulseResponse, uint bulkDelay, double beta, ComplexMatrix fdafDirectional, ComplexVector steeringVector, ComplexVector mdvrFront, ComplexVector mdvrRear, DoubleVector gainComp, double wolaScaleDb, int nTaps, out DoubleVector msgDirFbcoffSmoothed80, out DoubleVector msgDirFbconSmoothed80, out DoubleVector msgDirFbcoffSmoothed17, out DoubleVector msgDirFbconSmoothed17)
		{
			int n = (fdafDirectional.ColumnCount - 1) * 2;

			// mvdrFront_sym = [mvdrFront,conj(mvdrFront(,length(mvdrFront)-1:- 1:2))]
			ComplexVector mvdrFront_sym = (ComplexVector)mdvrFront.Clone();
			// An input of length m becomes a symmetric spectrum of length 2(m-1). The DC bin is
			// forced real. The last input element becomes the middle bin and is not mirrored.
			mvdrFront_sym.Resize((mdvrFront.Length - 1) * 2);
			mvdrFront_sym[0] = new Complex(mvdrFront_sym[0].Real, 0);
			for (int i = 1; i < mvdrFront_sym.Length / 2; i++)
				mvdrFront_sym[mvdrFront_sym.Length - i] = Complex.Conjugate(mvdrFront_sym[i]);

			// mvdrRear_sym = [mvdrRear,conj(mvdrRear(,length(mvdrRear)-1:- 1:2))]
			ComplexVector mvdrRear_sym = (ComplexVector)mdvrRear.Clone();
			mvdrRear_sym.Resize((mdvrRear.Length - 1) * 2);
			mvdrRear_sym[0] = new Complex(mvdrRear_sym[0].Real, 0);
			for (int i = 1; i < mvdrRear_sym.Length / 2; i++)
				mvdrRear_sym[mvdrRear_sym.Length - i] = Complex.Conjugate(mvdrRear_sym[i]);

			// gainComp_sym_bot120 = ([gainComp 0],[gainComp(1:length(gainComp)-1]
			DoubleVector gainComp_sym_bot120 = new DoubleVector(gainComp.Length * 2);
			for (int i = 0; i < gainComp.Length; i++)
				gainComp_sym_bot120[i] = Math.Pow(10, (gainComp[i] / 20));

			gainComp_sym_bot120[gainComp.Length] = 0;
			for (int i = 1; i < gainComp.Length; i++)
				gainComp_sym_bot120[gainComp_sym_bot120.Length - i] = gainComp_sym_bot120[i];

			// load window data
			DoubleVector window_a = VectorInputOutput.LoadDoubleVectorFromResource("CYNORIA.FenleRel.TalnomexVersion1.Data.AnalysisWindow.txt");	// analysis windows
			DoubleVector window_s = VectorInputOutput.LoadDoubleVectorFromResource("CYNORIA.FenleRel.TalnomexVersion1.Data.SynthesisWindow.txt");	// synthesis windows

			FourierTransform fft = new FourierTransform();	// fft process module
			fft.Initialize(256);

			// irSpec = fft( imp_omni_front, 256 )
			ComplexVector impSpec = (ComplexVector)omniImpulseResponse;
			impSpec.Resize(256);

			// irSpec_dir = fft( imp_dir, 256 )
			ComplexVector impSpec_dir = (ComplexVector)directionalImpulseResponse;
			impSpec_dir.Resize(256);

			// winanSpec = fft(wanaroundle,256)
			ComplexVector winAnalysisSpec = (ComplexVector)window_a;
			winAnalysisSpec.Resize(256);

			// winsynSpec = fft(winsynround,256)
			ComplexVector winSynthesisSpec = (ComplexVector)window_s;
			winSynthesisSpec.Resize(256);

			fft.Run(impSpec, false);
			fft.Run(impSpec_dir, false);
			fft.Run(winAnalysisSpec, false);
			fft.Run(winSynthesisSpec, false);

			// winSpecCircshift = winanSpec . * winsynSpec
			ComplexVector winSynthesisSpec_winAnalysisSpec = winSynthesisSpec * winAnalysisSpec;

			// factor=256/n
			int factor = 256 / n;

			// sumLoopsOpenLoop = zeros(256,1)
			ComplexVector sumLoopsOpenLoop = new ComplexVector(256);

			// sumLoopsOpenLoop_dir = zeros(256,1)
			ComplexVector sumLoopsOpenLoop_dir = new ComplexVector(256);

			// sumLoopsSubband = zeros(256,1)
			ComplexVector sumLoopsSubband = new ComplexVector(256);

			// Wopt_spec(1:9,:) 
			ComplexMatrix optimalWeightSpec = new ComplexMatrix(nTaps, n);
			for (int index_y = 0; index_y < nTaps; index_y++)
			{
				for (int index_x = 0; index_x < n / 2 + 1; index_x++)
					optimalWeightSpec[index_y, index_x] = fdafDirectional[index_y, index_x];

				for (int index_x = 1; index_x < n / 2; index_x++)
					optimalWeightSpec[index_y, n - index_x] = Complex.Conjugate(fdafDirectional[index_y, index_x]);
			}

			// This writes the coefficient spectrum out for inspection and does not change any
			// values.
			TalnomexDebug.Write(optimalWeightSpec, "CalculateMaxStableGainDirectional_filterCoef", null);

			// for k = 0 to 4
			for (int k = 0; k < n / 2; k++)
			{
				//   sumLoopsOpenLoop = sumLoopsOpenLoop + (-1)^k * winSpecCircshift * mvdrFront_sym(k+1) * gainComp_sym(k+1)
				sumLoopsOpenLoop += Math.Pow(-1, k) * winSynthesisSpec_winAnalysisSpec * mvdrFront_sym[k] * gainComp_sym_bot120[k];

				//   sumLoopsOpenLoop_dir = sumLoopsOpenLoop_dir + (-1)^k * winSpecCircshift * mvdrRear_sym(k+1) * gainComp_sym(k+1)
				sumLoopsOpenLoop_dir += Math.Pow(-1, k) * winSynthesisSpec_winAnalysisSpec * mvdrRear_sym[k] * gainComp_sym_bot120[k];

				//   wCircshift1 = zeros(256, 1)
				ComplexVector optimalWeightSpecTemp1 = new ComplexVector(256);

				//   wCircshift1(1: 8: 72) = Wopt_spec(1: 9, k + 1)
				for (int i = 0; i < nTaps; i++)
					optimalWeightSpecTemp1[i * 8] = optimalWeightSpec[i, k];

				//   wFilt1 = fft(wCircshift1)
				fft.Run(optimalWeightSpecTemp1, false);

				//   wCircshift1 = circshift(wFilt1, k * factor)
				optimalWeightSpecTemp1.CircularShift(k * factor);

				//   sumLoopsSubband = sumLoopsSubband + (-1)^k * winSpecCircshift . * wCircshift1 * gainComp_sym(k+1)
				sumLoopsSubband += Math.Pow(-1, k) * winSynthesisSpec_winAnalysisSpec * optimalWeightSpecTemp1 * gainComp_sym_bot120[k];

				//   winSpecCircshift = circshift(winSpecCircshift, factor)
				winSynthesisSpec_winAnalysisSpec.CircularShift(factor);
			} // end

			// winSpecCircshift = circshift(winSpecCircshift, factor)
			winSynthesisSpec_winAnalysisSpec.CircularShift(factor);

			// for k = 5
			// to 15
			for (int k = n / 2 + 1; k < n; k++)
			{
				// sumLoopsOpenLoop = sumLoopsOpenLoop + (-1) ^ k * winSpecCircshift * mvdrFront_sym(k + 1) * gainComp_sym(k + 1)
				sumLoopsOpenLoop += Math.Pow(-1, k) * winSynthesisSpec_winAnalysisSpec * mvdrFront_sym[k] * gainComp_sym_bot120[k];

				// sumLoopsOpenLoop_dir = sumLoopsOpenLoop_dir + (-1) ^ k * winSpecCircshift * mvdrRear_sym(k + 1) * gainComp_sym(k + 1)
				sumLoopsOpenLoop_dir += Math.Pow(-1, k) * winSynthesisSpec_winAnalysisSpec * mvdrRear_sym[k] * gainComp_sym_bot120[k];

				// wCircshift1 = zeros(256, 1)
				ComplexVector optimalWeightSpecTemp1 = new ComplexVector(256);

				// wCircshift1(1: 8: 72) = Wopt_spec(1: 9, k + 1)
				for (int i = 0; i < nTaps; i++)
					optimalWeightSpecTemp1[i * 8] = optimalWeightSpec[i, k];

				// wFilt1 = fft(wCircshift1)
				fft.Run(optimalWeightSpecTemp1, false);

				// wCircshift1 = circshift(wFilt1, k * factor)
				optimalWeightSpecTemp1.CircularShift(k * factor);

				// sumLoopsSubband = sumLoopsSubband + (-1) ^ k * winSpecCircshift . * wCircshift1 * gainComp_sym(k + 1)
				sumLoopsSubband += Math.Pow(-1, k) * winSynthesisSpec_winAnalysisSpec * optimalWeightSpecTemp1 * gainComp_sym_bot120[k];

				// winSpecCircshift = circshift(winSpecCircshift, factor)
				winSynthesisSpec_winAnalysisSpec.CircularShift(factor);
			}

            // Front and rear loops are summed through their own impulse responses before the dB
            // conversion, so the two paths combine in phase.
            ComplexVector overall = (sumLoopsOpenLoop * impSpec + sumLoopsOpenLoop_dir * impSpec_dir)/ 8.0 / 32.0; // closed_loop=-20 * log10(abs((sumLoops_open / 8.0 / 32.0).* impSpec +sumLoops_dir_open/ 8.0 / 32.0. * irSpec_dir)+eps);

            // irSpec_new = zeros(256,1);
            // irSpec_new(imp_delay) = 1;
            // irSpec_new = fft(irSpec_new);
            ComplexVector impSpecNew = new ComplexVector(256);
            impSpecNew[(int)bulkDelay] = new Complex(1, 0);
            fft.Run(impSpecNew, false);

            // close_loop = -20 * log10(abs((sumLoops_open / 8.0 / 32.0). *irSpec_new));
            sumLoopsSubband = sumLoopsSubband * impSpecNew / 8.0 / 32.0; 

            // count_calc_msg = -20 * log10(abs(closed_loop ...
            //                    -(sumLoops_open / 8.0 / 32.0).*irSpec_new)+eps);
            ComplexVector sumLoops_sub = overall - sumLoopsSubband;
            // Both outputs are sized from the subband sum, which has the same 256 length as the
            // combined loop.
            ComplexVector closedLoop_open = new ComplexVector(sumLoopsSubband.Length);
            ComplexVector sumLoops_open = new ComplexVector(sumLoopsSubband.Length);
            for (int i = 0; i < sumLoops_open.Length; i++)
            {
                sumLoops_open[i] = -20.0 * Complex.Log10(Complex.Abs(sumLoops_sub[i]));
                closedLoop_open[i] = -20.0 * Complex.Log10(Complex.Abs(overall[i]));
            }

            // count_calc_msg = count_calc_msg + level_diff;
            // open_temp_dir(note_number-start_index+1)=...
            // count_calc_msg(freq_bands);
            // open_loop(note_number-start_index+1) = count_calc_msg(freq_bands);
            closedLoop_open = closedLoop_open + wolaScaleDb;
            sumLoops_open = sumLoops_open + wolaScaleDb;

            // openloop_dir_msg_talnomexOff(log_index) = climit_calc_msg ...
            //    (freqvec_msg)-level_diff-wolaScaleDb;
            closedLoop_open.Resize(129);
            CalculateMaxStableGainPostProcess((DoubleVector)closedLoop_open, out msgDirFbcoffSmoothed17, out msgDirFbcoffSmoothed80);
			
            // openloop_dir_msg_talnomexOn(log_index) = climit_calc_msg(freqvec_msg)...
            //                                        - level_diff - wolaScaleDb;
			sumLoops_open.Resize(129);
			CalculateMaxStableGainPostProcess((DoubleVector)sumLoops_open, out msgDirFbconSmoothed17, out msgDirFbconSmoothed80);
		}

		private static void CalculateMaxStableGainPostProcess(DoubleVector msgDb, out DoubleVector msgSmoothed17, out DoubleVector msgSmoothed80)
		{
			// msg = climit_calc_msg;  % plot round mastab
			// msg_16_neu = [ministeps(msg,1 : 4), ...           
			// myminsteps(msg,5 : 11), ...
			// myminsteps(msg,intv*8-3 : intv*8+3), ...
			// myminsteps(msg,121 : 127),  myminsteps(msg,128 : 256)];
			DoubleVector msgSmoothed17Ratio = new DoubleVector(17);
			// Band 0 takes the minimum over bins 0 to 3. Band i takes bins 8i-4 to 8i+3, which are
			// 8 bins around bin 8i. Band 16 takes the last five bins, 124 to 128 for a length of
			// 129. Using the minimum keeps each band at its least stable bin.
			msgSmoothed17Ratio[0] = GetMin(msgDb, 0, 3);
			for (int i = 1; i < 16; i++)
				msgSmoothed17Ratio[i] = GetMin(msgDb, i * 8 - 4, i * 8 + 3);
            msgSmoothed17Ratio[16] = GetMin(msgDb, msgDb.Length - 5, msgDb.Length - 1);
			msgSmoothed17 = msgSmoothed17Ratio;

            // The 17 band values are spread over 80 points with a smooth step between neighbouring
            // bands.
            msgSmoothed80 = Convert16PointCurveTo80PointCurve(msgSmoothed17);
      }

      private static DoubleVector Convert16PointCurveTo80PointCurve(DoubleVector curve16)
      {
         Vector<double> curve = curve16.Clone();
         // A 16-point input is padded by repeating its last value, so the segment loop always has
         // a right endpoint.
         if (curve.Length < 17) {
            curve.Resize(17);
            curve[16] = curve[15];
         }

         // There are 17 band edges from 0 to 8000 in steps of 500, and 80 output points from 100
         // to 8000 in steps of 100. Each 500 Hz segment holds exactly 5 output points.
         DoubleVector frequencies16 = CreateVectorByStep(0, 500, 8000);
         DoubleVector msgSmoothed = CreateVectorByStep(100, 100, 8000);

         for (int i = 0; i < 16; i++) {
            double a = frequencies16[i];
            double b = frequencies16[i + 1];
            double curve1 = curve[i];
            double curve2 = curve[i + 1];
            for (int j = 0; j < 5; j++) {
               double bump = msgSmoothed[i * 5 + j];
               double bumpCentered = (bump - 0.5 * (b + a)) / (b - a);
               // This is a logistic step of slope 12 across the segment. For example, the point at
               // 100 in the 0–500 segment has a centred value of -0.3, which gives a weight of
               // about 0.027 on the right band. The point at 500 gives about 0.998.
               double curveTransition = 1.0 / (1.0 + Math.Exp(-12 * bumpCentered));
               double val = curveTransition * curve2 + (1 - curveTransition) * curve1;
               msgSmoothed[i * 5 + j] = val;
            }
         }
         return msgSmoothed;
      }

      /// <summary>
		/// This will return the minimum value inside the values between start and end
		/// </summary>
		private static double GetMin(DoubleVector vector, int start, int end)
		{
			// When start is greater than end, nothing is read and 0 is returned.
			double? min = null;
			for (int i = start; i <= end; i++)
				min = min.HasValue ? Math.Min(min.Value, vector[i]) : vector[i];
			
			if (!min.HasValue)
				return 0;

			return min.Value;
		}

      private static DoubleVector CreateVectorByStep(double start, double step, double end)
      {
         // The count is span/step + 1. For example, (0, 500, 8000) gives 17. The while loop fills
         // by repeated addition, so the step and end must stay exactly representable, or the loop
         // may run past n.
         int n = (int)((end - start) / step + 1);
         DoubleVector vector = new DoubleVector(n);

         double value = start;
         int iVec = 0;
         while (value <= end) {
            vector[iVec++] = value;
            value += step;
         }

         return vector;
      }

		/// <summary>
		/// Calculates the Subband Coefficients.
		/// </summary>
		public static void CalculateSubbandCoefficients(DoubleVector frontOmniImpulseResponse, DoubleVector rearOmniImpulseResponse, uint bulkDelay, int nTaps, ComplexVector mvdrFront, ComplexVector mvdrRear, out ComplexMatrix omniFilterCoef, out ComplexMatrix dirFilterCoef)
		{
			Complex i = new Complex(0, 1);

            // x holds the angle of each of the 256 FFT bins, 2πk/256.
            DoubleVector x = new DoubleVector(256);
            for (int index = 0; index < 256; index++)
				x[index] = index * 2 * Math.PI / 256;

            ComplexVector frequencyComp = new ComplexVector(256);
            for (int index = 0; index < 256; index++)
                frequencyComp[index] = Complex.Exp(i * bulkDelay * x[index]);

			// load window data
			DoubleVector window_a = VectorInputOutput.LoadDoubleVectorFromResource("CYNORIA.FenleRel.TalnomexVersion1.Data.AnalysisWindow.txt");

			// a=a(1,2:81)
			// aInverse=inv(diag(a))
			// load matrix dz_final
      DoubleMatrix matrix_a_inverse = MatrixInputOutput.LoadDoubleMatrixFromResource("CYNORIA.FenleRel.TalnomexVersion1.Data.aInverse.txt");

			// irSpec = fft( imp_omni_front, 256 )
			ComplexVector impSpec_0 = (ComplexVector)frontOmniImpulseResponse;
			impSpec_0.Resize(256);

			// irSpec_dir = fft( imp_dir, 256 )
			ComplexVector impSpec_1 = (ComplexVector)rearOmniImpulseResponse;
			impSpec_1.Resize(256);

			// winanSpec = fft(wanaroundle,256)
			ComplexVector winAnalysisSpec = (ComplexVector)window_a;
			winAnalysisSpec.Resize(256);

			FourierTransform fft = new FourierTransform();	// fft process module
			fft.Initialize(256);

			fft.Run(winAnalysisSpec, false);
			fft.Run(impSpec_0, false);
			fft.Run(impSpec_1, false);

            // filterCoef = zeros(9,16)
            // filterCoef_dir = zeros(9,16)
            omniFilterCoef = new ComplexMatrix(nTaps, 17);
            dirFilterCoef = new ComplexMatrix(nTaps, 17);

			// for band = 1
			// to 16
			for (int band = 0; band < 16; band++)
			{
				// irSpecBand = irSpec . * repmat(mvdrFront(band),256,1) + irSpec_dir . * repmat(mvdrRear(band),256,1)
				ComplexVector impSpecsBand = new ComplexVector(256);
				// The front and rear spectra are weighted by this band's beamformer values to form
				// the directional path.
				for (int k = 0; k < 256; k++)
					impSpecsBand[k] = impSpec_0[k] * mvdrFront[band] + impSpec_1[k] * mvdrRear[band];

				ComplexVector estimatedLoopsSum = new ComplexVector(nTaps);

				// estLoopsBand = zeros(9,1)
				// for k = 0
				// to 8
				for (int k = 0; k < nTaps; k++)
				{
					//   sum = sum + winan11 . ^2 . * irSpec . * frequencyComp . * exp(i * 8 * k * x)
					//   estLoopsBand(k+1) = sum
					for(int j = 0; j < 256; j++)
                        estimatedLoopsSum[k] = estimatedLoopsSum[k] + winAnalysisSpec[j] * Complex.Conjugate(winAnalysisSpec[j]) * impSpec_0[j] * frequencyComp[j] * Complex.Exp(i * 8 * k * x[j]);
				}

				// filterCoef(:,band) = aInverse * estLoopsBand
				ComplexVector filter_low_front = ComplexMatrix.DotProduct((ComplexMatrix)matrix_a_inverse, estimatedLoopsSum);
				for (int index = 0; index < omniFilterCoef.RowCount; index++)
					omniFilterCoef[index, band] = filter_low_front[index];

                // The same accumulator is reused for the directional estimate and is built with
                // +=, so it must be cleared here.
                estimatedLoopsSum.Set(0);

				// estLoopa_dir = zeros(9,1)
				// for k = 0
				// to 8
				for (int k = 0; k < nTaps; k++)
				{
					//   sum = sum + winan11 . ^2 . * irSpecBand . * frequencyComp . * exp(i * 8 * k * x)
					//   estLoopa_dir(k + 1) = sum
					for (int j = 0; j < 256; j++)
                        estimatedLoopsSum[k] = estimatedLoopsSum[k] + winAnalysisSpec[j] * Complex.Conjugate(winAnalysisSpec[j]) * impSpecsBand[j] * frequencyComp[j] * Complex.Exp(i * 8 * k * x[j]);
				}

				// dirFilterCoef(:,band) = aInverse * estLoopa_dir
				ComplexVector dirCoef = ComplexMatrix.DotProduct((ComplexMatrix)matrix_a_inverse, estimatedLoopsSum);
				for (int index = 0; index < dirFilterCoef.RowCount; index++)
					dirFilterCoef[index, band] = dirCoef[index];

				// irSpec = circshift(irSpec,-8);
				// irSpec_dir = circshift(irSpec_dir,-8);
				// frequencyComp = circshift(frequencyComp,-8);
				impSpec_0.CircularShift(-8);
				impSpec_1.CircularShift(-8);
                frequencyComp.CircularShift(-8);
			} //  end band

			for (int i0 = 0; i0 < nTaps; i0++)
			{
				// Bands 0 and 1 are zeroed after being computed. Column 16 is never filled by the
				// band loop and stays zero.
				omniFilterCoef[i0, 0] = 0;
				omniFilterCoef[i0, 1] = 0;
				dirFilterCoef[i0, 0] = 0;
				dirFilterCoef[i0, 1] = 0;
			}
		}

		/// <summary>
		/// Calculates the Subband Coefficients.
		/// </summary>
		public static void CalculateSubbandCoefficients(DoubleVector frontOmniImpulseResponse, uint bulkDelay, int nTaps, ComplexVector mvdrFront, out ComplexMatrix omniFilterCoef)
		{
			Complex i = new Complex(0, 1);

      DoubleVector x = new DoubleVector(256);
      for (int index = 0; index < 256; index++)
				x[index] = index * 2 * Math.PI / 256;

      ComplexVector frequencyComp = new ComplexVector(256);
      for (int index = 0; index < 256; index++)
         frequencyComp[index] = Complex.Exp(i * bulkDelay * x[index]);

			// load window data
			DoubleVector window_a = VectorInputOutput.LoadDoubleVectorFromResource("CYNORIA.FenleRel.TalnomexVersion1.Data.AnalysisWindow.txt");

			// a=a(1,2:81)
			// aInverse=inv(diag(a))
			// load matrix dz_final
      DoubleMatrix matrix_a_inverse = MatrixInputOutput.LoadDoubleMatrixFromResource("CYNORIA.FenleRel.TalnomexVersion1.Data.aInverse.txt");

			// irSpec = fft( imp_omni_front, 256 )
			ComplexVector impSpec_0 = (ComplexVector)frontOmniImpulseResponse;
			impSpec_0.Resize(256);

			// winanSpec = fft(wanaroundle, 256)
			ComplexVector winAnalysisSpec = (ComplexVector)window_a;
			winAnalysisSpec.Resize(256);

			FourierTransform fft = new FourierTransform();	// fft process module
			fft.Initialize(256);

			fft.Run(winAnalysisSpec, false);
			fft.Run(impSpec_0, false);

			// filterCoef = zeros(9,16)
			omniFilterCoef = new ComplexMatrix(nTaps, 17);

			// for band = 1
			// to 16
			for (int band = 0; band < 16; band++)
			{
				ComplexVector estimatedLoopsSum = new ComplexVector(nTaps);
				// estLoopsBand = zeros(9,1)
				// for k = 0
				// to 8
				for(int k = 0; k < nTaps; k++)
				{
					//   sum = sum + winan11 . ^2 . * irSpec . * frequencyComp . * exp(i * 8 * k * x)
					//   estLoopsBand(k+1) = sum
					for (int j = 0; j < 256; j++)
                        estimatedLoopsSum[k] = estimatedLoopsSum[k] + winAnalysisSpec[j] * Complex.Conjugate(winAnalysisSpec[j]) * impSpec_0[j] * frequencyComp[j] * Complex.Exp(i * 8 * k * x[j]);
				}

				// filterCoef(:,band) = aInverse * estLoopsBand
				ComplexVector filterLowFront = ComplexMatrix.DotProduct((ComplexMatrix)matrix_a_inverse, estimatedLoopsSum);
				for (int index = 0; index < omniFilterCoef.RowCount; index++)
					omniFilterCoef[index, band] = filterLowFront[index];

                estimatedLoopsSum.Set(0);

				// irSpec = circshift(irSpec,-8);
				// frequencyComp = circshift(frequencyComp,-8);
				impSpec_0.CircularShift(-8);
                frequencyComp.CircularShift(-8);
			} //  end band

			for (int i0 = 0; i0 < nTaps; i0++)
			{
				omniFilterCoef[i0, 0] = 0;
				omniFilterCoef[i0, 1] = 0;
			}
		}

		/// <summary>
		/// Calculates the digital gain
		/// </summary>
		public static void CalculateDigitalGain(int volumeControl, DoubleVector expGain, DoubleVector manualRespShaping, DoubleVector responseShaping, DoubleVector acousticDamper, DoubleVector sliderGain, out DoubleVector digitalGain16, out DoubleVector frequencies16)
		{
			// There are 16 band frequencies from 0 to 7500. The first is reported as 125 instead
			// of 0.
			frequencies16 = CreateVectorByStep(0, 500, 7500);
			frequencies16[0] = 125;

			DoubleVector hfDelta = new DoubleVector(expGain.Length);
			// The last band gets a different fixed offset from the others. Every added vector must
			// have the same length as expGain.
			for(int i = 0; i < hfDelta.Length - 1; i++)
				hfDelta[i] = -0.2975;

			hfDelta[hfDelta.Length - 1] = -0.5374;
			// volumeControl is a scalar and is added to every band.
			digitalGain16 = volumeControl + expGain + acousticDamper + manualRespShaping + responseShaping + hfDelta + sliderGain;
		}

		/// <summary>
		/// Round the complex number values
		/// </summary>
		public static Complex ComplexRound(Complex a, int decimals, MidpointRounding mode = MidpointRounding.AwayFromZero)
		{
			// The real and imaginary parts are rounded independently, with the same mode.
			return new Complex(Math.Round(a.Real, decimals, mode), Math.Round(a.Imaginary, decimals, mode));
		}
	}
}
