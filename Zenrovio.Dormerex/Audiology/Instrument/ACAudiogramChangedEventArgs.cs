using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// AC Audiogram Changed Event Args
    /// </summary>
    public class ACAudiogramChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Construct a new instance of ac audiogram changed event args
        /// </summary>
        /// <param name="acAudiogramCurve">The ac audiogram curve that is changing</param>
        public ACAudiogramChangedEventArgs(AudiogramCurve acAudiogramCurve)
        {
            // The curve is stored as passed, with no null check or copy, so handlers see whatever
            // the raiser supplied, and the setter lets a handler replace it.
            ACAudiogramCurve = acAudiogramCurve;
        }

        /// <summary>
        /// Audiogram curve that is changing
        /// </summary>
        public AudiogramCurve ACAudiogramCurve { get; set; }
    }
}
