/*
 * Repairs the fitting parameters of an HIA instrument. FixFitWithDisplaySettingsCorruption reads
 * the current parameter values and looks up expected values in XML parameter sets, which are
 * chosen by product configuration and by a firmware config string. If it finds a mismatch, or
 * Side, AidStyle, VolumeControlPresent and AidType are all zero, it writes the expected and
 * recomputed values back. The swap-fit and DAI methods hand detection and repair to service
 * objects that expose ErrorExists and FixProblem. They raise FireParameterDataChanged once, after
 * the services have run, and only when at least one service made a repair.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.DaiFixServices;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.SwapFitFixServices;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia {
    public static class HIAFixes {
        /// <summary>
        /// FixFitWithDisplaySettingsCorruption
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="log"></param>
        /// <returns>bool</returns>
        public static bool FixFitWithDisplaySettingsCorruption(HIAInstrument instrument, ILog log) {
            // These arrays are indexed by MemoryIndex, not by position in BaseMemories. Every
            // memory's index must therefore be below the memory count, or the later loops throw
            // IndexOutOfRangeException.
            MemoryTypeID[] memoryTypeIDs = new MemoryTypeID[instrument.BaseMemories.Count()];
            double[] expansionAttackTC = new double[instrument.BaseMemories.Count()];
            double[] bfExpansionAttackTC = new double[instrument.BaseMemories.Count()];
            // NaN means "not found yet". Each best-fit value below is tested with double.IsNaN to
            // decide whether to fall back to the branding set or to throw.
            double envDetMachNoisePriorProbability = double.NaN;
            double bfEnvDetMachNoisePriorProbability = double.NaN;
            double fbcOPMArtifactReduction = double.NaN;
            double bfFBCOPMArtifactReduction = double.NaN;
            double side = double.NaN;
            double aidStyle = double.NaN;
            double volumeControlPresent = double.NaN;
            double aidType = double.NaN;
            string[] parameterSet = null;

            // Parameter sets are selected by this string together with the product configuration
            // values.
            string fwConfigString = GetFWConfigString(instrument);

            AudiologyInstrumentConfig audiologyInstrumentConfig = instrument.Definition.AudiologyInstrumentConfig;
            AudiologyDataFactory factory = new AudiologyDataFactory();
#pragma warning disable CS0618 // Type or member is obsolete
            // Because of the "as" cast, this is null if the factory returns an object of another
            // type.
            IAudiologyParametersData audiologyParametersData = factory.Create("IAudiologyParametersData") as IAudiologyParametersData;
#pragma warning restore CS0618 // Type or member is obsolete

            foreach (IMemory memory in instrument.BaseMemories) {
                // Memory type IDs are consecutive from HiaFitMemory0, so index 2 maps to
                // HiaFitMemory0 + 2. Any index above 3 trips the assert in debug builds and leaves
                // its slot at the enum's default value.
                switch (memory.MemoryIndex) {
                    case 0:
                        memoryTypeIDs[0] = MemoryTypeID.HiaFitMemory0;
                        break;
                    case 1:
                        memoryTypeIDs[1] = MemoryTypeID.HiaFitMemory0 + 1;
                        break;
                    case 2:
                        memoryTypeIDs[2] = MemoryTypeID.HiaFitMemory0 + 2;
                        break;
                    case 3:
                        memoryTypeIDs[3] = MemoryTypeID.HiaFitMemory0 + 3;
                        break;
                    default:
                        Debug.Assert(false);
                        break;
                }
            }

            // These instrument-wide values are read once, from element 0 of the current user
            // parameters, rather than per memory.
            envDetMachNoisePriorProbability = instrument.GetParamValue(MemoryTypeID.HiaCurrentUserParameters, ParamIdentifier.EnvDetMachNoisePriorProbability, 0);
            fbcOPMArtifactReduction = instrument.GetParamValue(MemoryTypeID.HiaCurrentUserParameters, ParamIdentifier.FBCOPMActive, 0);
            side = instrument.GetParamValue(MemoryTypeID.HiaCurrentUserParameters, ParamIdentifier.Side, 0);
            aidStyle = instrument.GetParamValue(MemoryTypeID.HiaCurrentUserParameters, ParamIdentifier.AidStyle, 0);
            volumeControlPresent = instrument.GetParamValue(MemoryTypeID.HiaCurrentUserParameters, ParamIdentifier.VolumeControlPresent, 0);
            aidType = instrument.GetParamValue(MemoryTypeID.HiaCurrentUserParameters, ParamIdentifier.AidType, 0);

            foreach (IMemory memory in instrument.BaseMemories) {
                int iMemoryIndex = memory.MemoryIndex;
                expansionAttackTC[iMemoryIndex] = instrument.GetParamValue(memoryTypeIDs[iMemoryIndex], ParamIdentifier.ExpansionAttackTC, 0);
                // Each memory gets its own best-fit parameter set. The ExpansionAttackTC value
                // found in that set becomes the target for that memory.
                parameterSet = audiologyParametersData.GetBestFitParameterSet(iMemoryIndex, audiologyInstrumentConfig.ProductFamilyID,
                    audiologyInstrumentConfig.StyleID, audiologyInstrumentConfig.Matrix.Output,
                    audiologyInstrumentConfig.Matrix.Gain, audiologyInstrumentConfig.Matrix.Slope,
                    audiologyInstrumentConfig.DesignGroupID, audiologyInstrumentConfig.CircuitFeaturePackageID, fwConfigString);
                bfExpansionAttackTC[iMemoryIndex] = FindParameterInSet(parameterSet, "ExpansionAttackTC");

                // Only memory 0's set is searched for the instrument-wide values. If no memory has
                // index 0, both values stay NaN and must come from the branding set.
                if (iMemoryIndex == 0) {
                    bfEnvDetMachNoisePriorProbability = FindParameterInSet(parameterSet, "EnvDetMachNoisePriorProbability");
                    bfFBCOPMArtifactReduction = FindParameterInSet(parameterSet, "FBCOPMArtifactReduction");
                }
            }

            // The branding set is a fallback that only fills values still NaN, so a value found in
            // memory 0's best-fit set is never overwritten.
            if (double.IsNaN(bfEnvDetMachNoisePriorProbability) || double.IsNaN(bfFBCOPMArtifactReduction)) {
                parameterSet = audiologyParametersData.GetBrandingParameterSet(audiologyInstrumentConfig.ProductFamilyID, audiologyInstrumentConfig.StyleID,
                    audiologyInstrumentConfig.Matrix.Output, audiologyInstrumentConfig.Matrix.Gain,
                    audiologyInstrumentConfig.Matrix.Slope, audiologyInstrumentConfig.DesignGroupID,
                    audiologyInstrumentConfig.CircuitFeaturePackageID, fwConfigString);
                if (double.IsNaN(bfEnvDetMachNoisePriorProbability)) {
                    bfEnvDetMachNoisePriorProbability = FindParameterInSet(parameterSet, "EnvDetMachNoisePriorProbability");
                }

                if (double.IsNaN(bfFBCOPMArtifactReduction)) {
                    bfFBCOPMArtifactReduction = FindParameterInSet(parameterSet, "FBCOPMArtifactReduction");
                }
            }

            // The parameters data object is not used after this point.
            audiologyParametersData = null;

            bool isParameterSetWrong = false;

            // All expected values are validated before any comparison or write. Missing data
            // therefore throws AudiologyException while the instrument is still unchanged.
            foreach (IMemory memory in instrument.BaseMemories) {
                int iMemoryIndex = memory.MemoryIndex;
                if (double.IsNaN(bfExpansionAttackTC[iMemoryIndex])) {
                    isParameterSetWrong = true;
                }
            }

            if (double.IsNaN(bfFBCOPMArtifactReduction) || double.IsNaN(bfEnvDetMachNoisePriorProbability)) {
                isParameterSetWrong = true;
            }

            Debug.Assert(!isParameterSetWrong);

            if (isParameterSetWrong) {
                throw new AudiologyException(AudiologyTranslator.GetString(AudiologyStringKeys.DebugDataMissing));
            }

            bool okToFix = false;

            foreach (IMemory memory in instrument.BaseMemories) {
                int iMemoryIndex = memory.MemoryIndex;
                // The 0.01 tolerance absorbs small stored differences. A current value of 5.004
                // against a best-fit value of 5.0 differs by 0.004 and is accepted. A current
                // value of 5.02 differs by 0.02 and marks the fit for repair.
                if (Math.Abs(expansionAttackTC[iMemoryIndex] - bfExpansionAttackTC[iMemoryIndex]) > 0.01) // only round for accuracy
                {
                    okToFix = true;
                    // The logging is wrapped in a try with an empty catch, so a failing logger
                    // cannot stop detection. okToFix is already set before the log calls run.
                    try {
                        log.Debug("Parameters are corrupt because of ExpansionAttackTC values.  See FixFitWithDisplaySettingsCorruption function.");
                        log.Debug("    MemoryIndex = " + iMemoryIndex.ToString(CultureInfo.InvariantCulture));
                        log.Debug("    expansionAttackTC[i] = " + expansionAttackTC[iMemoryIndex].ToString(CultureInfo.InvariantCulture));
                        log.Debug("    bfExpansionAttackTC[i] = " + bfExpansionAttackTC[iMemoryIndex].ToString(CultureInfo.InvariantCulture));
                    } catch (Exception) {
                    }
                }
            }

            // There are three further triggers: EnvDet differs by more than 0.01, FBCOPMActive
            // differs exactly from the best-fit FBCOPMArtifactReduction, or all four display
            // settings are zero. A NaN current FBC value always counts as different, because NaN
            // != x is true.
            if (Math.Abs(envDetMachNoisePriorProbability - bfEnvDetMachNoisePriorProbability) > 0.01 // only round for accuracy
                || fbcOPMArtifactReduction != bfFBCOPMArtifactReduction || (side == 0 && aidStyle == 0 && volumeControlPresent == 0 && aidType == 0)) {
                okToFix = true;
                try {
                    log.Debug("Parameters are corrupt because of other reasons.  See FixFitWithDisplaySettingsCorruption function:");
                    log.Debug("    envDetMachNoisePriorProbability = " + envDetMachNoisePriorProbability.ToString(CultureInfo.InvariantCulture));
                    log.Debug("    bfEnvDetMachNoisePriorProbability = " + bfEnvDetMachNoisePriorProbability.ToString(CultureInfo.InvariantCulture));
                    log.Debug("    fbcOPMArtifactReduction = " + fbcOPMArtifactReduction.ToString(CultureInfo.InvariantCulture));
                    log.Debug("    bfFBCOPMArtifactReduction = " + bfFBCOPMArtifactReduction.ToString(CultureInfo.InvariantCulture));
                    log.Debug("    side = " + side.ToString(CultureInfo.InvariantCulture));
                    log.Debug("    aidStyle = " + aidStyle.ToString(CultureInfo.InvariantCulture));
                    log.Debug("    volumeControlPresent = " + volumeControlPresent.ToString(CultureInfo.InvariantCulture));
                    log.Debug("    aidType = " + aidType.ToString(CultureInfo.InvariantCulture));
                } catch {
                }
            }

            if (okToFix) {
                double newSide = 0;

                double newAidStyle = 0;

                double newVolumeControlPresent = 0;

                double newAidType = 0;

                // The fitting MDA must implement IFittingMdaV1. This check and the switches below
                // can throw before any SetParamValue call, so a failure writes nothing.
                if (!(instrument.FittingMDA is IFittingMdaV1)) {
                    throw new AudiologyException(AudiologyTranslator.GetString(AudiologyStringKeys.DebugDataMissing));
                }

                IFittingMdaV1 fittingMdaV1 = (IFittingMdaV1)instrument.FittingMDA;

                // Side is encoded as Left 1, Right 2, Both 3. Any other side value throws.
                switch (instrument.Side) {
                    case Side.Left:
                        newSide = 1;
                        break;
                    case Side.Right:
                        newSide = 2;
                        break;
                    case Side.Both:
                        newSide = 3;
                        break;
                    default:
                        throw new AudiologyException(AudiologyTranslator.GetString(AudiologyStringKeys.DebugDataMissing));
                }

                // Shell code decides first. Hearing-aid shells are refined by style ID, with ITE,
                // ITEFilled and unknown styles giving 1, ITC or CIC giving 14, and HS giving 15.
                // BTE, Mini_BTE, Power_BTE and SlimTipMiniBTE shells map to fixed codes. All other
                // shells fall through to the style-based switch in the default case.
                switch (instrument.Definition.AudiologyInstrumentConfig.ShellCode) {
                    case ShellCode.HearingAids:
                        switch ((Style)instrument.Definition.AudiologyInstrumentConfig.StyleID) {
                            case Style.ITE:
                            case Style.ITEFilled:
                                newAidStyle = 1;
                                break;
                            case Style.ITC:
                            case Style.CIC:
                                newAidStyle = 14;
                                break;
                            case Style.HS:
                                newAidStyle = 15;
                                break;
                            default:
                                newAidStyle = 1;
                                break;
                        }

                        break;
                    case ShellCode.BTE:
                        newAidStyle = 2;
                        break;
                    case ShellCode.Mini_BTE:
                        newAidStyle = 5;
                        break;
                    case ShellCode.Power_BTE:
                        newAidStyle = 7;
                        break;
                    case ShellCode.SlimTipMiniBTE:
                        newAidStyle = 17;
                        break;

                    default:
                        // For shells not listed above, style ID decides. A style outside BTE,
                        // BTEcSSt, Earhook, SuperPowerBTE and Receiver throws.
                        switch ((Style)instrument.Definition.AudiologyInstrumentConfig.StyleID) {
                            case Style.BTE:
                                newAidStyle = 3;
                                break;
                            case Style.BTEcSSt:
                                newAidStyle = 4;
                                break;
                            case Style.Earhook:
                                newAidStyle = 6;
                                break;
                            case Style.SuperPowerBTE:
                                newAidStyle = 10;

                                break;

                            case Style.Receiver:
                                // A receiver style gets 9 when the instrument supports a receiver
                                // volume control, and 8 when it does not.
                                if (instrument.Definition.SupportsCircuitFeature(CircuitFeatures.ReceiverVC)) {
                                    newAidStyle = 9;
                                } else {
                                    newAidStyle = 8;
                                }

                                break;
                            default:
                                throw new AudiologyException(AudiologyTranslator.GetString(AudiologyStringKeys.DebugDataMissing));
                        }

                        break;
                }

                // The result is 1 or 2 and never 0, so after a repair the four settings cannot all
                // be zero again.
                newVolumeControlPresent = instrument.Definition.SupportsCircuitFeature(CircuitFeatures.RockerVolumeControl) ? 1 : 2;

                // ReceiverVC is checked first, so an instrument supporting both ReceiverVC and
                // RockerVC gets 3. An instrument supporting neither gets 1.
                if (instrument.Definition.SupportsCircuitFeature(CircuitFeatures.ReceiverVC)) {
                    newAidType = 3;
                } else if (instrument.Definition.SupportsCircuitFeature(CircuitFeatures.RockerVC)) {
                    newAidType = 2;
                } else {
                    newAidType = 1;
                }

                // Writes start only after every new value has been computed. Every memory's
                // ExpansionAttackTC is set to its best-fit value, even where the difference was
                // within tolerance.
                foreach (IMemory memory in instrument.BaseMemories) {
                    int iMemoryIndex = memory.MemoryIndex;
                    instrument.SetParamValue(memoryTypeIDs[iMemoryIndex], ParamIdentifier.ExpansionAttackTC, 0, bfExpansionAttackTC[iMemoryIndex], false);
                }

                // EnvDet is replaced only when the current value, rounded to three decimals, is
                // not 0.008. For example, 0.0079 rounds to 0.008 and is kept even if it differs
                // from best fit, while 0.0086 rounds to 0.009 and is replaced.
                if (Math.Round(envDetMachNoisePriorProbability, 3, MidpointRounding.AwayFromZero) != 0.008) {
                    instrument.SetParamValue(MemoryTypeID.HiaCurrentUserParameters, ParamIdentifier.EnvDetMachNoisePriorProbability, 0,
                        bfEnvDetMachNoisePriorProbability, false);
                }

                // FBCOPMActive receives the best-fit FBCOPMArtifactReduction value, which is the
                // same pairing used in the comparison above.
                instrument.SetParamValue(MemoryTypeID.HiaCurrentUserParameters, ParamIdentifier.FBCOPMActive, 0, bfFBCOPMArtifactReduction, false);
                instrument.SetParamValue(MemoryTypeID.HiaCurrentUserParameters, ParamIdentifier.Side, 0, newSide, false);
                instrument.SetParamValue(MemoryTypeID.HiaCurrentUserParameters, ParamIdentifier.AidStyle, 0, newAidStyle, false);
                instrument.SetParamValue(MemoryTypeID.HiaCurrentUserParameters, ParamIdentifier.VolumeControlPresent, 0, newVolumeControlPresent, false);
                instrument.SetParamValue(MemoryTypeID.HiaCurrentUserParameters, ParamIdentifier.AidType, 0, newAidType, false);
            }

            // True means the parameters were rewritten. False means nothing was written. Unlike
            // the swap-fit methods, this method does not raise FireParameterDataChanged.
            return okToFix;
        }

        /// <summary>Swaps the fit fix.</summary>
        /// <param name="ai">The ai.</param>
        /// <returns></returns>
        public static bool SwapFitFix(IAudiologyInstrument ai) {
            // Instruments with PA firmware skip every check and return false. Otherwise the three
            // services run in a fixed order, and each is checked and repaired independently of the
            // others.
            bool bFoundFix = false;

            // If the instrument is PA instrument with generic definition (e.g. it is used for device registration only)
            // Do not run swap fit fix since there are potential problems with null references
            if (ai.Definition.AudiologyInstrumentConfig.Firmware != Firmware.PA) {
                // Each service detects its own problem when constructed and exposes the result
                // through ErrorExists. FixProblem is called only when that flag is set.
                SwapFitFixDirectionalOmniService service = new SwapFitFixDirectionalOmniService(ai);
                if (service.ErrorExists) {
                    bFoundFix = true;
                    service.FixProblem();
                }

                SwapFitFixUserControlSwitchService service2 = new SwapFitFixUserControlSwitchService(ai);
                if (service2.ErrorExists) {
                    bFoundFix = true;
                    service2.FixProblem();
                }

                /* Gen Eva platforms reject RVC memories passed to place design <-> place fits
                 * if current fitting has no RVC, reject memories that have RVC parameters set to true,
                 * and vice versa. Since sending RVC false regardless of whether the memory matches
                 * current fitting break, added a swap fit fix to correct the wrongly set memories.
                */
                SwapFitFixDigitalRotaryVCService service3 = new SwapFitFixDigitalRotaryVCService(ai);
                if (service3.ErrorExists) {
                    bFoundFix = true;
                    service3.FixProblem();
                }

                // The change event is raised once for all repairs. This cast throws
                // InvalidCastException if ai is not an HIAInstrument, but only when something was
                // fixed.
                if (bFoundFix) {
                    ((HIAInstrument)ai).FireParameterDataChanged();
                }
            }

            return bFoundFix;
        }

        /// <summary>
        /// HA Feature fixes should be added here.
        /// </summary>
        /// <param name="ai">The Audiology Instrument</param>
        /// <returns>true if anything was changed</returns>
        public static bool HearingAidFeatureFix(IAudiologyInstrument ai) {
            // result is never set to true, so the event branch is not taken and the method returns
            // false without changing the instrument.
            var result = false;

            if (result) {
                ((HIAInstrument)ai).FireParameterDataChanged();
            }

            return result;
        }

        /// <summary>
        /// Applies swapfit fix for all Hia instruments.
        /// </summary>
        /// <param name="ai">The Audiology Instrument Object</param>
        /// <returns></returns>
        public static bool SwapFitFix_ForSuite(IAudiologyInstrument ai) {
            // This differs from SwapFitFix only in using the rocker-only user control service. The
            // PA skip, the service order and the single change event are the same.
            bool bFoundFix = false;

            // If the instrument is PA instrument with generic definition (e.g. it is used for device registration only)
            // Do not run swap fit fix since there are potential problems with null references
            if (ai.Definition.AudiologyInstrumentConfig.Firmware != Firmware.PA) {
                // The directivity check runs first, followed by the user control and rotary VC
                // checks. A repair by one service does not stop the later ones from running.
                SwapFitFixDirectionalOmniService svcSwapDirectivity = new SwapFitFixDirectionalOmniService(ai);
                if (svcSwapDirectivity.ErrorExists) {
                    bFoundFix = true;
                    svcSwapDirectivity.FixProblem();
                }

                // News87217: User controls are not supported by all the instruments (e.g. Relief). If not supported, they will not be
                // sent to FW, i.e. the original settings from the instrument will be preserved.
                // New class introduced in order to fix THTech87505: This class fixes TestMemories for web place-design --> FitOnline and 
                // place-design --> OneHearingPlace
                SwapFitFixUserControlSwitchService_RockerOnly svcSwapUserControl = new SwapFitFixUserControlSwitchService_RockerOnly(ai);
                if (svcSwapUserControl.ErrorExists) {
                    bFoundFix = true;
                    svcSwapUserControl.FixProblem();
                }

                /* Gen Eva platforms reject RVC memories passed to place design <-> place fits
                 * if current fitting has no RVC, reject memories that have RVC parameters set to true,
                 * and vice versa. Since sending RVC false regardless of whether the memory matches
                 * current fitting break, added a swap fit fix to correct the wrongly set memories.
                */
                SwapFitFixDigitalRotaryVCService svcSwapRVC = new SwapFitFixDigitalRotaryVCService(ai);
                if (svcSwapRVC.ErrorExists) {
                    bFoundFix = true;
                    svcSwapRVC.FixProblem();
                }

                if (bFoundFix) {
                    ((HIAInstrument)ai).FireParameterDataChanged();
                }
            }

            return bFoundFix;
        }

        /// <summary>
        /// Get fw config string.
        /// </summary>
        /// <param name="hiai">the instrument.</param>
        /// <returns>a string</returns>
        /// <example>09.00.11.05.99 for the Hur.</example>
        /// <example>12.03.02.03.04 for Orela 2.</example>
        private static string GetFWConfigString(HIAInstrument hiai) {
            // hiai must also be an EngineeringInstrument, or this cast throws. The first field is
            // unpadded and the other four are zero-padded to two digits, so 6, 1, 5, 6 and 0 give
            // "6.01.05.06.00".
            EngineeringInstrument engInst = (EngineeringInstrument)hiai;
            return string.Format(CultureInfo.InvariantCulture, "{0}.{1:00}.{2:00}.{3:00}.{4:00}",
                engInst.FirmwareData.FirmwareConfig.PlatformID, engInst.FirmwareData.FirmwareConfig.PlatformVersion,
                engInst.FirmwareData.FirmwareConfig.FirmwareID, engInst.FirmwareData.FirmwareConfig.FittingBreakingVersion,
                engInst.FirmwareData.FirmwareConfig.FittingCompatibleVersion);
        }

        /// <summary>
        /// Find the specified parameter from a set of parameter sets.
        /// </summary>
        /// <param name="parameterSets">the parameter sets.</param>
        /// <param name="parameterID">the parameter ID.</param>
        /// <returns>the parameter value, NaN otherwise.</returns>
        private static double FindParameterInSet(IEnumerable<string> parameterSets, string parameterID) {
            // The search returns the Value of the first element whose ID attribute matches,
            // scanning the sets in order and each document from the top. NaN comes back only when
            // no set contains a match.
            double parameterValue = double.NaN;
            foreach (string parameterSet in parameterSets) {
                using (XmlTextReader parameterSetReader = new XmlTextReader(new StringReader(parameterSet))) {
                    // The reader is given no resolver, so it does not fetch external resources
                    // that the set's XML refers to.
                    parameterSetReader.XmlResolver = null;
                    while (parameterSetReader.Read()) {
                        if (parameterSetReader.NodeType == XmlNodeType.Element && parameterSetReader["ID"] == parameterID) {
                            // Value is parsed with XmlConvert, which uses XML number syntax
                            // regardless of the current culture.
                            parameterValue = XmlConvert.ToDouble(parameterSetReader["Value"]);
                            // Returning inside the using block still disposes the reader after
                            // this explicit Close.
                            parameterSetReader.Close();
                            return parameterValue;
                        }
                    }

                    parameterSetReader.Close();
                }
            }

            return parameterValue;
        }

        /// <summary>
        /// Applies fix to DAI prompting the FW to played corresponding DAI signal based on current instrument state
        /// </summary>
        /// <param name="ai">The AudiologyInstrument reference</param>
        public static void DaiFix(IAudiologyInstrument ai) {
            // A single service checks the current instrument state and repairs it. The change
            // event is raised only if the service reported an error and applied its fix.
            var daiFixService = new DaiFixService(ai);
            bool bFoundFix = false;

            if (daiFixService.ErrorExists) {
                bFoundFix = true;
                daiFixService.FixProblem();
            }

            if (bFoundFix) {
                ((HIAInstrument)ai).FireParameterDataChanged();
            }
        }
    }
}
