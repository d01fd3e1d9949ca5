using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Exception encountered while decoding firmware record definition.
    /// </summary>
    public class FirmwareDefinitionException : CommunicationsException
    {
        #region Construction
        /// <summary>
        /// Firmware record definition exception.
        /// </summary>
        /// <param name="message">The error message that explains the exception.</param>
        public FirmwareDefinitionException(string message) : base(message) {}

        /// <summary>
        /// Firmware record definition exception message and subsequent exception encountered 
        /// while performing the firmware record definition.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception.
        /// </param>
        public FirmwareDefinitionException(string message, Exception inner) : base(message, inner) { }

        /// <summary>
        /// Firmware record definition exception.
        /// </summary>
        /// <param name="side">
        /// The <see cref="System.Side"/> that the exception concerns.
        /// </param>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        public FirmwareDefinitionException(Side side, string message) : base(side, message) { }


        /// <summary>
        /// Firmware record definition exception and subsequent exception encountered while 
        /// performing the firmware record definition.
        /// </summary>
        /// <param name="side">
        /// The <see cref="System.Side"/> that the exception concerns.
        /// </param>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception.
        /// </param>
        public FirmwareDefinitionException(Side side, string message, Exception inner) : base(side, message, inner) { }
        #endregion
    }
}
