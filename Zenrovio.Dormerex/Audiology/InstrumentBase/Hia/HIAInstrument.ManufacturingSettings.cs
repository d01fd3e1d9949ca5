using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Framework.IO;
using Zenrovio.Framework.Logging;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    public abstract partial class HIAInstrument : AudiologyInstrumentBase
    {
        public override IByteBuffer GetByteBufferForMda(AudiologyIdentityMdaType mdaType)
        {
            IMemoryBlockData byteBuffer;
            switch (mdaType)
            {
                case AudiologyIdentityMdaType.ReadWrite:
                    byteBuffer = m_engineeringInstrument.FirmwareData.MemoryBlockCollection.CreateOrFind(MemoryTypeID.MemoryBlock_MDA1);
                    break;
                case AudiologyIdentityMdaType.ReadOnly:
                    byteBuffer = m_engineeringInstrument.FirmwareData.MemoryBlockCollection.CreateOrFind(MemoryTypeID.MemoryBlock_MDA2);
                    break;
                default:
                    throw new ArgumentException("Invalid MDA type specified", "mdaType");
            }
            return byteBuffer;
        }

        public override YesNoUnknown IsInstrumentCalibrated(CalibrationType calibrationType)
        {
            var instrumentCalibration = new HIACommonInstrumentCalibration(m_engineeringInstrument);
            return instrumentCalibration.DoesInstrumentHaveCalibrations((calibrationType)).ToYesNoUnknown();
        }

        /// <summary>
        /// Reads the Instrument to see if the current instrument configuration is compensated
        /// </summary>
        /// <returns></returns>
        public override YesNoUnknown IsCompensated()
        {
            // An instrument without NFM support throws rather than answering, so callers must
            // check the feature first.
            if (!Definition.SupportsAudiologyFeature(AudiologyFeature.NFM)) throw new AudiologyException("Compensation Not Supported.");

            if (Definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.EarProtection) return YesNoUnknown.NoAnswer;

            var hasFeatureExportMemoryBlock = m_engineeringInstrument.FirmwareData.GetMemoryTypes().Contains(MemoryTypeID.MemoryBlock_FeatureExport);
            if (!hasFeatureExportMemoryBlock) return YesNoUnknown.No;

            double compensationSupported = 0;
            // The preview identifier is read first; the final one is read only when preview gives
            // 0. Any value other than 0 or 1 counts as NoAnswer, not No.
            foreach (var identifier in new ParamIdentifier[] {ParamIdentifier.COSSensorAdjPreview, ParamIdentifier.COSSensorAdjFinal})
            {
                compensationSupported = m_engineeringInstrument.GetInstrumentParameter(MemoryTypeID.MemoryBlock_FeatureExport, identifier, 0);
                if (compensationSupported != 0) // this check is here in case the NFM rule applies
                {
                    break;
                }
            }

            // Both readings at 0 give No, as an absent feature export block does.
            if (compensationSupported == 0) return YesNoUnknown.No;
            if (compensationSupported != 1) return YesNoUnknown.NoAnswer;

            return YesNoUnknown.Yes;
        }

        #region GestureTouchControlMemoryLoading

        /// <summary>
        /// This is a function that uses the core memories to set the Touch to the sweep Volume. This is proper for manufacturing.
        /// </summary>
        private void SetCapSwitchToSweepVolumeTouchMemory()
        {
            if (Definition.SupportsCircuitFeature(CircuitFeatures.AudioGestureCapacitiveSwitch))
            {
                Adjustments["GestureShortPress"].Position = 1;
                Adjustments["GestureCapacativeSweep"].Position = 2;
            }
        }

        #endregion GestureTouchControlMemoryLoading

        /// <summary>
        /// This function sets the instrument to the proper Manufacturing Settings.
        /// 1) Set the memory mode as necessary.
        /// 2) Set the environment rules and gains to the 'Museum Mode' settings.
        /// 3) Load the Branding parameters as necessary - shields this from the end-users.
        /// Serialize the instrument adjustments and memory as well - ready to go out to the logging system
        /// </summary>
        public override void SetToMfgSettings()
        {
            SetCapSwitchToSweepVolumeTouchMemory();

            // The capacitive switch positions above are written before the private access check,
            // so they stay changed even when this method throws.
            if (!m_bPrivateFirmwareAccessEnabled)
            {
                throw new AudiologyException(
                    "Since manufacturing settings may contain private parameter data, you must first enable private parameter access.");
            }
            
            // Let's seed our memories to active
            foreach (IMemory memory in Memories.Where(m => m.MemoryIndex > 1))
            {
                if (memory.GetEnvironmentList().Where(e => e.MemoryEnvironment == MemoryEnvironment.Audio)
                        .Any())
                {
                    memory.MemoryEnvironment = MemoryEnvironment.Audio;
                }
            }

            // Load the branding parameters as necessary...depending on product ID
            HIAInstrumentBuilder.LoadBrandingParameters(this, false);


            SetManufacturingParameterSetVersion();

            // MDA 1 (ReadWrite)
            IdentityMDA.AccessMode = AudiologyIdentityMdaAccessMode.ReadWrite;
            var iam1 = (IAudiologyIdentityMdaV1)IdentityMDA;
            if (iam1.IsMinimumVersion(1, 3))
                iam1.AidState = AidStateEnum.ManufacturingMode;

            IdentityMDA.AccessMode = AudiologyIdentityMdaAccessMode.ReadOnly;

            // This snapshot must be taken after the branding, parameter set version and MDA
            // changes above and before syncing, so the comparison isolates changes made by the
            // sync alone.
            var preSyncParamSet = Serialize();

            // For manufacturing needs to be serialized BEFORE sync'ing adjustments.
            SyncAdjustmentsWithUntrustedParameters();

            var postSyncParamSet = Serialize();

            // The two parameter sets are compared as whole strings first, so the costlier XML diff
            // only runs when something changed. A change in text alone, such as an attribute that
            // is not a parameter value, can still yield an empty diff.
            if (string.Compare(preSyncParamSet, postSyncParamSet, StringComparison.InvariantCulture) != 0)
            {
                // Log parameter set error that we want to go out to TAS for this and give engineers the warning message.
                StringBuilder message = new StringBuilder();

                try
                {
                    // Obtain the parameter sets
                    var doc1 = new XDocument();
                    var doc2 = new XDocument();

                    doc1 = XDocument.Parse(preSyncParamSet);
                    doc2 = XDocument.Parse(postSyncParamSet);
                    
                    // The diff skips CueIndicatorSpeechLevel, so a change only to that parameter
                    // leaves the message empty and nothing is logged.
                    var paramDiff = GetParameterDifferences(preSyncParamSet, postSyncParamSet);

                    // Sometimes the sync fires envs/features etc, but sets them on 
                    // current params and won't change parameters so ignore those.
                    if (paramDiff != "<EngineeringInstrumentDiff />")
                    {
                        message.AppendLine("Manufacturing settings have been compromised by synchronizing adjustments! The before and after parameter sets have been logged. These are the differences:");
                        message.AppendLine(paramDiff);
                    }

                }
                catch (XmlException)
                {
                    // We failed parsing because it was not well formed XML.
                }

                // Only log when there is something to log.
                if (!string.IsNullOrEmpty(message.ToString()))
                {
                    m_log.Debug(message);
                    m_log.Debug("Parameters before synchronizing: " + preSyncParamSet);
                    m_log.Debug("Parameters after synchronizing: " + postSyncParamSet);

                    if (!_mfgSettingsMessageHasBeenShown)
                    {
                        _mfgSettingsMessageHasBeenShown = true;
                    }
                }
            }

            // ear protection handles this upon creation of the product so there is nothing special to do here for now..
            if (!IsEarProtection())
                SetEnvironmentRulesAndGainsForManufacturing();
        }

        private string GetParameterDifferences(string before, string after)
        {
            XDocument docBefore = XDocument.Parse(before);
            XDocument docAfter = XDocument.Parse(after);

            // Each memory in the "before" document must carry both a Type and a
            // SerializationParameterFormat attribute; a missing one makes .Value throw a
            // NullReferenceException, which the XmlException handler in SetToMfgSettings does not
            // catch.
            var memAndMem =
                from mem1 in docBefore.Descendants("Memory")
                let memType = mem1.Attribute("Type").Value
                let serializationType = mem1.Attribute("SerializationParameterFormat").Value
                select new { mem1, memType, serializationType };

            // Memories are paired by Type plus SerializationParameterFormat, and parameters within
            // a pair by ID plus Channel. A memory or parameter present on only one side produces
            // no entry, so additions and removals never show up, only changed values.
            var paramDiffs =
                (from a in memAndMem
                 join mem2 in docAfter.Descendants("Memory")
                     on new { memType = a.memType, serializationType = a.serializationType }
                     equals new { memType = mem2.Attribute("Type").Value, serializationType = mem2.Attribute("SerializationParameterFormat").Value }
                 select new XElement("Memory",
                     new XAttribute("Type", a.memType),
                     new XAttribute("SerializationParameterFormat", a.serializationType),
                     
                     from param1 in a.mem1.Elements("Parameter")
                     let id = param1.Attribute("ID").Value
                     let channel = param1.Attribute("Channel").Value
                     
                     join param2 in mem2.Elements("Parameter")
                        on new { id = id, channel = channel }
                        equals new { id = param2.Attribute("ID").Value, channel = param2.Attribute("Channel").Value } into paramPairs
                     let pairs = paramPairs.Select(pair => new { param1, pair })
                     let diffs = pairs.Select(
                         diff => new
                                    {
                                        id = diff.param1.Attribute("ID").Value,
                                        channel = diff.param1.Attribute("Channel").Value,
                                        value1 = diff.param1.Attribute("Value").Value,
                                        value2 = diff.pair.Attribute("Value").Value
                                    })
                             .Where(d => d.value1 != d.value2 && d.id != "CueIndicatorSpeechLevel")
                             .Select(
                                 d => new XElement("Parameter",
                                    new XAttribute("ID", d.id),
                                    new XAttribute("Channel", d.channel),
                                    new XAttribute("OldValue", d.value1),
                                    new XAttribute("NewValue", d.value2)))
                     select diffs)
                 ).ToList();

            // When nothing differs, the result serializes as "<EngineeringInstrumentDiff />", and
            // SetToMfgSettings compares against exactly that text to decide whether to log.
            XDocument paramsDiff = new XDocument();
            paramsDiff.Add(new XElement("EngineeringInstrumentDiff", paramDiffs));
            
            // Get rid of the memories with no children.
            paramsDiff.Descendants("Memory").Where(x => !x.HasElements).Remove();

            return paramsDiff.ToString();
        }

        /// <summary>
        /// Sets the manufacturing setting parameter set version
        /// on the audiology instrument (memory block 40, param 3, channel 10 before Florence firmware)
        /// </summary>
        internal void SetManufacturingParameterSetVersion()
        {
            var dataFactory = new AudiologyDataFactory();
            var paramsData = dataFactory.Create("IAudiologyParametersData") as IAudiologyParametersData;
            if (paramsData != null)
            {
                var version = paramsData.GetManufacturingParameterSetVersion(Definition.AudiologyInstrumentConfig);
                // Florence or newer firmware keeps the version in ParameterSetVersion on channel
                // 0; older firmware keeps it in BrandingPrivate_Param on channel 10. A version of
                // 0 or less, or a parameter that does not exist, leaves the instrument unchanged
                // without logging.
                if (HIAInstrumentBuilder.IsFlorenceFirmwareVersionOrHigher(this))
                {
                    if (version > 0)
                    {
                        if (m_engineeringInstrument.FirmwareData.ParamExists(MemoryTypeID.MemoryBlock_PrivateFirmware, ParamIdentifier.ParameterSetVersion, 0))
                        {
                            SetParamValue(MemoryTypeID.MemoryBlock_PrivateFirmware, ParamIdentifier.ParameterSetVersion, 0, version, false);
                        }
                    }
                }
                else
                {
                    if (version > 0)
                    {
                        if (m_engineeringInstrument.FirmwareData.ParamExists(MemoryTypeID.MemoryBlock_PrivateFirmware,
                                                                             ParamIdentifier.BrandingPrivate_Param,
                                                                             10))
                        {
                            SetParamValue(MemoryTypeID.MemoryBlock_PrivateFirmware,
                                          ParamIdentifier.BrandingPrivate_Param, 10, version, false);
                        }
                    }
                }
            }
            else
            {
                // Only a missing data layer is logged; a version that is not positive is skipped
                // without a message.
                m_log.Error("Unable to access the data access layer to get the parameterset version for ManufacturingParamSetVersion: ParameterSetVersion Ch 10.");
            }
        }

        /// <summary>
        /// This function returns if the product family selected is earflex or ear hugger.
        /// </summary>
        /// <returns></returns>
        private bool IsEarProtection()
        {
            return Definition.AudiologyInstrumentConfig.ProductFamilyID == (int)ProductFamily.EarFlex1 ||
                   Definition.AudiologyInstrumentConfig.ProductFamilyID == (int)ProductFamily.EarFlex2 ||
                   Definition.AudiologyInstrumentConfig.ProductFamilyID == (int)ProductFamily.EarHuggerGen1 ||
                   Definition.AudiologyInstrumentConfig.ProductFamilyID == (int)ProductFamily.EarHuggerGen2;
        }

        /// <summary>
        /// This function sets the instrument to the proper Ship Settings by loading the ship setting parameters.
        /// </summary>
        public override void SetToShipSettings()
        {
            if (!m_bPrivateFirmwareAccessEnabled)
            {
                throw new AudiologyException(
                    "Since ship settings may contain private parameter data, you must first enable private parameter access.");
            }

            HIAInstrumentBuilder.LoadShipSettingParameters(m_engineeringInstrument, Definition.AudiologyInstrumentConfig);
        }



        /// <summary>
        /// PrivateParameters Access gets or sets the enabled private parameters. The first time it is set,
        /// the private parameters are enabled in the engineering instrument.
        /// </summary>
        public override bool PrivateFirmwareAccessEnabled
        {
            get { return m_bPrivateFirmwareAccessEnabled; }
            set
            {
                // Setting this to false still triggers the one-time enabling of private parameters
                // if it has not run yet. Later sets only flip the flag.
                m_bPrivateFirmwareAccessEnabled = value;
                if (!_privateFirmwareLoaded)
                {
                    _privateFirmwareLoaded = true;
                    // Enable the Private Parameters in the Engineering Instrument
                    EngineeringInstrumentBuilder.EnablePrivateParameters(m_engineeringInstrument);
                }
            }
        }

        public override FirmwareInfo[] GetAvailableFirmwarePrograms()
        {

            IEnumerable<Engineering.FirmwareVersionInfo> fwVersions =
                EngineeringInstrument.GetFirmwareVersions(
                    ((EngineeringInstrumentConfigManufacturableAcousticModel)
                        m_engineeringInstrument.EngineeringInstrumentConfig).EngineeringInstrumentId);

            return fwVersions.Select(version => (FirmwareInfo)version).ToArray();
        }

        /// <summary>
        /// Copies testmode parameters to parameter cache then calls ToModelView() to push parameter values back into the audiology UI
        /// including core adjustments in the UI like gain. Because this occurs after reading firmware (uploading parameters from the instrument) the UI won't
        /// be aware of the values that were written during SetTestMode, so they are in effect "cache overwrites" from an "Audiology UI" point of view.
        /// </summary>
        [Obsolete("Use EnterTestMode instead, this method will go away after Lyon release", true)]
        public override void SetToFullOnGain()
        {
            // Full-on-gain parameters are loaded before the vent size is restored because loading
            // them can overwrite the acoustic plumbing item.
            HIAInstrumentBuilder.LoadFullOnGainParameters(this, Definition.AudiologyInstrumentConfig);

            // Let's restore the Vent Size When we enter test mode, as we destroy this oftentimes in the process of deserializing input...
            if (Model.AcousticOptionWithVent?.AcousticPlumbingItem != null)
            {
                m_engineeringInstrument.Model.ModelData.SetAcousticPlumbingItem(Model.AcousticOptionWithVent.AcousticPlumbingItem.Id);
            }

            HIAInstrumentBuilder.ReflectInstrumentAndMemoryAdjustments(this, true, false);
        }

        /// <summary>
            /// Copies testmode parameters to parameter cache then calls ToModelView() to push parameter values back into the audiology UI
            /// including core adjustments in the UI like gain. Because this occurs after reading firmware (uploading parameters from the instrument) the UI won't
            /// be aware of the values that were written during SetTestMode, so they are in effect "cache overwrites" from an "Audiology UI" point of view.
            /// </summary>
        private void SetToFullOnGainWithRemovalList(IDictionary<string, string> RemovalList)
        {
            HIAInstrumentBuilder.LoadFullOnGainParametersIncludingRemovalList(this, Definition.AudiologyInstrumentConfig, RemovalList);

            // Let's restore the Vent Size When we enter test mode, as we destroy this oftentimes in the process of deserializing input...
            if (Model.AcousticOptionWithVent?.AcousticPlumbingItem != null)
            {
                m_engineeringInstrument.Model.ModelData.SetAcousticPlumbingItem(Model.AcousticOptionWithVent.AcousticPlumbingItem.Id);
            }

            HIAInstrumentBuilder.ReflectInstrumentAndMemoryAdjustments(this, true, true);
        }

        // ReSharper disable once InconsistentNaming
        protected virtual Dictionary<string, string> GetTestModeMemoryRemovalList()
        {
            return new Dictionary<string, string>
            {
                { "<Memory Type=\"RAM_Memory2\"", "</Memory>" },
                { "<Memory Type=\"RAM_Memory3\"", "</Memory>" },
                { "<Memory Type=\"RAM_Memory4\"", "</Memory>" },
            };
        }

        public override bool EnterTestMode(TestMode testMode)
        {
            // Don't ignore requests to set in test mode while already in test mode - may be a switch between user<->ref
            if (((IFittingMdaV1)FittingMDA).AidInTestMode || ((IFittingMdaV1)FittingMDA).UserTestMode) return false;

            // Linked memories are cleared so that the test mode writes to memory 0 below do not
            // spread to other memories.
            Memories.LinkedMemories.Clear();
            Model.InputStimulus = InputStimulus.TestMode;

            // Set instrument parameter for test mode
            switch (testMode)
            {
                case TestMode.ReadOnly:
                case TestMode.Reference:
                    // ReadOnly shares the whole path with Reference except these setup steps and
                    // CompleteReferenceGainTestMode. ExperienceManagerLevel goes to 3 when the
                    // feature is supported and 2 otherwise.
                    if (testMode == TestMode.Reference)
                    {
                        SetCapSwitchToSweepVolumeTouchMemory();
                        if (Adjustments["ExperienceManagerLevel"] != null)
                        {
                            int load = Definition.SupportsAudiologyFeature(AudiologyFeature.ExperienceManager) ? 3 : 2;
                            Adjustments["ExperienceManagerLevel"].Position = load;
                        }
                        Memories[0].SetEnvironment(MemoryEnvironment.Audio, 0);
                    }

                    ((IFittingMdaV1)FittingMDA).AidInTestMode = true;

                    // Each call builds a new dictionary, so adding the MECO entries does not
                    // change the base list; Add throws if an MECO key matches one already present.
                    var removalList = GetTestModeMemoryRemovalList();

                    if (HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigher(this))
                    {
                        foreach (var entry in CommonFunctions.GetMECORemovalList())
                        {
                            removalList.Add(entry.Key, entry.Value);
                        }
                    }

                    // The removal list keeps the RAM memories 2–4 (and MECO entries on Evanston or
                    // newer firmware) out of the full-on-gain load, so only memory 0 gets test
                    // values.
                    SetToFullOnGainWithRemovalList(removalList);

                    if (Memories[0].Adjustments["MusicAdaptation"] != null) Memories[0].Adjustments["MusicAdaptation"].Position = 0;

                    if ((Definition.AudiologyInstrumentConfig.ProductFamilyID == (int)ProductFamily.XPhone) || (Definition.AudiologyInstrumentConfig.ProductFamilyID == (int)ProductFamily.XMini) ||
                        (Definition.AudiologyInstrumentConfig.ProductFamilyID == (int)ProductFamily.XPhonePlus) || (Definition.AudiologyInstrumentConfig.ProductFamilyID == (int)ProductFamily.XMiniPlus) ||
                        (Definition.AudiologyInstrumentConfig.ProductFamilyID == (int)ProductFamily.XPhoneRechargeable) || (Definition.AudiologyInstrumentConfig.ProductFamilyID == (int)ProductFamily.XMiniRechargeable))
                    {
                        // GSoft and GLoud are zeroed only for these families with matrix gain of
                        // 55 or more. The adjustments are cast without a null check, so every
                        // channel must define them.
                        if (Definition.AudiologyInstrumentConfig.Matrix.Gain >= 55)
                        {

                            foreach (var chan in Memories[0].Channels)
                            {

                                chan.Adjustments["GSoft"].Position = 0;
                                chan.Adjustments["GLoud"].Position = 0;

                            }
                        }
                    }
                    if (Memories[0].Adjustments["NoiseManagement"] != null) Memories[0].Adjustments["NoiseManagement"].Position = 0;

                    if ((Definition.AudiologyInstrumentConfig.StyleID == (int)Style.Ric))
                    {
                        if ((Definition.AudiologyInstrumentConfig.ProductFamilyGroup == ProductFamilyGroup.EvanstonCosmo))
                        {
                            if (Memories[0].Adjustments["QuietGainReduction"] != null)
                                Memories[0].Adjustments["QuietGainReduction"].Position = 0;
                            if (Memories[0].Adjustments["Expansion"] != null)
                                Memories[0].Adjustments["Expansion"].Position = 0;
                        }
                    }

                    // This runs after the Ric/EvanstonCosmo step and sets the position to 0
                    // without writing parameters, so the full-on-gain values already loaded for
                    // QuietGainReduction stay in place.
                    if (HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigher(this) &&
                        Memories[0].Adjustments["QuietGainReduction"] != null &&
                        Memories[0].Adjustments["QuietGainReduction"].Position != 0)
                    {
                        ((HIAAdjustmentBase)Memories[0].Adjustments["QuietGainReduction"])
                            .SetPositionInternallyWithoutParameterChanges(0);
                    }

                    // Directionality is cast without a null check, so humpback families must
                    // define it on memory 0.
                    if (ProductFamilyExtensions.IsHumpbackProductFamily(
                            Definition.AudiologyInstrumentConfig.ProductFamily))
                    {
                        Memories[0].Adjustments["Directionality"].Position = 0;
                    }
                    TurnOffFrequencyTranslationForAllMemories();

                    if (testMode == TestMode.Reference)
                    {
                        CompleteReferenceGainTestMode();
                    }

                    ((HIAModelAdapter)Model.ModelAdapter).ManuallyFireModelChangedEvent(0);
                    break;

                case TestMode.UserTest:
                    // Setup for USER test mode.
                    ((IFittingMdaV1)FittingMDA).UserTestMode = true;
                    TurnAdaptiveFeaturesOffForAllMemories();
                    break;

                default:
                    throw new ArgumentOutOfRangeException("testMode", testMode.ToString(), "Test mode not valid enum value.");
            }

            // Reset Status of the device
            SetParamValue(MemoryTypeID.MemoryBlock_InstrumentState, ParamIdentifier.InstrumentState_Status, 0);
            return true;
        }

        private void TurnOffFrequencyTranslationForAllMemories()
        {
            if (Definition.SupportsAudiologyFeature(AudiologyFeature.FrequencyTranslation))
            {
                foreach (IMemory memory in this.Memories)
                {
                    IAdjustment freqXlatEnabled = memory.Adjustments["FrequencyTranslationEnabled"];
                    if (memory.Enabled && freqXlatEnabled != null)
                    {
                        freqXlatEnabled.Position = 0;
                    }
                }
            }
        }

        private void TurnAdaptiveFeaturesOffForAllMemories()
        {
            foreach (IMemory memory in GetAllMemories())
            {
                if (memory.Enabled) TurnAdaptiveFeaturesOff(memory.MemoryIndex, true);
            }
        }

        /// <summary>
        /// A disabled memory is left untouched and raises no change event. Each feature is zeroed
        /// only when the adjustment exists and is enabled.
        /// </summary>
        private void TurnAdaptiveFeaturesOff(int memoryIndex, bool turnDirectionalityOff)
        {
            IMemory memory = GetMemory(memoryIndex);
            if (!memory.Enabled)
            {
                return;
            }
            TurnAdaptiveFeatureOff(memory, "QuietGainReduction");
            TurnAdaptiveFeatureOff(memory, "WindNoiseGainReduction");
            TurnAdaptiveFeatureOff(memory, "MachineNoiseGainReduction");
            TurnAdaptiveFeatureOff(memory, "OtherSpeechGainReduction");
            TurnAdaptiveFeatureOff(memory, "NoiseAdaptationGainReduction");
            TurnAdaptiveFeatureOff(memory, "FeedbackCancellation");
            if (turnDirectionalityOff)
            {
                TurnAdaptiveFeatureOff(memory, "Directionality");
            }
            TurnAdaptiveFeatureOff(memory, "DirectionalLowFrequencyRollOff");
            TurnAdaptiveFeatureOff(memory, "NoiseManagement");
            TurnAdaptiveFeatureOff(memory, "NoiseOnlyGainReduction");
            TurnAdaptiveFeatureOff(memory, "SingleMicNoiseReduction");
            TurnAdaptiveFeatureOff(memory, "MusicAdaptation");

            ((HIAModelAdapter)Model.ModelAdapter).ManuallyFireModelChangedEvent(memoryIndex);
        }

        private void TurnAdaptiveFeatureOff(IMemory memory, string adaptiveAdjustmentName)
        {
            IMemoryAdjustment adaptiveAdjustment = memory.Adjustments[adaptiveAdjustmentName];
            if ((adaptiveAdjustment != null) && adaptiveAdjustment.Enabled)
            {
                adaptiveAdjustment.Position = 0;
            }
        }
    }
}
