using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// A gesture for capacative sweep
    /// </summary>
    /// <seealso cref="Zenrovio.Hia.Audiology.InstrumentBase.Hia.Adjustments.HIAGestureAdjustment" />
    public abstract class HIAGestureCapacativeSweep : HIAGestureAdjustment
    {
        /// <summary>
        /// Gets the type of the gesture.
        /// </summary>
        /// <value>
        /// The type of the gesture.
        /// </value>
        public override UserControlGesture GestureType
        {
            // Fixed gesture type; derived sweep gestures differ only in what they override beyond
            // this.
            get { return UserControlGesture.GestureCapacativeSweep; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HIAGestureCapacativeSweep" /> class.
        /// </summary>
        public HIAGestureCapacativeSweep() : base(AudiologyTranslator.GetString(AudiologyStringKeys.GestureSweepDisplayName))
        {
            // With the default AdjustmentNameForTaper, this name is also the taper key and the
            // performance list key.
            m_name = "GestureCapacativeSweep";
            m_ToolTipTextBase = AudiologyTranslator.GetString(AudiologyStringKeys.GestureSweepToolTip);
            m_undoText = AudiologyTranslator.GetString(AudiologyStringKeys.GestureSweepUndoString);
        }
    }
}
