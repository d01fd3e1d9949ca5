using System;

namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// The engineering model of an instrument with a given number of memories. A change of the
    /// model data that all memories share (the acoustic plumbing item) raises ModelChanged once
    /// for every memory, in memory order.
    /// </summary>
    public class EngineeringModel : IModel
    {
        private readonly ModelData m_modelData;
        private readonly int m_memoryCount;

        public event EventHandler<ModelChangedEventArgs> ModelChanged;

        public EngineeringModel(ModelData modelData, int memoryCount)
        {
            if (modelData == null)
            {
                throw new ArgumentNullException("modelData");
            }
            m_modelData = modelData;
            m_memoryCount = memoryCount;
            m_modelData.AcousticPlumbingItemChanged += OnModelDataChanged;
        }

        public ModelData ModelData
        {
            get { return m_modelData; }
        }

        /// <summary>
        /// The number of memories of the instrument.
        /// </summary>
        public int MemoryCount
        {
            get { return m_memoryCount; }
        }

        /// <summary>
        /// Raises ModelChanged for one memory.
        /// </summary>
        public void OnModelChanged(int memoryIndex)
        {
            EventHandler<ModelChangedEventArgs> handler = ModelChanged;
            if (handler != null)
            {
                handler(this, new ModelChangedEventArgs(memoryIndex));
            }
        }

        private void OnModelDataChanged(object sender, EventArgs e)
        {
            for (int memoryIndex = 0; memoryIndex < m_memoryCount; memoryIndex++)
            {
                OnModelChanged(memoryIndex);
            }
        }
    }
}
