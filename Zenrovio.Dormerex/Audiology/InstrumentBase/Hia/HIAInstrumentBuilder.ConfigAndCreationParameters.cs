/*
 * Builds the beep-tone and instrument-specific adjustment groups of an HIA instrument, prepares
 * its fitting MDA and loads parameter sets into its engineering instrument. Each Add… method
 * creates a fixed sequence of adjustments and registers them through
 * AddInstrumentAdjustmentToInstrument; the Roxo2 reminder and self-diagnosis-fail groups also link
 * a level adjustment to its frequency adjustment by name. The first two SetConfigAndMDA overloads
 * read or create a fitting MDA and pass it to the third, which sets the identity MDA, runs
 * ValidateFittingMda to bring an older MDA up to date, and only then hands the fitting MDA to the
 * instrument. The Load… methods query IAudiologyParametersData with the same configuration fields
 * plus the firmware configuration string and deserialize the returned parameter sets into the
 * engineering instrument.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Linq;
using System.IO;
using System.Xml.XPath;
using Zenrovio.Framework.IO;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Specification;
using Zenrovio.Dormerex.Engineering.Instrument;

#endregion
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public abstract partial class HIAInstrumentBuilder : ICachingInstrumentBuilder
    {
        #region Low Battery

        /// <summary>
        /// Adds the low-battery beep tone group in a fixed order: enabled, level, frequency, then
        /// alert. The level is the only one added with the extra true argument.
        /// </summary>
        private void AddLowBatteryWarningBeepToneAdjustments(HIAInstrument hiaInstrument)
        {
            AddInstrumentAdjustmentToInstrument(CreateLowBatteryBeepToneEnabledAdjustment(hiaInstrument),
                hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateLowBatteryBeepTonesLevel(hiaInstrument), hiaInstrument, true);
            AddInstrumentAdjustmentToInstrument(CreateLowBatteryBeepTonesFrequency(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateLowBatteryBeepToneAlert(hiaInstrument), hiaInstrument);
        }

        #endregion

        #region Power On

        /// <summary>
        /// Adds the power-on group: the power-on adjustment itself, then its beep tone enabled,
        /// frequency, level and alert adjustments. As in the other groups, only the level is passed
        /// the extra true argument.
        /// </summary>
        private void AddPowerOnAdjustments(HIAInstrument hiaInstrument)
        {
            AddInstrumentAdjustmentToInstrument(CreatePowerOnAdjustment(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreatePowerOnBeepToneEnabledAdjustment(hiaInstrument),
                hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreatePowerOnBeepToneFrequencyAdjustment(hiaInstrument),
                hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreatePowerOnBeepToneLevelAdjustment(hiaInstrument), hiaInstrument,
                true);
            AddInstrumentAdjustmentToInstrument(CreatePowerOnBeepToneAlert(hiaInstrument), hiaInstrument);
        }

        #endregion

        #region Power Off

        /// <summary>
        /// Adds the power-off beep tone enabled, frequency and level adjustments. This group has no
        /// alert adjustment.
        /// </summary>
        private void AddPowerOffAdjustments(HIAInstrument hiaInstrument)
        {
            AddInstrumentAdjustmentToInstrument(CreatePowerOffBeepTonesEnabled(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreatePowerOffBeepTonesFrequency(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreatePowerOffBeepTonesLevel(hiaInstrument), hiaInstrument);
        }

        #endregion

        #region Hydra Instrument Reminder Beep Adjustments

        /// <summary>
        /// Adds the reminder beep tone group. Unlike the groups above, these adjustments are
        /// created without reference to the instrument.
        /// </summary>
        private void AddRoxo2ReminderBeepToneAdjustments(HIAInstrument hiaInstrument)
        {
            AddInstrumentAdjustmentToInstrument(CreateReminderBeepToneEnabledAdjustment(), hiaInstrument);
            var frequencyAdjustment = CreateReminderBeepToneFrequencyAdjustment();
            AddInstrumentAdjustmentToInstrument(frequencyAdjustment, hiaInstrument);
            // The level adjustment is kept in a local so that it can be paired with the frequency
            // adjustment after both have been added.
            var adjustment = CreateReminderBeepToneLevelAdjustment();
            AddInstrumentAdjustmentToInstrument(adjustment, hiaInstrument, true);
            // Pairing happens only when both factories returned an adjustment. If either is null,
            // the level stays unpaired and no exception is raised.
            if (adjustment != null && frequencyAdjustment != null)
                adjustment.SetFrequencyAdjustmentPairedName(frequencyAdjustment.Name);

            AddInstrumentAdjustmentToInstrument(CreateReminderBeepToneAlert(), hiaInstrument);
        }

        #endregion

        #region Roxo2 Beep Tone Adjustments

        /// <summary>
        /// Adds the self-diagnosis-fail group, but only when the instrument already holds a
        /// SelfDiagEnable adjustment. That adjustment must therefore be added before
        /// AddRoxo2BeepToneAdjustments runs, or this group is skipped.
        /// </summary>
        private void AddRoxo2SelfDiagnosisFailBeepToneAdjustments(HIAInstrument hiaInstrument)
        {
            if (hiaInstrument.Adjustments["SelfDiagEnable"] != null)
            {
                AddInstrumentAdjustmentToInstrument(CreateSelfDiagFailBeepToneEnabled(), hiaInstrument);
                // Prefers a frequency adjustment shared by self-diagnosis-fail and reminder tones.
                // The fail-only frequency is created only when the factory for the shared one
                // returns null.
                HIABeepTonesFrequencyAdjustmentBase adjustment = CreateSelfDiagFailAndReminderBeepToneFrequency();

                if (adjustment == null)
                    adjustment = CreateSelfDiagFailBeepToneFrequencyAdjustment();

                AddInstrumentAdjustmentToInstrument(adjustment, hiaInstrument);
                HIASelfDiagFailBeepToneLevel frLevel = CreateSelfDiagFailBeepToneLevel();
                // The level is paired by name with whichever frequency adjustment was chosen
                // above, and this is done before the level is added to the instrument.
                frLevel.SetFrequencyAdjustmentPairedName(adjustment.Name);
                AddInstrumentAdjustmentToInstrument(frLevel, hiaInstrument, true);
                AddInstrumentAdjustmentToInstrument(CreateSelfDiagFailBeepToneAlert(), hiaInstrument);
            }
        }

        /// <summary>
        /// Adds the self-diagnosis-pass group under the same SelfDiagEnable precondition as the
        /// fail group. Its level is not paired with its frequency.
        /// </summary>
        private void AddRoxo2SelfDiagnosisPassBeepToneAdjustments(HIAInstrument hiaInstrument)
        {
            if (hiaInstrument.Adjustments["SelfDiagEnable"] != null)
            {
                AddInstrumentAdjustmentToInstrument(CreateSelfDiagPassBeepToneEnabled(), hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateSelfDiagPassBeepToneLevel(), hiaInstrument, true);
                AddInstrumentAdjustmentToInstrument(CreateSelfDiagPassBeepToneFrequency(), hiaInstrument);
                AddInstrumentAdjustmentToInstrument(CreateSelfDiagPassBeepToneAlert(), hiaInstrument);
            }
        }

        /// <summary>
        /// Adds the low-battery shutdown tone adjustments. Only the frequency factory takes the
        /// instrument.
        /// </summary>
        private void AddRoxo2LowBatteryShutdownBeepToneAdjustment(HIAInstrument hiaInstrument)
        {
            AddInstrumentAdjustmentToInstrument(CreateShutdownToneFrequency(hiaInstrument), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateShutdownToneLevel(), hiaInstrument, true);
            AddInstrumentAdjustmentToInstrument(CreateShutdownToneEnabled(), hiaInstrument);
        }

        /// <summary>
        /// Runs the four Roxo2 beep tone groups in order: reminder, self-diagnosis fail,
        /// self-diagnosis pass, then shutdown. The two self-diagnosis groups add nothing unless
        /// SelfDiagEnable is present.
        /// </summary>
        private void AddRoxo2BeepToneAdjustments(HIAInstrument hiaInstrument)
        {
            AddRoxo2ReminderBeepToneAdjustments(hiaInstrument);
            AddRoxo2SelfDiagnosisFailBeepToneAdjustments(hiaInstrument);
            AddRoxo2SelfDiagnosisPassBeepToneAdjustments(hiaInstrument);
            AddRoxo2LowBatteryShutdownBeepToneAdjustment(hiaInstrument);
        }

        #endregion

        #region Hydra Instrument specific Adjustments

        /// <summary>
        /// Adds the voice language and reminder date interval adjustments, then all Roxo2 beep tone
        /// groups.
        /// </summary>
        private void AddRoxo2SpecificAdjustments(AudiologyInstrumentConfig audiologyInstrumentConfig,
            HIAInstrument hiaInstrument)
        {
            AddInstrumentAdjustmentToInstrument(CreateVoiceLanguageAdjustment(), hiaInstrument);
            AddInstrumentAdjustmentToInstrument(CreateReminderDateIntervalAdjustment(), hiaInstrument);
            AddRoxo2BeepToneAdjustments(hiaInstrument);
        }

        #endregion Hydra Instrument specific Adjustments

        #region IMDA class specific Creation Functions
        // ReSharper disable once InconsistentNaming
        private static void SetConfigAndMDA(IAudiologyInstrument audInst, IAudiologyIdentityMda identity,
            AudiologyInstrumentConfig config, EngineeringInstrument innerInstrument)
        {
            // This overload needs the engineering instrument because it reads the stored MDA from
            // firmware memory. A null argument throws at once.
            if (innerInstrument == null)
                throw new NullReferenceException(
                    "innerInstrument parameter can not be null! There are additional overloads of this function.");

            IFirmwareData fwData = innerInstrument.FirmwareData;
            // Looks for the RAM user area B block first and falls back to the EEPROM block. If
            // neither can be found, an AudiologyException is thrown.
            IMemoryBlockData userMDABlock = fwData.MemoryBlockCollection.CreateOrFind(MemoryTypeID.MDA_UserArea_B);

            if (userMDABlock == null)
            {
                userMDABlock = fwData.MemoryBlockCollection.CreateOrFind(MemoryTypeID.MDA_UserArea_B_EEPROM);
                if (userMDABlock == null)
                    throw new AudiologyException(
                        "Unable to locate either the RAM or EEPROM version of the MDA_UserArea_B memory region.");
            }

            // The memory block is used as a byte buffer. The whole block is read so that its
            // contents can be tested.
            var buffer = (IByteBuffer)userMDABlock;
            byte[] contents = buffer.Read(0, buffer.Length);
            bool mdaHasData = false;
            // The block counts as holding an MDA when any byte is non-zero. An all-zero block
            // leads to a newly created MDA of a version chosen below. A block with data is always
            // parsed with CreateFromBuffer, whatever the product family.
            for (int i = 0; i < buffer.Length; i++)
            {
                if (contents[i] != 0)
                {
                    mdaHasData = true;
                    break;
                }
            }

            IFittingMda fittingMda = null;
            bool needsMdaV2 = false;
            // These families take the V2-or-newer path even when their ProductFamilyGroup is not
            // Hydra. Every other family keeps needsMdaV2 false.
            switch (config.ProductFamily)
            {
                case ProductFamily.Tesla:
                case ProductFamily.TeslaTws:
                case ProductFamily.TeslaRitePlus:

                case ProductFamily.Topaz9Rite:
                case ProductFamily.TopazRite:
                case ProductFamily.TopazRitePlus:
                case ProductFamily.Topaz9:

                case ProductFamily.TESLASpringWave:
                case ProductFamily.TESLASpringWaveTws:
                case ProductFamily.TESLASpringWaveRitePlus:
                    needsMdaV2 = true;
                    break;
            }

            if (config.ProductFamilyGroup == ProductFamilyGroup.Hydra || needsMdaV2)
            {
                // For Koala-or-newer families, an empty block gets a new V6 MDA. It gets V5
                // instead only when the DisableMDAv16Support app setting is present and true; a
                // missing setting counts as false.
                if (config.ProductFamily.IsKoalaOrNewerProductFamily())
                {
                    var disablemdav16 = SDKAppSettings.GetAppSettingBool("DisableMDAv16Support");
                    if (disablemdav16.HasValue && disablemdav16.Value)
                        fittingMda = mdaHasData
                                         ? FittingMdaBase.CreateFromBuffer(buffer)
                                         : FittingMdaBase.CreateNewV5();
                    else
                        fittingMda = mdaHasData
                                         ? FittingMdaBase.CreateFromBuffer(buffer)
                                         : FittingMdaBase.CreateNewV6();
                }
                else
                {
                    // Older families on this path get a V2 MDA built over the buffer. The
                    // Koala-or-newer branch above creates V5 or V6 without the buffer.
                    fittingMda = mdaHasData
                                     ? FittingMdaBase.CreateFromBuffer(buffer)
                                     : FittingMdaBase.CreateNewV2(buffer);
                }
            }
            else
            {
                // Families that are neither Hydra-group nor listed above get a V1 MDA, created
                // over the buffer when the block is empty.
                fittingMda = mdaHasData ? FittingMdaBase.CreateFromBuffer(buffer) : FittingMdaBase.CreateNewV1(buffer);
            }

            SetConfigAndMDA(audInst, identity, config, fittingMda);
        }

        /// <summary>
        /// Creates a fresh fitting MDA without reading memory. Here the Koala-or-newer check comes
        /// first and applies whatever the product family group is. Otherwise V2 is chosen for the
        /// Hydra group, Hydra families or Jaguar families, and V1 for everything else.
        /// </summary>
        private static void SetConfigAndMDA(IAudiologyInstrument audInst, IAudiologyIdentityMda identity,
            AudiologyInstrumentConfig config)
        {
            IFittingMda fittingMda = null;
            bool needsMdaV2 = config.ProductFamily.IsHydraProductFamily() ||
                              config.ProductFamily.IsJaguarProductFamily();
            if (config.ProductFamily.IsKoalaOrNewerProductFamily())
            {
                // V6 is the default; it is replaced by V5 only when DisableMDAv16Support is set to
                // true.
                fittingMda = FittingMdaBase.CreateNewV6();
                var disablemdav16 = SDKAppSettings.GetAppSettingBool("DisableMDAv16Support");
                if (disablemdav16.HasValue && disablemdav16.Value)
                    fittingMda = FittingMdaBase.CreateNewV5();
            }
            else
            {
                if (config.ProductFamilyGroup == ProductFamilyGroup.Hydra || needsMdaV2)
                    fittingMda = FittingMdaBase.CreateNewV2();
                else
                    fittingMda = FittingMdaBase.CreateNewV1();
            }

            SetConfigAndMDA(audInst, identity, config, fittingMda);
        }

        /// <summary>
        /// The final step shared by both other overloads. A null MDA throws, and audInst must be an
        /// HIAInstrument or the cast fails. The identity MDA is set first, and validation runs
        /// before OnSetFittingMDA so that the instrument receives the upgraded MDA.
        /// </summary>
        private static void SetConfigAndMDA(IAudiologyInstrument audInst, IAudiologyIdentityMda identity,
            AudiologyInstrumentConfig config, IFittingMda fittingMda)
        {
            if (fittingMda == null)
                throw new NullReferenceException(
                    "fittingMda can not be null! There are additional overloads of this function.");

            var hiaAudInst = (HIAInstrument) audInst;

            hiaAudInst.OnSetIdentityMDA(identity);

            ValidateFittingMda(config, fittingMda);

            hiaAudInst.OnSetFittingMDA(fittingMda);
        }

        /// <summary>
        /// Upgrades an MDA in place. Any MDA that does not implement IFittingMdaV1 is returned
        /// untouched. Each upgrade step is followed by a call that marks it as synced, so the
        /// telephone and music-genre steps change values only while their flags say they are out of
        /// sync.
        /// </summary>
        private static void ValidateFittingMda(AudiologyInstrumentConfig config, IFittingMda fittingMda)
        {
            // Upgrade mda ?
            var mda = fittingMda as IFittingMdaV1;
            if (mda == null)
                return;

            // calculate the Tatra offset for telephone volume control
            if (config.Firmware != Firmware.eVocOtter424 && !config.ProductFamily.IsTopazOneProductFamily() &&
                (!mda.IsTelephoneBeepToneLevelSyncedUp && !(mda is IFittingMdaV6)))
            {
                // The taper is looked up by a key built from the product type, for example
                // TelephoneBeepTonesLevel followed by the ProductType name.
                string productTypeKey = config.ProductType.ToString();
                var ambLevelTaper =
                    new HIATaperLookup().GetAdjustmentTaper(string.Format("TelephoneBeepTonesLevel{0}",
                        productTypeKey));

                int currentAmbLevelPosition = mda.PreEvanstonTatraTelephoneBeepTonesLevelPosition;

                // Clamps the stored position into the taper's index range. For example, with a
                // taper of 10 entries, position 12 becomes 9 and position -1 becomes 0.
                if (currentAmbLevelPosition >= ambLevelTaper.Count)
                    currentAmbLevelPosition = ambLevelTaper.Count - 1;
                else if (currentAmbLevelPosition < 0)
                    currentAmbLevelPosition = 0;

                var currAmbLevel = (int)ambLevelTaper[currentAmbLevelPosition];
                // Integer division truncates toward zero. A taper value of 70 gives (70-60)/5 = 2,
                // and a value of 57 gives -3/5 = 0.
                var tatraOffset = (currAmbLevel - 60) / 5;
                mda.TatraTelephoneBeepTonesLevelOffsetFrom60dB = tatraOffset;
            }

            // Update template to properly sync up the beep tone level adj. which plays for both aids
            mda.TelephoneBeepToneLevelSyncedUp();

            // IS this a Topaz-16 based instrument ?
            if (config.ProductFamily.IsTopazBased16Instrument() && mda.IsMusicGenreMemoryEnvOutOfSynch)
            {
                // Each of the four memory slots, 0 to 3, is checked on its own. Any slot holding a
                // music-genre environment is rewritten to MusicGenreMinimumCationFormulaApplied,
                // and the other slots are left alone.
                if (CommonAdjustmentFunctions.IsMusicGenreMemoryEnvironment(mda.GetMemoryEnvironment(0)))
                    mda.SetMemoryEnvironment(0, MemoryEnvironment.MusicGenreMinimumCationFormulaApplied);

                if (CommonAdjustmentFunctions.IsMusicGenreMemoryEnvironment(mda.GetMemoryEnvironment(1)))
                    mda.SetMemoryEnvironment(1, MemoryEnvironment.MusicGenreMinimumCationFormulaApplied);

                if (CommonAdjustmentFunctions.IsMusicGenreMemoryEnvironment(mda.GetMemoryEnvironment(2)))
                    mda.SetMemoryEnvironment(2, MemoryEnvironment.MusicGenreMinimumCationFormulaApplied);

                if (CommonAdjustmentFunctions.IsMusicGenreMemoryEnvironment(mda.GetMemoryEnvironment(3)))
                    mda.SetMemoryEnvironment(3, MemoryEnvironment.MusicGenreMinimumCationFormulaApplied);
            }

            // Update template to properly sync up the MusicGenre bit.
            mda.MusicGenreMemoryEnvSynchedUp();

            // This step applies only to V6 MDAs on Tesla-based wireless families. Its synced flag
            // is set only inside this branch.
            if (config.ProductFamily.IsTeslaBasedWirelessProductFamily() && mda is IFittingMdaV6)
            {
                IFittingMdaV6 v6Mda = mda as IFittingMdaV6;
                if (v6Mda.IsReceiveSignalMemoryEnvOutOfSync)
                {
                    // For each of the four memory slots, an environment whose receive stream
                    // offset is not supported is replaced. It becomes ReceiveSignalWindy when it
                    // receives from a non-acoustic source, and ReceiveSignalVAD otherwise.
                    for (int i = 0; i < 4; i++)
                    {
                        var memEnv = v6Mda.GetMemoryEnvironment(i);
                        if (memEnv.IsNonSupportedReceiveStreamOffsetEnvironment())
                        {
                            MemoryEnvironment correctedMemEnv = MemoryEnvironment.ReceiveSignalVAD;
                            if (memEnv.IsReceiveStreamFromNonAcousticEnvironment())
                                correctedMemEnv = MemoryEnvironment.ReceiveSignalWindy;
                            v6Mda.SetMemoryEnvironment(i, correctedMemEnv);
                        }
                    }
                }

                v6Mda.ReceiveSignalMemoryEnvSyncedUp();
            }
        }

        #endregion

        /// <summary>
        /// Reads and writes a static field, so the value is shared by every builder in the process.
        /// </summary>
        public static bool SkipLoadingCreationParametersDuringInstrumentCreation
        {
            get { return m_skipLoadCreationParametersForUnitTests; }
            set { m_skipLoadCreationParametersForUnitTests = value; }
        }

        /// <summary>
        /// Trims the instrument's memories to the count allowed by its circuit features. Features
        /// are checked in order One, Two, Three, Four, and the first match wins. FourMemory allows
        /// five when the instrument has both RecommendedFittingModeAMT and Wireless. With none of
        /// these features the limit stays int.MaxValue and nothing is removed.
        /// </summary>
        public static void RemoveExtraMemoriesFromManufacturingMode(HIAInstrument hiaInstrument)
        {
            int MaxNumMemories = int.MaxValue;
            if (hiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.OneMemory))
            {
                MaxNumMemories = 1;
            }
            else if (hiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.TwoMemory))
            {
                MaxNumMemories = 2;
            }
            else if (hiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.ThreeMemory))
            {
                MaxNumMemories = 3;
            }
            else if (hiaInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.FourMemory))
            {
                MaxNumMemories = 4;
                if (hiaInstrument.Has(AudiologyFeature.RecommendedFittingModeAMT) &&
                    hiaInstrument.Has(AudiologyFeature.Wireless))
                    MaxNumMemories = 5;
            }

            // Removes from the end backwards so that the remaining indices stay valid. For
            // example, 6 memories with a limit of 4 removes index 5, then index 4.
            for (int memIndex = hiaInstrument.Memories.Count - 1; memIndex >= MaxNumMemories; memIndex--)
            {
                hiaInstrument.Memories.RemoveAt(memIndex);
            }
        }

        /// <summary>
        /// Fetches the DFOG creation parameter sets for this configuration and deserializes only
        /// the first set whose text contains CalDirFullOnGain. Later sets are ignored, and if no
        /// set matches, nothing is loaded.
        /// </summary>
        public static void LoadDFOGParameters(EngineeringInstrument engineeringInstrument,
            AudiologyInstrumentConfig config)
        {
            var dataFactory = new AudiologyDataFactory();
            var paramData = dataFactory.Create(typeof (IAudiologyParametersData).Name) as IAudiologyParametersData;

            string fwConfigString = engineeringInstrument.GetFWConfigString();
            var paramSets = paramData.GetDFOGCreationParameters(
                config.ProductFamilyID,
                config.StyleID,
                config.Matrix.Output,
                config.Matrix.Gain,
                config.Matrix.Slope,
                config.DesignGroupID,
                config.CircuitFeaturePackageID,
                fwConfigString);
            
            foreach (string paramSet in paramSets)
            {
                if (paramSet.Contains("CalDirFullOnGain"))
                {
                    engineeringInstrument.DeserializeParameters(paramSet.ToString());
                    return;
                }
            }
        }

        /// <summary>
        /// A plain substring test on the serialized parameter set.
        /// </summary>
        private static bool IsFullOnGainParamSet(string paramSet)
        {
            if (paramSet.Contains("RAM_DirFullOnGain"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads the creation parameter sets for the configuration into the engineering instrument,
        /// first loading public branding when ShouldLoadPublicBrandingWithCreationParameters
        /// returns true. If the query returns null, nothing is deserialized.
        /// </summary>
        public static void LoadCreationParameters(EngineeringInstrument engineeringInstrument,
            AudiologyInstrumentConfig config)
        {
            if (ShouldLoadPublicBrandingWithCreationParameters(config))
            {
                LoadPublicBrandingParameters(engineeringInstrument, config);
            }

            var dataFactory = new AudiologyDataFactory();
            var paramData = dataFactory.Create(typeof (IAudiologyParametersData).Name) as IAudiologyParametersData;

            string fwConfigString = engineeringInstrument.GetFWConfigString();
            var paramSets = paramData.GetCreationParameters(
                config.ProductFamilyID,
                config.StyleID,
                config.Matrix.Output,
                config.Matrix.Gain,
                config.Matrix.Slope,
                config.DesignGroupID,
                config.CircuitFeaturePackageID,
                fwConfigString);

            if (paramSets != null)
            {
                // Memory block change events are held back while the sets are applied. The finally
                // block resumes them even if the loop exits by an exception.
                engineeringInstrument.SuspendMemoryBlockDataChangedEvent();
                try
                {
                    foreach (string paramSet in paramSets)
                    {
                        // Each set is deserialized in its own try block, so a set that fails is
                        // logged at debug level and skipped, and the remaining sets are still
                        // applied.
                        try
                        {
                            if (IsFullOnGainParamSet(paramSet))
                            {
                                // Full-on-gain sets are applied only when the firmware definition
                                // version is at least FWDefVersion12010500. On older firmware they
                                // are skipped without logging.
                                if (engineeringInstrument.FirmwareData.FirmwareConfig.CompareFWDefVersion(
                                    FWDefVersionConst.FWDefVersion12010500) >= 0)
                                {
                                    engineeringInstrument.DeserializeParameters(paramSet);
                                }
                            }
                            else
                            {
                                engineeringInstrument.DeserializeParameters(paramSet);
                            }
                        }
                        catch (Exception)
                        {
                            m_log.Debug("Failed to deserialize parameter set: " + paramSet);
                        }
                    }
                }
                finally
                {
                    engineeringInstrument.ResumeMemoryBlockDataChangedEvent();
                }
            }
        }

        /// <summary>
        /// This method figures out what branding parameter sets exist for the given instrument's
        /// configuration and loads the parameter sets into the given instrument
        /// </summary>
        /// <param name="instrument">An instance of <see cref="HIAInstrument"/> for which the branding
        /// parameter sets will be loaded</param>
        public static void LoadBrandingParameters(HIAInstrument instrument, bool loadOnlyPublic = false)
        {
            // Uses the instrument's own engineering instrument and configuration, so unlike
            // LoadCreationParameters it needs a built HIAInstrument.
            EngineeringInstrument engineeringInstrument = instrument.EngineeringInstrument;

            AudiologyInstrumentConfig config = instrument.Definition.AudiologyInstrumentConfig;

            var dataFactory = new AudiologyDataFactory();
            var paramData = dataFactory.Create(typeof (IAudiologyParametersData).Name) as IAudiologyParametersData;
            
            string fwConfigString = engineeringInstrument.GetFWConfigString();
            var paramSets = paramData.GetBrandingParameters(
                config.ProductFamilyID,
                config.StyleID,
                config.Matrix.Output,
                config.Matrix.Gain,
                config.Matrix.Slope,
                config.DesignGroupID,
                config.CircuitFeaturePackageID,
                fwConfigString);

            foreach (string paramSet in paramSets)
            {
                // The callback decides, for each memory type in the set, whether its values are
                // deserialized. Without loadOnlyPublic every memory type is accepted.
                engineeringInstrument.DeserializeParameters(paramSet, false, memType =>
                    {
                        if (loadOnlyPublic)
                        {
                            // When the firmware data is a FirmwareDefinition, a memory type is
                            // accepted only if that block exists. Otherwise the firmware
                            // specification is searched for the block, limited to the key derived
                            // from the configured parameter definition file.
                            if (engineeringInstrument.FirmwareData is FirmwareDefinition)
                                return engineeringInstrument.FirmwareData.MemoryBlockExists(memType);

                            return engineeringInstrument.FirmwareData.FirmwareSpecification.FindMemoryBlock(memType,
                                new List<string> {
                                    FirmwareSpecification.FileNameToUseForKey(engineeringInstrument.FirmwareData.FirmwareConfig.FirmwareConfigFileEntry.ParameterDefinitionFile)
                                }) != null;
                        }
                        else
                        {
                            return true;
                        }
                    });
            }

            // Copies the acoustic plumbing item id into the engineering model only when both the
            // acoustic option with vent and its plumbing item are set.
            if (instrument.Model.AcousticOptionWithVent != null &&
                instrument.Model.AcousticOptionWithVent.AcousticPlumbingItem != null)
            {
                engineeringInstrument.Model.ModelData.SetAcousticPlumbingItem(
                    instrument.Model.AcousticOptionWithVent.AcousticPlumbingItem.Id);
            }

            // DTMF and environment detection parameters are refreshed only on a full branding
            // load, not on a public-only one.
            if (!loadOnlyPublic)
            {
                CommonAdjustmentFunctions.UpdateDTMFParameters(instrument);
                CommonAdjustmentFunctions.UpdateEnvironmentDetectionParameters(instrument);
            }
        }

        /// <summary>
        /// Applies the same branding sets with the same public-only filter as
        /// LoadBrandingParameters with loadOnlyPublic set. It works from the engineering instrument
        /// and configuration alone, so it does no plumbing, DTMF or environment detection update.
        /// </summary>
        private static void LoadPublicBrandingParameters(EngineeringInstrument engineeringInstrument, AudiologyInstrumentConfig config)
        {
            var dataFactory = new AudiologyDataFactory();
            var paramData = dataFactory.Create(typeof(IAudiologyParametersData).Name) as IAudiologyParametersData;

            string fwConfigString = engineeringInstrument.GetFWConfigString();
            var paramSets = paramData.GetBrandingParameters(
                config.ProductFamilyID,
                config.StyleID,
                config.Matrix.Output,
                config.Matrix.Gain,
                config.Matrix.Slope,
                config.DesignGroupID,
                config.CircuitFeaturePackageID,
                fwConfigString);

            foreach (string paramSet in paramSets)
            {
                engineeringInstrument.DeserializeParameters(paramSet, false, memType =>
                {
                    if (engineeringInstrument.FirmwareData is FirmwareDefinition)
                        return engineeringInstrument.FirmwareData.MemoryBlockExists(memType);

                    return engineeringInstrument.FirmwareData.FirmwareSpecification.FindMemoryBlock(memType,
                        new List<string>
                        {
                            FirmwareSpecification.FileNameToUseForKey(engineeringInstrument.FirmwareData.FirmwareConfig.FirmwareConfigFileEntry.ParameterDefinitionFile)
                        }) != null;
                });
            }
        }
    }
}
