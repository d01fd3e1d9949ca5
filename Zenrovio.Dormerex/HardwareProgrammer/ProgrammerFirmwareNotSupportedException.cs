using System;
using System.Runtime.Serialization;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    /// The ProgrammerFirmwareNotSupportedException will be thrown when the
    /// version requirement of a firmware component is not met.
    /// For example, a test expects at a minimum the AID's boot loader to be at
    /// a certain version. If this exception is encountered, it is because the
    /// AID's boot loader is at a version newer than the test or the AID's boot
    /// loader is not updated at all.
    /// </summary>
    [Serializable]
    public class ProgrammerFirmwareNotSupportedException : ProgrammerException
    {
        /// <summary>
        /// Both fields are only set by the constructors that take a component name and version; the
        /// others leave them null.
        /// </summary>
        private string _firmwareComponent;
        private string _requiredVersion;

        /// <summary>
        /// Default constructor for the ProgrammerFirmwareNotSupportedException.
        /// </summary>
        public ProgrammerFirmwareNotSupportedException() { }

        /// <summary>
        /// Constructor for the ProgrammerFirmwareNotSupportedException that takes an
        /// error message.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public ProgrammerFirmwareNotSupportedException(string message)
            : base(message)
        { }

        /// <summary>
        /// Constructor for the ProgrammerFirmwareNotSupportedException that takes an
        /// error message and the inner exception.
        /// </summary>
        /// <param name="message">The error message.</param>
        /// <param name="innerException">The inner exception.</param>
        public ProgrammerFirmwareNotSupportedException(string message, Exception innerException)
            : base(message, innerException)
        { }

        /// <summary>
        /// Constructor for the ProgrammerFirmwareNotSupportedException that
        /// takes an error message, firmware component name, and version.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="firmwareComponent">The firmware component.</param>
        /// <param name="requiredVersion">The required version.</param>
        public ProgrammerFirmwareNotSupportedException(string message, string firmwareComponent, string requiredVersion)
            : base(message)
        {
            // Firmware component and version are stored as given; neither is checked or parsed.
            _firmwareComponent = firmwareComponent;
            _requiredVersion = requiredVersion;
        }

        /// <summary>
        /// Constructor for the ProgrammerFirmwareNotSupportedException that
        /// takes an error message, firmware component name, version, and the
        /// inner exception.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="firmwareComponent">The firmware component.</param>
        /// <param name="requiredVersion">The required version.</param>
        /// <param name="inner">The inner exception.</param>
        public ProgrammerFirmwareNotSupportedException(string message, string firmwareComponent, string requiredVersion,
                                                       Exception inner)
            : base(message, inner)
        {
            // Same as the non-inner overload, with the underlying cause kept as InnerException.
            _firmwareComponent = firmwareComponent;
            _requiredVersion = requiredVersion;
        }

        /// <summary>
        /// Constructor for the ProgrammerFirmwareNotSupportedException that
        /// takes a SerializationInfo and StreamingContext.
        /// </summary>
        /// <param name="info">The SerializationInfo.</param>
        /// <param name="context">The StreamingContext.</param>
        protected ProgrammerFirmwareNotSupportedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        /// <summary>
        /// The FirmwareComponent property.
        /// <value>The firmware component.</value>
        /// </summary>
        public string FirmwareComponent
        {
            // Null when the exception was raised without naming a component.
            get
            {
                // Not restored by the serialization constructor, so this is null after
                // deserialization.
                return _firmwareComponent;
            }
        }

        /// <summary>
        /// The RequiredVersion property.
        /// <value>The required version.</value>
        /// </summary>
        public string RequiredVersion
        {
            // Null unless a version was passed; the value is the version text the caller supplied.
            get
            {
                // Not restored by the serialization constructor, so this is null after
                // deserialization.
                return _requiredVersion;
            }
        }
    }
}
