using System;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// A DSP value that decodes to a parameter value outside the parameter's limits. Value holds
    /// the decoded value brought within the limits, which callers use in its place.
    /// </summary>
    public class TranslationErrorException : EngineeringException
    {
        public TranslationErrorException(string message, double value)
            : base(message)
        {
            Value = value;
        }

        public double Value { get; private set; }
    }
}
