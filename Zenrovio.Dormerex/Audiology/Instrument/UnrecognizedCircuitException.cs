using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Thrown when an instrument's product family, circuit or configuration is not one the
    /// software can build an instrument for.
    /// </summary>
    [Serializable]
    public class UnrecognizedCircuitException : AudiologyException
    {
        public UnrecognizedCircuitException(string message)
            : base(message)
        {
        }

        public UnrecognizedCircuitException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
