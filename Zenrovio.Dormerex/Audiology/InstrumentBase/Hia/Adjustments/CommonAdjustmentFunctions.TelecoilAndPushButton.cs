/*
 * Debugging, memory-mapping and control-configuration helpers for hearing-instrument adjustments.
 * The gain helpers read channel firmware parameters (TKLO, TKHI, GLO, GHI, SET) and either print
 * them to the console or format them into text. The memory helpers convert between a zero-based
 * memory index and firmware memory IDs. SetDependentAdjustmentsForAutocoilTelecoil switches a
 * memory's dependent adjustments on or off from the coil state and the DAI position. The remaining
 * methods derive EnableMT and memory environments from instrument-level DTMF, push-button and
 * remote settings, and answer whether touch control may change volume or memory.
 */
#region Using Directives
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
#endregion

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments {
    public partial class CommonAdjustmentFunctions {
        /// <summary>
        /// Writes a channel's gain parameters to the console, then recomputes where the taper
        /// position should sit. It only prints and changes no instrument state. dblGLO and dblGHI
        /// come from the caller rather than the instrument, so the check can run with values that
        /// have not yet been written.
        /// </summary>
        public static void PrintChannelGainValues(HIAInstrument hiaInstrument, MemoryTypeID eCurrentMemory, double dblGLO, double dblGHI, 
                                                  IChannel channel, Taper taper, int position) {
            // TKLO, TKHI and SET are read from the given memory at this channel's index. GSoft and
            // GLoud are read through the acoustic identifier set, not the firmware one.
            double tklo = hiaInstrument.GetParamValue(eCurrentMemory, ParamIdentifier.TKLO, channel.ChannelIndex);
            double tkhi = hiaInstrument.GetParamValue(eCurrentMemory, ParamIdentifier.TKHI, channel.ChannelIndex);
            double set = hiaInstrument.GetParamValue(eCurrentMemory, ParamIdentifier.SET, channel.ChannelIndex);
            double saturationSoftInput = hiaInstrument.GetParamValue(eCurrentMemory, ParamIdentifierAcoustic.GSoft, channel.ChannelIndex);
            double saturationLoudInput = hiaInstrument.GetParamValue(eCurrentMemory, ParamIdentifierAcoustic.GLoud, channel.ChannelIndex);
            // The soft and loud input levels come from the model of the instrument that owns this
            // channel's memory, not from the hiaInstrument argument.
            double softInputLevel = channel.ParentMemory.ParentInstrument.Model.SoftInputLevel;
            double loudInputLevel = channel.ParentMemory.ParentInstrument.Model.LoudInputLevel;
            System.Console.WriteLine("Current TKLO on SetLoudPosition = " + tklo);
            System.Console.WriteLine("Current GHI on SetLoudPosition = " + dblGHI);
            System.Console.WriteLine("Current GLO on SetLoudPosition = " + dblGLO);
            System.Console.WriteLine("Current TKHI on SetLoudPosition = " + tkhi);
            System.Console.WriteLine("Current Loud Input Level = " + loudInputLevel);
            System.Console.WriteLine("Current Soft Input Level = " + softInputLevel);
            double newLOF = 0, newHIF = 0;
            // The saturation gains, the GLO and GHI values and the two input levels yield newLOF
            // and newHIF through the out parameters. Only newLOF is used below.
            GainCalculator.CalculateAdjustmentsFromParams(saturationSoftInput, saturationLoudInput, dblGLO, dblGHI,
                channel.ParentMemory.ParentInstrument.Model.SoftInputLevel, channel.ParentMemory.ParentInstrument.Model.LoudInputLevel,
                out newLOF, out newHIF);
            // SET is subtracted so the value is relative to the channel's setting before it is
            // matched against the taper. For example, newLOF 25 and SET 10 look up the taper
            // position nearest 15.
            double newPosLOF = newLOF - set;
            int oldPosition = position;
            int newPosition = taper.FindNearestPositionForValue(newPosLOF);
            // Prints the caller's position beside the position the taper gives for the recomputed
            // value. A mismatch shows the stored position is out of step with the parameters.
            System.Console.WriteLine("OldPosition " + oldPosition + " should = " + newPosition + " NewPosition");
        }

        /// <summary>
        /// Concatenates the reports for memory indexes 0, 1 and 2. Every index goes through
        /// GetFirmwareMemory, which throws for an index outside 0 to 5.
        /// </summary>
        public static string GetGainValues(HIAInstrument ai) {
            return GetGainValues(ai, 0) + GetGainValues(ai, 1) + GetGainValues(ai, 2);
        }

        /// <summary>
        /// Concatenates the reports for channel indexes 0 to 3 of one memory, one block per
        /// channel.
        /// </summary>
        public static string GetGainValues(HIAInstrument ai, int memoryIndex) {
            return GetGainValues(ai, memoryIndex, 0) + GetGainValues(ai, memoryIndex, 1)
                + GetGainValues(ai, memoryIndex, 2) + GetGainValues(ai, memoryIndex, 3);
        }

        /// <summary>
        /// Builds a text block for one channel: the GSoft and GLoud positions, each contained
        /// band's position, and the raw TKLO, TKHI, GLO and GHI firmware values. Lines end in
        /// "\r\n".
        /// </summary>
        public static string GetGainValues(HIAInstrument ai, int memoryIndex, int channelIndex) {
            // The index is converted to its HSDAC memory ID, so the values come from the HSDAC
            // copy, not the EEPROM one.
            MemoryTypeID mem = GetFirmwareMemory(memoryIndex);
            double tklo = ai.GetParamValue(mem, ParamIdentifier.TKLO, channelIndex);
            double tkhi = ai.GetParamValue(mem, ParamIdentifier.TKHI, channelIndex);
            double gLo = ai.GetParamValue(mem, ParamIdentifier.GLO, channelIndex);
            double gHi = ai.GetParamValue(mem, ParamIdentifier.GHI, channelIndex);

            // The header shows memory and channel one-based, so memoryIndex 0 and channelIndex 2
            // print as "Mem 1 Channel 3".
            StringBuilder sb = new StringBuilder("Mem " + (memoryIndex + 1) + " Channel " + (channelIndex + 1) + "\r\n");
            // The positions come from the adjustment model of the memory and channel, not from the
            // firmware values read above, so both views appear in one report.
            sb.Append("  Soft Position = " + ai.GetMemory(memoryIndex).Channels[channelIndex].Adjustments["GSoft"].Position
                + "   Loud Position = " + ai.GetMemory(memoryIndex).Channels[channelIndex].Adjustments["GLoud"].Position + "\r\n");
            // The channel must be an HIAChannel, because the as-cast yields null for any other
            // type before GetContainedBands is called.
            foreach (var band in (ai.GetMemory(memoryIndex).Channels[channelIndex] as HIAChannel).GetContainedBands()) {
                sb.Append("  Band" + band.BandIndex + " Position" + band.Position + "\r\n");
            }
            sb.Append("   ***Firmware Parameters****\r\n");
            sb.Append("   TKLO = " + tklo + "\r\n");
            sb.Append("   TKHI = " + tkhi + "\r\n");
            sb.Append("   GLO  = " + gLo + "\r\n");
            sb.Append("   GHI  = " + gHi + "\r\n");

            return sb.ToString();
        }

        /// <summary>
        /// Returns the slope between two points. Swapping the points gives the same result, since
        /// both differences change sign. For (1,2) and (3,6) it is (2-6)/(1-3) = 2. When X1 equals
        /// X2, double division gives an infinity, or NaN if the Y values are also equal.
        /// </summary>
        public static double CalculateSlope(double X1, double Y1, double X2, double Y2) {
            return (Y1 - Y2) / (X1 - X2);
        }

        public static Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID GetFirmwareMemory(int memoryIndex) {
            switch (memoryIndex) {
                case 0: return Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemoryIHSDAC;
                case 1: return Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemoryIIHSDAC;
                case 2: return Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemoryIIIHSDAC;
                case 3: return Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemoryIVHSDAC;
                case 4: return Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemorySpecialHSDAC;
				case 5: return Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.DtmfParametersMemory;
                default: throw new AudiologyException(string.Format(CultureInfo.CurrentCulture, "Memory Index {0} is not valid.", memoryIndex));
            }
        }

        /// <summary>
        /// The EEPROM counterpart of GetFirmwareMemory, with the same index layout. Index 5 returns
        /// the same DTMF parameter memory ID as the HSDAC mapping.
        /// </summary>
        public static Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID GetFirmwareMemoryAsEEPROM(int memoryIndex) {
            switch (memoryIndex) {
                case 0: return Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemoryIEEPROM;
                case 1: return Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemoryIIEEPROM;
                case 2: return Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemoryIIIEEPROM;
                case 3: return Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemoryIVEEPROM;
                case 4: return Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemorySpecialEEPROM;
				case 5: return Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.DtmfParametersMemory;
                default: throw new AudiologyException(string.Format(CultureInfo.CurrentCulture, "Memory Index {0} is not valid.", memoryIndex));
            }
        }

        /// <summary>
        /// Inverse of both GetFirmwareMemory and GetFirmwareMemoryAsEEPROM. The EEPROM and HSDAC
        /// IDs of one memory map to the same index, so MemoryIIIEEPROM gives 2, and
        /// GetFirmwareMemory(2) then gives MemoryIIIHSDAC. Any other memory ID throws
        /// AudiologyException.
        /// </summary>
        public static int GetMemoryIndex(MemoryTypeID memoryTypeID) {
            switch (memoryTypeID) {
                case Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemoryIEEPROM:
                case Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemoryIHSDAC: return 0;
                case Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemoryIIEEPROM:
				case Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemoryIIHSDAC: return 1;
                case Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemoryIIIEEPROM:
                case Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemoryIIIHSDAC: return 2;
                case Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemoryIVEEPROM:
                case Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemoryIVHSDAC: return 3;
                case Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemorySpecialEEPROM:
                case Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MemorySpecialHSDAC: return 4;
				case Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.DtmfParametersMemory: return 5;
                default: throw new AudiologyException(string.Format(CultureInfo.CurrentCulture, "Memory {0} is not valid for a memory index.", memoryTypeID));
            }
        }

        /// <summary>
        /// Sets each dependent feature of one memory on or off when its coil input turns on or off.
        /// Features are looked up by name and cast with "as", so a feature that is absent or of
        /// another type is null and skipped. A disabled memory is left untouched.
        /// </summary>
        public static void SetDependentAdjustmentsForAutocoilTelecoil(IMemory memory, bool isCoilActive) {
            if (!memory.Enabled) {
                return;
            }

            MemoryAdjustments adjustments = memory.Adjustments;

            HIADirectionalityAdjustment directionality = adjustments["Directionality"] as HIADirectionalityAdjustment;
            HIADirectionalLowFrequencyRollOffAdjustment directionalLowFreq = adjustments["DirectionalLowFrequencyRollOff"] as HIADirectionalLowFrequencyRollOffAdjustment;
            HIAFeedbackCancellationAdjustment feedbackCancel = adjustments["FeedbackCancellation"] as HIAFeedbackCancellationAdjustment;
            HIAOwnSpeechGainReductionAdjustment ownSpeech = adjustments["OwnSpeechGainReduction"] as HIAOwnSpeechGainReductionAdjustment;
            HIAOtherSpeechGainReductionAdjustment otherSpeech = adjustments["OtherSpeechGainReduction"] as HIAOtherSpeechGainReductionAdjustment;
            HIAMachineNoiseGainReductionAdjustment machineNoise = adjustments["MachineNoiseGainReduction"] as HIAMachineNoiseGainReductionAdjustment;
            HIAWindNoiseGainReductionAdjustment wind = adjustments["WindNoiseGainReduction"] as HIAWindNoiseGainReductionAdjustment;
            HIANoiseManagementAdjustment noiseMgmt = adjustments["NoiseManagement"] as HIANoiseManagementAdjustment;
            HIANoiseOnlyGainReduction quiet = adjustments["NoiseOnlyGainReduction"] as HIANoiseOnlyGainReduction;
            HIAEnableMTAdjustment multimemory = adjustments["EnableMT"] as HIAEnableMTAdjustment;
            HIADirectAudioInputAdjustment dai = adjustments["DirectAudioInput"] as HIADirectAudioInputAdjustment;
            HIAQuietGainReductionAdjustment gainReduce = adjustments["QuietGainReduction"] as HIAQuietGainReductionAdjustment;
            HIAExpansionAdjustment expansion = adjustments["Expansion"] as HIAExpansionAdjustment;
            HIATelephoneEnabledAdjustment telephone = adjustments["TelephoneEnabled"] as HIATelephoneEnabledAdjustment;
            HIASingleMicNoiseReductionAdjustment singleMicNR = adjustments["SingleMicNoiseReduction"] as HIASingleMicNoiseReductionAdjustment;
            HIAMusicAdaptationAdjustment musicAdapt = adjustments["MusicAdaptation"] as HIAMusicAdaptationAdjustment;

            // Coil active: low-frequency roll-off and directionality are always cleared. Feedback
            // cancellation then depends on the DAI position. Speech, noise, quiet, wind and
            // single-mic noise reduction are all turned off, and music adaptation is reset to 0.
            if (isCoilActive) {
                if (directionalLowFreq != null) {
                    directionalLowFreq.SetPositionInternally(0);
                }

                if (directionality != null) {
                    directionality.SetPositionInternally(0);
                    // Directionality is disabled as well as set to 0, so it stays off until a
                    // later call enables it again.
                    directionality.SetEnabledInternal(false);
                }

                if (dai != null) {
                    // The DAI adjustment's position is read as a DAIType. The DAIType.Default
                    // member and the default label for any other value are handled differently.
                    switch ((DAIType)dai.Position) {
                        case DAIType.Default:
                            if (feedbackCancel != null) {
                                // With the DAIType.Default member, feedback cancellation stays on
                                // but position 2 is lowered to 1. Positions 0 and 1 are kept.
                                if (feedbackCancel.Position == 2) {
                                    feedbackCancel.SetPositionInternally(1);
                                }

                                feedbackCancel.SetEnabledInternal(true);
                            }

                            break;
                        case DAIType.DAIOne:
                        case DAIType.DAITwo:
                            // With DAIOne or DAITwo, quiet gain reduction, expansion and feedback
                            // cancellation are all cleared and disabled. This is the only
                            // coil-active path that touches gainReduce and expansion.
                            if (gainReduce != null) {
                                gainReduce.SetPositionInternally(0);
                                gainReduce.SetEnabledInternal(false);
                            }

                            if (expansion != null) {
                                expansion.SetPositionInternally(0);
                                expansion.SetEnabledInternal(false);
                            }

                            if (feedbackCancel != null) {
                                feedbackCancel.SetPositionInternally(0);
                                feedbackCancel.SetEnabledInternal(false);
                            }
                            break;
                        default:
                            if (feedbackCancel != null) {
                                // For any other DAI position, feedback cancellation stays on only
                                // when EnableMT is at 1. Position 0 is then raised to 1, so
                                // enabling never leaves it at 0. Otherwise it is cleared and
                                // disabled.
                                if (multimemory != null && (multimemory.Position == 1)) {
                                    if (feedbackCancel.Position == 0) {
                                        feedbackCancel.SetPositionInternally(1);
                                    }

                                    feedbackCancel.SetEnabledInternal(true);
                                }
                                else {
                                    feedbackCancel.SetPositionInternally(0);
                                    feedbackCancel.SetEnabledInternal(false);
                                }
                            }
                            break;
                    }
                }
                else if (feedbackCancel != null) {
                    // With no DAI adjustment, feedback cancellation follows EnableMT as in the
                    // default DAI case.
                    if (multimemory != null && (multimemory.Position == 1)) {
                        if (feedbackCancel.Position == 0) {
                            feedbackCancel.SetPositionInternally(1);
                        }

                        feedbackCancel.SetEnabledInternal(true);
                    }
                    else if (adjustments["E2EPhoneStreamingMicGain"] != null && adjustments["E2EPhoneStreamingMicGain"].Position != 4
                        && adjustments["E2EPhoneStreamingMode"] != null && adjustments["E2EPhoneStreamingMode"].Position != 0) {
                        feedbackCancel.SetEnabledInternal(true);
                    }
                    else {
                        feedbackCancel.SetPositionInternally(0);
                        feedbackCancel.SetEnabledInternal(false);
                    }
                }

                if (ownSpeech != null) {
                    ownSpeech.SetPositionInternally(0);
                    ownSpeech.SetEnabledInternal(false);
                }

                if (otherSpeech != null) {
                    otherSpeech.SetPositionInternally(0);
                    otherSpeech.SetEnabledInternal(false);
                }
                
                if (quiet != null) {
                    quiet.SetPositionInternally(0);
                    quiet.SetEnabledInternal(false);
                }

                if (machineNoise != null) {
                    machineNoise.SetPositionInternally(0);
                    machineNoise.SetEnabledInternal(false);
                }

                if (wind != null) {
                    wind.SetPositionInternally(0);
                    wind.SetEnabledInternal(false);
                }

                if (noiseMgmt != null) {
                    // Noise management is reset through its Position property, unlike its
                    // neighbours, which use SetPositionInternally.
                    noiseMgmt.Position = 0;
                    noiseMgmt.SetEnabledInternal(false);
                }

                if (singleMicNR != null) {
                    singleMicNR.SetPositionInternally(0);
                    // Single-mic noise reduction is disabled through SetEnabledBasedOnCoil rather
                    // than SetEnabledInternal.
                    singleMicNR.SetEnabledBasedOnCoil(false);
                }
                
                if (musicAdapt != null) {
                    // Music adaptation only has its position reset. Its enabled state is not
                    // changed.
                    musicAdapt.SetPositionInternally(0);
                }
            }
            else {
                // Coil inactive: the DAI position picks which features come back on. Positions
                // zeroed here are not restored; only enabled states are set.
                if (dai != null) {
                    switch ((DAIType)dai.Position) {
                        // With the DAIType.Default member, directionality and the speech, quiet,
                        // noise, wind and single-mic reductions are still cleared and disabled.
                        // Only gain reduction, expansion and feedback cancellation are enabled.
                        case DAIType.Default:
                            if (directionalLowFreq != null) {
                                directionalLowFreq.SetPositionInternally(0);
                            }

                            if (directionality != null) {
                                directionality.SetPositionInternally(0);
                                directionality.SetEnabledInternal(false);
                            }

                            if (ownSpeech != null) {
                                ownSpeech.SetPositionInternally(0);
                                ownSpeech.SetEnabledInternal(false);
                            }

                            if (otherSpeech != null) {
                                otherSpeech.SetPositionInternally(0);
                                otherSpeech.SetEnabledInternal(false);
                            }

                            if (quiet != null) {
                                quiet.SetPositionInternally(0);
                                quiet.SetEnabledInternal(false);
                            }

                            if (noiseMgmt != null) {
                                noiseMgmt.Position = 0;
                                noiseMgmt.SetEnabledInternal(false);
                            }

                            if (machineNoise != null) {
                                machineNoise.SetPositionInternally(0);
                                machineNoise.SetEnabledInternal(false);
                            }

                            if (wind != null) {
                                wind.SetPositionInternally(0);
                                wind.SetEnabledInternal(false);
                            }

                            if (singleMicNR != null) {
                                singleMicNR.SetPositionInternally(0);
                                // In this case single-mic noise reduction is disabled through
                                // SetEnabledInternal, not SetEnabledBasedOnCoil as in the other
                                // branches.
                                singleMicNR.SetEnabledInternal(false);
                            }

                            if (gainReduce != null) {
                                gainReduce.SetEnabledInternal(true);
                            }

                            if (expansion != null) {
                                expansion.SetEnabledInternal(true);
                            }

                            if (feedbackCancel != null) {
                                // As in the coil-active path, feedback cancellation position 2 is
                                // lowered to 1 before it is enabled.
                                if (feedbackCancel.Position == 2) {
                                    feedbackCancel.SetPositionInternally(1);
                                }

                                feedbackCancel.SetEnabledInternal(true);
                            }
                            break;
                        // With DAITwo, directionality and roll-off are cleared and directionality
                        // is disabled. Feedback cancellation and every noise and speech reduction
                        // are enabled.
                        case DAIType.DAITwo:
                            if (directionalLowFreq != null && memory.Enabled) {
                                directionalLowFreq.SetPositionInternally(0);
                            }

                            if (directionality != null && memory.Enabled) {
                                directionality.SetPositionInternally(0);
                                directionality.SetEnabledInternal(false);
                            }

                            if (feedbackCancel != null) {
                                feedbackCancel.SetEnabledInternal(true);
                            }

                            if (ownSpeech != null) {
                                ownSpeech.SetEnabledInternal(true);
                            }

                            if (otherSpeech != null) {
                                otherSpeech.SetEnabledInternal(true);
                            }

                            if (quiet != null) {
                                quiet.SetEnabledInternal(true);
                            }

                            if (machineNoise != null) {
                                machineNoise.SetEnabledInternal(true);
                            }

                            if (wind != null) {
                                wind.SetEnabledInternal(true);
                            }

                            if (noiseMgmt != null) {
                                noiseMgmt.SetEnabledInternal(true);
                            }

                            if (singleMicNR != null) {
                                singleMicNR.SetEnabledBasedOnCoil(true);
                            }

                            if (gainReduce != null) {
                                gainReduce.SetEnabledInternal(true);
                            }

                            if (expansion != null) {
                                expansion.SetEnabledInternal(true);
                            }
                            break;
                        // DAIOne matches DAITwo except that feedback cancellation is cleared and
                        // disabled instead of enabled.
                        case DAIType.DAIOne:
                            if (directionalLowFreq != null && memory.Enabled) {
                                directionalLowFreq.SetPositionInternally(0);
                            }

                            if (directionality != null && memory.Enabled) {
                                directionality.SetPositionInternally(0);
                                directionality.SetEnabledInternal(false);
                            }

                            if (feedbackCancel != null && memory.Enabled) {
                                feedbackCancel.SetPositionInternally(0);
                                feedbackCancel.SetEnabledInternal(false);
                            }

                            if (ownSpeech != null) {
                                ownSpeech.SetEnabledInternal(true);
                            }

                            if (otherSpeech != null) {
                                otherSpeech.SetEnabledInternal(true);
                            }

                            if (quiet != null) {
                                quiet.SetEnabledInternal(true);
                            }

                            if (machineNoise != null) {
                                machineNoise.SetEnabledInternal(true);
                            }

                            if (wind != null) {
                                wind.SetEnabledInternal(true);
                            }

                            if (noiseMgmt != null) {
                                noiseMgmt.SetEnabledInternal(true);
                            }

                            if (singleMicNR != null) {
                                singleMicNR.SetEnabledBasedOnCoil(true);
                            }

                            if (gainReduce != null) {
                                gainReduce.SetEnabledInternal(true);
                            }

                            if (expansion != null) {
                                expansion.SetEnabledInternal(true);
                            }
                            break;
                        // For any other DAI position everything is enabled. The exception is
                        // directionality, which is disabled while TelephoneEnabled is at 1.
                        default:
                            if (ownSpeech != null) {
                                ownSpeech.SetEnabledInternal(true);
                            }

                            if (otherSpeech != null) {
                                otherSpeech.SetEnabledInternal(true);
                            }

                            if (quiet != null) {
                                quiet.SetEnabledInternal(true);
                            }

                            if (machineNoise != null) {
                                machineNoise.SetEnabledInternal(true);
                            }

                            if (wind != null) {
                                wind.SetEnabledInternal(true);
                            }

                            if (noiseMgmt != null) {
                                noiseMgmt.SetEnabledInternal(true);
                            }

                            if (singleMicNR != null) {
                                singleMicNR.SetEnabledBasedOnCoil(true);
                            }

                            if (gainReduce != null) {
                                gainReduce.SetEnabledInternal(true);
                            }

                            if (expansion != null) {
                                expansion.SetEnabledInternal(true);
                            }

                            if (directionality != null) {
                                if (telephone != null) {
                                    if (telephone.Position == 1) {
                                        directionality.SetEnabledInternal(false);
                                    }
                                    else {
                                        directionality.SetEnabledInternal(true);
                                    }
                                }
                                else {
                                    directionality.SetEnabledInternal(true);
                                }
                            }

                            if (feedbackCancel != null) {
                                feedbackCancel.SetEnabledInternal(true);
                            }
                            break;
                    }
                }
                else {
                    // With no DAI adjustment, directionality is changed only when TelephoneEnabled
                    // exists. It is disabled when telephone is at 1, or when the environment type
                    // is TreatedFOB and the memory does not receive a stream from a non-acoustic
                    // environment. Otherwise it is enabled.
                    if (telephone != null) {
                        if (telephone.Position == 1 || (EnumExtensions.GetMemoryEnvironmentType(memory.MemoryEnvironment) == MemoryEnvironmentType.TreatedFOB && !EnumExtensions.IsReceiveStreamFromNonAcousticEnvironment(memory.MemoryEnvironment))) {
                            if (directionality != null) {
                                directionality.SetEnabledInternal(false);
                            }
                        }
                        else {
                            if (directionality != null) {
                                directionality.SetEnabledInternal(true);
                            }
                        }
                    }

                    if (feedbackCancel != null) {
                        // Feedback cancellation stays on unless the target environment is E2E
                        // phone streaming. In that environment it stays on only when mic gain is
                        // present and not at 4 and mode is present and not at 0. Otherwise it is
                        // cleared and disabled.
                        if (memory.TargetMemoryEnvironment != MemoryEnvironment.E2E_PHONE_STREAMING
                            || (adjustments["E2EPhoneStreamingMicGain"] != null && adjustments["E2EPhoneStreamingMicGain"].Position != 4
                            && adjustments["E2EPhoneStreamingMode"] != null && adjustments["E2EPhoneStreamingMode"].Position != 0))
                        {
                            feedbackCancel.SetEnabledInternal(true);
                        }
                        else {
                            feedbackCancel.SetPositionInternally(0);
                            feedbackCancel.SetEnabledInternal(false);
                        }
                    }

                    if (ownSpeech != null) {
                        ownSpeech.SetEnabledInternal(true);
                    }

                    if (otherSpeech != null) {
                        otherSpeech.SetEnabledInternal(true);
                    }

                    if (quiet != null) {
                        quiet.SetEnabledInternal(true);
                    }

                    if (machineNoise != null) {
                        machineNoise.SetEnabledInternal(true);
                    }

                    if (wind != null) {
                        wind.SetEnabledInternal(true);
                    }

                    if (noiseMgmt != null) {
                        noiseMgmt.SetEnabledInternal(true);
                    }

                    if (singleMicNR != null) {
                        singleMicNR.SetEnabledBasedOnCoil(true);
                    }

                    if (gainReduce != null) {
                        gainReduce.SetEnabledInternal(true);
                    }

                    if (expansion != null) {
                        expansion.SetEnabledInternal(true);
                    }
                }
            }
        }

        /// <summary>
        /// For each memory in a coil environment, derives EnableMT from the instrument's DTMF
        /// volume-control and remote-programming adjustments. Both are read from the instrument, so
        /// every coil memory gets the same result.
        /// </summary>
        public static void SetEnableMTWhenDTMFChanges(HIAInstrument hiaInstrument) {
            foreach (IMemory memory in hiaInstrument.Memories) {
                if (IsCoilMemoryEnvironment(memory.MemoryEnvironment)) {
                    HIAAdjustmentBase multiMemory = memory.Adjustments["EnableMT"] as HIAAdjustmentBase;
                    IInstrumentAdjustment instDtmfVolumeControlEnabled = hiaInstrument.Adjustments["DTMFVolumeControlEnabled"];
                    IInstrumentAdjustment instDtmfRemoteProgramming = hiaInstrument.Adjustments["DTMFRemoteProgrammingEnable"];

                    // The three checks below cover the presence cases in turn. For example, volume
                    // 0 and remote 1 give 1; only remote present at 0 gives 0; neither present
                    // leaves the default 0.
                    if (multiMemory != null) {
                        //Default is always off.
                        multiMemory.Position = 0;

                        //Set on if either is enabled.
                        if (instDtmfVolumeControlEnabled != null && instDtmfRemoteProgramming != null) {
                            if (instDtmfVolumeControlEnabled.Position == 1 || instDtmfRemoteProgramming.Position == 1) {
                                multiMemory.Position = 1;
                            }
                        }

                        //DtmfVolumeControlEnabled is not found in firmware.
                        //Set Enable_MT according to Remote Programming only.
                        if (instDtmfVolumeControlEnabled == null && instDtmfRemoteProgramming != null) {
                            multiMemory.Position = instDtmfRemoteProgramming.Position;
                        }

                        //RemoteProgrammingEnabled is not found in firmware.
                        //Set Enable_MT according to DtmfVolumeControlEnabled only.                        
                        if (instDtmfVolumeControlEnabled != null && instDtmfRemoteProgramming == null) {
                            multiMemory.Position = instDtmfVolumeControlEnabled.Position;
                        }
                    }
                }
            }

            return;
        }

        public static void SetMemoryEnvironmentsForPushButtonConfiguration(HIAInstrument hiaInstrument) {
            // Only memories with index 1 or 2 are changed; index 0 and indexes 3 and up are
            // skipped.
            IEnumerable<IMemory> memories = hiaInstrument.Memories.Where<IMemory>(memory => memory.MemoryIndex != 0).Where(memory => memory.MemoryIndex < 3);
            foreach (IMemory memory in memories) {
                // FittingMDA must implement IFittingMdaV2, because the as-cast result is used
                // without a null check.
                bool instPushButtonMixed = (hiaInstrument.FittingMDA as IFittingMdaV2).PushButtonMixed == 1;
                bool instRemote = hiaInstrument.Adjustments["RemoteControlEnabled"] != null && (hiaInstrument.Adjustments["RemoteControlEnabled"].Position == 1);

                // The non-short-circuit | evaluates every operand but gives the same result as ||.
                // A memory still at NORMAL_OR_WATER_RESISTANT becomes QUIET for index 1 or NOISY
                // for index 2.
                if ((hiaInstrument.UserControlManager.IsMemoryChangeEnabled | instPushButtonMixed | instRemote) && memory.MemoryEnvironment == MemoryEnvironment.NORMAL_OR_WATER_RESISTANT) {
                    if (memory.MemoryIndex == 1) {
                        memory.MemoryEnvironment = MemoryEnvironment.QUIET;
                    }
                    if (memory.MemoryIndex == 2) {
                        memory.MemoryEnvironment = MemoryEnvironment.NOISY;
                    }
                }

                // This runs after the step above, so it can undo it in the same pass. For example,
                // with memory change and volume control both enabled and neither push-button mixed
                // nor remote set, memory 1 goes to QUIET and then back to
                // NORMAL_OR_WATER_RESISTANT.
                if (hiaInstrument.UserControlManager.IsVolumeControlEnabled || hiaInstrument.UserControlManager.IsUserControlDisabled) {
                    if (!(instPushButtonMixed | instRemote)) {
                        memory.MemoryEnvironment = MemoryEnvironment.NORMAL_OR_WATER_RESISTANT;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true on the first condition that allows volume changes: DTMF volume control at
        /// 1, or a cap-switch volume control. The push-button mixed, volume-control intent and
        /// remote-control checks apply only when the definition supports push-button controls.
        /// </summary>
        public static bool DoesTouchVCAllowVolumeControlChanges(HIAInstrument hiaInstrument) {
            IInstrumentAdjustment dtmfVolCtrl = hiaInstrument.Adjustments["DTMFVolumeControlEnabled"];
            if (dtmfVolCtrl != null && dtmfVolCtrl.Position == 1) {
                return true;
            }

            if (hiaInstrument.UserControlManager.IsCapSwitchVolumeControlEnabled) {
                return true;
            }

            if(hiaInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.PushButtonControls))
            {
                if (IsPushButtonMixedON(hiaInstrument)) {
                    return true;
                }

                if (hiaInstrument.UserControlManager.IsAnyVolumeControlIntentEnabled) {
                    return true;
                }

                IInstrumentAdjustment ebw3RemoteControl = hiaInstrument.Adjustments["RemoteControlEnabled"];
                if (ebw3RemoteControl != null && ebw3RemoteControl.Position == 1) {
                    return true;
                }
            }

            return false;
        }

        

        /// <summary>
        /// Same pattern as the volume check, for memory changes: memory change enabled, DTMF volume
        /// control at 1, or push-button mixed or remote control at 1 on push-button devices. The
        /// cap-switch and volume-intent checks are not used here.
        /// </summary>
        public static bool DoesTouchVCAllowMemoryChanges(HIAInstrument hiaInstrument) {
            if (hiaInstrument.UserControlManager.IsMemoryChangeEnabled) {
                return true;
            }

            IInstrumentAdjustment dtmfVolCtrl = hiaInstrument.Adjustments["DTMFVolumeControlEnabled"];
            if (dtmfVolCtrl != null && dtmfVolCtrl.Position == 1) {
                return true;
            }

            if (hiaInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.PushButtonControls))
            {
                if (IsPushButtonMixedON(hiaInstrument)) {
                    return true;
                }

                IInstrumentAdjustment ebw3RemoteControl = hiaInstrument.Adjustments["RemoteControlEnabled"];
                if (ebw3RemoteControl != null && ebw3RemoteControl.Position == 1) {
                    return true;
                }
            }

            return false;
        }

        #region PrivateMethods

        /// <summary>
        /// Reads the instrument-level PushButtonMixed adjustment, which is separate from the
        /// PushButtonMixed value read from FittingMDA above. A missing adjustment counts as off.
        /// </summary>
        private static bool IsPushButtonMixedON(HIAInstrument ai) {
            IInstrumentAdjustment pushButtonMixed = ai.Adjustments["PushButtonMixed"];
            if (pushButtonMixed != null && pushButtonMixed.Position == 1) {
                return true;
            }
            return false;
        }

        #endregion
    }
}
