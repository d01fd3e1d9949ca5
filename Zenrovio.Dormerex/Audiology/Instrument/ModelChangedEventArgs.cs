/*
 * Carries to event handlers the memory index that a model change affected. The index is set once
 * at construction and can only be read afterwards.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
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
