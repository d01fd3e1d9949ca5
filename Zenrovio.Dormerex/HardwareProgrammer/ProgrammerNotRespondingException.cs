using System;
using System.Runtime.Serialization;
using Zenrovio.Dormerex.Engineering;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    /// <para>
    /// The ProgrammerNotRespondingException will be thrown when the programmer
    /// is no longer responding to communications passed from the communication
    /// library. 
    /// </para>
    /// <para>
    /// Whenever we get this exception during test execution, we move to 
    /// pause state. We are setting the CommunicationLibraryError to shutdown common.
    /// </para>
    /// <para>
    /// If there is communication library user interface showing, it indicates
    /// the programmer is disconnected and it is time to close the user intervention
    /// Ok button and show the error message in pause screen
    /// </para>
    /// </summary>
    [Serializable]
    public class ProgrammerNotRespondingException : ProgrammerCommunicationException
    {
        /// <summary>
        /// Default constructor for the ProgrammerNotRespondingException.
        /// </summary>
        public ProgrammerNotRespondingException()
        {
            // Repeats the base default explicitly so this type always reports ShutdownCommon,
            // whatever the base initializer holds.
            this.ProgrammerCommunicationError = (int)CommunicationLibraryError.ShutdownCommon;
        }
        
        /// <summary>
        /// Constructor for the ProgrammerNotRespondingException that takes an
        /// error message and the inner exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The inner exception.</param>
        public ProgrammerNotRespondingException(string message, Exception inner)
            : base(message, inner)
        {
            // Set after the base constructor runs, so it overrides any code the base chain
            // assigned.
            this.ProgrammerCommunicationError = (int)CommunicationLibraryError.ShutdownCommon;
        }

        /// <summary>
        /// Constructor for the ProgrammerNotRespondingException that takes an
        /// error message.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public ProgrammerNotRespondingException(string message)
            : base(message)
        {
            // Same fixed code for the message-only form.
            this.ProgrammerCommunicationError = (int)CommunicationLibraryError.ShutdownCommon;
        }

        /// <summary>
        /// Constructor for the ProgrammerNotRespondingException that takes a
        /// SerializationInfo and StreamingContext.
        /// </summary>
        /// <param name="info">The SerializationInfo.</param>
        /// <param name="context">The StreamingContext.</param>
        protected ProgrammerNotRespondingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
