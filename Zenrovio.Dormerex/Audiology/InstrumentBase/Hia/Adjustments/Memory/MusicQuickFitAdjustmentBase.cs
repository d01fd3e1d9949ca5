/*
 * Groups per-channel music adjustments for one input level, soft or loud, and steps them together.
 * Increment and Decrement open an adjustment change transaction on the parent instrument. Inside
 * it, for each member, they step that member's parent channel's soft or loud fine-tuning
 * adjustment rather than the member itself. Min/max recalculation is suppressed during the loop
 * and then run once over all members.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments.Memory
{
    public abstract class MusicQuickFitAdjustmentBase : MultiAdjustmentBase
    {
        /// <summary>
        /// Fixed at construction; only Soft and Loud are handled, and any other level makes
        /// Increment and Decrement throw InvalidOperationException inside the transaction.
        /// </summary>
        private readonly InputLevel _inputLevel;
        private readonly IMemory _parentMemory;

        protected MusicQuickFitAdjustmentBase(IMemory parentMemory, InputLevel inputLevel)
            : base(parentMemory)
        {
            _inputLevel = inputLevel;
            _parentMemory = parentMemory;
        }

        /// <summary>
        /// Members are keyed by name; each must also implement IChannelAdjustment, since the
        /// stepping loops cast to it.
        /// </summary>
        public void AddAdjustment(string name, IMusicChannelAdjustment adjustment)
        {
            Adjustments.Add(name, adjustment);
        }

        public override void Increment()
        {
            // The using block disposes the transaction even when the switch throws.
            using (_parentMemory.ParentInstrument.BeginAdjustmentChangeTransaction())
            {
                switch (_inputLevel)
                {
                    case InputLevel.Soft:
                        IncrementSoft();
                        break;
                    case InputLevel.Loud:
                        IncrementLoud();
                        break;
                    default:
                        throw new InvalidOperationException();
                }
            }
        }

        public override void Decrement()
        {
            using (_parentMemory.ParentInstrument.BeginAdjustmentChangeTransaction())
            {
                switch (_inputLevel)
                {
                    case InputLevel.Soft:
                        DecrementSoft();
                        break;
                    case InputLevel.Loud:
                        DecrementLoud();
                        break;
                    default:
                        throw new InvalidOperationException();
                }
            }
        }

        private void DecrementSoft()
        {
            // Suppression is lifted in finally even if a step throws, but the recalculation
            // afterwards runs only when every step succeeds.
            SuppressCalculatingMinMaxDuringAdjustmentPositionChange(true);
            try
            {
                foreach (var adjustment in Adjustments)
                {
                    var channelAdjustment = (IChannelAdjustment)adjustment;
                    // The member only identifies the channel; the channel's soft fine-tuning
                    // adjustment is what gets stepped.
                    var musicChannelAdjustment = (IUpDownAdjustment)channelAdjustment.ParentChannel.SoftFineTuningAdjustment;
                    musicChannelAdjustment.Decrement();
                }
            }
            finally
            {
                SuppressCalculatingMinMaxDuringAdjustmentPositionChange(false);
            }
            RecalculateMinMaxForAllAdjustments();
        }

        /// <summary>
        /// Same sequence as DecrementSoft, stepping each channel's loud fine-tuning adjustment.
        /// </summary>
        private void DecrementLoud()
        {
            SuppressCalculatingMinMaxDuringAdjustmentPositionChange(true);
            try
            {
                foreach (var adjustment in Adjustments)
                {
                    var channelAdjustment = (IChannelAdjustment)adjustment;
                    var musicChannelAdjustment = (IUpDownAdjustment)channelAdjustment.ParentChannel.LoudFineTuningAdjustment;
                    musicChannelAdjustment.Decrement();
                }
            }
            finally
            {
                SuppressCalculatingMinMaxDuringAdjustmentPositionChange(false);
            }
            RecalculateMinMaxForAllAdjustments();
        }

        /// <summary>
        /// Same sequence as DecrementSoft, incrementing the soft fine-tuning adjustment of each
        /// channel.
        /// </summary>
        private void IncrementSoft()
        {
            SuppressCalculatingMinMaxDuringAdjustmentPositionChange(true);
            try
            {
                foreach (var adjustment in Adjustments)
                {
                    var channelAdjustment = (IChannelAdjustment)adjustment;
                    var musicChannelAdjustment = (IUpDownAdjustment)channelAdjustment.ParentChannel.SoftFineTuningAdjustment;
                    musicChannelAdjustment.Increment();
                }
            }
            finally
            {
                SuppressCalculatingMinMaxDuringAdjustmentPositionChange(false);
            }
            RecalculateMinMaxForAllAdjustments();
        }

        /// <summary>
        /// Same sequence again, incrementing each channel's loud fine-tuning adjustment.
        /// </summary>
        private void IncrementLoud()
        {
            SuppressCalculatingMinMaxDuringAdjustmentPositionChange(true);
            try
            {
                foreach (var adjustment in Adjustments)
                {
                    var channelAdjustment = (IChannelAdjustment)adjustment;
                    var musicChannelAdjustment = (IUpDownAdjustment)channelAdjustment.ParentChannel.LoudFineTuningAdjustment;
                    musicChannelAdjustment.Increment();
                }
            }
            finally
            {
                SuppressCalculatingMinMaxDuringAdjustmentPositionChange(false);
            }
            RecalculateMinMaxForAllAdjustments();
        }

        /// <summary>
        /// The first and last members get a full Recalculate and those between only
        /// RecalculatePositions; with four members, indices 0 and 3 are full and 1 and 2
        /// positional. The counter also advances past members that are not IMinMaxRecalculable, so
        /// they still take an index.
        /// </summary>
        private void RecalculateMinMaxForAllAdjustments()
        {
            var adjustmentCounter = 0;
            foreach (var adjustment in Adjustments)
            {
                var recalculable = adjustment as IMinMaxRecalculable;
                if (recalculable != null)
                {
                    if (adjustmentCounter == 0 || adjustmentCounter == Adjustments.Count - 1)
                    {
                        recalculable.RecalculateMinMax(RecalcFlags.Recalculate);
                    }
                    else
                    {
                        recalculable.RecalculateMinMax(RecalcFlags.RecalculatePositions);
                    }
                }
                adjustmentCounter++;
            }
        }
    }
}
