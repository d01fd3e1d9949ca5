using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// The exception that is thrown when a configuration does not correspond to 
    /// expected values or state.
    /// </summary>
    [Serializable]
    [SuppressMessage("Microsoft.Design", "CA1032:ImplementStandardExceptionConstructors",
        Justification = "Faults encountered in the provision of this class (I.E. ToString()) " +
        "would halt the program without properly returning any exception. Hence the lack of " +
        "constructors that accept the standard inner exception.")]
    public class RemoteProgrammerException : ProgrammerException
    {
        /// <summary>
        /// Type of RP server the instrument is connected to or associated with.
        /// </summary>
        public RemoteProgrammerServerType ServerType { get; private set; }

        /// <summary>
        /// RP message or error that was reported. It may be a custom-defined error or a problem 
        /// received from the server.
        /// </summary>
        public RemoteProgrammerError RemoteProgrammerError { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">An exception message.</param>
        /// <param name="serverType">Type of RP server the instrument is connected to or 
        /// associated with.</param>
        /// <param name="error">RP message or error that was reported.</param>
        public RemoteProgrammerException(string message, RemoteProgrammerServerType serverType,
            RemoteProgrammerError error) : base(message)
        {
            // The setters are private, so these two values are fixed when the exception is built.
            // A catch block can branch on ServerType and RemoteProgrammerError rather than parse
            // the message.
            ServerType = serverType;
            RemoteProgrammerError = error;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="message">An exception message.</param>
        /// <param name="inner">The exception that is the cause of the current exception.</param>
        /// <param name="serverType">Type of RP server the instrument is connected to or 
        /// associated with.</param>
        /// <param name="error">RP message or error that was reported.</param>
        public RemoteProgrammerException(string message, RemoteProgrammerServerType serverType,
            RemoteProgrammerError error, Exception inner) : base(message, inner)
        {
            // These are set the same way as in the constructor without an inner exception. The
            // inner exception goes only to the base class and does not change the server type or
            // error kept here.
            ServerType = serverType;
            RemoteProgrammerError = error;
        }

        /// <summary>
        /// Serialization constructor. Restores the server type and error that GetObjectData wrote.
        /// </summary>
        /// <param name="info">The SerializationInfo.</param>
        /// <param name="context">The StreamingContext.</param>
        protected RemoteProgrammerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            ServerType = (RemoteProgrammerServerType)info.GetInt32("ServerType");
            RemoteProgrammerError = (RemoteProgrammerError)info.GetInt32("RemoteProgrammerError");
        }

        /// <summary>
        /// Adds the server type and error to the base exception's data, under the keys the
        /// serialization constructor reads.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("ServerType", (int)ServerType);
            info.AddValue("RemoteProgrammerError", (int)RemoteProgrammerError);
        }
    }
}
