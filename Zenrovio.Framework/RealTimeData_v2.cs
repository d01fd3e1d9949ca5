/*
 * Adds 12 estimated input levels to the base snapshot, read from slots 41 to 52 after the base
 * class has parsed its own slots. The second constructor takes the levels already parsed and
 * passes every other value to the base unchanged.
 */
using System;

namespace Zenrovio.Framework
{
    public class RealTimeData_v2 : RealTimeData, IRealTimeData_v2
    {
        // Indexes into the raw real time data array.
        protected const int FIRST_ESTIMATED_INPUT_LEVEL_INDEX = 41;

        // Real time data containers.
        protected double[] _EstimatedInputLevel;

        /// <summary>
        /// base(rawRealTimeData) runs first, so the base checks and parsing happen before the
        /// length test here.
        /// </summary>
        public RealTimeData_v2(double[] rawRealTimeData) : base(rawRealTimeData)
        {
            if (rawRealTimeData.Length < 52)
            {
                throw new Exception("Expected array length of at least 52 for RealTimeData_v2 constructor.");
            }

            // Single value data.
            _EstimatedInputLevel = new double[RealTimeData.NUM_BANDS];
            // Band i reads slot 41 + i, so band 0 comes from slot 41 and band 11 from slot 52.
            for (int i = 0; i < RealTimeData.NUM_BANDS; i++)
            {
                // Estimated Input Level ratio data. Only bands 1 through 12 are used by the GUI.
                _EstimatedInputLevel[i] = rawRealTimeData[i + FIRST_ESTIMATED_INPUT_LEVEL_INDEX];
            }
        }

        /// <summary>
        /// Stores the estimated-levels array by reference with no length check, so its size may
        /// differ from the 12 entries the raw-array constructor produces.
        /// </summary>
        public RealTimeData_v2(
            double[] bandLevels,
            double[] estimatedInputLevels,
            double inputLevel,
            bool[] isExpansionActive,
            double[] expansionGainPerChannel,
            double directionalityWeighting,
            bool isOwnSpeechDetected,
            bool isWindNoiseDetected,
            bool isMachineNoiseDetected,
            bool isOtherNoiseDetected,
            double[] adaptationGainPerChannel,
            double[] gainPerChannel)
            : base(
                bandLevels,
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
            _EstimatedInputLevel = estimatedInputLevels;
        }

        /// <summary>
        /// Returns the stored array itself, so a caller's writes into it change this snapshot.
        /// </summary>
        public double[] EstimatedInputLevel
        {
            get
            {
                return _EstimatedInputLevel;
            }
        }
    }
}
