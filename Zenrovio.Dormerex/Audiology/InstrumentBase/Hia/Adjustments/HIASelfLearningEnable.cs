using System;
using System.Text;
using Zenrovio.Dormerex.Audiology.BestFit;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Adjust HIASelfLearningEnable
    /// </summary>
    public class HIASelfLearningEnable : HIAInstrumentAdjustmentBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public HIASelfLearningEnable()
        {
            // Used as the key for the taper and performance-string lookups, so renaming it changes
            // which taper is loaded.
            m_name = "SelfLearningEnable";
            m_undoTextType = UndoTextType.DefinedText;
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HiaSelfLearningEnableToolTip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.HiaSelfLearningEnableUndoString);
        }

        /// <summary>
        /// Gets the adjustment type
        /// </summary>
        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Selection; }
        }

        /// <summary>
        /// Function called after the parent object (parent instrument) is set
        /// </summary>
        protected override void OnParentSet()
        {
            // The taper can only be fetched once the parent instrument exists, which is why this
            // is not done in the constructor.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            // Fills the performance string for the current position so the display is valid before
            // any sync runs.
            CalculateAndSetPerformanceString(m_position);
        }

        /// <summary>
        /// Updates all of the positions based on the current values in memory
        /// Assumes everything is untrusted, but accepts a trusted flag to indicate a firmware  to take priority
        /// </summary>
        /// <param name="trusted">True if the firmware parameters are to be considered what is right regardless of what the
        /// adjustment position says it should be, or false otherwise.</param>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;

            double adjustmentValue = this.Value;
            // The firmware value is compared against the taper, so it must be in the same units as
            // the taper values.
            double currentSelfLearningStatus = hiaInstrument.GetParamValue(MemoryTypeID.SignalProcessing, ParamIdentifier.SLMem1);

            int oldPosition = this.Position;
            int newPosition = this.Taper.FindNearestPositionForValue(currentSelfLearningStatus);

            // Position unchanged but the stored value differs: an untrusted sync rewrites firmware
            // from the position instead of moving the slider.
            if (oldPosition == newPosition)
            {
                if (!trusted && adjustmentValue != currentSelfLearningStatus)
                    this.OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
            }
            else
            {
                // Trusted means firmware wins, so only the position and text move and no parameter
                // is written back.
                if (trusted)
                {
                    this.SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    // Untrusted sync moves the position and lets the normal internal path write
                    // the parameters.
                    this.SetPositionInternally(newPosition);
                }
            }
        }

        /// <summary>
        /// Handles a position change that was made internally
        /// </summary>
        /// <param name="e">Information about the position change</param>
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        /// <summary>
        /// Handles a position change that was requested externally
        /// </summary>
        /// <param name="e">Information about the position change</param>
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        /// <summary>
        /// Handles a position change that was requested externally
        /// </summary>
        /// <param name="e">Information about the position change</param>
        /// <remarks>
        /// Responsible for changing parameters whose values are determined by this adjustment
        /// </remarks>
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAInstrument HIAInstrument = (HIAInstrument)this.ParentInstrument;

            // Writes the position index itself, not the taper value, so this relies on position
            // and firmware value being the same number.
            HIAInstrument.SetParamValue(MemoryTypeID.SignalProcessing, ParamIdentifier.SLMem1, System.Convert.ToDouble(e.NewPosition));

            // Keep the text in step with the value just written.
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// Handles a position change that was requested externally
        /// </summary>
        /// <param name="e">Information about the position change</param>
        /// <remarks>
        /// Responsible for changing parameters whose values are affected by this adjustment
        /// </remarks>
        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // no-op
        }

        /// <summary>
        /// Sets the performance string based on the position index given
        /// </summary>
        /// <param name="position">The position index</param>
        protected void CalculateAndSetPerformanceString(int position)
        {
            // The list is built once and cached; a taper change after that will not refresh it
            // unless the flag is cleared.
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }

            // Throws if position is outside the list, so position must stay within the taper
            // length.
            SetPerformanceString(this.m_performanceStringList[position]);
        }
    }
}
