using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Audiology Gesture adjustment that will be enabled the DigitalBalanceControl UserControlFunction.
    /// </summary>
    /// <seealso cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.HIAInstrumentAdjustmentBase" />
    /// <seealso cref="Zenrovio.Hia.Audiology.Instrument.ICrosBiCrosAdjustment" />
    /// <remarks>
    /// You can enable a UserControlFunction, but this is the only way to cause the PWws to change behavior based on if
    /// the DigitalBalanceControl UserControlFunction is enabled.
    /// </remarks>
    public class HIADigitalBalanceControlEnabledAdjustment : HIAInstrumentAdjustmentBase,
        Instrument.ICrosBiCrosAdjustment
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HIADigitalBalanceControlEnabledAdjustment"/> class.
        /// </summary>
        public HIADigitalBalanceControlEnabledAdjustment()
        {
            // The name is also the prefix of the taper keys built in SetTapers, so renaming it
            // changes which tapers are looked up.
            m_name = "DigitalBalanceControlEnabled";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.BalanceControlEnabledTooltip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.BalanceControlEnabledUndoString);
        }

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

        /// <summary>
        /// Cached side, compared in FittingMDA_Changed so tapers are only rebuilt when the
        /// instrument side actually changes.
        /// </summary>
        private Side _instrumentSide;

        private Instrument.Taper _switch1E2ETaper;
        private Instrument.Taper _switch2E2ETaper;

        #region Protected Routines

        /// <summary>
        /// This protected function is automatically called when a new parent instrument sets a memory in its collection,
        /// just after the parent instrument is set.
        /// This base class function must be included in the inherited version.
        /// </summary>
        protected override void OnParentSet()
        {
            // Capture the side before subscribing, so the first Changed event compares against the
            // current side rather than the default value.
            _instrumentSide = ParentInstrument.Side;
            ParentInstrument.FittingMDA.Changed += FittingMDA_Changed;
            // Tapers depend on the side and product type, so they can only be chosen once the
            // parent is known.
            SetTapers();
        }

        /// <summary>
        /// This protected function is automatically called when the sync function is called.
        /// This base class function must be included in the inherited version.
        /// </summary>
        /// <param name="trusted">if set to <c>true</c> [trusted].</param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // Only GestureDET2 is read back; GestureDET3 is written alongside it but plays no part
            // in deciding the position.
            var instrument = ParentInstrument as HIAInstrument;
            var bitValueE2E = Value;
            var intValueE2E = Position;

            var switchValue = instrument.GetParamValue(Engineering.Firmware.Memory.MemoryTypeID.FittingMda,
                Engineering.Firmware.ParamIdentifier.GestureDET2);

            // Position is derived from the switch 1 taper alone, which is also m_taper, so
            // Position and Value refer to the same taper.
            var switchPosition = _switch1E2ETaper.FindNearestPositionForValue(switchValue);

            if (intValueE2E == switchPosition)
            {
                // Position already agrees; an untrusted sync still rewrites the parameters when
                // the stored value differs from the one the taper yields for that position.
                if (trusted == false)
                {
                    if (bitValueE2E != switchValue)
                    {
                        OnSetPositionInternally(
                            new Instrument.AdjustmentPositionChangeAttemptedEventArgs(intValueE2E, switchPosition,
                                switchPosition));
                    }
                }
            }
            else
            {
                // A trusted sync takes the device value as correct and only moves the position and
                // label, without writing parameters back.
                if (trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(switchPosition);
                    CalculateAndSetPerformanceString(switchPosition);
                }
                else
                {
                    // An untrusted sync goes through the normal internal path, which rewrites both
                    // gesture parameters from the tapers.
                    SetPositionInternally(switchPosition);
                }
            }
        }

        #region OnSetPosition Routines

        /// <summary>
        /// This protected function is automatically called when the base class uses its SetPositionInternally function.
        /// This base class function must be included in the inherited version.
        /// </summary>
        /// <param name="e">The <see cref="Instrument.AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        protected override void OnSetPositionInternally(Instrument.AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// This protected function is automatically called when the base class uses its SetPositionExternally function.
        /// This base class function must be included in the inherited version.
        /// </summary>
        /// <param name="e">The <see cref="Instrument.AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        protected override void OnSetPositionExternally(Instrument.AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            // Only external changes recalculate the indicators; internal changes from sync or
            // other adjustments touch only this adjustment's own parameters.
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Do not call directly.
        /// Changes the things that affect myself.
        /// This routine gets called by several OnSetPosition___ routines.
        /// </summary>
        /// <param name="e">The <see cref="Instrument.AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        private void ChangeThingsThatAffectMyself(Instrument.AdjustmentPositionChangeAttemptedEventArgs e)
        {
            SetParametersBasedOnPosition(e.NewPosition);
        }

        /// <summary>
        /// Do not call directly.
        /// Changes the things that affect other adjustments.
        /// This routine gets called by several OnSetPosition___ routines.
        /// </summary>
        /// <param name="e">The <see cref="Instrument.AdjustmentPositionChangeAttemptedEventArgs"/> instance containing the event data.</param>
        private void ChangeThingsThatAffectOtherAdjustments(Instrument.AdjustmentPositionChangeAttemptedEventArgs e)
        {
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForIndicators(
                ParentInstrument);
        }

        /// <summary>
        /// Sets the tapers.
        /// </summary>
        private void SetTapers()
        {
            var instrument = ParentInstrument as HIAInstrument;

            // The side suffix stays empty unless the product is Smart and the side is Left or
            // Right. For example, a Smart left instrument looks up
            // "DigitalBalanceControlEnabledSwitch1E2ELeft"; any other case looks up
            // "DigitalBalanceControlEnabledSwitch1E2E".
            string side = string.Empty;
            
            if (instrument.Definition.AudiologyInstrumentConfig.ProductType == Definition.ProductType.Smart)
            {
                if (instrument.Side == Side.Left || instrument.Side == Side.Right)
                {
                    side = instrument.Side.ToString();
                }
            }

            _switch1E2ETaper = instrument.TaperLookup.GetAdjustmentTaper(
                string.Format("{0}Switch1E2E{1}", Name, side));

            _switch2E2ETaper = instrument.TaperLookup.GetAdjustmentTaper(
                string.Format("{0}Switch2E2E{1}", Name, side));

            // m_taper is switch 1, so Taper, Value and the performance strings all follow
            // GestureDET2.
            m_taper = _switch1E2ETaper;
        }

        
        /// <summary>
        /// This protected function calculates the performance string based on the taper and then calls the base class
        /// function SetPerformanceString to actually set the performance string property.
        /// </summary>
        /// <param name="position">The new position that was requested.</param>
        protected void CalculateAndSetPerformanceString(int position)
        {
            // The performance string list is built lazily once and then reused on later calls.
            if(m_performanceListFilled == false)
            {
                var instrument = ParentInstrument as HIAInstrument;

                m_performanceStringList = instrument.TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }
            
            // The position must be a valid index into the performance string list.
            SetPerformanceString(m_performanceStringList[position]);
        }
        #endregion

        #region Miscellaneous Routines

        /// <summary>
        /// Sets the parameters in the parent instrument based off the requested position.
        /// </summary>
        /// <param name="position">The requested position.</param>
        private void SetParametersBasedOnPosition(int position)
        {
            var instrument = ParentInstrument as HIAInstrument;

            // Both parameters are indexed by the same position, so the two switch tapers need at
            // least as many entries as the positions used.
            instrument.SetParamValue(Engineering.Firmware.Memory.MemoryTypeID.FittingMda, Engineering.Firmware.ParamIdentifier.GestureDET2, _switch1E2ETaper[position]);
            instrument.SetParamValue(Engineering.Firmware.Memory.MemoryTypeID.FittingMda, Engineering.Firmware.ParamIdentifier.GestureDET3, _switch2E2ETaper[position]);

            CalculateAndSetPerformanceString(position);
        }

        private void FittingMDA_Changed(object sender, EventArgs e)
        {
            // Other fitting MDA changes are ignored; only a side change swaps the tapers.
            if(_instrumentSide != ParentInstrument.Side)
            {
                _instrumentSide = ParentInstrument.Side;
                SetTapers();
                // After the tapers change, the current position is written again so the device
                // holds the new side's values.
                SetParametersBasedOnPosition(Position);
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
                    Definition.CrosBiCrosDeviceType.Master,
                };
            }
        }

        /// <summary>
        /// This protected function is automatically called when the base class wants to perform cleanup on its inherited
        /// classes.
        /// This base class function must be included in the inherited version.
        /// </summary>
        protected override void PerformDispose()
        {
            // Unsubscribe so the disposed adjustment no longer reacts to fitting MDA changes.
            if (ParentInstrument != null && ParentInstrument.FittingMDA != null)
            {
                ParentInstrument.FittingMDA.Changed -= FittingMDA_Changed;
            }
            base.PerformDispose();
        }
        
        #endregion
    }
}
