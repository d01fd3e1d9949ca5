using System;
using System.Runtime.Serialization;
using Zenrovio.Dormerex.Engineering;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    /// The BusErrorException will be thrown when a bad I2C frame is received.
    /// </summary>
    [Serializable]
    public class BusErrorException : ProtocolException
    {
        /// <summary>
        /// Default constructor for the BusErrorException.
        /// </summary>
        public BusErrorException()
        {
            // A bus error is reported under the IOFailure code; every constructor sets it.
            this.ProtocolError = (int)Zenrovio.Dormerex.Engineering.ProtocolError.IOFailure;
        }

        /// <summary>
        /// Constructor for the BusErrorException that takes an error
        /// message.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public BusErrorException(string message)
            : base(message)
        {
            // Assigned after base(message), which does not set a code.
            this.ProtocolError = (int)Zenrovio.Dormerex.Engineering.ProtocolError.IOFailure;
        }

        /// <summary>
        /// Constructor for the BusErrorException that takes an error
        /// message and the inner exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The inner exception.</param>
        public BusErrorException(string message, Exception inner)
            : base(message, inner)
        {
            // Same fixed code for the message and inner form.
            this.ProtocolError = (int)Zenrovio.Dormerex.Engineering.ProtocolError.IOFailure;
        }

        /// <summary>
        /// Constructor for the BusErrorException that takes the active
        /// channel and an error message.
        /// </summary>
        /// <param name="activeChannel">The current active channel.</param>
        /// <param name="message">The exception message.</param>
        public BusErrorException(ulong activeChannel, string message)
            : base(activeChannel, message)
        {
            this.ProtocolError = (int)Zenrovio.Dormerex.Engineering.ProtocolError.IOFailure;
        }

        /// <summary>
        /// Constructor for the BusErrorException that takes the active
        /// channel, an error message, and the inner exception.
        /// </summary>
        /// <param name="activeChannel">The current active channel.</param>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The inner exception.</param>
        public BusErrorException(ulong activeChannel, string message, Exception inner)
            : base(activeChannel, message, inner)
        {
            this.ProtocolError = (int)Zenrovio.Dormerex.Engineering.ProtocolError.IOFailure;
        }

        /// <summary>
        /// Constructor for the BusErrorException that takes a
        /// SerializationInfo and StreamingContext.
        /// </summary>
        /// <param name="info">The SerializationInfo.</param>
        /// <param name="context">The StreamingContext.</param>
        protected BusErrorException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
