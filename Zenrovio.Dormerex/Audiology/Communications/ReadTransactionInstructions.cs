/*
 * Carries the settings for one read transaction: the side, the instrument content types, whether
 * the EEPROM state is updated, and optionally a programmer handle. A constructor sets all of
 * these, and they are exposed only through getters.
 */
namespace Zenrovio.Dormerex.Audiology.Communications
{
    public class ReadTransactionInstructions
    {
        private Side m_side;
        private string m_programmerHandle;
        private InstrumentContentTypes m_contentTypes;
        private bool m_updateEEPROMState;

        /// <summary>
        /// Leaves the programmer handle null, so ProgrammerHandle returns null for instructions
        /// built this way.
        /// </summary>
        public ReadTransactionInstructions(Side side, InstrumentContentTypes contentTypes, bool updateEEPROMState)
        {
            m_side = side;
            m_contentTypes = contentTypes;
            m_updateEEPROMState = updateEEPROMState;
        }

        public ReadTransactionInstructions(Side side, string programmerHandle, InstrumentContentTypes contentTypes, bool updateEEPROMState)
        {
            m_side = side;
            m_programmerHandle = programmerHandle;
            m_contentTypes = contentTypes;
            m_updateEEPROMState = updateEEPROMState;
        }

        public Side Side
        {
            get
            {
                return m_side;
            }
        }

        public string ProgrammerHandle
        {
            get
            {
                return m_programmerHandle;
            }
        }

        public InstrumentContentTypes ContentTypes
        {
            get
            {
                return m_contentTypes;
            }
        }

        /// <summary>
        /// Returns the flag exactly as it was passed; what the flag triggers is up to the code that
        /// reads these instructions.
        /// </summary>
        public bool UpdateEEPROMState
        {
            get
            {
                return m_updateEEPROMState;
            }
        }
    }
}
