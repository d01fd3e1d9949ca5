/*
 * Adds a max-output adjustment to the loud/soft combined control. When a loud-position request
 * lands above the requested value, max output may be lowered by one step instead of pushing the
 * bands. The decision samples the instrument model at a single frequency, Frequency, which starts
 * at int.MinValue until a caller sets it.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class MaxOutputLoudSoftPushableCombinedAdjustment : LoudSoftPushableCombinedAdjustment
    {
        private readonly IAdjustment m_maxOutput;

        private int m_frequency = int.MinValue;

        public MaxOutputLoudSoftPushableCombinedAdjustment(IAdjustment maxOutput, IAdjustment gloud, IAdjustment gsoft, IChannel parentChannel) :
            base(gloud, gsoft, parentChannel)
        {
            m_maxOutput = maxOutput;

            m_name = "MaxOutputLoudSoftPushableCombined";
        }

        public int Frequency
        {
            get { return m_frequency; }
            set { m_frequency = value; }
        }

        protected override void CommonPositionSet(IAdjustment adjustment, int newPosition)
        {
            // The direct attempt runs first. Only when it reports failure does the base path run,
            // with its clamping, transactions and band pushing, starting from wherever the attempt
            // left the adjustment.
            if (!AttemptPositionSet(adjustment, newPosition))
                base.CommonPositionSet(adjustment, newPosition);
        }

        private bool AttemptPositionSet(IAdjustment adjustment, int attemptedPosition)
        {
            // Set directly, with no undo or adjustment change transaction of its own.
            adjustment.Position = attemptedPosition;

            if (adjustment.Position == attemptedPosition)
                return true;

            if (adjustment != m_gloud)
                return false;

            // Continues only when the loud adjustment stopped above the requested position, that
            // is, short of the smaller value that means louder.
            if (attemptedPosition > adjustment.Position)
                return false;

            if (m_maxOutput.IsMax)
                return false;

            var model = m_parentChannel.ParentMemory.ParentInstrument.Model;

            int memoryIdx = m_parentChannel.ParentMemory.MemoryIndex;

            var gloudOutputAtFreq = new Curve(new[]{Frequency});

            var maxPowerOutputAtFreq = new Curve(new[]{Frequency});
            // Models this memory's output at Frequency for a 90 input level and for the model's
            // headroom input level.
            model.GetAcousticOutput(memoryIdx, ModelConsumerType.LimiterFitter, 90, gloudOutputAtFreq);
            model.GetAcousticOutput(memoryIdx, ModelConsumerType.LimiterFitter, model.HeadRoomInputLevel, maxPowerOutputAtFreq);

            double gloudOutput = gloudOutputAtFreq.GetByIndex(0);

            int limiter = m_gloud.Position; // smaller value means louder

            // If we can not get out any more gain either due to max gain or MPO easy out
            // otherwise decrease the MPO value, a smaller value means more gain.

            if (limiter == 0
                || Math.Abs(maxPowerOutputAtFreq.GetByIndex(0) - gloudOutput) < 2)
            {
                this.m_maxOutput.Position -= 1;
                return true;
            }
            else
            {
                return false;
            }
        }

    }
}
