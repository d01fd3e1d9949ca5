using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class UserControlTaper : Taper
    {
        #region Constructor(s)

        /// <summary>
        /// Default constructor that takes the size of the UserControlFunction enumeration
        /// </summary>
        public UserControlTaper() : base(new double[System.Enum.GetValues(typeof(UserControlFunction)).Length])
        {
        }

        /// <summary>
        /// Constructor that takes in the known UserControlFunction enum values
        /// </summary>
        /// <param name="inputArray"></param>
        public UserControlTaper(IEnumerable<double> inputArray) : base(inputArray)
        {
        }

        #endregion

        #region Indexer(s)

        /// <summary>
        /// Indexer that takes in a known UserControlFunction
        /// </summary>
        /// <param name="fn">The know UserControlFunction to key off of.</param>
        /// <returns>The gain associated to that UserControlFunction if known.</returns>
        public double this[UserControlFunction fn]
        {
            get
            {
                // Delegates to the int indexer by the enum's numeric value; a value outside the
                // array length is not checked here.
                return this[(int)fn];
            }
            set
            {
                this[(int)fn] = value;
            }
        }

        #endregion
    }
}
