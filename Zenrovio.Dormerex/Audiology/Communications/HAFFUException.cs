using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Exception thrown for HAF FU handling conditions.
    /// </summary>
    public class HAFFUException : CommunicationsException
    {
         /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        public HAFFUException(string message)
            :base(message)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public HAFFUException(string message, Exception inner)
            :base(message, inner)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="side">side</param>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public HAFFUException(Side side, string message, Exception inner)
            :base(side, message, inner)
        { }
    }

    /// <summary>
    /// Exception thrown for unhandled HAF FU exceptions.
    /// </summary>
    public class HAFFULowLevelException : HAFFUException
    {
         /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        public HAFFULowLevelException(string message)
            :base(message)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public HAFFULowLevelException(string message, Exception inner)
            :base(message, inner)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="side">side</param>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public HAFFULowLevelException(Side side, string message, Exception inner)
            : base(side, message, inner)
        { }
    }
}
