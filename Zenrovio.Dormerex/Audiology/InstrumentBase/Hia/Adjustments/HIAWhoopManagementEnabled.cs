/*
 * Maps the whoop enable firmware parameter in the second primary parameter block to an adjustment
 * position, and ties the adjustment's availability to feedback cancellation. Syncing reads the
 * parameter and moves the position; setting a position writes the taper value and refreshes the
 * performance text. Two public methods, meant to follow a feedback cancellation change or sync,
 * scan the non-pediatric memories. The adjustment is enabled if any of them has
 * FeedbackCancellation at position 1, and after a change it is also reset to position 0 when none
 * does. OnParentSet must run before any sync or set, since it supplies the taper and the memory
 * block.
 */
using System.Linq;
using System.Text;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAWhoopManagementEnabled : HIAInstrumentAdjustmentBase
    {
        private MemoryTypeID parameterInMemory;

        public HIAWhoopManagementEnabled()
        {
            m_name = "WhoopManagementEnabled";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HIAWhoopManagementEnabled_stepsize_ToolTipStringKey);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.HIAWhoopManagementEnabled_undo_StringKey);
        }

        #region IInstrumentAdjustment Members

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(this.m_name);

            // Must be assigned before any read or write; until then the field holds the enum's
            // default value.
            parameterInMemory = MemoryTypeID.PrimaryParameters2;
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            this.ChangeThingsThatAffectMyself(e);
            HIAWhoopManagementEnabled.ChangeThingsThatAffectOtherAdjustments();
        }

        /// <summary>
        /// Read device parameters and update adjustment position. 
        /// </summary>
        /// <param name="trusted"></param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // Unlike the other adjustments here, the equal-position branch returns early. In that
            // branch, when trusted is false and Value differs from the value read, the position is
            // re-applied so the exact taper value is written back. For example, if the taper held
            // 0 and 1 and the device returned 0.6, position 1 would be found and its value 1
            // rewritten.
            HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;
            double prevValue = this.Value;
            double actualValueInInstrument = hiaInstrument.GetParamValue(parameterInMemory, ParamIdentifier.WhoopEnable);

            int prevPos = this.Position;
            int pos = this.Taper.FindNearestPositionForValue(actualValueInInstrument);

            if (prevPos == pos)
            { // same as previous setting
                if (!trusted && prevValue != actualValueInInstrument)
                {
                    //this will WriteParameter() call to the actual hw 
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(prevPos, pos ,pos));
                }

                return;
            }

            // A new position is only recorded locally when trusted is true; otherwise it is
            // written to the instrument through SetPositionInternally.
            if (trusted)
            {
                // Use this method below to rely on the current local value to set boundaries
                this.SetPositionInternallyWithoutParameterChanges(pos);
                this.CalculateAndSetPerformanceString(pos);
            }
            else
            {
                // Use this method below to always set the local position to the instrument
                this.SetPositionInternally(pos);
            }

        }

        #endregion

        public override AdjustmentType AdjustmentType { get { return AdjustmentType.Firmware; } }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;
            // Writes without a channel index to the block chosen in OnParentSet.
            double newValue = m_taper[e.NewPosition];
            hiaInstrument.SetParamValue(parameterInMemory, ParamIdentifier.WhoopEnable, newValue); //Whoop enable	1	NA	PrimaryParameter2	1285	
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private static void ChangeThingsThatAffectOtherAdjustments()
        {
        }

        protected void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(this.Name, this.Taper);
                m_performanceListFilled = true;
            }

            this.SetPerformanceString(m_performanceStringList[position]);
        }

        /// <summary>
        /// Checks the feedback canceller in each non-pediatric memory. If it is on in any of them, this adjustment is enabled;
        /// otherwise the adjustment is set to off and disabled.
        /// </summary>
        /// <param name="oldPosition"></param>
        public void ActionsPostFeedbackCancellarAdjustmentChange(int oldPosition)
        {
            // Pediatric memories are skipped. The scan stops at the first other memory whose
            // FeedbackCancellation is at position 1, and a lookup that returns null counts as off.
            bool feedbackCancellerisOn = false;

            foreach (IMemory memory in ParentInstrument.GetAllMemories())
            {
                if (memory.MemoryEnvironment != MemoryEnvironment.Pediatric)
                {
                    if (memory.Adjustments["FeedbackCancellation"] != null && memory.Adjustments["FeedbackCancellation"].Position == 1)
                    {
                        feedbackCancellerisOn = true;
                        break;
                    }
                }
            }

            // When no feedback canceller is on, the position is first reset to 0 and the
            // adjustment is then disabled.
            if (feedbackCancellerisOn == true)
            {
                SetEnabled(true);
            }
            else
            {
                //position clean up is conditional on whether FBC overides controls availability or not
                SetPositionInternally(0);
                SetEnabled(false);
            }
        }

        /// <summary>
        /// Runs the same scan as ActionsPostFeedbackCancellarAdjustmentChange, but only updates the
        /// enabled state and never changes the position.
        /// </summary>
        public void ActionsPostFeedbackCancellarAdjustmentSynch()
        {
            bool feedbackCancellerisOn = false;

            foreach (IMemory memory in ParentInstrument.GetAllMemories().Where(memory => memory.MemoryEnvironment != MemoryEnvironment.Pediatric))
            {
                IAdjustment feedbackCancellerAdj = memory.Adjustments["FeedbackCancellation"];

                if (feedbackCancellerAdj != null && feedbackCancellerAdj.Position == 1)
                {
                    feedbackCancellerisOn = true;
                    break;
                }
            }

            SetEnabled(feedbackCancellerisOn);
        }
    }
}
