/*
 * Assigns a wireless aid, given as a hexadecimal address string, to one side through the
 * programming service. The address is first parsed and checked by a rule chosen from the connected
 * programmer's type. The DFP type rejects one fixed default address, Ezairo500_LE_CSR requires a
 * value inside a fixed inclusive range, and any other type throws. An invalid address is logged
 * and raised as InitiateWirelessConnectionAddressException, so AssignAidToASide is then not
 * called.
 */
using System;
using System.Globalization;
using Zenrovio.Framework.Logging;
using Zenrovio.Dormerex.HardwareProgrammer;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public class TaskInitiateWirelessConnection : CommunicationAgent.Task
    {
        /// <summary>
        /// Parsed as hex digits without a "0x" prefix, which NumberStyles.HexNumber does not
        /// accept. The string is passed unchanged to AssignAidToASide.
        /// </summary>
        private readonly string _wirelessAddress;

        private const int DefaultStarcomAddress = 0x33dead;
        /// <summary>
        /// These are inclusive bounds for Ezairo500_LE_CSR. For example, "9C9C1D000010" parses into
        /// the range and passes, while "9C9C1E000000" is above the maximum and fails.
        /// </summary>
        private const Int64 MinimumBluetoothMacAddress = 0x9c9c1d000001;  //172,194,315,370,497
        private const Int64 MaximumBluetoothMacAddress = 0x9c9c1dffffff;  //172,194,332,147,711
        public TaskInitiateWirelessConnection(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, string wirelessAddress)
            : base(userCallback, stateObject, commAgent, InstrumentOperationInitiator.Consumer, side, InstrumentOperation.InitiateWirelessConnection)
        {
            _wirelessAddress = wirelessAddress;
        }

        public override bool IsWriteTask
        {
            get { return false; }
        }

        public override bool AbortOnWriteFailure
        {
            get { return false; }
        }

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService,
                                                        IAudiologyInstrumentHandle rightInstrumentHandle,
                                                        IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // Validation runs first, so an unhandled programmer type or a bad address throws
            // before any assignment is attempted.
            ValidateWirelessAddress(programmingService.Programmer.Handle.ProgrammerType);
            programmingService.AssignAidToASide(Side, _wirelessAddress);
        }
        private void ValidateWirelessAddress(Zenrovio.Dormerex.HardwareProgrammer.ProgrammerType programmerType)
        {
            // A null, empty or non-hex string, or one longer than 16 hex digits, throws from
            // ulong.Parse (ArgumentNullException, FormatException or OverflowException) instead of
            // the address exception below.
            ulong address = ulong.Parse(_wirelessAddress, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            bool isValid = true;

            switch(programmerType)
            {
                case Zenrovio.Dormerex.HardwareProgrammer.ProgrammerType.DFP:
                    // For DFP, every value except the single default address passes, zero
                    // included.
                    if(address == DefaultStarcomAddress)
                    isValid = false;
                    break;
                case Zenrovio.Dormerex.HardwareProgrammer.ProgrammerType.Ezairo500_LE_CSR:
                    if(address < MinimumBluetoothMacAddress || address > MaximumBluetoothMacAddress)
                        isValid = false;
                    break;
                default:
                    // An unlisted programmer type fails here even when the address is well-formed.
                    throw new Exception(string.Format(CultureInfo.InvariantCulture, "Cannot validate the wireless aid's address because the programmer type {0} is unhandled.", (object)programmerType));
            }
            
            if (!isValid)
            {
                // The offending string is logged at info level before the exception is thrown.
                BasicLogManager.GetLogger(GetType()).Info("TaskInitiateWirelessConnection has encountered an invalid address: " + _wirelessAddress);
                throw new InitiateWirelessConnectionAddressException(_side, "Could not connect to the aid because of an invalid wireless node address.");
            }
        }
    }
}
