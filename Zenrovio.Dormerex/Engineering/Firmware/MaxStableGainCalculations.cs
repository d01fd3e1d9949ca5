using System;
using System.Linq;
using System.Numerics;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// The maximum stable gain calculation of a firmware specification. The instrument plays a
    /// periodic stimulus and records what comes back through its omni and directional (or front
    /// and rear dipole) microphones; the feedback path of each is the recorded response divided
    /// by the stimulus, bin by bin. From the omni path:
    /// - the bulk delay is where the static filter starts: the given one, else TapToUpdate taps
    ///   before the strongest tap of the path;
    /// - the static filter of each path is its FilterLength taps from the bulk delay on;
    /// - the curves (per DFT bin frequency up to half the sample rate) are the gain at which the
    ///   loop reaches 0 dB, with the receiver and microphone calibration of the frequency's channel
    ///   added: without the canceller -20 log |H|, with it -20 log |H - F|, F being the static
    ///   filter; the ERLE is their difference.
    /// SuccessValue holds one flag per check, in the order the FBC initialization names them;
    /// the results are Validated when every check passed.
    /// </summary>
    public class MaxStableGainCalculations : IFBCInitAndMSGCalculation
    {
        /// <summary>
        /// The sample rate of the Tatra-class DSP: its 16 channels are 500 Hz apart up to 7500 Hz.
        /// </summary>
        public const double SampleRateHz = 16000;

        /// <summary>
        /// Taps of each static filter (the SBFB_OUT_C and SBFB_IN_C parameters).
        /// </summary>
        public const int FilterLength = 96;

        private const int StimulusValid = 0;
        private const int OmniMeasurementValid = 1;
        private const int DirectionalMeasurementValid = 2;
        private const int CalibrationDataValid = 3;
        private const int StimulusLevelValid = 4;
        private const int OmniFeedbackPathValid = 6;
        private const int DirectionalFeedbackPathValid = 7;
        private const int BulkDelayValid = 8;
        private const int OmniFilterValid = 9;
        private const int DirectionalFilterValid = 10;
        private const int OffOmniValid = 11;
        private const int OnOmniValid = 12;
        private const int OffDirectionalValid = 13;
        private const int OnDirectionalValid = 14;
        private const int FrequencyValid = 15;
        private const int FlagCount = 17;
        private static readonly int[] s_undefinedFlags = { 5, 16 };

        public MaxStableGainResults GenerateCurvesFiltersAndBulkDelay(MaxStableGainInputs inputs, FBCDiagnosticData diagnosticsData)
        {
            if (inputs == null)
                throw new ArgumentNullException("inputs");

            int[] success = new int[FlagCount];
            MaxStableGainResults results = new MaxStableGainResults
            {
                SuccessValue = success,
                Validity = MaxStableGainValidity.Invalid,
                FrequencyHz = new double[0],
                ErledB = new double[0],
                FbcOffOmniCurve = new double[0],
                FbcOnOmniCurve = new double[0],
                FbcOffDirectionalCurve = new double[0],
                FbcOnDirectionalCurve = new double[0],
                SubBandFilters = new[] { new double[FilterLength], new double[FilterLength] }
            };

            double[] stimulus = inputs.Stimulus;
            double[] omni = inputs.MeasuredOmniResponse;
            double[] directional = inputs.MeasuredDirResponse ?? Difference(inputs.MeasuredFrontDipoleResponse, inputs.MeasuredRearDipoleResponse);
            double[] outputCalibration = inputs.OutputCalibrationdB;
            double[] microphoneCalibration = inputs.MicrophoneFrequencyResponseCalibrationdB;

            success[StimulusValid] = Flag(IsFinite(stimulus) && stimulus.Any(x => x != 0));
            success[OmniMeasurementValid] = Flag(IsFinite(omni) && success[StimulusValid] == 1 && omni.Length == stimulus.Length);
            success[DirectionalMeasurementValid] = Flag(IsFinite(directional) && success[StimulusValid] == 1 && directional.Length == stimulus.Length);
            success[CalibrationDataValid] = Flag(IsFinite(outputCalibration) && IsFinite(microphoneCalibration)
                && outputCalibration.Length == microphoneCalibration.Length);
            success[StimulusLevelValid] = Flag(!double.IsNaN(inputs.StimulusLeveldBFS) && inputs.StimulusLeveldBFS <= 0);
            if (success[OmniMeasurementValid] == 0 || success[CalibrationDataValid] == 0)
                return results;

            int n = stimulus.Length;
            Complex[] stimulusSpectrum = Dft(stimulus);
            Complex[] omniPath = Divide(Dft(omni), stimulusSpectrum);
            Complex[] directionalPath = success[DirectionalMeasurementValid] == 1 ? Divide(Dft(directional), stimulusSpectrum) : null;
            double[] omniResponse = ImpulseResponse(omniPath);
            double[] directionalResponse = directionalPath == null ? null : ImpulseResponse(directionalPath);
            success[OmniFeedbackPathValid] = Flag(IsFinite(omniResponse) && omniResponse.Any(x => x != 0));
            success[DirectionalFeedbackPathValid] = Flag(IsFinite(directionalResponse) && directionalResponse.Any(x => x != 0));
            if (diagnosticsData != null)
            {
                diagnosticsData.ImpulseResponseVectors.Add(omniResponse.Select(x => (float)x).ToArray());
                if (directionalResponse != null)
                    diagnosticsData.ImpulseResponseVectors.Add(directionalResponse.Select(x => (float)x).ToArray());
            }
            if (success[OmniFeedbackPathValid] == 0)
                return results;

            uint bulkDelay = inputs.nBulkDelay;
            if (bulkDelay == 0)
            {
                int strongest = 0;
                for (int i = 1; i < n; i++)
                {
                    if (Math.Abs(omniResponse[i]) > Math.Abs(omniResponse[strongest]))
                        strongest = i;
                }
                bulkDelay = (uint)Math.Max(0, strongest - (int)inputs.nTapToUpdate);
            }
            results.BulkDelay = bulkDelay;
            success[BulkDelayValid] = Flag(bulkDelay < n);

            double[] omniFilter = StaticFilter(omniResponse, bulkDelay);
            double[] directionalFilter = directionalResponse == null ? new double[FilterLength] : StaticFilter(directionalResponse, bulkDelay);
            results.SubBandFilters = new[] { omniFilter, directionalFilter };
            success[OmniFilterValid] = Flag(success[BulkDelayValid] == 1 && IsFinite(omniFilter));
            success[DirectionalFilterValid] = Flag(success[BulkDelayValid] == 1 && directionalResponse != null && IsFinite(directionalFilter));

            // Bins from the first above 0 Hz up to below half the sample rate.
            int bins = (n - 1) / 2;
            double channelWidth = SampleRateHz / 2 / outputCalibration.Length;
            results.FrequencyHz = new double[bins];
            results.FbcOffOmniCurve = new double[bins];
            results.FbcOnOmniCurve = new double[bins];
            results.ErledB = new double[bins];
            results.FbcOffDirectionalCurve = new double[bins];
            results.FbcOnDirectionalCurve = new double[bins];
            for (int b = 0; b < bins; b++)
            {
                int k = b + 1;
                double frequency = k * SampleRateHz / n;
                int channel = Math.Min(outputCalibration.Length - 1, (int)Math.Round(frequency / channelWidth));
                double calibration = outputCalibration[channel] + microphoneCalibration[channel];

                results.FrequencyHz[b] = frequency;
                results.FbcOffOmniCurve[b] = StableGain(omniPath[k]) + calibration;
                results.FbcOnOmniCurve[b] = StableGain(omniPath[k] - FilterResponse(omniFilter, bulkDelay, k, n)) + calibration;
                results.ErledB[b] = results.FbcOnOmniCurve[b] - results.FbcOffOmniCurve[b];
                if (directionalPath != null)
                {
                    results.FbcOffDirectionalCurve[b] = StableGain(directionalPath[k]) + calibration;
                    results.FbcOnDirectionalCurve[b] = StableGain(directionalPath[k] - FilterResponse(directionalFilter, bulkDelay, k, n)) + calibration;
                }
            }
            success[OffOmniValid] = Flag(IsFinite(results.FbcOffOmniCurve));
            success[OnOmniValid] = Flag(IsFinite(results.FbcOnOmniCurve));
            success[OffDirectionalValid] = Flag(directionalPath != null && IsFinite(results.FbcOffDirectionalCurve));
            success[OnDirectionalValid] = Flag(directionalPath != null && IsFinite(results.FbcOnDirectionalCurve));
            success[FrequencyValid] = Flag(bins > 0);

            bool valid = true;
            for (int i = 0; i < FlagCount; i++)
            {
                if (Array.IndexOf(s_undefinedFlags, i) < 0 && success[i] != 1)
                    valid = false;
            }
            results.Validity = valid ? MaxStableGainValidity.Validated : MaxStableGainValidity.Invalid;
            return results;
        }

        private static int Flag(bool passed)
        {
            return passed ? 1 : 0;
        }

        private static bool IsFinite(double[] values)
        {
            return values != null && values.Length > 0 && values.All(x => !double.IsNaN(x) && !double.IsInfinity(x));
        }

        // The directional response of a dipole pair: front less rear; null without both.
        private static double[] Difference(double[] front, double[] rear)
        {
            if (front == null || rear == null || front.Length != rear.Length)
                return null;
            return front.Select((x, i) => x - rear[i]).ToArray();
        }

        private static Complex[] Dft(double[] signal)
        {
            int n = signal.Length;
            Complex[] spectrum = new Complex[n];
            for (int k = 0; k < n; k++)
            {
                Complex sum = Complex.Zero;
                for (int t = 0; t < n; t++)
                {
                    sum += signal[t] * Complex.FromPolarCoordinates(1, -2 * Math.PI * k * t / n);
                }
                spectrum[k] = sum;
            }
            return spectrum;
        }

        // A bin the stimulus leaves empty has no path value (NaN).
        private static Complex[] Divide(Complex[] response, Complex[] stimulus)
        {
            return response.Select((x, k) => stimulus[k] == Complex.Zero ? new Complex(double.NaN, double.NaN) : x / stimulus[k]).ToArray();
        }

        private static double[] ImpulseResponse(Complex[] path)
        {
            int n = path.Length;
            double[] response = new double[n];
            for (int t = 0; t < n; t++)
            {
                Complex sum = Complex.Zero;
                for (int k = 0; k < n; k++)
                {
                    sum += path[k] * Complex.FromPolarCoordinates(1, 2 * Math.PI * k * t / n);
                }
                response[t] = sum.Real / n;
            }
            return response;
        }

        private static double[] StaticFilter(double[] response, uint bulkDelay)
        {
            double[] filter = new double[FilterLength];
            for (int i = 0; i < FilterLength && bulkDelay + i < response.Length; i++)
            {
                filter[i] = response[bulkDelay + i];
            }
            return filter;
        }

        // Response at bin k of the static filter placed at the bulk delay.
        private static Complex FilterResponse(double[] filter, uint bulkDelay, int k, int n)
        {
            Complex sum = Complex.Zero;
            for (int i = 0; i < filter.Length && bulkDelay + i < n; i++)
            {
                sum += filter[i] * Complex.FromPolarCoordinates(1, -2 * Math.PI * k * (bulkDelay + i) / n);
            }
            return sum;
        }

        // The gain at which a loop through this path reaches 0 dB.
        private static double StableGain(Complex path)
        {
            return -20 * Math.Log10(path.Magnitude);
        }
    }
}
