using System;
using System.Runtime.Serialization;
using Zenrovio.Dormerex.Engineering;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    /// The NoAcknowledgementException will be thrown when a HIPro does not
    /// acknowledge a command within 3 seconds.
    /// </summary>
    [Serializable]
    public class NoAcknowledgementException : ProtocolException
    {
        /// <summary>
        /// Default constructor for the NoAcknowledgementException.
        /// </summary>
        public NoAcknowledgementException()
        {
            // Each constructor, with or without a channel, stamps NoAcknowledge.
            this.ProtocolError = (int)Zenrovio.Dormerex.Engineering.ProtocolError.NoAcknowledge;
        }

        /// <summary>
        /// Constructor for the NoAcknowledgementException that takes
        /// an error message.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public NoAcknowledgementException(string message)
            : base(message)
        {
            // Assigned after base(message), which does not set a code.
            this.ProtocolError = (int)Zenrovio.Dormerex.Engineering.ProtocolError.NoAcknowledge;
        }

        /// <summary>
        /// Constructor for the NoAcknowledgementException that takes an
        /// error message and the inner exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The inner exception.</param>
        public NoAcknowledgementException(string message, Exception inner)
            : base(message, inner)
        {
            // Same fixed code for the message and inner form.
            this.ProtocolError = (int)Zenrovio.Dormerex.Engineering.ProtocolError.NoAcknowledge;
        }

        /// <summary>
        /// Constructor for the NoAcknowledgementException that takes the active
        /// channel and an error message.
        /// </summary>
        /// <param name="activeChannel">The current active channel.</param>
        /// <param name="message">The exception message.</param>
        public NoAcknowledgementException(ulong activeChannel, string message)
            : base(activeChannel, message)
        {
            this.ProtocolError = (int)Zenrovio.Dormerex.Engineering.ProtocolError.NoAcknowledge;
        }

        /// <summary>
        /// Constructor for the NoAcknowledgementException that takes the active
        /// channel, an error message, and the inner exception.
        /// </summary>
        /// <param name="activeChannel">The current active channel.</param>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The inner exception.</param>
        public NoAcknowledgementException(ulong activeChannel, string message, Exception inner)
            : base(activeChannel, message, inner)
        {
            this.ProtocolError = (int)Zenrovio.Dormerex.Engineering.ProtocolError.NoAcknowledge;
        }

        /// <summary>
        /// Constructor for the NoAcknowledgementException that takes a
        /// SerializationInfo and StreamingContext.
        /// </summary>
        /// <param name="info">The SerializationInfo.</param>
        /// <param name="context">The StreamingContext.</param>
        protected NoAcknowledgementException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
