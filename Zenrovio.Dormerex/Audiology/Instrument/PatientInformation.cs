/*
 * Holds a patient's ATL and UCL curves as two plain references that start as null and are returned
 * exactly as last set, with no checks.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class PatientInformation
    {
        /// <summary>
        /// Gets or sets the ATL curve.
        /// </summary>
        /// <value>The ATL curve.</value>
        private Curve m_ATLCurve = null;
        public Curve ATLCurve
        {
            get
            {
                return m_ATLCurve;
            }
            set
            {
                this.m_ATLCurve = value;
            }
        }

        /// <summary>
        /// Null until a caller sets it, so code that reads the UCL curve must handle its absence.
        /// </summary>
        private Curve m_UCLCurve = null;
        public Curve UCLCurve
        {
            get
            {
                return m_UCLCurve;
            }
            set
            {
                this.m_UCLCurve = value;
            }
        }
    }
}
