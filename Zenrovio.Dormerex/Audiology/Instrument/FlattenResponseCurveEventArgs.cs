using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Contains arguments for flatten response curve event.
    /// </summary>
    public class FlattenResponseCurveEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FlattenResponseCurveEventArgs" /> class.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        /// <param name="memory">The memory.</param>
        /// <exception cref="System.ArgumentNullException">instrument</exception>
        public FlattenResponseCurveEventArgs(IAudiologyInstrument instrument, int memory)
        {
            // The instrument is required; the memory index is stored without a range check.
            if (instrument == null)
            {
                throw new ArgumentNullException("instrument");
            }

            Instrument = instrument;
            Memory = memory;
            // Starts false. A handler sets it to true to make SetReserveGain leave everything
            // unchanged and return false.
            Cancel = false;
        }

        /// <summary>
        /// Gets the instrument.
        /// </summary>
        /// <value>
        /// The instrument.
        /// </value>
        public IAudiologyInstrument Instrument { get; private set; }

        /// <summary>
        /// Gets the memory.
        /// </summary>
        /// <value>
        /// The memory.
        /// </value>
        public int Memory { get; private set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="FlattenResponseCurveEventArgs" /> is cancel.
        /// </summary>
        /// <value>
        ///   <c>true</c> if cancel; otherwise, <c>false</c>.
        /// </value>
        public bool Cancel { get; set; }
    }
}
