/*
 * A disposable scope exposing the position adjustments it affects and a settable undo-on-dispose
 * flag.
 */
using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IUndoableAdjacentChannelConstraintEnforcementScope : IDisposable
    {
        bool UndoOnDispose { get; set; } 
        IEnumerable<IPositionAdjustment> AffectedAdjustments { get; }
    }
}
