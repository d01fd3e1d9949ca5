/*
 * Holds an instrument's memories as a list and owns the LinkedMemories that refer to them. Copy,
 * CopyParametersFromMemoryToMemory and Move select the source memory by list position and hand the
 * destination number to that memory's own method.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Engineering.Firmware;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class Memories : List<IMemory>
    {
        private readonly LinkedMemories m_linkedMemories;

        public Memories()
        {
            // Passing this list lets the linked set resolve saved indices against these same
            // memories.
            m_linkedMemories = new LinkedMemories(this);
        }

        public LinkedMemories LinkedMemories
        {
            get { return m_linkedMemories; }
        }

        public void Copy(int sourceMemory, int destMemory)
        {
            this[sourceMemory].CopyTo(destMemory);
        }

        public void CopyParametersFromMemoryToMemory(int sourceMemory, int destMemory, IEnumerable<ParameterState> additionalParameters)
        {
            this[sourceMemory].CopyParametersTo(destMemory, additionalParameters);
        }

        public void Move(int sourceMemory, int destMemory)
        {
            this[sourceMemory].MoveTo(destMemory);
        }

        public int NumberOfEnabledMemories
        {
            get
            {
                // Null entries are skipped, so the count covers only memories that are present and
                // enabled.
                var enabledMemories = 0;
                foreach (var memory in this)
                {
                    if (memory != null && memory.Enabled)
                        enabledMemories++;
                }
                return enabledMemories;
            }
        }

    }
}
