/*
 * Adds speech-in-noise and speech flags from slots 53 and 54, together with a noise-only flag
 * derived from them and the inherited other-noise flag. Both flags use the exact-1.0 rule: 1.0
 * means set and any other value means clear. The second constructor takes all three as passed and
 * forwards the remaining values to RealTimeData_v2.
 */
using System;

namespace Zenrovio.Framework
{
    public class RealTimeData_v3 : RealTimeData_v2, IRealTimeData_v3
    {
        // Indexes into the raw real time data array.
        protected const int SPEECH_IN_NOISE_INDEX = 53;
        protected const int SPEECH_INDEX = 54;

        // Real time data containers.
        protected bool _isSpeechInNoiseDetected;
        protected bool _isSpeechDetected;
        protected bool _isNoiseOnlyDetected;

        /// <summary>
        /// The base constructors run first, so the other-noise flag is already derived before this
        /// body reads it.
        /// </summary>
        public RealTimeData_v3(double[] rawRealTimeData) : base(rawRealTimeData)
        {
            if (rawRealTimeData.Length < RealTimeData_v3.SPEECH_INDEX)
            {
                throw new Exception("Expected array length of at least 54 for RealTimeData_v3 constructor.");
            }

            // Single value data.
            _isSpeechInNoiseDetected = (rawRealTimeData[RealTimeData_v3.SPEECH_IN_NOISE_INDEX] == 1.0);
            // Both speech flags must be set before the noise-only derivation that follows. It is
            // true only when the inherited other-noise flag is true and neither speech flag is
            // set, so other noise with slot 54 equal to 1.0 gives false.
            _isSpeechDetected = (rawRealTimeData[RealTimeData_v3.SPEECH_INDEX] == 1.0);

            // Derived data.
            _isNoiseOnlyDetected = IsOtherNoiseDetected && !_isSpeechInNoiseDetected && !_isSpeechDetected;
        }

        /// <summary>
        /// Noise-only is taken as passed rather than derived, so it need not agree with the
        /// other-noise and speech flags given alongside it.
        /// </summary>
        public RealTimeData_v3(
            double[] bandLevels,
            double[] estimatedInputLevels,
            double inputLevel,
            bool[] isExpansionActive,
            double[] expansionGainPerChannel,
            double directionalityWeighting,
            bool isOwnSpeechDetected,
            bool isWindNoiseDetected,
            bool isMachineNoiseDetected,
            bool isSpeechInNoiseDetected,
            bool isSpeechDetected,
            bool isNoiseOnlyDetected,
            bool isOtherNoiseDetected,
            double[] adaptationGainPerChannel,
            double[] gainPerChannel)
            : base(
                bandLevels,
                estimatedInputLevels,
                inputLevel,
                isExpansionActive,
                expansionGainPerChannel,
                directionalityWeighting,
                isOwnSpeechDetected,
                isWindNoiseDetected,
                isMachineNoiseDetected,
                isOtherNoiseDetected,
                adaptationGainPerChannel,
                gainPerChannel)
        {
            _isSpeechInNoiseDetected = isSpeechInNoiseDetected;
            _isSpeechDetected = isSpeechDetected;
            _isNoiseOnlyDetected = isNoiseOnlyDetected;
        }

        public bool IsSpeechInNoiseDetected
        {
            get
            {
                return _isSpeechInNoiseDetected;
            }
        }

        public bool IsSpeechDetected
        {
            get
            {
                return _isSpeechDetected;
            }
        }

        /// <summary>
        /// Derived in the raw-array constructor and passed in directly by the other constructor.
        /// </summary>
        public bool IsNoiseOnlyDetected
        {
            get
            {
                return _isNoiseOnlyDetected;
            }
        }
    }
}
