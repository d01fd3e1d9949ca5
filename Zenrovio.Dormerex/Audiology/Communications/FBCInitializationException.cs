using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Represents errors that occur during Feedback Cancellation Initialization.
    /// </summary>
    public class FBCInitCancelException : FBCInitializationException
    {
        /// <summary>
        /// The default message for a generic feedback cancellation initiailization cancelled 
        /// exception.
        /// </summary>
        private const string _baseMessage = "The FBC Initialization process has been cancelled.";

        /// <summary>
        /// Initializes a new instance of the <see cref="FBCInitCancelException"/> class with a
        /// default message for the exception.
        /// </summary>
        public FBCInitCancelException() : base(_baseMessage)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FBCInitCancelException"/> class with a
        /// specified error message of the exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        public FBCInitCancelException(string message) :
            base(MessageAppend(_baseMessage, message))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FBCInitCancelException"/> class with a
        /// specified error message of the exception and a reference to the inner
        /// exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception.
        /// </param>
        public FBCInitCancelException(string message, Exception inner) : 
            base(MessageAppend(_baseMessage, message), inner)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FBCInitCancelException"/> class with a
        /// default message for the exception and the side related to the exception.
        /// </summary>
        /// <param name="side">
        /// The <see cref="System.Side"/> that the exception concerns.
        /// </param>
        public FBCInitCancelException(Side side) : 
            base(side, _baseMessage)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FBCInitCancelException"/> class with a
        /// specified error message of the exception and the side related to the exception.
        /// </summary>
        /// <param name="side">
        /// The <see cref="System.Side"/> that the exception concerns.
        /// </param>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        public FBCInitCancelException(Side side, string message) :
            base(side, message)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FBCInitCancelException"/> class with a
        /// specified error message of the exception and the side related to the exception, and a 
        /// reference to the inner exception that is the cause of this exception.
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
        public FBCInitCancelException(Side side, string message, Exception inner) :
            base(side, message, inner)
        { 
        }
    }

    /// <summary>
    /// Excpetion thrown when FBC Initialization exception occurs as a result of the connected 
    /// hearing aid's firmware configuration.
    /// </summary>
    public class FBCInitFirmConfigInvalidException : FBCInitializationException
    {
        /// <summary>
        /// The default message for a generic feedback cancellation initiailization incompatible 
        /// with firmware configuration exception.
        /// </summary>
        private const string _baseMessage = "The hearing aid's firmware configuration does not " +
            "support the FBC Initialization process.";

        /// <summary>
        /// Initializes a new instance of the <see cref="FBCInitFirmConfigInvalidException"/> 
        /// class with a default message for the exception.
        /// </summary>
        public FBCInitFirmConfigInvalidException() : base(_baseMessage)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FBCInitFirmConfigInvalidException"/> 
        /// class with a specified error message of the exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        public FBCInitFirmConfigInvalidException(string message) :
            base(MessageAppend(_baseMessage, message))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FBCInitFirmConfigInvalidException"/> 
        /// class with a specified error message of the exception and a reference to the inner
        /// exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception.
        /// </param>
        public FBCInitFirmConfigInvalidException(string message, Exception inner) : 
            base(MessageAppend(_baseMessage, message), inner)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FBCInitFirmConfigInvalidException"/> 
        /// class with a default message for the exception and the side related to the exception.
        /// </summary>
        /// <param name="side">
        /// The <see cref="System.Side"/> that the exception concerns.
        /// </param>
        public FBCInitFirmConfigInvalidException(Side side) : 
            base(side, _baseMessage)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FBCInitFirmConfigInvalidException"/> 
        /// class with a specified error message of the exception and the side related to the 
        /// exception.
        /// </summary>
        /// <param name="side">
        /// The <see cref="System.Side"/> that the exception concerns.
        /// </param>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        public FBCInitFirmConfigInvalidException(Side side, string message) :
            base(side, message)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FBCInitFirmConfigInvalidException"/> 
        /// class with a specified error message of the exception and the side related to the
        /// exception, and a reference to the inner exception that is the cause of this exception.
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
        public FBCInitFirmConfigInvalidException(Side side, string message, Exception inner) :
            base(side, message, inner)
        { 
        }
    }

    /// <summary>
    /// Exception thrown when FBC Initialization exception occurs as a result of incompatibility 
    /// between FBC Init feature's requirements and the firmware versions of a hearing aid.
    /// </summary>
    public class FBCInitFirmVersionInvalidException : FBCInitializationException
    {
        /// <summary>
        /// The default message for a generic feedback cancellation initiailization incompatible 
        /// with firmware exception.
        /// </summary>
        private const string _baseMessage = "The hearing aid's firmware does not support the FBC " +
            "Initialization process.";

        /// <summary>
        /// Initializes a new instance of the <see cref="FBCInitFirmVersionInvalidException"/> 
        /// class with a default message for the exception.
        /// </summary>
        public FBCInitFirmVersionInvalidException() : base(_baseMessage)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FBCInitFirmVersionInvalidException"/> 
        /// class with a specified error message of the exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        public FBCInitFirmVersionInvalidException(string message) :
            base(MessageAppend(_baseMessage, message))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FBCInitFirmVersionInvalidException"/> 
        /// class with a specified error message of the exception and a reference to the inner
        /// exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception.
        /// </param>
        public FBCInitFirmVersionInvalidException(string message, Exception inner) : 
            base(MessageAppend(_baseMessage, message), inner)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FBCInitFirmVersionInvalidException"/> 
        /// class with a default message for the exception and the side related to the exception.
        /// </summary>
        /// <param name="side">
        /// The <see cref="System.Side"/> that the exception concerns.
        /// </param>
        public FBCInitFirmVersionInvalidException(Side side) : 
            base(side, _baseMessage)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FBCInitFirmVersionInvalidException"/> 
        /// class with a specified error message of the exception and the side related to the 
        /// exception.
        /// </summary>
        /// <param name="side">
        /// The <see cref="System.Side"/> that the exception concerns.
        /// </param>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        public FBCInitFirmVersionInvalidException(Side side, string message) :
            base(side, message)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FBCInitFirmVersionInvalidException"/> 
        /// class with a specified error message of the exception and the side related to the
        /// exception, and a reference to the inner exception that is the cause of this exception.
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
        public FBCInitFirmVersionInvalidException(Side side, string message, Exception inner) :
            base(side, message, inner)
        { 
        }
    }
}
