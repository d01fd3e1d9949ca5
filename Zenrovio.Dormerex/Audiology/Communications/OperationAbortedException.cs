using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Thrown when an operation has been aborted.
    /// </summary>
    public class OperationAbortedException : AudiologyException
    {
        /// <summary>
        /// Only the message is passed to the base exception.
        /// </summary>
        public OperationAbortedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// The inner exception is kept so the original cause stays available to the caller.
        /// </summary>
        public OperationAbortedException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
