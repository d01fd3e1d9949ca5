/*
 * Presents one compression ratio control that acts on a channel's GLoud and GSoft adjustments
 * together. It listens for attempted position changes on either adjustment and recomputes whether
 * the ratio is at its maximum or minimum, raising an event for each flag that changes. Increment
 * and Decrement move the underlying adjustments inside an adjustment change transaction. When
 * neither adjustment is suppressing its change events, the move is also wrapped in an undo
 * transaction whose end always follows its begin.
 */
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Definition;
using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    //Controls both the Gsoft and GLoud tapers (Loud is controlled bu the CR)
    public class CompressionRatioAdjustment : IUpDownAdjustment, IToolTipAdjustment
    {
        /// <summary>
        /// Both adjustments must also be ICompressionRatioSupportingAdjustment and AdjustmentBase,
        /// because the code casts to those types and uses the results without null checks.
        /// </summary>
        private IAdjustment gLoudAdjustment;
        private IAdjustment gSoftAdjustment;
        /// <summary>
        /// The parent channel leads to the memory and then to the instrument, which supplies the
        /// transactions and the side used in the tooltip.
        /// </summary>
        private IChannel parentChannel;

        /// <summary>
        /// True when neither adjustment can compress further, so Increment does nothing.
        /// </summary>
        private bool m_isMax;
        public bool IsMax { get { return m_isMax; } }

        /// <summary>
        /// True when GSoft and GLoud are at the same position, so Decrement does nothing.
        /// </summary>
        private bool m_isMin;
        public bool IsMin { get { return m_isMin; } }
        
        public event EventHandler IsMaxChanged;
        public event EventHandler IsMinChanged;

        public CompressionRatioAdjustment(IAdjustment gLoud, IAdjustment gSoft, IChannel channel)
        {
            gLoudAdjustment = gLoud;
            gSoftAdjustment = gSoft;
            parentChannel = channel;

            // We need to figure out when to indicate that this adjustment cannot move anymore even though the adjustment may
            // be moved by some other piece of code.
            gLoudAdjustment.PositionChangeAttempted += this.GLoudOrGSoftPositionChangeAttempted;
            // Subscribing to attempted changes keeps IsMax and IsMin current even when other code
            // moves the adjustments.
            gSoftAdjustment.PositionChangeAttempted += this.GLoudOrGSoftPositionChangeAttempted;
            
            // Initial fire
            RecalculateAndSetIsMaxAndIsMin();
        }
        
        private void GLoudOrGSoftPositionChangeAttempted(object sender, EventArgs e)
        {
            RecalculateAndSetIsMaxAndIsMin();
        }
        
        /// <summary>
        /// Each event is raised only when its flag actually changes. For example, if IsMax was
        /// false and neither adjustment can compress further any more, only IsMaxChanged fires.
        /// </summary>
        private void RecalculateAndSetIsMaxAndIsMin()
        {
            bool prevIsMax = m_isMax;
            bool prevIsMin = m_isMin;

            ICompressionRatioSupportingAdjustment gLoudCompAdjustment = gLoudAdjustment as ICompressionRatioSupportingAdjustment;
            ICompressionRatioSupportingAdjustment gSoftCompAdjustment = gSoftAdjustment as ICompressionRatioSupportingAdjustment;

            // IsMax holds when neither side reports CanCompressFurther.
            m_isMax = !(gLoudCompAdjustment.CanCompressFurther() || gSoftCompAdjustment.CanCompressFurther());
            // IsMin compares positions, not taper values.
            m_isMin = (gSoftAdjustment.Position == gLoudAdjustment.Position);

            if ((m_isMax != prevIsMax) && (IsMaxChanged != null))
                IsMaxChanged.Invoke(this, System.EventArgs.Empty);
            if ((m_isMin != prevIsMin) && (IsMinChanged != null))
                IsMinChanged.Invoke(this, System.EventArgs.Empty);
        }
        
        public virtual void Increment()
        {
            // Returns at once when IsMax is set, so no transaction is opened.
            if (IsMax)
                return;

            var instrument = (AudiologyInstrumentBase)parentChannel.ParentMemory.ParentInstrument;

            // The change counts as user-initiated only when neither adjustment suppresses its
            // PositionChangeAttempted event. Only a user-initiated change opens an undo
            // transaction.
            bool userInitiated = (!((gLoudAdjustment as AdjustmentBase).m_suppressPositionChangeAttemptedEvent)) &&
                (!((gSoftAdjustment as AdjustmentBase).m_suppressPositionChangeAttemptedEvent));

            if (userInitiated)
            {
                // The final true selects the increase wording.
                string undoText = AdjustmentBase.FormatUndoText(UndoText, UndoTextType.IncreaseDecreaseWithColon, true);
                instrument.FireUndoTransactionBegin(undoText);
            }

            // The undo transaction is ended in finally only when its begin was fired.
            try
            {
                // GLoud moves up until it reaches the last taper index, and after that GSoft moves
                // down instead. For example, with 10 taper entries and GLoud at 9, GSoft drops by
                // one.
                using (instrument.BeginAdjustmentChangeTransaction())
                {
                    //moves GLoud closer to GSoft
                    if (gLoudAdjustment.Position == gLoudAdjustment.Taper.Count - 1)
                        gSoftAdjustment.Position--;         //both at the top. just move gSoft
                    else
                        gLoudAdjustment.Position++;         //move Gloud towards gQuiet
                }
            }
            finally
            {
                if (userInitiated)
                    instrument.FireUndoTransactionEnd();
            }
        }

        public virtual void Decrement()
        {
            // Returns at once when IsMin is set, so no transaction is opened.
            if (IsMin)
                return;

            var instrument = (AudiologyInstrumentBase)parentChannel.ParentMemory.ParentInstrument;

            bool userInitiated = (!((gLoudAdjustment as AdjustmentBase).m_suppressPositionChangeAttemptedEvent)) &&
                (!((gSoftAdjustment as AdjustmentBase).m_suppressPositionChangeAttemptedEvent));

            if (userInitiated)
            {
                // The final false selects the decrease wording.
                string undoText = AdjustmentBase.FormatUndoText(UndoText, UndoTextType.IncreaseDecreaseWithColon, false);
                instrument.FireUndoTransactionBegin(undoText);
            }

            try
            {
                // Only GLoud moves down, and GSoft is never touched here.
                using (instrument.BeginAdjustmentChangeTransaction())
                {
                    //move GLoud towards GQuiet
                    gLoudAdjustment.Position--;
                }
            }
            finally
            {
                if (userInitiated)
                    instrument.FireUndoTransactionEnd();
            }
        }

        public string UndoText
        {
            get { return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_CompressionRatioAdjustment_CompressionRatioUndo); }
        }

        public string ToolTipTextWithSide
        {
            get
            {
                string sideStr = SideEnumTranslator.GetTranslatedAudiologySide(parentChannel.ParentMemory.ParentInstrument.Side);
                // The translated side is lower-cased with the invariant culture, trimmed, and
                // appended to the base tooltip after a single space.
                return (ToolTipTextBase + " " + sideStr.ToLower(CultureInfo.InvariantCulture).Trim());
            }
        }

        public string ToolTipTextBase
        {
            get { return AudiologyTranslator.GetString(AudiologyStringKeys.Audiology_Instrument_CompressionRatioAdjustment_CompressionRatioTooltip); }
        }
    }
}
