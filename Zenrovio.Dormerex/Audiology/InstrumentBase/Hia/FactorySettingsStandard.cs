using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// For standard aids the loaded instrument already holds its defaults; only the gain is lowered
    /// afterwards.
    /// </summary>
    public class FactorySettingsStandard : IFactorySettings
    {
        public void RestoreFactorySettings(IAudiologyInstrument ai)
        {
            // Nothing to do. Use the default setting of the loaded instrument
        }

        public void SetGainsAfterRestoringFactorySettings(IAudiologyInstrument ai)
        {
            Catalog catalog = ai.Definition.Catalog;

            // The two listed catalogs keep their loaded gain and are not turned down.
            if(Catalog.CA_C4C_UNI != catalog  && Catalog.CA_C4_UNI != catalog)
            {
                SetStandardAidToTurnedDownGain(ai);
            }            
        }

        private void SetStandardAidToTurnedDownGain(IAudiologyInstrument ai)
        {
            //Determine the output adjustment (add_dB) that will be needed to apply to the gain.
            //There is a discrepancy between the simulated aid response and the loaded part response.
            //Current gain (15dB) + offset to fix that discrepancy.
            double currentAverageGain = ai.Model.GetAcousticGain(0, ModelConsumerType.TuningTool, ai.Model.SoftInputLevel).Values.Average();
            // This is the offset that brings the average soft-input gain of memory 0 to 15 dB. For
            // example, if the average is 22 dB the difference is -7, and -7 dB is applied to every
            // memory.
            double difference = 15d - currentAverageGain;

            // Update all memories to offset the gain output across the frequency range.
            for (int memoryIndex = 0; memoryIndex < ai.Memories.Count; memoryIndex++)
            {
                (ai as HIAInstrument).SetdBGainInMemory(memoryIndex, difference);
            }
        }
    }
}
