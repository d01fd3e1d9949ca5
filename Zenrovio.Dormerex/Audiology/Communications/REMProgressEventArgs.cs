using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    public class REMProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Constructs the event args object.
        /// </summary>
        /// <param name="progressID">PrognessID value, <see cref="REMProgressID"/></param>
        /// <param name="side">what side <see cref="Side"/></param>
        public REMProgressEventArgs(REMProgressID progressID, Side side)
        {
            _progressID = progressID;
            _side = side;
        }

        private REMProgressID _progressID;
        
        /// <summary>
        /// Get ProgressID
        /// </summary>
        public REMProgressID ProgressID
        {
            get { return _progressID; }
        }

        /// <summary>
        /// Fixed at construction, so one event always reports exactly one side.
        /// </summary>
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
