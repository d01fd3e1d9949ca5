using System;
using System.Runtime.Serialization;
using Zenrovio.Dormerex.Engineering;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    /// The ProgrammerCommunicationException will be thrown when the programmer
    /// is no longer responding to communications passed from the communication
    /// library. When encountered, the programmer GUI will be closed because the
    /// programmer is disconnected.
    /// </summary>
    [Serializable]
    public class ProgrammerCommunicationException : ProgrammerException
    {
        // Keep track of the error
        private int _ProgrammerCommunicationError = (int)CommunicationLibraryError.ShutdownCommon;

        /// <summary>
        /// Default constructor for the ProgrammerCommunicationException.
        /// </summary>
        public ProgrammerCommunicationException() { }

        /// <summary>
        /// Constructor for the ProgrammerCommunicationException that takes an error message.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public ProgrammerCommunicationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor for the ProgrammerCommunicationException that takes an error
        /// message and the inner exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The inner exception.</param>
        public ProgrammerCommunicationException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Constructor for the ProgrammerCommunicationException that takes an error
        /// message and error code.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="error">The communication error code.</param>
        public ProgrammerCommunicationException(string message, int error)
            : base(message)
        {
            // Overrides the ShutdownCommon default set by the field initializer; the other
            // constructors keep that default.
            _ProgrammerCommunicationError = error;
        }

        /// <summary>
        /// Constructor for the ProgrammerCommunicationException that takes an error
        /// message, error code, and the inner exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="error">The communication error code.</param>
        /// <param name="inner">The inner exception.</param>
        public ProgrammerCommunicationException(string message, int error, Exception inner)
            : base(message, inner)
        {
            // Same as the two-argument overload, with the cause kept as InnerException.
            _ProgrammerCommunicationError = error;
        }

        /// <summary>
        /// Constructor for the ProgrammerCommunicationException that takes a SerializationInfo and StreamingContext.
        /// </summary>
        /// <param name="info">The SerializationInfo.</param>
        /// <param name="context">The StreamingContext.</param>
        protected ProgrammerCommunicationException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The ProgrammerCommunicationError property.
        /// <value>The communication error code.</value>
        /// </summary>
        public int ProgrammerCommunicationError
        {
            // Holds ShutdownCommon unless a code was supplied or set later.
            get
            {
                return _ProgrammerCommunicationError;
            }

            // Public setter lets subclasses and handlers replace the code after construction.
            set
            {
                // No range check; any int is accepted, including values outside
                // CommunicationLibraryError.
                _ProgrammerCommunicationError = value;
            }
        }
    }
}
