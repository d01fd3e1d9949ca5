using System;
using System.Globalization;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Thrown when a method is called on mirror interface instruments but connected 
    /// devices on either sides are not mirror interface compatible. 
    /// </summary>
    public class PlatformNotCompatibleException : CommunicationsException
    {   
        /// <summary>
        /// The default message for the exception.
        /// </summary>
        private const string _defErrorMsg = "Platform of connected aid on side {0} is not " +
            "compatible with this instrument";

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Verbose error meesage.</param>
        public PlatformNotCompatibleException(string message)
            : base(message)
        { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="message">Verbose error meesage.</param>
        /// <param name="inner">Inner exception.</param>
        public PlatformNotCompatibleException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="side">The side that causes this exception.</param>
        /// <param name="message">Verbose error meesage.</param>
        public PlatformNotCompatibleException(Side side, string message) 
            : base(side, message)
        { }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="side">The side that causes this exception.</param>
        /// <param name="message">Verbose error meesage.</param>
        /// <param name="inner">Inner exception.</param>
        public PlatformNotCompatibleException(Side side, string message, Exception inner)
            : base(side, message, inner)
        { }

        /// <summary>
        /// Default error message.
        /// </summary>
        /// <returns>Default error message.</returns>
        public static string DefaultErrMsg(Side side)
        {
            // The invariant culture keeps the text the same on every device locale. The side is
            // formatted by its enum name, so a caller's message names the side the same way the
            // Side constructors report it.
            return string.Format(CultureInfo.InvariantCulture, _defErrorMsg, side);
        }
    }
}
