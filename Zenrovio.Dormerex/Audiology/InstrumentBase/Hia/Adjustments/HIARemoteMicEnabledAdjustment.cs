using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Audiology Gesture adjustment that will be enabled the RemoteMic UserControlFunction.
    /// </summary>
    /// <seealso cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.HIAInstrumentAdjustmentBase" />
    /// <seealso cref="Zenrovio.Hia.Audiology.Instrument.ICrosBiCrosAdjustment" />
    /// <remarks>
    /// You can enable a UserControlFunction, but this is the only way to cause the PWws to change behavior based on if
    /// the RemoteMic UserControlFunction is enabled.
    /// </remarks>
    public class HIARemoteMicEnabledAdjustment : HIAInstrumentAdjustmentBase,
        Instrument.ICrosBiCrosAdjustment
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HIARemoteMicEnabledAdjustment" /> class.
        /// </summary>
        public HIARemoteMicEnabledAdjustment()
        {
            m_name = "RemoteMicEnabled";
            // On/off undo text suits the two positions, 0 and 1, that this adjustment maps to the
            // remote mic bit.
            m_undoTextType = Instrument.UndoTextType.On_Off;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.RemoteMicToolTip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.RemoteMicUndoText);
        }

        #region Members

        /// <summary>
        /// Gets the type of the adjustment.
        /// </summary>
        /// <value>
        /// The type of the adjustment.
        /// </value>
        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Gesture; }
        }

        #endregion

        #region Protected Routines

        /// <summary>
        /// This protected function is automatically called when a new parent instrument sets a memory in its collection,
        /// just after the parent instrument is set.
        /// This function must be included in the inherited version.
        /// </summary>
        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument) m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            // The taper must be assigned first, because the performance list is built from it.
            CalculateAndSetPerformanceString(m_position);
        }
             
        /// <summary>
        /// This protected function calculates the performance string based on the taper and then calls the base class
        /// function SetPerformanceString to actually set the performance string property.
        /// </summary>
        /// <param name="position">The new position that was requested.</param>
        protected void CalculateAndSetPerformanceString(int position)
        {
            if (m_performanceListFilled == false)
            {
                m_performanceStringList = ((HIAInstrument) m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
        }

        /// <summary>
        /// This protected function is automatically called when the base class uses its SetPositionInternally function.
        /// This function must be included in the inherited version.
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// This protected function is automatically called when the base class uses its SetPositionExternally function.
        /// This function must be included in the inherited version.
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// This protected function is automatically called when the sync function is called.
        /// This function must be included in the inherited version.
        /// </summary>
        /// <param name="trusted">if set to <c>true</c> [trusted].</param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            var bitValue = Value;
            // This initial value is always overwritten by the next statement.
            double testValue = double.MinValue;

            // The effective value is 1.0 only if the definition supports the remote mic feature
            // and the MDA bit is set, otherwise 0.0. On an unsupported definition an untrusted
            // sync therefore drives the position to 0 and clears the bit.
            testValue = Convert.ToDouble(((HIAInstrument)this.ParentInstrument).Definition.SupportsAudiologyFeature(Definition.AudiologyFeature.RemoteMicEnabled) && FittingMDABitValue, CultureInfo.InvariantCulture);

            var intValue = Position;
            var testPosition = Taper.FindNearestPositionForValue(testValue);

            if (intValue == testPosition)
            {
                if (trusted == false)
                {
                    // Position agrees, but the stored value may not. An untrusted sync then
                    // rewrites the MDA bit.
                    if (bitValue != testValue)
                    {
                        OnSetPositionInternally(
                            new AdjustmentPositionChangeAttemptedEventArgs(intValue,
                                testPosition, testPosition));
                    }
                }
            }
            else
            {
                if (trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(testPosition);
                    // A trusted sync skips the parameter write, so the label is refreshed here
                    // explicitly.
                    CalculateAndSetPerformanceString(testPosition);
                }
                else
                {
                    SetPositionInternally(testPosition);
                }
            }
        }

        #endregion

        #region Private Routines

        /// <summary>
        /// Do not call directly.
        /// Changes the things that affect myself.
        /// This routine gets called by several OnSetPosition___ routines.
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Any non-zero position sets the bit; 0 clears it.
            FittingMDABitValue = Convert.ToBoolean(e.NewPosition, CultureInfo.InvariantCulture);

            //Have to refresh this since the instrument no longer refreshes itself when the enable remote mic setting is set
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// Do not call directly.
        /// Changes the things that affect other adjustments.
        /// This routine gets called by several OnSetPosition___ routines.
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Position 1 means turned on: streaming mic preferences are restored to their
            // defaults, then auto-streaming is turned on for the remote mic.
            if (e.NewPosition == 1)
            {
                foreach (var memory in ParentInstrument.GetAllMemories())
                {
                    // Only memories other than the MiniMobile memory whose audio streaming microphone
                    // enabled preference is currently off are reset to the default state, so the
                    // MiniMobile memory keeps its own preference.

                    if ((memory.MemoryEnvironment != MemoryEnvironment.MiniMobile) &&
                        ((HIAAudioStreamingMicrophoneEnabledPerMemory) memory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"]).Enabled == false)
                    {
                        CommonAdjustmentFunctions.SetAudioStreamingMicEnabledToDefault(memory, true);
                    }
                }

                SyncAutoStreamerEnabled((HIAInstrument) ParentInstrument, true);
            }
            else
            {
                // Per-memory mic streaming is cleared only when neither the cell phone device nor
                // MiniMobile still needs it.
                if (AreOtherPerMemoryMicrophoneStreamersEnabled() == false)
                {
                    // The as-cast returns null if the adjustment is absent or of another type;
                    // that case is treated as audio streaming off inside the loop.
                    var audioStreamingAdjustment = ParentInstrument.Adjustments["AudioStreamingEnabled"] as HIAAudioStreamingEnabled;

                    //--- uncheck ASMicEnabled for any memories checked
                    foreach (var memory in ParentInstrument.GetAllMemories().Where(mem => mem.Enabled))
                    {
                        var audioStreamingMicEnabledPerMemoryAdjustment =
                            memory.Adjustments["AudioStreamingMicrophoneEnabledPerMemory"] as HIAAudioStreamingMicrophoneEnabledPerMemory;

                        // With audio streaming on, telephone memories are cleared, and other
                        // memories only when their streaming override is on. With streaming off,
                        // every memory whose mic streaming is enabled is cleared.
                        if (audioStreamingAdjustment != null && audioStreamingAdjustment.Position == 1)
                        {
                            // First throws if the memory's environment list lacks its own
                            // environment.
                            if (CommonAdjustmentFunctions.IsAnyTypeOfTelephone(memory.GetEnvironmentList().First(o => o.MemoryEnvironment == memory.MemoryEnvironment).MemoryEnvironment))
                            {
                                if (audioStreamingMicEnabledPerMemoryAdjustment.Enabled)
                                {
                                    CommonAdjustmentFunctions.SetAudioStreamingMicEnabledToDefault(memory, false);
                                }
                            }
                            else if (memory.Adjustments["AudioStreamingOverrideEnabled"].Position == 1 && audioStreamingMicEnabledPerMemoryAdjustment.Enabled)
                            {
                                CommonAdjustmentFunctions.SetAudioStreamingMicEnabledToDefault(memory, false);
                            }
                        }
                        else if (audioStreamingMicEnabledPerMemoryAdjustment.Enabled)
                        {
                            CommonAdjustmentFunctions.SetAudioStreamingMicEnabledToDefault(memory, false);
                        }
                    }
                }

                // Auto-streaming is synced off for the remote mic even when per-memory settings
                // were kept.
                SyncAutoStreamerEnabled((HIAInstrument) ParentInstrument, false);
            }
        }

        /// <summary>
        /// Determines whether are other per memory microphone streamers enabled.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if are other per memory microphone streamers enabled; otherwise, <c>false</c>.
        /// </returns>
        protected virtual bool AreOtherPerMemoryMicrophoneStreamersEnabled()
        {
            // The null-conditional lets a missing adjustment compare as null, which is not 1, so
            // it counts as disabled.
            bool isCellPhoneEntertainmentDeviceEnabled = ((IPositionAdjustment) ParentInstrument.Adjustments["CellPhoneEntertainmentDeviceEnabled"])?.Position == 1;

            if (isCellPhoneEntertainmentDeviceEnabled == false)
            {
                var miniMobileEnabled = ParentInstrument.Adjustments["MiniMobileEnabled"];
                // A missing MiniMobile adjustment counts as disabled.
                return miniMobileEnabled != null ? miniMobileEnabled.Position == 1 : false;
            }

            return true;
        }
        
        /// <summary>
        /// Turn on or off the Auto Stream enabled adjustment
        /// </summary>
        /// <remarks>
        /// This has been added to assist Remote Mic.  Will examine the status
        /// of the MiniMobile and Remote Mic and sync the Auto Stream Enabled
        /// adjustment
        /// </remarks>
        protected virtual void SyncAutoStreamerEnabled(HIAInstrument hiaInstrument, bool turnOn)
        {
            HIAAutoStreamingEnabledAdjustment autoStreamAdjustment =
                hiaInstrument.Adjustments["AutoStreamingEnabled"] as HIAAutoStreamingEnabledAdjustment;

            if (autoStreamAdjustment != null)
            {
                // The auto-streaming adjustment weighs the remote mic together with other
                // streamers; a missing adjustment is skipped.
                autoStreamAdjustment.SyncAutoStreamerEnabled(hiaInstrument, HIAAutoStreamingEnabledAdjustment.AudioStreamers.RemoteMic, turnOn);
            }
        }

        #endregion

        /// <summary>
        /// Gets the supported cros bi cros device types.
        /// </summary>
        /// <value>
        /// The supported cros bi cros device types.
        /// </value>
        public IEnumerable<Definition.CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            get
            {
                return new[]
                {
                    Definition.CrosBiCrosDeviceType.None,
                    Definition.CrosBiCrosDeviceType.Slave
                };
            }
        }
        
        /// <summary>
        /// Gets the fitting mda of the parent instrument.
        /// </summary>
        /// <returns>The fitting mda.</returns>
        protected IFittingMdaV2 GetFittingMDA()
        {
            // The fitting MDA must implement IFittingMdaV2, or this cast throws.
            return (IFittingMdaV2)ParentInstrument.FittingMDA;
        }
        
        /// <summary>
        /// Gets or sets a value indicating whether the remote mic is enabled in the fitting mda.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the remote mic is enabled in the fitting mda; otherwise, <c>false</c>.
        /// </value>
        protected virtual bool FittingMDABitValue
        {
            get
            {
                return GetFittingMDA().RemoteMicEnabled;
            }
            
            set
            {
                GetFittingMDA().RemoteMicEnabled = value;
            }
        }
    }
}
