using System;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// A parameter was set outside its limits. ClosestValidValue is the limit that was passed.
    /// </summary>
    public class OutOfBoundsException : EngineeringException
    {
        public OutOfBoundsException(string message, ParamIdentifier paramId, bool aboveMaximum, double closestValidValue)
            : base(message)
        {
            ParamId = paramId;
            AboveMaximum = aboveMaximum;
            ClosestValidValue = closestValidValue;
        }

        public ParamIdentifier ParamId { get; private set; }

        public bool AboveMaximum { get; private set; }

        public double ClosestValidValue { get; private set; }
    }
}
