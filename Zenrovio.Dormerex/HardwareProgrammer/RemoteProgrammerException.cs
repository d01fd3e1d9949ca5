using System;
using System.Runtime.Serialization;
using Zenrovio.Dormerex.Engineering;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    /// The RemoteProgrammerException will be thrown when the remote service
    /// is no longer available.
    /// 
    /// </summary>
    [Serializable]
    public class RemoteProgrammerException : ProgrammerException
    {
        /// <summary>
        /// Both codes are stored as int and cast back to their enums on read, so a deserialized
        /// value outside either enum still round-trips unchanged.
        /// </summary>
        private int _serverType;
        /// <summary>
        /// Public field as well as the property; assigning it directly bypasses the enum type.
        /// </summary>
        public int _remoteProgrammerError;

        /// <summary>
        /// Default constructor for the RemoteProgrammerException.
        /// </summary>
        public RemoteProgrammerException() { }

        /// <summary>
        /// Constructor for the RemoteProgrammerException that takes an error message.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public RemoteProgrammerException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor for the RemoteProgrammerException that takes an error
        /// message and the inner exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The inner exception.</param>
        public RemoteProgrammerException(string message, Exception inner)
            : base(message, inner)
        { }

        /// <summary>
        /// Constructor for the RemoteProgrammerException that takes a SerializationInfo and StreamingContext.
        /// </summary>
        /// <param name="info">The SerializationInfo.</param>
        /// <param name="context">The StreamingContext.</param>
        protected RemoteProgrammerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // Restores the two codes written by GetObjectData; the key names must match those used
            // there.
            if (info != null)
            {
                _serverType = info.GetInt32("ServerType");
                _remoteProgrammerError = info.GetInt32("RemoteProgrammerError");
            }
        }

        /// <summary>
        /// Enums are stored as their underlying int values.
        /// </summary>
        public RemoteProgrammerException(string message, RemoteProgrammerServerType serverType,
                                         RemoteProgrammerError error)
            : base(message)
        {
            _serverType = (int) serverType;
            _remoteProgrammerError = (int) error;
        }

        public RemoteProgrammerException(string message, RemoteProgrammerServerType serverType,
                                         RemoteProgrammerError error, Exception inner)
            : base(message, inner)
        {
            _serverType = (int)serverType;
            _remoteProgrammerError = (int)error;
        }

        /// <summary>
        /// Casts without validation, so an unknown stored int yields an undefined enum value rather
        /// than an error.
        /// </summary>
        public RemoteProgrammerServerType ServerType
        {
            get { return (RemoteProgrammerServerType) _serverType; }
        }

        public RemoteProgrammerError RemoteProgrammerError
        {
            get { return (RemoteProgrammerError)_remoteProgrammerError; }
        }

        /// <summary>
        /// Base data must be added first so the base serialization constructor finds its entries
        /// when this type is rebuilt.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // Call the base implementation first.
            base.GetObjectData(info, context);

            if (info != null)
            {
                // Keys must stay identical to those read in the serialization constructor or
                // deserialization throws.
                info.AddValue("ServerType", _serverType);
                info.AddValue("RemoteProgrammerError", _remoteProgrammerError);
            }
        }
    }
}
