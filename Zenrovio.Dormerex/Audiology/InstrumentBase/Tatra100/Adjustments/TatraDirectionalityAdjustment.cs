namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    using System;
    using System.Globalization;
    using System.Linq;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Engineering.Instrument;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;

    /// <summary>
    /// This adjustment sets the directionality for Tatra.
    /// </summary>
    public class TatraDirectionalityAdjustment : HIADirectionalityAdjustment
    {
        /// <summary>
        /// This holds the memory subscribed to, so the handler can be detached from that same
        /// memory on dispose.
        /// </summary>
        IMemory _subscribedMemory = null;
        /// <summary>
        /// The name of the taper to be used for the adjustment.
        /// </summary>
        public override string TaperName
        {
            get
            {
                // Two-position support takes precedence; four positions also need music
                // performance mode, otherwise the generic taper is used.
                if (ParentMemory.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.TwoPosDirectionalitySupport))
                {
                    return "TwoPositionDirectionality";
                }
                else if (ParentMemory.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.FourPosDirectionalitySupport) && ParentMemory.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MusicPerformanceModeSupport))
                {
                    return "FourPositionDirectionality";
                }
                else
                {
                    return "Directionality";
                }
            }
        }

        /// <summary>
        /// Called when the position is to be internally set.
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Internal sets update only this adjustment's firmware, so they do not cascade back
            // into the dependent adjustments.
            this.ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Called when the position is to be set by us (in the usual adjustment view)
        /// </summary>
        /// <param name="e">The event args.</param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.ChangeThingsThatAffectMyself(e);
            // Run after the firmware writes so dependents see the final NewPosition.
            this.ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Gets the correct taper for this adjustment
        /// </summary>
        protected override void GetAdjustmentsTaper()
        {
            // The taper depends on instrument features through TaperName, so it must be resolved
            // from the parent instrument.
            this.m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(TaperName);
        }

        /// <summary>
        /// Changes the things that affect this adajustment
        /// </summary>
        /// <param name="e">The event args.</param>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var instrument = (HIAInstrument)this.ParentMemory.ParentInstrument;

            MemoryTypeID memoryTypeID = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentMemory.MemoryIndex);

            // In music memories a disabled position is rejected by keeping the old one.
            if (ParentMemory.IsMusicMECOMemory() && !Taper.EnabledStates[e.NewPosition])
                e.NewPosition = e.OldPosition;

            // When direct audio input is at FullForward or FixedDirectional, the position is
            // forced to Adaptive and any earlier choice is overridden.
            HIADirectAudioInputAdjustment da = ParentMemory.Adjustments["DirectAudioInput"] as HIADirectAudioInputAdjustment;
            if (da != null && (da.Position == Directionality.FullForward || da.Position == Directionality.FixedDirectional))
            {
                // Don't test static adjustments for those values, they are mutually exclusive.
                e.NewPosition = Directionality.Adaptive;
            }

            // A fixed directional instrument overrides every earlier rule, so this check must stay
            // last.
            if (instrument.IsFixedDirectional)
                e.NewPosition = Directionality.FixedOmni;

            // Set 2 - 4 Position
            var pdirallval = Taper[e.NewPosition];
            // Taper[NewPosition] gives the firmware value, so the position must be valid for the
            // current taper.
            instrument.SetParamValue(memoryTypeID, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.FP_2_4_POS_DIRECTIONAL_TATRA, pdirallval);

            // Set 4 - FullForward Position
            var fullForwardDirectionalVal = e.NewPosition == Directionality.FullForward ? 1.0 : 0.0;
            // The flag is 1 only for FullForward and 0 for every other position.
            instrument.SetParamValue(memoryTypeID, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.FP_4_FULLFWD_DIRECTIONAL_TATRA, fullForwardDirectionalVal);

            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// Changes the things that affect other adjustments
        /// </summary>
        /// <param name="e">The event args.</param>
        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Returns early because dependent adjustments are looked up through the parent memory.
            if (this.ParentMemory == null)
            {
                return;
            }

            if (this.ParentMemory.ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.FeedbackCancellationSupport))
            {
                // A direct cast throws if the entry is a different type, unlike the as-casts used
                // elsewhere.
                HIAFeedbackCancellationAdjustment feedbackCancellationAdjustment = (HIAFeedbackCancellationAdjustment)this.ParentMemory.Adjustments["FeedbackCancellation"];
                if (feedbackCancellationAdjustment != null)
                {
                    // Feedback cancellation's allowed positions depend on directionality, so they
                    // are recomputed here.
                    feedbackCancellationAdjustment.RefreshTaperEnabledStates();
                }
            }

            HIADirectionalityPlusAdjustment directionalityPlusAdj = this.ParentMemory.Adjustments["DirectionalityPlus"] as HIADirectionalityPlusAdjustment;
            if (directionalityPlusAdj != null)
            {
                switch (e.NewPosition)
                {
                    // DDA and disabled for Tatra
                    case Directionality.Adaptive:
                    case Directionality.FixedOmni:
                        {
                            // DirectionalityPlus is forced OFF before being disabled so it does
                            // not stay active while locked.
                            directionalityPlusAdj.SetPositionInternally(DirectionalityPlus.OFF);
                            directionalityPlusAdj.Enable(false);
                            break;
                        }
                    case Directionality.FixedDirectional:
                    case Directionality.FullForward:
                        {
                            directionalityPlusAdj.Enable(true);
                            break;
                        }

                    // Any position outside the four handled ones throws, including values from a
                    // taper with extra positions.
                    default:
                        throw new AudiologyException(
                            string.Format(
                                CultureInfo.CurrentCulture, 
                                "The number {0} is not a valid position for the Directionality adjustment.", 
                                e.NewPosition));
                }
            }
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            _subscribedMemory = ParentMemory;
            // Detached in PerformDispose; without that the memory keeps this adjustment alive.
            _subscribedMemory.MemoryEnvironmentPartiallyChanged += new MemoryEnvironmentChangeEventHandler(ParentMemory_MemoryEnvironmentPartiallyChanged);
            // Order matters: unlink first, then correct the position, then restrict the enabled
            // states.
            EnsureLinkedMemories();
            EnsurePosition();
            RefreshEnabledStates();
        }

        protected void ParentMemory_MemoryEnvironmentPartiallyChanged(IMemory memory, MemoryEnvironment newenvironment, MemoryEnvironment oldenvironment)
        {
            var adj = memory.Adjustments["Directionality"];
            // Music-memory status can change with the environment, so all three checks are rerun.
            EnsureLinkedMemories();
            EnsurePosition();
            RefreshEnabledStates();
        }

        /// <summary>
        /// Behavior of music memories is that only adaptive is allowed. (I.e. the memories are always linked
        /// in terms of directionality.)  This method ensures that, if any xml files have been cobbled to allow
        /// music memories to be different, we force to match the (invisible anymore) memory zero.
        /// </summary>
        private void EnsureLinkedMemories()
        {
            var musicMemory = ParentMemory;
            if (!musicMemory.IsMusicMECOMemory())
                return;
            
            // Removing the memory from the linked set keeps linked edits from pushing non-adaptive
            // positions into it.
            if (musicMemory.ParentInstrument.Memories.LinkedMemories.Contains(musicMemory))
                musicMemory.ParentInstrument.Memories.LinkedMemories.Remove(musicMemory);
        }

        /// <summary>
        /// Ensures that the position of this adjustment is adaptive when in music memories and it previously was not.
        /// </summary>
        protected virtual void EnsurePosition()
        {
            if (!ParentMemory.IsMusicMECOMemory())
                return;

            // This behavior was added specifically for Tatra, for MECO purple. Other theory was MECO device in a music memory should never be allowed
            // to disable directionality in programming, as doing so would defeat the value of music memories when the customer is outside of their home office, doing a
            // lot of PRESuming in programming, and only remember/realize later they don't have directionality in their music memory.
            // When we move this behavior to UpDown, it may be better to alter to to revert to adaptive every time you switch the memory, so you don't need
            // to keep changing back to adaptive, although that wouldn't be a bad thing either.

            int position = Position;
            // Only the two directional positions are reset; FixedOmni and Adaptive are left as
            // they are.
            if (position == Directionality.FixedDirectional || position == Directionality.FullForward)
                Position = Directionality.Adaptive;
        }

        public override void RefreshEnabledStates()
        {
            // Nothing is done until a taper with enabled states exists.
            if (Taper == null || Taper.EnabledStates == null)
                return;

            // Ensure that your try to access a position stating IsEnabled is disabled.
            var states = Taper.EnabledStates.ToArray();
            var cnt = states.Length;
            // The check guards against tapers with fewer positions, such as two-position ones,
            // where these indices do not exist.
            if (Directionality.FixedDirectional < cnt && Directionality.FullForward < cnt)
            {
                var enabled = !ParentMemory.IsMusicMECOMemory();
                states[Directionality.FixedDirectional] = enabled;
                states[Directionality.FullForward] = enabled;
                // The array is reassigned as a whole so the taper sees the change; editing a copy
                // alone would have no effect.
                Taper.EnabledStates = states;
            }
        }

        protected override void PerformDispose()
        {
            if (_subscribedMemory != null)
            {
                // The handler is detached from the stored memory, which may no longer be
                // ParentMemory.
                _subscribedMemory.MemoryEnvironmentPartiallyChanged -= new MemoryEnvironmentChangeEventHandler(ParentMemory_MemoryEnvironmentPartiallyChanged);
                _subscribedMemory = null;
            }
            base.PerformDispose();
        }
    }
}
