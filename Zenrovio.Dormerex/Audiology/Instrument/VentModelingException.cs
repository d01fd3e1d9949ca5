using System;
using System.Runtime.Serialization;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Exception thrown when something unexpected comes from the Vent Modeling.
    /// </summary>
    [Serializable]
    public class VentModelingException : AudiologyException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VentModelingException"/> class.
        /// </summary>
        public VentModelingException()
            : base("There is a problem with the Vent Modeling.")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VentModelingException"/> class with a
        /// message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public VentModelingException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VentModelingException"/> class with a
        /// message and an inner exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception. If the innerException
        /// parameter is not a null reference, the current exception is raised in a catch block that
        /// handles the inner exception.
        /// </param>
        public VentModelingException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VentModelingException"/> class with
        /// serialized data.
        /// </summary>
        /// <param name="info">
        /// The System.Runtime.Serialization.SerializationInfo that holds the serialized object
        /// data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The System.Runtime.Serialization.StreamingContext that contains contextual information
        /// about the source or destination.
        /// </param>
        public VentModelingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
