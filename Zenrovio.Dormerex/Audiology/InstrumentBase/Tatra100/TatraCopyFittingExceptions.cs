/*
 * Builds copy-fitting aspects for Tatra instruments that keep chosen destination settings through
 * a copy fit or adjust them afterward: wireless and Bluetooth configuration, remote control
 * address, MECO time constants, AAD availability, DTMF remote programming data, data-log enable,
 * the GPIO index and DAI modes. Most factories wrap one CommonMemoryAccessMemento per parameter in
 * a CompositeCopyFittingAspect, or return CopyFittingMementoAspect.Empty when the feature or
 * parameter is absent. OnlyIf attaches a condition and WithCleanup attaches a follow-up call such
 * as an adjustment refresh. DelegatingCopyFittingAspect takes a first delegate that receives the
 * source instrument and a second that acts on the destination; the DAI aspect relies on the first
 * having run before the second.
 */
using System;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.CopyFittingAspects;
using Zenrovio.Dormerex.Audiology.Instrument.ProviderInterfaces;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.CopyFittingAspects;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.CopyFittingAspects;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System.Linq;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    /// <summary>
    /// This class contains creation methods for tatra-family copy-fitting 
    /// exceptions.
    /// </summary>
    public static class TatraCopyFittingExceptions
    {
        /// <summary>
        /// This exception should be added for any configuration data that cannot be filtered by FirmwareMemoryType filter
        /// in excluded copy-fitting items in the firmware config.
        /// </summary>
        /// <param name="instrument"></param>
        /// <returns></returns>        
        public static CopyFittingMementoAspect GetAspectToMaintainWirelessConfiguration(TatraInstrument instrument)
        {
            // Without premium wireless the method returns the shared Empty aspect and never reads
            // the RemoteControl parameter collection.
            if (!instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.PremiumWreless))
            {
                return CopyFittingMementoAspect.Empty;
            }

            // Builds one memento for each RemoteControl parameter, keyed by identifier and
            // channel. Names starting with "WI_RemoteControl_Address" are filtered out, so the
            // address parameters are not part of this aspect.
            var aspect = new CompositeCopyFittingAspect(instrument.FirmwareData.GetParameterCollection(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RemoteControl).ParameterDefinitionList
                        .Where(param => !param.ParameterName.StartsWith("WI_RemoteControl_Address"))
                        .Select(param => new CommonMemoryAccessMemento(instrument, Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.RemoteControl, param.ParameterIdentifier, (int)param.Channel)).ToArray());

            // The same feature check is attached again through OnlyIf, and
            // RefreshRemoteControlAdjustment is passed as the cleanup step that runs with the
            // restored data.
            return aspect
                .OnlyIf(() => instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.PremiumWreless))
                .WithCleanup(instrument.RefreshRemoteControlAdjustment);
        }

        /// <summary>
        /// This exception should be added for any configuration data that cannot be filtered by FirmwareMemoryType filter
        /// in excluded copy-fitting items in the firmware config.
        /// </summary>
        /// <param name="instrument"></param>
        /// <returns></returns>        
        public static CopyFittingMementoAspect GetAspectToMaintainBlueToothWirelessConfiguration(TatraInstrument instrument)
        {
            // Instruments without Bluetooth wireless get the Empty aspect, so GetMemoryType and
            // the parameter lookup below are skipped.
            if (!instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.WirelessBlueTooth))
            {
                return CopyFittingMementoAspect.Empty;
            }

            // The Bluetooth mapping id is resolved through the instrument, so the collection read
            // belongs to the memory type that this instrument maps it to.
            MemoryTypeID memoryTypeMapping = instrument.GetMemoryType(MemoryTypeID.Mapping_BT_Communication);
            // Matching is by prefix, so "HA_ID" does not catch "Other_HA_ID", and that name needs
            // its own test. Any parameter whose name starts with one of the five prefixes is kept,
            // including indexed variants.
            var aspect = new CompositeCopyFittingAspect(instrument.FirmwareData.GetParameterCollection(memoryTypeMapping).ParameterDefinitionList
                        .Where(param => param.ParameterName.StartsWith("Device_Name")
                        || param.ParameterName.StartsWith("HA_ID")
                        || param.ParameterName.StartsWith("Other_HA_ID")
                        || param.ParameterName.StartsWith("Memory5_Name")
                        || param.ParameterName.StartsWith("Memory6_Name"))
                        .Select(param => new CommonMemoryAccessMemento(instrument, memoryTypeMapping, param.ParameterIdentifier, (int)param.Channel)).ToArray());

            // Unlike the premium wireless aspect, no cleanup step is attached here.
            return aspect
                .OnlyIf(() => instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.WirelessBlueTooth));
        }

        /// <summary>
        /// This exception needs to be added to check if the destination instrument supports remote control and
        /// whether it might need to maintain the remote control address. This condition includes checking the  
        /// remote control adjustment on the source and destination, then determining if the destination remote
        /// control adjustment should be restored after the copy-fit.
        /// </summary>
        /// <param name="aiDest"></param>
        /// <param name="aiSource"></param>
        /// <returns></returns>        
        public static CopyFittingMementoAspect GetAspectToMaintainRemoteControlAddress(TatraInstrument aiDest, TatraInstrument aiSource)
        {
            // Each position is read when the aspect is created, before any copy writes run. It
            // falls back to -1 when the adjustment is missing, and the decision logic treats -1 as
            // "not present".
            int destCPEDAdjPos = (aiDest.Adjustments["CellPhoneEntertainmentDeviceEnabled"] != null) ? aiDest.Adjustments["CellPhoneEntertainmentDeviceEnabled"].Position : -1;
            int sourceCPEDAdjPos = (aiSource.Adjustments["CellPhoneEntertainmentDeviceEnabled"] != null) ? aiSource.Adjustments["CellPhoneEntertainmentDeviceEnabled"].Position : -1;
            int destRCAdjPos = (aiDest.Adjustments["RemoteControlEnabled"] != null) ? aiDest.Adjustments["RemoteControlEnabled"].Position : -1;
            int sourceRCAdjPos = (aiSource.Adjustments["RemoteControlEnabled"] != null) ? aiSource.Adjustments["RemoteControlEnabled"].Position : -1;
            // The addresses are read only when premium wireless is supported and are otherwise -1.
            // The source address is what gets copied onto the destination when its remote control
            // and CPED are both off.
            int destRCAddress = (aiDest.Definition.SupportsAudiologyFeature(AudiologyFeature.PremiumWreless)) ? aiDest.InstrumentRemoteControlFeature.RemoteControlAddress : -1;
            int sourceRCAddress = (aiSource.Definition.SupportsAudiologyFeature(AudiologyFeature.PremiumWreless)) ? aiSource.InstrumentRemoteControlFeature.RemoteControlAddress : -1;

            // The first delegate is empty because the snapshot above already holds every value
            // needed. All of the work happens in the second delegate, which runs only while the
            // destination supports premium wireless.
            return (new DelegatingCopyFittingAspect((IAudiologyInstrument i) =>
            {
                //No getter delegate required because source instrument is irrelevant to this operation
            },
            () =>
            {
                // The decision logic runs inside the refresh wrapper, so the remote control
                // adjustment is refreshed after the position and address writes have been made.
                HandleRemoteControlRestoreBehavior(aiDest, () =>
                {
                    ExecuteLogicInUC73_299(aiDest, destCPEDAdjPos, sourceCPEDAdjPos, destRCAdjPos, sourceRCAdjPos, destRCAddress, sourceRCAddress);
                });
            })
            ).OnlyIf(() => aiDest.Definition.SupportsAudiologyFeature(AudiologyFeature.PremiumWreless));
        }

        /// <summary>
        /// Runs the supplied logic first and refreshes second. Reversed, the refresh would see the
        /// state from before the writes.
        /// </summary>
        private static void HandleRemoteControlRestoreBehavior(TatraInstrument instrument, Action executeApplicableLogic)
        {
            executeApplicableLogic();
            instrument.RefreshRemoteControlAdjustment();
        }

        /// <summary>
        /// Decides from the pre-copy snapshot whether the destination takes the source's CPED or RC
        /// state or keeps its own. For example, destination CPED -1 with RC 0 does not match the
        /// first test because -1 is not 0. It also fails the CPED == 1 and RC == 1 tests, so
        /// nothing is written.
        /// </summary>
        private static void ExecuteLogicInUC73_299(TatraInstrument aiDest, int destCPEDAdjPos, int sourceCPEDAdjPos, int destRCAdjPos, int sourceRCAdjPos, int destRCAddress, int sourceRCAddress)
        {
            // Both adjustments must exist on the destination and be at position 0. A destination
            // missing either one (-1) falls into the else branch.
            if (destCPEDAdjPos == 0 && destRCAdjPos == 0)//If destination RC/ CPED is OFF
            {
                // The source CPED takes precedence over the source RC. The source RC is used only
                // when the source has no CPED adjustment. If the source has neither, the
                // destination is left unchanged.
                if (sourceCPEDAdjPos != -1)
                {
                    //---Update CPED Adjustment on destination and RC Address---
                    aiDest.Adjustments["CellPhoneEntertainmentDeviceEnabled"].Position = sourceCPEDAdjPos;
                    // The address is copied along with the position, even though it is -1 when the
                    // source lacks premium wireless.
                    aiDest.InstrumentRemoteControlFeature.RemoteControlAddress = sourceRCAddress;
                }
                else if (sourceRCAdjPos != -1)
                {
                    //---Update RC Adjustment on destination and RC Address---
                    aiDest.Adjustments["RemoteControlEnabled"].Position = sourceRCAdjPos;
                    aiDest.InstrumentRemoteControlFeature.RemoteControlAddress = sourceRCAddress;
                }
            }
            else
            {
                // CPED wins over RC when both are on. Positions other than 1, or a 0/1 mix with
                // neither at 1, match neither branch and change nothing.
                if (destCPEDAdjPos == 1)//If destination CPED is ON
                {
                    //---Keep destination CPED Adjustment and RC address---
                    aiDest.Adjustments["CellPhoneEntertainmentDeviceEnabled"].Position = destCPEDAdjPos;
                    // Writes back the pre-copy destination position and address, undoing whatever
                    // the copy wrote to them.
                    aiDest.InstrumentRemoteControlFeature.RemoteControlAddress = destRCAddress;
                }
                else if (destRCAdjPos == 1)//If destination RC is ON
                {
                    //---Keep destination RC Adjustment and RC address---
                    aiDest.Adjustments["RemoteControlEnabled"].Position = destRCAdjPos;
                    aiDest.InstrumentRemoteControlFeature.RemoteControlAddress = destRCAddress;
                }
            }
        }

        /// <summary>GetAspectToMaintainMECOTimeConstants</summary>
        public static CopyFittingMementoAspect GetAspectToMaintainMECOTimeConstants(TatraInstrument instrument)
        {
            // These seven identifiers are restored in every memory, and all of them are global
            // parameters, so no channel is given.
            List<ParamIdentifier> paramIdentifierList = new List<ParamIdentifier>
            {
                ParamIdentifier.DIP_OP_ATTACK_TIME,
                ParamIdentifier.DIP_OP_REL_TIME,
                ParamIdentifier.DIP_OP_HOLD_TIME,
                ParamIdentifier.DIP_IP_HOLD_TIME,
                ParamIdentifier.DIP_OP_COMP_RATIO,
                ParamIdentifier.DIP_OP_EXPAND_RATIO,
                ParamIdentifier.DIP_OP_UPPER_LIMIT_LVL
            };
            List<CommonMemoryAccessMemento> accessMementoList = new List<CommonMemoryAccessMemento>();

            // The memory index is mapped to a firmware memory and then to this instrument's memory
            // type. Each memory adds seven mementos, so four memories give 28.
            foreach (IMemory memory in instrument.GetAllMemories())
            {
                Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID fromFirmwareMemory = instrument.GetMemoryType(CommonAdjustmentFunctions.GetFirmwareMemory(memory.MemoryIndex));
                foreach (ParamIdentifier identifier in paramIdentifierList)
                {
                    //Do not need to specify Channel since ParampIdentifiers are Global in scope
                    accessMementoList.Add(new CommonMemoryAccessMemento(instrument, fromFirmwareMemory, identifier));
                }
            }

            // All mementos share one composite, so they are captured and restored as one unit.
            var MECOParamAspect = new CompositeCopyFittingAspect(accessMementoList.ToArray());

            // The mementos exist regardless, but the aspect is gated on the firmware config's
            // SupportsEvanstonFeatures flag.
            return MECOParamAspect.OnlyIf(() => instrument.Definition.FirmwareConfig.SupportsEvanstonFeatures);
        }

        /// <summary>
        /// GetAspectToMaintainAADAvailable
        /// </summary>
        /// <param name="instrument"></param>
        /// <returns></returns>
        public static CopyFittingMementoAspect GetAspectToMaintainAADAvailable(TatraInstrument instrument)
        {
            // The first delegate computes a value from the destination and the source, and the
            // second writes it to AAD_OP_Attack_Time in Memory1. The cleanup re-syncs the
            // AADAvailable adjustment from the parameters when that adjustment exists. The aspect
            // applies only with ATC_Music_Availability support and a defined parameter at channel
            // 0.
            return new DelegatingCopyFittingAspect<double>((IAudiologyInstrument sourceInstrument) =>
            {
                return GetAutomaticAdaptiveDirectionalityAvailableValue(instrument, sourceInstrument);
            }, value =>
            {
                instrument.SetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.Memory1, ParamIdentifier.AAD_OP_Attack_Time, value);
            }).WithCleanup(() =>
            {
                if (instrument.Adjustments["AADAvailable"] != null)
                {
                    (instrument.Adjustments["AADAvailable"] as HIAAdjustmentBase).SyncPositionWithParameters(false);
                }
            }).OnlyIf(() => instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.ATC_Music_Availability) && instrument.GetParamDefinition(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.Memory1, ParamIdentifier.AAD_OP_Attack_Time, 0) != null);
        }

        /// <summary>
        /// Compares the Memory1 AAD_OP_Attack_Time of the two instruments. For example, destination
        /// 0 and source 2 give 1.0, while equal values return the destination's own value
        /// unchanged. The source must be an HIAInstrument, or the cast throws.
        /// </summary>
        private static double GetAutomaticAdaptiveDirectionalityAvailableValue(TatraInstrument destinationInstrument, IAudiologyInstrument sourceInstrument)
        {
            double valueInDestinationInstrument = destinationInstrument.GetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.Memory1, ParamIdentifier.AAD_OP_Attack_Time);
            double valueInSourceInstrument = ((HIAInstrument)sourceInstrument).GetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.Memory1, ParamIdentifier.AAD_OP_Attack_Time);

            if (valueInDestinationInstrument != valueInSourceInstrument)
            {
                return 1.0;
            }

            return destinationInstrument.GetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.Memory1, ParamIdentifier.AAD_OP_Attack_Time); //Retain originally selected value
        }

        /// <summary>
        /// Keeps the destination's DTMF remote programming data (the tone detection and output
        /// settings) through a copy fit: the DM block's settings where the firmware has them,
        /// else those of the DTMF blocks.
        /// </summary>
        public static CopyFittingMementoAspect GetAspectToMaintainDTMFRemoteProgrammingData(TatraInstrument instrument)
        {
            // The list stays empty when neither DTMF block is present, which yields a composite
            // with no mementos instead of the Empty aspect.
            var parameters = new List<KeyValuePair<MemoryTypeID, ParamIdentifier>>();
            // The DM block takes priority. When its centre-frequency parameter is defined, only
            // its six parameters are kept and the DTMF blocks are ignored.
            if (instrument.GetParamDefinition(MemoryTypeID.NVRAM_DM, ParamIdentifier.DM_DTMFRESONANTCIRCUITCENTERFREQUENCY, 0) != null)
            {
                foreach (ParamIdentifier param in new[]
                {
                    ParamIdentifier.DM_DTMFRESONANTCIRCUITCENTERFREQUENCY, ParamIdentifier.DM_DTMFRESONANTCIRCUITQGAIN,
                    ParamIdentifier.DM_DTMFRESONANTCIRCUITPEAKGAIN, ParamIdentifier.DM_DTMFOUTPUT,
                    ParamIdentifier.DM_DTMFAUTOREJECTTONETIME, ParamIdentifier.DM_DTMFMINIMUMBUTTONPRESSTIME
                })
                {
                    parameters.Add(new KeyValuePair<MemoryTypeID, ParamIdentifier>(MemoryTypeID.NVRAM_DM, param));
                }
            }
            else if (instrument.GetParamDefinition(MemoryTypeID.NVRAM_DTMF, ParamIdentifier.DTMF_DTMFOUTPUTLEVEL, 0) != null)
            {
                // The fallback keeps three parameters in both the RAM and NVRAM DTMF blocks, six
                // entries in total.
                foreach (MemoryTypeID memory in new[] { MemoryTypeID.RAM_DTMF, MemoryTypeID.NVRAM_DTMF })
                {
                    foreach (ParamIdentifier param in new[]
                    {
                        ParamIdentifier.DTMF_DTMFOUTPUTLEVEL, ParamIdentifier.DTMF_DTMFPATTERNDURATION,
                        ParamIdentifier.DTMF_DTMFPATTERNPAUSEDURATION
                    })
                    {
                        parameters.Add(new KeyValuePair<MemoryTypeID, ParamIdentifier>(memory, param));
                    }
                }
            }

            // Every memento uses channel 0.
            return new CompositeCopyFittingAspect(parameters
                .Select(p => new CommonMemoryAccessMemento(instrument, p.Key, p.Value, 0))
                .ToArray());
        }

        /// <summary>
        /// This method uses Memento to capture the value of DataLogEnable value in order to preserve
        /// it during a copy fit operation.
        /// </summary>
        /// <param name="instrument"></param>
        /// <returns></returns>
        public static CopyFittingMementoAspect GetAspectToMaintainDataLogEnableSetting(TatraInstrument instrument)
        {
            // The cast exposes FirmwareData.ParamExists. ClinicalDefaults is checked before
            // Memory1, so at most one location is kept.
            var engInstrument = (EngineeringInstrument)instrument;
            if (engInstrument.FirmwareData.ParamExists(MemoryTypeID.ClinicalDefaults, ParamIdentifier.DataLogEnable))
            {
                // A single memento is returned directly as the aspect, without a composite.
                return new CommonMemoryAccessMemento(instrument, MemoryTypeID.ClinicalDefaults, ParamIdentifier.DataLogEnable, 0);
            }

            if (engInstrument.FirmwareData.ParamExists(MemoryTypeID.Memory1, ParamIdentifier.DataLogEnable))
            {
                return new CommonMemoryAccessMemento(instrument, MemoryTypeID.Memory1, ParamIdentifier.DataLogEnable, 0);
            }

            return CopyFittingMementoAspect.Empty;
        }

        /// <summary>
        /// This method uses Memento to capture the value of AidM2IntGPIOIndex value in order to preserve
        /// it during a copy fit operation.
        /// </summary>
        /// <param name="instrument"></param>
        /// <returns></returns>
        public static CopyFittingMementoAspect GetAspectToMaintainAidM2IntGPIOIndexSetting(TatraInstrument instrument)
        {
            // Only ClinicalDefaults is checked. Without the parameter there, Empty is returned.
            var engInstrument = (EngineeringInstrument)instrument;
            if(engInstrument.FirmwareData.ParamExists(MemoryTypeID.ClinicalDefaults, ParamIdentifier.AidM2IntGPIOIndex))
            {
                return new CommonMemoryAccessMemento(instrument, MemoryTypeID.ClinicalDefaults, ParamIdentifier.AidM2IntGPIOIndex, 0);
            }

            return CopyFittingMementoAspect.Empty;
        }

        //This method syncs the DAI mode of DirectAudioInputAdvanced and DynamicAdvantage for all memories after a forced-compatibility copy-fit
        // when instruments supports Advanced DAI feature.
        public static CopyFittingMementoAspect GetAspectToSyncDAIModeAsNeeded(TatraInstrument instrument)
        {
            // The captured local carries the source from the first delegate to the second. It
            // stays null if the second runs without the first.
            IAudiologyInstrument sourceInstrument = null;
            return new DelegatingCopyFittingAspect((IAudiologyInstrument i) =>
            {
                sourceInstrument = i;
            },
            () =>
            {
                // Both conditions are evaluated when the second delegate runs, not when the aspect
                // is built, and the aspect has no OnlyIf wrapper.
                if (ForcedCompatibilityAspect.IsForcedCompatibilitySituation(sourceInstrument, instrument) && instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AdvancedDirectAudioInputFeature))
                {
                    SynchDAIModeForAllTelephonicMemories(instrument);
                }
            });
        }

        /// <summary>
        /// Resets DAI enablement per memory according to its environment.
        /// </summary>
        private static void SynchDAIModeForAllTelephonicMemories(TatraInstrument instrument)
        {
            foreach (IMemory memory in instrument.Memories)
            {
                var directAudioInputAdvancedAdj = memory.Adjustments["DirectAudioInputAdvanced"] as HIADirectAudioInputAdvanced;
                var dynamicAdvantageAdj = memory.Adjustments["DynamicAdvantage"] as HIADynamicAdvantageForDAIAdvancedAdjustment;
                // Memories missing either adjustment, or holding one of a different type, are
                // skipped.
                if (directAudioInputAdvancedAdj != null && dynamicAdvantageAdj != null)
                {
                    // Telephone memories get DirectAudioInputAdvanced moved to position 0 and
                    // disabled.
                    if (CommonAdjustmentFunctions.IsTelephoneMemoryEnvironment(memory.MemoryEnvironment))
                    {
                        directAudioInputAdvancedAdj.Position = 0;
                        directAudioInputAdvancedAdj.SetEnabledToCallInternalMethod(false);
                    }
                    else if (memory.MemoryEnvironment == MemoryEnvironment.ExactMemoryPiping)
                    {
                        // ExactMemoryPiping memories disable both adjustments.
                        directAudioInputAdvancedAdj.SetEnabledToCallInternalMethod(false);
                        dynamicAdvantageAdj.SetEnabledToCallInternalMethod(false);
                    }
                    else
                    {
                        // Every other environment re-enables DirectAudioInputAdvanced and leaves
                        // DynamicAdvantage as it is.
                        directAudioInputAdvancedAdj.SetEnabledToCallInternalMethod(true);
                    }
                }
            }
        }
    }
}
