/*
 * Signals that a target cannot be generated from the given inputs. The parameterless constructor
 * supplies a fixed default message, and the others pass a caller's message and inner exception to
 * AudiologyException.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.TargetGeneration
{
    [Serializable]
    public class TargetInvalidInputsException : AudiologyException
    {
        public TargetInvalidInputsException()
            : base("The Target cannot be generated because it is missing or has invalid inputs.")
        {

        }

        public TargetInvalidInputsException(string message)
            : base(message)
        {


        }

        public TargetInvalidInputsException(string message, Exception inner)
            : base(message, inner)
        {


        }
    }
}
