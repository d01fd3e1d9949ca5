using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Represents errors that occur during Real Ear Measurement.  
    /// </summary>
    public class DualRealEarMeasurementException : DualAudiologyException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        public DualRealEarMeasurementException(string message)
            :base(message, null, null)
        {
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="leftException">left exception if any</param>
        /// <param name="rightException">right exception if any</param>
        public DualRealEarMeasurementException(string message, AudiologyException leftException, AudiologyException rightException)
            :base(message, leftException, rightException)
        {
        }
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="leftException">left exception if any</param>
        /// <param name="rightException">right exception if any</param>
        /// <param name="inner">inner exception</param>
        public DualRealEarMeasurementException(string message, AudiologyException leftException, AudiologyException rightException, Exception inner)
            :base(message, leftException, rightException, inner)
        {
        }
    }

    /// <summary>
    /// Represents errors that occur during Real Ear Measurement.  
    /// </summary>
    public class RealEarMeasurementException : CommunicationsException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        public RealEarMeasurementException(string message)
            :base(message)
        { }
        
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public RealEarMeasurementException(string message, Exception inner)
            :base(message, inner)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="side">side</param>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public RealEarMeasurementException(Side side, string message, Exception inner)
            : base(side, message, inner)
        { }
    }

    /// <summary>
    /// The specific exception that is raised when data generated during the Real Ear Measurement
    /// routine is not valid for processing.
    /// </summary>
    public class REMResponseQualityException : RealEarMeasurementException
    {
        /// <summary>
        /// The default message for the exception.
        /// </summary>
        private const string _baseMessage = "Data generated during the Real Ear Measurement " +
            "routine was not valid.";

        /// <summary>
        /// Constructor
        /// </summary>
        public REMResponseQualityException()
            :base(_baseMessage)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public REMResponseQualityException(string message, Exception inner)
            :base(MessageAppend(_baseMessage, message), inner)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="side">side</param>
        /// <param name="inner">exception</param>
        public REMResponseQualityException(Side side, Exception inner)
            :base(side, _baseMessage, inner)
        { }
    }

    /// <summary>
    /// The specific exception that is raised when the Real Ear Measurement routine is cancelled.
    /// </summary>
    public class REMCancelException : RealEarMeasurementException
    {
        /// <summary>
        /// The default message for the exception.
        /// </summary>
        private const string _baseMessage = "The Real Ear Measurement routine has been cancelled.";
        
        /// <summary>
        /// Constructor
        /// </summary>
        public REMCancelException()
            :base(_baseMessage)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public REMCancelException(string message, Exception inner)
            :base(MessageAppend(_baseMessage, message), inner)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="side">side</param>
        /// <param name="inner">exception</param>
        public REMCancelException(Side side, Exception inner)
            :base(side, _baseMessage, inner)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="side">side</param>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public REMCancelException(Side side, string message, Exception inner)
            :base(side, message, inner)
        { }
    }

    /// <summary>
    /// The specific exception that is raised when a generic exception occurs during the Real Ear 
    /// Measurement routine.
    /// </summary>
    public class REMLowLevelException : RealEarMeasurementException
    {
        /// <summary>
        /// The default message for the exception.
        /// </summary>
        private const string _baseMessage = "An unexpected exception occurred during the Real Ear " +
            "Measurement routine.";
        
        /// <summary>
        /// Constructor
        /// </summary>
        public REMLowLevelException()
            : base(_baseMessage)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public REMLowLevelException(string message, Exception inner)
            : base(MessageAppend(_baseMessage, message), inner)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="side">side</param>
        /// <param name="inner">exception</param>
        public REMLowLevelException(Side side, Exception inner)
            : base(side, _baseMessage, inner)
        { }
    }

    /// <summary>
    /// The specific exception that is raised when no 2cc Reference data available.
    /// </summary>
    public class REM2ccReferenceDataInvalidException : RealEarMeasurementException
    {
        /// <summary>
        /// The default message for the exception.
        /// </summary>
        private const string _baseMessage = "No 2cc Reference data available.";

        /// <summary>
        /// Constructor
        /// </summary>
        public REM2ccReferenceDataInvalidException()
            : base(_baseMessage)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public REM2ccReferenceDataInvalidException(string message, Exception inner)
            : base(MessageAppend(_baseMessage, message), inner)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="side">side</param>
        /// <param name="inner">exception</param>
        public REM2ccReferenceDataInvalidException(Side side, Exception inner)
            : base(side, Enum.GetName(typeof(Side), side) + " side: " + _baseMessage, inner)
        { }
    }
}
