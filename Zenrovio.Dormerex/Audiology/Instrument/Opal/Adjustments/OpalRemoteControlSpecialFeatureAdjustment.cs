/*
 * Maps a live special-feature parameter on a hearing instrument to a selectable position through a
 * taper, and keeps track of which positions may be chosen. Reading the position decodes the live
 * parameter through the taper. Setting it writes the taper value back, and for the tinnitus
 * position it first writes several diagnostic parameters. UpdatePerformanceString rebuilds the
 * enabled state of each position from product family, tier, feature support, the self-diagnosis
 * adjustment, the fourth memory's environment and tinnitus settings on both sides.
 * ProcessMemoriesSynchronized subscribes once, guarded by a flag, to memory 4 environment changes
 * and per-memory tinnitus changes, and DesynchronizeMemories removes those same handlers.
 */
using System;
using System.Linq;

using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;

using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.Instrument.Opal.Adjustments
{
    using Translation = Zenrovio.Dormerex.Audiology.AudiologyTranslator;
    public class OpalRemoteControlSpecialFeatureAdjustment : OpalE2EInstrumentBaseAdjustment, ITaperAndPerformanceStringUpdateable, IMemorySyncronizeAdjustment
    {
        /// <summary>
        /// Appended to Name when the firmware is at the Evanston level or higher, so taper and
        /// performance-string lookups use a separate table entry for that firmware.
        /// </summary>
        private const string EvanstonOrHigherAdjustmentNameSuffix = "_ForFirmware2_5_AndHigher";

        /// <summary>
        /// Guards event subscription so handlers are attached once. ProcessMemoriesSynchronized
        /// sets it and DesynchronizeMemories clears it, which keeps repeated sync calls from
        /// doubling the subscriptions.
        /// </summary>
        private bool m_MemoryChangeEventHandlerInitialized;

        public OpalRemoteControlSpecialFeatureAdjustment()
        {
            m_name = "RemoteControlSpecialFeature";
            m_ToolTipTextBase = Translation.GetString(AudiologyStringKeys.RemoteSpecialFeature);
            m_undoText = Translation.GetString(AudiologyStringKeys.UndoText);
            m_undoTextType = UndoTextType.UseBaseText;

            ParameterType = ParameterType.Live;
            ParamIdentifier = ParamIdentifier.unpacked_SpecialFeature;
            // Zero is still passed as the index to every GetParamValue and SetParamValue call in
            // this class.
            ParameterIndex = 0;    //this adjustment has no parameter index.
        }

        /// <summary>
        /// The taper and performance strings are loaded here because their lookup names depend on
        /// the parent's firmware and memories. The final call starts SelfCheck and JumpToMemory4 as
        /// disabled until later events recompute them.
        /// </summary>
        protected override void OnParentSet()
        {
            base.OnParentSet();

            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(AdjustmentNameForTaper);
            m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(AdjustmentNameForPerformanceString, Taper);
            CalculateAndSetPerformanceString(m_position);
            UpdatePerformanceString(false, false);
        }

        /// <summary>
        /// Example: on Evanston-or-higher firmware the name "RemoteControlSpecialFeature" becomes
        /// "RemoteControlSpecialFeature_ForFirmware2_5_AndHigher"; older firmware uses the plain
        /// name.
        /// </summary>
        protected virtual string AdjustmentNameForTaper
        {
            get
            {
                var result = Name;
                if (HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigher(ParentInstrument))
                {
                    result += EvanstonOrHigherAdjustmentNameSuffix;
                }
                return result;
            }
        }

        /// <summary>
        /// On newer firmware this also appends "_Dir" when memory 0 has a Directionality adjustment
        /// and "_Omni" otherwise, giving for example
        /// "RemoteControlSpecialFeature_ForFirmware2_5_AndHigher_Dir".
        /// </summary>
        protected virtual string AdjustmentNameForPerformanceString
        {
            get
            {
                var result = Name;
                if (HIAInstrumentBuilder.IsEvanstonFirmwareVersionOrHigher(ParentInstrument))
                {
                    result += EvanstonOrHigherAdjustmentNameSuffix;
                    result += ParentInstrument.Memories[0].Adjustments["Directionality"] != null ? "_Dir" : "_Omni";
                }
                return result;
            }
        }

        public RemoteControlSpecialFeature SpecialFeatureType
        {
            get
            {
                // Positions are the enum values themselves, so the same integer indexes the taper,
                // the performance-string list and Taper.EnabledStates.
                return (RemoteControlSpecialFeature)Position;
            }
        }

        protected int ParameterIndex { get; set; }

        /// <summary>
        /// After the base handling, this recomputes two flags and rebuilds the enabled states.
        /// SelfCheck is enabled only when a SelfDiagEnable adjustment exists and sits at Enabled;
        /// if it is absent, SelfCheck is false. JumpToMemory4 is true unless the fourth memory is a
        /// RekordFrontMic memory.
        /// </summary>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            base.OnSetPositionInternally(e);

            // Re-compute null-safe SelfCheckEnabled flag
            bool? selfCheckEnabled = true;
            if (ParentInstrument.Adjustments["SelfDiagEnable"] != null)
            {
                selfCheckEnabled = ((HIAInstrumentAdjustmentBase)ParentInstrument.Adjustments["SelfDiagEnable"]).Position == (int)HIAEnableAdjustment.Enabled;
            }
            else
            {
                selfCheckEnabled = false;
            }

            // Re-compute null-safe Jump To Memory 4 Enabled flag
            bool? jumpToMemory4Enabled = true;
            // Index 3 is the fourth memory; the count check keeps instruments with other memory
            // counts from being queried at that index.
            bool memory4MustBeDisabled = ParentInstrument.BaseMemories.Count() == 4
                && ((IFittingMdaV1)ParentInstrument.FittingMDA).GetMemoryEnvironment(3) == MemoryEnvironment.RekordFrontMic;

            if (memory4MustBeDisabled)
            {
                jumpToMemory4Enabled = false;
            }

            UpdatePerformanceString(selfCheckEnabled, jumpToMemory4Enabled);
        }

        /// <summary>
        /// Reads the live parameter value and lets the taper find the matching position.
        /// </summary>
        protected override int GetAdjustmentPositionFromParameters()
        {
            double paramValue = ((HIAInstrument)this.ParentInstrument).GetParamValue(MemoryTypeID.Live, ParamIdentifier, ParameterIndex);
            return this.Taper.FindPositionForValue(paramValue);
        }

        /// <summary>
        /// The string list is filled once, lazily; the position must be a valid index into it.
        /// </summary>
        protected override void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(AdjustmentNameForPerformanceString, this.Taper);
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
        }

        /// <summary>
        /// Indicator availability is recomputed before the base implementation runs.
        /// </summary>
        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForIndicators(this.ParentInstrument);

            base.ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Steps run in this order: for Tinnitus, the diagnostic values are written first (skipped
        /// for Dclass firmware, with -0.8 on Florence-or-higher firmware and -0.66 otherwise). Then
        /// the main parameter is written from the taper, the adjustment is enabled, and the
        /// performance string is updated.
        /// </summary>
        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (e.NewPosition == (int)RemoteControlSpecialFeature.Tinnitus)
            {
                if (ParentHIAInstrument.Definition.AudiologyInstrumentConfig.Firmware != Definition.Firmware.Dclass)  //Dclass uses different DiagParam values for Low-Power. Do not change them.
                {
                    if (HIAInstrumentBuilder.IsFlorenceFirmwareVersionOrHigher(ParentInstrument))
                    {
                        ((HIAInstrument)ParentInstrument).SetParamValue(MemoryTypeID.Live, ParamIdentifier.diag_Param_PS_LVL_1, -0.8);
                    }
                    else
                    {
                        ((HIAInstrument)ParentInstrument).SetParamValue(MemoryTypeID.Live, ParamIdentifier.diag_Param_PS_LVL_1, -0.66);
                    }
                    ((HIAInstrument)ParentInstrument).SetParamValue(MemoryTypeID.Live, ParamIdentifier.diag_Param_PS_LVL_RTD, -20);
                    ((HIAInstrument)ParentInstrument).SetParamValue(MemoryTypeID.Live, ParamIdentifier.diag_Param_PS_PT2, 6.7261); //Always play 250Hz, 750Hz, and 2500Hz.
                    ((HIAInstrument)ParentInstrument).SetParamValue(MemoryTypeID.Live, ParamIdentifier.diag_Param_PS_ANP, 2.5); //>2.5 -  Play at 40Hz intervals
                }
            }

            ((HIAInstrument)ParentInstrument).SetParamValue(MemoryTypeID.Live, ParamIdentifier, ParameterIndex,
                            this.Taper[e.NewPosition], false);

            // Only a non-None selection forces the adjustment enabled; choosing None leaves the
            // enabled flag as it was.
            if (e.NewPosition != (int)RemoteControlSpecialFeature.None)
                SetEnabled(true); //Always enable when a feature is selected.

            CalculateAndSetPerformanceString(e.NewPosition);

            // TinnitusOnOff stays allowed while it is the current position (see
            // AllowTinnitusOnOff), so moving onto or off it changes its own availability and the
            // states must be rebuilt.
            if (e.OldPosition == (int)RemoteControlSpecialFeature.TinnitusOnOff ||
                e.NewPosition == (int)RemoteControlSpecialFeature.TinnitusOnOff)
            {
                UpdatePerformanceString();
            }
        }

        /// <summary>
        /// Despite its name, this rebuilds Taper.EnabledStates. A null argument means "keep the
        /// previous state" for that feature, through UpdateState. The method ends by replacing the
        /// array and raising the taper-changed event.
        /// </summary>
        private void UpdatePerformanceString(bool? selfCheckEnabled = null, bool? jumpToMemory4Enabled = null)
        {
            bool[] enableStates = new bool[Taper.EnabledStates.Length];   //Create a new local instance so that all enable states are initialized to false.

            UpdateState(enableStates, RemoteControlSpecialFeature.None, true);
            // AccessoryPower is offered only when MR is not supported, matching DefaultPosition,
            // which falls back to AccessoryPower in that case.
            UpdateState(enableStates, RemoteControlSpecialFeature.AccessoryPower, !ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MR));
            UpdateState(enableStates, RemoteControlSpecialFeature.SelfCheck, selfCheckEnabled);

            // Both family checks must hold; this flag narrows both the Tinnitus and JumpToMemory4
            // rules below.
            bool isKoalaOrHigherFamily900MhzWireless = ParentHIAInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsKoalaOrNewerProductFamily() &&
                                                 ParentHIAInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.Is900MhzWirelessProductFamily();
            // Tinnitus is visible unless the family is low-end, entry-level or Tatra100.
            bool tinnitusRepresignVisible = !ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsOpalLowEndOrEntryLevelProductFamily() &&
                                            ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily != ProductFamily.Tatra100;

            // For Koala-or-newer 900 MHz families, Tinnitus is shown only above the Premium tier,
            // whatever the general rule said.
            if (tinnitusRepresignVisible && isKoalaOrHigherFamily900MhzWireless)
            {
                //Override visibility specifically for Koala and higher families that use 900MHz wireless
                tinnitusRepresignVisible = !ParentHIAInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.Tier().IsLessThanOrEqualTo(Definition.ProductTier.Premium);
            }

            UpdateState(enableStates, RemoteControlSpecialFeature.Tinnitus, tinnitusRepresignVisible);

            bool? val = jumpToMemory4Enabled;
            // JumpToMemory4 is forced off for Tatra100 and for Koala-or-newer 900 MHz families at
            // Standard tier or below. Otherwise the caller's value passes through, and null keeps
            // the previous state.
            if (ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily == ProductFamily.Tatra100 ||
                (isKoalaOrHigherFamily900MhzWireless &&
                 ParentHIAInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.Tier().IsLessThanOrEqualTo(Definition.ProductTier.Standard)))
            {
                val = false;
            }

            UpdateState(enableStates, RemoteControlSpecialFeature.JumpToMemory4, val);

            UpdateState(enableStates, RemoteControlSpecialFeature.TinnitusOnOff, AllowTinnitusOnOff());

            // The whole array is replaced, so listeners notified by OnTaperChanged see every state
            // at once.
            Taper.EnabledStates = enableStates;
            OnTaperChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Returns true when the current position is already TinnitusOnOff (if acceptPosition is
        /// set). It also returns true when the device supports the option and tinnitus is enabled
        /// in any memory on this side or the other side. A missing other-side instrument or
        /// adjustment counts as false. The tinnitus handler passes false so the current selection
        /// cannot keep itself allowed.
        /// </summary>
        private bool AllowTinnitusOnOff(bool acceptPosition = true)
        {
            OpalRemoteControlSpecialFeatureAdjustment otherSideAdjustment = ParentInstrument.GetOtherSideInstrument()?.Adjustments[Name] as OpalRemoteControlSpecialFeatureAdjustment;
            return ((acceptPosition && Position == (int)RemoteControlSpecialFeature.TinnitusOnOff) || DeviceSupportsTinnitusRemoteControlOption() && (IsTinnitusEnabledInAnyMemory() || (otherSideAdjustment?.IsTinnitusEnabledInAnyMemory() ?? false)));
        }

        /// <summary>
        /// Requires the TinnitusGenerator feature together with either Premium-or-higher tier or an
        /// Indri family.
        /// </summary>
        private bool DeviceSupportsTinnitusRemoteControlOption()
        {
            if (ParentInstrument.Definition.SupportsAudiologyFeature(Definition.AudiologyFeature.TinnitusGenerator))
            {
                if (ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.Tier().IsGreaterThanOrEqualTo(ProductTier.Premium)
                    || ParentInstrument.Definition.AudiologyInstrumentConfig.ProductFamily.IsIndriProductFamily())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Features whose enum value is not below the array length are skipped, so their entry
        /// stays false. A null value copies the entry from the current Taper.EnabledStates.
        /// </summary>
        private void UpdateState(bool[] newEnableStates, RemoteControlSpecialFeature feature, bool? value)
        {
            if (newEnableStates.Length > (int)feature)
            {
                // If the instrument firmware doesn't support the feature, just keep the current state.
                newEnableStates[(int)feature] = value.HasValue ? value.Value : Taper.EnabledStates[(int)feature];
            }
        }

        /// <summary>
        /// Acts only when a value is given, and passes it as the SelfCheck flag, leaving
        /// JumpToMemory4 at its previous state.
        /// </summary>
        void ITaperAndPerformanceStringUpdateable.UpdateTaperAndPerformanceString(bool? childAdjustmentEnabled)
        {
            if (childAdjustmentEnabled.HasValue)
            {
                UpdatePerformanceString(childAdjustmentEnabled);
            }
        }

        /// <summary>
        /// On entering RekordFrontMic, a JumpToMemory4 selection is first moved to the default,
        /// then the option is disabled. Leaving RekordFrontMic re-enables it, and other transitions
        /// change nothing.
        /// </summary>
        private void Memory4_MemoryEnvironmentPartiallyChanged(IMemory memory, MemoryEnvironment newEnvironment, MemoryEnvironment oldEnvironment)
        {
            if (newEnvironment == MemoryEnvironment.RekordFrontMic)
            {
                if (Position == (int)RemoteControlSpecialFeature.JumpToMemory4)
                {
                    //Move to default position.
                    SetPositionInternally((int)DefaultPosition);
                }

                UpdatePerformanceString(jumpToMemory4Enabled: false);
            }
            else if (oldEnvironment == MemoryEnvironment.RekordFrontMic)   //Transition from Rekord back to Standard.
            {
                UpdatePerformanceString(jumpToMemory4Enabled: true);
            }
        }

        /// <summary>
        /// Returns None for MR-capable instruments and AccessoryPower otherwise, including when
        /// there is no parent.
        /// </summary>
        public RemoteControlSpecialFeature DefaultPosition
        {
            get
            {
                if (ParentInstrument != null && ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MR))
                {
                    return RemoteControlSpecialFeature.None;
                }
                return RemoteControlSpecialFeature.AccessoryPower;
            }
        }

        /// <summary>
        /// The position is set before disabling, so the change goes through while the adjustment is
        /// still enabled.
        /// </summary>
        public void SetPositionToNoneAndDisable()
        {
            Position = (int)RemoteControlSpecialFeature.None;
            SetEnabled(false);
        }

        /// <summary>
        /// Memories without a TinnitusEnabled adjustment are skipped by the null-conditional
        /// comparison; the first memory at Enabled returns true.
        /// </summary>
        public bool IsTinnitusEnabledInAnyMemory()
        {
            foreach (var memory in ParentInstrument.Memories)
            {
                var enabledAdjustment = (IPositionAdjustment)memory.Adjustments["TinnitusEnabled"];

                if (enabledAdjustment?.Position == (int)HIAEnableAdjustment.Enabled)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Any tinnitus enable change in any memory can withdraw TinnitusOnOff. If it is selected
        /// and no longer allowed without counting itself, it is reset to the default before the
        /// states are rebuilt.
        /// </summary>
        private void TinnitusEnabledAdjustment_PositionChangeAttempted(object sender, AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (Position == (int)RemoteControlSpecialFeature.TinnitusOnOff && !AllowTinnitusOnOff(false))
            {
                //Move to default position.
                SetPositionInternally((int)DefaultPosition);
            }

            UpdatePerformanceString();
        }

        /// <summary>
        /// With four memories, the current memory 4 environment is applied immediately, doing what
        /// the change handler would do on a transition. Tinnitus subscriptions are made only when
        /// the device supports the option.
        /// </summary>
        public void ProcessMemoriesSynchronized()
        {
            if (!m_MemoryChangeEventHandlerInitialized)
            {
                if (ParentInstrument.BaseMemories.Count() == 4)
                {
                    IMemory memory4 = ParentInstrument.GetMemory(3);
                    memory4.MemoryEnvironmentPartiallyChanged += Memory4_MemoryEnvironmentPartiallyChanged;

                    if (memory4.MemoryEnvironment == MemoryEnvironment.RekordFrontMic)
                    {
                        if (Position == (int)RemoteControlSpecialFeature.JumpToMemory4)
                        {
                            //Move to default position.
                            SetPositionInternally((int)DefaultPosition);
                        }

                        UpdatePerformanceString(jumpToMemory4Enabled: false);
                    }
                    else
                    {
                        UpdatePerformanceString(jumpToMemory4Enabled: true);
                    }
                }

                if (DeviceSupportsTinnitusRemoteControlOption())
                {
                    foreach (var memory in ParentInstrument.Memories)
                    {
                        memory.Adjustments["TinnitusEnabled"].PositionChangeAttempted += TinnitusEnabledAdjustment_PositionChangeAttempted;
                    }
                }

                m_MemoryChangeEventHandlerInitialized = true;
            }
        }

        /// <summary>
        /// Unsubscribes under the same memory-count and device-support conditions used when
        /// subscribing, then clears the flag so a later sync can subscribe again.
        /// </summary>
        public void DesynchronizeMemories()
        {
            if (m_MemoryChangeEventHandlerInitialized)
            {
                if (ParentInstrument.BaseMemories.Count() == 4)
                {
                    ParentInstrument.GetMemory(3).MemoryEnvironmentPartiallyChanged -= Memory4_MemoryEnvironmentPartiallyChanged;
                }

                if (DeviceSupportsTinnitusRemoteControlOption())
                {
                    foreach (var memory in ParentInstrument.Memories)
                    {
                        memory.Adjustments["TinnitusEnabled"].PositionChangeAttempted -= TinnitusEnabledAdjustment_PositionChangeAttempted;
                    }
                }

                m_MemoryChangeEventHandlerInitialized = false;
            }
        }
    }
}
