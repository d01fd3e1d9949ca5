using System;
using System.Runtime.Serialization;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Exception thrown when the Fitting MDA property setter is called with a value that is not
    /// supported.
    /// </summary>
    [Serializable]
    public class FittingMdaArgumentException : AudiologyException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FittingMdaArgumentException"/> class.
        /// </summary>
        public FittingMdaArgumentException()
            : base("The argument to the Fitting MDA property setter is not valid.")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FittingMdaArgumentException"/> class with
        /// a message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public FittingMdaArgumentException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FittingMdaArgumentException"/> class with
        /// a message and an inner exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception. If the innerException
        /// parameter is not a null reference, the current exception is raised in a catch block that
        /// handles the inner exception.
        /// </param>
        public FittingMdaArgumentException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FittingMdaArgumentException"/> class with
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
        public FittingMdaArgumentException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
