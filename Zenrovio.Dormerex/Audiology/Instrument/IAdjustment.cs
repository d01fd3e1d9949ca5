/*
 * A contract for one fitting adjustment. It combines the min/max-measurable, position, up/down and
 * tooltip contracts, then adds the adjustment's value, name, enabled state, taper, enabled
 * position range, display and tooltip string lists, and undo text type. Its events let listeners
 * follow performance-string, enabled and taper changes, and ShouldCancelAdjustment lets them be
 * asked about a position change.
 */
using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IAdjustment : IMinMaxMeasurableAdjustment, IPositionAdjustment, IUpDownAdjustment, IToolTipAdjustment
    {
        event EventHandler PerformanceStringChanged;
        event EventHandler EnabledChanged;
        event EventHandler TaperChanged;

        AdjustmentType AdjustmentType { get; }
        double Value { get; }
        string Name { get; }
        string PerformanceString { get; }
        string[] PerformanceStringList { get; }
        string[] ToolTipList { get; }
        bool Enabled { get; }
        Taper Taper { get; }
        int MinEnabledPosition { get; }
        int MaxEnabledPosition { get; }

        void IncrementToNextEnabled();
        void DecrementToNextEnabled();

        IEnumerable<int> EnabledPositions { get; }

        void ClearPerformanceStringList();

        UndoTextType UndoTextType { get; }

        event EventHandler<AdjustmentPositionChangeWithCancelEventArgs> ShouldCancelAdjustment;

        void MatrixChangeRefresh();
    }
}
