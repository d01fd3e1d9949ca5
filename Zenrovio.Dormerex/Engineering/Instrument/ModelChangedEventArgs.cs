using System;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// Carries the memory index whose engineering model changed.
    /// </summary>
    public class ModelChangedEventArgs : EventArgs
    {
        private readonly int m_memoryIndexAffected;

        public ModelChangedEventArgs(int memoryIndexAffected)
        {
            m_memoryIndexAffected = memoryIndexAffected;
        }

        public int MemoryIndexAffected
        {
            get { return m_memoryIndexAffected; }
        }
    }
}
