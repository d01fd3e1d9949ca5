using System;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Globalization;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Audiology.Instrument.Services;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// This class represents the hearing instrument
    /// containing: a list of parameters, profile(s) and hearing instrument features
    /// and is different depending on the homogenous family in question, and firmware.
    /// </summary>
    public abstract partial class HIAInstrument : AudiologyInstrumentBase
    {

        #region GeneralMemberFunctions

        public virtual MemoryTypeID GetMemoryType( MemoryTypeID memoryTypeID, ParamIdentifierAcoustic acousticParamID )
        {
            //default behavior
            return memoryTypeID;
        }
        public virtual MemoryTypeID GetMemoryType( MemoryTypeID memoryTypeID, ParamIdentifier paramID )
        {
            //default behavior
            return memoryTypeID;
        }

        /// <summary>
        /// The memory block that holds a memory type on this instrument. Default behavior is a
        /// pass through; instruments that keep a block elsewhere override it.
        /// </summary>
        public virtual MemoryTypeID GetMemoryType(MemoryTypeID memoryTypeID)
        {
            return memoryTypeID;
        }

        #region Parameter access

        /// <summary>
        /// The firmware data (parameters and memory blocks) of the engineering instrument.
        /// </summary>
        public IFirmwareData FirmwareData
        {
            get { return m_engineeringInstrument.FirmwareData; }
        }

        /// <summary>
        /// The definitions of the firmware's memory blocks and parameters.
        /// </summary>
        public IFirmwareSpecification FirmwareSpecification
        {
            get { return m_engineeringInstrument.FirmwareSpecification; }
        }

        public virtual double GetParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID)
        {
            return m_engineeringInstrument.GetParamValue(memoryTypeID, paramID);
        }

        public virtual double GetParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex)
        {
            return m_engineeringInstrument.GetParamValue(memoryTypeID, paramID, channelIndex);
        }

        /// <summary>
        /// Gets the acoustic value of an acoustic parameter.
        /// </summary>
        public virtual double GetParamValue(MemoryTypeID memoryTypeID, ParamIdentifierAcoustic acousticParamID, int channelIndex)
        {
            return m_engineeringInstrument.GetParamValue(memoryTypeID, acousticParamID, channelIndex);
        }

        /// <summary>
        /// Sets a parameter on channel 0 and returns the value it now holds.
        /// </summary>
        public virtual double SetParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, double value)
        {
            return m_engineeringInstrument.SetParamValue(memoryTypeID, paramID, value);
        }

        /// <summary>
        /// Sets a parameter on channel 0 and returns the value it now holds. With validate false
        /// the value is not checked against the parameter's range: one outside it is clipped to
        /// the range instead of rejected.
        /// </summary>
        public double SetParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, double value, bool validate)
        {
            return SetParamValue(memoryTypeID, paramID, 0, value, !validate);
        }

        public double SetParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex, double value)
        {
            return SetParamValue(memoryTypeID, paramID, channelIndex, value, false);
        }

        /// <summary>
        /// Sets a parameter in the instrument and returns the value it now holds. The instrument
        /// sends no single value to the aid: the fitting writes its memories to the aids. So with
        /// autoWrite (or dspupdate, the aid's DSP following at once) false, nothing is sent.
        /// </summary>
        public double SetParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex, double value, bool autoWrite = false, bool dspupdate = false)
        {
            return SetParamValue(memoryTypeID, paramID, channelIndex, value, false);
        }

        /// <summary>
        /// Sets a parameter and returns the value it now holds (quantized by the firmware).
        /// </summary>
        /// <param name="clipIfValueOutOfBounds">True to clip a value outside the parameter's range
        /// to the range; false to have it rejected.</param>
        public virtual double SetParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex, double value, bool clipIfValueOutOfBounds = false)
        {
            return m_engineeringInstrument.SetParamValue(memoryTypeID, paramID, channelIndex, value, clipIfValueOutOfBounds);
        }

        /// <summary>
        /// Sets an acoustic parameter from an acoustic value and returns the acoustic value it now
        /// holds.
        /// </summary>
        public virtual double SetParamValue(MemoryTypeID memoryTypeId, ParamIdentifierAcoustic paramID, int paramIndex, double paramValue)
        {
            return m_engineeringInstrument.SetParamValue(memoryTypeId, paramID, paramIndex, paramValue);
        }

        public virtual double SetParamValue(MemoryTypeID memoryTypeID, ParamIdentifierAcoustic acousticParamID, int channelIndex, double value, bool clipIfValueOutOfBounds)
        {
            return m_engineeringInstrument.SetParamValue(memoryTypeID, acousticParamID, channelIndex, value, clipIfValueOutOfBounds);
        }

        /// <summary>
        /// The definition of a parameter on channel 0; null when the firmware has no such
        /// parameter.
        /// </summary>
        public IParamDefinition GetParamDefinition(MemoryTypeID memoryTypeID, ParamIdentifier paramID)
        {
            return GetParamDefinition(memoryTypeID, paramID, 0);
        }

        /// <summary>
        /// The definition of a parameter; null when the firmware has no such parameter.
        /// </summary>
        public virtual IParamDefinition GetParamDefinition(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex)
        {
            return m_engineeringInstrument.FirmwareData.ParamExists(memoryTypeID, paramID, channelIndex)
                ? m_engineeringInstrument.FirmwareData.GetParamDefinition(memoryTypeID, paramID, channelIndex)
                : null;
        }

        /// <summary>
        /// The definition of the firmware parameter that holds an acoustic parameter; null when
        /// the firmware has no such parameter.
        /// </summary>
        public virtual IParamDefinition GetParamDefinition(MemoryTypeID memoryTypeID, ParamIdentifierAcoustic acousticParamID, int channelIndex)
        {
            return GetParamDefinition(memoryTypeID, (ParamIdentifier)acousticParamID, channelIndex);
        }

        [Obsolete("Only used with old FirmwareDefinition. Use GetParamDefinition.  This method will go away after Lyon release.", true)]
        public virtual ParamDefinition GetParameterDefinition(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex)
        {
            return GetParamDefinition(memoryTypeID, paramID, channelIndex) as ParamDefinition;
        }

        /// <summary>
        /// The value the firmware holds for a parameter, as it is kept in the firmware data.
        /// </summary>
        public virtual double GetFirmwareParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex)
        {
            return m_engineeringInstrument.FirmwareData.GetParamValue(memoryTypeID, paramID, channelIndex);
        }

        public virtual double SetFirmwareParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex, double value)
        {
            return m_engineeringInstrument.FirmwareData.SetParamValue(memoryTypeID, paramID, channelIndex, value);
        }

        /// <summary>
        /// The direct audio input mode of a memory.
        /// </summary>
        public virtual double GetDAIModeParamValue(MemoryTypeID memType, ParamIdentifier paramId)
        {
            return m_engineeringInstrument.GetDAIModeParamValue(memType, paramId);
        }

        public virtual double SetDAIModeParamValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, double value)
        {
            return m_engineeringInstrument.SetParamValue(memoryTypeID, paramID, 0, value, false);
        }

        public virtual double GetMinValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex)
        {
            return m_engineeringInstrument.FirmwareData.GetMinValue(memoryTypeID, paramID, channelIndex);
        }

        public virtual double GetMaxValue(MemoryTypeID memoryTypeID, ParamIdentifier paramID, int channelIndex)
        {
            return m_engineeringInstrument.FirmwareData.GetMaxValue(memoryTypeID, paramID, channelIndex);
        }

        /// <summary>
        /// Clears what the feedback canceller initialization left in the instrument: the
        /// initialization-complete and max stable gain valid flags go back to 0, and the max
        /// stable gain data and curves are dropped, so the initialization must be run again.
        /// </summary>
        /// <param name="originalFbcState">Whether the feedback canceller was initialized.</param>
        /// <param name="originalGsmState">Whether the instrument held valid max stable gain
        /// data.</param>
        public void ClearFBCData(out bool originalFbcState, out bool originalGsmState)
        {
            originalFbcState = ClearFlagInAllMemoryTypes(ParamIdentifier.FBCInitComplete);
            IFirmwareData firmwareData = m_engineeringInstrument.FirmwareData;
            originalGsmState = ClearFlagInAllMemoryTypes(ParamIdentifier.MSGValid) ||
                               firmwareData.MSGData != null && firmwareData.MSGData.MaxStableGainResults != null;

            if (firmwareData.MSGData != null)
            {
                firmwareData.MSGData.MaxStableGainInputs = null;
                firmwareData.MSGData.MaxStableGainResults = null;
                firmwareData.MSGData.FBCDiagnosticsData = null;
                firmwareData.MSGData.ClearDigitalMSGCurves();
            }
            Model.ClearMSGCurves();
        }

        /// <summary>
        /// How far (in dB) OCL Plus raises the output limit of the instrument: the broadband
        /// difference between the receiver saturation with and without OCL Plus when OCL Plus is
        /// on, else 0.
        /// </summary>
        public double GetAppliedOCLPlusOffset()
        {
            if (!m_engineeringInstrument.FirmwareData.ParamExists(MemoryTypeID.DEVICE, ParamIdentifier.WidebandOCLPlusEnabled, 0) ||
                GetParamValue(MemoryTypeID.DEVICE, ParamIdentifier.WidebandOCLPlusEnabled) == 0)
            {
                return 0;
            }
            ModelData modelData = m_engineeringInstrument.Model == null ? null : m_engineeringInstrument.Model.ModelData;
            if (modelData == null ||
                !modelData.Contains(Engineering.ModelDataComponent.ReceiverSaturationOclPlus) ||
                !modelData.Contains(Engineering.ModelDataComponent.ReceiverSaturation))
            {
                return 0;
            }
            var withOclPlus = modelData.GetValueSet(Engineering.ModelDataComponent.ReceiverSaturationOclPlus).Values;
            var withoutOclPlus = modelData.GetValueSet(Engineering.ModelDataComponent.ReceiverSaturation).Values;
            if (withOclPlus.Count == 0 || withoutOclPlus.Count == 0)
            {
                return 0;
            }
            return withOclPlus.Average() - withoutOclPlus.Average();
        }

        /// <summary>
        /// While a change made on the other side is applied to this instrument, the end of its
        /// adjustment position change sequence is not announced. Each Begin must be matched by
        /// one End.
        /// </summary>
        public void BeginSuppressionOfPositionChangedNotificationsForChangesFromOtherSide()
        {
            TrySetSuppressFiringAdjustmentPositionChangeSequenceFinished(true);
        }

        public void EndSuppressionOfPositionChangedNotificationsForChangesFromOtherSide()
        {
            TrySetSuppressFiringAdjustmentPositionChangeSequenceFinished(false);
        }

        private int m_availableProgramsChangeCount;

        /// <summary>
        /// How many times a memory of the instrument changed whether it is an available program
        /// (enabled), so that a view of the available programs knows to refresh.
        /// </summary>
        public int AvailableProgramsChangeCount
        {
            get { return m_availableProgramsChangeCount; }
        }

        /// <summary>
        /// Counts a change of the available programs: a memory is about to be enabled or
        /// disabled.
        /// </summary>
        public void IncrementAvailablePrograms()
        {
            m_availableProgramsChangeCount++;
        }

        /// <summary>
        /// Sets a flag parameter to 0 in every memory type that has it; true when it was set
        /// (non-zero) in any of them.
        /// </summary>
        private bool ClearFlagInAllMemoryTypes(ParamIdentifier flag)
        {
            bool wasSet = false;
            IFirmwareData firmwareData = m_engineeringInstrument.FirmwareData;
            foreach (MemoryTypeID memoryType in firmwareData.GetMemoryTypes())
            {
                if (firmwareData.ParamExists(memoryType, flag, 0))
                {
                    wasSet |= m_engineeringInstrument.GetParamValue(memoryType, flag, 0) != 0;
                    m_engineeringInstrument.SetParamValue(memoryType, flag, 0, 0, true);
                }
            }
            return wasSet;
        }

        #endregion


        #endregion

        #region VolumeControl and SpeechLimit functions

        /// <summary>
        /// Sets the position for a volume control and its associated speech limit indicator
        /// </summary>
        /// <param name="memoryTypeID">MemoryTypeID </param>
        /// <param name="channel">Channel int </param>
        /// <param name="toneLevelParamAcoustic">Tone level Parameter Acoustic </param>
        /// <param name="speechLevelParamAcoustic">Indicator speech limit Parameter Acoustic </param>
        /// <param name="newPosition">New output position of the volume control</param>
        /// <param name="taper">A collection of indexed taper values.</param>
        /// <param name="productType"></param>
        /// <returns></returns>
        protected internal int SetIndicatorLevel(MemoryTypeID memoryTypeID, int channel, int newPosition, Taper taper, ParamIdentifierAcoustic toneLevelParamAcoustic, ParamIdentifierAcoustic speechLevelParamAcoustic, ProductType productType)
        {
            // The requested position may map to a value the parameter cannot hold exactly. Reading
            // the value back shows what was actually stored.
            SetParamValue(memoryTypeID, toneLevelParamAcoustic, channel, taper[newPosition]);
            double newToneLevel = GetParamValue(memoryTypeID, toneLevelParamAcoustic, channel);

            //Make sure that newPosition = the Position computed from the new tone level
            //such that we always have this inequality: Tone Min <= Tone <= Tone Max
            int indicatorPositionAfterSetParam = taper.FindNearestPositionForValue(newToneLevel);
            if (newPosition != indicatorPositionAfterSetParam)
            {
                newPosition = indicatorPositionAfterSetParam;

                //Now reset the tone level, we know for sure that this set will work
                //because the taper is built on a step, and we've already computed what
                //values tone level will accept
                SetParamValue(memoryTypeID, toneLevelParamAcoustic, channel, taper[newPosition]);
            }

            //calculate new speech limit indicator
            // if VC > 110dB pk then speech limiter = 110 dB
            // if VC < 110dB pk then speech limiter = VC
            // NOTE: TW1 devices have a max of 100 dB.
            double maxSpeechLevelInDb = MaxIndicatorSpeechLevelIn_dB(productType);
            // The speech limit follows the volume control but is capped at the product maximum.
            // For example, on Behind_The_Ear a 115 dB taper value gives 110, and 105 stays 105. On
            // other products the cap is 100.
            double newSpeechLimit = Math.Min(taper[newPosition], maxSpeechLevelInDb);

            // DUMMY_PARAM means there is no speech limit parameter, so only the tone level is set.
            if(speechLevelParamAcoustic != ParamIdentifierAcoustic.DUMMY_PARAM)
                SetParamValue(memoryTypeID, speechLevelParamAcoustic, channel, newSpeechLimit);

            // The returned value can differ from the requested newPosition after the adjustment
            // above.
            return newPosition;
        }
        /// <summary>
        /// Behind_The_Ear returns 110 dB and every other product type returns 100 dB.
        /// </summary>
        public virtual double MaxIndicatorSpeechLevelIn_dB(ProductType productType)
        {
            return productType == ProductType.Behind_The_Ear ? 110.0 : 100;
        }

        public virtual double MinIndicatorSpeechLevelIn_dB(ProductType productType)
        {
            return 60;
        }
        #endregion

        #region Live2Ear

        public override string GetRFRegionUsingDiscoveryChannels()
        {
            // reads Discovery channel from either Left(126) or Right(180) device (whichever is connected)
            // to determine the HA's region (e.g. EU/US/KO)

            string region;

            double discoveryChan = 0.0;
            // The device B/M adjustments RAM is checked first, and the L/S memory is used only if
            // the param is missing there. If neither has it, the channel stays 0 and falls through
            // to "US".
            if (this.EngineeringInstrument.FirmwareData.ParamExists(MemoryTypeID.MEMORY_TYPE_IN_SESSION_DEVICE_B__M__ADJUSTMENTS_RAM, ParamIdentifier.DISCOVERY_CHAN, 0))
            {
                discoveryChan = this.GetParamValue(MemoryTypeID.MEMORY_TYPE_IN_SESSION_DEVICE_B__M__ADJUSTMENTS_RAM, ParamIdentifier.DISCOVERY_CHAN, 0);
            }
            else if (this.EngineeringInstrument.FirmwareData.ParamExists(MemoryTypeID.MEMORY_TYPE_IN_SESSION_DEVICE_L__S_MEMORY, ParamIdentifier.DISCOVERY_CHAN, 0))
            {
                discoveryChan = this.GetParamValue(MemoryTypeID.MEMORY_TYPE_IN_SESSION_DEVICE_L__S_MEMORY, ParamIdentifier.DISCOVERY_CHAN, 0);
            }

            // The channel is truncated to int before matching. Any value other than 226 or 430 is
            // treated as "US".
            switch ((int)discoveryChan)
            {
                case 226:
                    region = "EU"; //ITU_2405_REGION_EU
                    break;
                case 430:
                    region = "KO"; //ITU_2405_REGION_KOREA
                    break;
                default:
                    region = "US"; //ITU_2405_REGION_US
                    break;
            }

            return region;
        }

        #endregion

        public override void PairSimulatedInstrument(IAudiologyInstrument other)
        {
            // This only runs for simulated devices, and only pairs with another HIAInstrument.
            if (!this.IsSimulatedDevice())
                return;

            var otherHIAInst = other as HIAInstrument;
            if (otherHIAInst == null)
                return;


            //only perform this behavior for the appropriate families / features
            if (!Definition.SupportsAudiologyFeature(AudiologyFeature.EarToEarPairing) &&
                !Definition.SupportsAudiologyFeature(AudiologyFeature.IndividualDevicePairing) &&
                !Definition.SupportsAudiologyFeature(AudiologyFeature.OneDevicePairing))
                return;

            //only pair if we need to
            if (IsE2EPairAddressValid())
                return;

            // Both properties are set. On individual or one-device pairing families
            // E2EPairedAddress writes PairAddress anyway. On RfModuleLearn families the two are
            // stored separately.
            E2EPairedAddress = otherHIAInst.InstrumentAddress;
            PairAddress = otherHIAInst.InstrumentAddress;
        }

        public override bool IsE2EPairAddressValid()
        {
            // This compares strings, so the address must be formatted the same way as
            // GetInvalidAddress(isE2E: true) for the check to work.
            return E2EPairedAddress != GetInvalidAddress(isE2E: true);
        }
        public override void InvalidateE2EPairAddress()
        {
            E2EPairedAddress = GetInvalidAddress(isE2E: true);
        }
        public virtual string E2EPairedAddress
        {
            get
            {
                // If neither pairing feature nor RfModuleLearn is supported, this stays 0 and the
                // getter returns "0".
                int addressValue = 0;
                if (Definition.SupportsAudiologyFeature(AudiologyFeature.IndividualDevicePairing) ||
                    Definition.SupportsAudiologyFeature(AudiologyFeature.OneDevicePairing))
                {
                    return PairAddress;
                }
                if (Definition.SupportsAudiologyFeature(AudiologyFeature.RfModuleLearn))
                {
                    uint byte1 = Convert.ToUInt32(GetParamValue(MemoryTypeID.MEMORY_TYPE_DEVICE_M__B__ADJUSTMENTS, ParamIdentifier.E2EPAIRED_ADDRESSL));
                    uint byte2 = Convert.ToUInt32(GetParamValue(MemoryTypeID.MEMORY_TYPE_DEVICE_M__B__ADJUSTMENTS, ParamIdentifier.E2EPAIRED_ADDRESSM));
                    uint byte3 = Convert.ToUInt32(GetParamValue(MemoryTypeID.MEMORY_TYPE_DEVICE_M__B__ADJUSTMENTS, ParamIdentifier.E2EPAIRED_ADDRESSH));
                    // The three byte params form a 24-bit value, low byte first. For example,
                    // L=0x56, M=0x34, H=0x12 gives "123456". The hex text has no leading zeros.
                    addressValue = Convert.ToInt32((Convert.ToUInt32(byte3) << 16) | (byte2 << 8) | byte1);
                }

                return addressValue.ToString("X", CultureInfo.InvariantCulture);
            }

            set
            {
                // The getter checks these same features in the same order, so reads and writes use
                // the same storage.
                if (Definition.SupportsAudiologyFeature(AudiologyFeature.IndividualDevicePairing) || Definition.SupportsAudiologyFeature(AudiologyFeature.OneDevicePairing))
                {
                    PairAddress = value;
                    return;
                }

                if (Definition.SupportsAudiologyFeature(AudiologyFeature.RfModuleLearn))
                {
                    // The value is parsed as hex. A value that is not hex throws FormatException
                    // before anything is written. Bits above 24 are dropped by the masks.
                    uint byte1 = Convert.ToUInt32(value, 16) & 0xFF;
                    uint byte2 = (Convert.ToUInt32(value, 16) & 0xFF00) >> 8;
                    uint byte3 = (Convert.ToUInt32(value, 16) & 0xFF0000) >> 16;
                    SetParamValue(MemoryTypeID.MEMORY_TYPE_DEVICE_M__B__ADJUSTMENTS, ParamIdentifier.E2EPAIRED_ADDRESSL, 0, byte1, false);
                    SetParamValue(MemoryTypeID.MEMORY_TYPE_DEVICE_M__B__ADJUSTMENTS, ParamIdentifier.E2EPAIRED_ADDRESSM, 0, byte2, false);
                    SetParamValue(MemoryTypeID.MEMORY_TYPE_DEVICE_M__B__ADJUSTMENTS, ParamIdentifier.E2EPAIRED_ADDRESSH, 0, byte3, false);

                    // Some firmware configurations also need the address mirrored into
                    // reset-memory RAM. Florence-or-higher firmware uses three separate
                    // identifiers, while older firmware uses three byte indexes of
                    // REMOTE_CTRL_ADDRESS__1.
                    if (CommonAdjustmentFunctions.NeedToWriteRemoteControlAddressToM2RAMLocations(((HiaFirmwareConfiguration)FirmwareConfig).FirmwareConfig))
                    {
                        if (HIAInstrumentBuilder.IsFlorenceFirmwareVersionOrHigher(this))
                        {
                            SetParamValue(MemoryTypeID.MEMORY_TYPE_RESET_MEMORY_2__RAM, ParamIdentifier.REMOTE_CTRL_ADDRESS__1, 0,
                                    byte1, false);
                            SetParamValue(MemoryTypeID.MEMORY_TYPE_RESET_MEMORY_2__RAM, ParamIdentifier.E2EPAIRED_ADDRESSM__2, 0,
                                    byte2, false);
                            SetParamValue(MemoryTypeID.MEMORY_TYPE_RESET_MEMORY_2__RAM, ParamIdentifier.E2EPAIRED_ADDRESSH__2, 0,
                                    byte3, false);
                        }
                        else
                        {
                            SetParamValue(MemoryTypeID.MEMORY_TYPE_RESET_MEMORY_2__RAM, ParamIdentifier.REMOTE_CTRL_ADDRESS__1, 0,
                                    byte1, false);
                            SetParamValue(MemoryTypeID.MEMORY_TYPE_RESET_MEMORY_2__RAM, ParamIdentifier.REMOTE_CTRL_ADDRESS__1, 1,
                                    byte2, false);
                            SetParamValue(MemoryTypeID.MEMORY_TYPE_RESET_MEMORY_2__RAM, ParamIdentifier.REMOTE_CTRL_ADDRESS__1, 2,
                                    byte3, false);
                        }

                    }

                    // This is raised only on the RfModuleLearn path. The PairAddress path returns
                    // earlier without raising it.
                    FireParameterDataChanged();
                }
            }
        }

        /// <summary>
        /// This is now a part of the existing instrument, should maybe be considered "response fitting" but its
        /// calculated the same way.
        /// </summary>
        public override string InstrumentAddress
        {
            get
            {
                // The address is read from the M/B adjustments first. The L/S memory is used only
                // when that gives an empty string, which happens when the block does not exist.
                if (Definition.SupportsAudiologyFeature(AudiologyFeature.RfModuleAddress))
                {
                    string address = GetInstrumentAddress(MemoryTypeID.MEMORY_TYPE_DEVICE_M__B__ADJUSTMENTS);
                    if (string.IsNullOrEmpty(address))
                        return GetInstrumentAddress(MemoryTypeID.MEMORY_TYPE_IN_SESSION_DEVICE_L__S_MEMORY);
                    return address;
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        /// <summary>
        /// The CROS/BiCROS role the fitting record holds (the V6 layout has the field); an aid
        /// whose fitting record has none is a plain hearing aid.
        /// </summary>
        public override CrosBiCrosDeviceType CrosBiCrosDeviceType
        {
            get
            {
                IFittingMdaV6 fittingMda = FittingMDA as IFittingMdaV6;
                return fittingMda != null ? fittingMda.CrosBiCrosDeviceType : CrosBiCrosDeviceType.None;
            }
            set
            {
                IFittingMdaV6 fittingMda = FittingMDA as IFittingMdaV6;
                if (fittingMda != null)
                {
                    fittingMda.CrosBiCrosDeviceType = value;
                }
                else if (value != CrosBiCrosDeviceType.None)
                {
                    base.CrosBiCrosDeviceType = value;
                }
            }
        }

        protected virtual string GetInstrumentAddress(MemoryTypeID memoryBlock)
        {
            if (m_engineeringInstrument.FirmwareData.MemoryBlockExists(memoryBlock))
            {
                uint byte1 = Convert.ToUInt32(GetParamValue(memoryBlock, ParamIdentifier.DEVICEADDRESS, 0));
                uint byte2 = Convert.ToUInt32(GetParamValue(memoryBlock, ParamIdentifier.DEVICEADDRESS, 1));
                uint byte3 = Convert.ToUInt32(GetParamValue(memoryBlock, ParamIdentifier.DEVICEADDRESS, 2));

                // DEVICEADDRESS indexes 0, 1 and 2 are the low, mid and high bytes, packed the
                // same way as E2EPairedAddress.
                return Convert
                            .ToInt32((Convert.ToUInt32(byte3) << 16) | (byte2 << 8) | byte1)
                            .ToString("X", CultureInfo.InvariantCulture);
            }

            return string.Empty;
        }

        /// <summary>
        /// You would like to call this function anytime you need to update remote control characteristics. It is used
        /// in conjuncture with the RemoteControlBehavior class to allow a hearing instrument to exhibit any behavior related
        /// to remote control functionality without having to know what that behavior is. In short, calling this function supplies
        /// the instrument with the necessary "behaviors" for this type of functionality.
        /// </summary>
        /// <remarks>This function is only used for new firmware.  Most of the time, you'll write a calling function that first 
        /// checks if the firmware is old firmware (that uses <see cref="Zenrovio.Hia.Engineering.Firmware.Adjustments.IAdjustmentScience.GetPairedAddress"/>) and if the firmware
        /// is old firmware, just read from device these values.  If the firmware is new firmware, you call this function.</remarks>
        protected virtual Action<HIAWirelessAddress> HowToSetRAMForRemoteControlChange
        {
            get
            {
                if (CommonAdjustmentFunctions.NeedToWriteRemoteControlAddressToM2RAMLocations(((HiaFirmwareConfiguration)FirmwareConfig).FirmwareConfig))
                {
                    // Which layout to use depends on whether E2EPAIRED_ADDRESSM__3 is defined.
                    // Without it, the mid and high bytes go to indexes 1 and 2 of
                    // REMOTE_CTRL_ADDRESS.
                    if (GetParamDefinition(MemoryTypeID.MEMORY_TYPE_REMOTE_BLOCK_1__RAM, ParamIdentifier.E2EPAIRED_ADDRESSM__3, 0) == null)
                    {
                        return addy =>
                        {
                            // used for backwards compatability-- florencs
                            SetParamValue(MemoryTypeID.MEMORY_TYPE_REMOTE_BLOCK_1__RAM, ParamIdentifier.REMOTE_CTRL_ADDRESS, 0, addy.Low, false);
                            SetParamValue(MemoryTypeID.MEMORY_TYPE_REMOTE_BLOCK_1__RAM, ParamIdentifier.REMOTE_CTRL_ADDRESS, 1, addy.Mid, false);
                            SetParamValue(MemoryTypeID.MEMORY_TYPE_REMOTE_BLOCK_1__RAM, ParamIdentifier.REMOTE_CTRL_ADDRESS, 2, addy.High, false);

                            SetParamValue(
                                MemoryTypeID.MEMORY_TYPE_REMOTE_BLOCK_2__RAM,
                                ParamIdentifier.REMOTE_CTRL_ADDRESS,
                                0,
                                addy.Low,
                                false);
                            SetParamValue(
                                MemoryTypeID.MEMORY_TYPE_REMOTE_BLOCK_2__RAM,
                                ParamIdentifier.REMOTE_CTRL_ADDRESS,
                                1,
                                addy.Mid,
                                false);
                            SetParamValue(
                                MemoryTypeID.MEMORY_TYPE_REMOTE_BLOCK_2__RAM,
                                ParamIdentifier.REMOTE_CTRL_ADDRESS,
                                2,
                                addy.High,
                                false);
                        };
                    }
                    else
                    {
                        // This layout writes separate M__3 and H__3 identifiers at index 0. Both
                        // remote blocks always get the same three bytes.
                        return addy =>
                        {
                            SetParamValue(MemoryTypeID.MEMORY_TYPE_REMOTE_BLOCK_1__RAM, ParamIdentifier.REMOTE_CTRL_ADDRESS, 0, addy.Low, false);
                            SetParamValue(MemoryTypeID.MEMORY_TYPE_REMOTE_BLOCK_1__RAM, ParamIdentifier.E2EPAIRED_ADDRESSM__3, 0, addy.Mid, false);
                            SetParamValue(MemoryTypeID.MEMORY_TYPE_REMOTE_BLOCK_1__RAM, ParamIdentifier.E2EPAIRED_ADDRESSH__3, 0, addy.High, false);

                            SetParamValue(
                                MemoryTypeID.MEMORY_TYPE_REMOTE_BLOCK_2__RAM,
                                ParamIdentifier.REMOTE_CTRL_ADDRESS,
                                0,
                                addy.Low,
                                false);
                            SetParamValue(
                                MemoryTypeID.MEMORY_TYPE_REMOTE_BLOCK_2__RAM,
                                ParamIdentifier.E2EPAIRED_ADDRESSM__3,
                                0,
                                addy.Mid,
                                false);
                            SetParamValue(
                                MemoryTypeID.MEMORY_TYPE_REMOTE_BLOCK_2__RAM,
                                ParamIdentifier.E2EPAIRED_ADDRESSH__3,
                                0,
                                addy.High,
                                false);
                        };
                    }
                }
                else
                {
                    // do nothing
                    return addy => { };
                }
            }
        }

        /// <summary>
        /// Note the cast to its own devices paired address.
        /// Firmware, I know, this should be protected.  Since this is the same when writing to the device and looking up 
        /// ISession app offline, go ahead and put in HIAInstrument.
        /// </summary>
        /// <returns></returns>
        protected virtual HIAInstrumentRemoteControlBehavior DefaultHIAInstrumentRemoteControlBehaviorForThisInstrument()
        {
            return new HIAInstrumentRemoteControlBehavior(
                addressGetter: () =>
                {
                    // HIAWirelessAddress is built here as high, mid, low.
                    return new HIAWirelessAddress(
                        Convert.ToUInt32(GetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MEMORY_TYPE_DEVICE_M__B__ADJUSTMENTS, ParamIdentifier.E2EPAIRED_ADDRESSH__1)),
                        Convert.ToUInt32(GetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MEMORY_TYPE_DEVICE_M__B__ADJUSTMENTS, ParamIdentifier.E2EPAIRED_ADDRESSM__1)),
                        Convert.ToUInt32(GetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MEMORY_TYPE_DEVICE_M__B__ADJUSTMENTS, ParamIdentifier.E2EPAIRED_ADDRESSL__1)));
                },
                addressSetter: addy =>
                {
                    // All the writes below are grouped into one undo transaction. The finally
                    // block ends the transaction even if a write throws.
                    FireUndoTransactionBegin(AudiologyTranslator.GetString(AudiologyStringKeys.AA_SetRemoteControlAddress));
                    try
                    {
                        SetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MEMORY_TYPE_DEVICE_M__B__ADJUSTMENTS, ParamIdentifier.E2EPAIRED_ADDRESSL__1, 0, addy.Low, false);
                        SetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MEMORY_TYPE_DEVICE_M__B__ADJUSTMENTS, ParamIdentifier.E2EPAIRED_ADDRESSM__1, 0, addy.Mid, false);
                        SetParamValue(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.MEMORY_TYPE_DEVICE_M__B__ADJUSTMENTS, ParamIdentifier.E2EPAIRED_ADDRESSH__1, 0, addy.High, false);

                        // This runs after the adjustment params are written, so the RAM copies get
                        // the same address.
                        this.HowToSetRAMForRemoteControlChange(addy);

                        FireParameterDataChanged();
                    }
                    finally
                    {
                        FireUndoTransactionEnd();
                    }
                },
                addressWhenUnpaired: () =>
                {
                    // Impress 2.5.x introduced fog 4.6, which supports 'true' mute mode
                    if (this.IsCPEDEnabled())
                        return new HIAWirelessAddress(HIAInstrumentRemoteControlBehavior.DisabledAddress);
                    else
                        return new HIAWirelessAddress(HIAInstrumentRemoteControlBehavior.BroadcastAddress);
                });
        }

        /// <summary>
        /// True when the instrument's firmware supports a cell phone or entertainment device
        /// (CPED) and the device is turned on.
        /// </summary>
        public bool IsCPEDEnabled()
        {
            if (!HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigherAndSupportsCPED(this))
            {
                return false;
            }
            var cellPhoneEntertainmentDevice = Adjustments[DefinitionManager.CellPhoneEntertainmentDeviceEnabled] as IPositionAdjustment;
            return cellPhoneEntertainmentDevice != null && cellPhoneEntertainmentDevice.Position == 1;
        }

        [Obsolete(@"This functionality is exposed as part of the InstrumentRemoteControlFeature property.")]
        public bool IsRemoteControlEnabled
        {
            get { return InstrumentRemoteControlFeature.IsEnabled; }
        }

        public static void ApplyEmergencyCorrections(IFirmwareData firm)
        {
            // force off the non-functional NR ripple
            firm.ParameterValues.SetParamValue(MemoryTypeID.MEMORY_TYPE_MUSIC_PROGRAMS_RAM, ParamIdentifier.RIPPLE_CONTROL, 0, 0.75);
        }

        public static string TranslateHybridCircuitCode(double value)
        {
            ASCIIEncoding encoding = new ASCIIEncoding();
            // The double is truncated to uint, and its four bytes are read as ASCII characters,
            // most significant byte first.
            uint uVal = (uint)value;
            byte[] bytes = new byte[4];
            uint byteMask = 0xFF000000;
            int shifter = 24;
            for (int i = 0; i < 4; i++)
            {
                bytes[i] = (byte)((uVal & byteMask) >> shifter);
                shifter -= 8;
                byteMask >>= 8;
            }
            // Only leading NULs are trimmed. For example, 0x00004142 gives "AB".
            return encoding.GetString(bytes).TrimStart(new char[] { '\0' });
        }

        public bool IsMemorySetToDirectional(int memoryIndex)
        {
            IMemory memory = GetMemory(memoryIndex);
            // A missing memory or a missing Directionality adjustment counts as not directional.
            if (memory != null && memory.Adjustments["Directionality"] != null &&
                memory.Adjustments["Directionality"].Position == (int)DirectionalityMode.Directional)
                return true;

            return false;
        }


        #region Events

        public void FireParameterDataChanged()
        {
            if (ParameterDataChanged != null)
                ParameterDataChanged(this, EventArgs.Empty);
        }
        public event EventHandler ParameterDataChanged;

        public void FireSoundPointRAMActiveDataChanged()
        {
            // The handler is copied to a local so an unsubscribe between the null check and the
            // call cannot cause a null invocation.
            EventHandler handler = SoundPointRAMActiveDataChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
        public event EventHandler SoundPointRAMActiveDataChanged;

        public event EventHandler<HAVolumeControlChangeEventArgs> HAVolumeControlLevelChanged;

        public void OnHAVolumeControlLevelChanged(HAVolumeControlChangeEventArgs e)
        {
            EventHandler<HAVolumeControlChangeEventArgs> handler = HAVolumeControlLevelChanged;
            if (handler != null)
                handler(this, e);
        }
        #endregion

        protected internal string GainSliderRange
        {
            get
            {
                // The checks run in order. Florence firmware returns "60" before the family
                // checks, and the final fallback uses the matrix gain, with 70 or more giving
                // "80".
                if (Definition.AudiologyInstrumentConfig.Firmware == Firmware.Florence)
                    return "60";

                if (Definition.AudiologyInstrumentConfig.ProductFamily.IsOtotronixProductFamily())
                    return "80";

                if (Definition.AudiologyInstrumentConfig.ProductFamily.IsTopazOneProductFamily() || Definition.AudiologyInstrumentConfig.ProductFamily.IsTopazTwoProductFamily())
                    return "60";

                return (Definition.AudiologyInstrumentConfig.Matrix.Gain >= 70) ? "80" : "60";
            }
        }

        #region iOS Temporary Memory 

        public void CopyStarNormalToiOSTemporaryMemory()
        {
            // This throws InvalidOperationException if the feature is not supported, before any
            // memory is changed.
            if (!Definition.SupportsAudiologyFeature(AudiologyFeature.IOSTemporaryMemory))
            {
                throw new InvalidOperationException();
            }

            int index = FindStarNormalMemoryIndex();

            //get the serialization for the memory we care about
            //create an MT81 [iOS Temporary Memory] from the serialization.
            string memXML = EngineeringInstrument.SerializeParametersByMemoryType(GetMemoryType(CommonAdjustmentFunctions.GetFirmwareMemory(index)));
            EngineeringInstrument.DeserializeParameters(EngineeringInstrument.ConvertSerializationToMemoryType(MemoryTypeID.MEMORY_TYPE_IOS_TEMPORARY_MEMORY, memXML));

            //phone is on BLE
            SetParamValue(MemoryTypeID.MEMORY_TYPE_SETTINGS_3__RAM, ParamIdentifier.BLE_ACTIVE, 4, 1.0);
            //phone is active asset
            SetParamValue(MemoryTypeID.MEMORY_TYPE_SETTINGS_1__COMMON, ParamIdentifier.BLE_ACTIVE, 4, 1.0);

            // BLE_LE_1M_PHY_ACTIVE is set only when it is defined, because not every firmware has
            // it.
            if (GetParamDefinition(MemoryTypeID.MEMORY_TYPE_SETTINGS_3__RAM, ParamIdentifier.BLE_LE_1M_PHY_ACTIVE, 4) != null)
            {
                //phone is on BLE
                SetParamValue(MemoryTypeID.MEMORY_TYPE_SETTINGS_3__RAM, ParamIdentifier.BLE_LE_1M_PHY_ACTIVE, 4, 1.0);
                //phone is active asset
                SetParamValue(MemoryTypeID.MEMORY_TYPE_SETTINGS_1__COMMON, ParamIdentifier.BLE_LE_1M_PHY_ACTIVE, 4, 1.0);
            }

            //let the devices know how many assets there are
            SetParamValue(MemoryTypeID.MEMORY_TYPE_SETTINGS_3__RAM, ParamIdentifier.NUMBER_MEMORIES, GetAllMemories().Count());
            SetParamValue(MemoryTypeID.MEMORY_TYPE_SETTINGS_1__COMMON, ParamIdentifier.NUMBER_MEMORIES, GetAllMemories().Count());
        }

        public void DisableiOSTemporaryMemory()
        {
            if (!Definition.SupportsAudiologyFeature(AudiologyFeature.IOSTemporaryMemory))
            {
                throw new InvalidOperationException();
            }

            // This clears the same index-4 flags that CopyStarNormalToiOSTemporaryMemory sets. The
            // memory count is not changed.
            SetParamValue(MemoryTypeID.MEMORY_TYPE_SETTINGS_3__RAM, ParamIdentifier.BLE_ACTIVE, 4, 0.0);
            SetParamValue(MemoryTypeID.MEMORY_TYPE_SETTINGS_1__COMMON, ParamIdentifier.BLE_ACTIVE, 4, 0.0);

            if (GetParamDefinition(MemoryTypeID.MEMORY_TYPE_SETTINGS_3__RAM, ParamIdentifier.BLE_LE_1M_PHY_ACTIVE, 4) != null)
            {
                SetParamValue(MemoryTypeID.MEMORY_TYPE_SETTINGS_3__RAM, ParamIdentifier.BLE_LE_1M_PHY_ACTIVE, 4, 0.0);
                SetParamValue(MemoryTypeID.MEMORY_TYPE_SETTINGS_1__COMMON, ParamIdentifier.BLE_LE_1M_PHY_ACTIVE, 4, 0.0);
            }
        }

        public void SetiOSTemporaryMemoryName()
        {
            string newName = AudiologyTranslator.GetString(AudiologyStringKeys.AA_iOSTemporaryMemory);
            SetParamStringValue(MemoryTypeID.MEMORY_TYPE_IOS_NAMES__RAM, ParamIdentifier.MEMORY_NAMES__5, newName);
        }

        public void SetiOSAutoStreamMemoryName()
        {
            string newName = AudiologyTranslator.GetString(AudiologyStringKeys.AA_iOSAutoStreamMemory);
            SetParamStringValue(MemoryTypeID.MEMORY_TYPE_IOS_NAMES__RAM, ParamIdentifier.AS_NAME, newName);
        }

        public string GetiOSMemoryName(int memoryIndex)
        {
            ParamIdentifier paramIdentifier;
            // Indexes 0 to 5 map to name slots. Index 4 uses MEMORY_NAMES__5, the same slot
            // SetiOSTemporaryMemoryName writes, and index 5 is the auto-stream name. Any other
            // index throws.
            switch (memoryIndex)
            {
                case 0:
                    paramIdentifier = Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.MEMORY_NAMES;
                    break;
                case 1:
                    paramIdentifier = Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.MEMORY_NAMES__1;
                    break;
                case 2:
                    paramIdentifier = Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.MEMORY_NAMES__2;
                    break;
                case 3:
                    paramIdentifier = Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.MEMORY_NAMES__3;
                    break;
                case 4:
                    paramIdentifier = Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.MEMORY_NAMES__5;
                    break;
                case 5:
                    paramIdentifier = Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.AS_NAME;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(string.Format(CultureInfo.InvariantCulture, "Device does not contain a memoryIndex of {0}", memoryIndex));
            }

            return GetParamStringValue(MemoryTypeID.MEMORY_TYPE_IOS_NAMES__RAM, paramIdentifier);
        }

        #endregion

        /// <summary>
        /// A method that allows the modification of raw bytes in memory
        /// unrestricted by the parameter definitions.
        /// </summary>
        /// <param name="memoryTypeID">Memory type to modify</param>
        /// <param name="byteOffset">Index to the first byte position to write to</param>
        /// <param name="writeBytes">Byte data to write at a specific offset</param>
        public void SetMemoryValues(MemoryTypeID memoryTypeID, uint byteOffset, byte[] writeBytes)
        {
            EngineeringInstrument.SetMemoryValues(memoryTypeID, byteOffset, writeBytes);
        }

        /// <summary>
        /// A method that allows the forcing of a string value into memory.
        /// This is useful for strings stored opaquely in memory. No paramDefinition
        /// necessary, so this is not subject to the parameter verification system.
        /// </summary>
        /// <param name="memory">memory to write to</param>
        /// <param name="param">parameter identifier being set</param>
        /// <param name="value">the new string to write</param>
        /// <param name="suffix">an optional additional field to write afterward (such as memory suffix)
        /// that will be included in the total padding within memory</param>
        public void SetParamStringValue(MemoryTypeID memory, ParamIdentifier param, string value, string suffix = null)
        {
            // The slot size in bytes is the number of parameter definitions that share this
            // identifier in the memory, one per byte index. If none match, paramSize is 0 and
            // nothing is written.
            ushort paramSize = 0;
            // The memory and identifier are remapped through the virtual overrides before the size
            // count, so the count and the writes apply to the remapped pair, not to the arguments
            // as passed.
            memory = GetMemoryType(memory, param);
            param = GetParamID(param);

            //calculate the total size available
            foreach (Zenrovio.Dormerex.Engineering.Firmware.Interfaces.IParamDefinition pdef in EngineeringInstrument.ParamValues.FirmwareData.GetParameterCollection(memory).ParameterDefinitionList)
            {
                if (pdef.ParameterIdentifier == param)
                {
                    paramSize++;
                }
            }

            int charsUsed = 0;
            int sfxBytesUsed = 0;
            int stringBytesUsed = 0;
            bool discard = false;

            System.Text.Encoder encoder = Encoding.UTF8.GetEncoder();
            byte[] sfxBytes = new byte[paramSize];
            byte[] encodedBytes = new byte[paramSize];

            //encode the suffix first, as it will be placed at the end. Be sure to subtract the suffix off the encoded string,
            //so it doesn't consume space.
            if (!string.IsNullOrEmpty(suffix))
            {
                char[] sfxChars = suffix.ToCharArray();
                // flush is true, so the same encoder can be reused for the string below without
                // carrying leftover state from the suffix.
                encoder.Convert(sfxChars, 0, sfxChars.Length, sfxBytes, 0, sfxBytes.Length, true, out charsUsed, out sfxBytesUsed, out discard);
            }

            // The suffix can use at most paramSize bytes, so this length is never negative. If the
            // suffix fills the whole slot, the string gets zero bytes.
            byte[] strBytes = new byte[paramSize - sfxBytesUsed];

            //encode the string
            if (!string.IsNullOrEmpty(value))
            {
                char[] strChars = value.ToCharArray();
                // Encoder.Convert stops at whole characters, so a multi-byte UTF-8 character that
                // does not fit is dropped rather than split. With 3 bytes left, "aé" fits (1+2),
                // but "aéb" keeps only "aé".
                encoder.Convert(strChars, 0, strChars.Length, strBytes, 0, strBytes.Length, true, out charsUsed, out stringBytesUsed, out discard);
            }

            //concatenate the encoded string and the suffix into encodedBytes
            Buffer.BlockCopy(strBytes, 0, encodedBytes, 0, stringBytesUsed);
            Buffer.BlockCopy(sfxBytes, 0, encodedBytes, stringBytesUsed, sfxBytesUsed);

            //traverse char array and fill in available space
            for (int i = 0; i < paramSize; i++)
            {
                SetParamValue(memory, param, i, ((i >= encodedBytes.Length) ? 0 : encodedBytes[i]));
            }
        }
        /// <summary>
        /// Method to get the string parameter value of the supplied memory and parameter.
        /// only works for decodeable string ranges (utf8), NOT general string reads.
        /// </summary>
        /// <param name="memory">memory being accessed</param>
        /// <param name="param">parameter identifier being accessed</param>
        /// <returns></returns>
        public string GetParamStringValue(MemoryTypeID memory, ParamIdentifier param)
        {
            // Sizing and remapping must match SetParamStringValue, otherwise a read covers a
            // different byte range than the one written.
            ushort paramSize = 0;
            memory = GetMemoryType(memory, param);
            param = GetParamID(param);

            //calculate the total size available
            foreach (Zenrovio.Dormerex.Engineering.Firmware.Interfaces.IParamDefinition pdef in EngineeringInstrument.ParamValues.FirmwareData.GetParameterCollection(memory).ParameterDefinitionList)
            {
                if (pdef.ParameterIdentifier == param)
                {
                    paramSize++;
                }
            }

            byte[] encodedBytes = new byte[paramSize];
            char[] decodedChars = new char[paramSize];

            System.Text.Decoder decoder = Encoding.UTF8.GetDecoder();

            for (int i = 0; i < paramSize; i++)
            {
                // Each byte index is read as its own parameter value and truncated to a byte.
                encodedBytes[i] = (byte)GetParamValue(memory, param, i);
            }

            // The char buffer has paramSize chars. UTF-8 never decodes to more chars than input
            // bytes, so the buffer is large enough.
            decoder.GetChars(encodedBytes, 0, paramSize, decodedChars, 0);

            // All NUL characters are removed, including any in the middle, so padding disappears
            // no matter where it sits.
            return new string(decodedChars.Where(x => x != '\0').ToArray());
        }

        /// <summary>
        /// A method to override the Param Identifier for a given type.
        /// Default behavior is NOP pass through.
        /// </summary>
        public virtual ParamIdentifier GetParamID(ParamIdentifier paramID)
        {
            return paramID;
        }

        public virtual ParamIdentifierAcoustic GetParamID(ParamIdentifierAcoustic paramID)
        {
            return paramID;
        }

        public override IAdjacentChannelConstraintEnforcer GetAdjacentChannelConstraintEnforcer()
        {
            return HIAAdjacentChannelConstraintEnforcer.Default;
        }

        public override IModeledGainResponseProvider GetModeledGainResponseProvider()
        {
            return HIAModeledGainResponseProvider.Default;
        }

        /// <summary>
        /// Event handler that allows tone feed of service registration.
        /// </summary>
        /// <param name="service">the service that was registered.</param>
        public override void ServiceRegistered(object service)
        {
            var nonAcousticVariableProvider = service as INonAcousticTargetMatchVariableProvider;

            if (nonAcousticVariableProvider != null)
            {
                // Any non-acoustic target provider marks every memory's gain targets stale and
                // refreshes the music targets.
                foreach (IMemory memory in GetAllMemories())
                {
                    memory.DoGainTargetsNeedUpdate = true;
                    memory.UpdateMusicMECOGainTargets();
                }
            }
        }

        public virtual ParamIdentifier GetParameterForVCorTinnitusIndicatorTones(string adjustment)
        {
            return CommonAdjustmentFunctions.GetFirmwareParameterBasedOnVCIndexAndAdj(this, adjustment);
        }

        /// <summary>
        /// Virtual method for setting any 'dirty' flag for cached models.  Default behavior is to do nothing.
        /// Firmware: This method is ugly, but prevents creating firmware features solely for the purpose of 
        /// forcing a client app to update a cached model.
        /// </summary>
        /// <param name="memoryIndex"></param>
        protected internal virtual void MarkCachedModelAsDirty(int memoryIndex)
        {
            //do nothing
        }

        public bool FOG50CalcInProgress
        {
            get { return _fog50CalcInProgress; }
        }
    }
}
