/*
 * Maps one device parameter in the current memory to a taper position and keeps the adjustment and
 * the instrument in step in both directions. OnParentSet loads the taper from the instrument's
 * lookup. Sync reads the parameter back into a position. Position changes write taper[position]
 * into the parameter and refresh the displayed performance string. Changes made externally also
 * recompute the train indicator tone's available state when the instrument supports the grouping
 * feature. The performance string list is built on first use and then reused.
 */
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAMediumPushAndHoldEnabled : HIAInstrumentAdjustmentBase
    {
        public HIAMediumPushAndHoldEnabled()
        {
            m_name = "MediumPushAndHoldEnabled";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.TTMEDIUMPUSHANDHOLD);
            m_undoTextType = UndoTextType.UNDOCHANGE;
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.TTMEDIUMPUSHANDHOLD);
        }

        public override AdjustmentType AdjustmentType
        {
            get { return AdjustmentType.USERDEFINED; }
        }

        protected override void OnParentSet()
        {
            // The taper must be loaded here before any sync or position change, since both of them
            // index it.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            var instrument = ParentInstrument as HIAInstrument;
            var currentValue = Value;
            var newValue = instrument.GetParamValue(MemoryTypeID.CURRENTMEMORY, ParamIdentifier.MEMORYMEDIUMPUSHHOLDENABLED);
            var oldPosition = Position;
            var newPosition = Taper.FindNearestPositionForValue(newValue);

            // The position is unchanged but the raw value differs and the input is untrusted, so
            // the device holds an off-taper value. Going through OnSetPositionInternally snaps the
            // parameter back to taper[position].
            if (oldPosition == newPosition)
            {
                if (!trusted && (currentValue != newValue))
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                }
            }
            else
            {
                // Trusted values are already correct on the device, so only the position and the
                // text move. Untrusted values go through SetPositionInternally instead.
                if (trusted)
                {
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                    SetPositionInternally(newPosition);
            }
            // This runs after either branch, with the new position given as old, attempted and new
            // position.
            ChangeThingsThatAffectOtherAdjustments_EnabledPropertyOnly(new AdjustmentPositionChangeAttemptedEventArgs(newPosition, newPosition, newPosition));
        }

        private void ChangeThingsThatAffectOtherAdjustments_EnabledPropertyOnly(AdjustmentPositionChangeAttemptedEventArgs e)
        {

        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            (ParentInstrument as HIAInstrument).SetParamValue(MemoryTypeID.CURRENTMEMORY, ParamIdentifier.MEMORYMEDIUMPUSHHOLDENABLED, m_taper[e.NewPosition]);
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Both checks are needed, because the indexer below requires the indicator key to be
            // present.
            if (ParentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.AUDENRICHMENTPUSHHOLDTTLGROUPINGS) &&
                ParentInstrument.IndicatorMgr.Indicators.ContainsKey(IndicatorID.TRAININDICATORTONE))
            {
                (ParentInstrument.IndicatorMgr.Indicators[IndicatorID.TRAININDICATORTONE] as IndicatorBase).CalculateAvailableStateAndEnabledPosition(((IFittingMdaV1)ParentInstrument.FittingMDA).PediatricGroup);
            }
        }

        private void CalculateAndSetPerformanceString(int position)
        {
            // The list is filled once per instance and is indexed by taper position, so the
            // position must be within its range.
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }
            SetPerformanceString(m_performanceStringList[position]);
        }
    }
}
