/*
 * Keeps the PushButtonMixed value held in the instrument's fitting data in step with this
 * adjustment's taper position. Sync reads that value and moves to the nearest taper position. Any
 * position change writes the position index itself back to the fitting data. External changes then
 * refresh the ear-to-ear memories-enable and volume-control-enable adjustments and the indicators'
 * available state.
 */
using System.Text;

using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Instrument;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAPushButtonMixed : HIAInstrumentAdjustmentBase
    {
        public HIAPushButtonMixed()
        {
             m_name = "PushButtonMixed";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.PushButtonOnOff);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.PushButtonMixed);
        }

        public override AdjustmentType AdjustmentType
        {
            get 
            {
                return AdjustmentType.Value;
            }
        }

        protected override void OnParentSet()
        {
            // this will generate an exception if this adjustment doesn't have a taper
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            // Sets the text for the current position as soon as the taper is loaded; this also
            // fills the performance list.
            CalculateAndSetPerformanceString(m_position);
        }

        #region internal change methods

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;

            double currentValue = Value;
            // Read from the fitting data rather than from a firmware parameter.
            double newValue = ((IFittingMdaV2)hiaInstrument.FittingMDA).PushButtonMixed;

            int currentPosition = Position;
            int newPosition = Taper.FindNearestPositionForValue(newValue);

            // If positions are the same no change is needed
            if (currentPosition == newPosition)
            {
                // If Value is different we need to reset Value clearing pending location
                if (!trusted && (currentValue != newValue))
                {
                    // Reset value for this adjustment
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(currentPosition, newPosition, newPosition));
                    return;
                }
            }
            else
            {
                // The parameters have changed since the Value was last
                // updated, so update the Value
                if (trusted)
                {
                    // Trusted: moves the position without parameter writes, then refreshes the
                    // text.
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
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

        /// <summary>
        /// Returns the ear-to-ear memories-enable position computed from the parent, or -1 when no
        /// parent is set.
        /// </summary>
        public override int EarToEarPsuedoChildAdjustmentPosition()
        {
          if (ParentInstrument != null)
          {
            return CommonAdjustmentFunctions.EarToEarMemoriesEnablePsuedoChildAdjustmentPosition(ParentInstrument);
          }

          return -1;
        }

        #endregion

        #region Change Events

        /// <summary>
        /// The fitting data receives the position index, not Taper[position]; sync later maps the
        /// stored number back with FindNearestPositionForValue.
        /// </summary>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ((IFittingMdaV2)((HIAInstrument)ParentInstrument).FittingMDA).PushButtonMixed = e.NewPosition;
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// Runs only with a parent set. It refreshes the memories-enable adjustment, then the
        /// volume-control-enable adjustment, then the indicators.
        /// </summary>
        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (ParentInstrument != null)
            {
                // Update xtalk memory enable
                CommonAdjustmentFunctions.UpdateEarToEarMemoriesEnableAdjustment(ParentInstrument);
                CommonAdjustmentFunctions.UpdateEarToEarVolumeControlEnableAdjustment(ParentInstrument);
                CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForIndicators(ParentInstrument);
            }
        }

        #endregion

        #region misc methods

        /// <summary>
        /// Protected so subclasses share the lazy list fill; position must index the list.
        /// </summary>
        protected void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }

            SetPerformanceString(m_performanceStringList[position]);
        }

        #endregion
    }
}
