/*
 * Defines the exception types raised for communication failures between the software, the
 * programmer device and the hearing aid, all rooted in CommunicationsException, which adds an
 * optional Side to AudiologyException. The types form branches that handlers can catch at any
 * level: ProgrammerException with its protocol, not-installed and not-responding children;
 * InstrumentException with timeouts, handle lookups and status errors; MemoryException with memory
 * id, index and copy errors; and several direct children. Most types hold a private fixed text.
 * The parameterless and side-only constructors use that text alone. Without a side, a caller's
 * message is passed through MessageAppend together with it. Nothing here throws; these classes
 * only build the message, inner exception and side.
 */
using System;
using System.Runtime.Serialization;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Base class for all HiNET communications related exceptions.
    /// </summary>
    public class CommunicationsException : AudiologyException
    {
        /// <summary>
        /// Default side until a constructor that takes a side, or the setter, assigns one.
        /// </summary>
        private Side _side;

        /// <summary>
        /// The side to which the exception applies.
        /// </summary>
        public Side Side
        {
            // Returns default(Side) when neither a side constructor nor the setter has run, so a
            // handler cannot tell an unset side from a real one that happens to equal the default.
            get { return _side; }
            // The setter is public, so code that catches one of these exceptions can record the
            // side afterwards, for example before rethrowing, even when the type was built through
            // an overload without a side.
            set { _side = value; }
        }

        /// <summary>
        /// These overloads leave Side at its default value, so handlers cannot tell which ear was
        /// involved.
        /// </summary>
        public CommunicationsException() : base() { }
        /// <summary>
        /// The message goes to AudiologyException unchanged. The no-side string constructors of
        /// every subclass end up here, whether they pass raw caller text or text already combined
        /// by MessageAppend.
        /// </summary>
        public CommunicationsException(String message) : base(message) { }
        /// <summary>
        /// Keeps the original failure as InnerException, so the low-level cause stays reachable
        /// beneath the more specific type.
        /// </summary>
        public CommunicationsException(String message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Protected, so only subclasses and the runtime's serialization machinery reach it;
        /// ProgrammerException chains its own serialization constructor to this one.
        /// </summary>
        protected CommunicationsException(SerializationInfo info, StreamingContext context) : base(info, context) { }

        #region Constructors that include Side
        /// <summary>
        /// The base constructor runs first with the message, then the body stores the side. Apart
        /// from the setter, this constructor and the next are the only places that write _side, and
        /// every side overload in the hierarchy funnels into one of them.
        /// </summary>
        public CommunicationsException(Side side, String message) : base(message) { _side = side; }
        /// <summary>
        /// Same as the two-argument side constructor, with the inner exception kept as well;
        /// overloads below that take a side and an inner exception chain here.
        /// </summary>
        public CommunicationsException(Side side, String message, Exception inner) : base(message, inner) { _side = side; }
        #endregion
    }

    // Everything said above also applies below

    public class ProgrammerException : CommunicationsException 
    {
        #region Constructors
        /// <summary>
        /// ProgrammerException declares no parameterless constructor, so the parameterless
        /// constructors of its subclasses pass their own fixed text into this overload, and Side
        /// stays at its default.
        /// </summary>
        public ProgrammerException(String message) : base(message) { }
        public ProgrammerException(String message, Exception inner) : base(message, inner) { }
        /// <summary>
        /// Gives the programmer branch a serialization path through CommunicationsException down to
        /// AudiologyException.
        /// </summary>
        protected ProgrammerException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion

        #region Constructors that include Side
        /// <summary>
        /// Private, so the constants of the same name in the classes below are separate values and
        /// each class only sees its own text.
        /// </summary>
        const string _baseMessage = "Could not communicate with the aid. Very likely a HiPro_NoAck error.";
        /// <summary>
        /// With only a side given, the standard message is used. With a side and a message, the
        /// caller's message is used unchanged and the standard one is left out.
        /// </summary>
        public ProgrammerException(Side side) : base(side, _baseMessage) { }
        /// <summary>
        /// Trace: new ProgrammerException(s, "x") goes to CommunicationsException(s, "x"); the
        /// result has Message "x" and Side s, with no standard text.
        /// </summary>
        public ProgrammerException(Side side, String message) : base(side, message) { }
        /// <summary>
        /// Same as the two-argument form plus the inner exception. Subclasses such as
        /// ProgrammerNotInstalledException use this overload, which is how a combined message and a
        /// side reach the base together.
        /// </summary>
        public ProgrammerException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// A ProgrammerException, so handlers that catch ProgrammerException or CommunicationsException
    /// also catch protocol errors.
    /// </summary>
    public class ProtocolException : ProgrammerException
    {
        #region Constructors
        /// <summary>
        /// Without a side the caller's text goes to ProgrammerException(String) as it is, so
        /// Message is exactly what was passed and no standard text is added.
        /// </summary>
        public ProtocolException(String message) : base(message) { }
        public ProtocolException(String message, Exception inner) : base(message, inner) { }
        #endregion

        #region Constructors that include Side
        /// <summary>
        /// Trace: new ProtocolException(s) passes this text to ProgrammerException(s, message),
        /// which passes it to CommunicationsException(s, message); the result carries this text as
        /// Message and s as Side.
        /// </summary>
        const string _baseMessage = "Could not communicate with the aid. Very likely a protocol error.";
        /// <summary>
        /// Same message rule as the parent: the standard text is used only when no message is
        /// passed.
        /// </summary>
        public ProtocolException(Side side) : base(side, _baseMessage) { }
        public ProtocolException(Side side, String message) : base(side, message) { }
        public ProtocolException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// Base for errors reported by the instrument itself, as opposed to the programming device.
    /// Catch this to handle all of the instrument error types below together.
    /// </summary>
    public class InstrumentException : CommunicationsException
    {
        #region Constructors
        /// <summary>
        /// InstrumentException has no parameterless constructor, so each instance carries either a
        /// caller's message or a subclass's fixed or combined text.
        /// </summary>
        public InstrumentException(String message) : base(message) { }
        public InstrumentException(String message, Exception inner) : base(message, inner) { }
        #endregion

        #region Constructors that include Side
        /// <summary>
        /// Forwards the side to CommunicationsException, where it is stored; every instrument
        /// subclass's side overload chains through here.
        /// </summary>
        public InstrumentException(Side side, String message) : base(side, message) { }
        public InstrumentException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// Base for the memory error types at the end of this file.
    /// </summary>
    public class MemoryException : CommunicationsException
    {
        #region Constructors
        /// <summary>
        /// The memory subclasses below route their fixed and combined texts through this overload,
        /// so Side stays at its default on those paths.
        /// </summary>
        public MemoryException(String message) : base(message) { }
        public MemoryException(String message, Exception inner) : base(message, inner) { }
        #endregion

        #region Constructors that include Side
        /// <summary>
        /// Side-carrying path for the memory subclasses; the side is stored by
        /// CommunicationsException.
        /// </summary>
        public MemoryException(Side side, String message) : base(side, message) { }
        public MemoryException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// Direct child of CommunicationsException with no fixed text, so every constructor needs a
    /// message. A catch for CommunicationsException catches it, but catches for
    /// ProgrammerException, InstrumentException or MemoryException do not.
    /// </summary>
    public class RealTimeDataException : CommunicationsException
    {
        #region Constructors
        public RealTimeDataException(String message) : base(message) { }
        public RealTimeDataException(String message, Exception inner) : base(message, inner) { }
        #endregion

        #region Constructors that include Side
        public RealTimeDataException(Side side, String message) : base(side, message) { }
        public RealTimeDataException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// Same layout as RealTimeDataException: a direct child of CommunicationsException, with no
    /// fixed text, where a side can be given only together with a message.
    /// </summary>
    public class MeasurementException : CommunicationsException
    {
        #region Constructors
        public MeasurementException(String message) : base(message) { }
        public MeasurementException(String message, Exception inner) : base(message, inner) { }
        #endregion

        #region Constructors that include Side
        public MeasurementException(Side side, String message) : base(side, message) { }
        public MeasurementException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }
    /// <summary>
    /// Another direct child of CommunicationsException with only message-based constructors; no
    /// standard text is supplied by this type.
    /// </summary>
    public class FBCInitializationException : CommunicationsException
    {
        #region Constructors
        public FBCInitializationException(String message) : base(message) { }
        public FBCInitializationException(String message, Exception inner) : base(message, inner) { }
        #endregion

        #region Constructors that include Side
        public FBCInitializationException(Side side, String message) : base(side, message) { }
        public FBCInitializationException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// The overloads here take no side, so Side always stays at its default.
    /// </summary>
    public class ProtocolDriverHandleException : CommunicationsException
    {
        /// <summary>
        /// Used alone as the full message by the parameterless constructor, and as the first
        /// argument to MessageAppend in the others.
        /// </summary>
        const string _baseMessage = "A null protocol driver handle has been detected.";
        #region Constructors
        /// <summary>
        /// No side can be passed here; the setter is the only way to attach one.
        /// </summary>
        public ProtocolDriverHandleException() : base(_baseMessage) { }
        /// <summary>
        /// The caller's message is combined with the standard text through MessageAppend rather
        /// than replacing it.
        /// </summary>
        public ProtocolDriverHandleException(String message) : base(MessageAppend(_baseMessage, message)) { }
        /// <summary>
        /// MessageAppend is called inside a constructor initializer, before the instance exists, so
        /// it can only be a static member, reachable from AudiologyException's subclasses.
        /// </summary>
        public ProtocolDriverHandleException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion
    }

    /// <summary>
    /// Direct child of CommunicationsException rather than ProgrammerException, so despite the name
    /// a catch for ProgrammerException does not catch it. Like ProtocolDriverHandleException it
    /// takes no side.
    /// </summary>
    public class ProgrammerHandleException : CommunicationsException
    {
        const string _baseMessage = "A null programmer handle has been detected.";
        #region Constructors
        /// <summary>
        /// The fixed text alone becomes the message; Side stays at its default.
        /// </summary>
        public ProgrammerHandleException() : base(_baseMessage) { }
        /// <summary>
        /// Combines the fixed text with the caller's message through MessageAppend, the same way
        /// the handle exception above does.
        /// </summary>
        public ProgrammerHandleException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public ProgrammerHandleException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion
    }

    /// <summary>
    /// This type and the next derive from ProgrammerException, so a catch for ProgrammerException
    /// also catches them.
    /// </summary>
    public class ProgrammerNotInstalledException : ProgrammerException
    {
        /// <summary>
        /// Supplies the whole message for the parameterless constructor and the leading part for
        /// the combined ones.
        /// </summary>
        const string _baseMessage = "The operation cannot be performed because the programmer is not installed.";
        #region Constructors
        /// <summary>
        /// Goes to ProgrammerException(String), the same path any caller's message takes, so Side
        /// is left at its default.
        /// </summary>
        public ProgrammerNotInstalledException() : base(_baseMessage) { }
        public ProgrammerNotInstalledException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public ProgrammerNotInstalledException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        /// <summary>
        /// Unlike the side overload in ProgrammerNotRespondingException, this one still combines
        /// the caller's message with the standard text.
        /// </summary>
        public ProgrammerNotInstalledException(Side side, String message, Exception inner) : base(side, MessageAppend(_baseMessage, message), inner) { }
        #endregion
    }

    /// <summary>
    /// Only one side overload exists here, the three-argument one, so a side cannot be given
    /// without an inner exception. A catch for ProgrammerException also catches this type.
    /// </summary>
    public class ProgrammerNotRespondingException : ProgrammerException
    {
        /// <summary>
        /// Used alone by the parameterless constructor and passed to MessageAppend by the two
        /// no-side overloads that take a message.
        /// </summary>
        const string _baseMessage = "The operation cannot be performed because the programmer is no longer connected or available.";
        #region Constructors
        public ProgrammerNotRespondingException() : base(_baseMessage) { }
        /// <summary>
        /// Trace: new ProgrammerNotRespondingException("x") goes to
        /// ProgrammerException(MessageAppend(text, "x")) and then on to
        /// CommunicationsException(String).
        /// </summary>
        public ProgrammerNotRespondingException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public ProgrammerNotRespondingException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        /// <summary>
        /// This overload passes the caller's message through unchanged, without the standard text,
        /// unlike the overloads above that take no side.
        /// </summary>
        public ProgrammerNotRespondingException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// Derives from AudiologyException, not CommunicationsException, so a catch for
    /// CommunicationsException does not catch it and it carries no Side.
    /// </summary>
    public class InvalidRFProfileException : AudiologyException
    {
        /// <summary>
        /// Used by every constructor, either alone or through MessageAppend; the chain goes
        /// directly into AudiologyException.
        /// </summary>
        const string _baseMessage = "The operation cannot be performed because the RF profile is invalid.";
        #region Constructors
        public InvalidRFProfileException() : base(_baseMessage) { }
        public InvalidRFProfileException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public InvalidRFProfileException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion
    }
    
    /// <summary>
    /// Also outside the CommunicationsException family and has no Side.
    /// </summary>
    public class UnsupportedRFProfileException : AudiologyException
    {
        /// <summary>
        /// Same message rule as the invalid-profile type: fixed text alone, or fixed text combined
        /// with the caller's message.
        /// </summary>
        const string _baseMessage = "The operation cannot be performed because the programmer does not support the RF profile.";
        #region Constructors
        public UnsupportedRFProfileException() : base(_baseMessage) { }
        public UnsupportedRFProfileException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public UnsupportedRFProfileException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion
    }

    /// <summary>
    /// In every type below that has side overloads, a side alone uses the standard message. A side
    /// with a message uses the caller's text as given, and the standard text is not appended.
    /// </summary>
    public class InstrumentNotRespondingException : InstrumentException
    {
        /// <summary>
        /// Used alone by the parameterless and side-only constructors, and combined with the
        /// caller's text only by the overloads that take no side.
        /// </summary>
        const string _baseMessage = "A timeout occurred while waiting for a response from the instrument.";
        #region Constructors
        public InstrumentNotRespondingException() : base(_baseMessage) { }
        /// <summary>
        /// Without a side, the caller's message is added to the standard text.
        /// </summary>
        public InstrumentNotRespondingException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public InstrumentNotRespondingException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion

        #region Constructors that include Side
        /// <summary>
        /// Trace: new InstrumentNotRespondingException(s) goes to InstrumentException(s, text) and
        /// then to CommunicationsException(s, text), which stores s as Side.
        /// </summary>
        public InstrumentNotRespondingException(Side side) : base(side, _baseMessage) { }
        public InstrumentNotRespondingException(Side side, String message) : base(side, message) { }
        /// <summary>
        /// Caller text, side and inner all pass straight through InstrumentException to
        /// CommunicationsException.
        /// </summary>
        public InstrumentNotRespondingException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// Instrument timeout after a wireless connection has been started. It follows the three-way
    /// message rule, and a catch for InstrumentException also catches it.
    /// </summary>
    public class InitiateWirelessConnectionTimeoutException : InstrumentException
    {
        const string _baseMessage = "A timeout occurred while waiting for the instrument to connection after initializing a wireless connection.";
        #region Constructors
        public InitiateWirelessConnectionTimeoutException() : base(_baseMessage) { }
        public InitiateWirelessConnectionTimeoutException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public InitiateWirelessConnectionTimeoutException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion

        #region Constructors that include Side
        public InitiateWirelessConnectionTimeoutException(Side side) : base(side, _baseMessage) { }
        public InitiateWirelessConnectionTimeoutException(Side side, String message) : base(side, message) { }
        public InitiateWirelessConnectionTimeoutException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// Raised for a wireless node address; the type itself holds no address value or any other
    /// field of its own.
    /// </summary>
    public class InitiateWirelessConnectionAddressException : InstrumentException
    {
        /// <summary>
        /// The address value is part of the fixed text and is reported the same way whatever
        /// address was actually seen.
        /// </summary>
        const string _baseMessage = "An invalid wireless node address has been encountered (0x33DEAD).";
        #region Constructors
        public InitiateWirelessConnectionAddressException() : base(_baseMessage) { }
        public InitiateWirelessConnectionAddressException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public InitiateWirelessConnectionAddressException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion

        #region Constructors that include Side
        /// <summary>
        /// The side-only form reports the fixed text, address value included, and stores the side.
        /// </summary>
        public InitiateWirelessConnectionAddressException(Side side) : base(side, _baseMessage) { }
        public InitiateWirelessConnectionAddressException(Side side, String message) : base(side, message) { }
        public InitiateWirelessConnectionAddressException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// Timeout while waiting during present tone; a sibling of PresentToneCancelled under
    /// InstrumentException, so a handler has to catch each type by name to tell a timeout from a
    /// cancellation.
    /// </summary>
    public class PresentToneTimeoutException : InstrumentException
    {
        const string _baseMessage = "A timeout occurred while waiting for the instrument to connect during present tone.";
        #region Constructors
        public PresentToneTimeoutException() : base(_baseMessage) { }
        /// <summary>
        /// Without a side, the caller's detail is added to the fixed timeout text rather than
        /// replacing it.
        /// </summary>
        public PresentToneTimeoutException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public PresentToneTimeoutException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion

        #region Constructors that include Side
        public PresentToneTimeoutException(Side side) : base(side, _baseMessage) { }
        public PresentToneTimeoutException(Side side, String message) : base(side, message) { }
        public PresentToneTimeoutException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// Signals cancellation, yet it derives from InstrumentException, so general instrument error
    /// handlers also catch it unless cancellation is caught first.
    /// </summary>
    public class PresentToneCancelled : InstrumentException
    {
        const string _baseMessage = "The present tone task has been cancelled.";
        #region Constructors
        /// <summary>
        /// The fixed text alone becomes the message, with Side left at its default.
        /// </summary>
        public PresentToneCancelled() : base(_baseMessage) { }
        public PresentToneCancelled(String message) : base(MessageAppend(_baseMessage, message)) { }
        public PresentToneCancelled(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion

        #region Constructors that include Side
        public PresentToneCancelled(Side side) : base(side, _baseMessage) { }
        public PresentToneCancelled(Side side, String message) : base(side, message) { }
        public PresentToneCancelled(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// Timeout while connecting and creating an instrument from discovery; the same constructor set
    /// and message rule as the other instrument timeouts.
    /// </summary>
    public class ConnectAndCreateInstrumentFromDiscoveryTimeoutException : InstrumentException
    {
        const string _baseMessage = "A timeout occurred while waiting for the instrument to connect.";
        #region Constructors
        public ConnectAndCreateInstrumentFromDiscoveryTimeoutException() : base(_baseMessage) { }
        public ConnectAndCreateInstrumentFromDiscoveryTimeoutException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public ConnectAndCreateInstrumentFromDiscoveryTimeoutException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion

        #region Constructors that include Side
        /// <summary>
        /// Side-only form: the fixed text plus the given side.
        /// </summary>
        public ConnectAndCreateInstrumentFromDiscoveryTimeoutException(Side side) : base(side, _baseMessage) { }
        public ConnectAndCreateInstrumentFromDiscoveryTimeoutException(Side side, String message) : base(side, message) { }
        public ConnectAndCreateInstrumentFromDiscoveryTimeoutException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// Timeout while waiting during a reset of the aid side; handled like the other instrument
    /// timeouts.
    /// </summary>
    public class ResetAidSideTimeoutException : InstrumentException
    {
        const string _baseMessage = "A timeout occurred while waiting for the instrument to connect during reset aid side.";
        #region Constructors
        public ResetAidSideTimeoutException() : base(_baseMessage) { }
        public ResetAidSideTimeoutException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public ResetAidSideTimeoutException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion

        #region Constructors that include Side
        /// <summary>
        /// Trace: new ResetAidSideTimeoutException(s) goes through InstrumentException(s, text) to
        /// CommunicationsException, which stores s as Side.
        /// </summary>
        public ResetAidSideTimeoutException(Side side) : base(side, _baseMessage) { }
        public ResetAidSideTimeoutException(Side side, String message) : base(side, message) { }
        public ResetAidSideTimeoutException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// Its message speaks of waiting for the instrument to finish internal processing; catch it by
    /// name to tell it apart from the other instrument timeouts.
    /// </summary>
    public class InstrumentBusyException : InstrumentException
    {
        const string _baseMessage = "A timeout occurred while waiting for the instrument to complete internal processing.";
        #region Constructors
        public InstrumentBusyException() : base(_baseMessage) { }
        public InstrumentBusyException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public InstrumentBusyException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion

        #region Constructors that include Side
        public InstrumentBusyException(Side side) : base(side, _baseMessage) { }
        public InstrumentBusyException(Side side, String message) : base(side, message) { }
        public InstrumentBusyException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// Used when the instrument does not support a requested command; all constructors reach
    /// CommunicationsException through InstrumentException.
    /// </summary>
    public class CommandNotSupportedException : InstrumentException
    {
        const string _baseMessage = "A communications command was requested but it is not supported by the instrument.";
        #region Constructors
        public CommandNotSupportedException() : base(_baseMessage) { }
        /// <summary>
        /// The caller's detail, such as which command was asked for, is combined with the fixed
        /// text through MessageAppend.
        /// </summary>
        public CommandNotSupportedException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public CommandNotSupportedException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion

        #region Constructors that include Side
        public CommandNotSupportedException(Side side) : base(side, _baseMessage) { }
        public CommandNotSupportedException(Side side, String message) : base(side, message) { }
        public CommandNotSupportedException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// For a null instrument handle; InstrumentHandleNotFoundException below covers a handle that
    /// is missing from a collection. Both derive from InstrumentException.
    /// </summary>
    public class InstrumentHandleNullException : InstrumentException
    {
        const string _baseMessage = "A null instrument handle has been detected.";
        #region Constructors
        public InstrumentHandleNullException() : base(_baseMessage) { }
        public InstrumentHandleNullException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public InstrumentHandleNullException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion

        #region Constructors that include Side
        public InstrumentHandleNullException(Side side) : base(side, _baseMessage) { }
        public InstrumentHandleNullException(Side side, String message) : base(side, message) { }
        public InstrumentHandleNullException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// Instrument.ExceptionDuringDetect holds an instance of this type, so an instrument's
    /// detection failure can be kept on that instrument and looked at later.
    /// </summary>
    public class HybridIdNotFoundException : InstrumentException
    {
        /// <summary>
        /// The fixed text names the config file that was searched; caller detail, such as the id
        /// itself, can be combined with it through MessageAppend.
        /// </summary>
        const string _baseMessage = "The Hybrid ID could not be found in the FirmwareProtocol.config file.";
        #region Constructors
        public HybridIdNotFoundException() : base(_baseMessage) { }
        public HybridIdNotFoundException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public HybridIdNotFoundException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion

        #region Constructors that include Side
        public HybridIdNotFoundException(Side side) : base(side, _baseMessage) { }
        public HybridIdNotFoundException(Side side, String message) : base(side, message) { }
        public HybridIdNotFoundException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// For a handle missing from the FirmwareProtocols collection rather than a null handle; it
    /// uses the same constructor layout.
    /// </summary>
    public class InstrumentHandleNotFoundException : InstrumentException
    {
        const string _baseMessage = "The instrument handle was not found in the FirmwareProtocols collection.";
        #region Constructors
        public InstrumentHandleNotFoundException() : base(_baseMessage) { }
        public InstrumentHandleNotFoundException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public InstrumentHandleNotFoundException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion

        #region Constructors that include Side
        public InstrumentHandleNotFoundException(Side side) : base(side, _baseMessage) { }
        public InstrumentHandleNotFoundException(Side side, String message) : base(side, message) { }
        public InstrumentHandleNotFoundException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// For an invalid instrument status bit; the three-way message rule applies as in the other
    /// instrument types.
    /// </summary>
    public class StatusBitInvalidException : InstrumentException
    {
        const string _baseMessage = "An invalid instrument status bit has been detected.";
        #region Constructors
        public StatusBitInvalidException() : base(_baseMessage) { }
        public StatusBitInvalidException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public StatusBitInvalidException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion

        #region Constructors that include Side
        public StatusBitInvalidException(Side side) : base(side, _baseMessage) { }
        public StatusBitInvalidException(Side side, String message) : base(side, message) { }
        public StatusBitInvalidException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// Signals that an operation needs the instrument to have been read first; the type enforces
    /// nothing and only carries the message.
    /// </summary>
    public class InstrumentNotReadException : InstrumentException
    {
        const string _baseMessage = "The operation cannot be performed because the instrument has not been read.";
        #region Constructors
        public InstrumentNotReadException() : base(_baseMessage) { }
        public InstrumentNotReadException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public InstrumentNotReadException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion

        #region Constructors that include Side
        /// <summary>
        /// The side-only form uses the fixed text and records which instrument side had not been
        /// read.
        /// </summary>
        public InstrumentNotReadException(Side side) : base(side, _baseMessage) { }
        public InstrumentNotReadException(Side side, String message) : base(side, message) { }
        public InstrumentNotReadException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// Has no standard text and no parameterless constructor, so a message must always be supplied.
    /// </summary>
    public class IOIntegrityException : InstrumentException
    {
        #region Constructors
        /// <summary>
        /// Without fixed text there is nothing to combine, so the caller's text goes to
        /// InstrumentException(String) as it is, without MessageAppend.
        /// </summary>
        public IOIntegrityException(String message) : base(message) { }
        public IOIntegrityException(String message, Exception inner) : base(message, inner) { }
        #endregion

        #region Constructors that include Side
        /// <summary>
        /// Only the caller's text and the side are kept, as with the other side overloads.
        /// </summary>
        public IOIntegrityException(Side side, String message) : base(side, message) { }
        public IOIntegrityException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }


    /// <summary>
    /// First of the MemoryException types; a catch for MemoryException or CommunicationsException
    /// catches it, while one for InstrumentException does not.
    /// </summary>
    public class MemoryTypeIDInvalidException : MemoryException
    {
        const string _baseMessage = "An invalid memory type id (MemoryTypeID) has been detected.";
        #region Constructors
        public MemoryTypeIDInvalidException() : base(_baseMessage) { }
        /// <summary>
        /// Trace: new MemoryTypeIDInvalidException("x") goes to MemoryException(MessageAppend(text,
        /// "x")) and then to CommunicationsException(String), leaving Side at its default.
        /// </summary>
        public MemoryTypeIDInvalidException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public MemoryTypeIDInvalidException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion

        #region Constructors that include Side
        public MemoryTypeIDInvalidException(Side side) : base(side, _baseMessage) { }
        public MemoryTypeIDInvalidException(Side side, String message) : base(side, message) { }
        public MemoryTypeIDInvalidException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// For a null memory block definition handle; it uses the same constructor layout and message
    /// rule as the other memory types.
    /// </summary>
    public class MemoryBlockDefinitionNullException : MemoryException
    {
        const string _baseMessage = "A null memory block definition handle (MemoryBlockDefintion) has been detected.";
        #region Constructors
        public MemoryBlockDefinitionNullException() : base(_baseMessage) { }
        public MemoryBlockDefinitionNullException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public MemoryBlockDefinitionNullException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion

        #region Constructors that include Side
        public MemoryBlockDefinitionNullException(Side side) : base(side, _baseMessage) { }
        public MemoryBlockDefinitionNullException(Side side, String message) : base(side, message) { }
        public MemoryBlockDefinitionNullException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// Carries only a message, a side and an inner exception; the offending index is not stored as
    /// a field, so callers wanting it reported must put it in the message.
    /// </summary>
    public class MemoryIndexInvalidException : MemoryException
    {
        /// <summary>
        /// The range given in the text is fixed wording only. Nothing here checks the index.
        /// </summary>
        const string _baseMessage = "An invalid instrument preset memory index (0..3) has been detected.";
        #region Constructors
        /// <summary>
        /// The fixed text, range wording included, becomes the whole message.
        /// </summary>
        public MemoryIndexInvalidException() : base(_baseMessage) { }
        public MemoryIndexInvalidException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public MemoryIndexInvalidException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion

        #region Constructors that include Side
        public MemoryIndexInvalidException(Side side) : base(side, _baseMessage) { }
        public MemoryIndexInvalidException(Side side, String message) : base(side, message) { }
        public MemoryIndexInvalidException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// For an invalid memory group id, a sibling of the memory type id error under MemoryException.
    /// </summary>
    public class MemoryGroupIDInvalidException : MemoryException
    {
        const string _baseMessage = "An invalid memory group id (MemoryGroupID) has been detected.";
        #region Constructors
        public MemoryGroupIDInvalidException() : base(_baseMessage) { }
        public MemoryGroupIDInvalidException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public MemoryGroupIDInvalidException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion

        #region Constructors that include Side
        public MemoryGroupIDInvalidException(Side side) : base(side, _baseMessage) { }
        public MemoryGroupIDInvalidException(Side side, String message) : base(side, message) { }
        public MemoryGroupIDInvalidException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }

    /// <summary>
    /// For a memory copy request judged invalid; the type keeps no details of the request beyond
    /// the message.
    /// </summary>
    public class MemoryCopyRequestInvalidException : MemoryException
    {
        const string _baseMessage = "A memory copy request was received but it is an invalid request.";
        #region Constructors
        public MemoryCopyRequestInvalidException() : base(_baseMessage) { }
        public MemoryCopyRequestInvalidException(String message) : base(MessageAppend(_baseMessage, message)) { }
        public MemoryCopyRequestInvalidException(String message, Exception inner) : base(MessageAppend(_baseMessage, message), inner) { }
        #endregion

        #region Constructors that include Side
        public MemoryCopyRequestInvalidException(Side side) : base(side, _baseMessage) { }
        public MemoryCopyRequestInvalidException(Side side, String message) : base(side, message) { }
        /// <summary>
        /// Side, caller text and inner pass unchanged through MemoryException to
        /// CommunicationsException.
        /// </summary>
        public MemoryCopyRequestInvalidException(Side side, String message, Exception inner) : base(side, message, inner) { }
        #endregion
    }
}
