/*
 * Configures the on/off adjustment for telephone beep tones. It also updates the enable value of
 * every telephone memory whenever the switch changes.
 * ChangeThingsThatAffectMyself_AdditionalParameters walks the base memories from index 1 up and
 * keeps only those whose environment is a telephone environment. For each one it writes either the
 * mono enable in that memory's own firmware block or the stereo enable in SignalProcessing memory.
 * Afterwards it asks the indicator manager to recalculate global indicator settings when the
 * definition supports speech names.
 */
using System.Linq;
using System.Text;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Adjust TelephoneBeepTonesEnabled
    /// </summary>
    public class HIATelephoneBeepTonesEnabledAdjustment : HIABeepTonesEnabledAdjustmentBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HIATelephoneBeepTonesEnabledAdjustment()
        {
            m_name = "TelephoneBeepTonesEnabled";
            m_enabledFirmwareParameter = ParamIdentifier.TelephoneToneEnabled;
            m_frequencyAdjustmentName = "TelephoneBeepTonesFrequency";
            m_levelAdjustmentName = "TelephoneBeepTonesLevel";
            // Memory type is left at the base class value, unlike the standby and special feature
            // enable adjustments.
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.TelephoneBeepTonesEnabledToolTip);
        }

        /// <summary>
        /// Function called after the parent object (parent instrument) is set
        /// </summary>
        protected override void OnParentSet()
        {
            // Needs the parent's taper lookup, so it runs only once the parent is set.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        /// <summary>
        /// Sets parameters whose values are determined by OR affected by this parameter (aside from the self changes that happen)
        /// </summary>
        /// <param name="e">Information about the position change</param>
        protected override void ChangeThingsThatAffectMyself_AdditionalParameters(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // The cast assumes the parent is an HIAInstrument; any other parent type throws
            // InvalidCastException here.
            HIAInstrument instrument = (HIAInstrument)this.ParentInstrument;

            // set memory enables
            if (e.NewPosition == 1)
            {
                // Index 0 is skipped, so only memories from index 1 upwards can have their enable
                // changed.
                foreach (IMemory memory in ParentInstrument.BaseMemories.Where(m => m.MemoryIndex >= 1))
                {
                    // The environment is read through GetMemory by index rather than from the
                    // enumerated item itself.
                    if (CommonAdjustmentFunctions.IsTelephoneMemoryEnvironment(ParentInstrument.GetMemory(memory.MemoryIndex).MemoryEnvironment))
                    {
                        // Maps the memory index to the firmware memory block that may hold its
                        // mono enable parameter.
                        MemoryTypeID memoryID = CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex);
                        // A missing mono enable definition in that block is taken as the stereo
                        // layout. There the enable sits in SignalProcessing memory and is
                        // addressed by the memory index.
                        if (instrument.GetParamDefinition(memoryID, Engineering.Firmware.ParamIdentifier.MemEnabledMono, 0) == null)  // if stereo
                            instrument.SetParamValue(MemoryTypeID.SignalProcessing, Engineering.Firmware.ParamIdentifier.MemEnabledStereo, memory.MemoryIndex, 5, false);
                        else
                            instrument.SetParamValue(memoryID, Engineering.Firmware.ParamIdentifier.MemEnabledMono, 5);
                    }
                }
            }
            else
            {
                // Any position other than 1 lands here, not only 0. Each telephone memory gets its
                // own index back, so memory 3 receives 3 where position 1 would have written 5.
                foreach (IMemory memory in ParentInstrument.BaseMemories.Where(m => m.MemoryIndex >= 1))
                {
                    if (CommonAdjustmentFunctions.IsTelephoneMemoryEnvironment(ParentInstrument.GetMemory(memory.MemoryIndex).MemoryEnvironment))
                    {
                        MemoryTypeID memoryID = CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex);
                        // Same mono-or-stereo test as the enabled branch; only the written value
                        // differs.
                        if (instrument.GetParamDefinition(memoryID, Engineering.Firmware.ParamIdentifier.MemEnabledMono, 0) == null)
                            instrument.SetParamValue(MemoryTypeID.SignalProcessing, Engineering.Firmware.ParamIdentifier.MemEnabledStereo, memory.MemoryIndex, memory.MemoryIndex, false);
                        else
                            instrument.SetParamValue(memoryID, Engineering.Firmware.ParamIdentifier.MemEnabledMono, memory.MemoryIndex);
                    }
                }
            }

            // The null check lets this run before an indicator manager exists; without the
            // speech-names feature no global recalculation happens.
            if (this.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SpeechNamesAtInstrument) && this.ParentInstrument.IndicatorMgr != null)
                 ParentInstrument.IndicatorMgr.RecalcGlobal();
        }
    }
}
