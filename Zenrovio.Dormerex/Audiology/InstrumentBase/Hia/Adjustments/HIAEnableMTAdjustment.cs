using System.Text;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Turns microphone-plus-telecoil on or off. It only has an effect when the telecoil or
    /// autocoil adjustment is On, and it drives mic mute, telecoil mic attenuation and feedback
    /// cancellation.
    /// </summary>
    public class HIAEnableMTAdjustment : HIAMemoryAdjustmentBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HIAEnableMTAdjustment"/> class.
        /// </summary>
        public HIAEnableMTAdjustment()
            : base()
        {
            m_name = AdjustmentName.EnableMT;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.EnableMTTooltip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.EnableMTUndoDescription);
        }

        /// <summary>
        /// Gets the adjustment type.
        /// </summary>
        /// <value>The adjustment type.</value>
        public override AdjustmentType AdjustmentType
        {
            get
            {
                return AdjustmentType.Fitting;
            }
        }

        protected override void OnParentSet()
        {
            m_taper = HIAParentInstrument.TaperLookup.GetAdjustmentTaper(m_name);

            // The performance string is set straight away so it reflects the starting position
            // before any sync has run.
            CalculateAndSetPerformanceString(m_position);
        }

        /// <summary>
        /// Called when [sync position with parameters].
        /// </summary>
        /// <param name="trusted">if set to <c>true</c> [trusted].</param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // This adjustment reads no device parameter of its own, so syncing only refreshes the
            // displayed string.
            CalculateAndSetPerformanceString(m_position);
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        { 
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Makes changes in other adjustments needed when changes to this adjustment
        /// are triggered within itself. Does not recurse through possible changes to
        /// other adjustments.
        ///
        /// e.g. When the user changes this adjustment, this function makes the necessary
        /// changes that pertain to this adjustment and any adjustment that it affects.
        /// . Mic Mode mute is lifted if when needed
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // A direct cast throws if the adjustment exists but is not an IPositionAdjustment. The
            // autocoil adjustment is cast later, only after its null check.
            IPositionAdjustment telecoilEnabled = (IPositionAdjustment)this.ParentMemory.Adjustments[AdjustmentName.TelecoilEnabled];
            IAdjustment autocoilEnabled = this.ParentMemory.Adjustments[AdjustmentName.AutocoilEnabled];
            
            if ((telecoilEnabled == null) && (autocoilEnabled == null))
            {
                // At least one coil adjustment must exist for this adjustment to mean anything.
                // With both missing, the state is treated as a configuration error.
                throw new AudiologyException("TelecoilEnabled or AutocoilEnabled Adjustment cannot be found.  It should be present when the EnableMT Adjustment is present.");
            }
            if (((telecoilEnabled != null) && (telecoilEnabled.Position == (int)OnOffPosition.On)) || ((autocoilEnabled != null) && (((IPositionAdjustment)autocoilEnabled).Position == (int)OnOffPosition.On)))
            {
                // Off mutes the microphones and On unmutes them. In other words, with the coil
                // active, turning MT off leaves telecoil only.
                SetParentMemoryMicMode(e.NewPosition == (int)(OnOffPosition.Off));
            }
            else
            {
                // With no coil on, the change is refused and the old position is kept. The
                // performance string is not refreshed because nothing changed.
                e.NewPosition = e.OldPosition;
                return;
            }

            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// Sets the parent memory mic mode.
        /// </summary>
        /// <param name="mute">if set to <c>true</c> [mute].</param>
        private void SetParentMemoryMicMode(bool mute)
        {
            // While disabled, this adjustment must not override the memory's mic mode.
            if (!Enabled)
            {
                return;
            }

            ParentMemory.MicMode = mute ? MicMode.StaticMicMute : MicMode.StaticMicUnmute;
        }

        /// <summary>
        /// Makes changes in other adjustments needed when changes to this adjustment
        /// are triggered by other elements (not this adjustment).  Typically starts a
        /// reverse sync.  Recusion through possible changes should be recursed to all
        /// affected adjustments.
        ///
        /// e.g. When the user changes this adjustment, this function makes the necessary
        /// changes that pertain to this adjustment and any adjustment that it affects.
        /// . He-set the FeedbackCancellation adjustment in appropriate cases
        /// </summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAFeedbackCancellationAdjustment fbc = ParentMemory.Adjustments[AdjustmentName.FeedbackCancellation] as HIAFeedbackCancellationAdjustment;
            HIADirectAudioInputAdjustment directaudioinput = ParentMemory.Adjustments[AdjustmentName.DirectAudioInput] as HIADirectAudioInputAdjustment;

            // Set TelecoilMicAttenuation based on the EnableMT adjustment
            HIATelecoilMicAttenuationAdjustment telecoilMicAttn = ParentMemory.Adjustments["TelecoilMicAttenuation"] as HIATelecoilMicAttenuationAdjustment;
            if (null != telecoilMicAttn)
            {
                // If it's enabled, we want 'Speech'. If not, use 'Off'
                int valueToSet = (e.NewPosition == (int)OnOffPosition.On) ? (int)TelecoilMicAttenuationAdjustment.TelecoilMicAttenSetting.Speech : (int)TelecoilMicAttenuationAdjustment.TelecoilMicAttenSetting.Off;
                // On maps to Speech attenuation and Off maps to no attenuation. This runs before
                // feedback cancellation is handled, whatever the direct audio input state.
                telecoilMicAttn.SetPositionInternally(valueToSet);
            }

            // User input should override mute - if AudioInput is on in the FPP and Mic Algorithms are off, ignore the
            // mute in the Adjustment Page
            if(null != directaudioinput &&
                (directaudioinput.Position == (int)DirectAudioInputAdjustment.DirectAudioInputMode.AllAlgorithmsOn
                    || directaudioinput.Position == (int)DirectAudioInputAdjustment.DirectAudioInputMode.MicsOffAdjustmentsOn))
            {
                // If direct audio input is on, disable feedback cancellation
                if(null != fbc)
                {
                    // Direct audio input wins over MT: feedback cancellation is forced off and
                    // locked even when MT is On.
                    fbc.SetPositionInternally(0);
                    fbc.SetEnabledInternal(false);
                }
            }
            else if(e.NewPosition == (int)OnOffPosition.On)
            {
                // If direct audio input is off, but enable MT is on, re-enable feedback cancellation
                if(null != fbc)
                {
                    // Always return to High Sensitivity
                    if (0 == fbc.Position)
                    {
                        // Cancellation is only forced back to 1 if it was at 0. Any other non-zero
                        // position the user picked is kept.
                        fbc.SetPositionInternally(1);

                        // Set FBC Sensitivity position to High Sensitivity
                        if (null != ParentMemory.Adjustments[AdjustmentName.FeedbackCancellationSensitivity])
                        {
                            HIAFBCSensitivityAdjustment fbcSensitivity = (HIAFBCSensitivityAdjustment)ParentMemory.Adjustments[AdjustmentName.FeedbackCancellationSensitivity];
                            // Sensitivity is reset to position 0 (high) only when cancellation is
                            // being revived from off. Its taper states are then refreshed to match
                            // the new On state.
                            fbcSensitivity.SetPositionInternally(0);
                            fbcSensitivity.RefreshTaperEnabledStates();
                        }
                    }

                    // Enabled in every case when MT is On, even if it was already at a non-zero
                    // position.
                    fbc.SetEnabledInternal(true);
                }
            }
            else
            {
                // If direct audio input is off and enable MT is off, disable feedback cancellation
                if(null != fbc)
                {
                    fbc.SetPositionInternally(0);
                    // Without MT and without direct audio input, cancellation is zeroed and
                    // locked, the same as the direct audio input branch.
                    fbc.SetEnabledInternal(false);
                }
            }
        }

        /// <summary>
        /// Calculates and sets performance string.
        /// </summary>
        /// <param name="position">Performance to set.</param>
        private void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = HIAParentInstrument.TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
        }
    }
}
