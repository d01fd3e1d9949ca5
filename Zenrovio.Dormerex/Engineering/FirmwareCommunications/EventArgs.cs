using Zenrovio.Dormerex.HardwareProgrammer;
using System;

namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{

    /// <summary>
    /// Event Args for various Fitting Station Progress Events
    /// </summary>
    public class FBCInitProgressEventArgs : EventArgs
    {
        private FBCInitProgressIDs progressID_;
        private ulong programmerChannel_;

        /// <summary>
        /// Initializes a new instance of the <see cref="FBCInitProgressEventArgs"/> class.
        /// </summary>
        /// <param name="ProgressID">The progress ID.</param>
        /// <param name="ProgrammerChannel">The programmer channel.</param>
        public FBCInitProgressEventArgs(FBCInitProgressIDs ProgressID, ulong ProgrammerChannel)
        {
            this.progressID_ = ProgressID;
            this.programmerChannel_ = ProgrammerChannel;
        }

        /// <summary>
        /// Gets the progress ID.
        /// </summary>
        /// <value>The progress ID.</value>
        public FBCInitProgressIDs ProgressID { get { return progressID_; } }

        /// <summary>
        /// Gets the programmer channel.
        /// </summary>
        /// <value>The programmer channel.</value>
        public ulong ProgrammerChannel { get { return programmerChannel_; } }  
    }

    /// <summary>
    /// Event args related to Read progress
    /// </summary>
    public class ReadProgressEventArgs : EventArgs
    {
        private readonly int totalWords;
        private readonly int completedWords;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadProgressEventArgs"/> class.
        /// </summary>
        /// <param name="totalWords">The total words.</param>
        /// <param name="completedWords">The completed words.</param>
        public ReadProgressEventArgs(int totalWords, int completedWords)
        {
            this.totalWords = totalWords;
            this.completedWords = completedWords;
        }

        /// <summary>
        /// Gets the total words.
        /// </summary>
        public int TotalWords
        {
            get { return totalWords; }
        }

        /// <summary>
        /// Gets the completed words.
        /// </summary>
        public int CompletedWords
        {
            get { return completedWords; }
        }

        /// <summary>
        /// Gets the percent complete.
        /// </summary>
        public double PercentComplete
        {
            // Gives a fraction from 0 to 1, not a percentage: 50 of 200 words gives 0.25. A total
            // of zero gives NaN or infinity rather than throwing, because the division is done in
            // double.
            get { return (double)CompletedWords / TotalWords; }
        }
    }
}
