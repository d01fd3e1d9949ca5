using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Event arg for reporting firmware upgrade progress
    /// </summary>
    public class HAFirmwareUpgradeProgressEventArgs : EventArgs
    {
        private HAFirmwareUpgradeProgressIDs progressID_;
        private Side side_;

        /// <summary>
        /// Constructs the event args object.
        /// </summary>
        public HAFirmwareUpgradeProgressEventArgs(HAFirmwareUpgradeProgressIDs ProgressID, 
                                                  double percentComplete, 
                                                  Side side)
        {
            progressID_ = ProgressID;
            percentComplete_ = percentComplete;
            side_ = side;
        }

        /// <summary>
        /// Get ProgressID
        /// </summary>
        public HAFirmwareUpgradeProgressIDs ProgressID
        {
            get { return progressID_; }
        }

        /// <summary>
        /// Declared here but set in the constructor along with the other two fields.
        /// </summary>
        private double percentComplete_;
        /// <summary>
        /// Get PercentComplete
        /// </summary>
        public double PercentComplete
        {
            get { return percentComplete_; }
        }

        /// <summary>
        /// Get programmer channel: Left or Right
        /// </summary>
        public Side Side
        {
            get
            {
                return side_;
            }
        }
    }
}
