using System;

namespace Zenrovio.Dormerex.Engineering.Firmware.Memory
{
    /// <summary>
    /// Arguments for the memory block ID changed event. 
    /// </summary>
    public class MemoryBlockIdChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The two-argument constructor leaves both names null, so OldName and NewName return null
        /// for events raised with IDs only.
        /// </summary>
        private int m_OldIdentifier;
        private int m_NewIdentifier;
        private string m_OldStringIdentifier;
        private string m_NewStringIdentifier;

        /// <summary>
        /// Construtor requiring the old and new ID passed in.
        /// </summary>
        public MemoryBlockIdChangedEventArgs(int OldID, int NewID)
        {
            m_OldIdentifier = OldID;
            m_NewIdentifier = NewID;
        }

        /// <summary>
        /// Construtor requiring the old and new ID and name passed in.
        /// </summary>
        public MemoryBlockIdChangedEventArgs(int OldID, int NewID, string oldName, string newName)
        {
            m_OldIdentifier = OldID;
            m_NewIdentifier = NewID;
            m_OldStringIdentifier = oldName;
            m_NewStringIdentifier = newName;
        }
        
        /// <summary>
        /// The identifiers stay writable after construction, but the names are read-only.
        /// </summary>
        public int OldIdentifier
        {
            get { return m_OldIdentifier; }
            set { m_OldIdentifier = value; }
        }

        public int NewIdentifier
        {
            get { return m_NewIdentifier; }
            set { m_NewIdentifier = value; }
        }

        public string OldName
        {
            get { return m_OldStringIdentifier; }
        }

        public string NewName
        {
            get { return m_NewStringIdentifier; }
        }
    }
}
