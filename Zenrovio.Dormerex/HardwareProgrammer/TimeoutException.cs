using System;
using System.Runtime.Serialization;
using Zenrovio.Dormerex.Engineering;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    /// The TimeoutException will be thrown when a command is timed out and
    /// no response is received until after the time requirement has expired.
    /// </summary>
    [Serializable]
    public class TimeoutException : ProtocolException
    {
        /// <summary>
        /// Default constructor for the TimeoutException.
        /// </summary>
        public TimeoutException()
        {
            // Constructors without a channel stamp Timeout; the channel-taking ones do too, so
            // their ProtocolError is Timeout as well.
            this.ProtocolError = (int)Zenrovio.Dormerex.Engineering.ProtocolError.Timeout;
        }

        /// <summary>
        /// Constructor for the TimeoutException that takes an error
        /// message.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public TimeoutException(string message)
            : base(message)
        {
            // Assigned after base(message), which does not set a code.
            this.ProtocolError = (int)Zenrovio.Dormerex.Engineering.ProtocolError.Timeout;
        }

        /// <summary>
        /// Constructor for the TimeoutException that takes an error
        /// message and the inner exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The inner exception.</param>
        public TimeoutException(string message, Exception inner)
            : base(message, inner)
        {
            // Same fixed code for the message and inner form.
            this.ProtocolError = (int)Zenrovio.Dormerex.Engineering.ProtocolError.Timeout;
        }

        /// <summary>
        /// Constructor for the TimeoutException that takes the active
        /// channel and an error message.
        /// </summary>
        /// <param name="activeChannel">The current active channel.</param>
        /// <param name="message">The exception message.</param>
        public TimeoutException(ulong activeChannel, string message)
            : base(activeChannel, message)
        {
            this.ProtocolError = (int)Zenrovio.Dormerex.Engineering.ProtocolError.Timeout;
        }

        /// <summary>
        /// Constructor for the TimeoutException that takes the active
        /// channel, an error message, and the inner exception.
        /// </summary>
        /// <param name="activeChannel">The current active channel.</param>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The inner exception.</param>
        public TimeoutException(ulong activeChannel, string message, Exception inner)
            : base(activeChannel, message, inner)
        {
            this.ProtocolError = (int)Zenrovio.Dormerex.Engineering.ProtocolError.Timeout;
        }

        /// <summary>
        /// Constructor for the TimeoutException that takes a
        /// SerializationInfo and StreamingContext.
        /// </summary>
        /// <param name="info">The SerializationInfo.</param>
        /// <param name="context">The StreamingContext.</param>
        protected TimeoutException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
