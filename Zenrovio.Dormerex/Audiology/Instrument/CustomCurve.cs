namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Stores and manages instrument custom curves.
    /// </summary>
    public class CustomCurve
    {
        /// <summary>
        /// Model tuning curve collection is part of.
        /// </summary>
        private readonly Model m_parentModel;        

        /// <summary>
        /// The fitting target curve.
        /// </summary>
        private Curve m_customCurve;

        /// <summary>
        /// Stores the custom curve delta correction.
        /// </summary>
        private Curve m_customCorrectionCurve;

        /// <summary>
        /// Initializes a new instance of the CustomCurve class.
        /// </summary>
        /// <param name="parentModel">Model tuning curve collection is part of.</param>
        public CustomCurve(Model parentModel)
        {
            m_parentModel = parentModel;
        }

        /// <summary>
        /// Gets the correction curve which is the delta from the base target to the custom target
        /// </summary>
        public Curve CustomCorrectionCurve
        {
            get
            {
                if (m_customCorrectionCurve != null)
                {
                    // Returns a copy, so callers can change the result without altering the stored
                    // correction curve.
                    return m_customCorrectionCurve.CloneCurve();
                }

                // Null only before any call to SetCustomCurve; after SetCustomCurve(null) an empty
                // Curve is returned.
                return null;
            }
        }

        /// <summary>
        /// Sets the custom curve; it may be set to null.
        /// </summary>
        /// <param name="curve">Custom Curve</param>
        /// <remarks>Stores the curve in high resolution with qualifier linear interpolation (default)</remarks>
        public void SetCustomCurve(Curve curve)
        {
            m_customCurve = curve;
            // The correction curve is rebuilt on every set, so the display curve and the
            // correction curve always come from the same input.
            StoreHighResolutionCurve(curve);
        }

        /// <summary>
        /// Gets the display custom curve.
        /// </summary>
        public Curve CustomDisplayCurve
        {
            get 
            {
                // Returns a copy of the curve as it was set, not the high-resolution correction.
                return m_customCurve == null ? null : m_customCurve.CloneCurve(); 
            }
        }

        /// <summary>
        /// Stores a custom curve in high resolution with a default 
        /// qualifier of linear interpolation.
        /// </summary>
        /// <param name="curve">custom tuning target curve</param>
        private void StoreHighResolutionCurve(Curve curve)
        {
            if (curve == null)
            {
                // Clearing the custom curve leaves an empty correction curve rather than null, so
                // CustomCorrectionCurve returns a Curve from then on.
                m_customCorrectionCurve = new Curve();
                return;
            }

            // The model's high-resolution curve is the base; the custom target is then copied onto
            // it with linear interpolation, and the result is kept as the correction.
            Curve previouslyLinearCurve = m_parentModel.GetHighResolutionCurve();

            // copy custom target into the new delta curve
            previouslyLinearCurve.Copy(curve, InterpolationType.Linear);

            m_customCorrectionCurve = previouslyLinearCurve;
        }
    }
}
