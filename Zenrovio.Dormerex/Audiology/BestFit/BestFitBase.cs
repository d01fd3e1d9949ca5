using System;
#if !NET35
#endif

using Zenrovio.Dormerex.Audiology.Instrument;
using System.Linq;
using Zenrovio.Dormerex.Audiology.TargetMatch;
using Zenrovio.Dormerex.Audiology.TargetGeneration;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.BestFit
{
    /// <summary>
    /// BestFit Base class.
    /// </summary>
    public abstract class BestFitBase : IBestFit, IDisposable
    {
        /// <summary>
        /// A reference to our target matching service
        /// </summary>
        protected TargetMatchService m_TargetMatchService;

        /// <summary>
        /// We need a place to store all our Best Fit Adjustments
        /// </summary>
        protected BestFitAdjustments m_BestFitAdjustments;

        #region Abstract Methods

        /// <summary>
        /// BestFit a particular memory.
        /// </summary>
        /// <param name="instrument">
        /// The audiology instrument to update.
        /// </param>
        /// <param name="target">
        /// The target curve.
        /// </param>
        /// <param name="memoryIndex">
        /// The memory index to update.
        /// </param>
        /// <param name="bestFitPref">
        /// The bestfit preferences.
        /// </param>
        /// <param name="otherSideACAudiogram">
        /// The other sides ac audiogram.
        /// </param>
        public abstract void BestFitMemory(IAudiologyInstrument instrument,Target target,int memoryIndex ,BestFitPreferences bestFitPref, AudiogramCurve otherSideACAudiogram = null);

        /// <summary>
        /// Execute the IAudiologyInstrument Adjustment Best Fit Rules
        /// </summary>
        /// <param name="instrument">IAudiologyInstrument</param>
        /// <param name="pediatricGroup">Pediatric Group</param>
        /// <param name="bestFitFitting">BestFit Fitting</param>
        public abstract void ExecuteInstrumentAdjustmentBestFitRules(IAudiologyInstrument instrument, PediatricGroup pediatricGroup, BestFitFitting bestFitFitting);

        //You need to publish an event the Event above for all method signatures of type MyEvent
        //It's very important to use the keyword "event"
        /// <summary>
        /// This event is fired whenever BestFit is ran for an audiologyInstrument, and
        /// allows handlers of this event to access the recommended gain values.  
        /// </summary>
        public event BestFitDiagnosticEvent DiagnosticEvent;

        #endregion

        #region event handlers
        
        public event ChangingReserveGain ChangingReserveGainEvent;
        public event UseOptimizedTargetCurves UseOptimizedTargetCurvesEvent;

        /// <summary>
        /// Optimized target curves evaluates the audiological information and determines whether or not it
        /// should use a frequency manufactured reference point for cases like pediatric thresholds not
        /// fully developed.  You would typically call this function after a call to RenderTargetCurves
        /// so that you could reflect the changes in your business logic back to the client.  I absolutely
        /// never call this from BestFit so your program path is controlled from the point of interaction.
        /// </summary>
        /// <param name="bAllow">A flag determining whether or not to call OptimizedTargetCurves</param>
        /// <param name="eliminatedFrequencies">A set of frequencies tested - that now are considered invalid</param>
        protected void OnUseOptimizedTargetCurvesEvent(ref bool bAllow, int[] eliminatedFrequencies)
        {
            if (UseOptimizedTargetCurvesEvent != null)
            {
                UseOptimizedTargetCurvesEvent(ref bAllow,eliminatedFrequencies);
            }
        }

        /// <summary>
        /// At startup, the mono-aural deceive is initialized as Left, at which time you can store Right side legacy
        /// by calling a secondary audiology instrument we call the "OtherSide" audiology instrument.  This flag is
        /// used when you change the device from, for example, a left into a right and vice versa.  Often, the user
        /// will want to preserve the existing device state while changing the other-side device.  They will typically
        /// prompt us for confirmation of the reserve gain consequences the preservation brings through your client
        /// code.  If not, we stuff the ReserveGain register with 0dB which gives the user some reserve gain flexibility
        /// to control loudness while wearing the devices. </summary>
        /// <param name="bAllow">The response flag kept in your business logic.</param>
        /// <param name="inst">the specific other-side instrument being configured</param>
        protected void OnChangingReserveGainEvent(ref bool bAllow, IAudiologyInstrument inst)
        {
            if (ChangingReserveGainEvent != null)
            {
                ChangingReserveGainEvent(ref bAllow,inst);
            }
        }

        #endregion

        /// <summary>
        /// Creates the target match service and the adjustment collection.
        /// </summary>
        protected BestFitBase()
        {
            m_TargetMatchService = new TargetMatchService();
            m_BestFitAdjustments = new BestFitAdjustments();
        }

        /// <summary>
        /// Raises the diagnostic event for recommended gains
        /// </summary>
        /// <param name="BandGain">
        /// Each hearing instrument channel has one "Band Gain", developed after an audiogram
        /// via the dimensional analysis calculation.  We take the average of the audiogram, apply the 
        /// +-15 rule, and then apply further spectral shaping rules.  See NDSU for more info. 
        /// </param>
        /// <param name="ChannelGainSoft">
        /// This is the soft channel gain, about 55 or 65 dB
        /// </param>
        /// <param name="ChannelGainAverage">
        /// This is the average channel gain, about 70 or 75 dB
        /// </param>
        /// <param name="ChannelGainLoud">
        /// This is the loud channel gain, about 85 or 95 dB.
        /// </param>
        /// <param name="targetMatchService">
        /// Target Match Service that holds the target curves.
        /// </param>
        protected void RaiseDiagnosticEventForRecommendedGains(double[] BandGain,
            double[]        ChannelGainSoft,
            double[]        ChannelGainAverage,
            double[]        ChannelGainLoud, TargetMatchService targetMatchService)
        {
            if (DiagnosticEvent == null)
                return;

            DiagnosticEvent(this,
                new RaiseDiagnosticEventForRecommendedGains(BandGain, ChannelGainSoft,
                                                            ChannelGainAverage, ChannelGainLoud,
                                                            targetMatchService));
        }

#region Memory Adjustment Rule Code
        /// <summary>
        /// Executes the BestFit Rules on the memory adjustments of a memory, based
        /// on the pediatric group.
        /// </summary>
        /// <param name="instrument">
        /// The IAudiologyInstrument that has the memory to update.
        /// </param>
        /// <param name="memoryIndex">
        /// The index of the memory to update.
        /// </param>
        /// <param name="pediatricGroup">
        /// The pediatric group that this memory should be targeted at.
        /// </param>
        protected void ExecuteMemoryAdjustmentBestFitRules(IAudiologyInstrument instrument, int memoryIndex, PediatricGroup pediatricGroup)
        {
            // Get the Memory
            IMemory memory = instrument.GetMemory(memoryIndex);

            // Get the relevant adjustments to be applied to the memory
            IAdjustment directionality = memory.Adjustments["Directionality"];
            IAdjustment directionalLFRO = memory.Adjustments["DirectionalLowFrequencyRollOff"];
            IAdjustment feedbackCancellation = memory.Adjustments["FeedbackCancellation"];
            IAdjustment quietGainReduction = memory.Adjustments["QuietGainReduction"];
            IAdjustment windNoiseGainReduction = memory.Adjustments["WindNoiseGainReduction"];
            IAdjustment noiseOnlyGainReduction = memory.Adjustments["NoiseOnlyGainReduction"];
            IAdjustment machineNoiseGainReduction = memory.Adjustments["MachineNoiseGainReduction"];
            IAdjustment otherSpeechGainReduction = memory.Adjustments["OtherSpeechGainReduction"];
            IAdjustment singleMicNoiseReduction = memory.Adjustments["SingleMicNoiseReduction"];
            IAdjustment musicAdaptation = memory.Adjustments["MusicAdaptation"];
            //Depending upon the pediatric group, alter various memory adjustments
            switch (pediatricGroup)
            {
                case PediatricGroup.Adult:
                    //All Post-Topaz 16NX devices except Baker based SX CIC, ITCST HWA and DW
                    if (directionality != null && directionality.Enabled)
                    {
                        // The DW4 Directional Max (4 Microphone mode) can handle the maximum reduction for stability
                        if (instrument.Definition.AudiologyInstrumentConfig.ProductFamily.ToFirmware() == Firmware.Baker)
                        {
                            directionality.Position = 2;
                        }
                        else if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.DirectionalityAdaptation))
                        {
                            directionality.Position = 0;
                        }
                        else if (memory.IsMusicMECOMemory())
                        {
                            directionality.Position = 0;
                        }
                        else
                        {
                            //Set adaptation high if the adjustment has the upper position available. 
                            directionality.Position = (directionality.Taper.Count > 3) ? 3 : 2;
                        }
                    }

                    // Summit devices do not support feedback cancellation by default
                    if (feedbackCancellation != null && feedbackCancellation.Enabled)
                    {
                        feedbackCancellation.Position = 1;
                    }

                    //Turn directional low frequency roll-off off if the device is not Baker based.
                    if (instrument.Definition.AudiologyInstrumentConfig.Firmware != Firmware.Baker)
                    {
                        //Set the DLFRO only if it's not Baker based device.
                        SetAdjustmentToPosition(directionalLFRO, 0); //Adjustment off
                    }

                    //Set quiet gain reduction to moderate reduction in AM or Lark specific cases.
                    if (instrument.Definition.AudiologyInstrumentConfig.Firmware != Firmware.Baker)
                    {
                        if (instrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsTopazBased16NXInstrumentOrNewer16())
                        {
                            SetAdjustmentToPosition(quietGainReduction, 1, 3);
                        }
                        else
                        {
                            // Set QGR only if it's not the DW2 Basic (fwId w/ Baker).
                            SetAdjustmentToPosition(quietGainReduction, 1, 2);
                        }
                    }

                    //Set MusicAdaptation to the highest position its taper offers.
                    if (musicAdaptation != null)
                        SetAdjustmentToPosition(musicAdaptation, (musicAdaptation.Taper.Count > 3) ? 3 : (musicAdaptation.Taper.Count > 2) ? 2 : 1); // this puts max on the devices w 4 music taper settings (Pearson) and 3 setting on HwA
                    break;
                case PediatricGroup.Level1:
                    //All Post-Topaz 16NX devices.
                    if (directionality != null && directionality.Enabled)
                    {
                        directionality.Position = 0;
                    }

                    // Summit devices do not support feedback cancellation by default
                    if (feedbackCancellation != null && feedbackCancellation.Enabled)
                    {
                        feedbackCancellation.Position = 1;
                    }

                    //Hide all noise reduction features from this pediatric group
                    SetAdjustmentToPosition(quietGainReduction, 0);
                    SetAdjustmentToPosition(windNoiseGainReduction, 0);
                    SetAdjustmentToPosition(machineNoiseGainReduction, 0);
                    SetAdjustmentToPosition(otherSpeechGainReduction, 0);
                    SetAdjustmentToPosition(noiseOnlyGainReduction, 0);
                    SetAdjustmentToPosition(singleMicNoiseReduction, 0);

                    //Set Directional Low Frequency Roll-off off
                    SetAdjustmentToPosition(directionalLFRO, 0);
                    break;
                case PediatricGroup.Level2:
                    //All pediatric 1 and 2 devices except Baker DW2 Basic and ITCST.
                    if (directionality != null && directionality.Enabled)
                    {
                        //Set adaptation to light if the adjustment has the adaptation set available.
                        directionality.Position = 0;
                    }

                    // Summit devices do not support feedback cancellation by default
                    if (feedbackCancellation != null && feedbackCancellation.Enabled)
                    {
                        feedbackCancellation.Position = 1;
                    }

                    //Turn quiet gain reduction off for this pediatric group
                    SetAdjustmentToPosition(quietGainReduction, 0);

                    // Apply the preventative, low-level NR Nose
                    // As of TK8/TK9 all features except SX are available on TK8/9.
                    // Not available on a few limited devices/configs though, hence the kind of strange
                    // if syntax to cover both cases for those hardware limitations.
                    SetAdjustmentToPosition(windNoiseGainReduction, 0, 1);
                    SetAdjustmentToPosition(machineNoiseGainReduction, 0, 1);
                    SetAdjustmentToPosition(otherSpeechGainReduction, 0, 1);
                    SetAdjustmentToPosition(noiseOnlyGainReduction, 0, 1);

                    // Note the Single Mic Noise Reduction is the OpenMic Timed aspect of the App.
                    // It's a Dynamic depending on the memory flavor, and comes on by default and attacks the levels.
                    // Invisible to users and set to "on" by default per Medical 10/2018.
                    // Users don't have access to this clinical (invisible) setting.
                    SetAdjustmentToPosition(singleMicNoiseReduction, 1);

                    //Set Directional Low Frequency Roll-off off
                    SetAdjustmentToPosition(directionalLFRO, 0);
                    break;
                case PediatricGroup.Level3:
                    //All pediatric 1 and 2 devices except Baker DW2 Basic and ITCST.
                    if (directionality != null && directionality.Enabled)
                    {
                        //Set adaptation to light if the adjustment has the adaptation set available.
                        directionality.Position = 0;
                    }

                    // Summit devices do not support feedback cancellation by default
                    if (feedbackCancellation != null && feedbackCancellation.Enabled)
                    {
                        feedbackCancellation.Position = 1;
                    }

                    //Set quiet gain reduction to moderate in this pediatric group.
                    SetAdjustmentToPosition(quietGainReduction, 1);
                    
                    // Apply the preventative, low-level NR Nose.
                    // As of TK8/TK9 all features except SX are available on TK8/9.
                    // Not available on a few limited devices/configs though, hence the kind of strange
                    // if syntax to cover both cases for those hardware limitations.
                    SetAdjustmentToPosition(windNoiseGainReduction, 0, 1);
                    SetAdjustmentToPosition(machineNoiseGainReduction, 0, 1);
                    SetAdjustmentToPosition(otherSpeechGainReduction, 0, 1);
                    SetAdjustmentToPosition(noiseOnlyGainReduction, 0, 1);

                    // Note the Single Mic Noise Reduction is the OpenMic Timed aspect of the App.
                    // It's a Dynamic depending on the memory flavor, and comes on by default and attacks the levels.
                    // Invisible to users and set to "on" by default per Medical 10/2018.
                    // Users don't have access to this clinical (invisible) setting.
                    SetAdjustmentToPosition(singleMicNoiseReduction, 1);

                    //Set Directional Low Frequency Roll-off off
                    SetAdjustmentToPosition(directionalLFRO, 0);
                    break;
                default:
                    throw new AudiologyException("Unknown pediatric group for Best fit rules: " + pediatricGroup.ToString());
            }

            // Ensure NaturalEar is set correctly.  There is no mapping of pediatric
            // group vs. the backwards compatibility setting.

            IMemoryAdjustment naturalEar = memory.Adjustments["NaturalEarEnabled"];

            if (naturalEar != null)
            {
                //  Summit devices should always have Natural Ear turned off.
                int position = ((instrument.Definition.AudiologyInstrumentConfig.Style.ConvertToProductType() != ProductType.Summit) &&
                    naturalEar.Enabled == true) ? 1 : 0;
                naturalEar.Position = position;
            }
        }
#endregion

#region Instrument Adjustment Rule Code
        /// <summary>
        /// Executes the BestFit Rules on the instrument adjustments of an instrument based on the pediatric group
        /// </summary>
        /// <param name="instrument">
        /// The IAudiologyInstrument that has the memory to update.
        /// </param>
        /// <param name="pediatricGroup">
        /// The pediatric group the instrument adjustments are set for.
        /// </param>
        /// <param name="includeBeepToneEnableLogic">
        /// Whether the beep tones are enabled as part of the rules.
        /// </param>
        protected void ExecutePediatricInstrumentAdjustmentBestFitRules(IAudiologyInstrument instrument, PediatricGroup pediatricGroup, bool includeBeepToneEnableLogic)
        {
            IAdjustment includeLastMemoryInRotatation = instrument.Adjustments["IncludeLastMemoryInRotation"];
            IAdjustment dtmfVCEnabled = instrument.Adjustments["DTMFVolumeControlEnabled"];
            IAdjustment LBBToneEnabled = instrument.Adjustments["LowBatteryBeepTonesEnabled"];
            IAdjustment ShutdownToneEnabled = instrument.Adjustments["ShutdownToneEnabled"];
            IAdjustment memChangeBeepTonesEnabled = instrument.Adjustments["MemoryChangeBeepTonesEnabled"];
            IAdjustment telephoneBeepTonesEnabled = instrument.Adjustments["TelephoneBeepTonesEnabled"];
            IAdjustment selfDiagEnabled = instrument.Adjustments["SelfDiagEnable"];

            
            //Depending on the pediatric group, alter various instrument adjustments.
            switch (pediatricGroup)
            {
                case PediatricGroup.Level1: //Ages 0 - 1
                    //Turn include last memory in rotation off
                    SetAdjustmentToPosition(includeLastMemoryInRotatation, 0);
                    // Enable just memory selection on the push button.
                    SetCapSwitchToMemoryTouchOnly(instrument); 
                    //Disable Analog VC, Analog VC and Digital VC are covered by the means to disable the Volume Control
                    instrument.UserControlManager.EnableAnalogRotaryVolumeControl(false);
                    SetAdjustmentToPosition(dtmfVCEnabled, 0);
                    // Disable volume control changes only on devices which can support legacy volume control (2013-2016 devices)
                    instrument.UserControlManager.EnableDigitalRotaryVolumeControl(false);
                    // Disable self diagnostics
                    SetAdjustmentToPosition(selfDiagEnabled, 0);
                    break;
                case PediatricGroup.Level2: //Ages 1 - 3
                    //Turn include last memory in rotation off
                    SetAdjustmentToPosition(includeLastMemoryInRotatation, 0);

                    // Enable beep tone sound @startUp and @shutDown to indicate the device is on/off
                    if(includeBeepToneEnableLogic)
                    {
                        SetAdjustmentToPosition(LBBToneEnabled, 1);
                        SetAdjustmentToPosition(ShutdownToneEnabled, 1);
                    }

                    // Enable just memory selection on the push button.
                    SetCapSwitchToMemoryTouchOnly(instrument);
                    //Disable Analog VC, Analog VC and Digital VC are covered by the means to disable the Volume Control
                    instrument.UserControlManager.EnableAnalogRotaryVolumeControl(false);
                    SetAdjustmentToPosition(dtmfVCEnabled, 0);
                    // Disable volume control changes only on devices which can support legacy volume control (2013-2016 devices)
                    instrument.UserControlManager.EnableDigitalRotaryVolumeControl(false);
                    break;
                case PediatricGroup.Level3: //Ages 3+
                    //Turn on the include last memory in rotation
                    SetAdjustmentToPosition(includeLastMemoryInRotatation, 1);
                    // Disable volume control changes only on devices which can support legacy volume control (2013-2016 devices)
                    instrument.UserControlManager.EnableDigitalRotaryVolumeControl(false);

                    // Enable all beep tone sounds
                    if (includeBeepToneEnableLogic)
                    {
                        SetAdjustmentToPosition(LBBToneEnabled, 1);
                        SetAdjustmentToPosition(ShutdownToneEnabled, 1);
                        SetAdjustmentToPosition(memChangeBeepTonesEnabled, 1);
                        SetAdjustmentToPosition(telephoneBeepTonesEnabled, 1);
                    }

                    // Enable just memory selection on the push button.
                    SetCapSwitchToMemoryTouchOnly(instrument);
                    //Disable Analog VC, Analog VC and Digital VC are covered by the means to disable the Volume Control
                    instrument.UserControlManager.EnableAnalogRotaryVolumeControl(false);
                    SetAdjustmentToPosition(dtmfVCEnabled, 0); 
                    break;
                default:
                    throw new AudiologyException("Unknown pediatric group for Pediatric Best fit rules: " + pediatricGroup.ToString());
                case PediatricGroup.Adult:
                    break;
            }
        }

        /// <summary>
        /// Set the CapacitiveSwitch Adjustment FEA0123 - Memory Cycle Controls to only enable the memory Press
        /// and disable vol controls once the device has been sanctioned.
        /// </summary>
        /// <param name="ai"></param>
        private void SetCapSwitchToMemoryTouchOnly(IAudiologyInstrument ai)
        {
            if (ai.Definition.SupportsCircuitFeature(CircuitFeatures.NX_24_GestureCapacitveMemory))
            {
                SetAdjustmentToPosition(ai.Adjustments["GestureCapacativeSweep"], 0);
                SetAdjustmentToPosition(ai.Adjustments["GestureShortPress"], 1);
            }
        }

        /// <summary>
        /// Set the given adjustment to the given position as long as the adjustment is supported on the instrument.
        /// </summary>
        /// <param name="adjustment">
        /// The adjustment to change
        /// </param>
        /// <param name="position">
        /// The position to set
        /// </param>
        private void SetAdjustmentToPosition(IAdjustment adjustment, int position)
        {
            if (adjustment != null)
            {
                adjustment.Position = position;
            }
        }

        /// <summary>
        /// Set the given adjustment to the given position as long as the adjustment is supported on the instrument.
        /// </summary>
        /// <param name="adjustment">
        /// The adjustment to change
        /// </param>
        /// <param name="defaultPosition">
        /// The default position
        /// </param>
        /// <param name="desiredPosition">
        /// if we have more than 2 tapers, use desired position
        /// </param>
        private void SetAdjustmentToPosition(IAdjustment adjustment, int defaultPosition, int desiredPosition)
        {
            if (adjustment != null)
            {
                int positionToSet = defaultPosition;
                if (adjustment.Taper.Count > 2)
                {
                    positionToSet = desiredPosition;
                }

                adjustment.Position = positionToSet;
            }
        }

#endregion

        /// <summary>
        /// Get channel crossover points
        /// </summary>
        /// <param name="instrument">IAudiologyInstrument</param>
        /// <param name="memoryIndex">Memory Index</param>
        /// <returns>Returns Channel Crossovers</returns>
        protected virtual int[] GetChannelCrossovers(IAudiologyInstrument instrument, int memoryIndex)
        {
            IMemory memory = instrument.GetMemory(memoryIndex);

            int numChannels = memory.Channels.Count;

            int[] xOvers = new int[numChannels - 1];

            for (int i = 0; i < numChannels - 1; i++)
            {
                xOvers[i] = memory.Channels[i].HighFrequency;
            }
            return xOvers;
        }

        #region IBestFitMembers

        /// <summary>
        /// Swapfitting is defined as the process involved with taking a master configuration, so long as
        /// a critical set of pins are left untouched, and move the master configuration to the destination
        /// memory.  Typically you would simply copy a master configuration to the calat file in the correct
        /// position, but we use a cutdown version of the physical instrument so we have to move things too. 
        /// </summary>
        /// <param name="sourceInstrument"></param>
        /// <param name="destinationInstrument"></param>
        /// <param name="sourceMemoryIndex"></param>
        /// <param name="destinationMemoryIndex"></param>
        public virtual void Swapfit(IAudiologyInstrument sourceInstrument,IAudiologyInstrument destinationInstrument,int sourceMemoryIndex,int destinationMemoryIndex)
        {
            //Stub
        }

        /// <summary>
        /// Syncs self learning with the memory.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="memoryIndex"></param>
        public virtual void SyncSelfLearningWithMemory(IAudiologyInstrument instrument, int memoryIndex)
        {
            //Stub
        }

        #region Bicros Best fit rules

        /// <summary>
        /// This function will evaluate the adjustments and determine if any adjustment changes are
        /// made based on Bestfit rules.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="memoryIndex"></param>
        public virtual void LoadBestFitParametersAndReflect(IAudiologyInstrument instrument, int memoryIndex)
        {
            //stub
        }

        /// <summary>
        /// This function will evaluate the adjustments and determine if any adjustment changes are
        /// made based on Bestfit rules.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="memoryIndex"></param>
        /// <param name="suppressInstrumentAdjustmentReflection">
        /// Suppress Instrument Adjustment value re-load 
        /// Set this to false for all code paths, except the setup Mono-AURAL function used in CreateAudiologyInstrument
        /// This function is called every time a memory is changed, memory copied or at startup. The Vent on off setting 
        /// is done here CreateAudiologyInstrument shouldn't call this API (ie set this flag to false). Argenti family 
        /// devices had a issue where the Vent for the instrument was set to OFF for L & R. This is not a desired behaviour. 
        /// </param>
        public virtual void LoadBestFitParametersAndReflect(IAudiologyInstrument instrument, int memoryIndex, bool suppressInstrumentAdjustmentReflection)
        {
            // Do nothing for our default class, but other manufacturers could potentially use this, or 
            // override it in their business logic.
        }

        /// <summary>
        /// This method is called as a BestFit rule in the event that the instrument receives a feedback path requirement
        /// from @atTarget that requires relaxations in the ORE (ORESPL) target. 
        /// The number for SoftORE is computed in the following manner for 3 situations:
        /// 
        /// 1. SoftORE is set as follows
        /// Tecna --> OutputScaleGain set to return
        /// Final = OSG + MPO85dB + VC50dB + SoftORE 
        /// SoftORE = 112-(MPO85dB+VC50)-(OSG+8)
        /// 
        /// 2. SoftORE is set as follows
        ///  All the devices that are not Tecna
        ///  SoftORE = 112-(MPO85dB+VC50)-10+VC50+ORNGain
        /// 
        /// 3. SoftORE is set as follows
        /// Tecna --> OutputScaleGain set to return, return Clinicaled DC Gain before calling 
        /// SoftORE = 112-(MPO85dB+VC50)-(OSG+8)
        /// 
        /// All the devices that are not Tecna
        /// SoftORE = 110-(MPO85dB+VC50)+ORNGain-10+VC50+OVG+DC-Gain ?
        /// ORN Gain = Sub loss at 1k for monoaural
        /// 
        /// Interesting...soft ORE no longer has anything to do with the COC target.
        /// </summary>
        /// <param name="instrument">instrument to apply to soft ore.</param>
        /// <param name="target">target (used for 1k value.)</param>
        /// <param name="pediatricGroup">the patient pediatric group </param>
        public virtual void ExecuteBeepToneLevelBestFitRules(IAudiologyInstrument instrument, Target target,
                                                             PediatricGroup pediatricGroup)
        {
            ExecuteBeepToneLevelBestFitRules(instrument, null, target, pediatricGroup);
        }

        /// <summary>
        /// This method is called as a BestFit rule in the event that the instrument receives a feedback path requirement
        /// from @atTarget that requires relaxations in the ORE (ORESPL) target. 
        /// The number for SoftORE is computed in the following manner for 3 situations:
        /// 
        /// 1. SoftORE is set as follows
        /// Tecna --> OutputScaleGain set to return
        /// Final = OSG + MPO85dB + VC50dB + SoftORE 
        /// SoftORE = 112-(MPO85dB+VC50)-(OSG+8)
        /// 
        /// 2. SoftORE is set as follows
        ///  All the devices that are not Tecna
        ///  SoftORE = 112-(MPO85dB+VC50)-10+VC50+ORNGain
        /// 
        /// 3. SoftORE is set as follows
        /// Tecna --> OutputScaleGain set to return, return Clinicaled DC Gain before calling 
        /// SoftORE = 112-(MPO85dB+VC50)-(OSG+8)
        /// 
        /// All the devices that are not Tecna
        /// SoftORE = 110-(MPO85dB+VC50)+ORNGain-10+VC50+OVG+DC-Gain ?
        /// ORN Gain = Sub loss at 1k for monoaural
        /// 
        /// Interesting...soft ORE no longer has anything to do with the COC target.
        /// </summary>
        /// <param name="instrument">instrument to apply to soft ore.</param>
        /// <param name="target">target (used for 1k value.)</param>
        /// <param name="pediatricGroup">the patient pediatric group </param>
        /// <param name="memoryIndex">
        /// The optional memory to execute the beep tone level BestFit rules against
        /// </param>
        public virtual void ExecuteBeepToneLevelBestFitRules(IAudiologyInstrument instrument, int? memoryIndex, Target target,
                                           PediatricGroup pediatricGroup)
        {
            // Do nothing for our default class, but other manufacturers could potentially use this, or 
            // override it in their business logic.
        }

        /// <summary>
        /// Execute the Wireless IAudiologyInstrument Adjustment Best Fit Rules
        /// </summary>
        /// <param name="instrument">IAudiologyInstrument</param>
        /// <param name="bestFitFitting">BestFit Fitting</param>
        public virtual void ExecuteWirelessInstrumentAdjustmentBestFitRules(IAudiologyInstrument instrument, BestFitFitting bestFitFitting)
        {
            // Do nothing for our default class, but other manufacturers could potentially use this, or 
            // override it in their business logic.
        }

        public virtual Curve[] CustomizeTargetCurves(Target target, bool useOptimizedTargetCurves)
        {
            return null;
        }

        /// <summary>
        /// Calculates a Composite MaxMPO based after applying enabled ANR (Noise Reduction) features.
        /// Final ANR gain = ANR Feature1 Gain + ANR Feature2 Gain
        /// Output = 70 dB Wideband + ANR gain
        /// Max MPO  = Maximum of Output curve= MaxMPO 
        /// </summary>
        /// <returns> Returns the ANR Gain</returns>
        public virtual Curve GetZeroGain70dBInputResponse(IAudiologyInstrument audiologyInstrument, int Memory)
        {
            return null;
        }

        /// <summary>
        /// Takes the instrument out of manufacturing mode.
        /// </summary>
        /// <param name="audiologyInstrument">
        /// Instrument to configure.
        /// </param>
        public virtual void TakeAidOutOfManufacturingMode(IAudiologyInstrument audiologyInstrument)
        {
            // Do nothing for our default class, but other manufacturers could potentially use this, or 
            // override it in their business logic.
        }

        #endregion

        /// <summary>
        /// Ensures that any BestFitAdjustment data comes in line with the adjustment limits after BestFit modified (or may have modified)
        /// a setting of the IAudiologyInstrument.
        /// </summary>
        /// <param name="ai">Audiology Instrument</param>
        /// <param name="memory">Memory Index</param>
        public virtual void AdjustTKSToAfterBestFit(IAudiologyInstrument ai, int memory)
        {
            // do nothing, implemented in DW2 bestfit
        }

        /// <summary>
        /// Prepare Memory for Environment Set setting
        /// </summary>
        /// <param name="instrument">Audiology Instrument</param>
        /// <param name="memoryIndex">Memory Index</param>
        /// <param name="suppressInstrumentAdjustmentReflection">Suppress Instrument Adjustment Reflection</param>
        public virtual void PrepareMemoryForEnvironmentSet(IAudiologyInstrument instrument, int memoryIndex, bool suppressInstrumentAdjustmentReflection)
        {
            // Stub for Bestfit engine time
        }

        /// <summary>
        /// Determines whether the IAudiologyInstrument needs Non-Acoustic BestFit
        /// </summary>
        /// <param name="instrument"></param>
        /// <returns>boolean value</returns>
        public virtual bool IsNonAcousticBestFitRequired(IAudiologyInstrument instrument)
        {
            return false;
        }

        /// <summary>
        /// Calculates a StarNormal target
        /// </summary>
        /// <param name="instrument"></param>
        /// <returns>StarNormal target</returns>
        public virtual Target GetStarNormalTarget(IAudiologyInstrument instrument)
        {
            return null;
        }

        /// <summary>
        /// Calculates a formula specific target
        /// </summary>
        /// <param name="instrument"></param>
        /// <returns>Formula specific target</returns>
        public virtual Target GetFormulaSpecificTarget(IAudiologyInstrument instrument, FittingFormula fittingFormula)
        {
            return null;
        }

        /// <summary>
        /// Execute the feature based memory initialization
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="memoryIndex"></param>
        public virtual void ExecuteFeatureBasedMemoryInitialization(IAudiologyInstrument instrument, int memoryIndex)
        {
            // Stub for Bestfit engine time
        }

        /// <summary>
        /// Initialize a recreated memory when the audiogram has been invalidated
        /// </summary>
        /// <param name="instrument">Audiology instrument</param>
        /// <param name="memoryIndex">Index of the memory to be initialized</param>
        public virtual void ExecuteInvalidAudiogramInitialization(IAudiologyInstrument instrument, int memoryIndex)
        {
            // stub for derived engine
        }

        #endregion //IBestFitMembers

        public void Dispose()
        {
            //Break the reference to all events
            ChangingReserveGainEvent = null;
            DiagnosticEvent = null;
            UseOptimizedTargetCurvesEvent = null;

            if (null != m_BestFitAdjustments)
            {
                m_BestFitAdjustments.Clear();
                m_BestFitAdjustments = null;
            }
        }

    }
}
