using System;
using System.Collections.Generic;
using System.Globalization;
using Zenrovio.Dormerex.Engineering;
using System.Security.Principal;
using System.Security.AccessControl;

namespace Zenrovio.Dormerex.HardwareProgrammer
{
    /// <summary>
    /// The programmer interface class that is inherited by all of the concrete
    /// programmer classes. Provides the default implementation.
    /// </summary>
    public abstract class ProgrammerBase : IProgrammer
    {
        #region Events and Delegates
        #endregion

        #region Private Member Declarations

        /// <summary>
        /// Track the number of bytes transmitted.
        /// </summary>
        private ulong _bytesTransmitted = 0;

        /// <summary>
        /// Track the number of bytes received.
        /// </summary>
        private ulong _bytesReceived = 0;

        /// <summary>
        /// Track the current programmer type being used (Hipro, Noahlink, CF2, etc...).
        /// </summary>
        protected ProgrammerType m_Programmer;

        /// <summary>
        /// Track the current protocol being used (Mockingbird or NFE-Ethernet).
        /// </summary>
        protected ProtocolIdentifier m_ProtocolId;

        /// <summary>
        /// Track the current protocol driver being used.
        /// </summary>
        protected IProtocolDriver m_ProtocolDriver;
        
        /// <summary>
        /// Track the current active channel.
        /// </summary>
        private ulong m_ActiveChannel;

        /// <summary>
        /// Track the current I2C bus address.
        /// </summary>
        private int m_I2CBusAddress;
        #endregion

        #region Constructor/Destructor Declarations
        /// <summary>
        /// Base constructor for the programmer class.
        /// </summary>
        /// <param name="programmer">The type of programmer to be used.</param>
        /// <remarks>
        /// If using Noahlink, the noahlink config path must be set to save
        /// the NOAHlink settings file.
        /// </remarks>        
        public ProgrammerBase(ProgrammerType programmer)
        {
            // Stores the programmer type given at construction; Type exposes it read-only.
            m_Programmer = programmer;
            // No protocol is selected until InitializeProtocol runs.
            m_ProtocolId = ProtocolIdentifier.Protocol_None;
            // Null until a derived class assigns a driver; GetActiveProtocolDriver returns null
            // before then.
            m_ProtocolDriver = null;
            // uint.MaxValue, widened to ulong, marks that no channel has been chosen yet; it is
            // not ulong.MaxValue.
            m_ActiveChannel = uint.MaxValue;
        }
        #endregion

        #region IProgrammer Members

        /// <summary>
        /// The close method is provided by the derived concrete
        /// programmer classes.
        /// </summary>
        public abstract void Close();

        /// <summary>
        /// The open method is provided by the derived concrete
        /// programmer classes.
        /// </summary>
        public abstract void Open();

        /// <summary>
        /// The handle property is provided by the derived
        /// concrete programmer classes.
        /// </summary>
        public abstract ProgrammerHandle Handle
        {
            get;
        }

        public abstract void Configure(ProgrammerHandle handle);

        /// <summary>
        /// Reports whether an instrument is connected on the specified channel.
        /// </summary>
        /// <param name="channel">The channel to check.</param>
        /// <returns>True if an instrument is connected.</returns>
        public abstract bool IsInstrumentConnected(ulong channel);

        /// <summary>
        /// Reports whether the programmer is connected.
        /// </summary>
        /// <returns>True if the programmer is connected.</returns>
        public abstract bool IsProgrammerConnected();

        /// <summary>
        /// The initialize protocol() method.
        /// </summary>
        /// <param name="protocol">The desired protocol.</param>
        public virtual void InitializeProtocol(ProtocolIdentifier protocol)
        {
            // Base version only records the choice; derived programmers that need a driver must
            // set one up themselves.
            m_ProtocolId = protocol;
        }

        /// <summary>
        /// The device ID property.
        /// <value>The devices current on the bus</value>
        /// </summary>
        public virtual uint DeviceId
        {
            get
            {
                // Convert.ToUInt32 throws OverflowException for a negative address.
                return Convert.ToUInt32(m_I2CBusAddress);
            }
        }

        /// <summary>
        /// The set active channel() method.
        /// </summary>
        /// <param name="channel">The desired channel.</param>
        public virtual void SetActiveChannel(ulong channel)
        {
            // No range check; any ulong is accepted as the active channel.
            m_ActiveChannel = channel;
        }

        /// <summary>
        /// The set device address() method.
        /// </summary>
        /// <param name="address">The address of the desired target</param>
        public virtual void SetDeviceAddress(int address)
        {
            m_I2CBusAddress = address;
        }


        /// <summary>
        /// The get active channels() method.
        /// </summary>
        /// <returns>Returns an array of the current active channels.</returns>
        public abstract ulong[] GetActiveChannels();

        /// <summary>
        /// The get input data() method.
        /// </summary>
        /// <param name="bufferOffset">The location of the buffer offset.</param>
        /// <param name="length">The requested length.</param>
        /// <param name="data">A byte array.</param>
        /// <returns>
        /// <para>A true if successful.</para>
        /// <para>A false if unsuccessful.</para>
        /// </returns>
        public virtual bool GetInputData(int bufferOffset, int length, byte[] data)
        {
            // Base implementation only counts the requested length; it does not fill data and
            // always reports success.
            IncrementBytesReceived(length);
            return true;
        }

        /// <summary>
        /// The increment bytes received() method.
        /// </summary>
        /// <param name="length">The length of the bytes received.</param>
        public void IncrementBytesReceived(int length)
        {
            // Overflow can only be caught in a checked context; otherwise ulong addition wraps
            // silently.
            try
            {
                // A negative length cast to ulong becomes a huge value, so callers must pass zero
                // or more.
                _bytesReceived += (ulong)length;
            }
            catch (System.OverflowException)
            {
                // On overflow the count restarts from this call's length rather than zero.
                _bytesReceived = (ulong)length;
            }
        }

        /// <summary>
        /// The set output data() method.
        /// </summary>
        /// <param name="bufferOffset">The location of the buffer offset.</param>
        /// <param name="length">The length of the data.</param>
        /// <param name="data">A byte array.</param>
        /// <returns>
        /// <para>A true if successful.</para>
        /// <para>A false if unsuccessful.</para>
        /// </returns>
        public virtual bool SetOutputData(int bufferOffset, int length, byte[] data)
        {
            // Base implementation only counts the length; nothing is sent and it always reports
            // success.
            IncrementBytesTransmitted(length);
            return true;
        }

        /// <summary>
        /// The increment bytes transmitted() method.
        /// </summary>
        /// <param name="length">The length of the transmitted bytes.</param>
        public void IncrementBytesTransmitted(int length)
        {
            // Same overflow rule as IncrementBytesReceived: the catch fires only under checked
            // arithmetic.
            try
            {
                _bytesTransmitted += (ulong)length;
            }
            catch (System.OverflowException)
            {
                // On overflow the count restarts from this call's length.
                _bytesTransmitted = (ulong)length;
            }
        }
        #endregion

        #region Programmer Properties
        /// <summary>
        /// The type property.
        /// <value>The programmer type (Noahlink, CF2, etc...).</value>
        /// </summary>
        public ProgrammerType Type
        {
            get
            {
                return m_Programmer;
            }
        }

        /// <summary>
        /// The protocol ID property.
        /// <value>The protocol used (Mockingbird, NFE-Ethernet).</value>
        /// </summary>
        public ProtocolIdentifier ProtocolId
        {
            get
            {
                return m_ProtocolId;
            }
        }

        /// <summary>
        /// The active channel property.
        /// <value>The current active channel.</value>
        /// </summary>
        public ulong ActiveChannel
        {
            get
            {
                return m_ActiveChannel;
            }
        }

        /// <summary>
        /// The get active protocol driver() method.
        /// </summary>
        /// <returns>The protocol driver.</returns>
        public IProtocolDriver GetActiveProtocolDriver()
        {
            return m_ProtocolDriver;
        }
        #endregion

        #region Programmer Control Functions
        /// <summary>
        /// The SystemReset() method.
        /// <value>Issues System Reset to the current programmer</value>
        /// </summary>
        public virtual bool SystemReset()
        {
            // Base programmers report that reset is unsupported by returning false.
            return false;
        }
        #endregion

        #region Error Handling
        /// <summary>
        /// The error code property.
        /// <value>The most recent error code.</value>
        /// </summary>
        public abstract int ErrorCode
        {
            get;
        }

        /// <summary>
        /// The get error() method.
        /// </summary>
        /// <returns>The most recent error code.</returns>
        public abstract int GetError();

        /// <summary>
        /// The get error string() method.
        /// </summary>
        /// <returns>The most recent error code as a string.</returns>
        public virtual String GetErrorString()
        {
            // Invariant culture keeps the text identical on every locale, for example 1234 rather
            // than a grouped form.
            return ErrorCode.ToString(CultureInfo.InvariantCulture);
        }

        #endregion

        #region Communication Status Reporting
        /// <summary>
        /// The GetCommunicationsStatistics() method.
        /// </summary>
        /// <param name="txBytes">The number of bytes transmitted.</param>
        /// <param name="rxBytes">The number of bytes received.</param>
        /// <param name="resetCounts">Reset the tracking counters.</param>
        public void GetCommunicationStatistics(out ulong txBytes, out ulong rxBytes, bool resetCounts)
        {
            // Counts are read before any reset so the caller receives the totals up to this call.
            txBytes = _bytesTransmitted;
            rxBytes = _bytesReceived;

            // Resetting lets the next call report only the traffic since this one.
            if (resetCounts == true)
            {
                _bytesTransmitted = 0;
                _bytesReceived = 0;
            }
        }
        #endregion

        #region Version/Capability Information
        /// <summary>
        /// Returns pretty string containing the serial number of the specific programmer.
        /// </summary>
        /// <value>A serial number from the specified programmer hardware.</value>
        public virtual string GetSerialNumber()
        {
            // Empty rather than null, so callers can display it without a null check.
            return String.Empty;
        }

        /// <summary>
        /// Returns pretty string containing the firmware version of the specific programmer.
        /// </summary>
        /// <value>A firmware version from the specified programmer hardware.</value>
        public virtual string GetFirmwareVersion()
        {
            return String.Empty;
        }

        /// <summary>
        /// Returns pretty string containing the hardware type or hardware version number
        /// of the specified programmer.
        /// </summary>
        /// <value>A hardware type or version from the specified programmer hardware.</value>
        public virtual string GetHardwareVersion()
        {
            return String.Empty;
        }
        /// <summary>
        /// Return all version information of the specified programmer (including hardware,
        /// firmware, and drivers.
        /// </summary>
        /// <value>A collection of programmer version information</value>
        public virtual Dictionary<string, Version> GetProgrammerVersionInfo()
        {
            // Each call builds a new dictionary, so callers may change it freely.
            Dictionary<string, Version> versions = new Dictionary<string, Version>();
            // All three entries share one Version instance; Version is immutable, so that causes
            // no coupling.
            Version defaultVersion = new Version(0, 0, 0);
            versions.Add("Application", defaultVersion);
            versions.Add("BootLoader", defaultVersion);
            versions.Add("Hardware", defaultVersion);
            return versions;
        }

        #endregion

        #region Instrument Control
        /// <summary>
        /// The PowerCycleInstrument() method.
        /// <value>Power cycles the specified channel</value>
        /// </summary>
        /// <param name="channel">The desired channel.</param>
        public virtual void PowerCycleInstrument(ulong channel)
        {
            // Unsupported by default; programmers that can power cycle must override this.
            throw new ProgrammerException("Functionality not supported by this programmer.");
        }

        /// <summary>
        /// Instructs the programmer to set the iHA-morso communications speed to the specified speed.
        /// </summary>
        /// <param name="commSpeed">
        /// Communication speed to be used with nfIR (i.e. programmer ihaMorso interface.
        /// </param>
        public virtual void SetCommunicationSpeed(ProgrammerCommunicationsSpeed commSpeed)
        {
            // Throws by default; only programmers that override it accept a speed change.
            throw new ProgrammerException("Functionality not supported by this programmer.");
        }

        /// <summary>
        /// Accessor function to retrieve the interface to programmer wireless commands.
        /// If the programmer doesn't support wireless, then <c>null</c> will be returned
        /// </summary>
        /// <returns>Interface to programmer wireless commands, else <c>null</c></returns>
        public virtual IWirelessProgrammer GetWirelessCommands()
        {
            // Null means no wireless support; callers must check before use.
            return null;
        }

        /// <summary>
        /// Accessor function to retrieve the interface to programmer wireless debug commands.
        /// If the programmer doesn't support wireless debug, then <c>null</c> will be returned
        /// </summary>
        /// <returns>Interface to programmer wireless debug commands, else <c>null</c></returns>
        public virtual IWirelessProgrammerDebug GetWirelessDebugCommands()
        {
            return null;
        }

        /// <summary>
        /// Gives back the login handle
        /// </summary>
        public virtual uint LoginHandle
        {
            get
            {
                // Getter throws rather than returning a sentinel, so reading it on an unsupported
                // programmer fails.
                throw new ProgrammerException("Functionality (i.e. LoginHandle) not supported by this programmer.");
            }
        }

        /// <summary>
        /// Resets the communication between the programmer and the AID
        /// (Only applies to HiPro, USB-Wireless, and Compact Flash 2)
        /// </summary>
        /// <param name="channel">Channel number</param>
        public virtual void ResetConnection(ulong channel) { }
        #endregion
    }
}
