/*
 * Holds three untyped object references (an inner handle, an identity and a memory object) behind
 * plain read/write properties, with no checks or links between them.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    public class AudiologyInstrumentHandle : IAudiologyInstrumentHandle
    {
        /// <summary>
        /// All three fields start null and stay null until a caller assigns them.
        /// </summary>
        private object m_InnerHandle = null;
        private object m_Identity = null;
        private object m_Memory = null;

        public AudiologyInstrumentHandle(){}

        public object InnerHandle
        {
            get { return m_InnerHandle; }
            set { m_InnerHandle = value; }
        }

        public object InnerIdentity
        {
            get { return m_Identity; }
            set { m_Identity = value; }
        }

        public object Memory
        {
            get { return m_Memory; }
            set { m_Memory = value; }
        }
    }
}
