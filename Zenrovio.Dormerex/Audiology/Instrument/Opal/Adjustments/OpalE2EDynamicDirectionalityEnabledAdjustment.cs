/*
 * Runs a global on/off adjustment for ear-to-ear dynamic directionality, backed by a per-memory
 * parameter. The parameter's id depends on whether the definition supports OpalWftEnabled or
 * TitanWFT. Sync reads that parameter from the memories, skipping cell-phone memories, and moves
 * the position without writing anything back. While the adjustment is on,
 * SynchronizeWithInstrument writes 1 into each memory whose Directionality position matches the
 * other instrument's, and 0 where the positions differ or the memory is a cell-phone memory.
 */
using System;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Translation;

namespace Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments
{
    public class OpalE2EDynamicDirectionalityEnabledAdjustment :
        OpalE2EInstrumentBaseAdjustment, IE2ESynchronization
    {
        public OpalE2EDynamicDirectionalityEnabledAdjustment(HIAInstrument audInst)
        {
            m_name = "E2EDynamicDirectionalityEnabled";
            m_undoTextType = UndoTextType.IndividualBased;
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.ts_directionality) + ": " + AudiologyTranslator.GetString(AudiologyStringKeys.ts_wirelessEnabled); // "Directionality: Enabled";

            // Setting ParameterDefinition here sends OnSyncPositionWithParameters into the
            // per-memory branch; the Firmware branch would read system config data instead.
            ParameterType = ParameterType.ParameterDefinition;
            if (audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.OpalWftEnabled) || audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.TitanWFT))
            {
                ParamIdentifier = ParamIdentifier.GlobalCoreParamId_BinauralWirelessEnableDynamicDirectionalityParamId;
            }
            else
            {
                ParamIdentifier = ParamIdentifier.GlobalCoreParamId_DynamicDirectionalityEnableParamId;
            }


            //  Set the tool tip based on instrument
            if (audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.OpalWftEnabled) || audInst.Definition.SupportsAudiologyFeature(AudiologyFeature.TitanWFT))
            {
                //  This is an On/Off control between one ear and the other.
                m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ts_directionality_syncBothOn_tooltip);
            }
            else
            {
                //  This is an auto on / auto off against the AI_DYNA_DIREC setting for both ears. There are tow different equal settings, one for direc,
                //  one for dynadirec. They are exactly the same except for the name.
                m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.ts_dynaDirc_syncBothTurnOn_tooltip);
            }
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            var hiaInstrument = (HIAInstrument)ParentInstrument;

            double val = 0;
            int offset;

            switch (ParameterType)
            {
                case ParameterType.Firmware:
                    val = hiaInstrument.GetParamValue(MemoryTypeID.Specialized_SystemConfigData, ParamIdentifier);
                    break;
                case ParameterType.ParameterDefinition:
                    // Through trial and error wireless enablement depends on AI Mode.
                    bool foundMemThatCanDictateEnabledStatus = false;
                    // val ends as the first positive value found, or else as the last
                    // non-cell-phone memory's value. Example: memories with cellphone, 0 and 1
                    // give val 1; with cellphone, 0 and 0 they give 0.
                    foreach (IMemory mem in ParentInstrument.GetAllMemories())
                    {
                        var memoryEnvironment = ((IFittingMdaV1)ParentInstrument.FittingMDA).GetMemoryEnvironment(mem.MemoryIndex);
                        if (memoryEnvironment != MemoryEnvironment.CellPhone)
                        {
                            foundMemThatCanDictateEnabledStatus = true;
                            val = hiaInstrument.GetParamValue(CommonAdjustmentFunctions.GetFirmwareMemory(mem.MemoryIndex),
                                ParamIdentifier);
                            if (val > 0)
                                break;
                        }
                    }

                    // Throws when every memory is a cell-phone memory or there are no memories,
                    // since no value could be read.
                    if (! foundMemThatCanDictateEnabledStatus)
                        throw new ApplicationException("Couldn't find a memory that had wireless enabled for sync purposes");
                    break;
                default:
                    throw new ApplicationException("Unhandled parameter type " + ParameterType + " passed to onSync");
            }
            int testPosition = Position;

            offset = Taper.FindNearestPositionForValue(val);
            // The position and performance string change only when the nearest taper position
            // differs; no parameter is written.
            if (testPosition != offset)
            {
                SetPositionInternallyWithoutParameterChanges(offset);
                CalculateAndSetPerformanceString(offset);
            }
        }

        public void SynchronizeWithInstrument(IAudiologyInstrument otherInstrument)
        {
            //  This only syncs parameter-based, global adjustments. 
            if (Position == 1)
            {
                var myHia = (HIAInstrument)ParentInstrument;
                IMemory otherMemory;
                foreach (IMemory myMemory in myHia.GetAllMemories())
                {
                    var myValue = myMemory.Adjustments["Directionality"].Position;
                    otherMemory = otherInstrument.GetMemory(myMemory.MemoryIndex);
                    // Memories with no counterpart in the other instrument are skipped, and their
                    // parameter is left unchanged.
                    if (otherMemory != null)
                    {
                        var otherValue = otherMemory.Adjustments["Directionality"].Position;
                        int turnOnForOtherEar;
                        // Example: both ears at Directionality 2 in a non-cell-phone memory give
                        // 1; a 2 on one ear and a 1 on the other give 0; a cell-phone memory
                        // always gives 0.
                        if (myValue != otherValue 
                            || myMemory.MemoryEnvironment == MemoryEnvironment.CellPhone)
                        {
                            turnOnForOtherEar = 0;
                        }
                        else
                        {
                            turnOnForOtherEar = 1;
                        }
                        myHia.SetParamValue(CommonAdjustmentFunctions.GetFirmwareMemory(myMemory.MemoryIndex), ParamIdentifier, turnOnForOtherEar);
                    }
                }
            }
        }
    }
}
