using System;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Engineering;
using ShellCode = Zenrovio.Dormerex.Audiology.Definition.ShellCode;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Extension helpers over IAudiologyInstrument; most members read Definition, FittingMDA or
    /// Adjustments without a null check, so the instrument and those members must be non-null
    /// unless a method tests for null itself.
    /// </summary>
    public static class IAudiologyInstrumentExtensions
    {
        /// <summary>
        /// Result of CheckInstruments. Unknown is never returned by the shown code; the other four
        /// cover every combination of the two Has results.
        /// </summary>
        public enum CheckInstrumentsResult
        {
            Unknown,
            Neither,
            FirstOnly,
            SecondOnly,
            Both,
            SupportedByDestinationOnly = SecondOnly,
            NotSameBehavior = 5101,
        }

        /// <summary>
        /// Determines whether the instruments passed in have identical user controls.
        /// The assumption made here is that instrument objects will be null if one is unattached.
        /// If instruments are bilateral, make sure they have the correct attached or unattached state.
        /// </summary>
        public static bool DoesInstrumentHaveIdenticalUserControls(this IAudiologyInstrument thisInstrument, IAudiologyInstrument otherInstrument)
        {
            // return true if its not bilateral.
            if (otherInstrument == null) return true;

            // True when both sides lack the adjustment or both have it. Only presence is compared,
            // not positions, so two controls set to different values still count as identical.
            Func<object, object, bool> isNullOrBothAreAttachedHelper = (a, b) => ((a == null && b == null) || (a != null && b != null));
            // Every user-control adjustment must match in presence on both sides; a single
            // mismatch makes the pair non-identical. A new control type has to be added here to
            // take part in the comparison.
            return isNullOrBothAreAttachedHelper(thisInstrument.Adjustments[StandardAdjustmentNames.DigitalVolumeControl], otherInstrument.Adjustments[StandardAdjustmentNames.DigitalVolumeControl])
                && isNullOrBothAreAttachedHelper(thisInstrument.Adjustments[StandardAdjustmentNames.DigitalVolumeControlEnabled], otherInstrument.Adjustments[StandardAdjustmentNames.DigitalVolumeControlEnabled])
                && isNullOrBothAreAttachedHelper(thisInstrument.Adjustments[StandardAdjustmentNames.GestureRotate], otherInstrument.Adjustments[StandardAdjustmentNames.GestureRotate])
                && isNullOrBothAreAttachedHelper(thisInstrument.Adjustments[StandardAdjustmentNames.GestureShortPress], otherInstrument.Adjustments[StandardAdjustmentNames.GestureShortPress])
                && isNullOrBothAreAttachedHelper(thisInstrument.Adjustments[StandardAdjustmentNames.GestureExtendedPress], otherInstrument.Adjustments[StandardAdjustmentNames.GestureExtendedPress])
                && isNullOrBothAreAttachedHelper(thisInstrument.Adjustments[StandardAdjustmentNames.GestureCapacativeSweep], otherInstrument.Adjustments[StandardAdjustmentNames.GestureCapacativeSweep]);
        }


        /// <summary>
        /// Gathers what target generation needs for one memory. The memoryIndex must be valid for
        /// GetMemory, because memory.Channels is read without a null check.
        /// </summary>
        public static TargetCreationParameters ConstructTargetCreationParameters(this IAudiologyInstrument thisInstrument, int memoryIndex, bool useBinauralCorrection)
        {
            var param = new TargetCreationParameters();
            var config = thisInstrument.Definition.AudiologyInstrumentConfig;
            var memory = thisInstrument.GetMemory(memoryIndex);

            param.Side = thisInstrument.Side;
            param.NumberOfChannels = memory.Channels.Count;
            param.Style = config.Style;
            param.FitDepth = config.FitDepth;
            param.ProductFamily = config.ProductFamily;
            param.FrequencySetProvider = thisInstrument.Model.FrequencySetProvider;
            param.AcousticPlumbingItem = thisInstrument.Model.AcousticPlumbingItem;
            param.AcousticOptionWithVent = thisInstrument.Model.AcousticOptionWithVent as AcousticOptionWithVent;
            param.TransducerType = thisInstrument.Model.CurrentTransducerType;
            // The cast throws InvalidCastException for any IAudiologyInstrument that does not
            // derive from AudiologyInstrumentBase.
            param.ReceiverPartName = ((AudiologyInstrumentBase)thisInstrument).GetReceiverPartName();
            // Instruments without the MemoryEnvironment_3_2_0 feature always get Omni, whatever
            // the memory holds.
            param.MemoryEnvironment = thisInstrument.Has(AudiologyFeature.MemoryEnvironment_3_2_0)
                ? memory.MemoryEnvironment
                : MemoryEnvironment.Omni;

            // Spatial-hearing offsets need all four conditions. The null test comes before the
            // Position read, so a memory without the SpatialHearingEnabled adjustment yields false
            // instead of throwing.
            param.ApplySpatialHearingOffsets = ((IFittingMdaV1)thisInstrument.FittingMDA).FittingFormula.IsSpatialHearingSupported()
                && param.MemoryEnvironment.IsSpatialHearingSupported()
                && thisInstrument.GetMemory(memoryIndex).Adjustments["SpatialHearingEnabled"] != null
                && thisInstrument.GetMemory(memoryIndex).Adjustments["SpatialHearingEnabled"].Position == (int)SpatialHearingState.Enabled;

            param.IsWidebandOCL = thisInstrument.Has(AudiologyFeature.Compression_WidebandOCL_3_2_6);

            // Steep roll-off applies only to CIC style in the listed families, and only when the
            // matrix gain is exactly 80.
            param.ApplySteepHighFrequencyRollOff =
                (   param.ProductFamily.IsKoalaOrNarwhalProductFamily()
                    || param.ProductFamily.IsKuduOrNewtProductFamily()
                )
                && param.Style == Style.CIC
                && thisInstrument.Definition.AudiologyInstrumentConfig.Matrix.Gain == 80;


            // Max2CCGainAllowed is set only in CallFocus; in every other environment it keeps the
            // default from the TargetCreationParameters constructor.
            if (param.MemoryEnvironment == MemoryEnvironment.CallFocus)
            {
                param.Max2CCGainAllowed = thisInstrument.GetMax2ccGainWithoutEnteringOCL(memoryIndex);
            }

            param.UseBinauralCorrection = useBinauralCorrection;
            return param;
        }


        /// <summary>
        /// Runs its logic once per fitting. ProcessedAutoPathCondition is set first, so later calls
        /// do nothing even if AutoFitHasRun is left false.
        /// </summary>
        public static void CorrectAutoFitHasRunFlag(this IAudiologyInstrument thisInstrument)
        {
            IFittingMdaV1 fimda = (IFittingMdaV1)thisInstrument.FittingMDA;
            // FitTime and BrandTime decide which feature gates the flag. Without the relevant
            // feature, AutoFitHasRun is forced true so automatic fitting does not run.
            if (!fimda.ProcessedAutoPathCondition)
            {
                fimda.ProcessedAutoPathCondition = true;
                // old instrument, old brand, use 3.2.4
                if (fimda.FitTime < ((IAudiologyIdentityMdaV1)thisInstrument.IdentityMDA).BrandTime)
                {
                    if (!thisInstrument.Has(AudiologyFeature.Fitting_AutoFit_Multi_ChildAudittory_3_2_0)) 
                        fimda.AutoFitHasRun = true;
                }
                else
                {
                    //      instrument fitted later with the 3.3.0, must condition this way for ALL instruments regardless of new or old.
			        //      after the latest brand is installed -
			        //      is the instrument allowed to use multi-chann,  3.3.0 or later then -
			        //      the instrument HAS NOT been fitted want to automatically fit.
			        if ( !thisInstrument.Has(AudiologyFeature.Fitting_MultiChannel_3_3_0) )   
				        fimda.AutoFitHasRun = true;
                }
            }
        }


        /// <summary>
        /// Access mode is raised to Developer only around the write and then set to Clinician,
        /// whatever mode was in effect before. If the SerialNumber setter throws, the mode is left
        /// at Developer. A null IdentityMDA makes this a no-op.
        /// </summary>
        public static void RestoreSerialNumber(this IAudiologyInstrument thisInstrument, string cachedSerialNumber)
        {
            if (thisInstrument.IdentityMDA != null)
            {
                // Restore the serial number, which had been cleared when the device was reset.
                thisInstrument.IdentityMDA.AccessMode = AudiologyIdentityMdaAccessMode.Developer;
                ((IAudiologyIdentityMdaV1)thisInstrument.IdentityMDA).SerialNumber = cachedSerialNumber;
                thisInstrument.IdentityMDA.AccessMode = AudiologyIdentityMdaAccessMode.Clinician;
            }
        }

        /// <summary>
        /// True only when the memory is enabled, every band and every GSoft/GLoud position is 0,
        /// every MaxOutput is at max, the first volume control present is at 0, and, where no
        /// directional mic is supported, directionality is 0.
        /// </summary>
        public static bool CurrentlyInMaxGain(this IAudiologyInstrument thisInstrument, int memoryIndex)
        {
            var memory = thisInstrument.GetMemory(memoryIndex);

            // Memory must be enabled to be maxgain
            if (!memory.Enabled)
            {
                return false;
            }

            // Any band > 0 means not maxgain
            foreach (var band in memory.Bands)
            {
                if (band.Adjustment.Position != 0)
                {
                    return false;
                }
            }

            // Any channel adjustment > 0 means not maxgain
            foreach (var channel in memory.Channels)
            {
                if (channel.Adjustments[StandardAdjustmentNames.GSoft].Position != 0)
                    return false;
                if (channel.Adjustments[StandardAdjustmentNames.GLoud].Position != 0)
                    return false;
                if (!channel.Adjustments[StandardAdjustmentNames.MaxOutput].IsMax)
                    return false;
            }

            // Any memory-level adjustment > 0 means not maxgain
            if (memory.Adjustments[StandardAdjustmentNames.VirtualVolumeControl] != null)
            {
                if (memory.Adjustments[StandardAdjustmentNames.VirtualVolumeControl].Position != 0)
                {
                    return false;
                }
            }
            else if (thisInstrument.Adjustments[StandardAdjustmentNames.PhysicalVolumeControl] != null)
            {
                if (thisInstrument.Adjustments[StandardAdjustmentNames.PhysicalVolumeControl].Position != 0)
                {
                    return false;
                }
            }
            else if (thisInstrument.Adjustments[StandardAdjustmentNames.DigitalVolumeControl] != null)
            {
                if (thisInstrument.Adjustments[StandardAdjustmentNames.DigitalVolumeControl].Position != 0)
                {
                    return false;
                }
            }
            else if (thisInstrument.Adjustments[StandardAdjustmentNames.DTMFVolumeControl] != null)
            {
                if (thisInstrument.Adjustments[StandardAdjustmentNames.DTMFVolumeControl].Position != 0)
                {
                    return false;
                }
            }
            else if (thisInstrument.Adjustments[StandardAdjustmentNames.CapSwitchVolumeControl] != null)
            {
                if (thisInstrument.Adjustments[StandardAdjustmentNames.CapSwitchVolumeControl].Position != 0)
                {
                    return false;
                }
            }
            else if (thisInstrument.Adjustments[StandardAdjustmentNames.RemoteOnlyVolumeControl] != null)
            {
                if (thisInstrument.Adjustments[StandardAdjustmentNames.RemoteOnlyVolumeControl].Position != 0)
                {
                    return false;
                }
            }

            // Directionality is checked only on instruments whose definition lacks DirectionalMic
            // support.
            if ((!thisInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.DirectionalMic)) && memory.Adjustments[StandardAdjustmentNames.Directionality] != null)
            {
                if (memory.Adjustments[StandardAdjustmentNames.Directionality].Position != 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only indicators that are now warble tone or off and have speech available are switched.
        /// Indicators already on voice, or set to some other presentation, are left alone.
        /// </summary>
        public static void SetAllIndicatorsToVoice(this IAudiologyInstrument thisInstrument)
        {
            // Do not allow voice if there are no voice tracks
            if (thisInstrument.Adjustments[StandardAdjustmentNames.VoiceLanguage] != null)
            {
                // Get the presentation adjustments and filter out just the frequency controls
                var presentationAdjustments = thisInstrument.Adjustments.Values
                    .Where(a => a.Name.Contains("Frequency"))
                    .Cast<IPresentationAdjustment>();

                // Cast throws InvalidCastException if an adjustment whose name contains
                // "Frequency" does not implement IPresentationAdjustment.
                foreach (var adj in presentationAdjustments)
                {
                    if (adj.IsSpeechAvailable)
                    {
                        if (adj.CurrentPresentationType == IndicatorPresentationType.WarbleTone || adj.CurrentPresentationType == IndicatorPresentationType.Off)
                        {
                            //This code sets us to the individual memory voice cue
                            if (thisInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MemoryBasedVoiceCuing_4_5_0) && adj is IMemoryVoicePhraseAdjustment)
                            {
                                ((IMemoryVoicePhraseAdjustment)adj).SetDefaultIndicatorForMemoryCurrentEnvironment();
                            }
                            else
                            {
                                // set the adjustment position to voice (the highest voice Taper position)
                                ((IAdjustment)adj).Position = ((IAdjustment)adj).Taper.Count - 1;
                            }
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Gets the other side instrument. Returns null is the instrument isn't
        /// attached to a bilateral fitting
        /// </summary>
        /// <param name="ai"></param>
        /// <returns></returns>
        public static IAudiologyInstrument GetOtherSideInstrument(this IAudiologyInstrument ai)
        {
            // No IOtherInstrumentProvider service means the instrument is treated as unilateral
            // and null is returned.
            IOtherInstrumentProvider otherInstrProvider = ai.ExternalServices.GetService<IOtherInstrumentProvider>();
            return (otherInstrProvider != null) ? otherInstrProvider.GetOtherInstrument(ai) : null;
        }


        /// <summary>
        /// Determines if binaural correction is to be applied to target.
        /// Target treatment depends upon the result.
        /// </summary>
        /// <returns>True if binaural correction is to be applied to target. False if binaural correction is to be canceled (refraction).</returns>
        static public bool IsBinauralCorrectionToBeAppliedToTarget(this IAudiologyInstrument ai, Side fittingSupportedSide)
        {
            // Binaural correction needs a non-pediatric fitting on both sides with neither
            // instrument being Baha. A missing other side does not block it.
            if (((IFittingMdaV1)ai.FittingMDA).PediatricGroup == PediatricGroup.None 
                && fittingSupportedSide == Side.Both
                && ai.CrosBiCrosDeviceType != CrosBiCrosDeviceType.Baha)
            {
                IAudiologyInstrument otherSideAi = ai.GetOtherSideInstrument();
                return !(otherSideAi != null && otherSideAi.CrosBiCrosDeviceType == CrosBiCrosDeviceType.Baha);
            }

            return false;
        }


        /// <summary>
        /// In some cases the MDA will return a RICReceiverType of None, this helper function
        /// will set this property to Ol or Ok for adding in the correct receiver in between the 
        /// Fake Info and the Instrument Model.
        /// </summary>
        /// <param name="ai"></param>
        /// <returns></returns>
        public static RICReceiverTypeEnum GetReceiverTypeForAcousticOptions(this IAudiologyInstrument ai)
        {
            // Writes back into FittingMDA when the MDA says None on a RIC shell and the config
            // gives a type. The matrix fallback in ValidateReceiverType is returned but not
            // stored.
            IFittingMdaV1 fittingMda = (IFittingMdaV1)ai.FittingMDA;
            RICReceiverTypeEnum receiverType = fittingMda.RICReceiverType;
            ShellCode shellCode = ai.Definition.AudiologyInstrumentConfig.ShellCode;


            if (shellCode == ShellCode.RIC && receiverType == RICReceiverTypeEnum.None)
            {
                RICReceiverTypeEnum instrumentReceiverType = ai.Definition.AudiologyInstrumentConfig.RICReceiverType;
                if (instrumentReceiverType != RICReceiverTypeEnum.None)
                {
                    receiverType = instrumentReceiverType;
                    fittingMda.RICReceiverType = receiverType;
                }
            }

            var matrix = ai.Definition.AudiologyInstrumentConfig.Matrix;

            receiverType = ValidateReceiverType(receiverType, shellCode, matrix);
            return receiverType;
        }

        /// <summary>
        /// Validates the receiver type passed in.
        /// </summary>
        private static RICReceiverTypeEnum ValidateReceiverType(RICReceiverTypeEnum receiverType, ShellCode shellCode, Matrix matrix)
        {
            // For a RIC shell the result is never None: config, then matrix, then OL. Non-RIC
            // shells can still return None.
            if (receiverType == RICReceiverTypeEnum.None && shellCode == ShellCode.RIC)
            {
                receiverType = Corrections.GetReceiverTypeFromMatrix(matrix);

                // Need to return a valid Receiver since we are here, OL is the default
                // RICReceiverType for RIC shell codes if the mda is set to None
                if (receiverType == RICReceiverTypeEnum.None)
                {
                    receiverType = RICReceiverTypeEnum.OL;
                }
            }

            return receiverType;
        }



        /// <summary>
        /// A missing firmware version or major version 0 counts as simulated.
        /// </summary>
        static public bool IsSimulatedDevice(this IAudiologyInstrument ai)
        {
            var firmwareVersion = ai.GetFirmwareVersion();
            if (firmwareVersion == null || firmwareVersion.Major == 0)
            {
                return true;
            }

            return false;

        }

        static public bool IsRoxo(this IAudiologyInstrument instrument)
        {
            return instrument?.Definition.AudiologyInstrumentConfig.Firmware == Firmware.Roxo;
        }

        static public bool IsTatra(this IAudiologyInstrument instrument)
        {
            return instrument?.Definition.AudiologyInstrumentConfig.Firmware == Firmware.Tatra;
        }

        /// <summary>
        /// Anything not Roxo counts here, including unknown firmware; null gives false.
        /// </summary>
        static public bool IsTatraOrNewer(this IAudiologyInstrument instrument)
        {
            return instrument != null && !IsRoxo(instrument);
        }

        /// <summary>
        /// Topaz-group instruments without HpcInUInt8_4_2_0 are reported as One. With the feature
        /// they are reported as Two.
        /// </summary>
        static public bool IsTopazOne(this IAudiologyInstrument instrument)
        {
            if (instrument?.Definition.AudiologyInstrumentConfig.ProductFamilyGroup == ProductFamilyGroup.Topaz)
            {
                // Topaz One can be simulated, 4.0 and 4.1 support both One and Two, only 4.2 and newer support One and Two differentiation.
                return !instrument.Has(AudiologyFeature.HpcInUInt8_4_2_0);
            }
            return false;
        }

        /// <summary>
        /// Any non-Opal instrument with HpcInUInt8_4_2_0 returns true, whether or not it is in the
        /// Topaz group.
        /// </summary>
        static public bool IsTopazTwo(this IAudiologyInstrument instrument)
        {
            // Topaz two can be simulated, 4.0 and 4.1 support both One and Two, only 4.2 and newer support One and Two differentiation.
            if (instrument != null              
                && instrument.Has(AudiologyFeature.HpcInUInt8_4_2_0) 
                && instrument.Definition.AudiologyInstrumentConfig.ProductFamilyGroup != ProductFamilyGroup.Opal)
            {
                return true;
            }
            return false;
        }

        static public bool IsOpal(this IAudiologyInstrument instrument)
        {
            return instrument?.Definition.AudiologyInstrumentConfig.ProductFamilyGroup == ProductFamilyGroup.Opal;
        }

        static public bool IsTesla(this IAudiologyInstrument instrument)
        {
            return instrument?.Definition.AudiologyInstrumentConfig.Firmware == Firmware.Tesla;
        }

        static public bool IsTeslaOrNewer(this IAudiologyInstrument instrument)
        {
            // Equivalent to neither Roxo nor Tatra.
            return instrument != null && !IsTatra(instrument) && IsTatraOrNewer(instrument);
        }

        /// <summary>
        /// True if any of three sources asks for Mandarin parameters: the V2 MDA flag, the feature,
        /// or the audience and product rule.
        /// </summary>
        static public bool UseMandarinParameters(this IAudiologyInstrument ai)
        {
            if (ai.FittingMDA is IFittingMdaV2) 
            {
                if(((IFittingMdaV2)ai.FittingMDA).MandarinParameters)
                    return true;
            }

            if (ai.Has(AudiologyFeature.UseMandarinParameters_5_4_0))
            {
                return true;
            }

            if(ai.UseMandarinParametersInZSeriesAndNewer())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Depends on an exact, case-sensitive match of TargetAudience plus the product family, not
        /// on anything stored on the instrument.
        /// </summary>
        static public bool UseMandarinParametersInZSeriesAndNewer(this IAudiologyInstrument ai)
        {
            //These instruments require the Mandarin parameters as their defaults. 
            // We do not wish to make this a floating setting and thus downgrade gain on existing instruments thus making this hard coded per product and per Brand
            if (Translation.TranslationManager.TargetAudience == "Zenrovio China")
            {
                if (ai.Definition.AudiologyInstrumentConfig.ProductFamily.IsIndriProductFamily()
                    || ai.Definition.AudiologyInstrumentConfig.ProductFamily.IsInchwormProductFamily()
                    || ai.Definition.AudiologyInstrumentConfig.ProductFamily.IsKoalaOrNewerProductFamily()                    
                    )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when the product rule requires Mandarin parameters but a V2 MDA has not yet
        /// recorded them. A V1 MDA always gives false.
        /// </summary>
        static public bool NeedToUpdateMandarinParametersInZSeriesAndNewer(this IAudiologyInstrument ai)
        {
            if(ai.FittingMDA is IFittingMdaV2 && ai.UseMandarinParametersInZSeriesAndNewer())
            {
                if(!((IFittingMdaV2)ai.FittingMDA).MandarinParameters)
                    return true;
            }
            return false;
        }

        /// 
        /// See if the instrument has "Opt out" reserve gain.
        /// 
        static public bool HasOptOutReserveGain(this IAudiologyInstrument ai)
        {
            // All three must hold: a feedback canceller, a ReserveGain adjustment, and no opt-in
            // reserve gain feature.
            bool ok = ai.Definition.SupportsCircuitFeature(CircuitFeatures.FeedbackCanceller);
            ok = ok && ai.Adjustments[StandardAdjustmentNames.ReserveGain] != null;
            ok = ok && !ai.Has(AudiologyFeature.OptInReserveGain_5_0_0);
            return ok;
        }
        
        /// <summary>
        /// Check to see if you have a valid audiogram.
        /// </summary>
        static public bool IsValidAudiogram(this IAudiologyInstrument ai)
        {
            IFittingMdaV1 fimda = (IFittingMdaV1)ai.FittingMDA;
            Audiogram audiogram = fimda.GetAudiogramCopy(true);
            FittingFormula formula = fimda.FittingFormula;
            Side side = fimda.Side;
            // A null audiogram copy gives false instead of throwing.
            return audiogram?.Valid(side, formula) ?? false;
        }

        /// <summary>
        /// Check whether two AudiologyInstruments both support a given feature (or are inclusive in some other manner)
        /// </summary>
        /// <param name="feature">Feature to check for.</param>
        /// <param name="first">First instrument.</param>
        /// <param name="second">Second instrument.</param>
        /// <returns>Check result.</returns>
        public static CheckInstrumentsResult CheckInstruments(this AudiologyFeature feature, IAudiologyInstrument first, IAudiologyInstrument second)
        {
            // Neither instrument is checked for null; a null argument throws from Has.
            bool firstHas = first.Has(feature);
            bool secondHas = second.Has(feature);
            if (firstHas)
            {
                if (secondHas)
                {
                    return CheckInstrumentsResult.Both;
                }
                else
                {
                    return CheckInstrumentsResult.FirstOnly;
                }
            }
            else
            {
                if (secondHas)
                {
                    return CheckInstrumentsResult.SecondOnly;
                }
                else
                {
                    return CheckInstrumentsResult.Neither;
                }
            }
        }

        /// <summary>
        /// Check whether two AudiologyInstruments both support a given feature (or are inclusive in some other manner)
        /// </summary>
        /// <param name="feature">Feature to check for.</param>
        /// <param name="first">First instrument.</param>
        /// <param name="second">Second instrument.</param>
        /// <returns>True if both instruments support it, false otherwise.</returns>
        public static bool SupportedByBoth(this AudiologyFeature feature, IAudiologyInstrument first, IAudiologyInstrument second)
        {
            return CheckInstruments(feature, first, second) == CheckInstrumentsResult.Both;
        }

        /// <summary>
        /// This helper function encapsulates the logic for a given instrument's default fitting formula
        /// on factory reset.  This default formula is the DEAFULT, but not the only option (either a-priori or 
        /// installed) It is used as a fall-through condition for when we really have no better information when 
        /// automatically selecting a fitting formula.
        /// </summary>
        /// <param name="thisInstrument">The "This" instrument.</param>
        /// <returns></returns>
        public static FittingFormula DefaultFittingFormulaForFactoryReset(this IAudiologyInstrument thisInstrument)
        {
            // The order of the checks matters: family checks run before the RIT style check, and
            // OscarOneV6 is the fallback.
            if (thisInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsOtotronixProductFamily())
            {
                return FittingFormula.FS3;
            }
            else if (thisInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsPelvitixMedBoneProductFamily())
            {
                return FittingFormula.Median;
            }
            else if ((thisInstrument.Definition.AudiologyInstrumentConfig.Style == Style.RIT) && (thisInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.LTFormulaAvailable_4_5_0) == false))
            {
                return FittingFormula.Prescribed;
            }
            else
            {
                // use OSCAR by default
                return FittingFormula.OscarOneV6;
            }
        }

        /// <summary>
        /// Determines whether the instrument's definition supports the given audiology feature.
        /// </summary>
        /// <param name="ai">The instrument.</param>
        /// <param name="feature">Feature to check for.</param>
        /// <returns>True if the feature is supported.</returns>
        public static bool Has(this IAudiologyInstrument ai, AudiologyFeature feature)
        {
            // The check is by definition only, so it reflects the model's capabilities, not its
            // current settings.
            return ai.Definition.SupportsAudiologyFeature(feature);
        }
    }
}
