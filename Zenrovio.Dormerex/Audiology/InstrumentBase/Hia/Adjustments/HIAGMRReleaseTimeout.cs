/*
 * Keeps a stepped adjustment in step with a timeout firmware parameter in the CP-modified memory.
 * Positions map to values through a taper loaded when the parent instrument is set. Syncing reads
 * the parameter and picks the nearest taper position, and setting a position writes that
 * position's taper value back. The parameter is read or written only when the instrument defines
 * it. Performance strings are built from the taper on first use and looked up by position.
 */
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments {
    public class HIAGMRReleaseTimeout : HIAInstrumentAdjustmentBase {
        /// <summary>
        /// The sync path and the write path both use this property, so an override changes which
        /// parameter both of them touch.
        /// </summary>
        protected virtual ParamIdentifier GMRTimeoutParameter {
            get { return ParamIdentifier.GMRTimeout; }
        }

        public HIAGMRReleaseTimeout() {
            m_name = "GMRReleaseTimeout";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.HIA_TOOLTIP_GMR_RELEASE_TIMEOUT);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.HIA_UNDO_GMR_RELEASE_TIMEOUT);
        }

        public override AdjustmentType AdjustmentType {
            get { return AdjustmentType.Default; }
        }

        protected override void OnParentSet() {
            // Syncing, writing and the performance strings all index this taper, so it must be set
            // before any of them runs.
            m_taper = ((HIAInstrument)m_parentInstrument).TaperLookup.GetAdjustmentTaper("GMRReleaseTimeout");
        }

        protected override void OnSyncPositionWithParameters(bool trusted) {
            HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;
            double oldVal = Value;
            double value = 0;
            // When the instrument has no definition for the parameter, value stays 0 and the
            // position nearest to 0 is used.
            if (hiaInstrument.GetParamDefinition(MemoryTypeID.MemTypeCPModified,
                                                 GMRTimeoutParameter) != null) {
                value = hiaInstrument.GetParamValue(MemoryTypeID.MemTypeCPModified, GMRTimeoutParameter);
            }
            int oldPosition = Position;
            int newPosition = Taper.FindNearestPositionForValue(value);
            // Example: if the parameter holds 37 and the nearest position's taper value is 40, the
            // position is unchanged but the values differ. An untrusted sync then re-applies the
            // position, which writes 40 back to the parameter.
            if (oldPosition == newPosition) {
                if (!trusted) {
                    if (oldVal != value) {
                        OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(oldPosition, newPosition, newPosition));
                    }
                }
            } else {
                // A trusted sync only moves the position and refreshes the text, leaving the
                // parameter as read. An untrusted sync goes through the normal internal setter.
                if (trusted) {
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                } else {
                    SetPositionInternally(newPosition);
                }
            }
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e) {
            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e) {
            ChangeThingsThatAffectMyself(e);
            // This is an empty hook here, so an external set has the same effect as an internal
            // one.
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e) {
            HIAInstrument hiaInstrument = (HIAInstrument)ParentInstrument;
            double newValue = base.Taper[e.NewPosition];
            if (hiaInstrument.GetParamDefinition(MemoryTypeID.MemTypeCPModified, GMRTimeoutParameter) != null) {
                ((HIAInstrument)ParentInstrument).SetParamValue(MemoryTypeID.MemTypeCPModified, GMRTimeoutParameter, (double)newValue);
            }

            CalculateAndSetPerformanceString(e.NewPosition);
        }

        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e) {
        }

        /// <summary>
        /// The list is filled once and reused. The position must be a valid index into it.
        /// </summary>
        protected void CalculateAndSetPerformanceString(int position) {
            if (!m_performanceListFilled) {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(Name, base.Taper);
                m_performanceListFilled = true;
            }
            SetPerformanceString(m_performanceStringList[position]);
        }
    }
}
