/*
 * Resets a hearing instrument to factory state by building a simulated instrument, editing that
 * copy, then serializing it back into the live instrument; gains are refit afterwards.
 * RestoreFactorySettings applies feature-dependent edits: it carries wireless data and the voice
 * language position over from the live instrument, invalidates pair addresses, and clears
 * acclimatization, feedback and self-check data. SetGainsAfterRestoringFactorySettings runs after
 * the restore. It picks a fitting formula, takes the stored audiogram or a flat 50 fallback,
 * builds one target, and best-fits every enabled memory to that target.
 */
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using System;
using System.Linq;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public class FactorySettingsCustom : IFactorySettings
    {
        /// <summary>
        /// Every edit to the simulated copy must happen before the final serialization step,
        /// because that step is where the copy's state is written into ai.
        /// </summary>
        public void RestoreFactorySettings(IAudiologyInstrument ai)
        {
            var initialSettingsInstrument = HIAFactorySettingsProvider.CreateSimulatedInstrument(ai, true, false, false, true);

            // Both casts assume an HIAInstrument; instrument is the live part, while
            // initialSettingsHIAInstrument is the same object as the simulated copy.
            HIAInstrument instrument = ai as HIAInstrument;
            HIAInstrument initialSettingsHIAInstrument = initialSettingsInstrument as HIAInstrument;
            if (instrument.Has(AudiologyFeature.Wireless))
            {
                // Wireless configuration is copied from the live instrument into the factory copy
                // so it survives the restore, while the pairing on the copy is invalidated.
                initialSettingsHIAInstrument.RestoreWirelessConfigDataDataInto(instrument.GetWirelessConfigData());
                initialSettingsHIAInstrument.InvalidateE2EPairAddress();
                initialSettingsHIAInstrument.InvalidatePairAddress();

                // The extra invalidation through the IAudiologyInstrument view runs only when the
                // copy's fitting data supports IFittingMdaV2.
                var fittingMdaV2 = initialSettingsInstrument.FittingMDA as IFittingMdaV2;
                if (fittingMdaV2 != null)
                {
                    initialSettingsInstrument.InvalidatePairAddress();
                }
            }

            if (instrument.Has(AudiologyFeature.WirelessInformation))
            {
                initialSettingsHIAInstrument.RestoreWirelessInformationData(instrument.GetWirelessInformationData());
                initialSettingsHIAInstrument.InvalidatePairAddress();
                initialSettingsHIAInstrument.InvalidateE2EPairAddress();
                initialSettingsHIAInstrument.InvalidatePairAddress(); // in case it is not configured from a client
                initialSettingsInstrument.InvalidatePairAddress();    // in case it is not configured from a client
            }

            // Remote control is switched off in the restored settings whenever the copy defines
            // that adjustment.
            if ((initialSettingsInstrument as HIAInstrument).Adjustments.ContainsKey("RemoteControlEnabled"))
            {
                initialSettingsInstrument.InstrumentRemoteControlFeature.IsEnabled = false;
            }

            if (ai.Has(AudiologyFeature.AutoAcclimatization))
            {
                initialSettingsHIAInstrument.ClearAutoAcclimatizationData();
            }

            if (ai.DefaultVoiceLanguagePosition != -1) //if the instrument doesn't have a VLP, don't mess with the VLP on settings model
            {
                var voiceLanguage = (initialSettingsInstrument.Adjustments["VoiceLanguage"] as HIAVoiceLanguageAdjustment);

                //since we are going to be setting the position on VoiceLanguage, we need to suppress the event attempted being raised; as it should not be displayed to the user
                voiceLanguage.SuppressPositionChangeAttemptedEvent = true;
                // Copying the live position into the factory copy keeps the current voice language
                // through the restore.
                voiceLanguage.Position = ai.Adjustments["VoiceLanguage"].Position;
                voiceLanguage.SuppressPositionChangeAttemptedEvent = false;
            }

            if ((ai.Has(AudiologyFeature.TwoFilterFBC) || ai.Has(AudiologyFeature.TwoFilterFBCMultiMemoryWithGain)))
            {
                bool originalFbcState, originalGsmState;
                // Unlike most steps, this clears data on the live instrument directly; the
                // returned FBC and GSM states are not used here.
                instrument.ClearFBCData(out originalFbcState, out originalGsmState);
            }

            if (ai.Has(AudiologyFeature.SelfCheck))
            {
                // This also acts on the live instrument rather than on the simulated copy.
                CommonAdjustmentFunctions.ClearSelfDiagnosisData(instrument);
            }

            if (initialSettingsInstrument.Adjustments.ContainsKey("IncludeLastMemoryInRotation"))
            {
                initialSettingsInstrument.Adjustments["IncludeLastMemoryInRotation"].Position = 0;
            }

            if (ai.Has(AudiologyFeature.AutoPathConfigMethod))
            {
                (initialSettingsInstrument.FittingMDA as IFittingMdaV1).ProcessedAutoPathCondition = true;
            }

            if (ai.Has(AudiologyFeature.AssistLoopTone))
            {
                (initialSettingsInstrument.FittingMDA as IFittingMdaV1).FitTime = new DateTime(1970, 1, 1);
            }

            // Round-trips the whole edited simulated instrument through its serialized object form
            // into ai, replacing the live settings.
            ai.DeserializeObject(initialSettingsInstrument.SerializeAsObject());
        }

        public void SetGainsAfterRestoringFactorySettings(IAudiologyInstrument ai)
        {
            // This one formula drives both the audiogram validity check and the target generation.
            FittingFormula fittingFormula = ai.DefaultFittingFormulaForFactoryReset();
            Audiogram audiogram = GetAudiogramCurveOrFlat50DefaultIfInvalid(ai, fittingFormula);
            BestFitCustomAid(ai, audiogram, fittingFormula);
        }

        private Audiogram GetAudiogramCurveOrFlat50DefaultIfInvalid(IAudiologyInstrument ai, FittingFormula fittingFormula)
        {
            Audiogram audiogram = (ai.FittingMDA as IFittingMdaV1).GetAudiogramCopy(false);
            // If the stored audiogram is invalid for this side and formula, every standard
            // frequency gets a level of 50 on this side's ATL curve; a valid audiogram is returned
            // unchanged.
            if (!audiogram.Valid(ai.Side, fittingFormula))
            {
                AudiogramCurve curve = new AudiogramCurve();
                foreach (var frequency in Audiogram.FREQUENCIES)
                {
                    curve.Add(frequency, new AudiogramPoint(50));
                }
                audiogram.SetATLCurve(ai.Side, curve);
            }

            return audiogram;
        }

        private void BestFitCustomAid(IAudiologyInstrument ai, Audiogram audiogram, FittingFormula fittingFormula)
        {
            // One service and one preferences object are reused for every memory. The TargetFit
            // read from the preferences after each BestFitMemory call is what SetEnvironment
            // receives.
            BestFitService bestFit = new BestFitService();

            // Best fit to NAL-RP which is our default fitting formula...
            BestFitPreferences bestFitPreferences = new BestFitPreferences();
            // The NAL-RP preference is fixed regardless of the fittingFormula argument, which only
            // reaches the target.
            bestFitPreferences.BestFitFitting = BestFitFitting.BestFit_NAL_RP;

            // Get target generation object...
            Target target = GetTarget(ai, audiogram, fittingFormula);

            // Loop through each memory to do the fit...
            foreach (IMemory memory in ai.GetAllMemoriesWithStarNormalFirst().Where(m =>
            {
                // Disabled memories are skipped; the order follows
                // GetAllMemoriesWithStarNormalFirst.
                return m.Enabled;
            }))
            {
                // Do best fit...
                bestFit.BestFitMemory(ai, target, memory.MemoryIndex, bestFitPreferences, null, true);

                // Set on instrument...
                memory.SetEnvironment(memory.MemoryEnvironment, memory.MemoryIndex, bestFitPreferences.TargetFit, false);
            }
        }

        private Target GetTarget(IAudiologyInstrument ai, Audiogram audiogram, FittingFormula fittingFormula)
        {
            TargetManager targetManager = new TargetManager(false);

            // Set some needed values for target generation...
            targetManager.BirthDate = GetBirthdateOrDefault(ai);
            targetManager.Audiogram = audiogram;
            targetManager.BinauralCorrection = 0;
            targetManager.SetFittingFormula(ai.Side, fittingFormula);

            // The channel count is read from memory 0, so the instrument must have at least one
            // memory.
            Target target = targetManager.GetTarget(
                ai.Side,
                false,
                ai.Memories[0].Channels.Count,
                ai.Definition.AudiologyInstrumentConfig.Style,
                ai.Definition.AudiologyInstrumentConfig.FitDepth,
                ai.Definition.AudiologyInstrumentConfig.ProductFamily,
                null,
                Transducer_Type.TT_NA,
                ai.Model.FrequencySetProvider,
                ai.Model.AcousticOptionWithVent,
                MemoryEnvironment.Default,
                "");
            // The wideband flag is set on the target after generation, from the instrument's
            // feature set.
            target.IsWidebandOCL = ai.Has(AudiologyFeature.WidebandOCL);

            return target;
        }

        private DateTime GetBirthdateOrDefault(IAudiologyInstrument ai)
        {
            DateTime birthDate = ai.Model.BirthDate;

            // DateTime.MinValue marks an unset birth date. The fallback is 70 years before the
            // current time, so the target is generated for a 70-year-old.
            if (birthDate == DateTime.MinValue)
            {
                // Default age of 70.
                birthDate = DateTime.Now.AddYears(-70);
            }

            return birthDate;
        }
    }
}
