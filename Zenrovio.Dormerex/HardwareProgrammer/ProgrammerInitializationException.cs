using System;
using System.Runtime.Serialization;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    /// The ProgrammerInitializationException will be thrown when a generic
    /// error is encountered within the programmer initialization.
    /// For example, when trying to lookup the desired programmer via the
    /// network and the desired programmer is not there.
    /// </summary>
    [Serializable]
    public class ProgrammerInitializationException : ProgrammerException
    {
        /// <summary>
        /// Default constructor for the ProgrammerInitializationException.
        /// </summary>
        public ProgrammerInitializationException() { }

        /// <summary>
        /// Constructor for the ProgrammerInitializationException that takes
        /// an error message.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public ProgrammerInitializationException(string message)
            : base(message)
        { }

        /// <summary>
        /// Constructor for the ProgrammerInitializationException that takes an
        /// error message and the inner exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The inner exception.</param>
        public ProgrammerInitializationException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Constructor for the ProgrammerInitializationException that takes the
        /// active channel and an error message.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="activeChannel">The current active channel.</param>
        public ProgrammerInitializationException(ulong activeChannel, string message)
            : base(activeChannel, message)
        { }

        /// <summary>
        /// Constructor for the ProgrammerInitializationException that takes the
        /// active channel, an error message, and the inner exception.
        /// </summary>
        /// <param name="activeChannel">The current active channel.</param>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The inner exception.</param>
        public ProgrammerInitializationException(ulong activeChannel, string message, Exception inner)
            : base(activeChannel, message, inner)
        { }

        /// <summary>
        /// Constructor for the ProgrammerInitializationException that takes a
        /// SerializationInfo and StreamingContext.
        /// </summary>
        /// <param name="info">The SerializationInfo.</param>
        /// <param name="context">The StreamingContext.</param>
        protected ProgrammerInitializationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
