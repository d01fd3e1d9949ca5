/*
 * Maps the instrument parameter PIDPushButtonEnabled1 onto the taper and keeps the
 * GestureLongPress adjustment in step with it. Sync reads the parameter through
 * GetAdjustmentPositionFromParameters. Position changes write Taper[position] back through
 * SetParametersBasedOnPosition, and both methods are virtual so a subclass can bind a different
 * parameter. Every position change also sets the long-press gesture position, and external changes
 * additionally recompute the PushAndHoldOnPosition indicator.
 */
using System.Linq;
using System.Text;

using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAPushAndHoldSwitchPowerOnOffEnabled : HIAInstrumentAdjustmentBase
    {
        #region Constructor and Intitializers

        public HIAPushAndHoldSwitchPowerOnOffEnabled()
        {
            m_name = "PushAndHoldSwitchPowerOnOffEnabled";
            m_undoTextType = UndoTextType.UpdatingParameters;
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.PushAndHold) +
                ": " + AudiologyTranslator.GetString(AudiologyStringKeys.PushAndHoldOnOff);

    
        }


        public override int EarToEarPsuedoChildAdjustmentPosition()
        {
            return Position;  // Both ears Enable/Disable PP/HP should be the same position, so send back the same position (CR RL-349)
        }


        protected override void OnParentSet()
        {
            // this will generate an exception if this adjustment doesn't have a taper
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

       /// <summary>
       /// Rebuilds the tooltip base from the parent's translated PushAndHold synonym on every read,
       /// so a parent must be set first.
       /// </summary>
       override public string ToolTipTextBase
        {
            get
            {
                m_ToolTipTextBase = this.m_parentInstrument.GetTranslatedSynonym(Synonyms.PushAndHold);
                return base.ToolTipTextBase;
            }
        }

        public override AdjustmentType AdjustmentType
        {
            get 
            {
                return AdjustmentType.Value;
            }
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // Get the param values from the instrument
            var hiaInstrument = this.ParentInstrument;

            // Sync the values of this adjustment
            double currentValue = this.Value;

            int currentPosition = this.Position;
            // Nearest taper position to the current firmware value.
            int newPosition = this.GetAdjustmentPositionFromParameters();
            // Taper value for that position; it is compared with the current Value below.
            double newValue = this.Taper[newPosition];

            // If positions are the same no change is needed
            if (currentPosition == newPosition)
            {
                // If Value is different we need to signal to the GUI
                if (!trusted && (currentValue != newValue))
                {
                    // Change is not trusted and a new value was found, we need to tell
                    // the GUI that it may have to change the position
                    this.OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, newPosition, newPosition));
                    return;
                }
            }
            else
            {
                // The parameters have changed since the Value was last
                // updated, so update the Value
                if (trusted)
                {
                    // Trusted: moves the position without writing parameters, then refreshes the
                    // text.
                    this.SetPositionInternallyWithoutParameterChanges(newPosition);
                    this.CalculateAndSetPerformanceString(newPosition);
                    return;
                }
                else
                {
                    // Untrusted: uses the base setter rather than the variant that skips parameter
                    // changes.
                    base.SetPositionInternally(newPosition);
                }
            }

        }


        #endregion

        #region internal change methods

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.ChangeThingsThatAffectMyself(e);
            this.ChangeThingsThatAffectOtherAdjustments(e);
        }

        #region Change Events

        /// <summary>
        /// Writes the parameter first, then drives the long-press gesture, then updates the text.
        /// </summary>
        private void ChangeThingsThatAffectMyself(Audiology.Instrument.AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.SetParametersBasedOnPosition(e.NewPosition);

            // The gesture step is skipped when the named adjustment is not an IGestureAdjustment.
            IGestureAdjustment longPressAdjustment = this.ParentInstrument.Adjustments["GestureLongPress"] as IGestureAdjustment;
            
            if (longPressAdjustment != null)
            {
                // Reads this.Position rather than e.NewPosition. Position 1 sets the gesture to
                // 20, and any other position sets it to 0.
                longPressAdjustment.Position = this.Position == 1 ? 20 : 0;

                
            }
            

            this.CalculateAndSetPerformanceString(e.NewPosition);
        }


        /// <summary>
        /// Recomputes the PushAndHoldOnPosition indicator only when translating indicators are
        /// supported and that indicator exists.
        /// </summary>
        protected virtual void ChangeThingsThatAffectOtherAdjustments(Audiology.Instrument.AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.SA11341_TranslatingIndicators) &&
                ParentInstrument.IndicatorMgr.Indicators.ContainsKey(IndicatorID.PushAndHoldOnPosition))
            {
                var indicator = ParentInstrument.IndicatorMgr.Indicators[IndicatorID.PushAndHoldOnPosition] as IndicatorBase;
                indicator.CalculateAvailableStateAndEnabledPosition(((IFittingMdaV1)ParentInstrument.FittingMDA).PediatricGroup);
            }

        }

        #endregion

        
        #region misc methods

        /// <summary>
        /// Returns the taper position nearest the value of PIDPushButtonEnabled1. Overriding this
        /// and SetParametersBasedOnPosition together binds the adjustment to another parameter.
        /// </summary>
        protected virtual int GetAdjustmentPositionFromParameters()
        {
            HIAInstrument hiaInstrument = ParentInstrument as HIAInstrument;

            double firmwareValue = hiaInstrument.GetParamValue(MemoryTypeID.MTInstrument, Zenrovio.Dormerex.Engineering.Firmware.ParamIdentifier.PIDPushButtonEnabled1);
            var newpos = Taper.FindNearestPositionForValue(firmwareValue);

            return newpos;
        }

        protected virtual void SetParametersBasedOnPosition(int position)
        {
            HIAInstrument hiaInstrument = ParentInstrument as HIAInstrument;

            // position must be a valid taper index.
            hiaInstrument.SetParamValue(MemoryTypeID.MTInstrument, ParamIdentifier.PIDPushButtonEnabled1, Taper[position]);
        }

        /// <summary>
        /// Fills the list from the taper on first use, then shows the entry for position.
        /// </summary>
        private void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
        }


        #endregion


        #endregion

    }
}
