/*
 * Holds an instrument's parts for fast serialization: product family, raw byte arrays for the
 * engineering instrument, fitting MDA, identity and self diagnostics, GPB-serializable state
 * objects, linked memories, a date-time string and a bool array of serialized memories.
 */
using System.Collections.Generic;
using Zenrovio.Framework.Serialization;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IContainerForFastSerialization
    {
        int ProductFamilyId  { get; set; }

        byte[] EngineeringInstrument { get; set; }

        byte[] FittingMda { get; set; }

        byte[] AudiologyIdentity { get; set; }

        List<IGpbSerializable> SelfLearningStates { get; set; }

        List<int> LinkedMemories { get; set; }

        IGpbSerializable DataLogState { get; set; }

        IGpbSerializable ModelState { get; set; }

        string DateTimeString { get; set; }

        byte[] SelfDiagnostics { get; set; }

        bool[] MemorySerialized { get; set; }
    }
}
