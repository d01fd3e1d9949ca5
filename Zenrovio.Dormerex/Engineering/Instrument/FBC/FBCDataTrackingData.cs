using System;

namespace Zenrovio.Dormerex.Engineering.Instrument.FBC
{
    /// <summary>
    /// What the feedback canceller initialization found, kept for tracking: the maximum stable
    /// gain curves with the canceller on and off, per microphone mode, also limited by the
    /// instrument's full-on gain; the sub band filters; the measured impulse responses and the
    /// digital gain of each memory. Written with the XmlSerializer, so every member is public.
    /// </summary>
    [Serializable]
    public class FBCDataTrackingData
    {
        /// <summary>
        /// The microphone mode the sub band filters were found in.
        /// </summary>
        public enum DirectionalityMode
        {
            OMNI,
            DIRECTIONAL
        }

        public uint BulkDelay { get; set; }

        public double[] DirMSGOff { get; set; }

        public double[] DirMSGOn { get; set; }

        public double[] OmniMSGOff { get; set; }

        public double[] OmniMSGOn { get; set; }

        public double[] HFDirMSGOff { get; set; }

        public double[] HFDirMSGOn { get; set; }

        public double[] DirMSGOffFOGLimitOn { get; set; }

        public double[] DirMSGOnFOGLimitOn { get; set; }

        public double[] OmniMSGOffFOGLimitOn { get; set; }

        public double[] OmniMSGOnFOGLimitOn { get; set; }

        public double[] HFDirMSGOffFOGLimitOn { get; set; }

        public double[] HFDirMSGOnFOGLimitOn { get; set; }

        public double[][] SubBandFilterCoefficients { get; set; }

        public DirectionalityMode SubBandDirectionalityMode { get; set; }

        /// <summary>
        /// The level of the noise stimulus, in dB re full scale.
        /// </summary>
        public double NoiseGeneratorLevel { get; set; }

        public int[] ValidityFlags { get; set; }

        public float[][] ImpulseResponseVectors { get; set; }

        public double[][] DigitalGainPerMemory { get; set; }
    }
}
