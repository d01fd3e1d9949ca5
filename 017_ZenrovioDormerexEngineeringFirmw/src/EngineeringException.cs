using System;
using System.Runtime.Serialization;

namespace Zenrovio.Dormerex.Engineering
{
    /// <summary>
    /// Base exception for errors raised by the engineering layer (data, firmware, programmer).
    /// </summary>
    [Serializable]
    public class EngineeringException : HiaException
    {
        public EngineeringException() { }

        public EngineeringException(string message)
            : base(message) { }

        public EngineeringException(string message, Exception inner)
            : base(message, inner) { }

        protected EngineeringException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
