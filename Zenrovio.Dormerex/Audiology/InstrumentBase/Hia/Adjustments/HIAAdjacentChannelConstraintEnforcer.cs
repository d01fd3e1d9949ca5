/*
 * A do-nothing adjacent-channel constraint enforcer. It never changes a channel, always reports
 * enforcement as suppressed, and hands out scope objects that do nothing when disposed and list no
 * affected adjustments. The class holds no state, so the shared Default instance serves every
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    public class HIAAdjacentChannelConstraintEnforcer : IAdjacentChannelConstraintEnforcer
    {
        public double GainOffsetConstraint
        {
            // The limit reported is int.MaxValue widened to double.
            get { return int.MaxValue; }
        }

        public void EnforceAdjacentChannelConstraint(IChannel channel, string adjustmentName, int constrainingPosition,
            Func<IChannel, int, IList<IChannelAdjustment>> adjustmentsConstrainingCurrentAdjustment)
        {
            // do nothing
        }

        /// <summary>
        /// The class holds no state, so one shared instance is enough.
        /// </summary>
        public static readonly HIAAdjacentChannelConstraintEnforcer Default = new HIAAdjacentChannelConstraintEnforcer();

        public IDisposable BeginEnforcementSuppressionScope()
        {
            return new NoopDisposableAndUndoableEnforcementScope();
        }

        public bool IsEnforcementSuppressed
        {
            // Reads true whether or not a suppression scope was begun, because suppression is
            // never tracked.
            get { return true; }
        }

        public void EndEnforcementSuppressionScope()
        {
        }

        public IUndoableAdjacentChannelConstraintEnforcementScope BeginUndoableEnforcementScope()
        {
            return new NoopDisposableAndUndoableEnforcementScope();
        }

        private sealed class NoopDisposableAndUndoableEnforcementScope : IDisposable, IUndoableAdjacentChannelConstraintEnforcementScope
        {
            public void Dispose()
            {
                
            }

            public bool UndoOnDispose
            {
                get { return false; }
                // The setter discards its value, so UndoOnDispose always reads false.
                set { }
            }

            public IEnumerable<IPositionAdjustment> AffectedAdjustments
            {
                get { return Enumerable.Empty<IPositionAdjustment>(); }
            }
        }
    }
}
