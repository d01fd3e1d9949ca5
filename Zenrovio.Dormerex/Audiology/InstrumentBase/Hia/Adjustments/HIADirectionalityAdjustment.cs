/*
 * Maps a memory's directionality position (0 to 3) onto firmware parameters and keeps the
 * dependent adjustments in line: directional low-frequency roll-off, DirectionalityPlus and
 * feedback cancellation. TaperName picks which taper to load from the instrument definition and
 * the instrument-level AADAvailable position. GetAdjustmentsTaper loads that taper and trims its
 * enabled states. An internal position change writes only this memory's parameters, while an
 * external one also pushes state into the other adjustments. After a write or a sync, the
 * MaxOutput performance strings of every channel are cleared and a model-changed event is fired
 * for this memory. Performance strings are built lazily from the current taper and rebuilt after
 * RefreshTaperEnabledStates.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

    /// <summary>
    /// The HIADirectionalityAdjustment handles the directionality positions of a memory.
    /// </summary>
    public class HIADirectionalityAdjustment : HIAMemoryAdjustmentBase, IDirectionalityAdjustment
    {
        /// <summary>
        /// Starts enabled. The undo text and tooltip need the parent instrument's translated
        /// synonym, so they are set in OnParentSet rather than here.
        /// </summary>
        public HIADirectionalityAdjustment()
        {
            m_name = "Directionality";

            base.SetEnabled(true);

            m_undoTextType = UndoTextType.AdjustmentValueToString;
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Local; }
        }

        public virtual string TaperName
        {
            get
            {
                // Defaults to m_name, so the taper is "Directionality" unless a branch below
                // renames it. Example: an instrument with the automatic adaptive fixed feature and
                // AADAvailable at position 1 gets "AutomaticAdaptiveDirectionality".
                string taperName = m_name;

                // test this first to avoid an unbounded amount of checks
                if (m_parentInstrument.Definition.AudiologyInstrumentConfig.StyleID == 14 /*kAIStyleERIC*/ &&
                    m_parentInstrument.Definition.AudiologyInstrumentConfig.ProductFamilyGroup == ProductFamilyGroup.Enzo)
                { // C340 K312a erics have an additional, different taper
                    // Gives "DirectionalityK312ATR". This branch bypasses both feature checks
                    // below, even if the definition supports them.
                    taperName = m_name + "K312ATR";
                }
                else
                {
                    if (m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AutomaticAdaptiveFixedDirectionalityAvailable))
                    {
                        // Instrument-level adjustment. A missing entry, or any position other than
                        // 1, keeps the default taper name although the feature is supported.
                        IInstrumentAdjustment aadAdjustment = ParentMemory.ParentInstrument.Adjustments["AADAvailable"];
                        if (aadAdjustment != null && aadAdjustment.Position == 1)
                        {
                            taperName = "AutomaticAdaptive" + m_name;
                        }
                    }
                    else if (m_parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.ForwardFocusAvailableInvisibleGorilla))
                    {
                        // Only reached when the automatic adaptive fixed feature is absent, giving
                        // "TwoPositionDirectionality".
                        taperName = "TwoPosition" + m_name;
                    }
                }

                return taperName;
            }
        }

        protected override void OnParentSet()
        {
            // The base runs first so that m_parentInstrument is available. The taper must be
            // loaded before any performance string is built, because the list is filled from
            // m_taper.
            base.OnParentSet();
            this.GetAdjustmentsTaper();
            // The undo text is formatted with the current culture and the tooltip below with the
            // invariant culture. Both insert the instrument's translated DIR synonym.
            m_undoText = string.Format(CultureInfo.CurrentCulture, AudiologyTranslator.GetString(AudiologyStringKeys.DirectionalityUndoText), m_parentInstrument.GetTranslatedSynonym(Synonyms.DIR));
            m_ToolTipTextBase = string.Format(CultureInfo.InvariantCulture, AudiologyTranslator.GetString(AudiologyStringKeys.DirectionalityToolTip), m_parentInstrument.GetTranslatedSynonym(Synonyms.DIR));
        }

        /// <summary>
        /// This gets called by the Hearing Instrument...
        /// </summary>
        /// <param name="trusted"></param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // Sync reads no firmware value here. It only refreshes the performance string for the
            // stored position and then propagates the same invalidations a position change does.
            CalculateAndSetPerformanceString(m_position);

            // Assumes each channel of each memory holds an HIAMaxOutputAdjustment under
            // "MaxOutput". Their cached strings depend on directionality, so every memory is
            // cleared, not just this one.
            foreach (IMemory memory in m_parentInstrument.GetAllMemories())
            {
                foreach (IChannel channel in memory.Channels)
                {
                    ((HIAMaxOutputAdjustment)channel.Adjustments["MaxOutput"]).ClearCachedPerformanceStringsForBothHighAndLowFreq();
                }
            }

            ((HIAModelAdapter)m_parentInstrument.Model.ModelAdapter).ManuallyFireModelChangedEvent(ParentMemory.MemoryIndex);

            // The "as" cast means a missing feedback cancellation adjustment, or one of another
            // type, is simply skipped.
            var fbcAdj = ParentMemory.Adjustments["FeedbackCancellation"] as HIAFeedbackCancellationAdjustment;
            if (fbcAdj != null)
            {
                fbcAdj.RefreshTaperEnabledStates();
            }
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // An internal change stops after this memory's own parameters. Cross-adjustment rules
            // run only for external changes.
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            // Runs after the parameters are written, so dependents see the final, possibly
            // overridden e.NewPosition.
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        public void RefreshTaperEnabledStates()
        {
            // Reloads the taper because TaperName can change, for example when AADAvailable moves.
            // The filled flag is cleared before recalculating so the performance list is rebuilt
            // from the new taper instead of the cached one. TaperChanged is raised last.
            this.GetAdjustmentsTaper();
            m_performanceListFilled = false;
            CalculateAndSetPerformanceString(m_position);
            this.OnTaperChanged(EventArgs.Empty);
        }

        /// <summary>
        /// In this base class, this method does nothing.
        /// It gets called by derived class to RefreshEnabledStates
        /// in order ot support the TaperedInstruments that use some sort of super taper
        /// </summary>
        public virtual void RefreshEnabledStates()
        {
        }

        /// <summary>
        /// Sets the hidden Enabled property for this adjustment.
        /// </summary>
        /// <param name="enable">Indicates whether to enable or disable this adjustment.</param>
        public void SetEnabledToCallInternalMethod(bool enable)
        {
            SetEnabled(enable);
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument firmwareParameters = (HIAInstrument)ParentMemory.ParentInstrument;
            MemoryTypeID currentFirmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(ParentMemory.MemoryIndex);
            // Direct cast with a null check: a missing DirectAudioInput is tolerated, but one of
            // another type would throw.
            HIADirectAudioInputAdjustment directAudioInputAdjustment = (HIADirectAudioInputAdjustment)ParentMemory.Adjustments["DirectAudioInput"];
            if (directAudioInputAdjustment != null)
            {
                // DirectAudioInput positions 2 and 3 force directionality to position 0 regardless
                // of the requested one.
                if (directAudioInputAdjustment.Position == 3 /* PositionADIOnlyFixed */ ||
                    directAudioInputAdjustment.Position == 2 /* PositionADIOnlyAdaptive */)
                {
                    e.NewPosition = 0;
                }
            }

            // Checked after the DAI rule, so on a fixed-directional instrument position 1 wins.
            // Example: DAI at 3 sets 0, then this sets 1.
            if (firmwareParameters.IsFixedDirectional)
            {
                e.NewPosition = 1;
            }

            // The overrides are written back into e.NewPosition, so this taper value, the
            // parameter writes and the performance string all use the overridden position.
            double directionalityValue = this.Taper[e.NewPosition];

            // With the automatic adaptive fixed feature, the taper value is written as a single
            // choice parameter. Otherwise the position is translated into separate auto and fixed
            // enable flags.
            if (firmwareParameters.Definition.SupportsAudiologyFeature(AudiologyFeature.AutomaticAdaptiveFixedDirectionalityAvailable))
            {
                firmwareParameters.SetParamValue(
                    currentFirmwareMemory,
                    ParamIdentifier.DIRAPCHOICEI,
                    directionalityValue);
            }
            else
            {
                // A position outside 0 to 3 writes no parameters here but still reaches
                // CalculateAndSetPerformanceString below.
                switch (e.NewPosition)
                {
                    case 0:
                        firmwareParameters.SetParamValue(currentFirmwareMemory, ParamIdentifier.DIRAUTOENABLE, 0);
                        firmwareParameters.SetParamValue(currentFirmwareMemory, ParamIdentifier.DIRFIXENABLE, 0);

                        // DIRAMTRIO is touched only if this memory's definition declares it.
                        if (firmwareParameters.GetParamDefinition(currentFirmwareMemory, ParamIdentifier.DIRAMTRIO, 0) != null)
                        {
                          if (firmwareParameters.Definition.AudiologyInstrumentConfig.ProductFamily.IsGorillaProductFamily())
                          {
                            firmwareParameters.SetParamValue(currentFirmwareMemory, ParamIdentifier.DIRAMTRIO, 0);
                          }
                          else
                          {
                            // Non-Gorilla families reset DIRAMTRIO only when it is above 0.9.
                            // Example: 0.999 left by a fixed selection becomes 0, while 0.5 is
                            // left as is.
                            if (firmwareParameters.GetParamValue(currentFirmwareMemory, ParamIdentifier.DIRAMTRIO, 0) > .9)
                            {
                                firmwareParameters.SetParamValue(currentFirmwareMemory, ParamIdentifier.DIRAMTRIO, 0);
                            }
                          }
                        }
          
                        break;
                    case 1:
                    // Positions 1 and 3 write identical parameters: auto 0, fixed 1, DIRAMTRIO
                    // 0.999 when defined.
                    case 3:
                        firmwareParameters.SetParamValue(currentFirmwareMemory, ParamIdentifier.DIRAUTOENABLE, 0);
                        firmwareParameters.SetParamValue(currentFirmwareMemory, ParamIdentifier.DIRFIXENABLE, 1);
                        if (firmwareParameters.GetParamDefinition(currentFirmwareMemory, ParamIdentifier.DIRAMTRIO, 0) != null)
                        {
                            firmwareParameters.SetParamValue(currentFirmwareMemory, ParamIdentifier.DIRAMTRIO, .999);
                        }
 
                        break;
                    // Position 2 enables auto and clears fixed. DIRAMTRIO then depends on family:
                    // 0 for Gorilla, 0.999 otherwise.
                    case 2:
                        firmwareParameters.SetParamValue(currentFirmwareMemory, ParamIdentifier.DIRAUTOENABLE, 1);
                        firmwareParameters.SetParamValue(currentFirmwareMemory, ParamIdentifier.DIRFIXENABLE, 0);

                        if (firmwareParameters.GetParamDefinition(currentFirmwareMemory, ParamIdentifier.DIRAMTRIO, 0) != null)
                        {
                          if (firmwareParameters.Definition.AudiologyInstrumentConfig.ProductFamily.IsGorillaProductFamily())
                          {
                            firmwareParameters.SetParamValue(currentFirmwareMemory, ParamIdentifier.DIRAMTRIO, 0);
                          }
                          else
                          {
                            firmwareParameters.SetParamValue(currentFirmwareMemory, ParamIdentifier.DIRAMTRIO, .999);
                          }
                        }

                        break;
                }
            }
            // Uses e.NewPosition, which may differ from the requested position after the overrides
            // above.
            CalculateAndSetPerformanceString(e.NewPosition);

            // Same invalidation and model event as in OnSyncPositionWithParameters, repeated here
            // because this runs for both internal and external changes.
            foreach (IMemory memory in m_parentInstrument.GetAllMemories())
            {
                foreach (IChannel channel in memory.Channels)
                {
                    ((HIAMaxOutputAdjustment)channel.Adjustments["MaxOutput"]).ClearCachedPerformanceStringsForBothHighAndLowFreq();
                }
            }
            ((HIAModelAdapter)m_parentInstrument.Model.ModelAdapter).ManuallyFireModelChangedEvent(ParentMemory.MemoryIndex);  
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // With no parent memory, no other adjustment is changed.
            if (ParentMemory != null)
            {
                IAudiologyInstrument parentInstrument = ParentMemory.ParentInstrument;
                if (parentInstrument != null)
                {
                    AudiologyInstrumentConfig discriminators = parentInstrument.Definition.AudiologyInstrumentConfig;

                    // Lucerne and Plateau set the roll-off from the fitting and return early. For
                    // them, the feedback cancellation refresh and the DirectionalityPlus handling
                    // below are skipped.
                    if (discriminators.ProductFamilyGroup == ProductFamilyGroup.Lucerne ||
                        discriminators.ProductFamilyGroup == ProductFamilyGroup.Plateau)
                    {
                        HIADirectionalLowFrequencyRollOffAdjustment directionalLowFrequencyRollOffAdjustment = (HIADirectionalLowFrequencyRollOffAdjustment)this.ParentMemory.Adjustments["DirectionalLowFrequencyRollOff"];

                        if (directionalLowFrequencyRollOffAdjustment != null)
                        {
                            switch (e.NewPosition)
                            {
                                case 0:
                                case 3:
                                    directionalLowFrequencyRollOffAdjustment.SetPositionInternally(0);
                                    directionalLowFrequencyRollOffAdjustment.SetEnabledInternal(false);
                                    break;
                                case 1:
                                case 2:
                                    // Open-ear fittings get roll-off position 2, except Lucerne
                                    // with Pss shell and no RTOCM circuit feature, which falls
                                    // through to the audiogram rule.
                                    if (m_parentInstrument.Model.OpenEar &&
                                        (discriminators.ProductFamilyGroup != ProductFamilyGroup.Lucerne || discriminators.ShellCode != ShellCode.Pss || m_parentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.RTOCM)))
                                    {
                                        directionalLowFrequencyRollOffAdjustment.SetPositionInternally(2);
                                    }
                                    else
                                    {
                                        // Reads the ATL curve of a copy of the audiogram for this
                                        // instrument's side. If it has no entry at key 500, the
                                        // roll-off position is left unchanged but still enabled
                                        // below.
                                        AudiogramCurve audiogramCurve = ((IFittingMdaV1)this.ParentMemory.ParentInstrument.FittingMDA).GetAudiogramCopy(true).GetATLCurve(this.ParentMemory.ParentInstrument.Side);
                                        if (audiogramCurve.ContainsKey(500))
                                        {
                                            // The cast truncates, so 40.9 becomes 40.
                                            int audiogramValue = (int)audiogramCurve[500].Value;
                                            
                                            // Example: 35 gives roll-off position 2, 55 gives 1,
                                            // and 70 or more gives 0.
                                            if (audiogramValue <= 40)
                                            {
                                                directionalLowFrequencyRollOffAdjustment.SetPositionInternally(2);
                                            }
                                            else if (audiogramValue > 40 && audiogramValue < 70)
                                            {
                                                directionalLowFrequencyRollOffAdjustment.SetPositionInternally(1);
                                            }
                                            else
                                            {
                                                directionalLowFrequencyRollOffAdjustment.SetPositionInternally(0);
                                            }
                                        }
                                    }

                                    directionalLowFrequencyRollOffAdjustment.SetEnabledInternal(true);
                                    break;
                                default:
                                    // Only positions 0 to 3 are accepted. Any other value throws
                                    // after this memory's parameters have already been written.
                                    throw new AudiologyException(string.Format(CultureInfo.CurrentCulture, "The number {0} is not a valid position for DirectionalEnabled.", e.NewPosition));
                            }
                        }

                        return;
                    }
                }

                // For other families, positions 0 and 3 reset and disable the roll-off. Positions
                // 1 and 2 only enable it and keep its current position.
                HIADirectionalLowFrequencyRollOffAdjustment directionalLowFrequencyRollOffAdjustment2 = (HIADirectionalLowFrequencyRollOffAdjustment)this.ParentMemory.Adjustments["DirectionalLowFrequencyRollOff"];

                if (directionalLowFrequencyRollOffAdjustment2 != null)
                {
                    switch (e.NewPosition)
                    {
                        case 0:
                        case 3:
                            directionalLowFrequencyRollOffAdjustment2.SetPositionInternally(0);
                            directionalLowFrequencyRollOffAdjustment2.SetEnabledInternal(false);
                            break;
                        case 1:
                        case 2:
                            directionalLowFrequencyRollOffAdjustment2.SetEnabledInternal(true);
                            break;
                        default:
                            throw new AudiologyException(string.Format(CultureInfo.CurrentCulture, "The number {0} is not a valid position for DirectionalEnabled.", e.NewPosition));
                    }
                }

                // the position of FBC affects the value of the taper
                if (parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AutomaticAdaptiveFixedDirectionalityAvailable))
                {
                    ((HIAFeedbackCancellationAdjustment)(this.ParentMemory.Adjustments["FeedbackCancellation"])).RefreshTaperEnabledStates();
                }

                // DirectionalityPlus is enabled only at position 2. Every other valid position
                // resets it to 0 and disables it.
                HIADirectionalityPlusAdjustment directionalityPlusAdjustment = (HIADirectionalityPlusAdjustment)ParentMemory.Adjustments["DirectionalityPlus"];
                if (directionalityPlusAdjustment != null)
                {
                    switch (e.NewPosition)
                    {
                        case 0:
                        case 1:
                        case 3:
                            directionalityPlusAdjustment.SetPositionInternally(0);
                            directionalityPlusAdjustment.SetEnabledInternal(false);
                            break;
                        case 2:
                            directionalityPlusAdjustment.SetEnabledInternal(true);
                            break;
                        default:
                            throw new AudiologyException(string.Format(CultureInfo.CurrentCulture, "The number {0} is not a valid position for the Directionality adjustment.", e.NewPosition));
                    }
                }
            }
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            // Mirrors the position rules above: the roll-off is enabled only while this adjustment
            // is enabled and at position 1 or 2.
            HIADirectionalLowFrequencyRollOffAdjustment directionalLowFrequencyRollOffAdjustment = (HIADirectionalLowFrequencyRollOffAdjustment)this.ParentMemory.Adjustments["DirectionalLowFrequencyRollOff"];
            if (directionalLowFrequencyRollOffAdjustment != null)
            {
                if (m_enabled)
                {
                    if (m_position == 0 || m_position == 3)
                    {
                        directionalLowFrequencyRollOffAdjustment.SetEnabledInternal(false);
                    }
                    else
                    {
                        directionalLowFrequencyRollOffAdjustment.SetEnabledInternal(true);
                    }
                }
                else
                {
                    directionalLowFrequencyRollOffAdjustment.SetEnabledInternal(false);
                }
            }

            // Dependent states are set before the base raises its own handling.
            base.OnEnabledChanged(e);
        }

        protected void CalculateAndSetPerformanceString(int position)
        {
            // The list is filled once per taper. RefreshTaperEnabledStates clears the flag so a
            // changed TaperName takes effect.
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)this.m_parentInstrument).TaperLookup.FillPerformanceStringList(this.TaperName, m_taper);
                m_performanceListFilled = true;
            }

            // Indexed by position, so the position must lie within the list built from the taper.
            base.SetPerformanceString(m_performanceStringList[position]);
        }

        /// <summary>
        /// gets the adjustment's taper
        /// </summary>
        /// <remarks>
        /// this is meant to be overriden by derived classes that need to do some "sniffing" 
        /// of the instrument to change the applied taper
        /// </remarks>
        protected virtual void GetAdjustmentsTaper()
        {
            // TaperLookup returns the taper for the name chosen by TaperName at this moment.
            m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.TaperName);

            // Position 3 is always disabled when the taper has four or more enabled states. It
            // stays reachable only through the code paths that set positions directly.
            if (m_taper.EnabledStates.Length >= 4)
            {
                m_taper.EnabledStates[3] = false;
            }

            if (m_parentInstrument.IsFixedDirectional)
            {
                // Replaces the states so that only position 1 is selectable. This matches the
                // forced position 1 in ChangeThingsThatAffectMyself.
                this.m_taper.EnabledStates = new bool[3] { false, true, false };
            }
        }

        protected override bool IsAdjustmentAtMin()
        {
            if (!base.IsAdjustmentAtMin())
            {
                // When the base does not report min, this counts as min if no enabled state lies
                // after the current position. Example: states {true,true,true,false} at position 2
                // leave only {false}, so it is at min.
                return !this.m_taper.EnabledStates.Skip(this.m_position + 1).Any(b => b);
            }

            return true;
        }

        protected override bool IsAdjustmentAtMax()
        {
            if (!base.IsAdjustmentAtMax())
            {
                // The counterpart of the min test: at max when no enabled state lies before the
                // current position. Example: {false,true,false} at position 1 gives {false}, so it
                // is at max.
                return !this.m_taper.EnabledStates.Take(this.m_position).Any(b => b);
            }

            return true;
        }

        public virtual DirectionalityMode GetModeFromParameters()
        {
          throw new InvalidOperationException("Operation currently not implemented for legacy devices so cannot be used at this point.");
        }

        public virtual void SetParametersForMode(DirectionalityMode dirMode)
        {
          throw new InvalidOperationException("Operation currently not implemented for legacy devices so cannot be used at this point.");
        }
    }
}
