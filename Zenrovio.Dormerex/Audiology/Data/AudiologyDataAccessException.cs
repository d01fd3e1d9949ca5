using System;

namespace Zenrovio.Dormerex.Audiology.Data
{
    /// <summary>
    /// Raised when the product catalog's data access assembly or its class name resolver cannot
    /// be loaded.
    /// </summary>
    public class AudiologyDataAccessException : AudiologyException
    {
        public AudiologyDataAccessException(string message) : base(message) { }
        public AudiologyDataAccessException(string message, Exception innerException) : base(message, innerException) { }
    }
}
