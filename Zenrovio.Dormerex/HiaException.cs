#region

using System;
using System.Runtime.Serialization;

#endregion

namespace Zenrovio.Dormerex
{
    /// <summary>
    ///     Base Exception object for all Hia exceptions.
    /// </summary>
    [Serializable]
    public class HiaException
            : ApplicationException
    {
        #region Constructors and Destructor

        /// <summary>
        ///     Base Constructor
        ///     Allows construction of an empty <see cref="HiaException" />
        /// </summary>
        public HiaException() {}

        /// <summary>
        /// Constructor with a message
        /// </summary>
        /// <param name="message"></param>
        public HiaException(string message)
                : base(message) {}

        /// <summary>
        /// Constructor with message and Exception
        /// </summary>
        /// <param name="message"></param>
        /// <param name="inner"></param>
        public HiaException(string message, Exception inner)
                : base(message, inner) {}

        /// <summary>
        /// Serialization constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected HiaException(SerializationInfo info, StreamingContext context)
                : base(info, context) {}

        #endregion

        #region Methods

        /// <summary>
        ///     Used to append additional information to message body
        /// </summary>
        public static string MessageAppend(string baseMessage, string optionalMessage)
        {
            // Null and empty optional text both add nothing; otherwise two spaces separate the
            // parts, so ("Bad", "id 3") gives "Bad  id 3".
            return baseMessage + ((optionalMessage == null) || (optionalMessage.Length == 0) ? "" : "  " + optionalMessage);
        }

        #endregion

    }


    /// <summary>
    /// MDA Access Violation Exception
    /// </summary>
    [Serializable]
    public class MdaAccessViolationException
            : HiaException
    {
        #region Constructors and Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public MdaAccessViolationException() {}

        /// <summary>
        /// Constructor with a Message
        /// </summary>
        /// <param name="message"></param>
        public MdaAccessViolationException(string message)
                : base(message) {}

        /// <summary>
        /// Constructor with Message and Exception
        /// </summary>
        /// <param name="message"></param>
        /// <param name="inner"></param>
        public MdaAccessViolationException(string message, Exception inner)
                : base(message, inner) {}

        /// <summary>
        /// Serialization constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected MdaAccessViolationException(SerializationInfo info, StreamingContext context)
                : base(info, context) {}

        #endregion
    }


    /// <summary>
    /// MDA Format Exception
    /// </summary>
    [Serializable]
    public class MdaFormatException
            : HiaException
    {
        #region Constructors and Destructor

        /// <summary>
        /// Constructor
        /// </summary>
        public MdaFormatException() {}

        /// <summary>
        /// Constructor with a Message
        /// </summary>
        /// <param name="message"></param>
        public MdaFormatException(string message)
                : base(message) {}

        /// <summary>
        /// Constructor with Message and Exception
        /// </summary>
        /// <param name="message"></param>
        /// <param name="inner"></param>
        public MdaFormatException(string message, Exception inner)
                : base(message, inner) {}

        /// <summary>
        /// Serialization constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected MdaFormatException(SerializationInfo info, StreamingContext context)
                : base(info, context) {}

        #endregion

    }
}
