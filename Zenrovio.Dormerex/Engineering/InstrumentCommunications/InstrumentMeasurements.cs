using Zenrovio.Dormerex.Engineering.FirmwareCommunications;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Engineering.InstrumentCommunications
{
    /// <summary>
    /// Specialized Instrument Measuremenets class for all devices.
    /// </summary>
    /// <remarks>
    /// This 'class fragment' (Roxo, Tatra, etc..) supports mapping of constructor parameters to variables that 
    /// shared between the generic class and the derived classes.
    /// </remarks>
    public class InstrumentMeasurements
    {
        // Member Variables
        private IFirmwareMeasurements _IFirmwareMeasurements;
        /// <summary>
        /// Kept for symmetry with InstrumentCommands; the measurement code shown here never reads
        /// it.
        /// </summary>
        private EngineeringInstrument _engInstrument;

        internal InstrumentMeasurements(IFirmwareMeasurements iFirmwareMeasurements, EngineeringInstrument engInstrument)
        {
            _IFirmwareMeasurements = iFirmwareMeasurements;
            _engInstrument = engInstrument;
        }

        /// <summary>
        /// Returns an acoustic array of output and (if needed) model calculated values for comparison.
        /// This method should only be used by command class Acoustic functions, where the output measurements are compared
        /// against data stored in a calculated model to see how far off actual measurements are.
        /// </summary>
        /// <returns></returns>
        public double[] GetAcousticRealTimeData()
        {
            // The cast throws InvalidCastException if the firmware returns any other measurement
            // type. The array is changed in place below, so the caller gets the same array the
            // measurement object holds.
            double[] measurements = ((MeasurementData)_IFirmwareMeasurements.GetOutputLevels()).Data;
            
            //Compare the measurement data to the model & return to command class for calculations
            for (int i = 0; i < measurements.Length; i++)
            {
                // Each output level gets its model reference added, e.g. a reading of -20.0 in
                // slot 0 becomes 93.5. If the firmware ever returns more than 12 values this
                // indexing throws IndexOutOfRangeException; fewer values simply leave the extra
                // references unused.
                measurements[i] += s_modelCalculation[i];
            }
            return measurements;
        }

        /// <summary>
        /// Twelve per-slot reference levels, indexed the same way as the measured output array.
        /// </summary>
        private static readonly double[] s_modelCalculation = new double[] { 113.5, 112.3, 111.5, 111.8, 112.2, 109.0, 105.5, 102.8, 101.4, 100.3, 100.3, 100.3 };
    }
}
