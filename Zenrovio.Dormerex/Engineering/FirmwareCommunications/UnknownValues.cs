/*
 * Defines a tree of serializable exception types for the firmware communications layer, all rooted
 * in CommunicationsException, which itself derives from EngineeringException. Below that root,
 * separate branches group failures by area: instrument access, memory blocks, real-time data,
 * measurement calculation, FBC initialisation and REM operations. Callers can catch a whole branch
 * through its base type or one precise case through a leaf type. Most types only forward a message
 * and an optional inner exception to their base. A few add constructors that format a message from
 * a command, memory ID or index, and the REM branch also records a programmer channel number.
 */
using System;
using System.Runtime.Serialization;
using System.Globalization;

namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// Has no fields and no methods, so an instance carries no data and creating one has no effect
    /// beyond allocation.
    /// </summary>
    public class UnknownValues
    {
        public UnknownValues()
        {
        }
    }
    /// <summary>
    /// Root of the branch: every exception type declared below derives from it, directly or through
    /// an intermediate class, so one catch clause for it handles them all. Because it derives from
    /// EngineeringException, a handler for that wider type also catches everything here.
    /// </summary>
    [Serializable]
    public class CommunicationsException : EngineeringException
    {
        public CommunicationsException() { }
        /// <summary>
        /// Forwards the message alone to the base, while most types below pass an explicit null
        /// inner exception to the two-argument base constructor instead.
        /// </summary>
        public CommunicationsException(String message)
            : base(message) { }
        public CommunicationsException(String message, Exception inner)
            : base(message, inner) { }
        /// <summary>
        /// The serialization runtime calls this constructor when it rebuilds the exception from
        /// stored data. Constructors are not inherited in C#, so each subclass below declares its
        /// own copy that hands info and context up the chain.
        /// </summary>
        protected CommunicationsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Derives directly from CommunicationsException and has no subclasses, so only a handler for
    /// this type or one of its bases catches it.
    /// </summary>
    [Serializable]
    public class ProtocolDriverHandleException : CommunicationsException
    {
        public ProtocolDriverHandleException() { }
        public ProtocolDriverHandleException(String message)
            : base(message) { }
        public ProtocolDriverHandleException(String message, Exception inner)
            : base(message, inner) { }
        protected ProtocolDriverHandleException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class ProgrammerHandleException : CommunicationsException
    {
        public ProgrammerHandleException() { }
        /// <summary>
        /// Selects the two-argument base constructor with a null inner exception; most one-argument
        /// constructors that follow use the same form.
        /// </summary>
        public ProgrammerHandleException(String message)
            : base(message, null) { }
        public ProgrammerHandleException(String message, Exception inner)
            : base(message, inner) { }
        protected ProgrammerHandleException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Base of the instrument branch, which has eight subclasses ending before MemoryException. A
    /// catch for this type covers all eight, but not the memory, real-time data, measurement, FBC
    /// or REM branches, which are its siblings rather than its children.
    /// </summary>
    [Serializable]
    public class InstrumentException : CommunicationsException
    {
        public InstrumentException() { }
        public InstrumentException(String message)
            : base(message, null) { }
        public InstrumentException(String message, Exception inner)
            : base(message, inner) { }
        protected InstrumentException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// A leaf of the instrument branch with only the standard constructors, so any detail, such as
    /// which ID was missing, has to go in the message text.
    /// </summary>
    [Serializable]
    public class HybridIdNotFoundException : InstrumentException
    {
		public HybridIdNotFoundException() { }
		public HybridIdNotFoundException(String message)
			: base(message, null) { }
		public HybridIdNotFoundException(String message, Exception inner)
			: base(message, inner) { }
		protected HybridIdNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// To handle a busy instrument differently from other instrument failures, catch this type
    /// first, because C# rejects a catch clause for a derived type placed after one for
    /// InstrumentException in the same try statement.
    /// </summary>
    [Serializable]
    public class InstrumentBusyException : InstrumentException
    {
        public InstrumentBusyException() { }
        public InstrumentBusyException(String message)
            : base(message, null) { }
        public InstrumentBusyException(String message, Exception inner)
            : base(message, inner) { }
        protected InstrumentBusyException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Also a leaf of the instrument branch, distinct from InstrumentBusyException, so a handler
    /// can tell a busy instrument from one that does not answer.
    /// </summary>
    [Serializable]
    public class InstrumentNotRespondingException : InstrumentException
    {
        public InstrumentNotRespondingException() { }
        public InstrumentNotRespondingException(String message)
            : base(message, null) { }
        public InstrumentNotRespondingException(String message, Exception inner)
            : base(message, inner) { }
        protected InstrumentNotRespondingException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// A leaf of the instrument branch. It adds no fields, so any details about the failed input or
    /// output have to go into the message or the inner exception.
    /// </summary>
    [Serializable]
    public class IOIntegrityException : InstrumentException
    {
        public IOIntegrityException() { }
        public IOIntegrityException(String message)
            : base(message, null) { }
        public IOIntegrityException(String message, Exception inner)
            : base(message, inner) { }
        protected IOIntegrityException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class CommandNotSupportedException : InstrumentException
    {
        public CommandNotSupportedException() { }
        public CommandNotSupportedException(String message)
            : base(message, null) { }
        public CommandNotSupportedException(String message, Exception inner)
            : base(message, inner) { }
        /// <summary>
        /// Builds the message from the command and sets no inner exception. For example, if
        /// command.ToString() returns "X", the message reads "The command (X) is not supported by
        /// this instrument."
        /// </summary>
        public CommandNotSupportedException(FirmwareCommand command)
            : base("The command (" + command.ToString() + ") is not supported by this instrument.", null) { }
        protected CommandNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Sits beside InstrumentHandleNotFoundException under InstrumentException, so a caller can
    /// catch either case alone or both through their shared base.
    /// </summary>
    [Serializable]
    public class InstrumentHandleNullException : InstrumentException
    {
        public InstrumentHandleNullException() { }
        public InstrumentHandleNullException(String message)
            : base(message, null) { }
        public InstrumentHandleNullException(String message, Exception inner)
            : base(message, inner) { }
        protected InstrumentHandleNullException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class InstrumentHandleNotFoundException : InstrumentException
    {
        public InstrumentHandleNotFoundException() { }
        public InstrumentHandleNotFoundException(String message)
            : base(message, null) { }
        public InstrumentHandleNotFoundException(String message, Exception inner)
            : base(message, inner) { }
        public InstrumentHandleNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// The last leaf of the instrument branch, with only the standard constructor set.
    /// </summary>
    [Serializable]
    public class StatusBitInvalidException : InstrumentException
    {
		public StatusBitInvalidException() { }
		public StatusBitInvalidException(String message)
			: base(message, null) { }
		public StatusBitInvalidException(String message, Exception inner)
			: base(message, inner) { }
        protected StatusBitInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Base of the memory branch. It derives from CommunicationsException, not InstrumentException,
    /// so a handler for InstrumentException does not catch memory errors.
    /// </summary>
    [Serializable]
    public class MemoryException : CommunicationsException
    {
        public MemoryException() { }
        public MemoryException(String message)
            : base(message, null) { }
        public MemoryException(String message, Exception inner)
            : base(message, inner) { }
        protected MemoryException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class MemoryTypeIDInvalidException : MemoryException
    {
        public MemoryTypeIDInvalidException() { }
        public MemoryTypeIDInvalidException(String message)
            : base(message, null) { }
        public MemoryTypeIDInvalidException(String message, Exception inner)
            : base(message, inner) { }
        /// <summary>
        /// Formats the ID with its own ToString and passes no culture, unlike the index constructor
        /// in MemoryIndexInvalidException. If Id.ToString() returns "T", the message is "The memory
        /// type id (T) is not a valid value."
        /// </summary>
        public MemoryTypeIDInvalidException(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID Id)
            : base("The memory type id (" + Id.ToString() + ") is not a valid value.", null) { }
        protected MemoryTypeIDInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Takes no argument naming the block definition, so the message passed by the caller is the
    /// only context it carries.
    /// </summary>
    [Serializable]
    public class MemoryBlockDefinitionNullException : MemoryException
    {
        public MemoryBlockDefinitionNullException() { }
        public MemoryBlockDefinitionNullException(String message)
            : base(message, null) { }
        public MemoryBlockDefinitionNullException(String message, Exception inner)
            : base(message, inner) { }
		protected MemoryBlockDefinitionNullException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class MemoryIndexInvalidException : MemoryException
    {
		public MemoryIndexInvalidException() { }
		public MemoryIndexInvalidException(String message)
			: base(message, null) { }
		public MemoryIndexInvalidException(String message, Exception inner)
			: base(message, inner) { }
		/// <summary>
		/// Formats the index with the invariant culture, so the text does not depend on the current
		/// thread's culture settings. For Index 12 the message is "The memory index (12) is not a
		/// valid value.", and for -3 it contains "(-3)".
		/// </summary>
		public MemoryIndexInvalidException(int Index)
			: base("The memory index (" + Index.ToString(CultureInfo.InvariantCulture) + ") is not a valid value.", null) { }
		protected MemoryIndexInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class MemoryGroupIDInvalidException : MemoryException
    {
        public MemoryGroupIDInvalidException() { }
        public MemoryGroupIDInvalidException(String message)
            : base(message, null) { }
        public MemoryGroupIDInvalidException(String message, Exception inner)
            : base(message, inner) { }
        /// <summary>
        /// Follows the same pattern as the memory type ID constructor. If Id.ToString() returns
        /// "G", the message reads "The memory group id (G) is not a valid value.", with no inner
        /// exception.
        /// </summary>
        public MemoryGroupIDInvalidException(Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryGroupID Id)
            : base("The memory group id (" + Id.ToString() + ") is not a valid value.", null) { }
        protected MemoryGroupIDInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// The last leaf of the memory branch. It carries no copy details of its own, so a caller has
    /// to describe the rejected request in the message.
    /// </summary>
    [Serializable]
    public class MemoryCopyRequestInvalidException : MemoryException
    {
        public MemoryCopyRequestInvalidException() { }
        public MemoryCopyRequestInvalidException(String message)
            : base(message, null) { }
        public MemoryCopyRequestInvalidException(String message, Exception inner)
            : base(message, inner) { }
        protected MemoryCopyRequestInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Base of the real-time data branch; its two subclasses, for an invalid array reference and
    /// for failed retrieval, are both caught by a handler for this type.
    /// </summary>
    [Serializable]
    public class RealTimeDataException : CommunicationsException
    {
        public RealTimeDataException() { }
        public RealTimeDataException(String message)
            : base(message, null) { }
        public RealTimeDataException(String message, Exception inner)
            : base(message, inner) { }
        protected RealTimeDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class RealTimeDataInvalidArrayRefException : RealTimeDataException
    {
        public RealTimeDataInvalidArrayRefException() { }
        public RealTimeDataInvalidArrayRefException(String message)
            : base(message, null) { }
        public RealTimeDataInvalidArrayRefException(String message, Exception inner)
            : base(message, inner) { }
        protected RealTimeDataInvalidArrayRefException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class RealTimeDataRetrievalException : RealTimeDataException
    {
        public RealTimeDataRetrievalException() { }
        public RealTimeDataRetrievalException(String message)
            : base(message, null) { }
        public RealTimeDataRetrievalException(String message, Exception inner)
            : base(message, inner) { }
        protected RealTimeDataRetrievalException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Base of the measurement branch. DataCalculationException is its only subclass here.
    /// </summary>
    [Serializable]
    public class MeasurementException : CommunicationsException
    {
        public MeasurementException() { }
        public MeasurementException(String message)
            : base(message, null) { }
        public MeasurementException(String message, Exception inner)
            : base(message, inner) { }
        protected MeasurementException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class DataCalculationException : MeasurementException
    {
        public DataCalculationException() { }
        public DataCalculationException(String message)
            : base(message, null) { }
        public DataCalculationException(String message, Exception inner)
            : base(message, inner) { }
        protected DataCalculationException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Base of the FBC initialisation branch, which has six subclasses: cancel, invalid input,
    /// invalid firmware configuration, failed, error and invalid firmware version. Unlike the REM
    /// branch, none of these records a channel.
    /// </summary>
    [Serializable]
    public class FBCInitException : CommunicationsException
    {
        public FBCInitException() { }
        public FBCInitException(String message)
            : base(message, null) { }
        public FBCInitException(String message, Exception inner)
            : base(message, inner) { }
        protected FBCInitException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Represents cancellation as an exception. A handler for FBCInitException also catches it, so
    /// code that treats cancellation differently must catch this type first.
    /// </summary>
    [Serializable]
    public class FBCInitCancelException : FBCInitException
    {
        public FBCInitCancelException() { }
        public FBCInitCancelException(String message)
            : base(message, null) { }
        public FBCInitCancelException(String message, Exception inner)
            : base(message, inner) { }
        protected FBCInitCancelException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class FBCInitInputInvalidException : FBCInitException
    {
        public FBCInitInputInvalidException() { }
        public FBCInitInputInvalidException(String message)
            : base(message, null) { }
        public FBCInitInputInvalidException(String message, Exception inner)
            : base(message, inner) { }
        protected FBCInitInputInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// The REM branch declares a class with the same suffix. This one derives from FBCInitException
    /// instead, so a handler for one branch never catches the other.
    /// </summary>
    [Serializable]
    public class FBCInitFirmConfigInvalidException : FBCInitException
    {
        public FBCInitFirmConfigInvalidException() { }
        public FBCInitFirmConfigInvalidException(String message)
            : base(message, null) { }
        public FBCInitFirmConfigInvalidException(String message, Exception inner)
            : base(message, inner) { }
        protected FBCInitFirmConfigInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class FBCInitFailedException : FBCInitException
    {
        public FBCInitFailedException() { }
        public FBCInitFailedException(String message)
            : base(message, null) { }
        public FBCInitFailedException(String message, Exception inner)
            : base(message, inner) { }
        protected FBCInitFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class FBCInitErrorException : FBCInitException
    {
        public FBCInitErrorException() { }
        public FBCInitErrorException(String message)
            : base(message, null) { }
        public FBCInitErrorException(String message, Exception inner)
            : base(message, inner) { }
        protected FBCInitErrorException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class FBCInitFirmVersionInvalidException : FBCInitException
    {
        public FBCInitFirmVersionInvalidException() { }
        public FBCInitFirmVersionInvalidException(String message)
            : base(message, null) { }
        public FBCInitFirmVersionInvalidException(String message, Exception inner)
            : base(message, inner) { }
        protected FBCInitFirmVersionInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Base of the REM branch and the only class here that holds state of its own: a programmer
    /// channel number that constructors may set. Every REM subclass offers channel-taking
    /// constructors that route the value here.
    /// </summary>
    [Serializable]
    public class REMException : CommunicationsException
    {
        /// <summary>
        /// Starts at UInt32.MaxValue widened to UInt64, which is 4294967295 and not
        /// UInt64.MaxValue. Constructors that take no channel leave it at this value. The
        /// serialization constructor also leaves it there, because it only passes info and context
        /// to the base.
        /// </summary>
        private UInt64 m_ProgrammerChannel = UInt32.MaxValue;
        public REMException() { }
        public REMException(String message)
            : base(message) { }
        public REMException(String message, Exception inner)
            : base(message, inner) { }
        /// <summary>
        /// The field initializer runs before the base constructor, and the assignment in this body
        /// then replaces that default with the given channel.
        /// </summary>
        public REMException(String message, UInt64 channel, Exception inner)
            : base(message, inner)
        {
            m_ProgrammerChannel = channel;
        }
        /// <summary>
        /// Same as the constructor above, but with no inner exception, because it calls the
        /// single-argument base constructor.
        /// </summary>
        public REMException(String message, UInt64 channel)
            : base(message)
        {
            m_ProgrammerChannel = channel;
        }
        protected REMException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Like each REM subclass, it mirrors the base's five constructors plus the serialization one.
    /// The channel overloads pass the value up so it ends up in the base's private field.
    /// </summary>
    [Serializable]
    public class REMFailedException : REMException
    {
        public REMFailedException() { }
        public REMFailedException(String message)
            : base(message) { }
        public REMFailedException(String message, Exception inner)
            : base(message, inner) { }
        public REMFailedException(String message, UInt64 channel)
            : base(message, channel) { }
        public REMFailedException(String message, UInt64 channel, Exception inner)
            : base(message, channel, inner) { }
        protected REMFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// A handler for REMException also catches this cancellation type, so code that wants to treat
    /// cancellation separately must catch it first.
    /// </summary>
    [Serializable]
    public class REMCancelException : REMException
    {
        public REMCancelException() { }
        public REMCancelException(String message)
            : base(message) { }
        public REMCancelException(String message, Exception inner)
            : base(message, inner) { }
        public REMCancelException(String message, UInt64 channel)
            : base(message, channel) { }
        public REMCancelException(String message, UInt64 channel, Exception inner)
            : base(message, channel, inner) { }
        protected REMCancelException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Mirrors FBCInitInputInvalidException by name but derives from REMException, so it can carry
    /// a channel while that one cannot.
    /// </summary>
    [Serializable]
    public class REMInputInvalidException : REMException
    {
        public REMInputInvalidException() { }
        public REMInputInvalidException(String message)
            : base(message) { }
        public REMInputInvalidException(String message, Exception inner)
            : base(message, inner) { }
        public REMInputInvalidException(String message, UInt64 channel)
            : base(message, channel) { }
        public REMInputInvalidException(String message, UInt64 channel, Exception inner)
            : base(message, channel, inner) { }
        protected REMInputInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    [Serializable]
    public class REMFirmConfigInvalidException : REMException
    {
        public REMFirmConfigInvalidException() { }
        public REMFirmConfigInvalidException(String message)
            : base(message) { }
        public REMFirmConfigInvalidException(String message, Exception inner)
            : base(message, inner) { }
        public REMFirmConfigInvalidException(String message, UInt64 channel)
            : base(message, channel) { }
        public REMFirmConfigInvalidException(String message, UInt64 channel, Exception inner)
            : base(message, channel, inner) { }
        protected REMFirmConfigInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Another REM leaf. Its two-argument overload (message, channel) stores the channel and leaves
    /// the inner exception unset.
    /// </summary>
    [Serializable]
    public class REMErrorException : REMException
    {
        public REMErrorException() { }
        public REMErrorException(String message)
            : base(message) { }
        public REMErrorException(String message, Exception inner)
            : base(message, inner) { }
        public REMErrorException(String message, UInt64 channel)
            : base(message, channel) { }
        public REMErrorException(String message, UInt64 channel, Exception inner)
            : base(message, channel, inner) { }
        protected REMErrorException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// Sits beside REMFirmConfigInvalidException under REMException, so a caller can catch either
    /// firmware case alone or both through their shared base.
    /// </summary>
    [Serializable]
    public class REMFirmVersionInvalidException : REMException
    {
        public REMFirmVersionInvalidException() { }
        public REMFirmVersionInvalidException(String message)
            : base(message) { }
        public REMFirmVersionInvalidException(String message, Exception inner)
            : base(message, inner) { }
        public REMFirmVersionInvalidException(String message, UInt64 channel)
            : base(message, channel) { }
        public REMFirmVersionInvalidException(String message, UInt64 channel, Exception inner)
            : base(message, channel, inner) { }
        protected REMFirmVersionInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
    /// <summary>
    /// The only REM subclass without a same-suffix counterpart in the FBC initialisation branch.
    /// </summary>
    [Serializable]
    public class REM2ccReferenceDataInvalidException : REMException
    {
        public REM2ccReferenceDataInvalidException() { }
        public REM2ccReferenceDataInvalidException(String message)
            : base(message) { }
        public REM2ccReferenceDataInvalidException(String message, Exception inner)
            : base(message, inner) { }
        public REM2ccReferenceDataInvalidException(String message, UInt64 channel)
            : base(message, channel) { }
        public REM2ccReferenceDataInvalidException(String message, UInt64 channel, Exception inner)
            : base(message, channel, inner) { }
         protected REM2ccReferenceDataInvalidException(SerializationInfo info, StreamingContext context) : base(info, context) { }
   }
}
