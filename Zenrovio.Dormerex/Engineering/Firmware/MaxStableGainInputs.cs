/*
 * Carries the stimulus, recorded microphone responses and calibration that the maximum stable gain
 * calculation reads; it holds data only.
 */
using System;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// The measurements and calibration an instrument's feedback initialization hands to the
    /// maximum stable gain calculation.
    /// </summary>
    public class MaxStableGainInputs
    {
        /// <summary>
        /// Must be a number no greater than 0 for the stimulus level check to pass.
        /// </summary>
        public double StimulusLeveldBFS { get; set; }

        /// <summary>
        /// Added per channel to the microphone calibration, which must have the same length.
        /// </summary>
        public double[] OutputCalibrationdB { get; set; }

        public double[] MicrophoneFrequencyResponseCalibrationdB { get; set; }

        /// <summary>
        /// Zero makes the calculation pick nTapToUpdate taps before the strongest omni tap, floored
        /// at 0.
        /// </summary>
        public uint nBulkDelay { get; set; }

        public uint nTapToUpdate { get; set; }

        public double[] Stimulus { get; set; }

        public double[] MeasuredOmniResponse { get; set; }

        /// <summary>
        /// When null, the front dipole response less the rear one is used.
        /// </summary>
        public double[] MeasuredDirResponse { get; set; }

        public double[] MeasuredFrontDipoleResponse { get; set; }

        public double[] MeasuredRearDipoleResponse { get; set; }

        public double[] JMA_Omni_Weights { get; set; }

        public double[] JMA_Front_Dipole_Weights { get; set; }

        public double[] JMA_Rear_Dipole_Weights { get; set; }

        public double[] SteeringVector { get; set; }

        public double[] GainCompVector { get; set; }

        public double BetaInit { get; set; }
    }
}
