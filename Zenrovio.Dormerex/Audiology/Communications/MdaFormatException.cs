using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Exception thrown when construction or de-serialization of the MDA is not possible based
    /// on the format (and correlation of data) present within a loaded mda file.
    /// </summary>
    public class MdaFormatException : InstrumentException
    {
        /// <summary>
        /// Every constructor that takes only a message puts this text in front of the caller's text
        /// through MessageAppend. The constructors that take a side pass the caller's message on
        /// alone, so this text appears there only when no message is given.
        /// </summary>
        private const string _baseMessage = "Unable to deserialize or construct the MDA because it was not in the expected format.";

        /// <summary>
        /// Constructor
        /// </summary>
        public MdaFormatException() : base(_baseMessage)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        public MdaFormatException(string message) : base(MessageAppend(_baseMessage, message))
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public MdaFormatException(string message, Exception inner) : base(MessageAppend(_baseMessage, message), inner)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="side">side</param>
        public MdaFormatException(Side side) : base(side, _baseMessage)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="side">side</param>
        /// <param name="message">message</param>
        public MdaFormatException(Side side, string message) : base(side, message)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="side">side</param>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public MdaFormatException(Side side, string message, Exception inner) : base(side, message, inner)
        {
        }
    }
}
