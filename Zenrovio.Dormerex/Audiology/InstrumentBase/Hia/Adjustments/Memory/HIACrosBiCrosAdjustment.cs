namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory
{
    using Audiology.Definition;
    using Audiology.Instrument;
    using Audiology.Instrument.Services;
    using Enums;
    using Engineering.Firmware;
    using Framework;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// The Cros/BiCros adjustment for HIA instruments
    /// </summary>
    public class HIACrosBiCrosAdjustment : HIAMemoryAdjustmentBase, ICrosBiCrosAdjustment
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HIACrosBiCrosAdjustment" /> class.
        /// </summary>
        public HIACrosBiCrosAdjustment()
        {
            this.m_name = AdjustmentNames.CrosBiCrosMode;
            this.m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.CrosToolTip);
            this.m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.CrosToolTip);
            this.m_undoTextType = UndoTextType.NotApplicable;
        }

        /// <summary>
        /// Called when m_parentInstrument export a property changed event for IAudiologyInstrument
        /// </summary>
        protected override void OnParentSet()
        {
            this.m_taper = ((HIAInstrument)this.m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.m_name);
            // This is subscribed here because the memory's environment decides whether the
            // CROS/BiCROS mode may be used at all.
            this.ParentMemory.MemoryEnvironmentPartiallyChanged += this.Memory_MemoryEnvironmentPartiallyChanged;
        }

        private void Memory_MemoryEnvironmentPartiallyChanged(IMemory memory, MemoryEnvironment newEnvironment, MemoryEnvironment oldEnvironment)
        {
            // Telephone and FM telephone environments force the mode Off and lock it. Any other
            // environment unlocks it but leaves the position as it is.
            var disable = newEnvironment.IsAnyTypeOfTelephone() || newEnvironment == MemoryEnvironment.FmTelephone || newEnvironment == MemoryEnvironment.FmTelephoneRearMic;
            if (disable)
            {
                this.Position = (int)OnOff.Off;
            }

            this.SetEnabled(!disable); // we don't want the user toggling this in a telephone environment
        }

        /// <summary>
        /// Gets the storage type of the adjustment
        /// </summary>
        /// <value>The type of the adjustment.</value>
        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Mode; }
        }

        /// <summary> Occurs when an adjustment is changing.</summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs" /> instance containing the event data.</param>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.ChangeThingsThatAffectMyself(e);
        }

        /// <summary> Called when setting the position externally.</summary>
        /// <param name="e">Position change event args for this adjustment.</param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // It IS a trusted setter, but it needs to do stuff that only an untrusted setter does.
            this.ChangeThingsThatAffectMyself(e);
            // Volume control, immersion bass and balance control availability depend on this mode,
            // so they are recalculated after each external change.
            this.ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Called when the position is being synced with the parameters in memory
        /// </summary>
        /// <param name="trusted"></param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            var instrument = (HIAInstrument)this.ParentMemory.ParentInstrument;
            var firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentMemory.MemoryIndex);
            var oldValue = this.Value;
            var oldPosition = this.Position;
            var parameter = instrument.GetParamValue(firmwareMemory, ParamIdentifier.CrosBiCros);
            var newPosition = this.Taper.FindNearestPositionForValue(parameter);

            // On every sync the nearest taper value is written to firmware before the positions
            // are compared. This keeps the firmware parameter on an exact taper step even when the
            // position does not move.
            this.OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));

            if (oldPosition != newPosition)
            {
                if (trusted)
                {
                    this.SetPositionInternallyWithoutParameterChanges(newPosition);
                }
                else
                {
                    this.SetPositionInternally(newPosition);
                }
            }
            else
            {
                // if we need to refresh, that means we had a false negative for quantization.
                // this is bad. perform an untrusted set.
                if (!trusted)
                {
                    // The same position with a different stored value means quantization hid a
                    // real change, so the parameter is written again.
                    if (oldValue != parameter)
                    {
                        this.OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                    }
                }
            }

            // The performance string must come last so it reflects the final position chosen
            // above.
            this.CalculateAndSetPerformanceString(newPosition); // need to call once the position state has been set correctly.
        }

        /// <summary>Sets the performance string.</summary>
        /// <param name="position">The position.</param>
        protected void CalculateAndSetPerformanceString(int position)
        {
            if (!this.m_performanceListFilled)
            {
                this.m_performanceStringList = ((HIAInstrument)this.m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                this.m_performanceListFilled = true;
            }

            this.SetPerformanceString(this.m_performanceStringList[position]);
        }

        /// <summary> Changes the parameters in firmware and the performance string based on the new position.</summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs" /> instance containing the event data.</param>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var instrument = (HIAInstrument)this.ParentMemory.ParentInstrument;
            var firmwareMemory = CommonAdjustmentFunctions.GetFirmwareMemory(this.ParentMemory.MemoryIndex);
            var value = this.Taper[e.NewPosition];
            instrument.SetParamValue(firmwareMemory, ParamIdentifier.CrosBiCros, value);
            this.CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>Changes the things that are affected by the CROS/BiCROS adjustment.</summary>
        /// <param name="e">The <see cref="AdjustmentPositionChangeAttemptedEventArgs" /> instance containing the event data.</param>
        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            var instrument = this.ParentMemory.ParentInstrument;
            var m = instrument.IndicatorMgr;
            var ageGroup = (instrument.FittingMDA as IFittingMdaV1).PediatricGroup;

            // Only indicators present on this instrument are recalculated. A missing one is simply
            // skipped.
            if (m.Indicators.ContainsKey(IndicatorID.VolumeControlAdjustment))
            {
                (m.Indicators[IndicatorID.VolumeControlAdjustment] as IndicatorBase).CalculateAvailableStateAndEnabledPosition(ageGroup);
            }

            if (m.Indicators.ContainsKey(IndicatorID.ImmersionBassAdjustment))
            {
                (m.Indicators[IndicatorID.ImmersionBassAdjustment] as IndicatorBase).CalculateAvailableStateAndEnabledPosition(ageGroup);
            }

            // Is available & visible dependent on CrosBiCros setting
            var cbc = instrument.Adjustments[AdjustmentNames.BalanceControl] as HIABalanceControlAdjustment;
            if (cbc != null)
            {
                cbc.CalculateEnabledPosition();
            }
        }

        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            // Both CROS and BiCROS are always offered. A new array is returned on each read.
            get { return new[] { CrosBiCrosDeviceType.Cros, CrosBiCrosDeviceType.BiCros }; }
        }
    }
}
