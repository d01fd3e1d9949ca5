using System;
using System.Collections.Specialized;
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

        private readonly StringDictionary _additionalInformation = new StringDictionary();

        /// <summary>
        /// Named details added by the thrower; a name that was never added reads null.
        /// </summary>
        public StringDictionary AdditionalInformation
        {
            get { return _additionalInformation; }
        }
    }
}
