using System;
using System.Runtime.Serialization;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    /// The InvalidRFProfileException will be thrown when a requested wireless
    /// profile is invalid for the combination of wireless device and country.
    /// For example, when trying to program a special channel profile type that is 
    /// not allowed in a particular country.
    /// </summary>
    [Serializable]
    public class InvalidRFProfileException : ProgrammerException
    {
        /// <summary>
        /// Default constructor for the InvalidRFProfileException.
        /// </summary>
        public InvalidRFProfileException() { }

        /// <summary>
        /// Constructor for the InvalidRFProfileException that takes
        /// an error message.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public InvalidRFProfileException(string message)
            : base(message)
        { }

        /// <summary>
        /// Constructor for the InvalidRFProfileException that takes an
        /// error message and the inner exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The inner exception.</param>
        public InvalidRFProfileException(string message, Exception inner)
            : base(message, inner)
        { }


        /// <summary>
        /// Constructor for the InvalidRFProfileException that takes a
        /// SerializationInfo and StreamingContext.
        /// </summary>
        /// <param name="info">The SerializationInfo.</param>
        /// <param name="context">The StreamingContext.</param>
        protected InvalidRFProfileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }    
    }
}
