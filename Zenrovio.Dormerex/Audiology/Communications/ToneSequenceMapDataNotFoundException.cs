using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    #region public class ToneSequenceMapDataNotFoundException : CommunicationsException
    /// <summary>
    /// The specific exception that is raised when the tone sequence map data to be downloaded 
    /// to the instrument contains data that cannot be found in an instrument's tone sequence map.
    /// </summary>
    public class ToneSequenceMapDataNotFoundException : CommunicationsException
    {
        /// <summary>
        /// The message-only constructors prefix this text to the caller's message, and the
        /// parameterless ones use it alone. The side constructor without a message also uses it
        /// alone. The side constructors that take a message pass the caller's message through
        /// unchanged, without this prefix, so any text a handler looks for in Message depends on
        /// which constructor was used. Keep this consistent with the other exception types in this
        /// namespace that follow the same pattern.
        /// </summary>
        private const string _baseMessage = "Unable to locate data in the Tone Sequence Map.";

        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="ToneSequenceMapDataNotFoundException"/>
        /// class with a default message for the exception.
        /// </summary>
        public ToneSequenceMapDataNotFoundException() : base(_baseMessage)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToneSequenceMapDataNotFoundException"/>
        /// class with a specified error message of the exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        public ToneSequenceMapDataNotFoundException(string message) :
            base(MessageAppend(_baseMessage, message))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToneSequenceMapDataNotFoundException"/>
        /// class with a specified error message of the exception and a reference to the inner
        /// exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception.
        /// </param>
        public ToneSequenceMapDataNotFoundException(string message, Exception inner) : 
            base(MessageAppend(_baseMessage, message), inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToneSequenceMapDataNotFoundException"/>
        /// class with a default message for the exception and the side related to the exception.
        /// </summary>
        /// <param name="side">
        /// The <see cref="System.Side"/> that the exception concerns.
        /// </param>
        public ToneSequenceMapDataNotFoundException(Side side) :
            base(side, _baseMessage)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToneSequenceMapDataNotFoundException"/>
        /// class with a specified error message of the exception and the side related to the
        /// exception.
        /// </summary>
        /// <param name="side">
        /// The <see cref="System.Side"/> that the exception concerns.
        /// </param>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        public ToneSequenceMapDataNotFoundException(Side side, string message) :
            base(side, message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToneSequenceMapDataNotFoundException"/>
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
        public ToneSequenceMapDataNotFoundException(Side side, string message, Exception inner) :
            base(side, message, inner)
        {
        }
        #endregion // End construction
    }
    #endregion
}
