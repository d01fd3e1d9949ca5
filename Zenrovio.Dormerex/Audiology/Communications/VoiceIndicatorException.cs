using System;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Base exception from which all other Voice Indicator exceptions shall derive.
    /// </summary>
    public class VoiceIndicatorException : AudiologyException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        public VoiceIndicatorException(string message)
            :base(message)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public VoiceIndicatorException(string message, Exception inner)
            :base(message, inner)
        { }
    }

	/// <summary>
	/// Exception thrown if a failure in the Voice Indicator decode process is encountered.
	/// </summary>
    public class VoiceIndicatorDataException : VoiceIndicatorException
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        public VoiceIndicatorDataException(string message)
            :base(message)
        { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">message</param>
        /// <param name="inner">exception</param>
        public VoiceIndicatorDataException(string message, Exception inner)
            :base(message, inner)
        { }
    }
}
