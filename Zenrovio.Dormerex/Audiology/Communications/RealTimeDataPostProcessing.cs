using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// The specific exception that is raised when the size of the real time data retrieved from an
    /// instrument is invalid.
    /// </summary>
    public class RealTimeDataInvalidArrayRefException : RealTimeDataException
    {
        /// <summary>
        /// The default message for a generic real time data array length exception.
        /// </summary>
        private const string _baseMessage = "The size of the real time data retrieved from an " +
            "instrument is invalid.";

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeDataInvalidArrayRefException"/>
        /// class with a default message for the exception.
        /// </summary>
        public RealTimeDataInvalidArrayRefException() : base(_baseMessage) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeDataInvalidArrayRefException"/> class
        /// with a specified error message of the exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        public RealTimeDataInvalidArrayRefException(string message) :
            base(MessageAppend(_baseMessage, message))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeDataInvalidArrayRefException"/> class
        /// with a specified error message of the exception and a reference to the inner
        /// exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception.
        /// </param>
        public RealTimeDataInvalidArrayRefException(string message, Exception inner) : 
            base(MessageAppend(_baseMessage, message), inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeDataInvalidArrayRefException"/>
        /// class with a default message for the exception and the side related to the exception.
        /// </summary>
        /// <param name="side">
        /// The <see cref="System.Side"/> that the exception concerns.
        /// </param>
        public RealTimeDataInvalidArrayRefException(Side side) :
            base(side, _baseMessage)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeDataInvalidArrayRefException"/>
        /// class with a specified error message of the exception and the side related to the
        /// exception.
        /// </summary>
        /// <param name="side">
        /// The <see cref="System.Side"/> that the exception concerns.
        /// </param>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        public RealTimeDataInvalidArrayRefException(Side side, string message) :
            base(side, message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeDataInvalidArrayRefException"/>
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
        public RealTimeDataInvalidArrayRefException(Side side, string message, Exception inner) :
            base(side, message, inner)
        {
        }
    }

    /// <summary>
    /// The specific exception that is raised when the retrieval of real time data from an
    /// instrument fails.
    /// </summary>
    public class RealTimeDataRetrievalException : RealTimeDataException
    {
        /// <summary>
        /// The default message for a generic real time data retrieval exception.
        /// </summary>
        private const string _baseMessage = "The retrieval of real time data from an instrument " +
            "failed.";

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeDataRetrievalException"/> class
        /// with a default message for the exception.
        /// </summary>
        public RealTimeDataRetrievalException() : base(_baseMessage)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeDataRetrievalException"/> class
        /// with a specified error message of the exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        public RealTimeDataRetrievalException(string message) :
            base(MessageAppend(_baseMessage, message))
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeDataRetrievalException"/> class
        /// with a specified error message of the exception and a reference to the inner
        /// exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception.
        /// </param>
        public RealTimeDataRetrievalException(string message, Exception inner) : 
            base(MessageAppend(_baseMessage, message), inner)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeDataRetrievalException"/> class
        /// with a default message for the exception and the side related to the exception.
        /// </summary>
        /// <param name="side">
        /// The <see cref="System.Side"/> that the exception concerns.
        /// </param>
        public RealTimeDataRetrievalException(Side side) :
            base(side, _baseMessage)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeDataRetrievalException"/> class
        /// with a specified error message of the exception and the side related to the
        /// exception.
        /// </summary>
        /// <param name="side">
        /// The <see cref="System.Side"/> that the exception concerns.
        /// </param>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        public RealTimeDataRetrievalException(Side side, string message) :
            base(side, message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RealTimeDataRetrievalException"/> class
        /// with a specified error message of the exception and the side related to the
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
        public RealTimeDataRetrievalException(Side side, string message, Exception inner) :
            base(side, message, inner)
        {
        }
    }

    /// <summary>
    /// The specific exception that is raised when a data calculation error occurs during post
    /// processing of measurement data from an instrument.
    /// </summary>
    public class DataCalculationException : MeasurementException
    {
        /// <summary>
        /// The default message for a generic data calculation exception.
        /// </summary>
        private const string _baseMessage = "A data calculation error has occurred during post " +
            "processing of measurement data.";

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCalculationException"/> class with a
        /// default message for the exception.
        /// </summary>
        public DataCalculationException() : base(_baseMessage)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCalculationException"/> class with a
        /// specified error message of the exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        public DataCalculationException(string message) :
            base(MessageAppend(_baseMessage, message))
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCalculationException"/> class with
        /// a specified error message of the exception and a reference to the inner
        /// exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception.
        /// </param>
        public DataCalculationException(string message, Exception inner) : 
            base(MessageAppend(_baseMessage, message), inner)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCalculationException"/> class with a
        /// default message for the exception and the side related to the exception.
        /// </summary>
        /// <param name="side">
        /// The <see cref="System.Side"/> that the exception concerns.
        /// </param>
        public DataCalculationException(Side side) : 
            base(side, _baseMessage)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCalculationException"/> class with a
        /// specified error message of the exception and the side related to the exception.
        /// </summary>
        /// <param name="side">
        /// The <see cref="System.Side"/> that the exception concerns.
        /// </param>
        /// <param name="message">
        /// The error message that explains the exception.
        /// </param>
        public DataCalculationException(Side side, string message) :
            base(side, message)
        { 
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DataCalculationException"/> class with a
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
        public DataCalculationException(Side side, string message, Exception inner) :
            base(side, message, inner)
        { 
        }
    }
}
