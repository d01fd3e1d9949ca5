/*
 * Carries the adjustment that is changing TVS mode and the position it is moving to.
 * HIAAudioStreamingEnabled builds one with InvalidSelection and its own new position, then passes
 * it to CommonAdjustmentFunctions.SetAudioStreamingOverride.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Carries which TVS-affecting adjustment is changing and its new position to the shared
    /// streaming-override logic.
    /// </summary>
    public class HIAAudioStreamingAdjustmentsEventArgs : EventArgs
    {
        #region members
        private AdjustmentAffectingTVSMode m_adjBeingChanged;
        private int m_newPosition;
        #endregion

        #region Constructor

        /// <summary>
        /// Both values are stored as given, with no check, and the setters below can replace either
        /// one later.
        /// </summary>
        public HIAAudioStreamingAdjustmentsEventArgs(AdjustmentAffectingTVSMode adjBeingChanged, int newPosition)
        {
            this.m_adjBeingChanged = adjBeingChanged;
            this.m_newPosition = newPosition;
        }
        #endregion

        public AdjustmentAffectingTVSMode AdjBeingChanged
        {
            get { return m_adjBeingChanged; }
            set { m_adjBeingChanged = value; }
        }

        public int NewPosition
        {
            get { return m_newPosition; }
            set { m_newPosition = value; }
        }
    }


}
