/*
 * Shared base for the on/off E2E toggles that each pair with a gesture adjustment: position 1
 * means set, and whether the toggle is enabled follows the paired gesture's user-control function.
 * A move to position 1 is reverted to the old position when no valid E2E pair address exists,
 * except while a sync runs, which OnSync marks. Subclasses supply the gesture name and the two
 * change hooks; the external path runs both hooks, the internal path only the self hook.
 */
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public abstract class HIAGestureE2EAdjustment : HIAInstrumentAdjustmentBase, IGestureE2EAdjustment
    {
        protected abstract string GestureAdjustmentName { get; }

        public override AdjustmentType AdjustmentType { get { return AdjustmentType.Discrete; } }

        public bool IsSet
        {
            get { return Position == 1; }
        }

        public IGestureAdjustment GestureAdjustment
        {
            // Looked up by GestureAdjustmentName on every access rather than cached.
            get { return ParentInstrument.Adjustments[GestureAdjustmentName] as IGestureAdjustment; }
        }

        /// <summary>
        /// True only during OnSyncPositionWithParameters; it lifts the pair-address checks so that
        /// syncing can set the enabled state without being forced off.
        /// </summary>
        protected bool OnSync;

        public HIAGestureE2EAdjustment()
        {
            m_undoTextType = UndoTextType.IdentifiesGroup;
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            OnSync = true;
            try
            {
                UpdateEnabledState();
            }
            finally
            {
                OnSync = false;
            }
        }

        protected override void OnSetPositionInternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // Turning on without a valid pair address reverts to the old position and disables the
            // control; turning off is still allowed through.
            if (!OnSync && !ParentHIAInstrument.IsE2EPairAddressValid() && e.NewPosition == 1)
            {
                e.NewPosition = e.OldPosition;
                SetEnabled(false);
                return;
            }

            ChangeThingsThatAffectMyself(e);
        }

        protected override void OnSetPositionExternally(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            if (!OnSync && !ParentHIAInstrument.IsE2EPairAddressValid() && e.NewPosition == 1)
            {
                e.NewPosition = e.OldPosition;
                SetEnabled(false);
                return;
            }

            ChangeThingsThatAffectMyself(e);
            ChangeThingsThatAffectOtherAdjustments(e);
        }

        protected override void OnParentSet()
        {
            m_taper = ParentHIAInstrument.TaperLookup.GetAdjustmentTaper(m_name);
        }

        protected virtual void CalculateAndSetPerformanceString(int position)
        {
            if (!m_performanceListFilled)
            {
                m_performanceStringList = ((HIAInstrument)m_parentInstrument).TaperLookup.FillPerformanceStringList(m_name, Taper);
                m_performanceListFilled = true;
            }
            SetPerformanceString(m_performanceStringList[position]);
        }

        protected override void SetEnabled(bool isEnabled)
        {
            if (!OnSync && !ParentInstrument.IsE2EPairAddressValid())
            {
                base.SetEnabled(false);
                return;
            }

            // CanBeEnabled lets a subclass veto enabling; outside sync, a missing valid pair
            // address always forces the control off.
            base.SetEnabled(CanBeEnabled && isEnabled);
        }

        protected virtual bool CanBeEnabled
        {
            get { return true; }
        }

        protected abstract void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e);

        protected abstract void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e);

        public void UpdateEnabledState()
        {
            // Enabled exactly when the paired gesture's user-control function is not a disabled
            // one.
            SetEnabled(GestureAdjustment.PositionAsUserControlFunction.IsDisabled() == false);
        }
    }
}
