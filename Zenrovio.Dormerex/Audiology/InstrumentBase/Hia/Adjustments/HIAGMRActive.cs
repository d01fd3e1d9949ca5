/*
 * One position drives both GMRValActive and GMRValInactive in E2E memory. It uses two pairs of
 * tapers, a plain pair and an E2E pair, and E2ESynchronizer chooses between them at write time.
 * The E2E pair depends on whether the instrument is a CROS receiver, and it is reloaded on every
 * sync. Syncing reads GMRValActive and takes the larger of the positions found in the plain and
 * E2E active tapers. It can also set the GMRActiveE2E adjustment without writing parameters. An
 * external switch to Active or Inactive also moves GMRActiveE2E, based on how memory-change
 * gestures are assigned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAGMRActive : HIAInstrumentAdjustmentBase, ICrosBiCrosAdjustment
    {
        private Taper m_ActiveTaper; // for non-E2E
        private Taper m_InactiveTaper; // for non-E2E
        /// <summary>
        /// The E2E pair is loaded by LoadE2ETaper, both from OnParentSet and at the start of every
        /// sync.
        /// </summary>
        private Taper m_ActiveE2ETaper;
        private Taper m_InactiveE2ETaper;

        public HIAGMRActive()
        {
            m_name = "GMRActiveInactive";
        }

        #region IAdjustment Members
        public override AdjustmentType AdjustmentType
        {
            get
            {
                return AdjustmentType.NonCompletionSequence;
            }
        }
        #endregion
        #region IAdjustmentBase Members
        // Makes up the bulk of IAdjustment Members minus the things defined in AdjustmentBase.
        public void RefreshParameters()
        {
            // A trusted sync that leaves GMRActiveE2E alone comes first. Writing afterwards pushes
            // the taper values for the current position and E2E mode into the firmware.
            SyncPositionWithParameters(true, false);
            SetParametersBasedOnPosition(Position);
        }
        #endregion // IAdjustmentBase Members

        #region private methods
        private void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            SetParametersBasedOnPosition(e.NewPosition);
        }
        private void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            HIAGMRActiveE2E activeE2E = ParentInstrument.Adjustments["GMRActiveE2E"] as HIAGMRActiveE2E;
            if (activeE2E != null)
            {
                // On Inactive to Active only: E2E becomes Active if some memory-change gesture has
                // E2E set, or if no gesture is a memory change at all. Otherwise it becomes
                // Inactive. For example, one memory-change gesture without E2E meets neither test,
                // so E2E goes Inactive.
                if (e.OldPosition == (int) ActiveInactive.Inactive && e.NewPosition == (int) ActiveInactive.Active)
                {
                    var hasMemoryChangeAssigned = ParentInstrument.UserControlManager.GestureAdjustments.Any(
                        gesture => gesture.PositionAsUserControlFunction.IsMemoryChange() && gesture.IsE2EAdjustmentSet);
                    var hasNoMemoryChangeAssigned =
                        ParentInstrument.UserControlManager.GestureAdjustments.All(
                            gesture => !gesture.PositionAsUserControlFunction.IsMemoryChange());

                    activeE2E.SetPositionInternally(hasMemoryChangeAssigned || hasNoMemoryChangeAssigned
                        ? (int)ActiveInactive.Active
                        : (int)ActiveInactive.Inactive);
                }
                // Switching GMR off always forces the E2E adjustment off as well.
                if (e.NewPosition == (int) ActiveInactive.Inactive)
                {
                    activeE2E.SetPositionInternally((int) ActiveInactive.Inactive);
                }
            }
        }

        private void SetParametersBasedOnPosition(int position)
        {
            HIAInstrument instr = ParentInstrument as HIAInstrument;
            // Both values come from the same taper family, so the active and inactive pair always
            // match one mode.
            bool isE2E = E2ESynchronizer.MemoriesShouldBeSetForE2E(ParentInstrument);
            double activeValue = (isE2E ? m_ActiveE2ETaper : m_ActiveTaper)[position];
            double inactiveValue = (isE2E ? m_InactiveE2ETaper : m_InactiveTaper)[position];
            // Both values go to the E2E memory type once, not to each memory.
            instr.SetParamValue(MemoryTypeID.E2E, ParamIdentifier.GMRValActive, activeValue);
            instr.SetParamValue(MemoryTypeID.E2E, ParamIdentifier.GMRValInactive, inactiveValue);
        }

        private void SyncPositionWithParameters(bool trusted, bool setE2EAdjustment)
        {
            var instr = ParentInstrument as HIAInstrument;
            LoadE2ETaper();
            // refresh tapers before use
            double existingPercentage = Value;
            double gmrValActive = instr.GetParamValue(MemoryTypeID.E2E, ParamIdentifier.GMRValActive);
            int existingPosition = Position;
            int nPos1 = m_ActiveTaper.FindPositionForValue(gmrValActive);
            int nPos2 = m_ActiveE2ETaper.FindPositionForValue(gmrValActive);
            // For example, nPos1 = 2 and nPos2 = 0 gives position 2, and the E2E adjustment below
            // is set Inactive.
            int newPosition = Math.Max(nPos1, nPos2);

            var e2eAdjustment = ParentInstrument.Adjustments["GMRActiveE2E"];
            if (setE2EAdjustment && e2eAdjustment != null)
            {
                ((HIAInstrumentAdjustmentBase)e2eAdjustment).SetPositionInternallyWithoutParameterChanges(nPos2 > nPos1
                    ? (int) ActiveInactive.Active : (int) ActiveInactive.Inactive);
            }

            if (existingPosition != newPosition)
            {
                if (trusted)
                {
                    // Trusted: the parameters already match, so only the position moves.
                    SetPositionInternallyWithoutParameterChanges(newPosition);
                }
                else
                {
                    // Untrusted: the internal-set path rewrites both GMR values for the new
                    // position.
                    SetPositionInternally(newPosition);
                }
            }
            else
            {
                // The position is unchanged but Value differs from the read GMRValActive, so both
                // values are rewritten at the same position.
                if (!trusted && existingPercentage != gmrValActive)
                {
                    OnSetPositionInternally(new AdjustmentPositionChangeAttemptedEventArgs(existingPosition, newPosition, newPosition));
                }
            }
        }
        #endregion // private methods

        #region protected methods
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
            // A base-driven sync always updates GMRActiveE2E, unlike RefreshParameters, which
            // passes false.
            SyncPositionWithParameters(trusted, true);
        }

        protected override void OnParentSet()
        {
            var instrument = ParentInstrument as HIAInstrument;
            m_ActiveTaper = instrument.TaperLookup.GetAdjustmentTaper(Name + "_Active");
            m_InactiveTaper = instrument.TaperLookup.GetAdjustmentTaper(Name + "_Inactive");
            // The active taper is what Taper exposes; the inactive one is used only to derive
            // GMRValInactive.
            m_taper = m_ActiveTaper;

            LoadE2ETaper();
        }

        private void LoadE2ETaper()
        {
            var instrument = ParentInstrument as HIAInstrument;
            // Receivers get their own E2E taper names; every other device type, None included,
            // uses the generic E2E names.
            if (instrument.CrosBiCrosDeviceType == CrosBiCrosDeviceType.Receiver)
            {
                m_ActiveE2ETaper = instrument.TaperLookup.GetAdjustmentTaper(Name + "_Active_E2E_CrosReceiver");
                m_InactiveE2ETaper = instrument.TaperLookup.GetAdjustmentTaper(Name + "_Inactive_E2E_CrosReceiver");
            }
            else
            {
                m_ActiveE2ETaper = instrument.TaperLookup.GetAdjustmentTaper(Name + "_Active_E2E");
                m_InactiveE2ETaper = instrument.TaperLookup.GetAdjustmentTaper(Name + "_Inactive_E2E");
            }
            
        }
        #endregion //protected methods
        #region ICrosBiCrosAdjustment Members-------------------------------------
        public IEnumerable<CrosBiCrosDeviceType> SupportedCrosDeviceTypes
        {
            // None and Receiver are listed, so instruments outside CROS/BiCROS are covered too.
            get { return new[] { CrosBiCrosDeviceType.None, CrosBiCrosDeviceType.Receiver }; }
        }
        #endregion ICrosBiCrosAdjustment Members-----------------------------------
    }
}
