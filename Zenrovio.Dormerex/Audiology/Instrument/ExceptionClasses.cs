using System;
using System.Runtime.Serialization;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Exception thrown when manufacturing settings are create with an AudiologyDefinition that
    /// is not compatible with the IManufacturingSettings.
    /// </summary>
    [Serializable]
    public class ManufacturingSettingsNotCompatible : AudiologyException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ManufacturingSettingsNotCompatible"/>
        /// class.
        /// </summary>
        public ManufacturingSettingsNotCompatible()
            : base("The manufacturing parameters are not compatible with this firmware definition.")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ManufacturingSettingsNotCompatible"/>
        /// class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ManufacturingSettingsNotCompatible(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ManufacturingSettingsNotCompatible"/>
        /// class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception. If the innerException
        /// parameter is not a null reference, the current exception is raised in a catch block that
        /// handles the inner exception.
        /// </param>
        public ManufacturingSettingsNotCompatible(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ManufacturingSettingsNotCompatible"/>
        /// class.
        /// </summary>
        /// <param name="info">
        /// The System.Runtime.Serialization.SerializationInfo that holds the serialized object
        /// data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The System.Runtime.Serialization.StreamingContext that contains contextual information
        /// about the source or destination.
        /// </param>
        public ManufacturingSettingsNotCompatible(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Exception thrown when an invalid operation is performed while copying or moving memory.
    /// </summary>
    [Serializable]
    public class CopyMoveMemoryException : AudiologyException
    {
        /// <summary>
        /// Initializes a new instance of the <c>CopyMoveMemoryException</c> class.
        /// </summary>
        public CopyMoveMemoryException()
            : base("The Memory action you are trying to do is invalid.")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CopyMoveMemoryException"/>
        /// class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public CopyMoveMemoryException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CopyMoveMemoryException"/>
        /// class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception. If the innerException
        /// parameter is not a null reference, the current exception is raised in a catch block that
        /// handles the inner exception.
        /// </param>
        public CopyMoveMemoryException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CopyMoveMemoryException"/>
        /// class.
        /// </summary>
        /// <param name="info">
        /// The System.Runtime.Serialization.SerializationInfo that holds the serialized object
        /// data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The System.Runtime.Serialization.StreamingContext that contains contextual information
        /// about the source or destination.
        /// </param>
        public CopyMoveMemoryException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Something that is ProductFamily related cannot be created by the InstrumentBuilder. 
    /// e.g. Conventional aids cannot be created by the InstrumentBuilder.
    /// </summary>
    [Serializable]
    public class AudiologyProductFamilyNotCreateable : AudiologyException
    {
        /// <summary>
        /// Product Family not creatable exception.
        /// </summary>
        public AudiologyProductFamilyNotCreateable()
            : base("This Product Family selection is not able to be created by the InstrumentBuilder.")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AudiologyProductFamilyNotCreateable"/>
        /// class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public AudiologyProductFamilyNotCreateable(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AudiologyProductFamilyNotCreateable"/>
        /// class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception. If the innerException
        /// parameter is not a null reference, the current exception is raised in a catch block that
        /// handles the inner exception.
        /// </param>
        public AudiologyProductFamilyNotCreateable(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AudiologyProductFamilyNotCreateable"/>
        /// class.
        /// </summary>
        /// <param name="info">
        /// The System.Runtime.Serialization.SerializationInfo that holds the serialized object
        /// data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The System.Runtime.Serialization.StreamingContext that contains contextual information
        /// about the source or destination.
        /// </param>
        public AudiologyProductFamilyNotCreateable(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Exception thrown when a development version is read which is greater than that supported by
    /// this version of the Audiology SDK.
    /// </summary>
    [Serializable]
    public class ApplicationUpgradeNeededException : AudiologyException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationUpgradeNeededException"/>
        /// class with no specific error message.
        /// </summary>
        public ApplicationUpgradeNeededException()
            : base("The development version specified is greater than that supported by this version of the Audiology SDK.")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationUpgradeNeededException"/>
        /// class with the specified error messages.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public ApplicationUpgradeNeededException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationUpgradeNeededException"/>
        /// class with a specified message and inner exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception. If the innerException
        /// parameter is not a null reference, the current exception is raised in a catch block that
        /// handles the inner exception.
        /// </param>
        public ApplicationUpgradeNeededException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationUpgradeNeededException"/>
        /// class with the specified Serialization Information and Streaming Context.
        /// </summary>
        /// <param name="info">
        /// The System.Runtime.Serialization.SerializationInfo that holds the serialized object
        /// data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The System.Runtime.Serialization.StreamingContext that contains contextual information
        /// about the source or destination.
        /// </param>
        public ApplicationUpgradeNeededException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Exception thrown when the MDA's development version which is greater than that supported by
    /// this version of the Audiology SDK.
    /// </summary>
    [Serializable]
    public class MdaHasInvalidDevelopmentVersionException : ApplicationUpgradeNeededException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MdaHasInvalidDevelopmentVersionException"/>
        /// class with no specific error message.
        /// </summary>
        public MdaHasInvalidDevelopmentVersionException()
            : base("The development version specified is greater than that supported by this version of the Audiology SDK.")
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MdaHasInvalidDevelopmentVersionException"/>
        /// class with the specified error messages.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public MdaHasInvalidDevelopmentVersionException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MdaHasInvalidDevelopmentVersionException"/>
        /// class with a specified message and inner exception.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception. If the innerException
        /// parameter is not a null reference, the current exception is raised in a catch block that
        /// handles the inner exception.
        /// </param>
        public MdaHasInvalidDevelopmentVersionException(string message, Exception inner) : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MdaHasInvalidDevelopmentVersionException"/>
        /// class with the specified Serialization Information and Streaming Context.
        /// </summary>
        /// <param name="info">
        /// The System.Runtime.Serialization.SerializationInfo that holds the serialized object
        /// data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The System.Runtime.Serialization.StreamingContext that contains contextual information
        /// about the source or destination.
        /// </param>
        public MdaHasInvalidDevelopmentVersionException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Exception thrown when an Instrument Configuration specifies a ProductFamily and Firmware
    /// Version and Development Version that is not supported by the instrument firmware.
    /// </summary>
    [Serializable]
    public class AudiologyInstrumentConfigurationNotSupportedException : AudiologyException
    {
        /// <summary>
        /// InstrumentConfiguration not supported exception.
        /// </summary>
        public AudiologyInstrumentConfigurationNotSupportedException()
            : base("The Instrument Configuration you attempting to use is not valid.")
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AudiologyInstrumentConfigurationNotSupportedException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public AudiologyInstrumentConfigurationNotSupportedException(string message) : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AudiologyInstrumentConfigurationNotSupportedException"/> class.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        /// <param name="inner">
        /// The exception that is the cause of the current exception. If the innerException
        /// parameter is not a null reference, the current exception is raised in a catch block that
        /// handles the inner exception.
        /// </param>
        public AudiologyInstrumentConfigurationNotSupportedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="AudiologyInstrumentConfigurationNotSupportedException"/> class.
        /// </summary>
        /// <param name="info">
        /// The System.Runtime.Serialization.SerializationInfo that holds the serialized object
        /// data about the exception being thrown.
        /// </param>
        /// <param name="context">
        /// The System.Runtime.Serialization.StreamingContext that contains contextual information
        /// about the source or destination.
        /// </param>
        public AudiologyInstrumentConfigurationNotSupportedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
