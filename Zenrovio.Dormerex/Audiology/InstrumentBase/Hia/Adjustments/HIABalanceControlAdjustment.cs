/*
 * Balance control maps a discrete position to the firmware's BalanceLevel parameter through a
 * taper that is looked up by name once the parent instrument is set. A position change writes the
 * taper value for the new position into BalanceLevel in every memory and refreshes the performance
 * string. An external change also recomputes indicator availability for the whole instrument.
 * Syncing reads BalanceLevel back from global memory and maps it to the nearest taper position. It
 * then either only moves the position (trusted) or writes the parameters back (untrusted). The
 * control is enabled only when some memory has CrosBiCrosMode at the Cros position.
 */
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIABalanceControlAdjustment : HIAInstrumentAdjustmentBase, ICrosBiCrosAdjustment
    {
        public HIABalanceControlAdjustment()
        {
            m_name = "BalanceControl";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.BalanceControlText);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.BalanceControlText);
            m_undoTextType = UndoTextType.GenericAdjustment; // do not support merged undos
        }
        #region AdjustmentBase Implementation
        public override AdjustmentType AdjustmentType
        {
            get
            {
                return AdjustmentType.NonCompletionSequence;
            }
        }
        /// <summary>
        ///  Load the taper for this adjustment.
        /// </summary>
        protected override void OnParentSet()
        {
            // The taper table belongs to the HIAInstrument, so it can only be fetched once a
            // parent exists; position handling below indexes Taper.
            m_taper = ((HIAInstrument)((IAdjustmentBase)this).ParentInstrument).TaperLookup.GetAdjustmentTaper(m_name);
        }
        #endregion // AdjustmentBase Implementation
        #region Position change handling
        // Position has already been changed by time this function is called.
        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // An internal change rewrites only this adjustment's own parameters and does not
            // recompute the indicators.
            ChangeThingsThatAffectMyself(e); // Change
        }
        // Position has already been changed by time this function is called.
        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            ChangeThingsThatAffectMyself(e); // Change
            // The parameters are written before the indicators are recalculated, so the
            // recalculation sees the new balance level.
            ChangeThingsThatAffectOtherAdjustments(e); // Notify
        }
        // Post a change of position due to change in parameters
        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            HIAInstrument instr = (HIAInstrument)ParentInstrument;
            int existingPosition = Position;
            double existingPercentage = Value;

            // Get the parameters and convert to position
            double balanceLevelParameter = instr.GetParamValue(MemoryTypeID.Global, ParamIdentifier.BalanceLevel, 0);
            balanceLevelParameter = Taper[(int)balanceLevelParameter];
            int newPosition = Taper.FindNearestPositionForValue((int)balanceLevelParameter);

            // The firmware has a continuous percentage and the GUI can only do discrete steps.  
            if (existingPosition != newPosition)
            {
                if (trusted)
                {
                    // Trusted: the device already holds these parameters, so only the position and
                    // the performance string are updated, and nothing is written back.
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                    CalculateAndSetPerformanceString(newPosition);
                }
                else
                {
                    // Untrusted: going through the internal-set path writes BalanceLevel back for
                    // every memory at the new position.
                    SetPositionInternally(newPosition);
                }
            }
            else
            {
                // The position is unchanged but the stored value differs from the taper value. The
                // parameters are rewritten at the same position so the firmware lands on the taper
                // step.
                if (!trusted && existingPercentage != balanceLevelParameter)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(existingPosition, newPosition, newPosition));
                }
            }
        }
        #endregion // Position change handling
        #region Convenience Functions
        protected void CalculateAndSetPerformanceString(int position)
        {
            // The list is built from the taper on first use and then reused. The position must lie
            // within its range.
            if (!m_performanceListFilled) // Only do this once
            {
                m_performanceStringList = ((HIAInstrument)ParentInstrument).TaperLookup.FillPerformanceStringList(Name, Taper);
                m_performanceListFilled = true;
            }
            SetPerformanceString(m_performanceStringList[position]);
        }
        #region Convenience Functions
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            double balanceLevel = Taper[e.NewPosition];
            HIAInstrument instr = (HIAInstrument) ParentInstrument;
            foreach (var mem in ParentInstrument.GetAllMemories())
            {
                // Each memory's index is mapped to its firmware memory type, so the same balance
                // level reaches every memory.
                var paramMemoryType = CommonAdjustmentFunctions.GetFirmwareMemory(mem.MemoryIndex);

                instr.SetParamValue(paramMemoryType, ParamIdentifier.BalanceLevel, balanceLevel);
            }
            
            // This runs after the parameter writes, for both the internal and the external path.
            CalculateAndSetPerformanceString(e.NewPosition);
        }

        /// <summary>
        /// Do our share of the update to the other adjustments
        /// </summary>
        /// <param name="e">The event arguments</param>
        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Recomputes the available state and enabled position of indicators across the whole
            // parent instrument, not only for this adjustment.
            CommonAdjustmentFunctions.CalculateAvailableStateAndEnabledPositionForIndicators(ParentInstrument);
        }
        #endregion
        #endregion
        #region ICrosBiCrosAdjustment Members
        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            get { return new[] { CrosBiCrosDeviceType.Transmitter, CrosBiCrosDeviceType.Receiver }; }
        }
        public void CalculateEnabledPosition()
        {
            // Memories without a CrosBiCrosMode adjustment are skipped by the null check. One
            // memory at Cros is enough to enable the control.
            bool crosIsEnabled = ParentInstrument.Memories.Any(memory =>
                memory.Adjustments["CrosBiCrosMode"] != null
                && memory.Adjustments["CrosBiCrosMode"].Position ==
                    (int)CrosBiCrosPosition.Cros);
            SetEnabled(crosIsEnabled);
        }
        #endregion
    }
}
