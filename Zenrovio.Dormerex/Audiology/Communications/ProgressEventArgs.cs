using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Event arg for reporting FirstSetup progress
    /// </summary>
    public class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs the event args object.
        /// </summary>
        public ProgressEventArgs(int ProgressID, double percentComplete, Side side)
        {
            _progressID = ProgressID;
            // Stored unchecked; a handler should not assume it lies between 0 and 100.
            _percentComplete = percentComplete;
            _side = side;
        }

        private int _progressID;

        /// <summary>
        /// Get ProgressID
        /// </summary>
        public int ProgressID
        {
            get { return _progressID; }
        }

        private double _percentComplete;

        /// <summary>
        /// Get PercentComplete
        /// </summary>
        public double PercentComplete
        {
            get { return _percentComplete; }
        }

        private Side _side;

        /// <summary>
        /// Get programmer channel: Left or Right
        /// </summary>
        public Side Side
        {
            get { return _side; }
        }
    }
}
