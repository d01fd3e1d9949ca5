using System;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// The maximum stable gain curves (per frequency, with the feedback canceller on and off, for
    /// the omni, directional and high-frequency directional paths) and the filter settings a
    /// feedback initialization found.
    /// </summary>
    public class MaxStableGainResults
    {
        public MaxStableGainValidity Validity { get; set; }

        public int[] SuccessValue { get; set; }

        public double[] ErledB { get; set; }

        public double[] FrequencyHz { get; set; }

        public uint BulkDelay { get; set; }

        public double[][] SubBandFilters { get; set; }

        public double[] FbcOnOmniCurve { get; set; }

        public double[] FbcOffOmniCurve { get; set; }

        public double[] FbcOnDirectionalCurve { get; set; }

        public double[] FbcOffDirectionalCurve { get; set; }

        public double[] FbcOnHFDirectionalCurve { get; set; }

        public double[] FbcOffHFDirectionalCurve { get; set; }
    }
}
