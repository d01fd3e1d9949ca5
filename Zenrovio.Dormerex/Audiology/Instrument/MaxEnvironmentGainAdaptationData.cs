/*
 * Plain value type holding one integer gain adaptation per acoustic environment, all as public
 * mutable fields.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public struct MaxEnvironmentGainAdaptationData
    {
        public int WindNoise;
        public int WindNoisePdiSupported;
        public int MachineNoise;
        public int NoiseManagement;
        /// <summary>Adaptation for the Quiet environment.</summary>
        public int Quiet;
        public int NoiseOnly;
    }
}
