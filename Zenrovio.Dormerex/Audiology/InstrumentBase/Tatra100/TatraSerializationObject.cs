/*
 * Plain data snapshot of a Tatra instrument that the deserializer reads back. Digital parameters
 * are grouped by memory block, and the other parts are kept as strings or small structs.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    internal class TatraSerializationObject
    {
        /// <summary>
        /// Created empty, so lookups never meet a null dictionary. The array and string properties
        /// stay null until they are set.
        /// </summary>
        public Dictionary<MemoryTypeID, ParameterState[]> DigitalParameterStates = new Dictionary<MemoryTypeID, ParameterState[]>();
        public string FittingMDA { get; set; }
        public ParameterState[] AcousticGlobalParameterStates { get; set; }
        public string LinkedMemories { get; set; }
        public string Model { get; set; }
        public DateTime ReminderInterval { get; set; }
        public SelfLearningState[] SelfLearningStates { get; set; }

        /// <summary>
        /// One saved parameter value, along with the block, parameter and channel it was taken
        /// from.
        /// </summary>
        public struct ParameterState
        {
            public MemoryTypeID MemoryType;
            public ParamIdentifier ParamID;
            public int Channel;
            public double Value;
        }

        /// <summary>
        /// Pairs a memory index with that memory's serialized self-learning data.
        /// </summary>
        public struct SelfLearningState
        {
            public int MemoryIndex;
            public string SelfLearningData;
        }
    }
}
