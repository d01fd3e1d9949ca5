using System;
using System.Runtime.Serialization;
using Zenrovio.Dormerex.Engineering;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    /// The ProgrammerException will be thrown when an error is encountered in
    /// a programmer class.
    /// </summary>
    [Serializable]
    public class ProgrammerException : EngineeringException
    {
        /// <summary>
        /// Zero when a constructor without activeChannel is used, which callers cannot tell apart
        /// from a genuine channel 0.
        /// </summary>
        private ulong _activeChannel;

        /// <summary>
        /// Default constructor for the ProgrammerException.
        /// </summary>
        public ProgrammerException() { }

        /// <summary>
        /// Constructor for the ProgrammerException that takes an error
        /// message.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public ProgrammerException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor for the ProgrammerException that takes an error
        /// message and the inner exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The inner exception.</param>
        public ProgrammerException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Constructor for the ProgrammerException that takes the active
        /// channel and an error message.
        /// </summary>
        /// <param name="activeChannel">The current active channel.</param>
        /// <param name="message">The exception message.</param>
        public ProgrammerException(ulong activeChannel, string message)
            : base(message)
        {
            // Records the channel that was active when the failure happened so handlers can report
            // or retry on it.
            _activeChannel = activeChannel;
        }

        /// <summary>
        /// Constructor for the ProgrammerException that takes the active
        /// channel, an error message, and the inner exception.
        /// </summary>
        /// <param name="activeChannel">The current active channel.</param>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The inner exception.</param>
        public ProgrammerException(ulong activeChannel, string message, Exception inner)
            : base(message, inner)
        {
            _activeChannel = activeChannel;
        }

        /// <summary>
        /// Constructor for the ProgrammerException that takes a
        /// SerializationInfo and StreamingContext.
        /// </summary>
        /// <param name="info">The SerializationInfo.</param>
        /// <param name="context">The StreamingContext.</param>
        protected ProgrammerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The active channel property.
        /// <value>The current active channel.</value>
        /// </summary>
        public ulong ActiveChannel
        {
            // Read-only; the channel is fixed at construction.
            get
            {
                // Not restored by the serialization constructor, so after deserialization this
                // reads zero.
                return _activeChannel;
            }
        }

    }
}
