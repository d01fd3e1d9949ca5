using System;
using System.Runtime.Serialization;
using Zenrovio.Dormerex.Engineering;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    /// The ProtocolException will be thrown when a communication issue is
    /// encountered such as receiving from an empty receive buffer.
    /// </summary>
    [Serializable]
    public class ProtocolException : ProgrammerException
    {
        // Keep track of the error
        private int _ProtocolError;

        /// <summary>
        /// Default constructor for the ProtocolException.
        /// </summary>
        public ProtocolException() { }

        /// <summary>
        /// Constructor for the ProtocolException that takes an error message.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public ProtocolException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor for the ProtocolException that takes an error
        /// message and the inner exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The inner exception.</param>
        public ProtocolException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Constructor for the ProtocolException that takes the active
        /// channel and an error message.
        /// </summary>
        /// <param name="activeChannel">The current active channel.</param>
        /// <param name="message">The exception message.</param>
        public ProtocolException(ulong activeChannel, string message)
            : base(activeChannel, message)
        {
        }

        /// <summary>
        /// Constructor for the ProtocolException that takes the active
        /// channel, an error message, and the inner exception.
        /// </summary>
        /// <param name="activeChannel">The current active channel.</param>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The inner exception.</param>
        public ProtocolException(ulong activeChannel, string message, Exception inner)
            : base(activeChannel, message, inner)
        { }

        /// <summary>
        /// Constructor for the ProtocolException that takes an error
        /// message and error code.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="error">The protocol error code.</param>
        [Obsolete("Update to use constructor that includes activeChannel",false)]
        public ProtocolException(string message, int error)
            : base(message)
        {
            // The obsolete code-only constructors are the only ones that set ProtocolError at
            // creation; the channel-based ones leave it zero.
            _ProtocolError = error;
        }

        /// <summary>
        /// Constructor for the ProtocolException that takes an error
        /// message, error code, and the inner exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="error">The protocol error code.</param>
        /// <param name="inner">The inner exception.</param>
        [Obsolete("Update to use constructor that includes activeChannel",false)]
        public ProtocolException(string message, int error, Exception inner)
            : base(message, inner)
        {
            // Marked obsolete but still compiles; the channel-based overloads do not take an error
            // code.
            _ProtocolError = error;
        }

        /// <summary>
        /// Constructor for the ProtocolException that takes a
        /// SerializationInfo and StreamingContext.
        /// </summary>
        /// <param name="info">The SerializationInfo.</param>
        /// <param name="context">The StreamingContext.</param>
        protected ProtocolException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The ProtocolError property.
        /// <value>The protocol error code.</value>
        /// </summary>
        public int ProtocolError
        {
            // Zero unless a code was passed or a subclass assigned one.
            get
            {
                return _ProtocolError;
            }

            // Setter exists so derived exception types can stamp their fixed code after the base
            // constructor.
            set
            {
                // No range check; any int is stored.
                _ProtocolError = value;
            }
        }
    }
}
