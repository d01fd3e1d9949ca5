namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Holds the settings to be used by an instrument communication session (read/write).
    /// </summary>
    public class WriteTransactionInstructions
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WriteTransactionInstructions"/> class.
        /// </summary>
        /// <param name="side">The side.</param>
        /// <param name="contentTypes">The content types.</param>
        /// <param name="writeOption">The write option.</param>
        public WriteTransactionInstructions(Side side, InstrumentContentTypes contentTypes, InstrumentWriteOptions writeOption)
        {
            // The values are fixed at construction. The class has no setters, so a different side,
            // content or write option needs a new instance.
            m_side = side;
            m_contentTypes = contentTypes;
            m_writeOption = writeOption;
        }

        /// <summary>
        /// Gets the side.
        /// </summary>
        public Side Side
        {
            get
            {
                return m_side;
            }
        }

        /// <summary>
        /// Gets the content types.
        /// </summary>
        public InstrumentContentTypes ContentTypes
        {
            get
            {
                return m_contentTypes;
            }
        }

        /// <summary>
        /// Gets the write option.
        /// </summary>
        public InstrumentWriteOptions WriteOption
        {
            get
            {
                return m_writeOption;
            }
        }

        private Side m_side;
        private InstrumentContentTypes m_contentTypes;
        private InstrumentWriteOptions m_writeOption;
        
    }
}
