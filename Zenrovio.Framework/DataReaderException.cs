/*
 * Exception with the usual message and inner-exception constructors, marked serializable with a
 * protected constructor so serializers can rebuild it.
 */
using System;
using System.Runtime.Serialization;

namespace Zenrovio.Framework
{
    [Serializable]
    public class DataReaderException : Exception
    {
        public DataReaderException()
        {
        }

        public DataReaderException(string message) : base(message)
        {
        }

        public DataReaderException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected DataReaderException(SerializationInfo info, StreamingContext context): base(info, context)
        {
        }
    }
    
}
