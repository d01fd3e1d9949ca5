/*
 * Holds two per-frequency arrays, the hybrid output response and the receiver sensitivity, and
 * adds them index by index to give the noise path's combined response (dB) that TinnitusModel
 * reads. TinnitusModel's constructor calls ValidateData first, so CombinedInputResponse is indexed
 * only within arrays already checked to be long enough.
 */
namespace Zenrovio.Dormerex.Audiology.Feature.Providers.Tatra.Tinnitus.Model
{
    using System;

    /// <summary>
    /// Tatra tinnitus model input: the noise path's response is the hybrid output response plus
    /// the receiver sensitivity at the same frequency.
    /// </summary>
    public class TatraTinnitusModelInputData : ITinnitusModelInputData
    {
        private readonly double[] m_hybridOutputResponses;
        private readonly double[] m_receiverSensitivities;

        /// <summary>
        /// The arrays are stored as given and may still be null here; a null only surfaces in
        /// ValidateData.
        /// </summary>
        public TatraTinnitusModelInputData(double[] hybridOutputResponses, double[] receiverSensitivities)
        {
            m_hybridOutputResponses = hybridOutputResponses;
            m_receiverSensitivities = receiverSensitivities;
        }

        public virtual double CombinedInputResponse(int index)
        {
            // For example, 20 dB of hybrid output and 105 dB of sensitivity at index 3 give 125
            // dB.
            return m_hybridOutputResponses[index] + m_receiverSensitivities[index];
        }

        public virtual void ValidateData(IFrequencySetProvider frequencySetProvider)
        {
            int frequencyCount = frequencySetProvider.ModeledResponseFrequencies.Length;
            // Arrays longer than the modelled set pass, and each array is checked on its own; only
            // null or shorter arrays throw.
            if (m_hybridOutputResponses == null || m_hybridOutputResponses.Length < frequencyCount)
            {
                throw new ArgumentException("The hybrid output responses do not cover the " + frequencyCount + " modelled frequencies.");
            }
            if (m_receiverSensitivities == null || m_receiverSensitivities.Length < frequencyCount)
            {
                throw new ArgumentException("The receiver sensitivities do not cover the " + frequencyCount + " modelled frequencies.");
            }
        }
    }
}
