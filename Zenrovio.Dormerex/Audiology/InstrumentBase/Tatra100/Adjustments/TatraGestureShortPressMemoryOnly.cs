/*
 * Fixes a short-press gesture to the memory-increase function. Once a parent is set, the gesture
 * is disabled, its position is forced to MemoryIncrease and the performance string follows that
 * position. Syncing and position changes do nothing, so no parameter is read or written.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    public class TatraGestureShortPressMemoryOnly : HIAGestureShortPress
    {
        public override UserControlGesture GestureType { get { return UserControlGesture.SP_With_MP_Parameters; } }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            m_enabled = false;
            m_position = (int)UserControlFunction.MemoryIncrease;
            CalculateAndSetPerformanceString((int)UserControlFunction.MemoryIncrease);
        }

        protected override void OnSyncPositionWithParameters(bool trusted)
        {
            // do nothing, this is a memory only Gesture!!
        }

        protected override void ChangeThingsThatAffectMyself(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // do nothing, this is a memory only Gesture!!
        }

        protected override void ChangeThingsThatAffectOtherAdjustments(AdjustmentPositionChangeAttemptedEventArgs e)
        {
            // do nothing, this is a memory only Gesture!!
        }

        protected override void SetEnabledStates()
        {
            // The array has one slot per UserControlFunction value, so indexing by the enum's
            // integer relies on the values running from zero without gaps; only MemoryIncrease is
            // enabled.
            bool[] enabledStates = new bool[Enum.GetValues(typeof(UserControlFunction)).Length];
            enabledStates[(int)UserControlFunction.MemoryIncrease] = true;
            Taper.EnabledStates = enabledStates;
        }
    }
}
