/*
 * Gives typed access to a version 6 fitting MDA laid over a byte buffer. BindFields creates a
 * BitMaskField for each MdaDefinitionsFittingV6 entry over the shared ByteBuffer, and the
 * properties and memory-indexed getters and setters then read and write through those fields.
 * WriteXmlElements and ReadXml carry the same values to and from XML under the definitions'
 * element names. Both of them skip the audiogram, side, firmware-upgrade, test-mode and timestamp
 * block when their undo flag is set. BindFields must run before any accessor is used, because the
 * fields declared here are null until it assigns them, and it ends by recomputing
 * IsReceiveSignalMemoryEnvOutOfSync.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Xml;

using Zenrovio.Framework;             // XmlNodeExtensions (ConvertChildTexToEnum<T>)
using Zenrovio.Framework.IO;


using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.TargetGeneration;



namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Extends the version 5 fitting MDA with the environments for memories 6 and 7, the music
    /// adaptation levels for memories 5 to 7 and the experience-level fields. It rebinds the
    /// inherited fields it uses to the version 6 definitions, so their positions come from
    /// MdaDefinitionsFittingV6 rather than from the earlier layouts.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    internal class FittingMdaV6 : FittingMdaV5,
        IFittingMdaV6
    {
        #region Protected fields
        /// <summary>
        /// Field representing the memory environment for memory index 6
        /// </summary>
        private BitMaskField _memoryEnvironment6;

        /// <summary>
        /// Field representing the memory environment for memory index 7
        /// </summary>
        private BitMaskField _memoryEnvironment7;

        /// <summary>
        /// Music adaptation levels for memories 5, 6 and 7 live in these three fields.
        /// GetMusicAdaptationLevel and SetMusicAdaptationLevel pass memories 0 to 4 to the base
        /// class instead.
        /// </summary>
        private BitMaskField _musicAdaptationLevelMemory5;
        private BitMaskField _musicAdaptationLevelMemory6;
        private BitMaskField _musicAdaptationLevelMemory7;

        // FittingMdaV4
        /// <summary>
        /// Field representing Receiver model ID
        /// </summary>
        private BitMaskField _receiverModelId;

        /// <summary>
        /// Field representing CrosBiCrosDeviceType.
        /// </summary>
        private BitMaskField _crosBiCrosDeviceType;

        // FittingMdaV5
        /// <summary>
        /// Field representing earpiece ID.
        /// </summary>
        private BitMaskField _earpieceID;

        /// <summary>
        /// Field representing earbud ID.
        /// </summary>
        private BitMaskField _earbudID;

        /// <summary>
        /// Field representing whether tinnitus is enabled in any memory.
        /// </summary>
        private BitMaskField _isTinnitusEnabledInAnyMemory;

        /// <summary>
        /// Field representing IsResetSettingsInProgress status.
        /// </summary>
        private BitMaskField _isResetSettingsInProgress;

        /// <summary>
        /// Field representing Functions Like Digital Rotary Tinnitus.
        /// </summary>
        private BitMaskField _functionsLikeDigitalRotaryTinnitus;

        /// <summary>
        /// Field representing E2E Accessory stream enable/disable.
        /// </summary>
        private BitMaskField _e2eAccessoryStreamEnabled;

        /// <summary>
        /// Field representing the generation 2 experience level.
        /// </summary>
        protected BitMaskField _experienceLevelGeneration2;
        /// <summary>
        /// Holds the initial-fit experience level. The InitialFitExperienceLevel property casts the
        /// raw value without the Enum.IsDefined check that ExperienceLevelGeneration2 applies.
        /// </summary>
        protected BitMaskField _initialFitExperienceLevel;
        #endregion Protected fields

        #region Constructors
        #region Public Constructors
        /// <summary>
        /// Creates an instance without a byte buffer, so every field declared here stays null until
        /// BindFields assigns it. Any accessor called before that point would dereference a null
        /// field.
        /// </summary>
        public FittingMdaV6()
        {
        }

        /// <summary>
        /// Hands the buffer to the FittingMdaV5 constructor. BindFields later creates every field
        /// over base.ByteBuffer.
        /// </summary>
        public FittingMdaV6(IByteBuffer byteBuffer)
            : base(byteBuffer)
        {
        }
        #endregion Public Constructors
        #endregion Constructors

        #region Protected methods
        /// <summary>
        /// Any nonzero development version gets the same complete version 6 binding, and zero is
        /// rejected. After binding, CheckValues runs so that IsReceiveSignalMemoryEnvOutOfSync
        /// reflects the environments just loaded. The list fields are filled with Add, so they must
        /// be empty on entry for list index i to line up with audiogram point i.
        /// </summary>
        protected override void BindFields(uint developmentVersion)
        {
            // Binding is based on the development version
            if (developmentVersion == 0)
            {
                // A development version of 0 is treated as invalid. The throw happens before any
                // field is created and before CheckValues runs.
                throw new MdaHasInvalidDevelopmentVersionException("FittingMda[FittingMdaV6] has Invalid Development Version: 0");
            }
            else
            {
                // The version fields are rebound to the version 6 definitions first. The same
                // definitions are used by GetReleaseVersionFieldInstance and
                // GetDevelopmentVersionFieldInstance.
                _releaseVersionField = new BitMaskField(MdaDefinitionsFittingV6.ReleaseVersion, base.ByteBuffer);
                _developmentVersionField = new BitMaskField(MdaDefinitionsFittingV6.DevelopmentVersion, base.ByteBuffer);
                // This field and the other V4 and V5 fields declared here are assigned only inside
                // this branch, so their properties need a completed bind.
                _receiverModelId = new BitMaskField(MdaDefinitionsFittingV6.ReceiverModelId, base.ByteBuffer);
                _autoFitHasRun = new BitMaskField(MdaDefinitionsFittingV6.AutoFitHasRun, base.ByteBuffer);
                _isResetSettingsInProgress = new BitMaskField(MdaDefinitionsFittingV6.IsResetSettingsInProgress, base.ByteBuffer);
                _side = new BitMaskField(MdaDefinitionsFittingV6.Side, base.ByteBuffer);
                _fittingFormula = new BitMaskField(MdaDefinitionsFittingV6.FittingFormula, base.ByteBuffer);
                _crosBiCrosDeviceType = new BitMaskField(MdaDefinitionsFittingV6.CrosBiCrosDeviceType, base.ByteBuffer);
                _earpieceID = new BitMaskField(MdaDefinitionsFittingV6.EarpieceID, base.ByteBuffer);
                _earbudID = new BitMaskField(MdaDefinitionsFittingV6.EarbudID, base.ByteBuffer);
                _isTinnitusEnabledInAnyMemory = new BitMaskField(MdaDefinitionsFittingV6.IsTinnitusEnabledInAnyMemory, base.ByteBuffer);
                _allowedToBeReadByAnyZenrovioInspire = new BitMaskField(MdaDefinitionsFittingV6.AllowedToBeReadByAnyZenrovioInspire, base.ByteBuffer);
                _HAFirmwareUpgradeStatus = new BitMaskField(MdaDefinitionsFittingV6.HAFirmwareUpgradeStatus, base.ByteBuffer);
                _patientName = new BitMaskField(MdaDefinitionsFittingV6.PatientName, base.ByteBuffer);
                _displayPair = new BitMaskField(MdaDefinitionsFittingV6.DisplayPair, base.ByteBuffer);
                _audiogramUCLSource = new BitMaskField(MdaDefinitionsFittingV6.AudiogramUCLSource, base.ByteBuffer);
                _audiogramBCLSource = new BitMaskField(MdaDefinitionsFittingV6.AudiogramBCLSource, base.ByteBuffer);
                _audiogramThresholdSource = new BitMaskField(MdaDefinitionsFittingV6.AudiogramThresholdSource, base.ByteBuffer);
                // Air-conduction point types and thresholds are appended in pairs for points 0
                // through 10. After this block both lists hold 11 entries, and entry i in one
                // matches entry i in the other.
                _acAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.ACAudiogramPointType0, base.ByteBuffer));
                _acThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.AudiogramThresholds0, base.ByteBuffer));
                _acAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.ACAudiogramPointType1, base.ByteBuffer));
                _acThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.AudiogramThresholds1, base.ByteBuffer));
                _acAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.ACAudiogramPointType2, base.ByteBuffer));
                _acThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.AudiogramThresholds2, base.ByteBuffer));
                _acAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.ACAudiogramPointType3, base.ByteBuffer));
                _acThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.AudiogramThresholds3, base.ByteBuffer));
                _acAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.ACAudiogramPointType4, base.ByteBuffer));
                _acThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.AudiogramThresholds4, base.ByteBuffer));
                _acAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.ACAudiogramPointType5, base.ByteBuffer));
                _acThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.AudiogramThresholds5, base.ByteBuffer));
                _acAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.ACAudiogramPointType6, base.ByteBuffer));
                _acThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.AudiogramThresholds6, base.ByteBuffer));
                _acAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.ACAudiogramPointType7, base.ByteBuffer));
                _acThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.AudiogramThresholds7, base.ByteBuffer));
                _acAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.ACAudiogramPointType8, base.ByteBuffer));
                _acThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.AudiogramThresholds8, base.ByteBuffer));
                _acAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.ACAudiogramPointType9, base.ByteBuffer));
                _acThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.AudiogramThresholds9, base.ByteBuffer));
                _acAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.ACAudiogramPointType10, base.ByteBuffer));
                _acThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.AudiogramThresholds10, base.ByteBuffer));
                // Bone-conduction point types are paired with the BCL0 to BCL10 definitions in the
                // same interleaved order, which gives 11 entries per list.
                _bcAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.BCAudiogramPointType0, base.ByteBuffer));
                _bcThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.BCL0, base.ByteBuffer));
                _bcAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.BCAudiogramPointType1, base.ByteBuffer));
                _bcThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.BCL1, base.ByteBuffer));
                _bcAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.BCAudiogramPointType2, base.ByteBuffer));
                _bcThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.BCL2, base.ByteBuffer));
                _bcAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.BCAudiogramPointType3, base.ByteBuffer));
                _bcThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.BCL3, base.ByteBuffer));
                _bcAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.BCAudiogramPointType4, base.ByteBuffer));
                _bcThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.BCL4, base.ByteBuffer));
                _bcAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.BCAudiogramPointType5, base.ByteBuffer));
                _bcThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.BCL5, base.ByteBuffer));
                _bcAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.BCAudiogramPointType6, base.ByteBuffer));
                _bcThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.BCL6, base.ByteBuffer));
                _bcAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.BCAudiogramPointType7, base.ByteBuffer));
                _bcThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.BCL7, base.ByteBuffer));
                _bcAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.BCAudiogramPointType8, base.ByteBuffer));
                _bcThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.BCL8, base.ByteBuffer));
                _bcAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.BCAudiogramPointType9, base.ByteBuffer));
                _bcThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.BCL9, base.ByteBuffer));
                _bcAudiogramPointTypes.Add(new BitMaskField(MdaDefinitionsFittingV6.BCAudiogramPointType10, base.ByteBuffer));
                _bcThresholds.Add(new BitMaskField(MdaDefinitionsFittingV6.BCL10, base.ByteBuffer));
                // UCLs are appended for points 0 through 10. This matches the 0..10 loops in
                // WriteXmlElements and ReadXml.
                _ucls.Add(new BitMaskField(MdaDefinitionsFittingV6.UCL0, base.ByteBuffer));
                _ucls.Add(new BitMaskField(MdaDefinitionsFittingV6.UCL1, base.ByteBuffer));
                _ucls.Add(new BitMaskField(MdaDefinitionsFittingV6.UCL2, base.ByteBuffer));
                _ucls.Add(new BitMaskField(MdaDefinitionsFittingV6.UCL3, base.ByteBuffer));
                _ucls.Add(new BitMaskField(MdaDefinitionsFittingV6.UCL4, base.ByteBuffer));
                _ucls.Add(new BitMaskField(MdaDefinitionsFittingV6.UCL5, base.ByteBuffer));
                _ucls.Add(new BitMaskField(MdaDefinitionsFittingV6.UCL6, base.ByteBuffer));
                _ucls.Add(new BitMaskField(MdaDefinitionsFittingV6.UCL7, base.ByteBuffer));
                _ucls.Add(new BitMaskField(MdaDefinitionsFittingV6.UCL8, base.ByteBuffer));
                _ucls.Add(new BitMaskField(MdaDefinitionsFittingV6.UCL9, base.ByteBuffer));
                _ucls.Add(new BitMaskField(MdaDefinitionsFittingV6.UCL10, base.ByteBuffer));
                // Memory environments 0 to 5 are inherited fields, and 6 and 7 are the fields
                // declared in this class. All eight are read and written by GetMemoryEnvironment
                // and SetMemoryEnvironment.
                _memoryEnvironment0 = new BitMaskField(MdaDefinitionsFittingV6.MemoryEnvironment0, base.ByteBuffer);
                _memoryEnvironment1 = new BitMaskField(MdaDefinitionsFittingV6.MemoryEnvironment1, base.ByteBuffer);
                _memoryEnvironment2 = new BitMaskField(MdaDefinitionsFittingV6.MemoryEnvironment2, base.ByteBuffer);
                _memoryEnvironment3 = new BitMaskField(MdaDefinitionsFittingV6.MemoryEnvironment3, base.ByteBuffer);
                _memoryEnvironment4 = new BitMaskField(MdaDefinitionsFittingV6.MemoryEnvironment4, base.ByteBuffer);
                _memoryEnvironment5 = new BitMaskField(MdaDefinitionsFittingV6.MemoryEnvironment5, base.ByteBuffer);
                _memoryEnvironment6 = new BitMaskField(MdaDefinitionsFittingV6.MemoryEnvironment6, base.ByteBuffer);
                _memoryEnvironment7 = new BitMaskField(MdaDefinitionsFittingV6.MemoryEnvironment7, base.ByteBuffer);
                // All eight music adaptation levels are bound here. Only 5 to 7 are read directly
                // by this class, while memories 0 to 4 go through base.GetMusicAdaptationLevel and
                // base.SetMusicAdaptationLevel.
                _musicAdaptationLevelMemory0 = new BitMaskField(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory0, base.ByteBuffer);
                _musicAdaptationLevelMemory1 = new BitMaskField(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory1, base.ByteBuffer);
                _musicAdaptationLevelMemory2 = new BitMaskField(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory2, base.ByteBuffer);
                _musicAdaptationLevelMemory3 = new BitMaskField(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory3, base.ByteBuffer);
                _musicAdaptationLevelMemory4 = new BitMaskField(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory4, base.ByteBuffer);
                _musicAdaptationLevelMemory5 = new BitMaskField(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory5, base.ByteBuffer);
                _musicAdaptationLevelMemory6 = new BitMaskField(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory6, base.ByteBuffer);
                _musicAdaptationLevelMemory7 = new BitMaskField(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory7, base.ByteBuffer);
                _miniMobileEnabled = new BitMaskField(MdaDefinitionsFittingV6.MiniMobileEnabled, base.ByteBuffer);
                _receiverChangePromptOccurred = new BitMaskField(MdaDefinitionsFittingV6.ReceiverChangePromptOccurred, base.ByteBuffer);
                _receiverChangeInProgress = new BitMaskField(MdaDefinitionsFittingV6.ReceiverChangeInProgress, base.ByteBuffer);
                _userTestMode = new BitMaskField(MdaDefinitionsFittingV6.UserTestMode, base.ByteBuffer);
                _aidInTestMode = new BitMaskField(MdaDefinitionsFittingV6.AidInTestMode, base.ByteBuffer);
                // The inherited _mandarinParameters field is bound to the CustomizedParameters
                // definition, so the field name and the definition name differ.
                _mandarinParameters = new BitMaskField(MdaDefinitionsFittingV6.CustomizedParameters, base.ByteBuffer);
                _checkForFittingFormulaConflict = new BitMaskField(MdaDefinitionsFittingV6.CheckForFittingFormulaConflict, base.ByteBuffer);
                _firstTargetMatchAppliedToMem6 = new BitMaskField(MdaDefinitionsFittingV6.FirstTargetMatchAppliedToMem6, base.ByteBuffer);
                _autoAcclimatizationStartLevel = new BitMaskField(MdaDefinitionsFittingV6.AutoAcclimatizationStartLevel, base.ByteBuffer);
                _adaptiveExpansionApplied = new BitMaskField(MdaDefinitionsFittingV6.AdaptiveExpansionApplied, base.ByteBuffer);
                _AFIStateIsValid = new BitMaskField(MdaDefinitionsFittingV6.AFIStateIsValid, base.ByteBuffer);
                _processedAutoPathCondition = new BitMaskField(MdaDefinitionsFittingV6.ProcessedAutoPathCondition, base.ByteBuffer);
                _touchMemoryAndVolumeControlConfigurationPromptOccurred = new BitMaskField(MdaDefinitionsFittingV6.TouchMemoryAndVolumeControlConfigurationPromptOccurred, base.ByteBuffer);
                _functionsLikeDigitalRotaryTinnitus = new BitMaskField(MdaDefinitionsFittingV6.FunctionsLikeDigitalRotaryTinnitus, base.ByteBuffer);
                _fittedAsBinaural = new BitMaskField(MdaDefinitionsFittingV6.FittedAsBinaural, base.ByteBuffer);
                _subscriptionEnabled = new BitMaskField(MdaDefinitionsFittingV6.SubscriptionEnabled, base.ByteBuffer);
                _ventSetByInspire = new BitMaskField(MdaDefinitionsFittingV6.VentSetByInspire, base.ByteBuffer);
                _changedByBestFitPro = new BitMaskField(MdaDefinitionsFittingV6.ChangedByBestFitPro, base.ByteBuffer);
                _pushButtonMixed = new BitMaskField(MdaDefinitionsFittingV6.PushButtonMixed, base.ByteBuffer);
                _functionsLikeDRVC = new BitMaskField(MdaDefinitionsFittingV6.FunctionsLikeDRVC, base.ByteBuffer);
                _remoteMicEnabled = new BitMaskField(MdaDefinitionsFittingV6.RemoteMicEnabled, base.ByteBuffer);
                // _acousticPlumbingItemId is bound to the EarHookID definition. The XML code also
                // pairs the EarHookID element name with the AcousticPlumbingItemId property.
                _acousticPlumbingItemId = new BitMaskField(MdaDefinitionsFittingV6.EarHookID, base.ByteBuffer);
                _BestFitParameterSetVersion = new BitMaskField(MdaDefinitionsFittingV6.BestFitParameterSetVersion, base.ByteBuffer);
                // The three Tatra telephone fields are bound to definitions whose names differ
                // from the properties used in XML. These are IsTelephoneBeepToneLevelSyncedUp for
                // the back-compat flag and TatraTelephoneBeepTonesEnabledPosition for the enabled
                // field.
                _tatraTelephoneBeepTonesLevelOffsetFrom60dB = new BitMaskField(MdaDefinitionsFittingV6.TatraTelephoneBeepTonesLevelOffsetFrom60dB, base.ByteBuffer);
                _tatraTelephoneBackCompatHasBeenRun = new BitMaskField(MdaDefinitionsFittingV6.TatraTelephoneBackCompatHasBeenRun, base.ByteBuffer);
                _tatraTelephoneBeepTonesEnabled = new BitMaskField(MdaDefinitionsFittingV6.TatraTelephoneBeepTonesEnabled, base.ByteBuffer);
                _ricReceiverType = new BitMaskField(MdaDefinitionsFittingV6.RicReceiverType, base.ByteBuffer);
                _wirelessRemoteStyle = new BitMaskField(MdaDefinitionsFittingV6.WirelessRemoteStyle, base.ByteBuffer);
                _wirelessRemoteType = new BitMaskField(MdaDefinitionsFittingV6.WirelessRemoteType, base.ByteBuffer);
                _e2eAccessoryStreamEnabled = new BitMaskField(MdaDefinitionsFittingV6.E2EAccessoryStreamEnabled, base.ByteBuffer);
                _e2eTinnitusEnabled = new BitMaskField(MdaDefinitionsFittingV6.E2ETinnitusEnabled, base.ByteBuffer);
                _e2eMuteEnabled = new BitMaskField(MdaDefinitionsFittingV6.E2EMuteEnabled, base.ByteBuffer);
                _e2eVolumeControlEnabled = new BitMaskField(MdaDefinitionsFittingV6.E2EVolumeControlEnabled, base.ByteBuffer);
                _e2eMemoryEnabled = new BitMaskField(MdaDefinitionsFittingV6.E2EMemoryEnabled, base.ByteBuffer);
                _useMeasuredRECD = new BitMaskField(MdaDefinitionsFittingV6.UseMeasuredRECD, base.ByteBuffer);
                _isRealEarCapable = new BitMaskField(MdaDefinitionsFittingV6.IsRealEarCapable, base.ByteBuffer);
                _isTestREMToneLevelSetToPediatric = new BitMaskField(MdaDefinitionsFittingV6.IsTestREMToneLevelSetToPediatric, base.ByteBuffer);
                _useAdvancedRealEarModelError = new BitMaskField(MdaDefinitionsFittingV6.UseAdvancedRealEarModelError, base.ByteBuffer);
                _averageAREInputLevel = new BitMaskField(MdaDefinitionsFittingV6.AverageAREInputLevel, base.ByteBuffer);
                _softAREInputLevel = new BitMaskField(MdaDefinitionsFittingV6.SoftAREInputLevel, base.ByteBuffer);
                _pediatricGroup = new BitMaskField(MdaDefinitionsFittingV6.PediatricGroup, base.ByteBuffer);
                _experienceManagerLevel = new BitMaskField(MdaDefinitionsFittingV6.ExperienceManagerLevel, base.ByteBuffer);
                // The two protected experience-level fields declared in this class are bound here.
                // Derived classes can reach them directly.
                _experienceLevelGeneration2 = new BitMaskField(MdaDefinitionsFittingV6.ExperienceLevelGeneration2, base.ByteBuffer);
                _initialFitExperienceLevel = new BitMaskField(MdaDefinitionsFittingV6.InitialFitExperienceLevel, base.ByteBuffer);
                _ventID = new BitMaskField(MdaDefinitionsFittingV6.VentID, base.ByteBuffer);
                _haLockCode = new BitMaskField(MdaDefinitionsFittingV6.HaLockCode, base.ByteBuffer);
                _fitTime = new BitMaskField(MdaDefinitionsFittingV6.FitTime, base.ByteBuffer);
                // The timestamp fields are bound last. They are serialized only when the undo
                // flags are clear.
                _dataLogClearedTimeInUTC = new BitMaskField(MdaDefinitionsFittingV6.DataLogClearedTimeInUTC, base.ByteBuffer);
            }

            // Check the loaded values for valid enums.
            this.CheckValues();
        }

        /// <summary>
        /// Writes one element per stored value and returns whether any threshold read reported a
        /// change. dataChanged is updated only inside the non-undo block, so when
        /// m_serializeWithUndo is true the result is always false. Element names come from the
        /// definitions' Name values, or from fixed prefixes plus an index, and ReadXml looks them
        /// up under the same names.
        /// </summary>
        protected override bool WriteXmlElements(XmlWriter writer)
        {

            // Starts false and is ORed with the out flag from each threshold call below.
            bool dataChanged = false;

            // The versions are written first, through their properties, as XmlConvert text.
            writer.WriteElementString(MdaDefinitionsFittingV6.DevelopmentVersion.Name, XmlConvert.ToString(this.DevelopmentVersion));
            writer.WriteElementString(MdaDefinitionsFittingV6.ReleaseVersion.Name, XmlConvert.ToString(this.ReleaseVersion));
            writer.WriteElementString(MdaDefinitionsFittingV6.ReceiverModelId.Name, XmlConvert.ToString(this.ReceiverModelId));
            writer.WriteElementString(MdaDefinitionsFittingV6.AutoFitHasRun.Name, XmlConvert.ToString(this.AutoFitHasRun));
            writer.WriteElementString(MdaDefinitionsFittingV6.IsResetSettingsInProgress.Name, XmlConvert.ToString(this.IsResetSettingsInProgress));
            // CrosBiCrosDeviceType, EarpieceID and EarbudID are written from the raw field value
            // cast to int, not through the typed properties. The stored number is emitted as it
            // is.
            writer.WriteElementString(MdaDefinitionsFittingV6.CrosBiCrosDeviceType.Name, XmlConvert.ToString((int)this._crosBiCrosDeviceType.ValueAsUInt));
            writer.WriteElementString(MdaDefinitionsFittingV6.EarpieceID.Name, XmlConvert.ToString((int)this._earpieceID.ValueAsUInt));
            writer.WriteElementString(MdaDefinitionsFittingV6.EarbudID.Name, XmlConvert.ToString((int)this._earbudID.ValueAsUInt));
            writer.WriteElementString(MdaDefinitionsFittingV6.IsTinnitusEnabledInAnyMemory.Name, XmlConvert.ToString(this.IsTinnitusEnabledInAnyMemory));
            writer.WriteElementString(MdaDefinitionsFittingV6.AllowedToBeReadByAnyZenrovioInspire.Name, XmlConvert.ToString(this.AllowedToBeReadByAnyZenrovioInspire));
            // FittingFormula is written as its integer value. ReadXml converts it back with
            // ConvertChildTextToEnum.
            writer.WriteElementString(MdaDefinitionsFittingV6.FittingFormula.Name, XmlConvert.ToString((int)this.FittingFormula));

            // PatientName is the only element written without XmlConvert, because the string is
            // passed to WriteElementString directly.
            writer.WriteElementString(MdaDefinitionsFittingV6.PatientName.Name, this.PatientName);
            writer.WriteElementString(MdaDefinitionsFittingV6.DisplayPair.Name, XmlConvert.ToString(this.DisplayPair));

            writer.WriteElementString(MdaDefinitionsFittingV6.RemoteMicEnabled.Name, XmlConvert.ToString(this.RemoteMicEnabled));
            writer.WriteElementString(MdaDefinitionsFittingV6.MiniMobileEnabled.Name, XmlConvert.ToString(this.MiniMobileEnabled));
            // All eight memory environments are written as raw integers from their fields. ReadXml
            // casts them back to MemoryEnvironment through SetMemoryEnvironment.
            writer.WriteElementString(MdaDefinitionsFittingV6.MemoryEnvironment0.Name, XmlConvert.ToString((int)this._memoryEnvironment0.ValueAsUInt));
            writer.WriteElementString(MdaDefinitionsFittingV6.MemoryEnvironment1.Name, XmlConvert.ToString((int)this._memoryEnvironment1.ValueAsUInt));
            writer.WriteElementString(MdaDefinitionsFittingV6.MemoryEnvironment2.Name, XmlConvert.ToString((int)this._memoryEnvironment2.ValueAsUInt));
            writer.WriteElementString(MdaDefinitionsFittingV6.MemoryEnvironment3.Name, XmlConvert.ToString((int)this._memoryEnvironment3.ValueAsUInt));
            writer.WriteElementString(MdaDefinitionsFittingV6.MemoryEnvironment4.Name, XmlConvert.ToString((int)this._memoryEnvironment4.ValueAsUInt));
            writer.WriteElementString(MdaDefinitionsFittingV6.MemoryEnvironment5.Name, XmlConvert.ToString((int)this._memoryEnvironment5.ValueAsUInt));
            writer.WriteElementString(MdaDefinitionsFittingV6.MemoryEnvironment6.Name, XmlConvert.ToString((int)this._memoryEnvironment6.ValueAsUInt));
            writer.WriteElementString(MdaDefinitionsFittingV6.MemoryEnvironment7.Name, XmlConvert.ToString((int)this._memoryEnvironment7.ValueAsUInt));
            // With m_serializeWithUndo set, this block is left out entirely. That block holds the
            // audiogram sources, side, thresholds, UCLs, point types, firmware upgrade status,
            // test-mode flags, binaural flag and both timestamps, and ReadXml skips the same group
            // when m_deserializeWithUndo is set.
            if (!this.m_serializeWithUndo)
            {
                // Save the five fields MDA writes/sync back to firmware (when applicable)
                writer.WriteElementString(MdaDefinitionsFittingV6.AudiogramThresholdSource.Name, XmlConvert.ToString((int)AudiogramThresholdSource));
                // The UCL and BCL sources follow the threshold source, each written as its enum's
                // integer value.
                writer.WriteElementString(MdaDefinitionsFittingV6.AudiogramUCLSource.Name, XmlConvert.ToString((int)AudiogramUCLSource));
                writer.WriteElementString(MdaDefinitionsFittingV6.AudiogramBCLSource.Name, XmlConvert.ToString((int)AudiogramBCLSource));
                // Side is written as an integer here, and ReadXml restores it only outside undo
                // mode.
                writer.WriteElementString(MdaDefinitionsFittingV6.Side.Name, XmlConvert.ToString((int)Side));
                // The loop runs 0 through 10 inclusive, which gives 11 elements named
                // AudiogramThreshold0 to AudiogramThreshold10. InvariantCulture keeps the index as
                // plain digits whatever the current culture is.
                for (int audiogramPointIndex = 0; audiogramPointIndex <= 10; audiogramPointIndex++)
                {
                    // This receives the change flag that GetAudiogramThreshold reports for this
                    // point.
                    bool thresholdChanged;
                    writer.WriteElementString("AudiogramThreshold" + audiogramPointIndex.ToString(CultureInfo.InvariantCulture), XmlConvert.ToString(GetAudiogramThreshold(audiogramPointIndex, out thresholdChanged)));
                    // The OR keeps dataChanged true once any point reports a change. For example,
                    // a change at point 4 alone still makes the method return true.
                    dataChanged |= thresholdChanged;
                }

                //Set bone conduction levels
                for (int audiogramPointIndex = 0; audiogramPointIndex <= 10; audiogramPointIndex++)
                {
                    bool thresholdChanged;
                    // Bone-conduction values are written as BoneConductionThreshold0 to
                    // BoneConductionThreshold10, and each point's change flag is folded into
                    // dataChanged.
                    writer.WriteElementString("BoneConductionThreshold" + audiogramPointIndex.ToString(CultureInfo.InvariantCulture), XmlConvert.ToString(GetBoneConductionThreshold(audiogramPointIndex, out thresholdChanged)));
                    dataChanged |= thresholdChanged;
                }

                // UCLs are written as UCL0 to UCL10 from GetUCL. ReadXml reads them back under the
                // same names.
                for (int uclPointIndex = 0; uclPointIndex <= 10; uclPointIndex++)
                {
                    bool uclChanged;
                    // GetUCL supplies the value written for each UCL point.
                    writer.WriteElementString("UCL" + uclPointIndex.ToString(CultureInfo.InvariantCulture), XmlConvert.ToString(GetUCL(uclPointIndex, out uclChanged)));
                }

                // Set air conduction audiogram point types
                for (int audiogramPointIndex = 0; audiogramPointIndex <= 10; audiogramPointIndex++)
                {
                    bool changed;
                    // The air-conduction point type is derived from the point index and that
                    // point's threshold. The threshold is fetched again here, and its change flag
                    // also feeds dataChanged.
                    AudiogramPointType audgramPointType = GetACAudiogramPointType(audiogramPointIndex, this.GetAudiogramThreshold(audiogramPointIndex, out changed));
                    // Point types go out as ACAudiogramPointType0 to ACAudiogramPointType10, each
                    // the enum's integer value.
                    writer.WriteElementString("ACAudiogramPointType" + audiogramPointIndex.ToString(CultureInfo.InvariantCulture), XmlConvert.ToString((int)audgramPointType));
                    dataChanged |= changed;
                }

                //Set bone conduction audiogram point Types
                for (int audiogramPointIndex = 0; audiogramPointIndex <= 10; audiogramPointIndex++)
                {
                    bool changed;
                    // The bone-conduction point type is derived from the bone-conduction threshold
                    // in the same way, with that threshold's change flag folded into dataChanged.
                    AudiogramPointType audgramPointType = GetBCAudiogramPointType(audiogramPointIndex, this.GetBoneConductionThreshold(audiogramPointIndex, out changed));
                    writer.WriteElementString("BCAudiogramPointType" + audiogramPointIndex.ToString(CultureInfo.InvariantCulture), XmlConvert.ToString((int)audgramPointType));
                    dataChanged |= changed;
                }
                // The firmware upgrade status is written as an integer. On read, a fallback of
                // MdaNotSet is supplied.
                writer.WriteElementString(MdaDefinitionsFittingV6.HAFirmwareUpgradeStatus.Name, XmlConvert.ToString((int)this.HAFirmwareUpgradeStatus));
                writer.WriteElementString(MdaDefinitionsFittingV6.UserTestMode.Name, XmlConvert.ToString(this.UserTestMode));
                writer.WriteElementString(MdaDefinitionsFittingV6.AidInTestMode.Name, XmlConvert.ToString(this.AidInTestMode));
                writer.WriteElementString(MdaDefinitionsFittingV6.FittedAsBinaural.Name, XmlConvert.ToString(this.FittedAsBinaural));
                // FitTime and DataLogClearedTimeInUTC are written in Utc serialization mode, and
                // ReadXml parses them in the same mode.
                writer.WriteElementString(MdaDefinitionsFittingV6.FitTime.Name, XmlConvert.ToString(this.FitTime, XmlDateTimeSerializationMode.Utc));
                writer.WriteElementString(MdaDefinitionsFittingV6.DataLogClearedTimeInUTC.Name, XmlConvert.ToString(this.DataLogClearedTimeInUTC, XmlDateTimeSerializationMode.Utc));
            }
            // All eight music adaptation levels are written through GetMusicAdaptationLevel.
            // Memories 0 to 4 come from the base class and 5 to 7 from the fields declared here.
            writer.WriteElementString(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory0.Name, XmlConvert.ToString(this.GetMusicAdaptationLevel(0)));
            writer.WriteElementString(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory1.Name, XmlConvert.ToString(this.GetMusicAdaptationLevel(1)));
            writer.WriteElementString(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory2.Name, XmlConvert.ToString(this.GetMusicAdaptationLevel(2)));
            writer.WriteElementString(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory3.Name, XmlConvert.ToString(this.GetMusicAdaptationLevel(3)));
            writer.WriteElementString(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory4.Name, XmlConvert.ToString(this.GetMusicAdaptationLevel(4)));
            writer.WriteElementString(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory5.Name, XmlConvert.ToString(this.GetMusicAdaptationLevel(5)));
            writer.WriteElementString(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory6.Name, XmlConvert.ToString(this.GetMusicAdaptationLevel(6)));
            writer.WriteElementString(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory7.Name, XmlConvert.ToString(this.GetMusicAdaptationLevel(7)));
            // These elements are written whatever the undo flag is, so undo-mode serialization
            // still carries them.
            writer.WriteElementString(MdaDefinitionsFittingV6.ReceiverChangePromptOccurred.Name, XmlConvert.ToString(this.ReceiverChangePromptOccurred));
            writer.WriteElementString(MdaDefinitionsFittingV6.ReceiverChangeInProgress.Name, XmlConvert.ToString(this.ReceiverChangeInProgress));
            writer.WriteElementString(MdaDefinitionsFittingV6.CheckForFittingFormulaConflict.Name, XmlConvert.ToString(this.CheckForFittingFormulaConflict));
            writer.WriteElementString(MdaDefinitionsFittingV6.FirstTargetMatchAppliedToMem6.Name, XmlConvert.ToString(this.FirstTargetMatchAppliedToMem6));
            // AutoAcclimatizationStartLevel is written as its integer value.
            writer.WriteElementString(MdaDefinitionsFittingV6.AutoAcclimatizationStartLevel.Name, XmlConvert.ToString((int)this.AutoAcclimatizationStartLevel));
            writer.WriteElementString(MdaDefinitionsFittingV6.AdaptiveExpansionApplied.Name, XmlConvert.ToString(this.AdaptiveExpansionApplied));
            writer.WriteElementString(MdaDefinitionsFittingV6.ProcessedAutoPathCondition.Name, XmlConvert.ToString(this.ProcessedAutoPathCondition));
            writer.WriteElementString(MdaDefinitionsFittingV6.TouchMemoryAndVolumeControlConfigurationPromptOccurred.Name, XmlConvert.ToString(this.TouchMemoryAndVolumeControlConfigurationPromptOccurred));
            writer.WriteElementString(MdaDefinitionsFittingV6.SubscriptionEnabled.Name, XmlConvert.ToString(this.SubscriptionEnabled));
            writer.WriteElementString(MdaDefinitionsFittingV6.VentSetByInspire.Name, XmlConvert.ToString(this.VentSetByInspire));
            writer.WriteElementString(MdaDefinitionsFittingV6.ChangedByBestFitPro.Name, XmlConvert.ToString(this.ChangedByBestFitPro));
            writer.WriteElementString(MdaDefinitionsFittingV6.PushButtonMixed.Name, XmlConvert.ToString(this.PushButtonMixed));
            // The element named FunctionsLikeDRVC carries the FunctionsLikeDigitalRotaryVC
            // property.
            writer.WriteElementString(MdaDefinitionsFittingV6.FunctionsLikeDRVC.Name, XmlConvert.ToString(this.FunctionsLikeDigitalRotaryVC));
            writer.WriteElementString(MdaDefinitionsFittingV6.FunctionsLikeDigitalRotaryTinnitus.Name, XmlConvert.ToString(this.FunctionsLikeDigitalRotaryTinnitus));
            // The EarHookID element carries AcousticPlumbingItemId, matching the binding in
            // BindFields.
            writer.WriteElementString(MdaDefinitionsFittingV6.EarHookID.Name, XmlConvert.ToString(this.AcousticPlumbingItemId));
            writer.WriteElementString(MdaDefinitionsFittingV6.BestFitParameterSetVersion.Name, XmlConvert.ToString(this.BestFitParameterSetVersion));
            writer.WriteElementString(MdaDefinitionsFittingV6.TatraTelephoneBeepTonesLevelOffsetFrom60dB.Name, XmlConvert.ToString(this.TatraTelephoneBeepTonesLevelOffsetFrom60dB));
            // The TatraTelephoneBackCompatHasBeenRun element holds
            // IsTelephoneBeepToneLevelSyncedUp. The next element, TatraTelephoneBeepTonesEnabled,
            // holds TatraTelephoneBeepTonesEnabledPosition.
            writer.WriteElementString(MdaDefinitionsFittingV6.TatraTelephoneBackCompatHasBeenRun.Name, XmlConvert.ToString(this.IsTelephoneBeepToneLevelSyncedUp));
            writer.WriteElementString(MdaDefinitionsFittingV6.TatraTelephoneBeepTonesEnabled.Name, XmlConvert.ToString(this.TatraTelephoneBeepTonesEnabledPosition));
            // The RIC receiver type and the wireless remote style and type are written as
            // integers.
            writer.WriteElementString(MdaDefinitionsFittingV6.RicReceiverType.Name, XmlConvert.ToString((int)this.RICReceiverType));
            writer.WriteElementString(MdaDefinitionsFittingV6.WirelessRemoteStyle.Name, XmlConvert.ToString((int)this.WirelessRemoteStyle));
            writer.WriteElementString(MdaDefinitionsFittingV6.WirelessRemoteType.Name, XmlConvert.ToString((int)this.WirelessRemoteType));
            writer.WriteElementString(MdaDefinitionsFittingV6.E2EAccessoryStreamEnabled.Name, XmlConvert.ToString(this.E2EAccessoryStreamEnabled));
            writer.WriteElementString(MdaDefinitionsFittingV6.E2EMemoryEnabled.Name, XmlConvert.ToString(this.E2EMemoryEnabled));
            writer.WriteElementString(MdaDefinitionsFittingV6.E2EVolumeControlEnabled.Name, XmlConvert.ToString(this.E2EVolumeControlEnabled));
            writer.WriteElementString(MdaDefinitionsFittingV6.E2EMuteEnabled.Name, XmlConvert.ToString(this.E2EMuteEnabled));
            writer.WriteElementString(MdaDefinitionsFittingV6.E2ETinnitusEnabled.Name, XmlConvert.ToString(this.E2ETinnitusEnabled));
            writer.WriteElementString(MdaDefinitionsFittingV6.UseMeasuredRECD.Name, XmlConvert.ToString(this.UseMeasuredRECD));
            writer.WriteElementString(MdaDefinitionsFittingV6.IsRealEarCapable.Name, XmlConvert.ToString(this.IsRealEarCapable));
            writer.WriteElementString(MdaDefinitionsFittingV6.IsTestREMToneLevelSetToPediatric.Name, XmlConvert.ToString(this.IsTestREMToneLevelSetToPediatric));
            writer.WriteElementString(MdaDefinitionsFittingV6.UseAdvancedRealEarModelError.Name, XmlConvert.ToString(this.UseAdvancedRealEarModelError));
            // The soft and average input levels are written as plain integers. ReadXml supplies
            // fallbacks of 50 and 65 for them.
            writer.WriteElementString(MdaDefinitionsFittingV6.SoftAREInputLevel.Name, XmlConvert.ToString(this.SoftAREInputLevel));
            writer.WriteElementString(MdaDefinitionsFittingV6.AverageAREInputLevel.Name, XmlConvert.ToString(this.AverageAREInputLevel));
            // PediatricGroup is written as an integer, and ExperienceManagerLevel as an unsigned
            // number.
            writer.WriteElementString(MdaDefinitionsFittingV6.PediatricGroup.Name, XmlConvert.ToString((int)this.PediatricGroup));
            writer.WriteElementString(MdaDefinitionsFittingV6.ExperienceManagerLevel.Name, XmlConvert.ToString(this.ExperienceManagerLevel));
            // Both experience levels are written from the raw field values. A stored number that
            // the ExperienceLevelGeneration2 getter would turn into Safety is therefore emitted
            // unchanged.
            writer.WriteElementString(MdaDefinitionsFittingV6.ExperienceLevelGeneration2.Name, XmlConvert.ToString((int)this._experienceLevelGeneration2.ValueAsUInt));
            writer.WriteElementString(MdaDefinitionsFittingV6.InitialFitExperienceLevel.Name, XmlConvert.ToString((int)this._initialFitExperienceLevel.ValueAsUInt));
            writer.WriteElementString(MdaDefinitionsFittingV6.VentID.Name, XmlConvert.ToString(this.VentID));
            // HaLockCode is the last element written, and no element follows it.
            writer.WriteElementString(MdaDefinitionsFittingV6.HaLockCode.Name, XmlConvert.ToString(this.HaLockCode));

            // The result is true only if a threshold read in the non-undo block reported a change.
            return dataChanged;
        }

        /// <summary>
        /// Restores the values written by WriteXmlElements, using the same element names. Many
        /// conversions pass a fallback value, and the version elements are read first through
        /// GetElementText. When m_deserializeWithUndo is set, the audiogram and related block is
        /// left as it is.
        /// </summary>
        protected override void ReadXml(XmlElement mdaElement)
        {
            // The development and release versions go through SetDevelopmentVersion and
            // SetReleaseVersion rather than property setters.
            this.SetDevelopmentVersion(XmlConvert.ToUInt32(GetElementText(mdaElement, MdaDefinitionsFittingV6.DevelopmentVersion.Name)));
            this.SetReleaseVersion(XmlConvert.ToUInt32(GetElementText(mdaElement, MdaDefinitionsFittingV6.ReleaseVersion.Name)));
            // ReceiverModelId is parsed as an unsigned integer. Its setter writes without a change
            // check.
            this.ReceiverModelId = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.ReceiverModelId.Name, XmlConvert.ToUInt32);
            this.AutoFitHasRun = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.AutoFitHasRun.Name, Convert.ToBoolean);
            this.IsResetSettingsInProgress = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.IsResetSettingsInProgress.Name, Convert.ToBoolean);
            this.CrosBiCrosDeviceType = mdaElement.ConvertChildTextToEnum<CrosBiCrosDeviceType>(MdaDefinitionsFittingV6.CrosBiCrosDeviceType.Name);
            // This and several later flags are parsed with XmlConvert.ToBoolean, each with an
            // explicit fallback. Flags without a fallback use Convert.ToBoolean.
            this.AllowedToBeReadByAnyZenrovioInspire = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.AllowedToBeReadByAnyZenrovioInspire.Name, XmlConvert.ToBoolean, false);
            // FittingFormula is converted from its integer text to the enum by the generic helper.
            this.FittingFormula = mdaElement.ConvertChildTextToEnum<FittingFormula>(MdaDefinitionsFittingV6.FittingFormula.Name);

            // PatientName is read back as text with Convert.ToString.
            this.PatientName = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.PatientName.Name, Convert.ToString);
            this.DisplayPair = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.DisplayPair.Name, XmlConvert.ToInt32);

            this.RemoteMicEnabled = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.RemoteMicEnabled.Name, Convert.ToBoolean);
            this.MiniMobileEnabled = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.MiniMobileEnabled.Name, Convert.ToBoolean);
            // Each memory environment is parsed as an unsigned integer and cast to
            // MemoryEnvironment without validation. SetMemoryEnvironment calls OnChanged once for
            // each of the eight memories.
            this.SetMemoryEnvironment(0, (MemoryEnvironment)mdaElement.ConvertChildText(MdaDefinitionsFittingV6.MemoryEnvironment0.Name, XmlConvert.ToUInt32));
            this.SetMemoryEnvironment(1, (MemoryEnvironment)mdaElement.ConvertChildText(MdaDefinitionsFittingV6.MemoryEnvironment1.Name, XmlConvert.ToUInt32));
            this.SetMemoryEnvironment(2, (MemoryEnvironment)mdaElement.ConvertChildText(MdaDefinitionsFittingV6.MemoryEnvironment2.Name, XmlConvert.ToUInt32));
            this.SetMemoryEnvironment(3, (MemoryEnvironment)mdaElement.ConvertChildText(MdaDefinitionsFittingV6.MemoryEnvironment3.Name, XmlConvert.ToUInt32));
            this.SetMemoryEnvironment(4, (MemoryEnvironment)mdaElement.ConvertChildText(MdaDefinitionsFittingV6.MemoryEnvironment4.Name, XmlConvert.ToUInt32));
            this.SetMemoryEnvironment(5, (MemoryEnvironment)mdaElement.ConvertChildText(MdaDefinitionsFittingV6.MemoryEnvironment5.Name, XmlConvert.ToUInt32));
            this.SetMemoryEnvironment(6, (MemoryEnvironment)mdaElement.ConvertChildText(MdaDefinitionsFittingV6.MemoryEnvironment6.Name, XmlConvert.ToUInt32));
            this.SetMemoryEnvironment(7, (MemoryEnvironment)mdaElement.ConvertChildText(MdaDefinitionsFittingV6.MemoryEnvironment7.Name, XmlConvert.ToUInt32));
            // This is the counterpart of the m_serializeWithUndo block in WriteXmlElements.
            if (!this.m_deserializeWithUndo)
            {
                // Restore the five fields MDA writes/syncs back to firmware (when applicable)
                this.AudiogramThresholdSource = mdaElement.ConvertChildTextToEnum<AudiogramSource>(MdaDefinitionsFittingV6.AudiogramThresholdSource.Name);
                // Unlike the BCL source below, the threshold and UCL sources are read without a
                // fallback value.
                this.AudiogramUCLSource = mdaElement.ConvertChildTextToEnum<AudiogramSource>(MdaDefinitionsFittingV6.AudiogramUCLSource.Name);

                // Note that for AudiogramBCLSource, the default should be AudiogramSource.NoAudiogram, because if the element is missing in MDA, 
                // it would have thrown an exception "IO error while Getting MDA fromHA".
                this.AudiogramBCLSource = mdaElement.ConvertChildTextToEnum<AudiogramSource>(MdaDefinitionsFittingV6.AudiogramBCLSource.Name, AudiogramSource.NoAudiogram);

                // Side is converted from its integer text like the other enums.
                Side = mdaElement.ConvertChildTextToEnum<Side>(MdaDefinitionsFittingV6.Side.Name);

                // Point types for both air and bone conduction are restored before the threshold
                // loops below.
                DeserializeAudiogramPointTypeForACLCurves(mdaElement);
                DeserializeAudiogramPointTypeForBCLCurves(mdaElement);

                // OnAudiogramChanged is called at this point, after the point types are restored
                // and before any threshold, bone-conduction level or UCL is set.
                OnAudiogramChanged();

                for (int audiogramPointIndex = 0; audiogramPointIndex <= 10; audiogramPointIndex++)
                {
                    // Builds AudiogramThreshold0 through AudiogramThreshold10, matching the names
                    // written by WriteXmlElements.
                    string name = string.Format(CultureInfo.InvariantCulture, "AudiogramThreshold{0}", audiogramPointIndex);
                    int level = mdaElement.ConvertChildText(name, XmlConvert.ToInt32);
                    // A level equal to MDA_NULL_AUDIOGRAM_LEVEL is passed on with overriden set to
                    // true. Any other level is passed with false.
                    bool overriden = (level == MDA_NULL_AUDIOGRAM_LEVEL);
                    // Consume the audiogram change event we'll raise when the overall change is done.  (since we're syncing from MDA, we're writing
                    //           to Firmware memory, which we already have the correct value for)
                    SetAudiogramThreshold(audiogramPointIndex, level, overriden);
                }

                for (int audiogramPointIndex = 0; audiogramPointIndex <= 10; audiogramPointIndex++)
                {
                    string name = string.Format(CultureInfo.InvariantCulture, "BoneConductionThreshold{0}", audiogramPointIndex);
                    int level = mdaElement.ConvertChildText(name, XmlConvert.ToInt32);
                    // The same sentinel test applies to each bone-conduction level read from
                    // BoneConductionThreshold0 to BoneConductionThreshold10.
                    bool overriden = (level == MDA_NULL_AUDIOGRAM_LEVEL);
                    // Consume the audiogram change event we'll raise when the overall change is done.  (since we're syncing from MDA, we're writing
                    //           to Firmware memory, which we already have the correct value for)
                    SetBoneConductionThreshold(audiogramPointIndex, level, overriden);
                }

                for (int uclPointIndex = 0; uclPointIndex <= 10; uclPointIndex++)
                {
                    string name = string.Format(CultureInfo.InvariantCulture, "UCL{0}", uclPointIndex);
                    int level = mdaElement.ConvertChildText(name, XmlConvert.ToInt32);
                    // UCL0 to UCL10 use the same sentinel comparison before SetUCL.
                    bool overriden = (level == MDA_NULL_AUDIOGRAM_LEVEL);
                    // Consume the audiogram change event we'll raise when the overall change is done.  (since we're syncing from MDA, we're writing
                    //           to Firmware memory, which we already have the correct value for)
                    SetUCL(uclPointIndex, level, overriden);
                }
                // Named arguments give HAFirmwareUpgradeState.MdaNotSet as the fallback for the
                // upgrade status.
                this.HAFirmwareUpgradeStatus = mdaElement.ConvertChildTextToEnum<HAFirmwareUpgradeState>(
                        name: MdaDefinitionsFittingV6.HAFirmwareUpgradeStatus.Name,
                        defaultValue: HAFirmwareUpgradeState.MdaNotSet);

                // The test-mode flags and the binaural flag are read without fallback values.
                this.UserTestMode = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.UserTestMode.Name, Convert.ToBoolean);
                this.AidInTestMode = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.AidInTestMode.Name, Convert.ToBoolean);
                this.FittedAsBinaural = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.FittedAsBinaural.Name, Convert.ToBoolean);

                // Both timestamps are parsed in Utc mode, matching how WriteXmlElements wrote
                // them.
                this.FitTime = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.FitTime.Name, 
                    (s) => XmlConvert.ToDateTime(s, XmlDateTimeSerializationMode.Utc));

                this.DataLogClearedTimeInUTC = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.DataLogClearedTimeInUTC.Name, 
                    (s) => XmlConvert.ToDateTime(s, XmlDateTimeSerializationMode.Utc));
            }
            // Levels for memories 0 to 7 go through SetMusicAdaptationLevel. Memories 5 to 7 call
            // OnChanged only when the value differs, and 0 to 4 go to the base class.
            SetMusicAdaptationLevel(0, mdaElement.ConvertChildText(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory0.Name, XmlConvert.ToInt32));
            SetMusicAdaptationLevel(1, mdaElement.ConvertChildText(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory1.Name, XmlConvert.ToInt32));
            SetMusicAdaptationLevel(2, mdaElement.ConvertChildText(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory2.Name, XmlConvert.ToInt32));
            SetMusicAdaptationLevel(3, mdaElement.ConvertChildText(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory3.Name, XmlConvert.ToInt32));
            SetMusicAdaptationLevel(4, mdaElement.ConvertChildText(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory4.Name, XmlConvert.ToInt32));
            SetMusicAdaptationLevel(5, mdaElement.ConvertChildText(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory5.Name, XmlConvert.ToInt32));
            SetMusicAdaptationLevel(6, mdaElement.ConvertChildText(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory6.Name, XmlConvert.ToInt32));
            SetMusicAdaptationLevel(7, mdaElement.ConvertChildText(MdaDefinitionsFittingV6.MusicAdaptationLevelMemory7.Name, XmlConvert.ToInt32));
            // These two receiver-change flags use Convert.ToBoolean without a fallback.
            this.ReceiverChangePromptOccurred = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.ReceiverChangePromptOccurred.Name, Convert.ToBoolean);
            this.ReceiverChangeInProgress = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.ReceiverChangeInProgress.Name, Convert.ToBoolean);
            this.CheckForFittingFormulaConflict = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.CheckForFittingFormulaConflict.Name, XmlConvert.ToBoolean, false);
            this.FirstTargetMatchAppliedToMem6 = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.FirstTargetMatchAppliedToMem6.Name, XmlConvert.ToBoolean, false);
            // AutoAcclimatizationStartLevel is converted to its enum without a fallback value.
            this.AutoAcclimatizationStartLevel = mdaElement.ConvertChildTextToEnum<AutoAcclimatizationStartLevel>(MdaDefinitionsFittingV6.AutoAcclimatizationStartLevel.Name);
            this.AdaptiveExpansionApplied = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.AdaptiveExpansionApplied.Name, XmlConvert.ToBoolean, false);
            // ProcessedAutoPathCondition is the one flag here whose fallback is true rather than
            // false.
            this.ProcessedAutoPathCondition = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.ProcessedAutoPathCondition.Name, Convert.ToBoolean, true);
            this.TouchMemoryAndVolumeControlConfigurationPromptOccurred = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.TouchMemoryAndVolumeControlConfigurationPromptOccurred.Name, XmlConvert.ToBoolean, false);
            this.SubscriptionEnabled = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.SubscriptionEnabled.Name, XmlConvert.ToBoolean, false);
            this.VentSetByInspire = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.VentSetByInspire.Name, XmlConvert.ToBoolean, false);
            this.ChangedByBestFitPro = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.ChangedByBestFitPro.Name, XmlConvert.ToBoolean, false);
            // PushButtonMixed is stored as an integer, not a boolean.
            this.PushButtonMixed = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.PushButtonMixed.Name, XmlConvert.ToInt32);
            this.FunctionsLikeDigitalRotaryVC = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.FunctionsLikeDRVC.Name, XmlConvert.ToBoolean);
            this.FunctionsLikeDigitalRotaryTinnitus = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.FunctionsLikeDigitalRotaryTinnitus.Name, XmlConvert.ToBoolean);
            // The EarHookID element is read into AcousticPlumbingItemId as an unsigned integer.
            this.AcousticPlumbingItemId = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.EarHookID.Name, XmlConvert.ToUInt32);
            this.BestFitParameterSetVersion = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.BestFitParameterSetVersion.Name, XmlConvert.ToInt32);
            this.TatraTelephoneBeepTonesLevelOffsetFrom60dB = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.TatraTelephoneBeepTonesLevelOffsetFrom60dB.Name, XmlConvert.ToInt32);
            this.IsTelephoneBeepToneLevelSyncedUp = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.TatraTelephoneBackCompatHasBeenRun.Name, XmlConvert.ToBoolean);
            this.TatraTelephoneBeepTonesEnabledPosition = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.TatraTelephoneBeepTonesEnabled.Name, XmlConvert.ToInt32);
            // The RIC receiver type falls back to RICReceiverTypeEnum.NoReceiver.
            this.RICReceiverType = mdaElement.ConvertChildTextToEnum<RICReceiverTypeEnum>(MdaDefinitionsFittingV6.RicReceiverType.Name,
                defaultValue: RICReceiverTypeEnum.NoReceiver);
            // The wireless remote style and type are converted to their enums without fallback
            // values.
            this.WirelessRemoteStyle = mdaElement.ConvertChildTextToEnum<WirelessRemoteStyle>(MdaDefinitionsFittingV6.WirelessRemoteStyle.Name);
            this.WirelessRemoteType = mdaElement.ConvertChildTextToEnum<WirelessRemoteType>(MdaDefinitionsFittingV6.WirelessRemoteType.Name);
            // The E2E flags and the real-ear flags that follow use Convert.ToBoolean without
            // fallbacks.
            this.E2EAccessoryStreamEnabled = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.E2EAccessoryStreamEnabled.Name, Convert.ToBoolean);
            this.E2EMemoryEnabled = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.E2EMemoryEnabled.Name, Convert.ToBoolean);
            this.E2EVolumeControlEnabled = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.E2EVolumeControlEnabled.Name, Convert.ToBoolean);
            this.E2EMuteEnabled = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.E2EMuteEnabled.Name, Convert.ToBoolean);
            this.E2ETinnitusEnabled = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.E2ETinnitusEnabled.Name, Convert.ToBoolean);
            this.UseMeasuredRECD = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.UseMeasuredRECD.Name, Convert.ToBoolean);
            this.IsRealEarCapable = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.IsRealEarCapable.Name, Convert.ToBoolean);
            this.IsTestREMToneLevelSetToPediatric = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.IsTestREMToneLevelSetToPediatric.Name, Convert.ToBoolean);
            this.UseAdvancedRealEarModelError = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.UseAdvancedRealEarModelError.Name, Convert.ToBoolean);
            // Numeric fallbacks: 50 for the soft input level and 65 for the average one.
            this.SoftAREInputLevel = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.SoftAREInputLevel.Name, XmlConvert.ToInt32, defaultValue: 50);
            this.AverageAREInputLevel = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.AverageAREInputLevel.Name, XmlConvert.ToInt32, defaultValue: 65);
            // PediatricGroup falls back to PediatricGroup.Unknown.
            this.PediatricGroup = mdaElement.ConvertChildTextToEnum<PediatricGroup>(MdaDefinitionsFittingV6.PediatricGroup.Name, defaultValue: PediatricGroup.Unknown);
            // ExperienceManagerLevel falls back to 2.
            this.ExperienceManagerLevel = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.ExperienceManagerLevel.Name, XmlConvert.ToUInt32, 2u);
            // VentID and HaLockCode are read as plain integers.
            this.VentID = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.VentID.Name, XmlConvert.ToInt32);
            this.HaLockCode = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.HaLockCode.Name, XmlConvert.ToInt32);

            // The EarpieceID and EarbudID elements are read through the typed EarpieceType and
            // EarbudType setters, each falling back to None. Those setters call OnChanged only on
            // a real change.
            this.EarpieceType = mdaElement.ConvertChildTextToEnum<EarpieceType>(name: MdaDefinitionsFittingV6.EarpieceID.Name, defaultValue: EarpieceType.None);
            this.EarbudType = mdaElement.ConvertChildTextToEnum<EarbudType>(name: MdaDefinitionsFittingV6.EarbudID.Name, defaultValue: EarbudType.None);
            // Falls back to NoneHidden. The setter stores the converted value without the
            // Enum.IsDefined check that the getter applies.
            this.ExperienceLevelGeneration2 = mdaElement.ConvertChildTextToEnum<ExperienceLevelGeneration2>(name: MdaDefinitionsFittingV6.ExperienceLevelGeneration2.Name, defaultValue: ExperienceLevelGeneration2.NoneHidden);
            // InitialFitExperienceLevel falls back to Unset.
            this.InitialFitExperienceLevel = mdaElement.ConvertChildTextToEnum<InitialFitExperienceLevel>(name: MdaDefinitionsFittingV6.InitialFitExperienceLevel.Name, defaultValue: InitialFitExperienceLevel.Unset);
            // The tinnitus-in-any-memory flag is restored last, with a fallback of false.
            IsTinnitusEnabledInAnyMemory = mdaElement.ConvertChildText(MdaDefinitionsFittingV6.IsTinnitusEnabledInAnyMemory.Name, Convert.ToBoolean, defaultValue: false);
        }

        /// <summary>
        /// Sets IsReceiveSignalMemoryEnvOutOfSync to true when any of memories 0 to 3 holds an
        /// environment that EnumExtensions.IsNonSupportedReceiveStreamOffsetEnvironment flags.
        /// Otherwise it sets the property to false. Memories 4 to 7 are not examined.
        /// </summary>
        private void CheckValues()
        {
            // The flag starts false, so each run overwrites the previous result rather than
            // accumulating into it.
            bool nonSupportedValueFound = false;
            // The receive stream can no longer handle fades between mic configs.  TMV is only supported if you have multiple mem envs in a particular mic config to fade to/from.
            if (EnumExtensions.IsNonSupportedReceiveStreamOffsetEnvironment(GetMemoryEnvironment(0)) ||
                EnumExtensions.IsNonSupportedReceiveStreamOffsetEnvironment(GetMemoryEnvironment(1)) ||
                EnumExtensions.IsNonSupportedReceiveStreamOffsetEnvironment(GetMemoryEnvironment(2)) ||
                EnumExtensions.IsNonSupportedReceiveStreamOffsetEnvironment(GetMemoryEnvironment(3)))
            {
                // The || chain stops at the first flagged memory, but the outcome is the same
                // whichever memory matched.
                nonSupportedValueFound = true;
            }

            // Assigned on every call, so a rebind with supported environments clears an earlier
            // true.
            this.IsReceiveSignalMemoryEnvOutOfSync = nonSupportedValueFound;
        }

        /// <summary>
        /// Returns the per-memory state as a two-entry list: the memory environment as an integer
        /// first, then the music adaptation level. For example, source 6 yields the list
        /// [(int)environment of memory 6, level of memory 6]. OnSetFittingMDAMemorySpecificFields
        /// reads the entries back in that order.
        /// </summary>
        protected override IList<int> OnGetFittingMDAMemorySpecificFields(int sourceMemoryIndex)
        {
            // Only indexes 0 to 7 are accepted. An index of 8 or -1 throws AudiologyException
            // before any field is read.
            if ((sourceMemoryIndex < 0) || (sourceMemoryIndex > 7))
            {
                throw new AudiologyException(
                    string.Format(CultureInfo.CurrentCulture, "FittingMDA cannot copy memory data from source MemoryIndex {0}.  MemoryIndex invalid.", sourceMemoryIndex));
            }
            // The order of these two entries is the contract with
            // OnSetFittingMDAMemorySpecificFields, which takes state[0] as the environment and
            // state[1] as the level.
            return new List<Int32>
            {
                (Int32)this.GetMemoryEnvironment(sourceMemoryIndex),
                this.GetMusicAdaptationLevel(sourceMemoryIndex),
            };
        }

        /// <summary>
        /// Applies a list produced by OnGetFittingMDAMemorySpecificFields to another memory. state
        /// must hold at least two entries, and the index is checked before state is touched.
        /// </summary>
        protected override void OnSetFittingMDAMemorySpecificFields(int destMemoryIndex, IList<int> state)
        {
            if ((destMemoryIndex < 0) || (destMemoryIndex > 7))
            {
                // Out-of-range destinations raise AudiologyException. The accessors themselves
                // raise ArgumentException.
                throw new AudiologyException(
                    string.Format(CultureInfo.CurrentCulture, "FittingMDA cannot copy memory data to destination MemoryIndex {0}.  MemoryIndex invalid.", destMemoryIndex));
            }
            // Setting the environment calls OnChanged unconditionally. The level on the next line
            // triggers OnChanged only if it differs, and only for memories 5 to 7.
            this.SetMemoryEnvironment(destMemoryIndex, (MemoryEnvironment)state[0]);
            this.SetMusicAdaptationLevel(destMemoryIndex, state[1]);
        }

        /// <summary>
        /// Reports 6 as the breaking version for this layout.
        /// </summary>
        protected override uint CurrentBreakingVersion
        {
            // A fixed value that does not depend on the bound data.
            get { return 6; }
        }

        /// <summary>
        /// Set by CheckValues during binding and cleared by ReceiveSignalMemoryEnvSyncedUp. No
        /// other member in this class writes it.
        /// </summary>
        public bool IsReceiveSignalMemoryEnvOutOfSync { get; private set; }

        /// <summary>
        /// Marks the receive signal memory environments as synced up.
        /// </summary>
        public void ReceiveSignalMemoryEnvSyncedUp()
        {
            // Only the flag is cleared, and the memory environments themselves stay as they are.
            this.IsReceiveSignalMemoryEnvOutOfSync = false;
        }
        #endregion Protected methods

        #region Public properties
        /// <summary>
        /// FittingMda only accounts for 8 of the 10 memories in firmware.  This function helps pass memoryIndex.
        /// </summary>
        /// <param name="memoryIndex"></param>
        /// <returns></returns>
        public override MemoryEnvironment GetMemoryEnvironment(int memoryIndex)
        {
            // Each index maps to one bound field, and the raw number is cast to MemoryEnvironment
            // without checking that it is defined. Indexes outside 0 to 7 throw ArgumentException.
            switch (memoryIndex)
            {
                case 0:
                    return (MemoryEnvironment)_memoryEnvironment0.ValueAsUInt;
                case 1:
                    return (MemoryEnvironment)_memoryEnvironment1.ValueAsUInt;
                case 2:
                    return (MemoryEnvironment)_memoryEnvironment2.ValueAsUInt;
                case 3:
                    return (MemoryEnvironment)_memoryEnvironment3.ValueAsUInt;
                case 4:
                    return (MemoryEnvironment)_memoryEnvironment4.ValueAsUInt;
                case 5:
                    return (MemoryEnvironment)_memoryEnvironment5.ValueAsUInt;
                case 6:
                    return (MemoryEnvironment)_memoryEnvironment6.ValueAsUInt;
                case 7:
                    return (MemoryEnvironment)_memoryEnvironment7.ValueAsUInt;
                default:
                    // The message includes the rejected index, for example 8.
                    throw new ArgumentException("Only support memory index up to 7 for Memory Environment. Sent in " + memoryIndex);
            }

        }

        /// <summary>
        /// Writes the environment as its unsigned value into the field for that memory, then calls
        /// OnChanged. An invalid index throws before anything is written or notified.
        /// </summary>
        public override void SetMemoryEnvironment(int memoryIndex, MemoryEnvironment value)
        {
            switch (memoryIndex)
            {
                case 0:
                    _memoryEnvironment0.ValueAsUInt = (UInt32)value;
                    break;
                case 1:
                    _memoryEnvironment1.ValueAsUInt = (UInt32)value;
                    break;
                case 2:
                    _memoryEnvironment2.ValueAsUInt = (UInt32)value;
                    break;
                case 3:
                    _memoryEnvironment3.ValueAsUInt = (UInt32)value;
                    break;
                case 4:
                    _memoryEnvironment4.ValueAsUInt = (UInt32)value;
                    break;
                case 5:
                    _memoryEnvironment5.ValueAsUInt = (UInt32)value;
                    break;
                case 6:
                    _memoryEnvironment6.ValueAsUInt = (UInt32)value;
                    break;
                case 7:
                    _memoryEnvironment7.ValueAsUInt = (UInt32)value;
                    break;
                default:
                    throw new ArgumentException("Only support memory index up to 7 for Memory Environment. Sent in " + memoryIndex);
            }
            // Reached for every valid index, even when the new value equals the old one.
            // SetMusicAdaptationLevel, by contrast, calls OnChanged only on a difference.
            OnChanged();
        }



        /// <summary>
        /// Memories 0 to 4 are delegated to the base class, and 5 to 7 return the local field's
        /// unsigned value cast to int. Other indexes throw ArgumentException.
        /// </summary>
        public override int GetMusicAdaptationLevel(int memoryIndex)
        {
            switch (memoryIndex)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                    return base.GetMusicAdaptationLevel(memoryIndex);
                case 5:
                    return (int)(_musicAdaptationLevelMemory5.ValueAsUInt);
                case 6:
                    return (int)(_musicAdaptationLevelMemory6.ValueAsUInt);
                case 7:
                    return (int)(_musicAdaptationLevelMemory7.ValueAsUInt);
                default:
                    throw new ArgumentException("Only support memory index up to 7 for music adaptation level. Sent in " + memoryIndex);
            }

        }

        /// <summary>
        /// Memories 0 to 4 go to the base class and return at once. For 5 to 7, the matching field
        /// is chosen and written only when it differs. The value is cast to uint first, so -1
        /// compares and is stored as 4294967295 in uintValue.
        /// </summary>
        public override void SetMusicAdaptationLevel(int memoryIndex, int value)
        {
            uint uintValue = (uint)value;
            // Every case either assigns this, returns or throws, so it is non-null when the
            // comparison below runs.
            BitMaskField musicAdaptationLevelMemory = null;
            switch (memoryIndex)
            {
                case 0:
                case 1:
                case 2:
                case 3:
                case 4:
                    // The return skips the local comparison, leaving any change notification for
                    // these memories to the base implementation.
                    base.SetMusicAdaptationLevel(memoryIndex, value);
                    return;
                case 5:
                    musicAdaptationLevelMemory = _musicAdaptationLevelMemory5;
                    break;
                case 6:
                    musicAdaptationLevelMemory = _musicAdaptationLevelMemory6;
                    break;
                case 7:
                    musicAdaptationLevelMemory = _musicAdaptationLevelMemory7;
                    break;
                default:
                    throw new ArgumentException("Only support memory index up to 7 for music adaptation level. Sent in " + memoryIndex);

            }
            // Writing only on a difference means that restoring the same level, for example during
            // ReadXml, does not call OnChanged.
            if (musicAdaptationLevelMemory.ValueAsUInt != uintValue)
            {
                musicAdaptationLevelMemory.ValueAsUInt = uintValue;
                OnChanged();
            }
        }
        #endregion Public properties

        /// <summary>
        /// Any nonzero version returns the same size. Zero throws
        /// MdaHasInvalidDevelopmentVersionException, the same exception BindFields uses.
        /// </summary>
        public override int GetMdaSize(uint nonBreakingVersion)
        {
            // Binding is based on the development version
            if (nonBreakingVersion == 0)
            {
                throw new MdaHasInvalidDevelopmentVersionException("FittingMda[FittingMdaV1] has Invalid Development Version: 0");
            }
            else
            {
                // The size is a constant and is independent of nonBreakingVersion.
                return 171;
            }
        }

        #region Handling New Fittingmda properties for V4
        /// <summary>
        /// Gets or sets the <see cref="ReceiverModelId"/> member.
        /// </summary>
        public uint ReceiverModelId
        {
            // Reads the raw unsigned value of the receiver model field.
            get { return _receiverModelId.ValueAsUInt; }
            // Writes straight through, with no comparison and no OnChanged call, unlike the V5
            // setters below.
            set { _receiverModelId.ValueAsUInt = value; }
        }

        #endregion Handling New Fittingmda properties for V4

        #region Handling New Fittingmda properties for V5
        /// <summary>
        /// Gets or sets the <see cref="CrosBiCrosDeviceType"/> member.
        /// </summary>
        public CrosBiCrosDeviceType CrosBiCrosDeviceType
        {
            // Casts the raw number to the enum without checking that it is defined.
            get { return (CrosBiCrosDeviceType)_crosBiCrosDeviceType.ValueAsUInt; }
            // Like ReceiverModelId, this writes without a change check or OnChanged.
            set { _crosBiCrosDeviceType.ValueAsUInt = (UInt32)value; }
        }

        /// <summary>
        /// Gets or sets the <see cref="EarpieceType"/> member.
        /// </summary>
        public EarpieceType EarpieceType
        {
            // Casts the stored EarpieceID number to EarpieceType without validation.
            get { return (EarpieceType)_earpieceID.ValueAsUInt; }
            set
            {
                // Comparing with the current value means OnChanged runs only when the stored
                // number actually changes.
                if (value != EarpieceType)
                {
                    _earpieceID.ValueAsUInt = (UInt32)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="EarbudType"/> member.
        /// </summary>      
        public EarbudType EarbudType
        {
            // EarbudType follows the same pattern over the EarbudID field.
            get { return (EarbudType)_earbudID.ValueAsUInt; }
            set
            {
                // An unchanged value leaves the field alone and skips OnChanged.
                if (value != EarbudType)
                {
                    _earbudID.ValueAsUInt = (UInt32)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="IsTinnitusEnabledInAnyMemory"/> member.
        /// </summary>
        public bool IsTinnitusEnabledInAnyMemory
        {
            // Reads the stored bit as a boolean.
            get { return _isTinnitusEnabledInAnyMemory.ValueAsBool; }
            set
            {
                // OnChanged runs only on an actual flip of the flag.
                if (value != IsTinnitusEnabledInAnyMemory)
                {
                    _isTinnitusEnabledInAnyMemory.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets <see cref="IsResetSettingsInProgress"/> value.
        /// </summary>
        public bool IsResetSettingsInProgress
        {
            // The reset-in-progress flag is read from its field as a boolean.
            get { return _isResetSettingsInProgress.ValueAsBool; }
            set
            {
                // Same change-only pattern: the field is written and OnChanged called only when
                // the value flips.
                if (value != IsResetSettingsInProgress)
                {
                    _isResetSettingsInProgress.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the control functions like a digital rotary tinnitus control.
        /// </summary>
        public bool FunctionsLikeDigitalRotaryTinnitus
        {
            // Reads the field that BindFields binds to the FunctionsLikeDigitalRotaryTinnitus
            // definition.
            get { return _functionsLikeDigitalRotaryTinnitus.ValueAsBool; }
            set
            {
                // Compares against the field directly rather than through the getter. The effect
                // is the same.
                if (_functionsLikeDigitalRotaryTinnitus.ValueAsBool != value)
                {
                    _functionsLikeDigitalRotaryTinnitus.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets whether E2E accessory streaming is enabled.
        /// </summary>
        public bool E2EAccessoryStreamEnabled
        {
            // Reads the E2E accessory stream flag from its field.
            get { return _e2eAccessoryStreamEnabled.ValueAsBool; }
            set
            {
                // The field is written and OnChanged called only when the flag differs from the
                // stored one.
                if (_e2eAccessoryStreamEnabled.ValueAsBool != value)
                {
                    _e2eAccessoryStreamEnabled.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        #endregion Handling New Fittingmda properties for V5

        #region  Handling Fittingmda properties for V6

        /// <summary>
        /// Builds a new field over the buffer passed in, not over base.ByteBuffer, using the same
        /// definition BindFields uses for _developmentVersionField.
        /// </summary>
        protected override BitMaskField GetDevelopmentVersionFieldInstance(IByteBuffer byteBuffer)
        {
            return new BitMaskField(MdaDefinitionsFittingV6.DevelopmentVersion, byteBuffer);
        }

        /// <summary>
        /// The release-version counterpart, built over the given buffer with the version 6
        /// definition.
        /// </summary>
        protected override BitMaskField GetReleaseVersionFieldInstance(IByteBuffer byteBuffer)
        {
            return new BitMaskField(MdaDefinitionsFittingV6.ReleaseVersion, byteBuffer);
        }

        /// <summary>
        /// The getter maps any stored number that the enum does not define to Safety, so callers
        /// always receive a defined value. The setter stores the value as it is and calls OnChanged
        /// only on a change.
        /// </summary>
        public ExperienceLevelGeneration2 ExperienceLevelGeneration2
        {
            get
            {
                // The raw number is read as int so that Enum.IsDefined can test it against the
                // enum's values.
                int enumValue = (int)this._experienceLevelGeneration2.ValueAsUInt;

                // Check to make sure the enum value is valid.
                if (!Enum.IsDefined(typeof(ExperienceLevelGeneration2), enumValue))
                {
                    // Unknown.  Default to safe.
                    enumValue = (int)ExperienceLevelGeneration2.Safety;
                }
                // This is either the stored value when it is defined, or Safety.
                return (ExperienceLevelGeneration2)enumValue;
            }
            set
            {
                // No validation happens on write. An undefined value passed in is stored and later
                // read back as Safety.
                if (this._experienceLevelGeneration2.ValueAsUInt != (uint)value)
                {
                    this._experienceLevelGeneration2.ValueAsUInt = (uint)value;
                    OnChanged();
                }
            }
        }
        /// <summary>
        /// Raw access to the stored experience level, so that legacy experience levels can be stored without validation.
        /// </summary>
        public int ExperienceLevelGeneration2TechToolbox
        {
            // Shares _experienceLevelGeneration2 with the typed property but skips validation. A
            // stored number that the enum does not define reads back unchanged here, while
            // ExperienceLevelGeneration2 reports Safety for it.
            get
            {
                int enumValue = (int)this._experienceLevelGeneration2.ValueAsUInt;
                return enumValue;
            }
            set
            {
                // Compares as int and writes the value cast to uint, so a negative input such as
                // -1 is stored as 4294967295.
                if ((int)this._experienceLevelGeneration2.ValueAsUInt != value)
                {
                    this._experienceLevelGeneration2.ValueAsUInt = (uint)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Unlike ExperienceLevelGeneration2, the getter returns the raw number cast to the enum
        /// without checking that it is defined.
        /// </summary>
        public InitialFitExperienceLevel InitialFitExperienceLevel
        {
            get
            {
                int enumValue = (int)this._initialFitExperienceLevel.ValueAsUInt;

                return (InitialFitExperienceLevel)enumValue;
            }
            set
            {
                // The value is written and OnChanged called only when it differs from the stored
                // number.
                if (this._initialFitExperienceLevel.ValueAsUInt != (uint)value)
                {
                    this._initialFitExperienceLevel.ValueAsUInt = (uint)value;
                    OnChanged();
                }
            }
        }

        #endregion  Handling Fittingmda properties for V6
    }
}
