/*
 * Maps a 66-byte fitting record for one hearing-aid side onto named properties and converts that
 * record to and from XML. Each property is backed by a BitMaskField placed at a fixed byte and bit
 * position inside the shared ByteBuffer. Construction attaches a buffer, binds every field in
 * BindFields and then writes starting values in LoadDefaultValues, so properties can only be used
 * once both have run. Most setters write the buffer only when the stored bits differ, then call
 * OnChanged, and a few also raise their own events. The air-conduction, bone-conduction and UCL
 * curves are each kept as eleven 6-bit codes and are exchanged with Audiogram objects through
 * GetAudiogramCopy and PutAudiogramIntoMDA. The nested FieldsToStore snapshot saves and restores
 * exactly the fields that undo-aware XML reading and writing leave out.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Xml;
using Zenrovio.Framework;
using Zenrovio.Framework.IO;
using Zenrovio.Framework.Logging;
using Zenrovio.Framework.Xml;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.TargetGeneration;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
 /// <summary>
 /// Concrete fitting MDA for development versions 1 to 3, the only versions GetMdaSize accepts.
 /// Several fields it binds are inherited from FittingMdaBase rather than declared here: the
 /// experience manager level, the lock code, the per-memory spectrum, expansion and tie flags, and
 /// the read-access flag. OnChanged, ByteBuffer, the version setters and the undo flags
 /// m_serializeWithUndo and m_deserializeWithUndo also come from the base, and this class calls
 /// them throughout.
 /// </summary>
 [Obfuscation(Exclude = true, ApplyToMembers = false)]
    internal class FittingMdaV1 : FittingMdaBase, IFittingMdaV1
    {
        /// <summary>
        /// Snapshot created by SaveFieldsBeforeUndo and consumed by RestoreFieldsAfterUndo. It
        /// stays null until the first save, so a restore must always follow a save on the same
        /// instance.
        /// </summary>
        private FieldsToStore _saver;
        /// <summary>
        /// Table from InputLevel to the four dB values that a 2-bit ARE field can encode. It is
        /// built on first use and only ever read through InputLevelValueMappings, which builds it
        /// under _InputLevelValueMappings_Lock.
        /// </summary>
        private static Dictionary<InputLevel, int[]> _InputLevelValueMappings;
        /// <summary>
        /// Shared shape of SetUCLByFrequency, SetAudiogramThresholdByFrequency and
        /// SetBoneConductionThresholdByFrequency. It lets PutCurveIntoMDA fill any of the three
        /// curves with one routine; nullPoint true makes the setter store the null code whatever
        /// value is passed.
        /// </summary>
        private delegate void SetCurveValueByFrequency(int frequency, int value, bool nullPoint);
        /// <summary>
        /// Despite the parameter name, PutCurveIntoMDA passes an audiogram index (the result of
        /// GetAudiogramIndexByFrequency) to this delegate. That matches the index parameter of
        /// SetACAudiogramPointType and SetBCAudiogramPointType.
        /// </summary>
        private delegate void SetCurvePointTypeByFrequency(int frequency, AudiogramPointType audiogramPointType);

        /// <summary>
        /// Used only by GetMdaSize, which logs an unsupported development version as a warning just
        /// before throwing.
        /// </summary>
        private static readonly ILog m_log = BasicLogManager.GetLogger(typeof(IFittingMdaV1));

        // Instantiate BitMaskFields for all of the elements in the MDA.
        protected BitMaskField _fittingFormula;
        /// <summary>
        /// Backing store for FitTime: a 32-bit count of whole seconds since the Unix epoch, bound
        /// at bytes 60 to 63.
        /// </summary>
        protected BitMaskField _fitTime;
        /// <summary>
        /// Backing store for DataLogClearedTimeInUTC: a 32-bit count of whole seconds from the
        /// epoch that property constructs, bound from byte 33 bit 2.
        /// </summary>
        protected BitMaskField _dataLogClearedTimeInUTC;
        /// <summary>
        /// Twelve 4-bit crossover fields, three per memory. They are reached only through the
        /// nested switches in GetMemoryCrossover and SetMemoryCrossover, so adding a crossover
        /// means extending both switches.
        /// </summary>
        private BitMaskField _memory0Crossover0;
        private BitMaskField _memory0Crossover1;
        private BitMaskField _memory0Crossover2;
        private BitMaskField _memory1Crossover0;
        private BitMaskField _memory1Crossover1;
        private BitMaskField _memory1Crossover2;
        private BitMaskField _memory2Crossover0;
        private BitMaskField _memory2Crossover1;
        private BitMaskField _memory2Crossover2;
        private BitMaskField _memory3Crossover0;
        private BitMaskField _memory3Crossover1;
        private BitMaskField _memory3Crossover2;
        /// <summary>
        /// Low four bits of each memory's environment code. The upper two bits live in the matching
        /// _memoryEnvironmentN_MSBits field, and GetMemoryEnvironment, SetMemoryEnvironment and
        /// ReadXml treat the pair as one 6-bit value.
        /// </summary>
        protected BitMaskField _memoryEnvironment0;
        protected BitMaskField _memoryEnvironment1;
        protected BitMaskField _memoryEnvironment2;
        protected BitMaskField _memoryEnvironment3;
        /// <summary>
        /// 16-bit field spanning bytes 31 to 33. ReadXml and WriteXml carry it whether or not undo
        /// mode is on.
        /// </summary>
        private BitMaskField _sessionID;
        /// <summary>
        /// One bit: 0 means Right and 1 means Left, as decoded by the Side property.
        /// </summary>
        protected BitMaskField _side;
        protected BitMaskField _fittedAsBinaural;
        /// <summary>
        /// Eleven 6-bit air-conduction threshold codes. List position equals audiogram index 0 to
        /// 10, because BindFields appends them in that order. The raw value 0x3F (all six bits set)
        /// marks a null point.
        /// </summary>
        protected readonly List<BitMaskField> _acThresholds = new List<BitMaskField>(11);
        /// <summary>
        /// UCL codes, laid out and null-marked like _acThresholds, with list position equal to
        /// audiogram index.
        /// </summary>
        protected readonly List<BitMaskField> _ucls = new List<BitMaskField>(11);
        /// <summary>
        /// Bone-conduction codes laid out like _acThresholds. GetBoneConductionThreshold
        /// additionally treats the all-zero case as an empty curve.
        /// </summary>
        protected readonly List<BitMaskField> _bcThresholds = new List<BitMaskField>(11);
        protected BitMaskField _audiogramThresholdSource;
        protected BitMaskField _audiogramUCLSource;
        /// <summary>
        /// One bit per audiogram index for each curve's point type. On read,
        /// GetACAudiogramPointType and GetBCAudiogramPointType replace the stored bit with
        /// OutOfRange whenever the level is 125.
        /// </summary>
        protected readonly List<BitMaskField> _acAudiogramPointTypes = new List<BitMaskField>(11);
        protected readonly List<BitMaskField> _bcAudiogramPointTypes = new List<BitMaskField>(11);
        private BitMaskField _UIReserveGainControlSetting;
        protected BitMaskField _aidInTestMode;
        protected BitMaskField _userTestMode;
        protected BitMaskField _acousticPlumbingItemId;
        /// <summary>
        /// Only reachable through the AFIStateIsValid property; neither ReadXml nor WriteXml
        /// carries it, so it survives only in the binary buffer.
        /// </summary>
        protected BitMaskField _AFIStateIsValid;
        protected BitMaskField _BestFitParameterSetVersion;
        protected BitMaskField _useMeasuredRECD;
        protected BitMaskField _useAdvancedRealEarModelError;
        protected BitMaskField _autoFitHasRun;
        /// <summary>
        /// 4-bit field at byte 40; exposed through the overriding ReminderDateInterval property.
        /// </summary>
        private BitMaskField _reminderDateInterval;
        protected BitMaskField _audiogramBCLSource;
        protected BitMaskField _HAFirmwareUpgradeStatus;
        protected BitMaskField _processedAutoPathCondition;
        protected BitMaskField _receiverChangePromptOccurred;
        protected BitMaskField _receiverChangeInProgress;
        protected BitMaskField _isRealEarCapable;
        protected BitMaskField _isTestREMToneLevelSetToPediatric;
        /// <summary>
        /// Upper two bits of each memory environment, packed at consecutive bit positions from byte
        /// 50 bit 3. The third one crosses from byte 50 into byte 51.
        /// </summary>
        private BitMaskField _memoryEnvironment0_MSBits;
        private BitMaskField _memoryEnvironment1_MSBits;
        private BitMaskField _memoryEnvironment2_MSBits;
        private BitMaskField _memoryEnvironment3_MSBits;
        /// <summary>
        /// Both ARE fields hold a 2-bit RelativeInputLevelValue index into InputLevelValueMappings,
        /// not a dB value; the properties translate in both directions.
        /// </summary>
        protected BitMaskField _softAREInputLevel;
        protected BitMaskField _averageAREInputLevel;
        protected BitMaskField _tatraTelephoneBeepTonesEnabled;
        /// <summary>
        /// Written only through the private setter of
        /// PreEvanstonTatraTelephoneBeepTonesLevelPosition, which ReadXml is the only caller of.
        /// </summary>
        private BitMaskField _tatraTelephoneBeepTonesLevel;
        protected BitMaskField _tatraTelephoneBeepTonesLevelOffsetFrom60dB;
        protected BitMaskField _tatraTelephoneBackCompatHasBeenRun;
        protected BitMaskField _touchMemoryAndVolumeControlConfigurationPromptOccurred;
        protected BitMaskField _pediatricGroup;
        protected BitMaskField _subscriptionEnabled;
        protected BitMaskField _changedByBestFitPro;
        protected BitMaskField _ventID;
        protected BitMaskField _ventSetByInspire;
        protected BitMaskField _ricReceiverType;
        protected BitMaskField _adaptiveExpansionApplied;
        protected BitMaskField _checkForFittingFormulaConflict;

        /// <summary>
        /// LoadDefaultValues stamps both constants into the buffer. _currentDevelopmentVersion also
        /// chooses the internal buffer size, the field layout bound by the constructor and the size
        /// from GetMdaSizeInstance().
        /// </summary>
        private const uint _currentReleaseVersion = 1;
        private const uint _currentDevelopmentVersion = 3;

        /// <summary>
        /// Construct a new MDA and allocates a new buffer internally.
        /// </summary>
        public FittingMdaV1()
        {
        }

        /// <summary>
        /// Construct a new MDA using the provided buffer.
        /// </summary>
        /// <param name="byteBuffer">buffer to use in the internal MDA</param>
        public FittingMdaV1(IByteBuffer byteBuffer)
        {
            // With no buffer, an internal buffer is allocated for the current development version;
            // a supplied buffer is attached as given.
            if (byteBuffer != null)
            {
                AttachToBuffer(byteBuffer);
            }
            else 
            {
                AttachToInternalBuffer(_currentDevelopmentVersion);
            }
            // Binding always uses the current layout, whatever version a supplied buffer carries.
            // It must come before LoadDefaultValues, which writes through the bound fields; the
            // parameterless constructor does neither step.
            BindFields(_currentDevelopmentVersion);
            LoadDefaultValues();
        }

        /// <summary>
        /// AcousticPlumbingItemChanged fires from the AcousticPlumbingItemId setter.
        /// UseMeasuredRECDChanged and UseAdvancedRealEarModelErrorChanged fire from their matching
        /// setters, each before OnChanged.
        /// </summary>
        public event System.EventHandler AcousticPlumbingItemChanged;
        public event System.EventHandler UseMeasuredRECDChanged;
        public event System.EventHandler UseAdvancedRealEarModelErrorChanged;

        /// <summary>
        /// Subscribers receive the air-conduction curve for the current Side, taken from a
        /// processed copy that GetAudiogramCopy builds at the moment of raising.
        /// </summary>
        public event System.EventHandler<ACAudiogramChangedEventArgs> AudiogramChanged;

        /// <summary>
        /// Raised when AcousticPlumbingItemId changes, and when SetAudiogramThreshold changes the
        /// code at index 2.
        /// </summary>
        public event System.EventHandler TwoStateOutputModeUpdateNeeded;

        
        /// <summary>
        /// Inform analysers that the AcousticPlumbingItem has changed
        /// </summary>
        protected void OnAcousticPlumbingItemChanged()
        {
            // Nothing is raised while the inherited _enableAcousticPlumbingItemChangedEvent flag
            // is false, even though the id did change.
            if (AcousticPlumbingItemChanged != null && _enableAcousticPlumbingItemChangedEvent)
            {
                AcousticPlumbingItemChanged(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Inform analysers that the audiogram has changed
        /// </summary>
        protected void OnAudiogramChanged()
        {
            // The flag and subscriber check come first, so GetAudiogramCopy and its processing run
            // only when someone will receive the result. The inherited
            // _enableAudiogramChangedEvent flag can suppress the event entirely.
            if (_enableAudiogramChangedEvent && AudiogramChanged != null)
            {
                var audiogram = GetAudiogramCopy();
                // GetAudiogramCopy performs processing by default, so the curve passed on is the
                // processed one, not the raw stored thresholds.
                AudiogramChanged(this, new ACAudiogramChangedEventArgs(audiogram.GetATLCurve(Side)));
            }
        }

        /// <summary>
        /// Inform the world that the MDA has been changed
        /// </summary>
        /// <remarks >
        /// This fires when the event is triggered by the the property of the 
        /// FittingMDA!!!  Do not use an abstract base class for events. Use
        /// For this you would have no control over it.  Instead use a protected method
        /// to do the same. 
        /// </remarks >
        protected void OnUseMeasuredRECDChanged()
        {
            // Raised by the UseMeasuredRECD setter before OnChanged, so handlers see the new value
            // before the general change notification.
            if (UseMeasuredRECDChanged != null)
            {
                UseMeasuredRECDChanged(this, System.EventArgs.Empty);
            }
        }

        /// <summary>
        /// Inform the world that the MDA has been changed
        /// </summary>
        /// <remarks >
        /// This fires when the event is triggered by the the property of the 
        /// FittingMDA!!!  Do not use an abstract base class for events. Use
        /// For this you would have no control over it.  Instead use a protected method
        /// to do the same. 
        /// </remarks >
        protected void OnUseAdvancedRealEarModelErrorChanged()
        {
            // Raised by the UseAdvancedRealEarModelError setter before OnChanged, in the same
            // order as the RECD event.
            if (UseAdvancedRealEarModelErrorChanged != null)
            {
                UseAdvancedRealEarModelErrorChanged(this, System.EventArgs.Empty);
            }
        }

        protected void OnTwoStateOutputModeUpdateNeeded()
        {
            // The null check skips the call when no handler is attached; the method is used by the
            // AcousticPlumbingItemId setter and by SetAudiogramThreshold for index 2.
            if (TwoStateOutputModeUpdateNeeded != null)
            {
                TwoStateOutputModeUpdateNeeded(this, System.EventArgs.Empty);
            }
        }
        /// <summary>
        /// Get the Size, in bytes, of the MDA, given a development version.
        /// </summary>
        /// <param name="developmentVersion">Development Version of the MDA</param>
        /// <returns>Size of the MDA typecast to an Integer.</returns>
        public override int GetMdaSize(uint developmentVersion)
        {
            // Every supported version gives 66 bytes. That matches the layout in BindFields, whose
            // last field (AdaptiveExpansionApplied) sits at byte 65 bit 2, so bytes 0 to 65 are in
            // use.
            int size = 0;
            switch (developmentVersion)
            {
            case 1:
                size = 66;
                break;
            case 2:
            case 3:
                size = 66;
                break;
            // Versions outside 1 to 3, including 0, are logged as a warning and then rejected with
            // MdaHasInvalidDevelopmentVersionException. Callers such as GetMdaSizeInstance
            // therefore fail for an unknown version rather than get a size.
            default:
                //Invalid Development Version
				string error = String.Format(CultureInfo.InvariantCulture, "FittingMda [FittingMdaV1] has Invalid Development Version: {0}", developmentVersion);
				m_log.Warn(error);
                throw new MdaHasInvalidDevelopmentVersionException(error);
            }

            return size;
        }

        /// <summary>
        /// Reads the elements WriteXml produces back through the public setters, so each changed
        /// value calls OnChanged and any property events. The base reads first, then the per-memory
        /// settings and fitting formula. When m_deserializeWithUndo is set, the audiogram block is
        /// skipped. CheckValues finally recomputes the music-genre flag from the loaded
        /// environments.
        /// </summary>
        protected override void ReadXml(XmlElement mdaElement)
        {
            base.ReadXml(mdaElement);

            // Bits 4-7 of each memory environment are in the HA's SRAM and are written by the burn machine
            // For consistency, we'll put all of the bits in one place, like all other MDA variables.
            var ms0 = mdaElement.ConvertChildText("MemoryEnvironment0_MSBits", XmlConvert.ToUInt32);
            var ms1 = mdaElement.ConvertChildText("MemoryEnvironment1_MSBits", XmlConvert.ToUInt32);
            var ms2 = mdaElement.ConvertChildText("MemoryEnvironment2_MSBits", XmlConvert.ToUInt32);
            var ms3 = mdaElement.ConvertChildText("MemoryEnvironment3_MSBits", XmlConvert.ToUInt32);

            // The two parts are rejoined before the set. Example: Memory0Environment 5 with
            // MemoryEnvironment0_MSBits 2 gives (2 << 4) | 5 = 37, which SetMemoryEnvironment
            // splits back into the same two fields.
            var memoryEnvironmentBits = (ms0 << 4) | mdaElement.ConvertChildText("Memory0Environment", XmlConvert.ToUInt32);
            SetMemoryEnvironment(0, (MemoryEnvironment)memoryEnvironmentBits);

            memoryEnvironmentBits = (ms1 << 4) | mdaElement.ConvertChildText("Memory1Environment", XmlConvert.ToUInt32);
            SetMemoryEnvironment(1, (MemoryEnvironment)memoryEnvironmentBits);

            memoryEnvironmentBits = (ms2 << 4) | mdaElement.ConvertChildText("Memory2Environment", XmlConvert.ToUInt32);
            SetMemoryEnvironment(2, (MemoryEnvironment)memoryEnvironmentBits);

            memoryEnvironmentBits = (ms3 << 4) | mdaElement.ConvertChildText("Memory3Environment", XmlConvert.ToUInt32);
            SetMemoryEnvironment(3, (MemoryEnvironment)memoryEnvironmentBits);

            // These per-memory setters are inherited from the base class. Each takes the memory
            // index 0 to 3 and the integer read from its element.
            SetMemoryThresholdSpectrumType(0, mdaElement.ConvertChildText("Memory0ThresholdSpectrumType", XmlConvert.ToInt32));
            SetMemoryThresholdSpectrumType(1, mdaElement.ConvertChildText("Memory1ThresholdSpectrumType", XmlConvert.ToInt32));
            SetMemoryThresholdSpectrumType(2, mdaElement.ConvertChildText("Memory2ThresholdSpectrumType", XmlConvert.ToInt32));
            SetMemoryThresholdSpectrumType(3, mdaElement.ConvertChildText("Memory3ThresholdSpectrumType", XmlConvert.ToInt32));

            SetMemoryExpansionMode(0, mdaElement.ConvertChildText("Memory0ExpansionMode", XmlConvert.ToInt32));
            SetMemoryExpansionMode(1, mdaElement.ConvertChildText("Memory1ExpansionMode", XmlConvert.ToInt32));
            SetMemoryExpansionMode(2, mdaElement.ConvertChildText("Memory2ExpansionMode", XmlConvert.ToInt32));
            SetMemoryExpansionMode(3, mdaElement.ConvertChildText("Memory3ExpansionMode", XmlConvert.ToInt32));

            // Crossover elements hold the stored frequency index as written by WriteXml;
            // SetMemoryCrossover writes them without conversion.
            SetMemoryCrossover(0, 0, mdaElement.ConvertChildText("Memory0Crossover0", XmlConvert.ToInt32));
            SetMemoryCrossover(0, 1, mdaElement.ConvertChildText("Memory0Crossover1", XmlConvert.ToInt32));
            SetMemoryCrossover(0, 2, mdaElement.ConvertChildText("Memory0Crossover2", XmlConvert.ToInt32));
            SetMemoryCrossover(1, 0, mdaElement.ConvertChildText("Memory1Crossover0", XmlConvert.ToInt32));
            SetMemoryCrossover(1, 1, mdaElement.ConvertChildText("Memory1Crossover1", XmlConvert.ToInt32));
            SetMemoryCrossover(1, 2, mdaElement.ConvertChildText("Memory1Crossover2", XmlConvert.ToInt32));
            SetMemoryCrossover(2, 0, mdaElement.ConvertChildText("Memory2Crossover0", XmlConvert.ToInt32));
            SetMemoryCrossover(2, 1, mdaElement.ConvertChildText("Memory2Crossover1", XmlConvert.ToInt32));
            SetMemoryCrossover(2, 2, mdaElement.ConvertChildText("Memory2Crossover2", XmlConvert.ToInt32));
            SetMemoryCrossover(3, 0, mdaElement.ConvertChildText("Memory3Crossover0", XmlConvert.ToInt32));
            SetMemoryCrossover(3, 1, mdaElement.ConvertChildText("Memory3Crossover1", XmlConvert.ToInt32));
            SetMemoryCrossover(3, 2, mdaElement.ConvertChildText("Memory3Crossover2", XmlConvert.ToInt32)); 
            // Set after the memory settings. The getter used by WriteXml folds NAL_NL1 into
            // NAL_NL2, so a fitting saved that way comes back with NAL_NL2's code.
            this.FittingFormula = mdaElement.ConvertChildTextToEnum<FittingFormula>("FittingFormula");

            // The fields in this block are exactly those that FieldsToStore snapshots and
            // restores. With undo deserialization on, they keep their current values and are not
            // read from the XML.
            if (!m_deserializeWithUndo)
            {
                this.UIReserveGainControlSetting = mdaElement.ConvertChildText("UIReserveGainControlSetting", XmlConvert.ToInt32);
                this.AudiogramThresholdSource = mdaElement.ConvertChildTextToEnum<AudiogramSource>("AudiogramThresholdSource");
                this.AudiogramUCLSource = mdaElement.ConvertChildTextToEnum<AudiogramSource>("AudiogramUCLSource");
                // Unlike the other two sources, the BCL source passes Manufacturer as a fallback
                // value to the conversion.
                this.AudiogramBCLSource = mdaElement.ConvertChildTextToEnum<AudiogramSource>("AudiogramBCLSource", AudiogramSource.Manufacturer);
                this.Side = mdaElement.ConvertChildTextToEnum<Side>("Side");
                this.FittedAsBinaural = mdaElement.ConvertChildText("FittedAsBinaural", Convert.ToBoolean);
                // Both helpers reset every point type to Normal before reading, so types missing
                // from the XML end up Normal, not their previous values.
                this.DeserializeAudiogramPointTypeForACLCurves(mdaElement);
                this.DeserializeAudiogramPointTypeForBCLCurves(mdaElement);
                this.OnAudiogramChanged();

                bool nullPoint;
                // Read and load the Aidexiom's threshold curve from the MDA.
                for (int index = 0; index <= 10; index++)
                {
                    // Each element holds a level, not a raw 6-bit code. A level equal to
                    // MDA_NULL_AUDIOGRAM_LEVEL is passed on as a null point, and the setter then
                    // stores the null code.
                    string attributeName = string.Format(CultureInfo.InvariantCulture, "AudiogramThreshold{0}", index);
                    int hole = index;
                    // Read the threshold from the curve.
                    int value = mdaElement.ConvertChildText(attributeName, XmlConvert.ToInt32);
                    // Set the null boolean appropriately.
                    nullPoint = mdaElement.ConvertChildText(attributeName, XmlConvert.ToInt32) == MDA_NULL_AUDIOGRAM_LEVEL;
                    // Set the value of the curve.
                    SetAudiogramThreshold(hole, value, nullPoint);
                }

                // An MdaFormatException while reading, as for a fitting saved without
                // bone-conduction data, sends control to the catch. The catch nulls all eleven
                // points, so values already set earlier in this loop are overwritten too.
                try
                {
                    // Read and load the Aidexiom's bone conduction threshold curve from the MDA.
                    for (int index = 0; index <= 10; index++)
                    {
                        string attributeName = string.Format(CultureInfo.InvariantCulture, "BoneConductionThreshold{0}", index);
                        int hole = index;
                        // Read the threshold from the curve.
                        int value = mdaElement.ConvertChildText(attributeName, XmlConvert.ToInt32);
                        // Set the null boolean appropriately.
                        nullPoint = mdaElement.ConvertChildText(attributeName, XmlConvert.ToInt32) == MDA_NULL_AUDIOGRAM_LEVEL;
                        // Set the value of the curve.
                        SetBoneConductionThreshold(hole, value, nullPoint);
                    }
                }
                catch (MdaFormatException)
                {
                    // This is to make an XML fitting with no BCL load fine.
                    for (int index = 0; index <= 10; index++)
                    {
                        SetBoneConductionThreshold(index, MDA_NULL_AUDIOGRAM_LEVEL, true);
                    }
                }

                // UCL reading has no catch, so an exception here leaves ReadXml with the earlier
                // thresholds and settings already applied.
                for (int i = 0; i <= 10; i++)
                {
                    string attributeName = string.Format(CultureInfo.InvariantCulture, "UCL{0}", i);
                    int hole = i;
                    int value = mdaElement.ConvertChildText(attributeName, XmlConvert.ToInt32);
                    nullPoint = mdaElement.ConvertChildText(attributeName, XmlConvert.ToInt32) == MDA_NULL_AUDIOGRAM_LEVEL;
                    SetUCL(hole, value, nullPoint);
                }

                // Both times are parsed as UTC. The setters reduce each one to whole seconds from
                // its own epoch, so sub-second parts are lost.
                this.DataLogClearedTimeInUTC = mdaElement.ConvertChildText("DataLogClearedTimeInUTC", s => XmlConvert.ToDateTime(s, XmlDateTimeSerializationMode.Utc));
                this.FitTime = mdaElement.ConvertChildText("FitTime", s => XmlConvert.ToDateTime(s, XmlDateTimeSerializationMode.Utc));
                this.AidInTestMode = mdaElement.ConvertChildText("AidInTestMode", Convert.ToBoolean);
            }

            // Everything from here on is read whether or not m_deserializeWithUndo is set.
            this.SessionID = mdaElement.ConvertChildText("SessionID", XmlConvert.ToInt32);
            // The element is named EarHookID while the property is AcousticPlumbingItemId. A
            // changed id raises AcousticPlumbingItemChanged and TwoStateOutputModeUpdateNeeded in
            // the middle of the read.
            this.AcousticPlumbingItemId = mdaElement.ConvertChildText("EarHookID", XmlConvert.ToUInt32);
            this.BestFitParameterSetVersion = mdaElement.ConvertChildText("BestFitParameterSetVersion", XmlConvert.ToInt32);
            this.UseMeasuredRECD = mdaElement.ConvertChildText("UseMeasuredRECD", Convert.ToBoolean);
            this.AutoFitHasRun = mdaElement.ConvertChildText("AutoFitHasRun", Convert.ToBoolean);
            this.ReminderDateInterval = mdaElement.ConvertChildText("ReminderDateInterval", XmlConvert.ToInt32);
            // The current UserTestMode is passed as the fallback value. WriteXml emits this
            // element only outside undo serialization.
            this.UserTestMode = mdaElement.ConvertChildText("UserTestMode", Convert.ToBoolean, this.UserTestMode);
            this.HAFirmwareUpgradeStatus = mdaElement.ConvertChildTextToEnum("HAFirmwareUpgradeStatus", HAFirmwareUpgradeState.HAFirmwareUpgradeSuccess);
            this.ProcessedAutoPathCondition = mdaElement.ConvertChildText("ProcessedAutoPathCondition", Convert.ToBoolean, true);
            this.ReceiverChangePromptOccurred = mdaElement.ConvertChildText("ReceiverChangePromptOccurred", Convert.ToBoolean);
            this.ReceiverChangeInProgress = mdaElement.ConvertChildText("ReceiverChangeInProgress", Convert.ToBoolean);
            this.IsRealEarCapable = mdaElement.ConvertChildText("IsRealEarCapable", Convert.ToBoolean);
            this.IsTestREMToneLevelSetToPediatric = mdaElement.ConvertChildText("IsTestREMToneLevelSetToPediatric", Convert.ToBoolean);
            // 2u is the fallback, the same value LoadDefaultValues writes for new fittings.
            this.ExperienceManagerLevel = mdaElement.ConvertChildText("ExperienceManagerLevel", XmlConvert.ToUInt32, 2u);
            this.UseAdvancedRealEarModelError = mdaElement.ConvertChildText("UseAdvancedRealEarModelError", Convert.ToBoolean);
            // Fallbacks are 50 and 65 dB. Whatever value arrives must be one of the dB levels in
            // InputLevelValueMappings, or the setter throws ArgumentOutOfRangeException and
            // ReadXml stops here.
            this.SoftAREInputLevel = mdaElement.ConvertChildText("ARESoftInputLevel", XmlConvert.ToInt32, 50);
            this.AverageAREInputLevel = mdaElement.ConvertChildText("AREAverageInputLevel", XmlConvert.ToInt32, 65);
            this.TatraTelephoneBeepTonesEnabledPosition = mdaElement.ConvertChildText("TatraTelephoneBeepTonesEnabled", XmlConvert.ToInt32);
            // The property's current value is passed as the fallback; this is the only caller of
            // the private setter.
            this.PreEvanstonTatraTelephoneBeepTonesLevelPosition = mdaElement.ConvertChildText("TatraTelephoneBeepTonesLevel", XmlConvert.ToInt32, this.PreEvanstonTatraTelephoneBeepTonesLevelPosition);
            // The element name CapacitanceSwitchConfigurationPromptOccurred feeds the
            // TouchMemoryAndVolumeControlConfigurationPromptOccurred property. That setter ignores
            // the value while the DoNotChangeUserControlPromptFlag app setting is true.
            this.TouchMemoryAndVolumeControlConfigurationPromptOccurred = mdaElement.ConvertChildText("CapacitanceSwitchConfigurationPromptOccurred", XmlConvert.ToBoolean, false);
            this.PediatricGroup = mdaElement.ConvertChildTextToEnum<PediatricGroup>("PediatricGroup", PediatricGroup.None);
            this.SubscriptionEnabled = mdaElement.ConvertChildText("SubscriptionEnabled", XmlConvert.ToBoolean, false);
            this.ChangedByBestFitPro = mdaElement.ConvertChildText("ChangedByBestFitPro", XmlConvert.ToBoolean, false);
            this.VentID = mdaElement.ConvertChildText("VentID", XmlConvert.ToInt32);
            this.VentSetByInspire = mdaElement.ConvertChildText("VentSetByInspire", XmlConvert.ToBoolean, false);
            this.TatraTelephoneBeepTonesLevelOffsetFrom60dB = mdaElement.ConvertChildText("TatraTelephoneBeepTonesLevelOffsetFrom60dB", XmlConvert.ToInt32);
            // The element TatraTelephoneBackCompatHasBeenRun maps to
            // IsTelephoneBeepToneLevelSyncedUp. Its protected setter is reachable because ReadXml
            // is a member of this class.
            this.IsTelephoneBeepToneLevelSyncedUp = mdaElement.ConvertChildText("TatraTelephoneBackCompatHasBeenRun", XmlConvert.ToBoolean);

            // Inherited per-memory setters for the tie flags, one element per memory index 0 to 3.
            this.SetTieGSoftAndGAvergeTogether(0, mdaElement.ConvertChildText("Memory0TieGSoftAndGAverageTogether", Convert.ToBoolean));
            this.SetTieGSoftAndGAvergeTogether(1, mdaElement.ConvertChildText("Memory1TieGSoftAndGAverageTogether", Convert.ToBoolean));
            this.SetTieGSoftAndGAvergeTogether(2, mdaElement.ConvertChildText("Memory2TieGSoftAndGAverageTogether", Convert.ToBoolean));
            this.SetTieGSoftAndGAvergeTogether(3, mdaElement.ConvertChildText("Memory3TieGSoftAndGAverageTogether", Convert.ToBoolean));

            this.RICReceiverType = mdaElement.ConvertChildTextToEnum<RICReceiverTypeEnum>("RicReceiverType", RICReceiverTypeEnum.Normal);

            this.HaLockCode = mdaElement.ConvertChildText("HaLockCode", XmlConvert.ToInt32);
            this.AllowedToBeReadByAnyZenrovioInspire = mdaElement.ConvertChildText("AllowedToBeReadByAnyZenrovioInspire", XmlConvert.ToBoolean, false);
            this.AdaptiveExpansionApplied = mdaElement.ConvertChildText("AdaptiveExpansionApplied", XmlConvert.ToBoolean, false);
            this.CheckForFittingFormulaConflict = mdaElement.ConvertChildText("CheckForFittingFormulaConflict", XmlConvert.ToBoolean, false);

            // Must run after all four memory environments are set, so the music-genre flag
            // reflects the values just loaded.
            CheckValues();
        }

        /// <summary>
        /// Recomputes IsMusicGenreMemoryEnvOutOfSynch from scratch: true when any of the four
        /// memories holds one of the four music environments, false otherwise. It runs at the end
        /// of BindFields and ReadXml. SetMemoryEnvironment does not call it, and
        /// MusicGenreMemoryEnvSynchedUp clears the flag.
        /// </summary>
        private void CheckValues()
        {
            IsMusicGenreMemoryEnvOutOfSynch = IsAMusicGenreMemoryEnvironment(GetMemoryEnvironment(0)) ||
                                              IsAMusicGenreMemoryEnvironment(GetMemoryEnvironment(1)) ||
                                              IsAMusicGenreMemoryEnvironment(GetMemoryEnvironment(2)) ||
                                              IsAMusicGenreMemoryEnvironment(GetMemoryEnvironment(3));
        }

        private bool IsAMusicGenreMemoryEnvironment(MemoryEnvironment env)
        {
            // The four music environments are matched by exact enum value; no other environment
            // sets the flag.
            return env == MemoryEnvironment.MusicClassical ||
                   env == MemoryEnvironment.MusicOpera ||
                   env == MemoryEnvironment.MusicRockElectric ||
                   env == MemoryEnvironment.MusicOrchestra;
        }

        /// <summary>
        /// A null element returns at once and leaves the stored types alone. Otherwise all eleven
        /// air-conduction types are reset to Normal, then read from ACAudiogramPointType0 to 10.
        /// Reading stops at the first element that raises MdaFormatException, so indices before it
        /// keep their XML values and the rest stay Normal.
        /// </summary>
        protected void DeserializeAudiogramPointTypeForACLCurves(XmlElement mdaElement)
        {
            if (mdaElement == null)
            {
                return;
            }

            // Default all types to Normal.
            for (int i = 0; i <= 10; i++)
            {
                SetACAudiogramPointType(i, AudiogramPointType.Normal);
            }

            try
            {
                // Read and load the audiogram point type curve from the MDA.
                for (int i = 0; i <= 10; i++)
                {
                    string value = GetElementText(mdaElement, "ACAudiogramPointType" + i.ToString(CultureInfo.InvariantCulture));
                    // Each value is cast straight to AudiogramPointType and written into a 1-bit
                    // field, through the setter that calls OnChanged on every write.
                    SetACAudiogramPointType(i, (AudiogramPointType)XmlConvert.ToInt32(value));
                }
            }
            catch (MdaFormatException)
            {
                // Point types that are missing keep their defaults.
            }
        }

        /// <summary>
        /// Same scheme as the air-conduction version, using BCAudiogramPointType0 to 10 and the
        /// bone-conduction bits. It has the same stop-at-first-failure behaviour.
        /// </summary>
        protected void DeserializeAudiogramPointTypeForBCLCurves(XmlElement mdaElement)
        {
            if (mdaElement == null)
            {
                return;
            }

            // Default all types to Normal.
            for (int i = 0; i <= 10; i++)
            {
                SetBCAudiogramPointType(i, AudiogramPointType.Normal);
            }

            try
            {

                // Read and load the audiogram point type curve from the MDA.
                for (int i = 0; i <= 10; i++)
                {
                    string value = GetElementText(mdaElement, "BCAudiogramPointType" + i.ToString(CultureInfo.InvariantCulture));
                    SetBCAudiogramPointType(i, (AudiogramPointType)XmlConvert.ToInt32(value));
                }
            }
            catch (MdaFormatException)
            {
                // Point types that are missing keep their defaults.
            }
        }

        /// <summary>
        /// Write the object contents in XML.
        /// </summary>
        /// <param name="writer">Writer to be used to write the XML.</param>
        public override void WriteXml(XmlWriter writer)
        {
            // A null writer is rejected with ArgumentException before anything is written. Any
            // later failure, including from the writer, is wrapped in MdaFormatException. Element
            // names must stay in step with ReadXml, which looks them up by the same strings.
            if (writer == null)
            {
                throw new ArgumentException("Argument 'writer' cannot be null.", "writer");
            }
            try
            {
                // Write the start element of the MDA.
                writer.WriteStartElement("FittingMDA");

                // Write the versions of the MDA
                base.WriteVersions(writer);

                // Per-memory values come from inherited getters and are written in memory order 0
                // to 3.
                writer.WriteElementString("Memory0ThresholdSpectrumType", XmlConvert.ToString(GetMemoryThresholdSpectrumType(0)));
                writer.WriteElementString("Memory1ThresholdSpectrumType", XmlConvert.ToString(GetMemoryThresholdSpectrumType(1)));
                writer.WriteElementString("Memory2ThresholdSpectrumType", XmlConvert.ToString(GetMemoryThresholdSpectrumType(2)));
                writer.WriteElementString("Memory3ThresholdSpectrumType", XmlConvert.ToString(GetMemoryThresholdSpectrumType(3)));
                
                // Bits 4-7 of each bitmask field are in the HA's SRAM and are written by the burn machine
                // For consistency, we'll put all of the bits in one place, like all other MDA variables
                writer.WriteElementString("Memory0Environment", XmlConvert.ToString((int)_memoryEnvironment0.ValueAsUInt));
                writer.WriteElementString("Memory1Environment", XmlConvert.ToString((int)_memoryEnvironment1.ValueAsUInt));
                writer.WriteElementString("Memory2Environment", XmlConvert.ToString((int)_memoryEnvironment2.ValueAsUInt));
                writer.WriteElementString("Memory3Environment", XmlConvert.ToString((int)_memoryEnvironment3.ValueAsUInt));

                // Crossovers are written as the stored frequency index, not converted to Hz.
                writer.WriteElementString("Memory0Crossover0", XmlConvert.ToString(GetMemoryCrossover(0, 0)));
                writer.WriteElementString("Memory0Crossover1", XmlConvert.ToString(GetMemoryCrossover(0, 1)));
                writer.WriteElementString("Memory0Crossover2", XmlConvert.ToString(GetMemoryCrossover(0, 2)));
                writer.WriteElementString("Memory1Crossover0", XmlConvert.ToString(GetMemoryCrossover(1, 0)));
                writer.WriteElementString("Memory1Crossover1", XmlConvert.ToString(GetMemoryCrossover(1, 1)));
                writer.WriteElementString("Memory1Crossover2", XmlConvert.ToString(GetMemoryCrossover(1, 2)));
                writer.WriteElementString("Memory2Crossover0", XmlConvert.ToString(GetMemoryCrossover(2, 0)));
                writer.WriteElementString("Memory2Crossover1", XmlConvert.ToString(GetMemoryCrossover(2, 1)));
                writer.WriteElementString("Memory2Crossover2", XmlConvert.ToString(GetMemoryCrossover(2, 2)));
                writer.WriteElementString("Memory3Crossover0", XmlConvert.ToString(GetMemoryCrossover(3, 0)));
                writer.WriteElementString("Memory3Crossover1", XmlConvert.ToString(GetMemoryCrossover(3, 1)));
                writer.WriteElementString("Memory3Crossover2", XmlConvert.ToString(GetMemoryCrossover(3, 2)));

                writer.WriteElementString("Memory0ExpansionMode", XmlConvert.ToString(GetMemoryExpansionMode(0)));
                writer.WriteElementString("Memory1ExpansionMode", XmlConvert.ToString(GetMemoryExpansionMode(1)));
                writer.WriteElementString("Memory2ExpansionMode", XmlConvert.ToString(GetMemoryExpansionMode(2)));
                writer.WriteElementString("Memory3ExpansionMode", XmlConvert.ToString(GetMemoryExpansionMode(3)));

                // Written through the getter, so a stored NAL_NL1 goes out as NAL_NL2, and a code
                // matching no FittingFormula member goes out as Invalid.
                writer.WriteElementString("FittingFormula", XmlConvert.ToString((int)FittingFormula));

                // With m_serializeWithUndo set, this block is left out. It holds the FieldsToStore
                // set plus UserTestMode and the two firmware-upgrade elements.
                if (!m_serializeWithUndo)
                {
                    writer.WriteElementString("UIReserveGainControlSetting", XmlConvert.ToString(UIReserveGainControlSetting));
                    writer.WriteElementString("AudiogramThresholdSource", XmlConvert.ToString((int)AudiogramThresholdSource));
                    writer.WriteElementString("AudiogramUCLSource", XmlConvert.ToString((int)AudiogramUCLSource));
                    writer.WriteElementString("AudiogramBCLSource", XmlConvert.ToString((int)AudiogramBCLSource));
                    writer.WriteElementString("Side", XmlConvert.ToString((int)Side));
                    writer.WriteElementString("FittedAsBinaural", XmlConvert.ToString(FittedAsBinaural));

                    bool nullPoint;
                    // Write out actual audiogram data.
                    // The audiograms are saved in the BinaryMDA as nibble values.
                    // The XMLMDA will save actual dBHL Values.
                    for (int index = 0; index <= 10; index++)
                    {
                        // The getter returns a level, and its nullPoint output is ignored. ReadXml
                        // recognises a null point by comparing the written level with
                        // MDA_NULL_AUDIOGRAM_LEVEL.
                        writer.WriteElementString("AudiogramThreshold" + index.ToString(CultureInfo.InvariantCulture), XmlConvert.ToString(GetAudiogramThreshold(index, out nullPoint)));
                    }

                    // Write out the bone conduction thresholds
                    for (int index = 0; index <= 10; index++)
                    {
                        // Bone-conduction levels come from GetBoneConductionThreshold, so an
                        // all-zero stored curve is written as MDA_NULL_AUDIOGRAM_LEVEL at every
                        // index.
                        writer.WriteElementString("BoneConductionThreshold" + index.ToString(CultureInfo.InvariantCulture), XmlConvert.ToString(GetBoneConductionThreshold(index, out nullPoint)));
                    }

                    // Write out UCL values
                    for (int index = 0; index <= 10; index++)
                    {
                        // UCL levels are written the same way as thresholds; null points go out as
                        // the level the null code converts to.
                        writer.WriteElementString("UCL" + index.ToString(CultureInfo.InvariantCulture), XmlConvert.ToString(GetUCL(index, out nullPoint)));
                    }
                    // Timestamps are formatted as UTC, and ReadXml parses them back in UTC mode.
                    writer.WriteElementString("DataLogClearedTimeInUTC", XmlConvert.ToString(DataLogClearedTimeInUTC, XmlDateTimeSerializationMode.Utc));
                    writer.WriteElementString("UserTestMode", XmlConvert.ToString(UserTestMode));
                    writer.WriteElementString("FitTime", XmlConvert.ToString(FitTime, XmlDateTimeSerializationMode.Utc));
                    //same as HaUpgradeState, but more discoverable: should be kept insync with HaUpgradeState
                    writer.WriteElementString("HAFirmwareUpgradeInProgress", XmlConvert.ToString(HAFirmwareUpgradeInProgress));
                    writer.WriteElementString("HAFirmwareUpgradeStatus", XmlConvert.ToString((int)HAFirmwareUpgradeStatus));

                    for (int i = 0; i <= 10; i++)
                    {
                        // Point types are written through the getter with the current level, so an
                        // index whose level is 125 is written as OutOfRange rather than its stored
                        // bit.
                        writer.WriteElementString("ACAudiogramPointType" + i.ToString(CultureInfo.InvariantCulture), XmlConvert.ToString((int)GetACAudiogramPointType(i, GetAudiogramThreshold(i, out nullPoint))));
                    }
                    for (int i = 0; i <= 10; i++)
                    {
                        writer.WriteElementString("BCAudiogramPointType" + i.ToString(CultureInfo.InvariantCulture), XmlConvert.ToString((int)GetBCAudiogramPointType(i, GetBoneConductionThreshold(i, out nullPoint))));
                    }
                    writer.WriteElementString("AidInTestMode", XmlConvert.ToString(AidInTestMode));
                }
                // Everything from here on is written regardless of undo mode, matching the
                // unconditional reads at the end of ReadXml.
                writer.WriteElementString("SessionID", XmlConvert.ToString(SessionID));
                writer.WriteElementString("EarHookID", XmlConvert.ToString(AcousticPlumbingItemId));
                writer.WriteElementString("BestFitParameterSetVersion", XmlConvert.ToString(BestFitParameterSetVersion));
                writer.WriteElementString("UseMeasuredRECD", XmlConvert.ToString(UseMeasuredRECD));
                writer.WriteElementString("AutoFitHasRun", XmlConvert.ToString(AutoFitHasRun));
                writer.WriteElementString("ProcessedAutoPathCondition", XmlConvert.ToString(ProcessedAutoPathCondition));
                writer.WriteElementString("ReceiverChangePromptOccurred", XmlConvert.ToString(ReceiverChangePromptOccurred));
                writer.WriteElementString("ReceiverChangeInProgress", XmlConvert.ToString(ReceiverChangeInProgress));
                writer.WriteElementString("IsRealEarCapable", XmlConvert.ToString(IsRealEarCapable));
                writer.WriteElementString("IsTestREMToneLevelSetToPediatric", XmlConvert.ToString(IsTestREMToneLevelSetToPediatric));
                // Added to fix a bug where these values were inadvertently dropped
                writer.WriteElementString("MemoryEnvironment0_MSBits", XmlConvert.ToString(this._memoryEnvironment0_MSBits.ValueAsUInt));
                writer.WriteElementString("MemoryEnvironment1_MSBits", XmlConvert.ToString(this._memoryEnvironment1_MSBits.ValueAsUInt));
                writer.WriteElementString("MemoryEnvironment2_MSBits", XmlConvert.ToString(this._memoryEnvironment2_MSBits.ValueAsUInt));
                writer.WriteElementString("MemoryEnvironment3_MSBits", XmlConvert.ToString(this._memoryEnvironment3_MSBits.ValueAsUInt));
                writer.WriteElementString("ExperienceManagerLevel", XmlConvert.ToString(ExperienceManagerLevel));
                writer.WriteElementString("UseAdvancedRealEarModelError", XmlConvert.ToString(UseAdvancedRealEarModelError));
                // Written as dB values from the properties, which translate the stored 2-bit
                // index, so ReadXml can pass them straight back to the setters.
                writer.WriteElementString("ARESoftInputLevel", XmlConvert.ToString(SoftAREInputLevel));
                writer.WriteElementString("AREAverageInputLevel", XmlConvert.ToString(AverageAREInputLevel));
                writer.WriteElementString("TatraTelephoneBeepTonesEnabled", XmlConvert.ToString(TatraTelephoneBeepTonesEnabledPosition));
                writer.WriteElementString("TatraTelephoneBeepTonesLevel", XmlConvert.ToString(PreEvanstonTatraTelephoneBeepTonesLevelPosition));
                writer.WriteElementString("TatraTelephoneBeepTonesLevelOffsetFrom60dB", XmlConvert.ToString(TatraTelephoneBeepTonesLevelOffsetFrom60dB));
                writer.WriteElementString("CapacitanceSwitchConfigurationPromptOccurred", XmlConvert.ToString(TouchMemoryAndVolumeControlConfigurationPromptOccurred));
                writer.WriteElementString("PediatricGroup", XmlConvert.ToString((int)PediatricGroup));
                writer.WriteElementString("SubscriptionEnabled", XmlConvert.ToString(SubscriptionEnabled));
                writer.WriteElementString("ChangedByBestFitPro", XmlConvert.ToString(ChangedByBestFitPro));
                writer.WriteElementString("ReminderDateInterval", XmlConvert.ToString(ReminderDateInterval));
                writer.WriteElementString("VentID", XmlConvert.ToString(VentID));
                writer.WriteElementString("VentSetByInspire", XmlConvert.ToString(VentSetByInspire));
                writer.WriteElementString("TatraTelephoneBackCompatHasBeenRun", XmlConvert.ToString(IsTelephoneBeepToneLevelSyncedUp));
                // Inherited getters for the per-memory tie flags, written in memory order 0 to 3.
                writer.WriteElementString("Memory0TieGSoftAndGAverageTogether", XmlConvert.ToString(this.GetTieGSoftAndGAvergeTogether(0)));
                writer.WriteElementString("Memory1TieGSoftAndGAverageTogether", XmlConvert.ToString(this.GetTieGSoftAndGAvergeTogether(1)));
                writer.WriteElementString("Memory2TieGSoftAndGAverageTogether", XmlConvert.ToString(this.GetTieGSoftAndGAvergeTogether(2)));
                writer.WriteElementString("Memory3TieGSoftAndGAverageTogether", XmlConvert.ToString(this.GetTieGSoftAndGAvergeTogether(3)));
                writer.WriteElementString("HaLockCode", XmlConvert.ToString(HaLockCode));
                writer.WriteElementString("RicReceiverType", XmlConvert.ToString((Int32)RICReceiverType));
                writer.WriteElementString("AllowedToBeReadByAnyZenrovioInspire", XmlConvert.ToString(AllowedToBeReadByAnyZenrovioInspire));
                writer.WriteElementString("AdaptiveExpansionApplied", XmlConvert.ToString(AdaptiveExpansionApplied));
                writer.WriteElementString("CheckForFittingFormulaConflict", XmlConvert.ToString(CheckForFittingFormulaConflict));
                // Write the end element of the MDA.
                writer.WriteEndElement();
            }
            catch (Exception e)
            {
                // The original exception is kept as the inner exception, so the writer's own
                // failure stays visible to callers.
                throw new MdaFormatException("Unable to write the Fitting MDA to XML.", e);
            }
        }

        /// <summary>
        /// This method stores the values of relevant fields in case an Undo is needed later.
        /// Any property that gets changed such that all it's value are not still present in the
        /// buffer needs to be added here.
        /// </summary>
        protected override void SaveFieldsBeforeUndo()
        {
            // Replaces any earlier snapshot, so only the most recent save can be restored.
            _saver = new FieldsToStore(this);
        }

        /// <summary>
        /// This method restores the fields.
        /// </summary>
        protected override void RestoreFieldsAfterUndo()
        {
            // Requires a prior SaveFieldsBeforeUndo, since _saver is only assigned there.
            _saver.RestoreFields();
        }


        /// <summary>
        /// Copy of the values that undo-aware XML reading and writing skip. It keeps a reference to
        /// its parent MDA and writes back through the parent's setters and helpers, so a restore
        /// calls OnChanged for each value that differs. Curves are held as levels, not raw codes.
        /// </summary>
        private class FieldsToStore
        {
            private FittingMdaV1 _parentMDA;
            private int _uiReserveGainControlSetting;
            protected AudiogramSource _audiogramThresholdSource;
            protected AudiogramSource _audiogramUCLSource;
            protected AudiogramSource _audiogramBCLSource;
            protected Side _side;
            protected bool _fittedAsBinaural;
            private int[] _audiogramThreshold;
            private int[] _boneConductionThreshold;
            private int[] _ucl;
            protected DateTime _dataLogClearedTimeInUTC;
            protected DateTime _fitTime;
            private AudiogramPointType[] _ACAudiogramPointType = null;
            private AudiogramPointType[] _BCAudiogramPointType = null;
            protected bool _aidInTestMode;


            internal FieldsToStore(FittingMdaV1 parentMDA)
            {
                _parentMDA = parentMDA;
                // Scalars are read through the parent's properties, so Side is already decoded to
                // Right or Left and restores through the setter without throwing.
                _uiReserveGainControlSetting = parentMDA.UIReserveGainControlSetting;
                _audiogramThresholdSource = parentMDA.AudiogramThresholdSource;
                _audiogramUCLSource = parentMDA.AudiogramUCLSource;
                _audiogramBCLSource = parentMDA.AudiogramBCLSource;
                _side = parentMDA.Side;
                _fittedAsBinaural = parentMDA.FittedAsBinaural;
                bool nullPoint;

                // Each curve is stored as levels from the getters. RestoreFields later marks a
                // point null when its saved level equals MDA_NULL_AUDIOGRAM_LEVEL.
                _audiogramThreshold = new int[11];
                for (int i = 0; i <= 10; i++)
                {
                    _audiogramThreshold[i] = parentMDA.GetAudiogramThreshold(i, out nullPoint);
                }

                _boneConductionThreshold = new int[11];
                for (int i = 0; i <= 10; i++)
                {
                    _boneConductionThreshold[i] = parentMDA.GetBoneConductionThreshold(i, out nullPoint);
                }

                _ucl = new int[11];
                for (int i = 0; i <= 10; i++)
                {
                    _ucl[i] = parentMDA.GetUCL(i, out nullPoint);
                }



                _dataLogClearedTimeInUTC = parentMDA.DataLogClearedTimeInUTC;
                _fitTime = parentMDA.FitTime;

                // Point types are captured through the getters with the saved levels, so an index
                // whose level is 125 is snapshotted as OutOfRange rather than its stored bit.
                this._ACAudiogramPointType = new AudiogramPointType[11];
                this._BCAudiogramPointType = new AudiogramPointType[11];
                for (int i = 0; i <= 10; i++)
                {
                    _ACAudiogramPointType[i] = parentMDA.GetACAudiogramPointType(i, this._audiogramThreshold[i]);
                }
                for (int i = 0; i <= 10; i++)
                {
                    _BCAudiogramPointType[i] = parentMDA.GetBCAudiogramPointType(i, this._boneConductionThreshold[i]);
                }
                this._aidInTestMode = parentMDA.AidInTestMode;
            }

            /// <summary>
            /// Writes the scalars first, then the point types, then raises OnAudiogramChanged, then
            /// the three curves, and finally the two timestamps and AidInTestMode.
            /// </summary>
            internal void RestoreFields()
            {
                _parentMDA.UIReserveGainControlSetting = _uiReserveGainControlSetting;
                _parentMDA.AudiogramThresholdSource = _audiogramThresholdSource;
                _parentMDA.AudiogramUCLSource = _audiogramUCLSource;
                _parentMDA.AudiogramBCLSource = _audiogramBCLSource;
                _parentMDA.Side = _side;
                _parentMDA.FittedAsBinaural = _fittedAsBinaural;

                for (int i = 0; i <= 10; i++)
                {
                    _parentMDA.SetACAudiogramPointType(i, this._ACAudiogramPointType[i]);
                }
                for (int i = 0; i <= 10; i++)
                {
                    _parentMDA.SetBCAudiogramPointType(i, this._BCAudiogramPointType[i]);
                }
                _parentMDA.OnAudiogramChanged();
                for (int i = 0; i <= 10; i++)
                {
                    // Null points are detected by comparing the saved level with
                    // MDA_NULL_AUDIOGRAM_LEVEL. This mirrors ReadXml, so a curve round-trips
                    // through the snapshot the same way it does through XML.
                    _parentMDA.SetAudiogramThreshold(i, _audiogramThreshold[i], _audiogramThreshold[i] == MDA_NULL_AUDIOGRAM_LEVEL);
                }
                for (int i = 0; i <= 10; i++)
                {
                    // SetBoneConductionThreshold range-checks only non-null points. A saved level
                    // outside -10 to 130 that is not the null level would throw here.
                    _parentMDA.SetBoneConductionThreshold(i, _boneConductionThreshold[i], _boneConductionThreshold[i] == MDA_NULL_AUDIOGRAM_LEVEL);
                }
                for (int i = 0; i <= 10; i++)
                {
                    _parentMDA.SetUCL(i, _ucl[i], _ucl[i] == MDA_NULL_AUDIOGRAM_LEVEL);
                }
                

                _parentMDA.DataLogClearedTimeInUTC = _dataLogClearedTimeInUTC;
                _parentMDA.FitTime = _fitTime;

                this._parentMDA.AidInTestMode = _aidInTestMode;
            }
        }

        #region Public Properties

        /// <summary>
        /// Stored in two bits at byte 5, so only enum codes 0 to 3 fit. The setter compares the raw
        /// codes and calls OnChanged only on a difference.
        /// </summary>
        public AudiogramSource AudiogramThresholdSource
        {
            get 
            {
                return (AudiogramSource)_audiogramThresholdSource.ValueAsUInt;
            }
            set
            {
                if (_audiogramThresholdSource.ValueAsUInt != (uint)value)
                {
                    _audiogramThresholdSource.ValueAsUInt = (uint)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Two bits at byte 49; ReadXml falls back to Manufacturer when reading this source.
        /// </summary>
        public AudiogramSource AudiogramBCLSource
        {
            get
            {
                return (AudiogramSource)_audiogramBCLSource.ValueAsUInt;
            }
            set
            {
                if (_audiogramBCLSource.ValueAsUInt != (uint)value)
                {
                    _audiogramBCLSource.ValueAsUInt = (uint)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Two bits at byte 5, next to the threshold source.
        /// </summary>
        public AudiogramSource AudiogramUCLSource
        {
            get
            {
                return (AudiogramSource)_audiogramUCLSource.ValueAsUInt;
            }
            set
            {
                if (_audiogramUCLSource.ValueAsUInt != (uint)value)
                {
                    _audiogramUCLSource.ValueAsUInt = (uint)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// The getter folds NAL_NL1 into NAL_NL2 and returns Invalid for any code that matches no
        /// FittingFormula member. The setter stores the raw enum code without folding, so after
        /// setting NAL_NL1 the buffer holds NAL_NL1's code while the getter reports NAL_NL2.
        /// </summary>
        public FittingFormula FittingFormula
        {
            get
            {
                FittingFormula ff = (FittingFormula)_fittingFormula.ValueAsUInt;

                // this hack is needed to fold two enums into one until we can create the new enum
                if (ff == FittingFormula.NAL_NL1)
                {
                    ff = FittingFormula.NAL_NL2;
                }

                bool validFormula = false;
                // Linear scan over all enum members; validFormula is true only if the folded code
                // equals one of them.
                foreach (FittingFormula fitValue in Enum.GetValues(typeof(FittingFormula)))
                {
                    if (ff == fitValue){validFormula = true;}
                }
                return validFormula ? ff : FittingFormula.Invalid;
            }
            set
            {
                if (_fittingFormula.ValueAsUInt != (uint)value)
                {
                    _fittingFormula.ValueAsUInt = (uint)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Whole seconds since the Unix epoch in a 32-bit field. The value read back has DateTime
        /// Kind Unspecified.
        /// </summary>
        public DateTime FitTime
        {
            get
            {
                // 21600 * 4 = 86400 seconds in a day.
                const int SECONDS_IN_A_DAY = 21600 * 4;
                const int SECONDS_IN_AN_HOUR = 60 * 60;
                const int SECONDS_IN_A_MINUTE = 60;

                int remainder = 0;
                var epoch = new DateTime(1970, 1, 1);
                // The count is split into days, hours, minutes and seconds to build the TimeSpan.
                // Example: 90061 gives 1 day (86400), remainder 3661 gives 1 hour, remainder 61
                // gives 1 minute and 1 second.
                int days = Math.DivRem((int)_fitTime.ValueAsUInt, SECONDS_IN_A_DAY, out remainder);
                int hours = Math.DivRem(remainder, SECONDS_IN_AN_HOUR, out remainder);
                int minutes = Math.DivRem(remainder, SECONDS_IN_A_MINUTE, out remainder);
                var timeSpan = new TimeSpan(days, hours, minutes, remainder);
                return epoch.Add(timeSpan);
            }
            set
            {
                var time = value;
                // The epoch text is parsed with the invariant culture, so the result does not
                // depend on the machine's date format.
                DateTime dtZero = Convert.ToDateTime("1/1/1970 12:00:00 AM", CultureInfo.InvariantCulture);
                TimeSpan ts = time.Subtract(dtZero);
                // Integer division drops sub-second ticks. A time 1.9 s after the epoch stores 1
                // and reads back as 1 s after it.
                int timeSinceEpochInUtc = (int)(ts.Ticks / TimeSpan.TicksPerSecond);
                if (timeSinceEpochInUtc != (int)_fitTime.ValueAsUInt)
                {
                    _fitTime.ValueAsUInt = (uint)timeSinceEpochInUtc;
                    OnChanged();
                }
            }
        }
        /// <summary>
        /// Plain in-memory flags, as is _shouldShowExperienceManagerDialog below. Neither is bound
        /// to the buffer nor carried in XML, so both start false in every new instance.
        /// </summary>
        private bool _fitTimeHasBeenSetThisSession = false;
        public bool FitTimeHasBeenSetThisSession
        {
            get { return _fitTimeHasBeenSetThisSession; }
            set { _fitTimeHasBeenSetThisSession = value; }
        }

        private bool _shouldShowExperienceManagerDialog = false;
        public bool ShouldShowExperienceManagerDialog
        {
            get { return _shouldShowExperienceManagerDialog; }
            set { _shouldShowExperienceManagerDialog = value; }
        }

        /// <summary>
        /// Whole seconds from the epoch built in the getter, stored in a 32-bit field.
        /// </summary>
        public DateTime DataLogClearedTimeInUTC
        {
            get
            {
                uint secondsSince2000 = _dataLogClearedTimeInUTC.ValueAsUInt;

                const int SECONDS_IN_A_DAY = 21600 * 4;
                const int SECONDS_IN_AN_HOUR = 60 * 60;
                const int SECONDS_IN_A_MINUTE = 60;

                int remainder = 0;
                // Same day, hour, minute and second split as FitTime: 86400 s per day, then 3600
                // and 60.
                int days = Math.DivRem((int)secondsSince2000, SECONDS_IN_A_DAY, out remainder);
                int hours = Math.DivRem(remainder, SECONDS_IN_AN_HOUR, out remainder);
                int minutes = Math.DivRem(remainder, SECONDS_IN_A_MINUTE, out remainder);
                var timeSpan = new TimeSpan(days, hours, minutes, remainder);

                var epoch = new DateTime(2000, 1, 1, 0, 0, 0, 0);
                // ToUniversalTime treats this Unspecified-kind epoch as local time, so the epoch
                // shifts by the machine's UTC offset. Getter and setter apply the same shift, so a
                // value written and read on one machine round-trips.
                epoch = epoch.ToUniversalTime();
                return epoch.Add(timeSpan);
            }
            set
            {
                DateTime time = value;
                var epoch = new DateTime(2000, 1, 1, 0, 0, 0, 0);
                epoch = epoch.ToUniversalTime();
                uint difference = 0;
                // A time before the epoch stores 0, which reads back as the epoch itself.
                if (time >= epoch)
                {
                    difference = (uint)(time.Subtract(epoch).Ticks / TimeSpan.TicksPerSecond);
                    if (difference >= uint.MaxValue)
                    {
                        throw new ArgumentException("value");
                    }
                }
                if (difference >= uint.MaxValue)
                {
                    throw new ArgumentException("value");
                }
                // OnChanged is called only when the stored second count actually changes.
                if (_dataLogClearedTimeInUTC.ValueAsUInt != difference)
                {
                    _dataLogClearedTimeInUTC.ValueAsUInt = difference;
                    OnChanged();
                }
            }
        }

        #region Compression Channels

        /// <summary>
        /// Gets the specified Memory Crossover Frequency.
        /// Return the value as a Frequency Index (0 to 10) 
        /// </summary>
        /// <param name="memoryIndex"></param>
        /// <param name="crossoverIndex"></param>
        /// <returns>An Integer containing the Frequency Index.</returns>
        public int GetMemoryCrossover(int memoryIndex, int crossoverIndex)
        {
            // Determine memory first
            switch (memoryIndex)
            {
            // Memory indices 0 to 3 each hold three crossovers; any other memory or crossover
            // index throws ArgumentException. The value is returned as stored, a frequency index
            // with no conversion to Hz.
            case 0:
                switch (crossoverIndex)
                {
                case 0:
                    return (int)_memory0Crossover0.ValueAsUInt;
                case 1:
                    return (int)_memory0Crossover1.ValueAsUInt;
                case 2:
                    return (int)_memory0Crossover2.ValueAsUInt;
                default:
                    throw new ArgumentException("The Crossover index specified is invalid.", "crossoverIndex");
                }
            case 1:
                switch (crossoverIndex)
                {
                case 0:
                    return (int)_memory1Crossover0.ValueAsUInt;
                case 1:
                    return (int)_memory1Crossover1.ValueAsUInt;
                case 2:
                    return (int)_memory1Crossover2.ValueAsUInt;
                default:
                    throw new ArgumentException("The Crossover index specified is invalid.", "crossoverIndex");
                }
            case 2:
                switch (crossoverIndex)
                {
                case 0:
                    return (int)_memory2Crossover0.ValueAsUInt;
                case 1:
                    return (int)_memory2Crossover1.ValueAsUInt;
                case 2:
                    return (int)_memory2Crossover2.ValueAsUInt;
                default:
                    throw new ArgumentException("The Crossover index specified is invalid.", "crossoverIndex");
                }
            case 3:
                switch (crossoverIndex)
                {
                case 0:
                    return (int)_memory3Crossover0.ValueAsUInt;
                case 1:
                    return (int)_memory3Crossover1.ValueAsUInt;
                case 2:
                    return (int)_memory3Crossover2.ValueAsUInt;
                default:
                    throw new ArgumentException("The Crossover index specified is invalid.", "crossoverIndex");
                }
            default:
                throw new ArgumentException("The Memory index specified is invalid.", "memoryIndex");
            }
        }

        /// <summary>
        /// Sets the specified crossover value for the specified crossover in the specified memory.
        /// This assumes the Frequency Index value (0 to 10) is passed in not the frequency in Hz (125 to 8000).
        /// </summary>
        /// <param name="memoryIndex"></param>
        /// <param name="crossoverIndex"></param>
        /// <param name="memoryCrossoverValue"></param>
        public void SetMemoryCrossover(int memoryIndex, int crossoverIndex, int memoryCrossoverValue)
        {
            // Each branch writes only when the stored value differs, then calls OnChanged. The int
            // is cast to uint and written into a 4-bit field, and no range check is made on it
            // here.
            switch (memoryIndex)
            {
            case 0:
                switch (crossoverIndex)
                {
                case 0:
                    if (_memory0Crossover0.ValueAsUInt != memoryCrossoverValue)
                    {
                        _memory0Crossover0.ValueAsUInt = (uint)memoryCrossoverValue;
                        OnChanged();
                    }
                    break;
                case 1:
                    if (_memory0Crossover1.ValueAsUInt != memoryCrossoverValue)
                    {
                        _memory0Crossover1.ValueAsUInt = (uint)memoryCrossoverValue;
                        OnChanged();
                    }
                    break;
                case 2:
                    if (_memory0Crossover2.ValueAsUInt != memoryCrossoverValue)
                    {
                        _memory0Crossover2.ValueAsUInt = (uint)memoryCrossoverValue;
                        OnChanged();
                    }
                    break;
                default:
                    throw new ArgumentException("The Crossover index specified is invalid.", "crossoverIndex");
                }
                break;
            case 1:
                switch (crossoverIndex)
                {
                case 0:
                    if (_memory1Crossover0.ValueAsUInt != memoryCrossoverValue)
                    {
                        _memory1Crossover0.ValueAsUInt = (uint)memoryCrossoverValue;
                        OnChanged();
                    }
                    break;
                case 1:
                    if (_memory1Crossover1.ValueAsUInt != memoryCrossoverValue)
                    {
                        _memory1Crossover1.ValueAsUInt = (uint)memoryCrossoverValue;
                        OnChanged();
                    }
                    break;
                case 2:
                    if (_memory1Crossover2.ValueAsUInt != memoryCrossoverValue)
                    {
                        _memory1Crossover2.ValueAsUInt = (uint)memoryCrossoverValue;
                        OnChanged();
                    }
                    break;
                default:
                    throw new ArgumentException("The Crossover index specified is invalid.", "crossoverIndex");
                }
                break;
            case 2:
                switch (crossoverIndex)
                {
                case 0:
                    if (_memory2Crossover0.ValueAsUInt != memoryCrossoverValue)
                    {
                        _memory2Crossover0.ValueAsUInt = (uint)memoryCrossoverValue;
                        OnChanged();
                    }
                    break;
                case 1:
                    if (_memory2Crossover1.ValueAsUInt != memoryCrossoverValue)
                    {
                        _memory2Crossover1.ValueAsUInt = (uint)memoryCrossoverValue;
                        OnChanged();
                    }
                    break;
                case 2:
                    if (_memory2Crossover2.ValueAsUInt != memoryCrossoverValue)
                    {
                        _memory2Crossover2.ValueAsUInt = (uint)memoryCrossoverValue;
                        OnChanged();
                    }
                    break;
                default:
                    throw new ArgumentException("The Crossover index specified is invalid.", "crossoverIndex");
                }
                break;
            case 3:
                switch (crossoverIndex)
                {
                case 0:
                    if (_memory3Crossover0.ValueAsUInt != memoryCrossoverValue)
                    {
                        _memory3Crossover0.ValueAsUInt = (uint)memoryCrossoverValue;
                        OnChanged();
                    }
                    break;
                case 1:
                    if (_memory3Crossover1.ValueAsUInt != memoryCrossoverValue)
                    {
                        _memory3Crossover1.ValueAsUInt = (uint)memoryCrossoverValue;
                        OnChanged();
                    }
                    break;
                case 2:
                    if (_memory3Crossover2.ValueAsUInt != memoryCrossoverValue)
                    {
                        _memory3Crossover2.ValueAsUInt = (uint)memoryCrossoverValue;
                        OnChanged();
                    }
                    break;
                default:
                    throw new ArgumentException("The Crossover index specified is invalid.", "crossoverIndex");
                }
                break;
            default:
                throw new ArgumentException("The Memory index specified is invalid", "memoryIndex");
            }
        }

        #endregion Compression Channels

        #region Memory Map

        /// <summary>
        /// Return the memory-environment specified.
        /// </summary>
        /// <param name="memoryIndex">Memory to read from.</param>
        /// <returns>String containing the environment for the specified memory.</returns>
        public override MemoryEnvironment GetMemoryEnvironment(int memoryIndex)
        {
            // Rebuilds the 6-bit code from the two fields. Example: MSBits 3 and low bits 2 give
            // (3 << 4) | 2 = 50. Indices outside 0 to 3 throw ArgumentException.
            MemoryEnvironment memoryEnv;

            switch (memoryIndex)
            {
            case 0:
                memoryEnv = (MemoryEnvironment)((_memoryEnvironment0_MSBits.ValueAsUInt << 4) | _memoryEnvironment0.ValueAsUInt);
                break;
            case 1:
                memoryEnv = (MemoryEnvironment)((_memoryEnvironment1_MSBits.ValueAsUInt << 4) | _memoryEnvironment1.ValueAsUInt);
                break;
            case 2:
                memoryEnv = (MemoryEnvironment)((_memoryEnvironment2_MSBits.ValueAsUInt << 4) | _memoryEnvironment2.ValueAsUInt);
                break;
            case 3:
                memoryEnv = (MemoryEnvironment)((_memoryEnvironment3_MSBits.ValueAsUInt << 4) | _memoryEnvironment3.ValueAsUInt);
                break;
            default:
                throw new ArgumentException("The Memory Environment index specified is invalid.", "memoryIndex");
            }

            return memoryEnv;
        }

        /// <summary>
        /// Set the environment for the specified memory to the value specified.
        /// </summary>
        /// <param name="memoryIndex">Memory to change.</param>
        /// <param name="value">Environment value to use during the change.</param>
        public override void SetMemoryEnvironment(int memoryIndex, MemoryEnvironment value)
        {
            // Both fields of the chosen memory are selected first, so one comparison and one
            // OnChanged cover the pair.
            BitMaskField targetMSBs;
            BitMaskField target;
            switch (memoryIndex)
            {
            case 0:
                targetMSBs = _memoryEnvironment0_MSBits;
                target = _memoryEnvironment0;
                break;
            case 1:
                targetMSBs = _memoryEnvironment1_MSBits;
                target = _memoryEnvironment1;
                break;
            case 2:
                targetMSBs = _memoryEnvironment2_MSBits;
                target = _memoryEnvironment2;
                break;
            case 3:
                targetMSBs = _memoryEnvironment3_MSBits;
                target = _memoryEnvironment3;
                break;
            default:
                throw new ArgumentException("The index specified is invalid.", "memoryIndex");
            }

            uint msBits = targetMSBs.ValueAsUInt;
            uint bits = target.ValueAsUInt;
            
            // Masks 0x30 and 0x0F split the code into its upper two and lower four bits. Example:
            // 37 (0x25) gives envMS 2 and env 5, and bits above 0x3F are discarded.
            uint envMS = (((uint)value) & 0x30) >> 4;
            uint env = ((uint)value) & 0x0f;

            // Both parts are written when either differs. IsMusicGenreMemoryEnvOutOfSynch is not
            // recomputed here, only in CheckValues.
            if (bits != env || msBits != envMS)
            {
                target.ValueAsUInt = env;
                targetMSBs.ValueAsUInt = envMS;
                OnChanged();
            }
        }
        #endregion Memory Map

        /// <summary>
        /// Two bits at byte 59 bit 6; ReadXml falls back to Normal when reading it.
        /// </summary>
        public RICReceiverTypeEnum RICReceiverType
        {
            get
            {
                return (RICReceiverTypeEnum)_ricReceiverType.ValueAsUInt;
            }
            set
            {
                if (_ricReceiverType.ValueAsUInt != (uint)value)
                {
                    _ricReceiverType.ValueAsUInt = (uint)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// One bit at byte 65, the highest byte the layout uses.
        /// </summary>
        public bool AdaptiveExpansionApplied
        {
            get
            {
                return _adaptiveExpansionApplied.ValueAsBool;
            }
            set
            {
                if (_adaptiveExpansionApplied.ValueAsBool != value)
                {
                    _adaptiveExpansionApplied.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        public bool CheckForFittingFormulaConflict
        {
            get
            {
                return _checkForFittingFormulaConflict.ValueAsBool;
            }
            set
            {
                if (_checkForFittingFormulaConflict.ValueAsBool != value)
                {
                    _checkForFittingFormulaConflict.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Kept in a 16-bit field. The int is compared and stored through an unchecked cast to
        /// uint.
        /// </summary>
        public int SessionID
        {
            get
            {
                return (int)_sessionID.ValueAsUInt;
            }
            set
            {
                if (_sessionID.ValueAsUInt != value)
                {
                    _sessionID.ValueAsUInt = (uint)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// One bit: 0 for Right, 1 for Left. The getter throws ArgumentException for any other raw
        /// value, and the setter rejects any Side other than Right or Left, so this property never
        /// leaves the bit holding anything else.
        /// </summary>
        public Side Side
        {
            get
            {
                switch (_side.ValueAsUInt)
                {
                    case 0:
                        return Side.Right;
                    case 1:
                        return Side.Left;
                    default:
                        throw new ArgumentException("Specified value for side was invalid.");
                }
            }
            set
            {
               
                if (value == Side.Right || value == Side.Left)
                {
                    if (value == Side.Right)
                    {
                        if (_side.ValueAsUInt != 0)
                        {
                            _side.ValueAsUInt = 0;
                            OnChanged();
                        }
                    }
                    else if (value == Side.Left)
                    {
                        if (1 != _side.ValueAsUInt)
                        {
                            _side.ValueAsUInt = 1;
                            OnChanged();
                        }
                    }
                    
                }
                else
                {
                    throw new ArgumentException("The value specified for Side is invalid", "value");
                }
            }
        }

        public bool FittedAsBinaural
        {
            get
            {
                return _fittedAsBinaural.ValueAsBool;
            }
            set
            {
                if (_fittedAsBinaural.ValueAsBool != value)
                {
                    _fittedAsBinaural.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Six bits spanning bytes 3 and 4: bit position 3*8+4 = 28, plus 6 gives 34, which is
        /// where FittingFormula starts at byte 4 bit 2.
        /// </summary>
        public int UIReserveGainControlSetting
        {
            get
            {
                return (int)_UIReserveGainControlSetting.ValueAsUInt;
            }
            set
            {
                if (_UIReserveGainControlSetting.ValueAsUInt != value)
                {
                    _UIReserveGainControlSetting.ValueAsUInt = (uint)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// One bit at byte 64; part of the undo snapshot and of the undo-skipped XML block.
        /// </summary>
        public bool AidInTestMode
        {
            get
            {
                return _aidInTestMode.ValueAsBool;
            }
            set
            {
                if (_aidInTestMode.ValueAsBool != value)
                {
                    _aidInTestMode.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// One bit at byte 40. ReadXml reads it unconditionally, but WriteXml emits it only outside
        /// undo serialization.
        /// </summary>
        public bool UserTestMode
        {
            get
            {
                return _userTestMode.ValueAsBool;
            }
            set
            {
                if (_userTestMode.ValueAsBool != value)
                {
                    _userTestMode.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Derived and not stored. Any status other than HAFirmwareUpgradeSuccess counts as in
        /// progress.
        /// </summary>
        public bool HAFirmwareUpgradeInProgress
        {
            get
            {
                return HAFirmwareUpgradeStatus != HAFirmwareUpgradeState.HAFirmwareUpgradeSuccess;
            }
        }

        /// <summary>
        /// Two bits at byte 49; ReadXml falls back to HAFirmwareUpgradeSuccess.
        /// </summary>
        public HAFirmwareUpgradeState HAFirmwareUpgradeStatus
        {
            get
            {
                return (HAFirmwareUpgradeState)_HAFirmwareUpgradeStatus.ValueAsUInt;
            }
            set
            {
                if (_HAFirmwareUpgradeStatus.ValueAsUInt != (uint)value)
                {
                    _HAFirmwareUpgradeStatus.ValueAsUInt = (uint)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Five bits stored under the name EarHookID. A change raises AcousticPlumbingItemChanged
        /// (when enabled), then TwoStateOutputModeUpdateNeeded, then OnChanged, in that order.
        /// LoadDefaultValues writes the field directly and so raises none of these.
        /// </summary>
        public uint AcousticPlumbingItemId
        {
            get
            {
                return _acousticPlumbingItemId.ValueAsUInt;
            }
            set
            {
                if (_acousticPlumbingItemId.ValueAsUInt != value)
                {
                    _acousticPlumbingItemId.ValueAsUInt = value;                                        
                    OnAcousticPlumbingItemChanged();
                    OnTwoStateOutputModeUpdateNeeded();
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// One bit at byte 37; carried only in the binary buffer, never in XML.
        /// </summary>
        public bool AFIStateIsValid
        {
            get
            {
                return _AFIStateIsValid.ValueAsBool;
            }
            set
            {
                if (_AFIStateIsValid.ValueAsBool != value)
                {
                    _AFIStateIsValid.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// 16-bit field spanning bytes 38 and 39.
        /// </summary>
        public int BestFitParameterSetVersion
        {
            get
            {
                return (int)_BestFitParameterSetVersion.ValueAsUInt;
            }
            set
            {
                if (_BestFitParameterSetVersion.ValueAsUInt != value)
                {
                    _BestFitParameterSetVersion.ValueAsUInt = (uint)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// The event fires before OnChanged, so RECD listeners run first.
        /// </summary>
        public bool UseMeasuredRECD
        {
            get
            {
                return _useMeasuredRECD.ValueAsBool;
            }
            set
            {
                if (_useMeasuredRECD.ValueAsBool != value)
                {
                    _useMeasuredRECD.ValueAsBool = value;
                    OnUseMeasuredRECDChanged();
                    OnChanged();
                }
            }
        }

        public bool UseAdvancedRealEarModelError
        {
            get
            {
                return _useAdvancedRealEarModelError.ValueAsBool;
            }
            set
            {
                if (_useAdvancedRealEarModelError.ValueAsBool != value)
                {
                    _useAdvancedRealEarModelError.ValueAsBool = value;
                    OnUseAdvancedRealEarModelErrorChanged();
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// One bit at byte 40, next to UseMeasuredRECD.
        /// </summary>
        public bool AutoFitHasRun
        {
            get
            {
                return _autoFitHasRun.ValueAsBool;
            }
            set
            {
                if (_autoFitHasRun.ValueAsBool != value)
                {
                    _autoFitHasRun.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// ReadXml falls back to true for this flag, unlike most of the other booleans.
        /// </summary>
        public bool ProcessedAutoPathCondition
        {
            get
            {
                return _processedAutoPathCondition.ValueAsBool;
            }
            set
            {
                if (_processedAutoPathCondition.ValueAsBool != value)
                {
                    _processedAutoPathCondition.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        public bool TouchMemoryAndVolumeControlConfigurationPromptOccurred
        {
            get
            {
                return _touchMemoryAndVolumeControlConfigurationPromptOccurred.ValueAsBool;
            }
            set
            {
                // The app setting is read on every assignment. While it is present and true, every
                // assignment is ignored, including the one made by ReadXml.
                var doNotUpdatePromptFlag = SDKAppSettings.GetAppSettingBool("DoNotChangeUserControlPromptFlag");
                if (!(doNotUpdatePromptFlag.HasValue && doNotUpdatePromptFlag.GetValueOrDefault()) && _touchMemoryAndVolumeControlConfigurationPromptOccurred.ValueAsBool != value)
                {
                    _touchMemoryAndVolumeControlConfigurationPromptOccurred.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Two bits at byte 55; ReadXml falls back to None.
        /// </summary>
        public PediatricGroup PediatricGroup
        {
            get
            {
                return (PediatricGroup)_pediatricGroup.ValueAsUInt;
            }
            set
            {
                if (_pediatricGroup.ValueAsUInt != (uint)value)
                {
                    _pediatricGroup.ValueAsUInt = (uint)value;
                    OnChanged();
                }
            }
        }

        public bool SubscriptionEnabled
        {
            get
            {
                return _subscriptionEnabled.ValueAsBool;
            }
            set
            {
                if (_subscriptionEnabled.ValueAsBool != value)
                {
                    _subscriptionEnabled.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        public bool ChangedByBestFitPro
        {
            get
            {
                return _changedByBestFitPro.ValueAsBool;
            }
            set
            {
                if (_changedByBestFitPro.ValueAsBool != value)
                {
                    _changedByBestFitPro.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Four bits at byte 56. The getter uses Convert.ToInt32, which is checked, rather than a
        /// cast.
        /// </summary>
        public int VentID
        {
            get
            {
                return Convert.ToInt32(_ventID.ValueAsUInt);
            }
            set
            {
                if (_ventID.ValueAsUInt != value)
                {
                    _ventID.ValueAsUInt = (uint)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Determines whether the VentID was set by the Inspire software.
        /// If false, it's safe to assume the vent was de-selected.
        /// </summary>
        /// <remarks>Inspire 11.0 Only.</remarks>
        public bool VentSetByInspire
        {
            get
            {
                return _ventSetByInspire.ValueAsBool;
            }
            set
            {
                if (_ventSetByInspire.ValueAsBool != value)
                {
                    _ventSetByInspire.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// ReceiverChangePromptOccurred and ReceiverChangeInProgress are adjacent single bits that
        /// straddle bytes 49 and 50.
        /// </summary>
        public bool ReceiverChangePromptOccurred
        {
            get
            {
                return _receiverChangePromptOccurred.ValueAsBool;
            }
            set
            {
                if (_receiverChangePromptOccurred.ValueAsBool != value)
                {
                    _receiverChangePromptOccurred.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        public bool ReceiverChangeInProgress
        {
            get
            {
                return _receiverChangeInProgress.ValueAsBool;
            }
            set
            {
                if (_receiverChangeInProgress.ValueAsBool != value)
                {
                    _receiverChangeInProgress.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// LoadDefaultValues sets this bit to true for new fittings by writing the field directly.
        /// </summary>
        public bool IsRealEarCapable
        {
            get
            {
                return _isRealEarCapable.ValueAsBool;
            }
            set
            {
                if (_isRealEarCapable.ValueAsBool != value)
                {
                    _isRealEarCapable.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        public bool IsTestREMToneLevelSetToPediatric
        {
            get { return _isTestREMToneLevelSetToPediatric.ValueAsBool; }
            set
            {
                if (_isTestREMToneLevelSetToPediatric.ValueAsBool != value)
                {
                    _isTestREMToneLevelSetToPediatric.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Overrides a base property; four bits at byte 40.
        /// </summary>
        public override int ReminderDateInterval
        {
            get
            {
                return (int)_reminderDateInterval.ValueAsUInt;
            }
            set
            {
                if (_reminderDateInterval.ValueAsUInt != value)
                {
                    _reminderDateInterval.ValueAsUInt = (uint)value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Deserializes the MDA into an audiogram.  Does processing.  Processes the copy. Returns a deep copy of the audiogram.
        /// </summary>
        /// <returns>A new audiogram</returns>
        public Audiogram GetAudiogramCopy(bool performProcessing = true)
        {
            // Builds a fresh Audiogram from the stored air-conduction, UCL and bone-conduction
            // data, all placed on the current Side. A point is skipped when its index has no
            // frequency (-1), its level is -1, or its level equals MDA_NULL_AUDIOGRAM_LEVEL, so
            // null points leave gaps. With performProcessing true,
            // AudiogramProcessor.DoAudiogramProcessing then runs on this copy using Side and
            // FittingFormula.
            bool nullPoint = false;
            // Write out actual audiogram data.
            // The audiograms are saved in the BinaryMDA as nibble values.
            // The XMLMDA will save actual dBHL Values.
            var audiogram = new Audiogram();
            var apc = new AudiogramCurve();
            for (int index = 0; index <= 10; index++)
            {
                int freq = Audiogram.GetAudiogramFrequencyByIndex(index);
                int level = GetAudiogramThreshold(index, out nullPoint);
                if (freq != -1 && level != -1 && level != MDA_NULL_AUDIOGRAM_LEVEL)
                {
                    // The point type comes from the getter with the level, so a level of 125
                    // produces an OutOfRange point.
                    apc.Add(freq, new AudiogramPoint(level, GetACAudiogramPointType(index, level)));
                }                                                
            }
            audiogram.SetATLCurve(Side, apc);

            var ucl = new AudiogramCurve();
            for (int index = 0; index <= 10; index++)
            {
                int freq = Audiogram.GetAudiogramFrequencyByIndex(index);
                int level = GetUCL(index, out nullPoint);
                if (freq != -1 && level != -1 && level != MDA_NULL_AUDIOGRAM_LEVEL)
                {
                    // UCL points are always Normal; no UCL point types are stored.
                    ucl.Add(freq, new AudiogramPoint(level, AudiogramPointType.Normal));
                }                
            }
            audiogram.SetUCLCurve(Side, ucl);

            var bct = new AudiogramCurve();
            // Write out the bone conduction thresholds
            for (int index = 0; index <= 10; index++)
            {
                int freq = Audiogram.GetAudiogramFrequencyByIndex(index);
                int level = GetBoneConductionThreshold(index, out nullPoint);
                if (freq != -1 && level != -1 && level != MDA_NULL_AUDIOGRAM_LEVEL)
                {
                    // Bone-conduction types use the same 125-to-OutOfRange rule as air conduction.
                    bct.Add(freq, new AudiogramPoint(level, GetBCAudiogramPointType(index, level)));
                }                
            }
            audiogram.SetBoneThresholdCurve(Side, bct);

            if(performProcessing)
            {
                AudiogramProcessor.DoAudiogramProcessing(audiogram, Side, FittingFormula);
            }

            return audiogram;
        }

        /// <summary>
        /// Writes the UCL, air-conduction and bone-conduction curves for sourceSide, in that order,
        /// then raises OnAudiogramChanged once. A null audiogram fills all three curves with null
        /// points of type Normal. sourceSide only selects which curves are read; this MDA's Side is
        /// not changed.
        /// </summary>
        public override void PutAudiogramIntoMDA(Audiogram sourceAudiogram, Side sourceSide)
        {
            // *****************************************************************************
            // PLEASE NOTE:
            // This function is called from MDAClassLibrary ONLY.  The LinearMDA does not 
            // write an entire audiogram, and we cannot break the constituent members out
            // here.  We need the flexibility of being able to write change to the 
            // audiogram without changing the entire thing in Eclipse. It's still legacy in
            //  Oscar, which could use a big refactor.  Game over for Eclipse, though. 
            // Doing this works fine, since this function is intensely cosmetic.
            // *****************************************************************************

            // set an empty corpse in for the ucls so the default processing happens
            if (sourceAudiogram == null)
            {
                // A null curve makes PutCurveIntoMDA substitute a curve of null points. The UCL
                // call passes no point-type setter because UCL types are not stored.
                PutCurveIntoMDA(null, SetUCLByFrequency, null);
                PutCurveIntoMDA(null, SetAudiogramThresholdByFrequency, SetACAudiogramPointType);
                PutCurveIntoMDA(null, SetBoneConductionThresholdByFrequency, SetBCAudiogramPointType);
            }
            else
            {
                PutCurveIntoMDA(sourceAudiogram.GetUCLCurve(sourceSide), SetUCLByFrequency, null);
                PutCurveIntoMDA(sourceAudiogram.GetATLCurve(sourceSide), SetAudiogramThresholdByFrequency, SetACAudiogramPointType);
                PutCurveIntoMDA(sourceAudiogram.GetBoneThresholdCurve(sourceSide), SetBoneConductionThresholdByFrequency, SetBCAudiogramPointType);
            }
            OnAudiogramChanged();
        }

        // This is done because when fitting with no BCL curve, putting an empty curve in would null point everything.
        //We'd like to avoid that.
        private static AudiogramCurve InitializeEmptyAudiogramCurve()
        {
            // Every frequency gets level 305, which PutCurveIntoMDA treats as a null point.
            var curve = new AudiogramCurve(Audiogram.FREQUENCIES.Length);
            foreach (var freq in Audiogram.FREQUENCIES)
            {
                // Sets a null point
                curve.Add(freq, new AudiogramPoint(305, AudiogramPointType.Normal)); 
            }
            return curve;
        }

        /// <summary>
        /// Copies one curve into the MDA through the given setters, so that every frequency in
        /// Audiogram.FREQUENCIES ends up written. Example: a curve with one Normal point at 30 dB
        /// and one NonTestPoint stores 30 at the first frequency, while the NonTestPoint frequency
        /// and all absent ones become null points with type Normal.
        /// </summary>
        private static void PutCurveIntoMDA(AudiogramCurve sourceCurve,
                                            SetCurveValueByFrequency setCurveValueByFrequency,
                                            SetCurvePointTypeByFrequency setCurvePointTypeByFrequency)
        {
            // set an empty corpse in for the ucls so the default processing happens
            // also record each entered value
            // and then go through and empty the ones that didn't get entered

            var freqsSetEmpty = new Dictionary<int, bool>(11);
            foreach (int freq in Audiogram.FREQUENCIES)
            {
                freqsSetEmpty.Add(freq, true);
            }

            bool emptyCurve = false;
            AudiogramCurve curveToUse = null;
            // A null or empty source curve is replaced by the all-305 curve, with emptyCurve set
            // so every point is stored as null.
            if(sourceCurve == null)
            {
                //This is done because when fitting with no BCL curve, putting an empty curve in would null point everything.
                curveToUse = InitializeEmptyAudiogramCurve();
                emptyCurve = true;
            }
            else
            {
                curveToUse = sourceCurve;
                if (curveToUse.Count == 0)
                {
                    //This is done because when fitting with no BCL curve, putting an empty curve in would null point everything.
                    curveToUse = InitializeEmptyAudiogramCurve();
                    emptyCurve = true;
                }
            }

            foreach (int freq in curveToUse.Keys)
            {
                // NonTestPoint entries are not written here, stay in freqsSetEmpty, and so are
                // nulled by the second loop.
                if (curveToUse[freq].AudiogramPointType != AudiogramPointType.NonTestPoint)
                {
                    // A point is null when its value is exactly 305 or the curve was empty.
                    // Because the setters range-check only non-null points, 305 never meets the
                    // -10 to 130 check. Convert.ToInt32 rounds the double to the nearest integer,
                    // with halves going to even.
                    setCurveValueByFrequency(freq, Convert.ToInt32(curveToUse[freq].Value), (curveToUse[freq].Value == 305d) ? true : emptyCurve);
                    if (setCurvePointTypeByFrequency != null)
                    {
                        // The frequency is turned into an index for the point-type setter,
                        // matching the index parameter of SetACAudiogramPointType and
                        // SetBCAudiogramPointType.
                        setCurvePointTypeByFrequency(Audiogram.GetAudiogramIndexByFrequency(freq), curveToUse[freq].AudiogramPointType);
                    }

                    // A curve frequency outside Audiogram.FREQUENCIES has no entry in the
                    // dictionary, so the removal is guarded.
                    if (freqsSetEmpty.ContainsKey(freq))
                    {
                        freqsSetEmpty.Remove(freq);
                    }
                }
            }


            // Whatever is still listed was absent from the curve or marked NonTestPoint. It is
            // nulled with value 0, which the setters replace with the null level, and its type is
            // reset to Normal.
            foreach (int freq in freqsSetEmpty.Keys)
            {
                setCurveValueByFrequency(freq, 0, true);
                if (setCurvePointTypeByFrequency != null)
                {
                    setCurvePointTypeByFrequency(Audiogram.GetAudiogramIndexByFrequency(freq), AudiogramPointType.Normal);
                }
            }
        }


        private static Dictionary<InputLevel, int[]> InputLevelValueMappings
        {
            get
            {
                // The lock makes first-use construction happen once even when several threads read
                // the property together; later reads still take the lock.
                lock (_InputLevelValueMappings_Lock)
                {
                    if (_InputLevelValueMappings == null)
                    {
                        _InputLevelValueMappings = new Dictionary<InputLevel, int[]>();
                        // Position in each array is the RelativeInputLevelValue stored in the
                        // 2-bit field. Example: Soft index 2 is 50 dB and Average index 1 is 65
                        // dB.
                        _InputLevelValueMappings[InputLevel.Soft] = new[] { 40, 45, 50, 55 };
                        _InputLevelValueMappings[InputLevel.Average] = new[] { 60, 65, 70, 75 };
                    }
                    return _InputLevelValueMappings;
                }
            }
        }
        /// <summary>
        /// A static readonly initializer runs before any static member of the class is used, so the
        /// lock object exists before InputLevelValueMappings first locks on it.
        /// </summary>
        private static readonly object _InputLevelValueMappings_Lock = new object();

        private static int GetInputLevelValue(InputLevel inputLevel, RelativeInputLevelValue relativeValue)
        {
            // Turns a stored 2-bit index into dB; Soft with SecondHighest (2) gives 50. Only Soft
            // and Average have entries, so any other InputLevel makes the dictionary throw
            // KeyNotFoundException.
            return InputLevelValueMappings[inputLevel][(int)relativeValue];
        }

        private static RelativeInputLevelValue GetRelativeInputLevelValue(InputLevel inputLevel, int inputLevelInDB)
        {
            // Reverse lookup by exact match. Average 65 gives index 1 (SecondLowest), while 67 is
            // not found and raises ArgumentOutOfRangeException.
            var indexOfLevel = Array.IndexOf(InputLevelValueMappings[inputLevel], inputLevelInDB);
            if (indexOfLevel < 0)
            {
                throw new ArgumentOutOfRangeException("Unable to store input level in MDA: " + inputLevelInDB);
            }
            return (RelativeInputLevelValue)indexOfLevel;
        }

        /// <summary>
        /// Member order is both the array index in InputLevelValueMappings and the raw value held
        /// in the 2-bit ARE fields. Reordering the members would change what existing buffers mean.
        /// </summary>
        private enum RelativeInputLevelValue 
        {
            Lowest,
            SecondLowest,
            SecondHighest,
            Highest,
        } 

        /// <summary>
        /// Sets corresponding BitMaskField value.
        /// <remarks>
        /// Because TargetGenerationRequest's ARE level enum does not correspond directly to the 
        /// Input level values represented in the MDA, this method acts as a translator.
        /// </remarks>
        /// </summary>
        public int SoftAREInputLevel
        {
            get 
            {
                return GetInputLevelValue(InputLevel.Soft, (RelativeInputLevelValue)_softAREInputLevel.ValueAsUInt);
            }
            set 
            {
                // The dB value is translated before the comparison, so setting 55 writes index 3
                // and a later read returns 55.
                uint valueToSet = (uint)GetRelativeInputLevelValue(InputLevel.Soft, value);
                if (_softAREInputLevel.ValueAsUInt != valueToSet)
                {
                    _softAREInputLevel.ValueAsUInt = valueToSet;
                    OnChanged();
                }
            }
        }

        public int AverageAREInputLevel
        {
            get 
            {
                return GetInputLevelValue(InputLevel.Average, (RelativeInputLevelValue)_averageAREInputLevel.ValueAsUInt);
            }
            set 
            {
                // Average levels map the same way; setting 75 writes index 3 (Highest).
                uint valueToSet = (uint)GetRelativeInputLevelValue(InputLevel.Average, value);
                if (_averageAREInputLevel.ValueAsUInt != valueToSet)
                {
                    _averageAREInputLevel.ValueAsUInt = valueToSet;
                    OnChanged();
                }
            }
        }
        
        public int GetAREInputLevelFromEnum(InputLevel inputLevel)
        {
            // Loud comes from the constant LoudAREInputLevel. Soft and Average come from their
            // stored indices, and any other InputLevel throws ArgumentException.
            switch (inputLevel)
            {
                case InputLevel.Average:
                    return this.AverageAREInputLevel;
                case InputLevel.Loud:
                    return this.LoudAREInputLevel;
                case InputLevel.Soft:
                    return this.SoftAREInputLevel;                    
                default:
                    throw new ArgumentException("No ARE Input Level for " + inputLevel);
            }

        }

        /// <summary>
        /// In the original Eclipse fitting MDA, this version is no longer needed
        /// and hence has been frozen.
        /// </summary>
        public int LoudAREInputLevel
        {
            // Always 80; no buffer field backs this value.
            get
            {
                return 80;
            }
        }

        /// <summary>
        /// One bit at byte 52. LoadDefaultValues sets it to 1 for new fittings, and the int is cast
        /// to uint without a check.
        /// </summary>
        public int TatraTelephoneBeepTonesEnabledPosition
        {
            get
            {
                return (int)_tatraTelephoneBeepTonesEnabled.ValueAsUInt;
            }
            set
            {
                uint positionValue = (uint)value;
                if (positionValue != _tatraTelephoneBeepTonesEnabled.ValueAsUInt)
                {
                    _tatraTelephoneBeepTonesEnabled.ValueAsUInt = positionValue;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Telephone Beep tones are a relative setting, and a base level on the DSL is assigned
        /// based upon the audiogram.
        /// 
        /// Off:   = base - 15 or -15
        /// Lowest:  = base 
        /// Low:
        /// Mid:
        /// High:
        /// Highest: = base + 15 or 75
        /// 
        /// This field is an offset from Off.
        /// </summary>
        public int TatraTelephoneBeepTonesLevelOffsetFrom60dB
        {
            // Four bits starting at byte 56 bit 6, so the field spans bytes 56 and 57. The int is
            // cast to uint without a range check.
            get
            {
                return (int)_tatraTelephoneBeepTonesLevelOffsetFrom60dB.ValueAsUInt;
            }
            set
            {
                uint levelValue = (uint)value;
                if (levelValue != _tatraTelephoneBeepTonesLevelOffsetFrom60dB.ValueAsUInt)
                {
                    _tatraTelephoneBeepTonesLevelOffsetFrom60dB.ValueAsUInt = levelValue;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// The setter is private and only ReadXml calls it, passing the current value as the
        /// fallback for a missing element.
        /// </summary>
        public int PreEvanstonTatraTelephoneBeepTonesLevelPosition
        {
            get
            {
                return (int)_tatraTelephoneBeepTonesLevel.ValueAsUInt;
            }
            private set
            {
                uint positionValue = (uint)value;
                if (positionValue != _tatraTelephoneBeepTonesLevel.ValueAsUInt)
                {
                    _tatraTelephoneBeepTonesLevel.ValueAsUInt = positionValue;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Stored in the TatraTelephoneBackCompatHasBeenRun bit. Outside this class, it can only be
        /// turned on, through TelephoneBeepToneLevelSyncedUp.
        /// </summary>
        public bool IsTelephoneBeepToneLevelSyncedUp
        {
            get
            {
                return _tatraTelephoneBackCompatHasBeenRun.ValueAsBool;
            }
            protected set
            {
                if (value != _tatraTelephoneBackCompatHasBeenRun.ValueAsBool)
                {
                    _tatraTelephoneBackCompatHasBeenRun.ValueAsBool = value;
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// One-way: sets the flag to true. Within this class only ReadXml can load a false value
        /// back.
        /// </summary>
        public void TelephoneBeepToneLevelSyncedUp()
        {
            IsTelephoneBeepToneLevelSyncedUp = true;
        }

        /// <summary>
        /// Not stored in the buffer or XML. CheckValues sets it, and MusicGenreMemoryEnvSynchedUp
        /// clears it.
        /// </summary>
        public bool IsMusicGenreMemoryEnvOutOfSynch { get; private set; }
        public void MusicGenreMemoryEnvSynchedUp()
        {
            IsMusicGenreMemoryEnvOutOfSynch = false;
        }

        /// <summary>
        /// Delegates to GetMdaSize, so an unknown version throws
        /// MdaHasInvalidDevelopmentVersionException here as well.
        /// </summary>
        protected override int GetMdaSizeInstance(uint developmentVersion)
        {
            return this.GetMdaSize(developmentVersion);
        }

        protected override int GetMdaSizeInstance()
        {
            // Uses the current development version, which gives 66 bytes.
            return this.GetMdaSize(_currentDevelopmentVersion);
        }

        /// <summary>
        /// Creates a BitMaskField over ByteBuffer for each stored value; the base binds its own
        /// fields first. The numeric arguments read as byte offset, starting bit and bit width, as
        /// the packing shows: AudiogramThresholds0 starts at byte 5 bit 6 and is 6 bits wide, so
        /// the next begins at bit 5*8+6+6 = 52, which is byte 6 bit 4. These offsets are the binary
        /// layout, so moving a field changes how existing buffers decode.
        /// </summary>
        protected override void BindFields(uint developmentVersion)
        {
            base.BindFields(developmentVersion);

            //set allowWrite to (developmentVersion != 0)
            var allowWrite = developmentVersion != 0;

            // Memory 0-3
            _memoryEnvironment0 = new BitMaskField("MemoryEnvironment0", 1, 4, 4, allowWrite, this.ByteBuffer);
            // Each environment's low four bits follow the previous one: byte 1 bit 4, byte 2 bit
            // 0, byte 2 bit 4, byte 3 bit 0.
            _memoryEnvironment1 = new BitMaskField("MemoryEnvironment1", 2, 0, 4, allowWrite, this.ByteBuffer);
            _memoryEnvironment2 = new BitMaskField("MemoryEnvironment2", 2, 4, 4, allowWrite, this.ByteBuffer);
            _memoryEnvironment3 = new BitMaskField("MemoryEnvironment3", 3, 0, 4, allowWrite, this.ByteBuffer);

            _UIReserveGainControlSetting = new BitMaskField("UIReserveGainControlSetting", 3, 4, 6, allowWrite, this.ByteBuffer);

            _fittingFormula = new BitMaskField("FittingFormula", 4, 2, 6, allowWrite, this.ByteBuffer);
            _audiogramThresholdSource = new BitMaskField("AudiogramThresholdSource", 5, 0, 2, allowWrite, this.ByteBuffer);
            _audiogramUCLSource = new BitMaskField("AudiogramUCLSource", 5, 2, 2, allowWrite, this.ByteBuffer);
            _side = new BitMaskField("Side", 5, 4, 1, allowWrite, this.ByteBuffer);
            _fittedAsBinaural = new BitMaskField("FittedAsBinaural", 5, 5, 1, allowWrite, this.ByteBuffer);

            // Add order sets list position, and list position is the audiogram index used by every
            // getter and setter.
            _acThresholds.Add(new BitMaskField("AudiogramThresholds0", 5, 6, 6, allowWrite, this.ByteBuffer));
            _acThresholds.Add(new BitMaskField("AudiogramThresholds1", 6, 4, 6, allowWrite, this.ByteBuffer));
            _acThresholds.Add(new BitMaskField("AudiogramThresholds2", 7, 2, 6, allowWrite, this.ByteBuffer));
            _acThresholds.Add(new BitMaskField("AudiogramThresholds3", 8, 0, 6, allowWrite, this.ByteBuffer));
            _acThresholds.Add(new BitMaskField("AudiogramThresholds4", 8, 6, 6, allowWrite, this.ByteBuffer));
            _acThresholds.Add(new BitMaskField("AudiogramThresholds5", 9, 4, 6, allowWrite, this.ByteBuffer));
            _acThresholds.Add(new BitMaskField("AudiogramThresholds6", 10, 2, 6, allowWrite, this.ByteBuffer));
            _acThresholds.Add(new BitMaskField("AudiogramThresholds7", 11, 0, 6, allowWrite, this.ByteBuffer));
            _acThresholds.Add(new BitMaskField("AudiogramThresholds8", 11, 6, 6, allowWrite, this.ByteBuffer));
            _acThresholds.Add(new BitMaskField("AudiogramThresholds9", 12, 4, 6, allowWrite, this.ByteBuffer));
            _acThresholds.Add(new BitMaskField("AudiogramThresholds10", 13, 2, 6, allowWrite, this.ByteBuffer));

            // UCL codes begin at byte 14 bit 0, right after the last threshold, which ends at bit
            // 13*8+2+6 = 112, that is byte 14 bit 0.
            _ucls.Add(new BitMaskField("UCL0", 14, 0, 6, allowWrite, this.ByteBuffer));
            _ucls.Add(new BitMaskField("UCL1", 14, 6, 6, allowWrite, this.ByteBuffer));
            _ucls.Add(new BitMaskField("UCL2", 15, 4, 6, allowWrite, this.ByteBuffer));
            _ucls.Add(new BitMaskField("UCL3", 16, 2, 6, allowWrite, this.ByteBuffer));
            _ucls.Add(new BitMaskField("UCL4", 17, 0, 6, allowWrite, this.ByteBuffer));
            _ucls.Add(new BitMaskField("UCL5", 17, 6, 6, allowWrite, this.ByteBuffer));
            _ucls.Add(new BitMaskField("UCL6", 18, 4, 6, allowWrite, this.ByteBuffer));
            _ucls.Add(new BitMaskField("UCL7", 19, 2, 6, allowWrite, this.ByteBuffer));
            _ucls.Add(new BitMaskField("UCL8", 20, 0, 6, allowWrite, this.ByteBuffer));
            _ucls.Add(new BitMaskField("UCL9", 20, 6, 6, allowWrite, this.ByteBuffer));
            _ucls.Add(new BitMaskField("UCL10", 21, 4, 6, allowWrite, this.ByteBuffer));

            // The spectrum-type, expansion and tie fields are inherited members that are assigned
            // here.
            _memoryThresholdSpectrumType0 = new BitMaskField("MemoryThresholdSpectrumType0", 22, 2, 3, allowWrite, this.ByteBuffer);
            _memoryThresholdSpectrumType1 = new BitMaskField("MemoryThresholdSpectrumType1", 22, 5, 3, allowWrite, this.ByteBuffer);
            _memoryThresholdSpectrumType2 = new BitMaskField("MemoryThresholdSpectrumType2", 23, 0, 3, allowWrite, this.ByteBuffer);
            _memoryThresholdSpectrumType3 = new BitMaskField("MemoryThresholdSpectrumType3", 23, 3, 3, allowWrite, this.ByteBuffer);
            _memoryExpansionMode0 = new BitMaskField("MemoryExpansionMode0", 23, 6, 3, allowWrite, this.ByteBuffer);
            _memoryExpansionMode1 = new BitMaskField("MemoryExpansionMode1", 24, 1, 3, allowWrite, this.ByteBuffer);
            _memoryExpansionMode2 = new BitMaskField("MemoryExpansionMode2", 24, 4, 3, allowWrite, this.ByteBuffer);
            _memoryExpansionMode3 = new BitMaskField("MemoryExpansionMode3", 24, 7, 3, allowWrite, this.ByteBuffer);

            // Crossovers are 4 bits each at bit positions 2 and 6 of successive bytes, so every
            // second one crosses a byte boundary.
            _memory0Crossover0 = new BitMaskField("Memory0Crossover0", 25, 2, 4, allowWrite, this.ByteBuffer);
            _memory0Crossover1 = new BitMaskField("Memory0Crossover1", 25, 6, 4, allowWrite, this.ByteBuffer);
            _memory0Crossover2 = new BitMaskField("Memory0Crossover2", 26, 2, 4, allowWrite, this.ByteBuffer);

            _memory1Crossover0 = new BitMaskField("Memory1Crossover0", 26, 6, 4, allowWrite, this.ByteBuffer);
            _memory1Crossover1 = new BitMaskField("Memory1Crossover1", 27, 2, 4, allowWrite, this.ByteBuffer);
            _memory1Crossover2 = new BitMaskField("Memory1Crossover2", 27, 6, 4, allowWrite, this.ByteBuffer);

            _memory2Crossover0 = new BitMaskField("Memory2Crossover0", 28, 2, 4, allowWrite, this.ByteBuffer);
            _memory2Crossover1 = new BitMaskField("Memory2Crossover1", 28, 6, 4, allowWrite, this.ByteBuffer);
            _memory2Crossover2 = new BitMaskField("Memory2Crossover2", 29, 2, 4, allowWrite, this.ByteBuffer);

            _memory3Crossover0 = new BitMaskField("Memory3Crossover0", 29, 6, 4, allowWrite, this.ByteBuffer);
            _memory3Crossover1 = new BitMaskField("Memory3Crossover1", 30, 2, 4, allowWrite, this.ByteBuffer);
            _memory3Crossover2 = new BitMaskField("Memory3Crossover2", 30, 6, 4, allowWrite, this.ByteBuffer);

            // SessionID spans 16 bits from byte 31 bit 2, ending at 31*8+2+16 = 266, which is byte
            // 33 bit 2. DataLogClearedTimeInUTC then takes 32 bits up to 298, which is byte 37 bit
            // 2, where EarHookID begins.
            _sessionID = new BitMaskField("SessionID", 31, 2, 16, allowWrite, this.ByteBuffer);
            _dataLogClearedTimeInUTC = new BitMaskField("DataLogClearedTimeInUTC", 33, 2, 32, allowWrite, this.ByteBuffer);
            _acousticPlumbingItemId = new BitMaskField("EarHookID", 37, 2, 5, allowWrite, this.ByteBuffer);
            _AFIStateIsValid = new BitMaskField("_AFIStateIsValid", 37, 7, 1, allowWrite, this.ByteBuffer);
            _BestFitParameterSetVersion = new BitMaskField("BestFitParameterSetVersion", 38, 0, 16, allowWrite, this.ByteBuffer);
            _useMeasuredRECD = new BitMaskField("UseMeasuredRECD", 40, 0, 1, allowWrite, this.ByteBuffer);
            _autoFitHasRun = new BitMaskField("AutoFitHasRun", 40, 1, 1, allowWrite, this.ByteBuffer);
            _reminderDateInterval = new BitMaskField("ReminderDateInterval", 40, 3, 4, allowWrite, this.ByteBuffer);
            _userTestMode = new BitMaskField("UserTestMode", 40, 7, 1, allowWrite, this.ByteBuffer);

            // Bone-conduction codes repeat the 6-bit packing from byte 41. BCL10 ends at 48*8+4+6
            // = 394, which is byte 49 bit 2, where AudiogramBCLSource starts.
            _bcThresholds.Add(new BitMaskField("BCL0", 41, 0, 6, allowWrite, this.ByteBuffer));
            _bcThresholds.Add(new BitMaskField("BCL1", 41, 6, 6, allowWrite, this.ByteBuffer));
            _bcThresholds.Add(new BitMaskField("BCL2", 42, 4, 6, allowWrite, this.ByteBuffer));
            _bcThresholds.Add(new BitMaskField("BCL3", 43, 2, 6, allowWrite, this.ByteBuffer));
            _bcThresholds.Add(new BitMaskField("BCL4", 44, 0, 6, allowWrite, this.ByteBuffer));
            _bcThresholds.Add(new BitMaskField("BCL5", 44, 6, 6, allowWrite, this.ByteBuffer));
            _bcThresholds.Add(new BitMaskField("BCL6", 45, 4, 6, allowWrite, this.ByteBuffer));
            _bcThresholds.Add(new BitMaskField("BCL7", 46, 2, 6, allowWrite, this.ByteBuffer));
            _bcThresholds.Add(new BitMaskField("BCL8", 47, 0, 6, allowWrite, this.ByteBuffer));
            _bcThresholds.Add(new BitMaskField("BCL9", 47, 6, 6, allowWrite, this.ByteBuffer));
            _bcThresholds.Add(new BitMaskField("BCL10", 48, 4, 6, allowWrite, this.ByteBuffer));
            _audiogramBCLSource = new BitMaskField("AudiogramBCLSource", 49, 2, 2, allowWrite, this.ByteBuffer);
            _HAFirmwareUpgradeStatus = new BitMaskField("HAFirmwareUpgradeStatus", 49, 4, 2, allowWrite, this.ByteBuffer);
            _processedAutoPathCondition = new BitMaskField("ProcessedAutoPathCondition", 49, 6, 1, allowWrite, this.ByteBuffer);
            _receiverChangePromptOccurred = new BitMaskField("ReceiverChangePromptOccurred", 49, 7, 1, allowWrite, this.ByteBuffer);
            _receiverChangeInProgress = new BitMaskField("ReceiverChangeInProgress", 50, 0, 1, allowWrite, this.ByteBuffer);
            _isRealEarCapable = new BitMaskField("IsRealEarCapable", 50, 1, 1, allowWrite, this.ByteBuffer);
            _isTestREMToneLevelSetToPediatric = new BitMaskField("IsTestREMToneLevelSetToPediatric", 50, 2, 1, allowWrite, this.ByteBuffer);
            // The upper-bit fields sit at bit positions 403, 405, 407 and 409; the third crosses
            // into byte 51 and the fourth starts at byte 51 bit 1.
            _memoryEnvironment0_MSBits = new BitMaskField("MemoryEnvironment0_MSBits", 50, 3, 2, allowWrite, this.ByteBuffer);
            _memoryEnvironment1_MSBits = new BitMaskField("MemoryEnvironment1_MSBits", 50, 5, 2, allowWrite, this.ByteBuffer);
            _memoryEnvironment2_MSBits = new BitMaskField("MemoryEnvironment2_MSBits", 50, 7, 2, allowWrite, this.ByteBuffer);
            _memoryEnvironment3_MSBits = new BitMaskField("MemoryEnvironment3_MSBits", 51, 1, 2, allowWrite, this.ByteBuffer);

            _experienceManagerLevel = new BitMaskField("ExperienceManagerLevel", 51, 3, 2, allowWrite, this.ByteBuffer);
            _useAdvancedRealEarModelError = new BitMaskField("UseAdvancedRealEarModelError", 51, 5, 1, allowWrite, this.ByteBuffer);
            _softAREInputLevel = new BitMaskField("SoftAREInputLevel", 51, 6, 2, allowWrite, this.ByteBuffer);
            _averageAREInputLevel = new BitMaskField("AverageAREInputLevel", 52, 0, 2, allowWrite, this.ByteBuffer);
            _tatraTelephoneBeepTonesEnabled = new BitMaskField("TatraTelephoneBeepTonesEnabled", 52, 2, 1, allowWrite, this.ByteBuffer);
            _tatraTelephoneBeepTonesLevel = new BitMaskField("TatraTelephoneBeepTonesLevel", 52, 3, 4, allowWrite, this.ByteBuffer);


            // One bit per index: air-conduction types run from byte 52 bit 7 to byte 54 bit 1, and
            // bone-conduction types follow directly.
            _acAudiogramPointTypes.Add(new BitMaskField("ACAudiogramPointType0", 52, 7, 1, allowWrite, this.ByteBuffer));
            _acAudiogramPointTypes.Add(new BitMaskField("ACAudiogramPointType1", 53, 0, 1, allowWrite, this.ByteBuffer));
            _acAudiogramPointTypes.Add(new BitMaskField("ACAudiogramPointType2", 53, 1, 1, allowWrite, this.ByteBuffer));
            _acAudiogramPointTypes.Add(new BitMaskField("ACAudiogramPointType3", 53, 2, 1, allowWrite, this.ByteBuffer));
            _acAudiogramPointTypes.Add(new BitMaskField("ACAudiogramPointType4", 53, 3, 1, allowWrite, this.ByteBuffer));
            _acAudiogramPointTypes.Add(new BitMaskField("ACAudiogramPointType5", 53, 4, 1, allowWrite, this.ByteBuffer));
            _acAudiogramPointTypes.Add(new BitMaskField("ACAudiogramPointType6", 53, 5, 1, allowWrite, this.ByteBuffer));
            _acAudiogramPointTypes.Add(new BitMaskField("ACAudiogramPointType7", 53, 6, 1, allowWrite, this.ByteBuffer));
            _acAudiogramPointTypes.Add(new BitMaskField("ACAudiogramPointType8", 53, 7, 1, allowWrite, this.ByteBuffer));
            _acAudiogramPointTypes.Add(new BitMaskField("ACAudiogramPointType9", 54, 0, 1, allowWrite, this.ByteBuffer));
            _acAudiogramPointTypes.Add(new BitMaskField("ACAudiogramPointType10", 54, 1, 1, allowWrite, this.ByteBuffer));

            _bcAudiogramPointTypes.Add(new BitMaskField("BCAudiogramPointType0", 54, 2, 1, allowWrite, this.ByteBuffer));
            _bcAudiogramPointTypes.Add(new BitMaskField("BCAudiogramPointType1", 54, 3, 1, allowWrite, this.ByteBuffer));
            _bcAudiogramPointTypes.Add(new BitMaskField("BCAudiogramPointType2", 54, 4, 1, allowWrite, this.ByteBuffer));
            _bcAudiogramPointTypes.Add(new BitMaskField("BCAudiogramPointType3", 54, 5, 1, allowWrite, this.ByteBuffer));
            _bcAudiogramPointTypes.Add(new BitMaskField("BCAudiogramPointType4", 54, 6, 1, allowWrite, this.ByteBuffer));
            _bcAudiogramPointTypes.Add(new BitMaskField("BCAudiogramPointType5", 54, 7, 1, allowWrite, this.ByteBuffer));
            _bcAudiogramPointTypes.Add(new BitMaskField("BCAudiogramPointType6", 55, 0, 1, allowWrite, this.ByteBuffer));
            _bcAudiogramPointTypes.Add(new BitMaskField("BCAudiogramPointType7", 55, 1, 1, allowWrite, this.ByteBuffer));
            _bcAudiogramPointTypes.Add(new BitMaskField("BCAudiogramPointType8", 55, 2, 1, allowWrite, this.ByteBuffer));
            _bcAudiogramPointTypes.Add(new BitMaskField("BCAudiogramPointType9", 55, 3, 1, allowWrite, this.ByteBuffer));
            _bcAudiogramPointTypes.Add(new BitMaskField("BCAudiogramPointType10", 55, 4, 1, allowWrite, this.ByteBuffer));

            _touchMemoryAndVolumeControlConfigurationPromptOccurred = new BitMaskField("CapacitanceSwitchConfigurationPromptOccurred", 55, 5, 1, allowWrite, this.ByteBuffer);
            _pediatricGroup = new BitMaskField("PediatricGroup", 55, 6, 2, allowWrite, this.ByteBuffer);

            _subscriptionEnabled = new BitMaskField("SubscriptionEnabled", 56, 0, 1, allowWrite, this.ByteBuffer);
            _changedByBestFitPro = new BitMaskField("ChangedByBestFitPro", 56, 1, 1, allowWrite, this.ByteBuffer);
            _ventID = new BitMaskField("VentID", 56, 2, 4, allowWrite, this.ByteBuffer);
            _tatraTelephoneBeepTonesLevelOffsetFrom60dB = new BitMaskField("TatraTelephoneBeepTonesLevelOffsetFrom60dB", 56, 6, 4, allowWrite, this.ByteBuffer);
            _ventSetByInspire = new BitMaskField("VentSetByInspire", 57, 2, 1, allowWrite, this.ByteBuffer);
            _tatraTelephoneBackCompatHasBeenRun = new BitMaskField("TatraTelephoneBackCompatHasBeenRun", 57, 3, 1, allowWrite, this.ByteBuffer);

            _memory0TieGSoftAndGAverageTogether = new BitMaskField("Memory0TieGSoftAndGAverageTogether", 57, 4, 1, allowWrite, this.ByteBuffer);
            _memory1TieGSoftAndGAverageTogether = new BitMaskField("Memory1TieGSoftAndGAverageTogether", 57, 5, 1, allowWrite, this.ByteBuffer);
            _memory2TieGSoftAndGAverageTogether = new BitMaskField("Memory2TieGSoftAndGAverageTogether", 57, 6, 1, allowWrite, this.ByteBuffer);
            _memory3TieGSoftAndGAverageTogether = new BitMaskField("Memory3TieGSoftAndGAverageTogether", 57, 7, 1, allowWrite, this.ByteBuffer);

            // Fourteen bits from byte 58 bit 0 end at 58*8+14 = 478, which is byte 59 bit 6, where
            // RicReceiverType starts.
            _haLockCode = new BitMaskField("HaLockCode", 58, 0, 14, allowWrite, this.ByteBuffer);
            _ricReceiverType = new BitMaskField("RicReceiverType", 59, 6, 2, allowWrite, this.ByteBuffer);

            // Set accessor functions to the field in the buffer.
            _fitTime = new BitMaskField("FitTime", 60, 0, 32, allowWrite, this.ByteBuffer);            
            _aidInTestMode = new BitMaskField("AidInTestMode", 64, 0, 1, allowWrite, this.ByteBuffer);
            _allowedToBeReadByAnyZenrovioInspire = new BitMaskField("AllowedToBeReadByAnyZenrovioInspire", 64, 1, 1, allowWrite, this.ByteBuffer);
            _checkForFittingFormulaConflict = new BitMaskField("CheckForFittingFormulaConflict", 64, 2, 1, allowWrite, this.ByteBuffer);
            _adaptiveExpansionApplied = new BitMaskField("AdaptiveExpansionApplied", 65, 2, 1, allowWrite, this.ByteBuffer);
            // Runs last, because it reads all eight memory-environment fields bound above.
            CheckValues();
        }

        /// <summary>
        /// Stamps the version numbers, nulls all three curves and writes a few starting values
        /// straight into fields. The direct field writes bypass the property setters, so they raise
        /// no OnChanged and no AcousticPlumbingItemChanged. The curve setters do call OnChanged
        /// whenever they change a code.
        /// </summary>
        protected override void LoadDefaultValues()
        {
            // Call the base member to load the default values from the existing buffer.
            base.LoadDefaultValues();

            // Initialize all the RSP Version Numbers based on the current RCDV
            this.SetReleaseVersion(_currentReleaseVersion);
            this.SetDevelopmentVersion(_currentDevelopmentVersion);

            // Initialize the audiogram and UCL curves to zero
            for (int i = 0; i <= 10; i++)
            {
                // Value 0 with nullPoint true stores the null code, the same effect as passing
                // MDA_NULL_AUDIOGRAM_LEVEL as the bone-conduction loop does.
                SetAudiogramThreshold(i, 0, true);
            }
            for (int i = 0; i <= 10; i++)
            {
                SetUCL(i, 0, true);
            }

            for (int i = 0; i <= 10; i++)
            {
                SetBoneConductionThreshold(i, MDA_NULL_AUDIOGRAM_LEVEL, true);
            }

            // Set an initial valid AcousticPlumbingItemId
            _acousticPlumbingItemId.ValueAsUInt = 0;
            
            _isRealEarCapable.ValueAsBool = true;

            // Set the default experience manager level for new fittings
            _experienceManagerLevel.ValueAsUInt = 2;

            // Turn the telephone beep tones on for new fittings.
            _tatraTelephoneBeepTonesEnabled.ValueAsUInt = 1; // ON
        }

        #region Audiogram Threshold Curve handling

        private int GetAudiogramThresholdByFrequency(int frequency, out bool nullPoint)
        {
            // A frequency that maps to -1 reaches GetAudiogramThreshold as index -1, which throws
            // ArgumentException.
            return GetAudiogramThreshold(Audiogram.GetAudiogramIndexByFrequency(frequency), out nullPoint);
        }

        /// <summary>
        /// A raw 0x3F (the all-ones 6-bit code) sets nullPoint, but the code is still converted and
        /// returned. Callers must check nullPoint, or compare with MDA_NULL_AUDIOGRAM_LEVEL, rather
        /// than rely on the level alone. Indices outside 0 to 10 throw ArgumentException.
        /// </summary>
        protected int GetAudiogramThreshold(int index, out bool nullPoint)
        {
            //*****************************************************************
            // THIS MUST STAY AN INSTANCE FUNCTION!!!
            //*****************************************************************
            nullPoint = false;
            if (index >= 0 && index <= 10)
            {
                uint rawValue = _acThresholds[index].ValueAsUInt;
                if (rawValue == 0x3F)
                {
                    nullPoint = true;
                }
                return ConvertFromAudiogramThresholdIndexToLevel((int)rawValue);
            }
            else
            {
                throw new ArgumentException("The index specified is invalid.", "index");
            }
        }

        /// <summary>
        /// Unknown frequencies are rejected with AudiologyException before any write, which stops
        /// PutCurveIntoMDA part way through a curve.
        /// </summary>
        private void SetAudiogramThresholdByFrequency(int frequency, int value, bool nullPoint)
        {
            int index = Audiogram.GetAudiogramIndexByFrequency(frequency);
            if (index == -1)
            {
                throw new AudiologyException(string.Format(CultureInfo.InvariantCulture, "The frequency {0} is not valid for an Audiogram.", frequency.ToString(CultureInfo.InvariantCulture)));
            }
            SetAudiogramThreshold(index, value, nullPoint);
        }

        /// <summary>
        /// Returns true only when the stored code changed. A null point replaces value with
        /// MDA_NULL_AUDIOGRAM_LEVEL before conversion. Unlike SetUCL and
        /// SetBoneConductionThreshold, no -10 to 130 check is made, and the value is converted
        /// before the index is validated.
        /// </summary>
        protected bool SetAudiogramThreshold(int index, int value, bool nullPoint)
        {
            bool changed = false;
            if (nullPoint)
            {
                value = MDA_NULL_AUDIOGRAM_LEVEL;
            }

            uint newValue = (uint)ConvertFromLevelToAudiogramThresholdIndex(value);
            if (index >= 0 && index <= 10)
            {
                var oldValue = _acThresholds[index].ValueAsUInt;
                if (oldValue != newValue)
                {
                    _acThresholds[index].ValueAsUInt = newValue;
                    // Only index 2 raises this event; changes at the other ten indices only call
                    // OnChanged.
                    if (index == 2)
                    {
                        OnTwoStateOutputModeUpdateNeeded();
                    }
                    OnChanged();
                    changed = true;
                }
            }
            else
            {
                throw new ArgumentException("The index specified is invalid.", "index");
            }
            return changed;
        }

        #endregion

        #region Audiogram BoneConduction handling

        private int GetBoneConductionThresholdByFrequency(int frequency, out bool nullPoint)
        {
            return GetBoneConductionThreshold(Audiogram.GetAudiogramIndexByFrequency(frequency), out nullPoint);
        }

        /// <summary>
        /// Reads all eleven codes, not only the requested one. If every code is 0, as in a zeroed
        /// buffer, any index reports a null point and MDA_NULL_AUDIOGRAM_LEVEL. Otherwise a raw
        /// 0x3F sets nullPoint and the code at index is converted as for air conduction.
        /// </summary>
        protected int GetBoneConductionThreshold(int index, out bool nullPoint)
        {
            //*****************************************************************
            // THIS MUST STAY AN INSTANCE FUNCTION!!!
            //*****************************************************************
            var sumOfAllThresholdsOnly125Hertz = 0;
            var thresholdAtIndex = int.MinValue;
            nullPoint = false;

            for (int i = 0; i <= 10; i++)
            {
                int newValue = (int)_bcThresholds[i].ValueAsUInt;
                if (i == index)
                {
                    thresholdAtIndex = newValue;
                }
                // The codes are never negative, so the sum is zero exactly when all eleven codes
                // are zero.
                sumOfAllThresholdsOnly125Hertz += Math.Abs(newValue);
            }

            if (sumOfAllThresholdsOnly125Hertz == 0)
            {
                nullPoint = true;
                return MDA_NULL_AUDIOGRAM_LEVEL;
            }

            if (thresholdAtIndex == 0x3F)
            {
                nullPoint = true;
            }

            return ConvertFromAudiogramThresholdIndexToLevel(thresholdAtIndex);
        }

        private void SetBoneConductionThresholdByFrequency(int frequency, int value, bool nullPoint)
        {
            int index = Audiogram.GetAudiogramIndexByFrequency(frequency);
            if (index == -1)
            {
                throw new AudiologyException(string.Format(CultureInfo.InvariantCulture, "The frequency {0} is not valid for an Audiogram.", frequency.ToString(CultureInfo.InvariantCulture)));
            }
            SetBoneConductionThreshold(index, value, nullPoint);
        }

        /// <summary>
        /// Non-null values must lie in -10 to 130: 130 is accepted, while 135 throws
        /// ArgumentOutOfRangeException before anything is written. Null points skip the check and
        /// store the null code, and the method returns true only when the code changed.
        /// </summary>
        protected bool SetBoneConductionThreshold(int index, int value, bool nullPoint)
        {
            bool changed = false;

            // Check the value passed.
            if (!nullPoint)
            {
                if (value < -10 || value > 130)
                {
                    throw new ArgumentOutOfRangeException(string.Format(CultureInfo.CurrentCulture, "The value specified '{0}' is out of range.", value));
                }
            }
            else
            {
                value = MDA_NULL_AUDIOGRAM_LEVEL;
            }

            // Convert the value to be passed the the actual MDA field.
            uint newValue = (uint)ConvertFromLevelToAudiogramThresholdIndex(value);

            // Set the value in the MDA field.
            if (index >= 0 && index <= 10)
            {
                if (_bcThresholds[index].ValueAsUInt != newValue)
                {
                    _bcThresholds[index].ValueAsUInt = newValue;
                    OnChanged();
                    changed = true;
                }
            }
            else
            {
                throw new ArgumentException("The index specified is invalid.", "index");
            }
            return changed;
        }
        #endregion

        #region UCL handling

        private int GetUCLByFrequency(int frequency, out bool nullPoint)
        {
            // Index lookup as for thresholds; a frequency that maps to -1 makes GetUCL throw
            // ArgumentException.
            return GetUCL(Audiogram.GetAudiogramIndexByFrequency(frequency), out nullPoint);
        }

        /// <summary>
        /// Same decoding as GetAudiogramThreshold: raw 0x3F sets nullPoint, the code is still
        /// converted, and an index outside 0 to 10 throws.
        /// </summary>
        protected int GetUCL(int index, out bool nullPoint)
        {
            //*****************************************************************
            // THIS MUST STAY AN INSTANCE FUNCTION!!!
            //*****************************************************************
            nullPoint = false;
            if (index >= 0 && index <= 10)
            {
                uint rawValue = _ucls[index].ValueAsUInt;
                if (rawValue == 0x3F)
                {
                    nullPoint = true;
                }
                return ConvertFromAudiogramThresholdIndexToLevel((int)rawValue);
            }
            else
            {
                throw new ArgumentException("The index specified is invalid.", "index");
            }
        }

        private void SetUCLByFrequency(int frequency, int value, bool nullPoint)
        {
            // Unlike the threshold and bone-conduction versions, there is no -1 check here, so an
            // unknown frequency ends in SetUCL's ArgumentException rather than an
            // AudiologyException.
            SetUCL(Audiogram.GetAudiogramIndexByFrequency(frequency), value, nullPoint);
        }

        /// <summary>
        /// Same range rule and null handling as SetBoneConductionThreshold: non-null values must
        /// lie in -10 to 130, and the result is true only when the stored code changed.
        /// </summary>
        protected bool SetUCL(int index, int value, bool nullPoint)
        {
            bool changed = false;

            // Check the value passed.
            if (!nullPoint)
            {
                if (value < -10 || value > 130)
                {
                    throw new ArgumentOutOfRangeException(string.Format(CultureInfo.CurrentCulture, "The value specified '{0}' is out of range.", value));
                }
            }
            else
            {
                value = MDA_NULL_AUDIOGRAM_LEVEL;
            }

            // Convert the value to be passed the the actual MDA field.
            uint newValue = (uint)ConvertFromLevelToAudiogramThresholdIndex(value);

            // Set the value in the MDA field.
            if (index >= 0 && index <= 10)
            {
                if (_ucls[index].ValueAsUInt != newValue)
                {
                    _ucls[index].ValueAsUInt = newValue;
                    OnChanged();
                    changed = true;
                }
            }
            else
            {
                throw new ArgumentException("The UCL index specified is invalid.", "index");
            }
            return changed;
        }
        #endregion

        #region AudiogramPoint type handling

        /// <summary>
        /// A level of 125 gives OutOfRange whatever bit is stored; otherwise the stored bit is cast
        /// to the enum. An index outside 0 to 10 returns Normal instead of throwing.
        /// </summary>
        protected AudiogramPointType GetACAudiogramPointType(int index, int level)
        {
            //*****************************************************************
            // THIS MUST STAY AN INSTANCE FUNCTION!!!
            //*****************************************************************
            AudiogramPointType pointType = AudiogramPointType.Normal;
            if (index >= 0 && index <= 10)
            {
                if (level == 125)
                {
                    pointType = AudiogramPointType.OutOfRange;
                }
                else
                {
                    pointType = (AudiogramPointType)_acAudiogramPointTypes[index].ValueAsUInt;
                }
            }
            return pointType;
        }

        /// <summary>
        /// An out-of-range index is ignored without error. The write and OnChanged happen even when
        /// the stored bit already matches, unlike the property setters.
        /// </summary>
        private void SetACAudiogramPointType(int index, AudiogramPointType pointType)
        {
            if (index >= 0 && index <= 10)
            {

                _acAudiogramPointTypes[index].ValueAsUInt = (uint)pointType;
                OnChanged();
            }
        }

        /// <summary>
        /// Same rules as the air-conduction getter, applied to the bone-conduction bits.
        /// </summary>
        protected AudiogramPointType GetBCAudiogramPointType(int index, int level)
        {
            //*****************************************************************
            // THIS MUST STAY AN INSTANCE FUNCTION!!!
            //*****************************************************************
            AudiogramPointType pointType = AudiogramPointType.Normal;
            if (index >= 0 && index <= 10)
            {

                if (level == 125)
                {
                    pointType = AudiogramPointType.OutOfRange;
                }
                else
                {

                    pointType = (AudiogramPointType)_bcAudiogramPointTypes[index].ValueAsUInt;
                }
            }
            return pointType;
        }

        /// <summary>
        /// Same behaviour as SetACAudiogramPointType: a bad index is ignored, and every valid call
        /// writes and calls OnChanged.
        /// </summary>
        private void SetBCAudiogramPointType(int index, AudiogramPointType pointType)
        {
            if (index >= 0 && index <= 10)
            {

                _bcAudiogramPointTypes[index].ValueAsUInt = (uint)pointType;
                OnChanged();
            }
        }

        #endregion
        #endregion
    }
}
