using System;
using System.Runtime.Serialization;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    /// The ProgrammerNotInstalledException will be thrown when a generic COM
    /// error is encountered within the programmer.
    /// For example, when trying to create the Noahlink driver instance and the
    /// Noahlink drivers are not installed on the machine.
    /// </summary>
    [Serializable]
    public class ProgrammerNotInstalledException : ProgrammerException
    {
        /// <summary>
        /// Only the message/version/inner constructor sets this; every other constructor leaves it
        /// null.
        /// </summary>
        private string _requiredVersion;

        /// <summary>
        /// Default constructor for the ProgrammerNotInstalledException.
        /// </summary>
        public ProgrammerNotInstalledException() { }

        /// <summary>
        /// Constructor for the ProgrammerNotInstalledException that takes an
        /// error message and the inner exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="inner">The inner exception.</param>
        public ProgrammerNotInstalledException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Constructor for the ProgrammerNotInstalledException that takes an
        /// error message.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public ProgrammerNotInstalledException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Constructor for the ProgrammerNotInstalledException that takes an
        /// error message, the required version, and the inner exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="requiredVersion">The required version</param>
        /// <param name="inner">The inner exception.</param>
        public ProgrammerNotInstalledException(string message, string requiredVersion, Exception inner)
            : base(message, inner)
        {
            // The required version is kept as free text, so callers compare it as a string rather
            // than as a version number.
            _requiredVersion = requiredVersion;
        }

        /// <summary>
        /// Constructor for the ProgrammerNotInstalledException that takes a
        /// SerializationInfo and StreamingContext.
        /// </summary>
        /// <param name="info">The SerializationInfo.</param>
        /// <param name="context">The StreamingContext.</param>
        protected ProgrammerNotInstalledException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The RequiredVersion property.
        /// <value>The required version.</value>
        /// </summary>
        public string RequiredVersion
        {
            // Null unless the three-argument constructor was used.
            get
            {
                // Not carried through serialization; a deserialized instance returns null here.
                return _requiredVersion;
            }
        }


    }
}
