/*
 * Keeps a read-only tie setting pinned at position 0. Syncing, internal sets and external sets all
 * end at position 0 and refresh the performance string from the taper's string list.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// This adjustment is read only. It will always be true.
    /// </summary>
    public class HIATieGSoftAndGAverageTogetherEnabledAdjustment : HIAMemoryAdjustmentBase
    {
        #region Constructors

        public HIATieGSoftAndGAverageTogetherEnabledAdjustment()
        {
            m_name = CommonStrings.kWCTaTieGSoftAndGAvgTogetherAdjustmentName;
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.HiaAdjustmentTieGSoftAndGAvgToolTip);
        }

        #endregion Constructors

        #region Properties

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.SimpleIteration; }
        }

        #endregion Properties

        #region Methods

        protected override void OnParentSet()
        {
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        /// <summary>
        /// Position 0 is the only target. An untrusted sync that finds the position already at 0
        /// still reapplies it, which refreshes the performance string.
        /// </summary>
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            var mda = (IFittingMdaV1) ParentMemory.ParentInstrument.FittingMDA;

            var position = Position;
	        const int GSOFT_AND_GAVERAGE_TIED = 0;

            if (position == GSOFT_AND_GAVERAGE_TIED)
            {
                if (!trusted)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(position, GSOFT_AND_GAVERAGE_TIED, GSOFT_AND_GAVERAGE_TIED));
                }
            }
            else
            {
                // A trusted sync moves the position back to 0 without writing parameters, then
                // updates the string itself, because the internal-set path is skipped.
                if (trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(GSOFT_AND_GAVERAGE_TIED);
                    CalculateAndSetPerformanceString(GSOFT_AND_GAVERAGE_TIED);

                    return;
                }

                SetPositionInternally(GSOFT_AND_GAVERAGE_TIED);
            }
            
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // This must run before m_position is assigned because it overwrites e.NewPosition with
            // 0, so a request for any other position is stored as 0.
            ChangeThingsThatAffectMyself(e);
            m_position = e.NewPosition;
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Overrides whatever position was requested, on both the internal and the external set
            // paths.
            e.NewPosition = 0;
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// Builds the string list from the taper once per instance and then indexes it by position,
        /// so index 0 must exist in that list.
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

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
        }

        #endregion Methods
    }
}
