/*
 * Marks whether the LowThresholdPresets adjustment is in effect: position 0 means inactive and any
 * other position means active. It writes no instrument parameters itself, since syncing does
 * nothing and an internal set only stores the position and refreshes the performance text. An
 * external set to 0 is refused. Any other external set stores the position and makes
 * LowThresholdPresets push its current preset to every channel's LowThreshold adjustment.
 * LowThresholdPresets in turn sets this adjustment internally to 0 or 1 while it syncs.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIALowThresholdPresetsActiveAdjustment : HIAMemoryAdjustmentBase
    {
		public HIALowThresholdPresetsActiveAdjustment()
        {
            m_name = "LowThresholdPresetsActive";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.LowThresholdPresetsAdjustment_ToolTip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.LowThresholdPresetsAdjustment_UndoText);
            m_reverseUndoSuffix = true;
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.Cut; }
        }

        protected override void OnParentSet()
		{
            // The taper must be in place before the performance string is built, because that list
            // is filled from Taper.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
            CalculateAndSetPerformanceString(m_position);
		}

		/// <summary>
		/// Left empty: this position is driven by LowThresholdPresets during its own sync and is
		/// not read from parameters.
		/// </summary>
		protected override void OnSyncPositionWithParameters(bool trusted)
		{
        }

		protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
            ChangeThingsThatAffectMyself(e);
        }

		protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
		{
            // Turning the flag off from outside is blocked by putting the old position back, so
            // old 1 and new 0 stays at 1. Without the early return the presets would also be
            // reapplied.
            if(e.NewPosition == 0)
            {
                e.NewPosition = e.OldPosition;
                return;
            }
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            Position = e.NewPosition;
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if(e.NewPosition == 0)
            {
                return;
            }

            // The memory must hold a HIALowThresholdPresetsAdjustment under this key. Its own
            // current position is reapplied so the channels match the preset again.
            var LowThresholdPresetsAdjustment = ParentMemory.Adjustments["LowThresholdPresets"] as HIALowThresholdPresetsAdjustment;
            LowThresholdPresetsAdjustment.SetPositionInternallyPlusLowThresholdAdjustments(LowThresholdPresetsAdjustment.Position);
        }

        void CalculateAndSetPerformanceString(int position)
        {
            // The list is filled once and then reused, and position must index into it.
            if (m_performanceListFilled == false)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }
            SetPerformanceString(m_performanceStringList[position]);
        }
    }
}
