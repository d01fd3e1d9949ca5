/*
 * Presents one channel's loud-gain and soft-gain adjustments as a single control that pushes the
 * gains of the bands in the channel's frequency range when an adjustment cannot reach its
 * requested position. Setting SoftPosition or LoudPosition clamps the request to the taper and
 * moves the adjustment inside an undo transaction and an adjustment change transaction. Any
 * shortfall is then added to every in-range band. Increment and decrement move the bands directly,
 * IsMax and IsMin come from the soft and loud adjustments with their change events re-raised from
 * this object, and PerformDispose removes those subscriptions.
 */
using System;
using System.Text;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public class LoudSoftPushableCombinedAdjustment : MultiAdjustmentBase
    {
        protected IAdjustment m_gloud;
        protected IAdjustment m_gsoft;
        protected IChannel m_parentChannel;

        public LoudSoftPushableCombinedAdjustment(IAdjustment gloud, IAdjustment gsoft, IChannel parentChannel) :
            base(parentChannel.ParentMemory)
        {
            this.m_gloud = gloud;
            this.m_gsoft = gsoft;
            this.m_parentChannel = parentChannel;

            // These handlers are detached in PerformDispose; without that, the wrapped adjustments
            // would keep this object reachable.
            gloud.IsMinChanged += new EventHandler(gloud_IsMinChanged);
            gsoft.IsMaxChanged += new EventHandler(gsoft_IsMaxChanged);

            this.m_name = "LoudSoftPushableCombined";
            
            this.m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_LoudSoftPushableCombinedAdjustment_UndoText);
            this.m_baseToolTipText = AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_LoudSoftPushableCombinedAdjustment_ToolTipText);

            // grant access to group members
            this.Adjustments.Add(gloud.Name, gloud);
            this.Adjustments.Add(gsoft.Name, gsoft);
        }

        public int SoftPosition
        {
            get { return m_gsoft.Position; }
            set { CommonPositionSet(m_gsoft, value); }
        }

        public int LoudPosition
        {
            get { return m_gloud.Position; }
            set { CommonPositionSet(m_gloud, value); }
        }

        protected virtual void CommonPositionSet(IAdjustment adjustment, int newPosition)
        {
            // No change, nothing to do and no need for transactions
            int initialPosition = adjustment.Position;
            // This compares the unclamped request with the current position, so a request that
            // already matches returns before any clamping or transaction.
            if (initialPosition == newPosition)
                return;

            if (newPosition < 0)
                newPosition = 0;
            // Clamps to the taper: with 20 taper steps, a request of 25 becomes 19 and a request
            // of -3 becomes 0.
            if (newPosition >= adjustment.Taper.Count)
                newPosition = adjustment.Taper.Count - 1;

            AudiologyInstrumentBase instrument = (AudiologyInstrumentBase)this.m_parentChannel.ParentMemory.ParentInstrument;

            // If the adjustment suppresses its change event, no undo transaction is begun here,
            // and the finally block ends none.
            bool fireUndo = !(adjustment as AdjustmentBase).m_suppressPositionChangeAttemptedEvent;
            if (fireUndo)
            {
                bool isLowering = (initialPosition > newPosition);
                string undoText = AdjustmentBase.FormatUndoText(UndoText, UndoTextType.IncreaseDecreaseWithColon, isLowering);
                instrument.FireUndoTransactionBegin(undoText);
            }

            try
            {
                // The adjustment change and any band pushes share one adjustment change
                // transaction, nested inside the undo transaction.
                using (instrument.BeginAdjustmentChangeTransaction())
                {
                    adjustment.Position = newPosition;

                    // push gains when this value is changed
                    if (adjustment.Position != newPosition)
                    {

                        // The shortfall between request and result goes to the bands. For example,
                        // a request of 10 that lands at 7 adds 3 to each band in range, and a
                        // request of 2 that lands at 5 subtracts 3.
                        int delta = newPosition - adjustment.Position;

                        foreach (Band band in this.m_parentChannel.ParentMemory.Bands)
                        {
                            // A band counts as part of the channel when its display frequency lies
                            // within LowFrequency..HighFrequency, with both ends included.
                            if (m_parentChannel.LowFrequency <= band.DisplayFrequency && m_parentChannel.HighFrequency >= band.DisplayFrequency)
                            {
                                band.Adjustment.Position += delta;
                            }
                        }
                    }
                }
            }
            finally
            {
                if (fireUndo)
                    instrument.FireUndoTransactionEnd();
            }
        }

        protected override bool OnIncrement(int incrementCount)
        {
            int initialPosition = this.m_gsoft.Position;

            // The push is capped by the soft position: with an increment count of 5 and soft at 3,
            // each in-range band drops by 3.
            int delta = Math.Min(incrementCount, m_gsoft.Position);
            foreach (Band band in this.m_parentChannel.ParentMemory.Bands)
            {
                if (m_parentChannel.LowFrequency <= band.DisplayFrequency && m_parentChannel.HighFrequency >= band.DisplayFrequency)
                {
                    band.Adjustment.Position -= delta;
                }
            }

            // Reports success only if lowering the bands moved the soft adjustment itself.
            return (initialPosition != m_gsoft.Position);
        }

        protected override bool OnDecrement(int decrementCount)
        {
            int initialPosition = this.m_gloud.Position;

            // Room left on the loud taper caps the push: with 20 steps, loud at 15 and a decrement
            // count of 10, the room is 19 - 15 = 4, so each in-range band rises by 4.
            int possibleDelta = m_gloud.Taper.Count - 1 - m_gloud.Position;
            int delta = Math.Min(decrementCount, possibleDelta);
            foreach (Band band in this.m_parentChannel.ParentMemory.Bands)
            {
                if (m_parentChannel.LowFrequency <= band.DisplayFrequency && m_parentChannel.HighFrequency >= band.DisplayFrequency)
                {
                    band.Adjustment.Position += delta;
                }
            }

            // Reports success only if raising the bands moved the loud adjustment.
            return (initialPosition != m_gloud.Position);
        }

        public override bool IsMax
        {
            get { return m_gsoft.IsMax; }
        }

        public override bool IsMin
        {
            get { return m_gloud.IsMin; }
        }

        public override void OnRecalculateIsMax()
        {
            // taken care of by m_gsoft
        }

        public override void OnRecalculateIsMin()
        {
            // taken care of by m_gloud
        }

        void gloud_IsMinChanged(object sender, System.EventArgs e)
        {
            // Re-raised with this object as sender, so listeners of the combined control see the
            // loud adjustment's limit change as its own.
            OnIsMinChanged(this, EventArgs.Empty);
        }

        void gsoft_IsMaxChanged(object sender, System.EventArgs e)
        {
            OnIsMaxChanged(this, EventArgs.Empty);
        }

        protected override void  PerformDispose()
        {
 	         m_gloud.IsMinChanged -= gloud_IsMinChanged;
             m_gsoft.IsMaxChanged -= gsoft_IsMaxChanged;

             base.PerformDispose();
        }
    }

}
