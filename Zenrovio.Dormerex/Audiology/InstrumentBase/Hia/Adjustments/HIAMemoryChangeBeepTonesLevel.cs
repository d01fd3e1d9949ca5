/*
 * Configures the memory-change beep level adjustment with its acoustic and speech level parameters
 * and the name of its linked frequency adjustment.
 */
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAMemoryChangeBeepTonesLevel : HIABeepTonesLevelAdjustmentBase
    {
        public HIAMemoryChangeBeepTonesLevel()
        {
            m_name = "MemoryChangeBeepTonesLevel";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.TTMEMORYCHANGELEVEL);
            m_acousticLevelFirmwareParameter = ParamIdentifierAcoustic.MEMORYCHANGEBEEPTONESLEVEL;
            m_acousticSpeechLevelFirmwareParameter = ParamIdentifierAcoustic.MEMORYCHANGEBEEPTONESSPEECHLEVEL;
            m_speechLevelFirmwareParameter = ParamIdentifier.MEMORYCHANGEBEEPTONESSPEECHLEVEL;
            m_indicatorFrequencyAdjustmentName = "MemoryChangeBeepTonesFrequency";
        }

        protected override void OnParentSet()
        {
            var instrument = (HIAInstrument)ParentInstrument;
            // A definition at index 1 means the level parameter exists per channel, so channels 0
            // through 3 are handled. This limit is set before the base setup runs.
            if (instrument.GetParamDefinition(Engineering.Firmware.Memory.MemoryTypeID.CURRENTMEMORY,
                                       ParamIdentifier.MEMORYCHANGEBEEPTONESLEVEL, 1) != null)
                MaxChannelIndexToUse = 3;
            base.OnParentSet();
        }

        /// <summary>
        /// Syncs the position with the parameters after tone index changes.
        /// </summary>
        /// <param name="trusted">True if the parameter values are trusted.</param>
        public void SyncPositionWithParametersForToneIndexChanges(bool trusted)
        {
            // Delegates to the standard sync, so the trusted flag has the same meaning as in any
            // other sync.
            SyncPositionWithParameters(trusted);
        }
    }
}
