namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Acoustic option recommendation item.
    /// </summary>
    /// <typeparam name="T">Acoustic option.</typeparam>
    public class AcousticOptionRecommendationItem< T >
    {
        #region Constructors

        /// <summary>
        /// Create an acoustic option recommendation item.
        /// </summary>
        /// <param name="value">Acoustic option, nullable.</param>
        /// <param name="isRecommended">Option has been recommended.</param>
        public AcousticOptionRecommendationItem( T value,
                                                 bool isRecommended )
        {
            // The value may be null for reference types, as the matrix and tube size defaults
            // show.
            _value = value;
            _isRecommended = isRecommended;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The acoustic option value.
        /// </summary>
        public T Value
        {
            get
            {
                return _value;
            }
        }

        /// <summary>
        /// Value: true = this acoustic option has been recommended.
        /// </summary>
        public bool IsRecommended
        {
            get
            {
                return _isRecommended;
            }
        }

        #endregion Properties

        #region Fields

        /// <summary>
        /// Both fields are readonly, so an item is immutable once built; replacing a recommendation
        /// means assigning a new item to the owning property.
        /// </summary>
        private readonly T    _value;
        private readonly bool _isRecommended;

        #endregion Fields
    }
}
