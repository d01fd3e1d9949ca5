using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// Class to track mathematical operations done on a curve.
    /// The resulting Curve can be accessed using the GetResult() method.
    /// Any sub-calculations are added automatically by calling the appropriate
    /// methods and setting the static TrackCalculations property.
    /// </summary>
    public class CurveCalculation
    {
        /// <summary>
        /// Process-wide switch read by every instance. The lock keeps reads and writes atomic
        /// across threads.
        /// </summary>
        private static bool _TrackCalculations;
        private static readonly object _TrackCalculationsLock = new object();

        private Curve m_result;
        private List<CurveCalculation> m_subCalculations = new List<CurveCalculation>();

        private int[] _outputFrequencies;

        #region Constructors

        /// <summary>
        /// The curve is held by reference, not copied, until tracking first clones it.
        /// </summary>
        public CurveCalculation(Curve curve, string staticDescription, string dynamicMetadata)
        {
            m_result = curve;
            StaticDescription = staticDescription;
            DynamicMetadata = dynamicMetadata;
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Property used to indicate actual operations performed should be tracked.
        /// </summary>
        public static bool TrackCalculations
        {
            get
            {
                lock (_TrackCalculationsLock)
                    return _TrackCalculations;
            }
            set
            {
                lock (_TrackCalculationsLock)
                    _TrackCalculations = value;
            }
        }

        /// <summary>
        /// Static field for the description of the operation, not including metadata.  It is the responsibility
        /// of the code calling this method to set this field before the operation or operations are performed.
        /// </summary>
        public string StaticDescription { get; set; }

        private string m_DynamicMetadata;
        /// <summary>
        /// Static field for the dynamic metadata, the specific values of the parameters of the operation.
        /// </summary>
        public string DynamicMetadata
        {
            get { return m_DynamicMetadata; }
            private set { m_DynamicMetadata = value; }
        }

        /// <summary>
        /// Static field for a detailed description of the operation, that can be stored with the calculation.
        /// It is the responsibility of the code calling this method to set this field before the operation
        /// or operations are performed.
        /// </summary>
        public string DetailedDescription { get; set; }

        /// <summary>
        /// Virtual method to get the Curve that is the result of the calculations done to this point.
        /// </summary>
        /// <returns>Resulting Curve calculated to this point.</returns>
        public virtual Curve GetResult()
        {
            // When output frequencies are set, a new log-interpolated curve is returned. Otherwise
            // the live result instance itself is returned, and changes to it alter this
            // calculation.
            return GetCurveInOutputFrequencies(m_result);
        }

        /// <summary>
        /// Convenience method to return the curve in the output frequencies, if these are set.
        /// </summary>
        /// <param name="curve">Curve instance to adjust frequencies.</param>
        /// <returns>The curve in the correct frequency order.</returns>
        protected Curve GetCurveInOutputFrequencies(Curve curve)
        {
            Curve adjustedCurve = curve;

            if ((adjustedCurve != null) && (this._outputFrequencies != null))
            {
                adjustedCurve = new Curve(this._outputFrequencies, adjustedCurve.GetValuesForFrequencySetInterpolated(this._outputFrequencies));
            }

            return adjustedCurve;
        }

        /// <summary>
        /// Property to get the sub-Curve Calculations that have led to the current result curve.
        /// </summary>
        public IEnumerable<CurveCalculation> SubCalculations
        {
            get
            {
                return m_subCalculations;
            }
        }
        #endregion

        #region Virtual Methods

        public virtual void CopyValuesFrom(Curve curve)
        {
            throw new NotImplementedException("Only subclasses have this implemented");
        }

        /// <summary>
        /// Virtual method to fully replace the current result with the current calculation.
        /// </summary>
        /// <param name="calculation">The new result.</param>
        public virtual void SetResult(CurveCalculation calculation)
        {
            TrackCalculation(calculation);
            // Cloned so that later operations on this result do not change the calculation that
            // supplied it.
            m_result = calculation.GetResult().CloneCurve();
        }

        /// <summary>
        /// Virtual method to add the current calculation to the previous resulting curve.
        /// </summary>
        /// <param name="calculation">The new CurveCalculation to add to the current result Curve.</param>
        public virtual void Add(CurveCalculation calculation)
        {
            TrackCalculation("Add", calculation);
            // Tracking runs first, so the recorded clone holds the state before the addition.
            // Without tracking, the add works on the original curve passed to the constructor.
            m_result.AddCurve(calculation.GetResult());
        }

        /// <summary>
        /// Virtual method to subtract the current calculation from the previous resulting curve.
        /// </summary>
        /// <param name="calculation">The new CurveCalculation to subtract from the previos result Curve.</param>
        public virtual void Subtract(CurveCalculation calculation)
        {
            TrackCalculation("Subtract", calculation);
            m_result.SubtractCurve(calculation.GetResult());
        }

        /// <summary>
        /// Virtual method to add the current calculation to the previous resulting curve.
        /// </summary>
        /// <param name="calculation">The new CurveCalculation to add to the current result Curve.</param>
        public virtual void AddLinear(CurveCalculation calculation, int Factor)
        {
            TrackCalculation("Add Linear", calculation);
            Curve sourceCurve = calculation.GetResult();
            // Keys are copied to an array so the loop does not enumerate a collection whose values
            // are being written. Every key must exist in sourceCurve, otherwise the indexer
            // throws.
            foreach (int key in m_result.Keys.ToArray())
            {
                // Levels are summed as powers, not as dB. With factor 10, 60 dB plus 60 dB gives
                // about 63.01 dB.
                double targetvalue = DBtoLinear(m_result[key], Factor);
                double sourcevalue = DBtoLinear(sourceCurve[key], Factor);
                m_result[key] = LinearToDB(targetvalue + sourcevalue, Factor);
            }
        }

        /// <summary>
        /// Virtual method to limit the current calculation by the previous resulting curve.
        /// </summary>
        /// <param name="calculation">The new CurveCalculation to limit by the previous result Curve.</param>
        public virtual void LimitBy(CurveCalculation calculation)
        {
            TrackCalculation("Limit By", calculation);
            m_result.LimitBy(calculation.GetResult());
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Method to track a calculation, keeping the result curve and appending the calculation.
        /// </summary>
        /// <param name="calculation">The CurveCalculation to append to the current results.</param>
        public void TrackCalculation(CurveCalculation calculation)
        {
            if (TrackCalculations)
            {
                // Swapping in a clone leaves the previous curve object with any holder of the old
                // reference, so later changes are not seen through it.
                CloneCurrentResult();
                m_subCalculations.Add(calculation);
            }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Method to track an operation, starting with a clone of the results and appending the calculation.
        /// The clone serves two purposes, not keeping this mechanism as part of the result on the new initial
        /// result, and preserving what would otherwise have been the only copy of the results.
        /// </summary>
        /// <param name="operation">String containing the operation just performed.</param>
        /// <param name="calculation">The CurveCalculation to append to the current results.</param>
        protected void TrackCalculation(string operation, CurveCalculation calculation)
        {
            if (TrackCalculations)
            {
                CloneCurrentResult();
                // The tracker's snapshot is GetResult() taken before the operation is applied,
                // because callers apply the operation only after this returns.
                CurveCalculation operationTracker = new CurveCalculation(GetResult().CloneCurve(),
                                                                         string.Format(CultureInfo.InvariantCulture,
                                                                                       "{0} {1}",
                                                                                       operation,
                                                                                       calculation.StaticDescription),
                                                                         calculation.DynamicMetadata);

                operationTracker.m_subCalculations.Add(calculation);
                m_subCalculations.Add(operationTracker);
            }
        }

        /// <summary>
        /// Method to clone the current result Curve.  This is important to preserve the result as existing
        /// so far so additional tracked operations will not add this operation metadata to the new result Curve.
        /// </summary>
        protected virtual void CloneCurrentResult()
        {
            m_result = m_result.CloneCurve();
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Static method to convert a linear value to db given a specified factor.
        /// </summary>
        /// <param name="linear">A double value that holds the linear value to be converted to db.</param>
        /// <param name="factor">An integer value that holds the factor to use when converting
        /// to db, typically 20 for SPL conversions, and 10 for OtoSet conversions.</param>
        /// <returns>The converted db value.</returns>
        public static double LinearToDB(double linear, int factor)
        {
            // Zero or negative input returns 0 dB instead of negative infinity or NaN, so 0 dB
            // here can also mean "no power".
            if (linear <= 0) // to avoid issues with NaN
            {
                return 0;
            }
            return factor * Math.Log10(linear);
        }

        /// <summary>
        /// Static method to convert a db value to linear given a specified factor.
        /// </summary>
        /// <param name="db">A double value that holds the db value to be converted to linear.</param>
        /// <param name="factor">An integer value that holds the factor to use when converting
        /// to linear, typically 20 for SPL conversions, and 10 for OtoSet conversions.</param>
        /// <returns>The converted linear value.</returns>
        public static double DBtoLinear(double db, int factor)
        {
            // For factor 20, 20 dB gives 10. For factor 10, 20 dB gives 100.
            return Math.Pow(10, db / factor);
        }

        public static CurveCalculation CreateResponseCalculation(int inputLevel, InputStimulus inputStimulus)
        {
            // A headroom input level is described as a sinusoid maximum output rather than as a
            // response.
            if (Corrections.DetermineInputLevel(inputLevel) == InputLevel.HeadRoom)
            {
                return new CurveCalculation(new Curve(), "Max Output", string.Format(CultureInfo.InvariantCulture,
                                                                "{0} dB Sinusoid",
                                                                inputLevel));
            }

            InputLevel level = Corrections.DetermineInputLevel(inputLevel);
            string description = (level == InputLevel.Average) ? "Moderate" : level.ToString();

            return new CurveCalculation(new Curve(),
                                        string.Format(CultureInfo.InvariantCulture, "{0} Response", description),
                                        string.Format(CultureInfo.InvariantCulture, "{0} dB SPL {1}", level, inputStimulus));
        }

        #endregion

        public void SetOutputFrequencies(int[] outputFrequencies)
        {
            // The array is held by reference. Later changes to it alter what GetResult returns,
            // and null turns the conversion off.
            this._outputFrequencies = outputFrequencies;
        }
    }
}
