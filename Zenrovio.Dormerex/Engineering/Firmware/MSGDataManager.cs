using System;

namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// The maximum stable gain data of one instrument: the last calculation's inputs, results and
    /// diagnostics, and the digital MSG curves taken from them for the fitting.
    /// </summary>
    public class MSGDataManager
    {
        public MaxStableGainInputs MaxStableGainInputs { get; set; }

        public MaxStableGainResults MaxStableGainResults { get; set; }

        public FBCDiagnosticData FBCDiagnosticsData { get; set; }

        public double[] DigitalFrequency { get; private set; }

        public double[] OnOmniDigitalMSGCurve { get; private set; }

        public double[] OffOmniDigitalMSGCurve { get; private set; }

        public double[] OnDirectionalDigitalMSGCurve { get; private set; }

        public double[] OffDirectionalDigitalMSGCurve { get; private set; }

        public double[] OnHFDirectionalDigitalMSGCurve { get; private set; }

        public double[] OffHFDirectionalDigitalMSGCurve { get; private set; }

        public void SetDigitalFrequency(double[] frequencies)
        {
            DigitalFrequency = Copy(frequencies);
        }

        public void SetOnOmniDigitalMSGCurve(double[] curve)
        {
            OnOmniDigitalMSGCurve = Copy(curve);
        }

        public void SetOffOmniDigitalMSGCurve(double[] curve)
        {
            OffOmniDigitalMSGCurve = Copy(curve);
        }

        public void SetOnDirectionalDigitalMSGCurve(double[] curve)
        {
            OnDirectionalDigitalMSGCurve = Copy(curve);
        }

        public void SetOffDirectionalDigitalMSGCurve(double[] curve)
        {
            OffDirectionalDigitalMSGCurve = Copy(curve);
        }

        public void SetOnHFDirectionalDigitalMSGCurve(double[] curve)
        {
            OnHFDirectionalDigitalMSGCurve = Copy(curve);
        }

        public void SetOffHFDirectionalDigitalMSGCurve(double[] curve)
        {
            OffHFDirectionalDigitalMSGCurve = Copy(curve);
        }

        /// <summary>
        /// Drops the digital curves, e.g. after a failed calculation; the frequencies stay.
        /// </summary>
        public void ClearDigitalMSGCurves()
        {
            OnOmniDigitalMSGCurve = null;
            OffOmniDigitalMSGCurve = null;
            OnDirectionalDigitalMSGCurve = null;
            OffDirectionalDigitalMSGCurve = null;
            OnHFDirectionalDigitalMSGCurve = null;
            OffHFDirectionalDigitalMSGCurve = null;
        }

        // The curves are kept as copies, so later changes to the caller's arrays do not show here.
        private static double[] Copy(double[] values)
        {
            return values == null ? null : (double[])values.Clone();
        }
    }
}
