/*
 * Writes default parameter values into an HIAInstrument, with one entry point for the hearing-aid
 * side and one for the receiver side. Each method first walks every memory and writes per-memory
 * parameters under the MemoryTypeID that GetFirmwareMemory returns for that memory's index. It
 * then writes SYSTEM parameters, including the same 11-entry MpoCrosMemoryTable, and branches on
 * whether the definition supports BinauralVMX. The hearing-aid method finishes by remapping
 * several stored environment-type values. The receiver method sets AC parameters, calls
 * SetUserControlParams and then replaces Music with MusicNR. All state lives in the instrument
 * passed in, and nothing is returned.
 */
#region Using Directives

using System;
using System.Linq;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

#endregion

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public partial class CommonAdjustmentFunctions
    {
        public static partial class Tesla
        {
            /// <summary>
            /// Sets the transducer type and four enable flags to 0 in every memory, then normalises
            /// SYSTEM values; the SYSTEM environment values are read before any of them is written.
            /// </summary>
            public static void SetDefaultParamForHearingAid(HIAInstrument hiaInstrument)
            {
                foreach (IMemory memory in hiaInstrument.Memories)
                {
                    // Parameters are addressed by firmware memory block rather than by the
                    // memory's index, so each memory is first resolved to its MemoryTypeID.
                    MemoryTypeID memoryTypeId = GetFirmwareMemory(memory.MemoryIndex);
                    hiaInstrument.SetParamValue(memoryTypeId, ParamIdentifier.TeslaFittingTransducerType, 0);
                    hiaInstrument.SetParamValue(memoryTypeId, ParamIdentifier.MpoPrefCocMediaSelectRc, 5);     //to support AGC alone fitting
                    hiaInstrument.SetParamValue(memoryTypeId, ParamIdentifier.AGCEnable, 0);
                    hiaInstrument.SetParamValue(memoryTypeId, ParamIdentifier.CompLimitEnable, 0);
                    hiaInstrument.SetParamValue(memoryTypeId, ParamIdentifier.IntensityCntrEnab, 0);
                    hiaInstrument.SetParamValue(memoryTypeId, ParamIdentifier.IntensityNrEnab, 0);
                }

                // MpoPrefCocMediaMatchRc is written only when the instrument's definition has it;
                // the other SYSTEM writes here carry no such guard. This method writes 0 and the
                // receiver method writes 1.
                if (hiaInstrument.GetParamDefinition(MemoryTypeID.SYSTEM, ParamIdentifier.MpoPrefCocMediaMatchRc) != null)
                {
                    hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoPrefCocMediaMatchRc, 0);
                }
                // Entry i gets 5 - i, so the table runs from 5 at index 0 down to -5 at index 10;
                // for example, index 7 holds -2. The receiver method writes the identical table.
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 0, 5);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 1, 4);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 2, 3);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 3, 2);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 4, 1);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 5, 0);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 6, -1);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 7, -2);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 8, -3);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 9, -4);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 10, -5);

                // BinauralVMX instruments get ResponseBandMaximumDb cleared in specific setting
                // blocks, while others get the SYSTEM ShiftConfigRCDB8 to 13 values cleared
                // instead.
                if (hiaInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.BinauralVMX))
                {
                    hiaInstrument.SetParamValue(MemoryTypeID.Setting_4, ParamIdentifier.ResponseBandMaximumDb, 0);
                    // Instruments that have a Setting_5 block clear it; those without one clear
                    // both Setting_17 and Setting_18 in its place.
                    if (hiaInstrument.EngineeringInstrument.FirmwareData.MemoryBlockExists(MemoryTypeID.Setting_5))
                    {
                        hiaInstrument.SetParamValue(MemoryTypeID.Setting_5, ParamIdentifier.ResponseBandMaximumDb, 0);
                    }
                    else
                    {
                        hiaInstrument.SetParamValue(MemoryTypeID.Setting_17, ParamIdentifier.ResponseBandMaximumDb, 0);
                        hiaInstrument.SetParamValue(MemoryTypeID.Setting_18, ParamIdentifier.ResponseBandMaximumDb, 0);
                    }
                    hiaInstrument.SetParamValue(MemoryTypeID.Setting_6, ParamIdentifier.ResponseBandMaximumDb, 0);
                    hiaInstrument.SetParamValue(MemoryTypeID.Setting_7, ParamIdentifier.ResponseBandMaximumDb, 0);
                    hiaInstrument.SetParamValue(MemoryTypeID.Setting_12, ParamIdentifier.ResponseBandMaximumDb, 0);
                    hiaInstrument.SetParamValue(MemoryTypeID.Setting_13, ParamIdentifier.ResponseBandMaximumDb, 0);
                }
                else
                {
                    hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.ShiftConfigRCDB8, 0);
                    hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.ShiftConfigRCDB9, 0);
                    hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.ShiftConfigRCDB10, 0);
                    hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.ShiftConfigRCDB11, 0);
                    hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.ShiftConfigRCDB12, 0);
                    hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.ShiftConifgRCDB13, 0);
                }
                // Only 22 and 23 are remapped, to 6 and 7; any other value has no matching case
                // and stays as stored.
                int envType = (int) hiaInstrument.GetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.StreamEnvType, 0);
                switch (envType)
                {
                    case 22:
                        hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.StreamEnvType, 6);
                        break;
                    case 23:
                        hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.StreamEnvType, 7);
                        break;
                }

                int defaultStreamEnvType = (int) hiaInstrument.GetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.StreamDefaultEnvType, 0);
                switch (defaultStreamEnvType)
                {
                    case 22:
                        hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.StreamDefaultEnvType, 6);
                        break;
                    case 23:
                        hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.StreamDefaultEnvType, 7);
                        break;
                }

                // All three values are read before any write below, so the comparison at the
                // EnvTypeDefault write uses the original EnvTypeDefault and not one changed by
                // this method.
                int environmentType = (int) hiaInstrument.GetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MemoryEnvType, 0);
                int globalEnvType = (int) hiaInstrument.GetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.GlobalEnvType, 0);
                int defaultGlobalEnvType = (int) hiaInstrument.GetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.EnvTypeDefault, 0);
                // Starting from the stored value means unmatched cases keep it, so the following
                // check skips the write for them.
                int defaultEnvType = environmentType;
                switch (environmentType)
                {
                    case 22:
                        defaultEnvType = 6;
                        break;
                    case 23:
                        defaultEnvType = 7;
                        break;
                    case 24:
                        defaultEnvType = 8;
                        break;
                    case 25:
                        defaultEnvType = 9;
                        break;
                    // The four values 49 to 52 all collapse to 0.
                    case 49:
                    case 50:
                    case 51:
                    case 52:
                        defaultEnvType = 0;
                        break;
                    case 54:
                        defaultEnvType = 2;
                        break;
                }
                // MemoryEnvType is rewritten only when the switch changed it, for example 24
                // becoming 8.
                if (defaultEnvType != environmentType)
                {
                    hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MemoryEnvType, defaultEnvType);
                }
                // EnvTypeDefault follows the remapped memory value only when it matched the
                // original memory value, and otherwise becomes 0. With MemoryEnvType 23 and
                // EnvTypeDefault 23, both end as 7. With MemoryEnvType 23 and EnvTypeDefault 4,
                // EnvTypeDefault becomes 0. Note that the fallback is 0 rather than the old
                // default.
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.EnvTypeDefault, (environmentType == defaultGlobalEnvType) ? defaultEnvType : 0);

                // globalEnvType was read earlier, but nothing writes GlobalEnvType in between, so
                // it still holds the stored value; 17 becomes 1 and all else is kept.
                if (globalEnvType == 17)
                {
                    hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.GlobalEnvType, 1);
                }

                // EnvType 57 is replaced by 15, and DefaultEnvType 58 by 16 below; other values
                // are left alone.
                if ((int) hiaInstrument.GetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.EnvType, 0) == 57)
                {
                    hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.EnvType, 15);
                }

                if ((int) hiaInstrument.GetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.DefaultEnvType, 0) == 58)
                {
                    hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.DefaultEnvType, 16);
                }
            }

            /// <summary>
            /// Receiver-side defaults clear the bass ear model flags per memory and set SYSTEM AC
            /// and shift values. Unlike the hearing-aid method, it chooses the transducer type per
            /// memory and also applies user control settings.
            /// </summary>
            public static void SetDefaultParamForReceiver(HIAInstrument hiaInstrument)
            {
                foreach (IMemory memory in hiaInstrument.Memories)
                {
                    MemoryTypeID memoryTypeId = GetFirmwareMemory(memory.MemoryIndex);
                    hiaInstrument.SetParamValue(memoryTypeId, ParamIdentifier.BassEarModelEnable, 0);
                    hiaInstrument.SetParamValue(memoryTypeId, ParamIdentifier.BassEarModelControlEnable, 0);
                    hiaInstrument.SetParamValue(memoryTypeId, ParamIdentifier.MpoPrefCocMediaSelectRc, 5);     //to support AGC alone fitting

                    // Memories whose environment is in HearingAidOnlyEnvironments are marked
                    // HearingAid and all others Neither. In contrast, the hearing-aid method
                    // writes 0 for every memory.
                    CrosBiCrosMode crosBiCrosMode = HearingAidOnlyEnvironments.Contains(memory.MemoryEnvironment) ? CrosBiCrosMode.HearingAid : CrosBiCrosMode.Neither;
                    hiaInstrument.SetParamValue(memoryTypeId, ParamIdentifier.TeslaFittingTransducerType, ((int) crosBiCrosMode));
                }
                if (hiaInstrument.GetParamDefinition(MemoryTypeID.SYSTEM, ParamIdentifier.MpoPrefCocMediaMatchRc) != null)
                {
                    hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoPrefCocMediaMatchRc, 1);
                }
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 0, 5);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 1, 4);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 2, 3);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 3, 2);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 4, 1);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 5, 0);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 6, -1);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 7, -2);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 8, -3);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 9, -4);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.MpoCrosMemoryTable, 10, -5);

                // Only the receiver method writes these four AC values, enabling ACEnableRC and
                // zeroing its three select values; the hearing-aid method leaves them as they are.
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.ACEnableRC, 1);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.ACRCSelectAutoFreq, 0);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.ACRCSelectCrossoverFreq, 0);
                hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.ACRCSelectSplitFreq, 0);

                // The receiver path sets 1 on only Setting_12 and Setting_13, or on
                // ShiftConfigRCDB8 and 9, whereas the hearing-aid path writes 0 to a wider set.
                if (hiaInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.BinauralVMX))
                {
                    hiaInstrument.SetParamValue(MemoryTypeID.Setting_12, ParamIdentifier.ResponseBandMaximumDb, 1);
                    hiaInstrument.SetParamValue(MemoryTypeID.Setting_13, ParamIdentifier.ResponseBandMaximumDb, 1);
                }
                else
                {
                    hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.ShiftConfigRCDB8, 1);
                    hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.ShiftConfigRCDB9, 1);
                }
                // SetUserControlParams runs before the Music checks, so those checks see whatever
                // EnvType and DefaultEnvType values it leaves behind.
                SetUserControlParams(hiaInstrument);
                // EnvType and DefaultEnvType are checked independently; each is changed from Music
                // to MusicNR only when it holds Music, and any other value is kept.
                if ((int) hiaInstrument.GetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.EnvType, 0) ==
                    (int) EnvironmentType.Music)
                {
                    hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.EnvType, (int) EnvironmentType.MusicNR);
                }
                if ((int) hiaInstrument.GetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.DefaultEnvType, 0) ==
                    (int) EnvironmentType.Music)
                {
                    hiaInstrument.SetParamValue(MemoryTypeID.SYSTEM, ParamIdentifier.DefaultEnvType, (int) EnvironmentType.MusicNR);
                }
            }
        }
    }
}
