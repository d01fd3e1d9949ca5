/*
 * Describes one tinnitus band as an index, low and high edges in Hz, and an integer display
 * frequency. Width is computed from the edges on each read. The display frequency is stored
 * separately and need not be the midpoint; for example, band 0 spans 0–250 but displays at 200.
 */
namespace Zenrovio.Dormerex.Audiology
{
    using System;

    /// <summary>
    /// Our definition for Tinnitus Bands.
    /// </summary>
    public class TinnitusBandDefinition
    {
        private readonly int _index;
        public int Index { get { return _index; } }

        private readonly double _lowFrequency;
        public double LowFrequency { get { return _lowFrequency; } }

        private readonly double _highFrequency;
        public double HighFrequency { get { return _highFrequency; } }

        public double Width { get { return this.HighFrequency - this.LowFrequency; } }

        private readonly int _displayFrequency;
        public int DisplayFrequency { get { return _displayFrequency; } }

        public TinnitusBandDefinition(int index, double lowFrequency, double highFrequency, int displayFrequency)
        {
            _index = index;
            _lowFrequency = lowFrequency;
            _highFrequency = highFrequency;
            _displayFrequency = displayFrequency;
        }
    }
}
