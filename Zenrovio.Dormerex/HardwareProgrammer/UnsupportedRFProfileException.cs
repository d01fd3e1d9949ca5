using System;
using System.Runtime.Serialization;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    /// The UnsupportedRFProfileException will be thrown when a requested wireless
    /// profile is not supported by the combination of wireless device, country 
    /// setting and firmware version.
    /// For example, when trying to program a special channel profile type that is 
    /// not allowed in a particular country.
    /// </summary>
    [Serializable]
    public class UnsupportedRFProfileException : ProgrammerException
    {
        /// <summary>
        /// Default constructor for the UnsupportedRFProfileException.
        /// </summary>
        public UnsupportedRFProfileException() { }

        /// <summary>
        /// Constructor for the UnsupportedRFProfileException that takes
        /// an error message.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public UnsupportedRFProfileException(string message)
            : base(message)
        { }

        /// <summary>
        /// Constructor for the UnsupportedRFProfileException that takes an
        /// error message and the inner exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The inner exception.</param>
        public UnsupportedRFProfileException(string message, Exception inner)
            : base(message, inner)
        { }


        /// <summary>
        /// Constructor for the UnsupportedRFProfileException that takes a
        /// SerializationInfo and StreamingContext.
        /// </summary>
        /// <param name="info">The SerializationInfo.</param>
        /// <param name="context">The StreamingContext.</param>
        protected UnsupportedRFProfileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

    }
}
