using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Instrument.InstrumentCommands;
using static Zenrovio.Dormerex.Audiology.Instrument.MemoryBase;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.NonAcoustic;
using Zenrovio.Dormerex.Audiology.InternalProviders;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;
using Definition = Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100
{
    /// <summary>
    ///  Implementation of Memory for the Tatra Platform
    /// </summary>
    public class TatraMemory : HIAMemory
    {
        /// <summary>
        /// Gets the available virtual volume control reserve.
        /// </summary>
        /// <value>The virtual volume control reserve.</value>
        public override float VirtualVolumeControlReserveGain
        {
            // Throws AudiologyException when the memory has no VirtualVolumeControl adjustment, so
            // callers must handle the throw instead of expecting zero. The reserve is the first
            // Taper entry minus the current value: with Taper[0] = 12 and Value = 5, the reserve
            // is 7.
            get 
            {
                if ( Adjustments["VirtualVolumeControl"] != null ) 
                    return (float)Adjustments["VirtualVolumeControl"].Taper[0] - (float)Adjustments["VirtualVolumeControl"].Value;
                else
                    throw new AudiologyException("This memory has no virtual volume control.");
            }
        }

        /// <summary>
        /// Indicates the number of DSP Channels on the instrument
        /// </summary>
        public override int DSPChannelCount
        {
            // Fixed count for this platform. The catalog threshold array read in
            // SetThresholdsToDefaults is indexed by DSP channel index, so it needs an entry for
            // each channel.
            get { return 16; }
        }

        /// <summary>
        /// Directivity tables indexed by the value passed to RecalculateDirectivityIndexes. The
        /// tables differ in length, and each one has to cover every index used with its style.
        /// </summary>
        private readonly double[] m_bteFF_DI = new double[] { 0, 4.1, 3.0, 4.7 };
        private readonly double[] m_bteKEMAR_DI = new double[] { -1.3, 3.9 };

        private readonly double[] m_halfshellFF_DI = new double[] { 0, 6.0, 5.7, 6.0 };
        private readonly double[] m_halfsshellKEMAR_DI = new double[] { 0.2, 5.4, 5.6 };

        private readonly double[] m_iteFF_DI = new double[] { 0, 5.6, 5.3, 5.5 };
        private readonly double[] m_iteKEMAR_DI = new double[] { 0.3, 5.1, 5.2 };

        private readonly double[] m_lowprofileFF_DI = new double[] { 0.0, 5.6, 5.3, 5.5 };
        private readonly double[] m_lowprofileKEMAR_DI = new double[] { 0.3, 5.3, 5.1, 5.2 };

        /// <summary>
        /// Sets the values for DirectivityIndex for different types of instruments
        /// </summary>
        /// <param name="index"></param>
        protected internal override void RecalculateDirectivityIndexes(int index)
        {
            // The instrument's style picks which pair of tables is read.
            Definition.Style style = m_parentInstrument.Definition.AudiologyInstrumentConfig.Style;

            // Styles that no case lists fall to default, so NaN is passed on for both values.
            double kemarValue = double.NaN;
            double freeFieldValue = double.NaN;

            switch (style)
            {
                case (Definition.Style.IT):
                    // index must be less than the length of the chosen table. Otherwise array
                    // access throws IndexOutOfRangeException.
                    kemarValue = m_iteKEMAR_DI[index];
                    freeFieldValue = m_iteFF_DI[index];
                    break;

                case (Definition.Style.HalfShell):
                case (Definition.Style.BTEEarSide):
                case (Definition.Style.Milano):
                case (Definition.Style.SebastianObrecht1BTL):
                    kemarValue = m_halfsshellKEMAR_DI[index];
                    freeFieldValue = m_halfshellFF_DI[index];
                    break;

                case (Definition.Style.LowProfile):
                    kemarValue = m_lowprofileKEMAR_DI[index];
                    freeFieldValue = m_lowprofileFF_DI[index];
                    break;

                case (Definition.Style.Evok):
                case (Definition.Style.ELiteBAHA):
                case (Definition.Style.Edison):
                case (Definition.Style.Automobili):
                case (Definition.Style.TGen):
                case (Definition.Style.BTELowProfile):
                case (Definition.Style.Mondrian):
                case (Definition.Style.Pegasus):
                case (Definition.Style.Momentum):
                    kemarValue = m_bteKEMAR_DI[index];
                    freeFieldValue = m_bteFF_DI[index];
                    break;
                default:
                    break;
            }

            // Called for every style, including unlisted ones, which pass NaN.
            SetDirectivityIndexValues(kemarValue, freeFieldValue);
        }

        /// <summary>
        /// Sets the Enabled Flag to true or false. 
        /// </summary>
        /// <param name="newValue"></param>
        protected override void SetEnabled(bool newValue)
        {
            var parentInstrument = (HIAInstrument)ParentInstrument;
            // Hidden memories skip the firmware flags but still update the program count and the
            // base state.
            if (Visible)
            {
                // For an auto-streaming memory only a disable writes _WARPActiveDAC, so turning it
                // on never sets the active flag. Other memories write it both ways.
                if (IsMemoryEnableControlledByMemory(newValue))
                {
                    // The active and enabled DAC parameters are written only when the platform
                    // defines them for this memory index.
                    if (parentInstrument.GetParamDefinition(MemoryTypeID.FittedMemoryBase, ParamIdentifier._WARPActiveDAC, m_memoryIndex) != null)
                    {
                        parentInstrument.SetParamValue(MemoryTypeID.FittedMemoryBase, ParamIdentifier._WARPActiveDAC, m_memoryIndex, newValue ? 1.0 : 0.0, false);
                    }
                }

                if (parentInstrument.GetParamDefinition(MemoryTypeID.FittedMemoryBase, ParamIdentifier._WARPEnabledDAC, m_memoryIndex) != null)
                {
                    parentInstrument.SetParamValue(MemoryTypeID.FittedMemoryBase, ParamIdentifier._WARPEnabledDAC, m_memoryIndex, newValue ? 1.0 : 0.0, false);
                }
            }

            // Runs before base.SetEnabled, so the instrument's program count is refreshed before
            // the memory's own state changes.
            parentInstrument.IncrementAvailablePrograms();
            base.SetEnabled(newValue);
        }

        /// <summary>
        /// Returns a boolean indicating whether the enable flag is set by the Memory Disable flag
        /// </summary>
        protected virtual bool IsMemoryEnableControlledByMemory(bool newValue)
        {
            // Returns false only when an auto-streaming memory is being enabled. Every disable,
            // and any change on a non-streaming memory, returns true.
            return !IsAutoStreamingMemory || !newValue;
        }

        protected override IMemorySetEnvironmentCommand CreateSetEnvironmentCommand()
        {
            // The NonAcousticEnvironments feature picks the command. With it, the non-acoustic
            // command runs the special target-rationale processing. Without it, the base command
            // is used.
            return TatraMemoryCommandBuilder.BuildCommand<IMemorySetEnvironmentCommand>(ParentInstrument.Definition.SupportsAudiologyFeature(Definition.AudiologyFeature.NonAcousticEnvironments));
        }

        public override void UpdateThresholds(MemoryEnvironment memoryEnvironment)
        {
            // The base update runs first, and the catalog defaults written afterwards override any
            // thresholds it set.
            base.UpdateThresholds(memoryEnvironment);
            SetThresholdsToDefaults();
        }


        /// <summary>
        /// Sets the Low/High channel thresholds to the default compression thresholds from the product catalog.
        /// </summary>
        private void SetThresholdsToDefaults()
        {
            IAudiologyInstrument audiologyInstrument = ParentInstrument;
            var instrument = (HIAInstrument) audiologyInstrument;
            var currentMemoryType = CommonAdjustmentFunctions.GetFirmwareMemory(MemoryIndex);
            var engineeringInstrument = (EngineeringInstrument) instrument;
            var audioV1mda = audiologyInstrument.IdentityMDA as AudiologyIdentityMdaV1;
            // Returns without changes when the identity reports a V1 aid that is not ACTIVE.
            // Instruments without a V1 identity carry on.
            if (audioV1mda != null && audioV1mda.AidState != AidStateEnum.ACTIVE) return;
            if (Channels == null || Channels.Count < 1) return;
            
            // Only the first channel's LowThreshold adjustment is used to reach the catalog
            // defaults, which cover every DSP channel.
            IChannelAdjustment adjustment = Channels.First().Adjustments["LowThreshold"];
            if (adjustment == null) return;
            
            var adjThr = adjustment as HIALowThresholdAdjustment;
            if (adjThr == null) return;

            var defaultCAYCompressionThresholds = adjThr.DefaultCompressionThresholdsValuesFromProductCatalog;
            // An empty or missing catalog array throws rather than silently leaving the thresholds
            // as they are.
            if (defaultCAYCompressionThresholds == null || defaultCAYCompressionThresholds.Length == 0)
                throw new AudiologyException("No CompressionThreshold parameters found for this instrument. It appears the instrument has not been initialized correctly");

            //Existing instruments will have an initial RTS memory and then modify from that
            //In order to get the parameter in the database I need to initialize the parameter
            //else it will modify a default data value never getting written to the database because
            //DSP will make it 0.
            var inMemory = instrument.GetMemory(MemoryIndex);
            foreach (IChannel ch in inMemory.Channels)
            {
                foreach (HIAChannelFrequency dspChannel in ((HIAChannel)ch).DSPChannels)
                {
                    // Low and high thresholds get the same catalog value for each DSP channel. The
                    // array is indexed by DSP channel index, not by the position in the loop.
                    instrument.SetParamValue(currentMemoryType, ParamIdentifierAcoustic.DAC_LowThreshold, dspChannel.ChannelIndex, defaultCAYCompressionThresholds[dspChannel.ChannelIndex]);
                    instrument.SetParamValue(currentMemoryType, ParamIdentifierAcoustic.DAC_HighThreshold, dspChannel.ChannelIndex, defaultCAYCompressionThresholds[dspChannel.ChannelIndex]);
                }
            }
        }


        protected override void PerformFeatureMemoryEnvironmentActions(bool isTargetMatch)
        {
        }

        /// <summary>
        /// Copy Memory to RAM so it is enabled and available for processing.
        /// </summary>
        public void CopyToRAM_Active()
        {

            var instrument = ParentInstrument as TatraInstrument;
            var engInst = (EngineeringInstrument) instrument;

            // Serializes every parameter of this memory's firmware memory type into a string.
            String param = engInst.SerializeParametersByMemoryType(instrument.GetMemoryType(CommonAdjustmentFunctions.GetFirmwareMemory(m_memoryIndex)));

            // Deserializing the same data as MemoryTypeID.Unspecified writes it into the active
            // copy, so this memory becomes the one being processed.
            engInst.DeserializeParameters(EngineeringInstrument.ConvertSerializationToMemoryType(MemoryTypeID.Unspecified, param), false);
        }

        /// <summary>
        /// Syncronizes the telecoil and directional adjustments as well as the instrument parameters.
        /// </summary>
        protected internal override void SyncTelecoilAndDirectionalAdjustmentsAndSetInputParameters(bool trusted)
        {
            
            // First get all the parameters based on the state of the memory we are syncing
            var currentState = GetTelecoilAndDirectionalAdjustmentState();

            // Only synchronize the properties based on what is supported.
            if (!trusted)
            {
                // Untrusted syncs work out the target parameter set from the current state and
                // write it. Trusted syncs leave the parameters as they are and only move the
                // adjustment positions.
                var newState = GetTelecoilAndDirectionalAdjustmentNewStateFromCurrentState(currentState);
                UpdateTelecoilAndDirectionalAdjustmentBasedOnStates(currentState, newState);
            }

            // Set the adjustment positions
            SetAdjustmentPositionsFromCurrentState(currentState, trusted);
        }

        /// <summary>
        /// Gets all the parameter settings grouped together for all the telecoil and directionality processing
        /// </summary>
        private SyncTelecoilAndDirectionalHelper GetTelecoilAndDirectionalAdjustmentState()
        {
            // Collects the raw input, telecoil and directional parameters plus the derived state
            // flags. Several of the flags can be true at once, and later code checks them in a
            // fixed order.
            SyncTelecoilAndDirectionalHelper currentState = new SyncTelecoilAndDirectionalHelper();

            // Grab info for all the adjustments for Tatra so we can manipulate later
            var hiainstrument = (HIAInstrument)ParentInstrument;
            var inputProcType = CommonAdjustmentFunctions.GetFirmwareMemory(MemoryIndex);
            var adjustments = Adjustments;
            currentState.InputEnablePrimary = hiainstrument.GetParamValue(inputProcType, ParamIdentifier._InputEnablePrimary);
            // Bits 0 and 1 of _InputEnableSecondary are always read. Bit 2 is read only if defined
            // and otherwise stays 0.
            currentState.InputEnableSecondary = hiainstrument.GetParamValue(inputProcType, ParamIdentifier._InputEnableSecondary, 0);
            currentState.InputEnableSecondary1 = hiainstrument.GetParamValue(inputProcType, ParamIdentifier._InputEnableSecondary, 1);
            currentState.InputEnableSecondary2 = 0;
            if (hiainstrument.GetParamDefinition(inputProcType, ParamIdentifier._InputEnableSecondary, 2) != null)
            {
                currentState.InputEnableSecondary2 = hiainstrument.GetParamValue(inputProcType, ParamIdentifier._InputEnableSecondary, 2);
            }
            currentState.InputSelectMain = hiainstrument.GetParamValue(inputProcType, ParamIdentifier._InputSelectMain);
            currentState.InputSelectSecondary = hiainstrument.GetParamValue(inputProcType, ParamIdentifier._InputSelectSecondary, 0);
            currentState.InputSelectSecondary1 = hiainstrument.GetParamValue(inputProcType, ParamIdentifier._InputSelectSecondary, 1);
            currentState.InputSelectSecondary2 = hiainstrument.GetParamValue(inputProcType, ParamIdentifier._InputSelectSecondary, 2);
            currentState.TelecoilEnable = hiainstrument.GetParamValue(inputProcType, ParamIdentifier._T_Enable);
            // These stay 0 unless the OnboardMicDirectionality branch reads them. That branch only
            // runs when StaticDynamicDirectionality is not supported.
            currentState.DirectionalityEnable = 0;
            currentState.AutoDirectionalEnable = 0;
            currentState.InputSignalWeightingFactor = 0;

            // Set when the directional state could be read from the memory
            bool directionalStateFound = false;

            // By default the omni will be in the omni processing state
            bool omniEnabled = false;

            //  Figure out the state we are currently in
            //  For this we need to check the adjustment Directionality either way but not all instruments have it
            //  For instruments with this adjustment we need to verify whether the current adjustment may need to 
            //  be changed to T-Coil processing. In a Tatra instrument a T-Coil is only activated on magnet detection which 
            //  can't be simulated in fitting so we need to do some logic to verify if we need to turn the T-Coil on.
            //  For instruments that don't we need to the basic T-Coil and Directional changes

            if (this.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.StaticDynamicDirectionality))
            {

                // Without the Directionality adjustment, directionalStateFound stays false and the
                // state is derived further down.
                if (adjustments[AdjustmentTypes.ProcessingAdjustmentType.Directionality.ToString()] != null)
                {
                    // Grab the currect directionality processing state
                    var directionality = hiainstrument.GetParamValue(inputProcType, ParamIdentifier.DirectionalProcessingState);

                    // Check for adaptive directionality
                    if (this.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AdaptiveDirectionality))
                    {
                        // Grab the value of the default directionality processing state so we can see if it is adaptive when directionality is on.
                        var defaultDirectionality = hiainstrument.GetParamValue(inputProcType, ParamIdentifier.defaultDirectionalityProcessingState);

                        // Processing state mapping: 0 is omni, 1 is static, 2 is adaptive or
                        // dynamic, 3 is dynamic. Unknown values set no flag.
                        switch ((int)directionality)
                        {
                            case 0:
                                currentState.StateOmni = true;
                                break;
                            case 1:
                                currentState.StateDirectionalStatic = true;
                                break;
                            case 2:
                                // Is adaptive directionality turned on?
                                if (defaultDirectionality == 1 && this.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AdaptiveDirectionalityControl))
                                {
                                    currentState.StateDirectionalAdaptive = true;
                                }
                                else
                                {
                                    currentState.StateDirectionalDynamic = true;
                                }
                                break;
                            case 3:
                                currentState.StateDirectionalDynamic = true;
                                break;
                            default:
                                break;
                        }
                    }
                    else
                    {
                        switch ((int)directionality)
                        {
                            case 0:
                                currentState.StateOmni = true;
                                break;
                            case 1:
                                currentState.StateDirectionalStatic = true;
                                break;
                            case 2:
                                // Without AdaptiveDirectionality, state 2 always counts as
                                // adaptive.
                                currentState.StateDirectionalAdaptive = true;
                                break;
                            case 3:
                                currentState.StateDirectionalDynamic = true;
                                break;
                        }
                    }

                    // Need to set to true since we were able to figure out the directional state
                    directionalStateFound = true;
                }
            }

            // Couldn't figure out directional state of the memory so setup defaults
            else if (this.ParentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.OnboardMicDirectionality))
            {

                // Grab the directionality enable
                currentState.DirectionalityEnable = hiainstrument.GetParamValue(inputProcType, ParamIdentifier._DirectionalityEnable);

                // Grab the autodirectionality enable
                currentState.AutoDirectionalEnable = hiainstrument.GetParamValue(inputProcType, ParamIdentifier._AutoDirectionalEnable);

                // Grab the input signal weighting factor
                if (hiainstrument.GetParamDefinition(inputProcType, ParamIdentifier._InputSignalWeightingFactor, 0) != null )
                {
                    currentState.InputSignalWeightingFactor = hiainstrument.GetParamValue(inputProcType, ParamIdentifier._InputSignalWeightingFactor, 0);
                }
            }

            // Now we need to see if the memory may need to be a T-Coil memory
            var currentMemory = hiainstrument.GetMemory(MemoryIndex);
            // Read from CircuitConfig, so the value is shared by all memories rather than stored
            // per memory.
            currentState.MemoryIndexToSwitchToWhenMagnetDetected = hiainstrument.GetParamValue(MemoryTypeID.CircuitConfig, ParamIdentifier._T_MemorySwitch);
            bool isMemoryTargetingSoloTv = ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.EnhancedMemoryEnvironments) &&
                                           (currentMemory.TargetMemoryEnvironment == MemoryEnvironment.EnhancedTv ||
                                            currentMemory.TargetMemoryEnvironment == MemoryEnvironment.Tv);
            // A memory aimed at the phone environment is treated as a telecoil memory even while
            // T_Enable is 0.
            bool isMemoryTargetingPhone = currentMemory.TargetMemoryEnvironment == MemoryEnvironment.Phone;

            // Verify the memory index to switch to
            if (currentState.MemoryIndexToSwitchToWhenMagnetDetected >= this.ParentInstrument.BaseMemories.Count())
            {
                currentState.MemoryIndexToSwitchToWhenMagnetDetected = 0;
            }

            // Look for the telecoil state.
            currentState.StateCoilOnly = false;
            currentState.StateCoilWithEnableMT = false;
            // The coil states are only considered when a TelecoilEnabled or AutocoilEnabled
            // adjustment exists.
            if (adjustments[AdjustmentTypes.AutomationAdjustmentType.TelecoilEnabled.ToString()] != null ||
                adjustments[AdjustmentTypes.AutomationAdjustmentType.AutocoilEnabled.ToString()] != null)
            {
                // Check if the T_Enable is on or the memory targets the phone
                if (currentState.TelecoilEnable == 1 || isMemoryTargetingPhone)
                {
                    // If both the telecoil and enable MT are on
                    if (currentState.InputEnablePrimary == 1)
                    {
                        // Coil with EnableMT means the front microphone input stays enabled
                        // alongside the coil. Coil only means it is off.
                        currentState.StateCoilWithEnableMT = true;
                    }
                    else
                    {
                        currentState.StateCoilOnly = true;
                    }

                    // Make sure Omni is disabled
                    omniEnabled = false;
                    // A coil state clears any omni flag set earlier from the processing-state
                    // read, although directional flags set there remain.
                    currentState.StateOmni = false;
                }
                else
                {
                    // Since we found a telecoil setting but it is off we need to setup the state for 
                    // directionality
                    omniEnabled = true;
                }
            }
            else
            {
                // Since we didn't find the adjustment for telecoil we know the instrument only supports
                // directionality
                omniEnabled = true;
            }

            // We need to check for the directional state
            if (omniEnabled && !directionalStateFound)
            {

                if (adjustments[AdjustmentTypes.ProcessingAdjustmentType.Directionality.ToString()] != null)
                {

                    // If the instrument is set to be only fixed directional set the directional state regardless of the directionality.
                    if (this.ParentInstrument.IsFixedDirectional)
                    {
                        currentState.StateDirectionalStatic = true;
                    }

                    // No telecoil is on for processing so verify the directional state
                    else if (currentState.DirectionalityEnable == 1)
                    {
                        // A directional memory aimed at TV (with EnhancedMemoryEnvironments)
                        // reports ATR instead of static.
                        if (isMemoryTargetingSoloTv)
                        {
                            currentState.StateDirectionalATR = true;
                        }
                        else
                        {
                            currentState.StateDirectionalStatic = true;
                        }
                    }
                    else if (currentState.AutoDirectionalEnable == 1)
                    {
                        currentState.StateDirectionalDynamic = true;
                    }
                    else
                    {
                        currentState.StateOmni = true;
                    }
                }
                else
                {
                    // In this case no control is exposed and the values shouldn't have changed from a default create
                    currentState.StateOmni = true;
                    // With no Directionality adjustment this reports omni but sets
                    // DirectionalityEnable to 1. For the non-Gorilla omni path the new state has
                    // 0, so an untrusted sync then writes the change.
                    currentState.DirectionalityEnable = 1;
                }
            }

            return currentState;
        }

        /// <summary>
        /// Builds the target parameter set from the state flags. The flags are tested in order, so
        /// the first match wins when several are set.
        /// </summary>
        private SyncTelecoilAndDirectionalHelper GetTelecoilAndDirectionalAdjustmentNewStateFromCurrentState(SyncTelecoilAndDirectionalHelper currentState)
        {
            SyncTelecoilAndDirectionalHelper newState = new SyncTelecoilAndDirectionalHelper();

            newState.DirectionalityEnable = 0;
            newState.AutoDirectionalEnable = 0;
            newState.InputSignalWeightingFactor = 0;

            // Based on the state set all the new adjustment positions
            newState.TelecoilEnable = 0;
            // Default input routing. Every branch below starts from these values and changes only
            // what it needs.
            newState.InputEnablePrimary = 1;
            newState.InputEnableSecondary = 1;
            newState.InputEnableSecondary1 = 0;
            newState.InputEnableSecondary2 = 1;
            newState.InputSelectMain = 0;
            newState.InputSelectSecondary = 1;
            newState.InputSelectSecondary1 = 2;
            newState.InputSelectSecondary2 = 3;

            // Gorilla families change only the enable and weighting values. The input select
            // values keep the defaults above.
            if(Definition.ProductFamilyExtensions.IsGorillaProductFamily(ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily))
            {
                // Gorilla doesn't support any of the moving adjustments due to the multiple configurations need until CC has been implemented.
                // Set the onboard to omni but for the rest just verify that directionalality is enabled.
                if(!currentState.StateOmni)
                {
                    if (currentState.StateDirectionalStatic)
                    {
                        newState.DirectionalityEnable = 1;
                        // Weighting factor for directional processing is 0.999. Coil states use
                        // 0.5 and omni uses 0.
                        newState.InputSignalWeightingFactor = 0.999;
                    }
                    else if (currentState.StateDirectionalDynamic)
                    {
                        newState.AutoDirectionalEnable = 1;
                    }
                    else if (currentState.StateCoilOnly)
                    {
                        newState.InputEnablePrimary = 0;
                        newState.TelecoilEnable = 1;
                    }
                    else if (currentState.StateCoilWithEnableMT)
                    {
                        newState.TelecoilEnable = 1;
                    }
                }
            }
            else
            {
                // We need to setup some defaults before we start changing bits to make sure we get the bits that are used for Bluetooth
                newState.InputEnableSecondary2 = 0;
                newState.InputSelectSecondary1 = currentState.InputSelectSecondary1;

                // Based on the state we just determined need to setup the parameters
                if (currentState.StateOmni)
                {
                    // Omni keeps the second microphone enabled only on instruments that have
                    // onboard mic directionality.
                    newState.InputEnableSecondary = ParentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.OnboardMicDirectionality) ? 1 : 0;
                    newState.InputSelectSecondary = 3;
                    newState.InputSelectSecondary2 = 2;
                }
                else if (currentState.StateCoilOnly)
                {
                    // if we are a coil we need to turn the front microphone off
                    // otherwise we can't tell the T-Coil signal apart from the
                    // Mic signal.
                    newState.InputEnablePrimary = 0;
                    newState.InputSelectSecondary = 2;
                    newState.TelecoilEnable = 1;
                    newState.InputSignalWeightingFactor = 0.5;
                }
                else if (currentState.StateCoilWithEnableMT)
                {
                    newState.InputEnableSecondary = 1;
                    newState.InputSelectSecondary = 2;
                    newState.TelecoilEnable = 1;
                    newState.InputSignalWeightingFactor = 0.5;
                }
                else if (currentState.StateDirectionalStatic)
                {
                    newState.InputSelectSecondary = 3;
                    newState.InputSelectSecondary2 = 2;
                    newState.DirectionalityEnable = 1;
                    newState.AutoDirectionalEnable = 0;
                    newState.InputSignalWeightingFactor = 0.999;
                }
                else if (currentState.StateDirectionalDynamic)
                {
                    newState.InputSelectSecondary = 3;
                    newState.InputSelectSecondary2 = 2;
                    newState.DirectionalityEnable = 0;
                    newState.AutoDirectionalEnable = 1;
                    newState.InputSignalWeightingFactor = 0.999;
                }
                else if (currentState.StateDirectionalAdaptive)
                {
                    newState.InputSelectSecondary = 3;
                    newState.InputSelectSecondary2 = 2;
                    newState.DirectionalityEnable = 1;
                    newState.AutoDirectionalEnable = 1;
                    newState.InputSignalWeightingFactor = 0.999;
                }
                else
                {
                    // Any other state falls back to the same settings as static directional.
                    newState.InputSelectSecondary = 3;
                    newState.InputSelectSecondary2 = 2;
                    newState.DirectionalityEnable = 1;
                    newState.AutoDirectionalEnable = 0;
                    newState.InputSignalWeightingFactor = 0.999;
                }
            }

            // Setup the automatic and adaptive automation regardless if the instrument is gorilla since when we turn on the moving adjustments 
            // it will have scaling issues if these values are not changed as the range for each scale is adjusted.
            newState.MemoryIndexToSwitchToWhenMagnetDetected = Adjustments[AdjustmentTypes.AutomationAdjustmentType.ATREnabled.ToString()] != null
                || Adjustments[AdjustmentTypes.AutomationAdjustmentType.AutocoilEnabled.ToString()] != null
                    ? currentState.MemoryIndexToSwitchToWhenMagnetDetected
                    : 0;

            return newState;
        }

        /// <summary>
        /// Updates all the parameters groupd by SyncTelecoilAndDirectionalHelper
        /// </summary>
        private void UpdateTelecoilAndDirectionalAdjustmentBasedOnStates(SyncTelecoilAndDirectionalHelper currentState, SyncTelecoilAndDirectionalHelper newState)
        {
            var hiaintrument = (HIAInstrument)this.ParentInstrument;
            var inputProcType = CommonAdjustmentFunctions.GetFirmwareMemory(MemoryIndex);

            // Update all the input enable parameters based on what is supported
            if (currentState.InputEnablePrimary != newState.InputEnablePrimary)
            {
                hiaintrument.SetParamValue(inputProcType, ParamIdentifier._InputEnablePrimary, 0, newState.InputEnablePrimary, false);
            }
            if (currentState.InputEnableSecondary != newState.InputEnableSecondary)
            {
                hiaintrument.SetParamValue(inputProcType, ParamIdentifier._InputEnableSecondary, 0, newState.InputEnableSecondary, false);
            }
            if (currentState.InputEnableSecondary1 != newState.InputEnableSecondary1)
            {
                hiaintrument.SetParamValue(inputProcType, ParamIdentifier._InputEnableSecondary, 1, newState.InputEnableSecondary1, false);
            }

            // Some  Mona parameters only support set two bits
            if (hiaintrument.GetParamDefinition(inputProcType, ParamIdentifier._InputEnableSecondary, 2) != null)
            {
                if (currentState.InputEnableSecondary2 != newState.InputEnableSecondary2)
                {
                    hiaintrument.SetParamValue(inputProcType, ParamIdentifier._InputEnableSecondary, 2, newState.InputEnableSecondary2, false);
                }
            }

            // Update the input sources
            if (currentState.InputSelectMain != newState.InputSelectMain)
            {
                hiaintrument.SetParamValue(inputProcType, ParamIdentifier._InputSelectMain, 0, newState.InputSelectMain, false);
            }
            if (currentState.InputSelectSecondary != newState.InputSelectSecondary)
            {
                hiaintrument.SetParamValue(inputProcType, ParamIdentifier._InputSelectSecondary, 0, newState.InputSelectSecondary, false);
            }
            if (currentState.InputSelectSecondary1 != newState.InputSelectSecondary1)
            {
                hiaintrument.SetParamValue(inputProcType, ParamIdentifier._InputSelectSecondary, 1, newState.InputSelectSecondary1, false);
            }
            if (currentState.InputSelectSecondary2 != newState.InputSelectSecondary2)
            {
                hiaintrument.SetParamValue(inputProcType, ParamIdentifier._InputSelectSecondary, 2, newState.InputSelectSecondary2, false);
            }

            // Update the T-Coil state
            if (currentState.TelecoilEnable != newState.TelecoilEnable)
            {
                hiaintrument.SetParamValue(inputProcType, ParamIdentifier._T_Enable, 0, newState.TelecoilEnable, false);
            }

            // Update Directional/Dynamic/Adaptive parameters
            if (currentState.DirectionalityEnable != newState.DirectionalityEnable
                || currentState.AutoDirectionalEnable != newState.AutoDirectionalEnable
                || currentState.InputSignalWeightingFactor != newState.InputSignalWeightingFactor)
            {
                // See if it is more than a Directionality state change
                if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.StaticDynamicDirectionality))
                {

                    // If not adjustment based independant directional adjustments
                    double adaptiveDirectionalityValue = 0;
                    IMemoryAdjustment adjustment = ParentInstrument.GetMemory(MemoryIndex).Adjustments[AdjustmentTypes.ProcessingAdjustmentType.Directionality.ToString()];

                    // Check to see if we are in the enabled or disabled state
                    double processingState;
                    // Processing state from the two enables: both 0 gives 0, static alone gives 1,
                    // auto alone gives 2 or 3, both on gives 2 (adaptive).
                    if (newState.DirectionalityEnable == 0 && newState.AutoDirectionalEnable == 0)
                    {
                        processingState = 0;
                    }
                    else if (newState.DirectionalityEnable == 1 && newState.AutoDirectionalEnable == 0)
                    {


                        processingState = 1;
                    }
                    else if (newState.DirectionalityEnable == 0 && newState.AutoDirectionalEnable == 1)
                    {

                        // Check for an instrument where directionality is always on at the non-CC memories even if the ATR memory doesn't have it on
                        if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MemoryWithAtrWillHaveDirectionalityOn))
                        {
                            processingState = 0;
                            currentState.StateOmni = true;
                            currentState.StateDirectionalDynamic = false;
                        }
                        // Don't go into full dynamic automation state if it doesn't support adaptive
                        else if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AdaptiveDirectionality))
                        {
                            processingState = 2;
                        }
                        else
                        {
                            processingState = 3;
                        }
                    }
                    else
                    {
                        // Check for an instrument where directionality is always on at the non-CC memories even if the ATR memory doesn't have it on
                        if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MemoryWithAtrWillHaveDirectionalityOn))
                        {
                            processingState = 0;
                            currentState.StateOmni = true;
                            currentState.StateDirectionalAdaptive = false;
                        }
                        else
                        {
                            // Map off our Directional Setting (0=off, 1=static, 2=adaptive)
                            processingState = 2;
                            // The default processing state becomes 1 only for adaptive. Every
                            // other case writes 0 when AdaptiveDirectionality is supported.
                            adaptiveDirectionalityValue = 1;
                        }
                    }

                    //only set if supported
                    if (adjustment != null)
                    {
                        // Written only when this memory exposes a Directionality adjustment.
                        hiaintrument.SetParamValue(inputProcType, ParamIdentifier.DirectionalProcessingState, 0, processingState, false);
                    }

                    //only set if supported
                    if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AdaptiveDirectionality))
                    {
                        hiaintrument.SetParamValue(inputProcType, ParamIdentifier.defaultDirectionalityProcessingState, adaptiveDirectionalityValue);
                    }
                }
                else
                {
                    // If not trusted set the actual parameter
                    if (currentState.DirectionalityEnable != newState.DirectionalityEnable && hiaintrument.GetParamDefinition(inputProcType, ParamIdentifier._DirectionalityEnable, 0) != null)
                    {
                        hiaintrument.SetParamValue(inputProcType, ParamIdentifier._DirectionalityEnable, 0, newState.DirectionalityEnable, false);
                    }
                    if (currentState.AutoDirectionalEnable != newState.AutoDirectionalEnable && hiaintrument.GetParamDefinition(inputProcType, ParamIdentifier._AutoDirectionalEnable, 0) != null)
                    {
                        hiaintrument.SetParamValue(inputProcType, ParamIdentifier._AutoDirectionalEnable, 0, newState.AutoDirectionalEnable, false);
                    }
                    if (currentState.InputSignalWeightingFactor != newState.InputSignalWeightingFactor && hiaintrument.GetParamDefinition(inputProcType, ParamIdentifier._InputSignalWeightingFactor, 0) != null)
                    {
                        hiaintrument.SetParamValue(inputProcType, ParamIdentifier._InputSignalWeightingFactor, 0, newState.InputSignalWeightingFactor, false);
                    }
                }
            }

            // Update the memory index
            if (currentState.MemoryIndexToSwitchToWhenMagnetDetected != newState.MemoryIndexToSwitchToWhenMagnetDetected)
            {
                // The switch target lives in CircuitConfig, so changing it affects every memory.
                hiaintrument.SetParamValue(MemoryTypeID.CircuitConfig, ParamIdentifier._T_MemorySwitch, 0, newState.MemoryIndexToSwitchToWhenMagnetDetected, false);
            }        
        }

        /// <summary>
        /// Synchronizes the telecoil and directional adjustments taking into account all instrument capabilities
        /// and sets the instrument parameters.
        /// </summary>
        /// <param name="currentState">SyncTelecoilAndDirectionalHelper containing all the setting based on what the instrument has in its current configuration</param>
        private void SetAdjustmentPositionsFromCurrentState(SyncTelecoilAndDirectionalHelper currentState, bool trusted)
        {
            // Initialize all the adjustments for Tatra we will need to set during sync
            var directionalityAdjustment = Adjustments[AdjustmentTypes.ProcessingAdjustmentType.Directionality.ToString()] as HIAAdjustmentBase;
            var dynamicDirectionalityAdjustment  = Adjustments[AdjustmentTypes.ProcessingAdjustmentType.DirectionalLowFrequencyRollOff.ToString()] as HIAAdjustmentBase;
            
            if (directionalityAdjustment != null)
            {
                // Based on our processing state we need to set the Directionality adjustment
                if (currentState.StateDirectionalStatic)
                {
                    directionalityAdjustment.SetPositionInternallyWithoutParameterChanges(1);

                    // Enable DirectionalLowFrequencyRollOff adjustment
                    SetAdjustmentEnabledStateOnBehalfOfSubclasses(dynamicDirectionalityAdjustment, true);
                }
                else if (currentState.StateDirectionalDynamic)
                {
                    directionalityAdjustment.SetPositionInternallyWithoutParameterChanges(2);

                    // Enable DirectionalLowFrequencyRollOff adjustment
                    SetAdjustmentEnabledStateOnBehalfOfSubclasses(dynamicDirectionalityAdjustment, true);
                }
                else if (currentState.StateDirectionalATR)
                {
                    // ATR and adaptive both map to Directionality position 3.
                    directionalityAdjustment.SetPositionInternallyWithoutParameterChanges(3);

                    // Disable DirectionalLowFrequencyRollOff adjustment
                    SetAdjustmentEnabledStateOnBehalfOfSubclasses(dynamicDirectionalityAdjustment, false);
                }
                else if (currentState.StateDirectionalAdaptive)
                {
                    directionalityAdjustment.SetPositionInternallyWithoutParameterChanges(3);

                    // Disable DirectionalLowFrequencyRollOff adjustment
                    SetAdjustmentEnabledStateOnBehalfOfSubclasses(dynamicDirectionalityAdjustment, false);
                }
                else
                {
                    directionalityAdjustment.SetPositionInternallyWithoutParameterChanges(0);

                    // Disable DirectionalLowFrequencyRollOff adjustment
                    SetAdjustmentEnabledStateOnBehalfOfSubclasses(dynamicDirectionalityAdjustment, false);
                }

                SyncAdjustmentOnBehalfOfSubclasses(directionalityAdjustment, trusted);
            }

            var enableMTAdjustment = Adjustments["EnableMT"] as HIAAdjustmentBase;

            if (enableMTAdjustment != null)
            {
                // EnableMT is positioned here and again at the end. The second pass runs after its
                // enabled state has been updated from magnetPossible.
                enableMTAdjustment.SetPositionInternallyWithoutParameterChanges(currentState.StateCoilWithEnableMT ? 1 : 0);
                SyncAdjustmentOnBehalfOfSubclasses(enableMTAdjustment, trusted);
            }

            var streamingModeAdjustment = Adjustments["E2EPhoneStreamingMode"] as HIAAdjustmentBase;

            if (streamingModeAdjustment != null)
            {
                SyncAdjustmentOnBehalfOfSubclasses(streamingModeAdjustment, trusted);
            }

            var streamingMicGainAdjustment = Adjustments["E2EPhoneStreamingMicGain"] as HIAAdjustmentBase;
            if (streamingMicGainAdjustment != null)
            {
                SyncAdjustmentOnBehalfOfSubclasses(streamingMicGainAdjustment, trusted);
            }

            // Set ATR if supported otherwise use the autofit if that adjustment is supported, otherwise there is no magnet or automation adjustment
            var ATRAdjustment = Adjustments[AdjustmentTypes.AutomationAdjustmentType.ATREnabled.ToString()] as HIAAdjustmentBase;
            if (ATRAdjustment != null)
            {
                // ATR is on only for a non-zero memory that is the magnet switch target and is not
                // in a coil state.
                if (currentState.StateCoilOnly || currentState.StateCoilWithEnableMT)
                {
                    ATRAdjustment.SetPositionInternallyWithoutParameterChanges(0);
                }
                else if (m_memoryIndex != 0 && currentState.MemoryIndexToSwitchToWhenMagnetDetected == m_memoryIndex)
                {
                    ATRAdjustment.SetPositionInternallyWithoutParameterChanges(1);
                }
                else
                {
                    ATRAdjustment.SetPositionInternallyWithoutParameterChanges(0);
                }

                SyncAdjustmentOnBehalfOfSubclasses(ATRAdjustment, trusted);
            }

            var magnetPossible = false;
            var AutocoilEnabledAdjustment = Adjustments[AdjustmentTypes.AutomationAdjustmentType.AutocoilEnabled.ToString()] as HIAAdjustmentBase;
            var TelecoilEnabledAdjustment = Adjustments[AdjustmentTypes.AutomationAdjustmentType.TelecoilEnabled.ToString()] as HIAAdjustmentBase;
            if (AutocoilEnabledAdjustment != null)
            {
                if (currentState.StateCoilOnly || currentState.StateCoilWithEnableMT)
                {
                    // A coil memory that is the magnet target shows Autocoil on. Any other coil
                    // memory shows manual Telecoil on. Either case makes EnableMT available.
                    if (m_memoryIndex != 0 && currentState.MemoryIndexToSwitchToWhenMagnetDetected == m_memoryIndex)
                    {
                        AutocoilEnabledAdjustment.SetPositionInternallyWithoutParameterChanges(1);
                        magnetPossible = true;
                    }
                    else
                    {
                        AutocoilEnabledAdjustment.SetPositionInternallyWithoutParameterChanges(0);
                    }
                }
                else
                {
                    AutocoilEnabledAdjustment.SetPositionInternallyWithoutParameterChanges(0);
                }
            }
            if (TelecoilEnabledAdjustment != null)
            {
                if (currentState.StateCoilOnly || currentState.StateCoilWithEnableMT)
                {
                    if (m_memoryIndex != 0 && currentState.MemoryIndexToSwitchToWhenMagnetDetected == m_memoryIndex)
                    {
                        TelecoilEnabledAdjustment.SetPositionInternallyWithoutParameterChanges(0);
                    }
                    else
                    {
                        TelecoilEnabledAdjustment.SetPositionInternallyWithoutParameterChanges(1);
                        magnetPossible = true;
                    }
                }
                else
                {
                    TelecoilEnabledAdjustment.SetPositionInternallyWithoutParameterChanges(0);
                }
            }
            SyncAdjustmentOnBehalfOfSubclasses(AutocoilEnabledAdjustment, trusted);
            SyncAdjustmentOnBehalfOfSubclasses(TelecoilEnabledAdjustment, trusted);
            // EnableMT is enabled only when this memory is a coil memory reached through the
            // telecoil or autocoil path.
            SetAdjustmentEnabledStateOnBehalfOfSubclasses(enableMTAdjustment, magnetPossible);

            if (enableMTAdjustment != null)
            {
                enableMTAdjustment.SetPositionInternallyWithoutParameterChanges(currentState.StateCoilWithEnableMT ? 1 : 0);
                SyncAdjustmentOnBehalfOfSubclasses(enableMTAdjustment, trusted);
            }
        }

        /// <summary>
        /// Switches the Magnetic input path ON and OFF. Sets and clears the input parameters for magnetic and secondary.
        /// Primary will always be microphone.
        /// </summary>
        /// <param name="turnCoilOn">Boolean indicating whether the coil is turned on or not.</param>
        protected internal override void TurnCoilParametersOnOrOff(bool turnCoilOn)
        {
            var hiaintrument = (HIAInstrument)this.ParentInstrument;
            var procMemType = CommonAdjustmentFunctions.GetFirmwareMemory(m_memoryIndex);

            if (turnCoilOn)
            {
                // Gorilla families skip the input routing and only change the primary enable and
                // T_Enable.
                if (!ProductFamilyExtensions.IsGorillaProductFamily(hiaintrument.Definition.AudiologyInstrumentConfig.ProductFamily))
                {
                    hiaintrument.SetParamValue(procMemType, ParamIdentifier._InputSelectSecondary, 0, 2, false);
                    hiaintrument.SetParamValue(procMemType, ParamIdentifier._InputSelectSecondary, 2, 3, false);
                    hiaintrument.SetParamValue(procMemType, ParamIdentifier._InputEnableSecondary, 1);
                        //InputEnableSecondary Bit 1 Always On in 240

                    if (hiaintrument.GetParamDefinition(procMemType, ParamIdentifier._InputSignalWeightingFactor, 0) != null)
                    {
                        hiaintrument.SetParamValue(procMemType, ParamIdentifier._InputSignalWeightingFactor, 0.5);
                    }
                }

                var enableMTADJ = Adjustments["EnableMT"];

                // The primary microphone stays on with the coil only when the EnableMT adjustment
                // exists and is above position 0.
                bool enableMTisOn = enableMTADJ != null && enableMTADJ.Position > 0;
                hiaintrument.SetParamValue(procMemType, ParamIdentifier._InputEnablePrimary, enableMTisOn ? 1 : 0);
                hiaintrument.SetParamValue(procMemType, ParamIdentifier._T_Enable, 1);
            }
            else
            {
                if (!ProductFamilyExtensions.IsGorillaProductFamily(hiaintrument.Definition.AudiologyInstrumentConfig.ProductFamily))
                {
                    hiaintrument.SetParamValue(procMemType, ParamIdentifier._InputSelectSecondary, 0, 3, false);
                    hiaintrument.SetParamValue(procMemType, ParamIdentifier._InputSelectSecondary, 2, 2, false);

                    // Only turn off the second microphone if we actually have one... otherwise will invalidate the database. and will not revert back.
                    if (ParentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.OnboardMicDirectionality))
                    {
                        hiaintrument.SetParamValue(procMemType, ParamIdentifier._InputEnableSecondary, 1);
                        //InputEnableSecondary Bit 1 Always On in 240

                        if (!ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.StaticDynamicDirectionality))
                        {
                            // This cast needs a Directionality adjustment on instruments with
                            // onboard mic directionality that lack StaticDynamicDirectionality.
                            if (((IPositionAdjustment)(Adjustments[AdjustmentTypes.ProcessingAdjustmentType.Directionality.ToString()])).Position != 0)
                            {
                                hiaintrument.SetParamValue(procMemType, ParamIdentifier._InputSignalWeightingFactor, 0.999);
                            }
                            else
                            {
                                hiaintrument.SetParamValue(procMemType, ParamIdentifier._InputSignalWeightingFactor, 0);
                            }
                        }
                    }
                    else
                    {
                        hiaintrument.SetParamValue(procMemType, ParamIdentifier._InputEnableSecondary, 0);
                        if (hiaintrument.GetParamDefinition(procMemType, ParamIdentifier._InputSignalWeightingFactor, 0) != null)
                        {
                            hiaintrument.SetParamValue(procMemType, ParamIdentifier._InputSignalWeightingFactor, 0);
                        }
                    }
                }
                else if (ParentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.OnboardMicDirectionality))
                {
                    if (!ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.StaticDynamicDirectionality))
                    {
                        // On Gorilla only position 1 gives directional weighting. On other
                        // families any non-zero position does.
                        if (Adjustments[AdjustmentTypes.ProcessingAdjustmentType.Directionality.ToString()].Position == 1)
                        {
                            hiaintrument.SetParamValue(procMemType, ParamIdentifier._InputSignalWeightingFactor, 0.999);
                        }
                        else
                        {
                            hiaintrument.SetParamValue(procMemType, ParamIdentifier._InputSignalWeightingFactor, 0);
                        }
                    }
                }
                else if (hiaintrument.GetParamDefinition(procMemType, ParamIdentifier._InputSignalWeightingFactor, 0) != null)
                {
                    hiaintrument.SetParamValue(procMemType, ParamIdentifier._InputSignalWeightingFactor, 0);
                }

                // Turning the coil off always restores the primary microphone.
                hiaintrument.SetParamValue(procMemType, ParamIdentifier._T_Enable, 0);
                hiaintrument.SetParamValue(procMemType, ParamIdentifier._InputEnablePrimary, 1);
            }
        }

        /// <summary>
        /// Switches the Phone ON and OFF. When ON, the device will toggle to the phone memory. When OFF, 
        /// the device will toggle back to acoustic memory.
        /// </summary>
        /// <param name="turnSwitchOn">Boolean indicating whether the switch is being turned on or off.</param>
        protected internal override void TurnTelephoneSwitchParametersOnOrOff(bool turnSwitchOn)
        {
            // Custom and auto-streaming memories never change the phone switch.
            if (IsTelephoneNotSupported)
                return;

            var hiaintrument = (HIAInstrument)this.ParentInstrument;

            // On sets the magnet switch target to this memory. Off resets it to memory 0 for the
            // whole instrument.
            hiaintrument.SetParamValue(MemoryTypeID.CircuitConfig, ParamIdentifier._T_MemorySwitch, turnSwitchOn ? MemoryIndex : 0);
        }

        /// <summary>
        /// Indicates whether this instrument supports a telephone
        /// </summary>
        protected bool IsTelephoneNotSupported
        {
            get { return IsCustomMemory || IsAutoStreamingMemory; }
        }

        /// <summary>
        /// Switches the ability to play the user to ready tone for Telecoil OFF
        /// </summary>
        /// <param name="turnSwitchOn"></param>
        protected internal override void TurnTelephoneBeepToneParametersOnOrOff(bool turnSwitchOn)
        {
            // Also skipped when the instrument implements the transaction tone library.
            if ((IsTelephoneNotSupported) || this.ParentInstrument.Has(AudiologyFeature.TransactionToneLibraryImplemented))
                return;

            var parentInstrument = (HIAInstrument)ParentInstrument;
            // Saved before the tone parameters are written and restored afterwards, so the phone
            // beep volume ends where it started.
            var memoryBeepToneValue = parentInstrument.GetParamValue(MemoryTypeID.CircuitConfig, ParamIdentifierAcoustic._MDPTCADTPhoneVolume, 0);
            
            if (turnSwitchOn)
            {
                IAdjustment adjustment = m_parentInstrument.Adjustments["TelephoneBeepTonesEnabled"];
                // Tones are enabled only when the instrument-level TelephoneBeepTonesEnabled
                // adjustment exists and is at position 1.
                if (adjustment != null && adjustment.Position == 1)
                {
                    parentInstrument.SetParamValue(MemoryTypeID.CircuitConfig, ParamIdentifier._MemoryChangeEnable, MemoryIndex, 1.0, false);
                    parentInstrument.SetParamValue(MemoryTypeID.CircuitConfig, ParamIdentifier._MemoryChangeToneEnable, MemoryIndex, 1.0, false);

                    parentInstrument.SetParamValue(MemoryTypeID.CircuitConfig, ParamIdentifier._TransactionToneChangeEnableL, MemoryIndex, 1.0, false);
                    parentInstrument.SetParamValue(MemoryTypeID.CircuitConfig, ParamIdentifier._TransactionToneChangeEnableR, MemoryIndex, 1.0, false);
                }
            }
            else
            {
                // if Telecoil is enabled turn this switch parameter off
                if (parentInstrument.GetParamValue(MemoryTypeID.CircuitConfig, ParamIdentifier._MemoryChangeEnable, 0) == 0)
                {
                    parentInstrument.SetParamValue(MemoryTypeID.CircuitConfig, ParamIdentifier._MemoryChangeEnable, MemoryIndex, 0, false);
                }
                else
                {
                    // if Telecoil is disabled, then turn this switch parameter on

                    var memoryIndex = MemoryIndex;

                    if (base.MemoryIndex == 4)
                        memoryIndex = 9;

                    // The value written is memoryIndex, while the parameter index stays
                    // MemoryIndex.
                    parentInstrument.SetParamValue(MemoryTypeID.CircuitConfig, ParamIdentifier._MemoryChangeToneEnable, MemoryIndex, memoryIndex, false);

                    parentInstrument.SetParamValue(MemoryTypeID.CircuitConfig, ParamIdentifier._TransactionToneChangeEnableL, MemoryIndex, 1.0, false);
                    parentInstrument.SetParamValue(MemoryTypeID.CircuitConfig, ParamIdentifier._TransactionToneChangeEnableR, MemoryIndex, 0.0, false);
                }
            }

            // Restore this value
            parentInstrument.SetParamValue(MemoryTypeID.CircuitConfig, ParamIdentifierAcoustic._MDPTCADTPhoneVolume, 0, memoryBeepToneValue);

            // Resyncs the instrument's beep level adjustment with the tone parameters just
            // changed.
            var beepTonesLevelAdjustment = ParentInstrument.Adjustments[AdjustmentTypes.StreamingAdjustmentType.MemoryChangeBeepTonesLevel.ToString()] as HIAMemoryChangeBeepTonesLevel;
            if (beepTonesLevelAdjustment != null)
            {
                beepTonesLevelAdjustment.SyncPositionWithParametersForToneIndexChanges(false);
            }
        }

        /// <summary>
        /// Do nothing here, taken care of in the child class. 
        /// </summary>
        protected override void SetEnvironmentListEnabledProperty(EnvironmentItem[] envArray) 
        {
        }

        protected override void SyncMemoriesPostProcessing(int destMemoryIndex)
        {
            
        }

        /// <summary>
        /// Check each memory to see if an AutoStreaming memory is enabled, ignoring Audio Processing memories.
        /// </summary>
        private bool CheckForEnabledAutoStreamerMemories()
        {
            // Returns true at the first acoustic, non-auto-streaming memory whose override
            // adjustment is missing or at 0. Returns false when no memory qualifies, including
            // when there are no memories.
            foreach (IMemory memory in ParentInstrument.Memories)
            {
                if(memory.IsAutoStreamingMemory || //is Auto streaming memory
                    memory.MemoryEnvironment.GetMemoryEnvironmentType() != MemoryEnvironmentType.Acoustic) // ignore non-acoustic memories
                {
                    continue;
                }

                //We cannot use the enable check, because BestFit can fitToAny() the memory if they are on (and overwrite the targetMemoryEnvironment), 
                //potentially messing up this loop.
                var audioStreamingEnabledAdj = memory.Adjustments["AudioStreamingOverrideEnabled"];
                if(audioStreamingEnabledAdj == null || audioStreamingEnabledAdj.Position == 0)
                {
                    //for listening check, there is no audio streaming adjustment
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Mutable snapshot of the parameters as doubles plus the derived state flags. A new
        /// instance starts with every flag false and every value 0.
        /// </summary>
        private class SyncTelecoilAndDirectionalHelper
        {
            public double InputEnableSecondary { get; set; }
            public double InputEnableSecondary1 { get; set; }
            public double InputEnableSecondary2 { get; set; }
            public double InputSelectMain { get; set; }
            public double InputSelectSecondary { get; set; }
            public double InputSelectSecondary1 { get; set; }
            public double InputSelectSecondary2 { get; set; }
            public double TelecoilEnable { get; set; }
            public double DirectionalityEnable { get; set; }
            public double AutoDirectionalEnable { get; set; }
            public double InputSignalWeightingFactor { get; set; }
            public double MemoryIndexToSwitchToWhenMagnetDetected { get; set; }
            public bool StateCoilOnly { get; set; }
            public bool StateCoilWithEnableMT { get; set; }
            public bool StateOmni { get; set; }
            public bool StateDirectionalStatic { get; set; }
            public bool StateDirectionalDynamic { get; set; }
            public bool StateDirectionalATR { get; set; }
            public bool StateDirectionalAdaptive { get; set; }
            public double InputEnablePrimary { get; set; }
        }

        // A factory to build command instances for the Tatra instrument
        private static class TatraMemoryCommandBuilder
        {
            // Call with a parameter of the interface type to get your instance
            public static T BuildCommand<T>(bool instrumentIsNonAcoustic) where T : IInstrumentCommand
            {
                // Only IMemorySetEnvironmentCommand is built. Any other T returns default(T),
                // which is null for reference types.
                if (typeof(T) == typeof(IMemorySetEnvironmentCommand))
                {
                    // return the non-Acoustic command if the instrument is not an Acoustic instrument else return the base version
                    return instrumentIsNonAcoustic ? (T)(object)new TatraMemoryNonAcousticSetEnvironmentCommand() : (T)(object)new MemoryBaseSetEnvironmentCommand();
                }
                
                return default(T);    // not supported
            }
        }

        private class TatraMemoryNonAcousticSetEnvironmentCommand : MemoryBaseSetEnvironmentCommand
        {
            /// <summary>
            /// Runs the special target-rationale processing before the environment-changed event
            /// fires.
            /// </summary>
            protected override void DoProcessingBeforeFireEnvironmentChanged(IMemory memory, MemoryEnvironment nextMemoryEnvironment, bool isBinauralOperation)
            {
                SpecialTargetMatchProcessor.DoProcessingForSpecialTargetRationales(memory, nextMemoryEnvironment, isBinauralOperation);
            }

            public override bool IsTargetMatchedOnExecute(MemoryEnvironment targetMemoryEnvironment, IAudiologyInstrument instrument)
            {
                return SpecialTargetMatchProcessor.IsTargetMatchedOnProcess(targetMemoryEnvironment, instrument);
            }   
        }
    }
}
