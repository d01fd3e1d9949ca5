/*
 * Defines the on/off adjustment for the DTMF unlock beep tone. It gives the beep-tones base class
 * its enabled firmware parameter and the names of its companion frequency and level adjustments,
 * and it adds one extra parameter write on each position change.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIADTMFUnlockBeepToneEnabled : HIABeepTonesEnabledAdjustmentBase
    {
        public HIADTMFUnlockBeepToneEnabled()
        {
            m_name = "DTMFUnlockBeepToneEnabled";

            m_enabledFirmwareParameter = ParamIdentifier.eParamID_1490;
            m_frequencyAdjustmentName = "DTMFUnlockBeepToneFrequency";
            m_levelAdjustmentName = "DTMFUnlockBeepToneLevel";

            this.m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.AudiologyStringKeys_1295970);
            this.m_memoryTypeID = MemoryTypeID.eMemoryTypeIdAdaptiveProcessingGlobal;
        }

        protected override void OnParentSet()
        {
            this.m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.m_name);
        }

        /// <summary>
        /// Writes the new position as the value of 1311, so position 0 writes 0 and position 1
        /// writes 1. HIADTMFRemoteProgrammingEnable also sets this parameter to 1 when ActiveTonal
        /// is unsupported.
        /// </summary>
        protected override void ChangeThingsThatAffectMyself_AdditionalParameters(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.ParentHIAInstrument.SetParamValue(m_memoryTypeID, ParamIdentifier.eParamID_1311, 0, e.NewPosition, false);
        }
    }
}
