using System.Linq;

namespace Zenrovio.Dormerex.Engineering.Instrument.Tatra.Accelerated
{
    /// <summary>
    /// Fixed tables of the Tatra platform's engineering calculations.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The number of steps of a volume control table.
        /// </summary>
        public const int VolumeControlSteps = 42;

        /// <summary>
        /// The step sizes (dB) of the volume control tables, by the table number the instrument's
        /// VolumeControlTable parameter holds.
        /// </summary>
        private static readonly double[] VolumeControlStepSizes = { 1, 2, 3, 4 };

        /// <summary>
        /// The gain (dB) of each volume control step, one row of 42 steps per volume control
        /// table (index table * 42 + step). The top step is full-on gain (0 dB); each step below it
        /// takes away the table's step size.
        /// </summary>
        public static readonly double[] VolumeControlTapers =
            VolumeControlStepSizes.SelectMany(stepSize =>
                Enumerable.Range(0, VolumeControlSteps).Select(step => (step - (VolumeControlSteps - 1)) * stepSize)).ToArray();
    }
}
