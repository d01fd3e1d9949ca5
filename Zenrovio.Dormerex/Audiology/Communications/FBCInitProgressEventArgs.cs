using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    #region FBCInitProgressEventArgs
    /// <summary>
    /// FBC Initialization and cross-loading Progress Event Reporting.
    /// </summary>
    public class FBCInitProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs the event args object.
        /// </summary>
        public FBCInitProgressEventArgs(FBCInitProgressIDs ProgressID, Side side)
        {
            progressID_ = ProgressID;
            side_ = side;
        }

        /// <summary>
        /// Set only by the constructor, so ProgressID never changes after the event is raised.
        /// </summary>
        private FBCInitProgressIDs progressID_;
        
        /// <summary>
        /// Get ProgressID
        /// </summary>
        public FBCInitProgressIDs ProgressID
        {
            get { return progressID_; }
        }

        private Side side_;

        /// <summary>
        /// Get programmer channel: Left or Right
        /// </summary>
        public Side ProgrammerChannel
        {
            get
            {
                return side_;
            }
        }

    }
    #endregion
}
