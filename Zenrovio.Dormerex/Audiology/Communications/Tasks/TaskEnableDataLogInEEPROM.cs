/*
 * Turns data logging in the instrument's EEPROM on or off in two phases. PreProcessOnMainThread
 * asks the firmware definition support to set the state and captures the resulting write
 * transaction. ExecuteBodyOnCommThread later sends that captured transaction through the
 * programming service. Pre-processing must therefore run first, because the comm-thread step only
 * sends what was captured.
 */
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [Obfuscation(Exclude = true)]
    public class TaskEnableDataLogInEEPROM : CommunicationAgent.Task
    {
        private bool _dataLogOn;
        /// <summary>
        /// Filled by PreProcessOnMainThread and consumed by ExecuteBodyOnCommThread; it is null
        /// until pre-processing has run.
        /// </summary>
        private IInstrumentWriteTransaction _writeTransaction;

        public TaskEnableDataLogInEEPROM(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Zenrovio.Dormerex.Audiology.Side side, bool dataLogOn)
            : base(userCallback, stateObject, commAgent, side)
        {
            _dataLogOn = dataLogOn;
        }

        public override bool IsWriteTask
        {
            get
            {
                return false;
            }
        }

        public override bool AbortOnWriteFailure
        {
            get
            {
                return false;
            }
        }

        internal override void PreProcessOnMainThread(Instrument rightInstrument, Instrument leftInstrument)
        {
            base.PreProcessOnMainThread(rightInstrument, leftInstrument);
            Instrument instrument = (leftInstrument != null) ? leftInstrument : rightInstrument;

            // The firmware support takes a numeric state, so true becomes 1 and false becomes 0.
            double dataLogState = (_dataLogOn == true) ? 1 : 0;
            InstrumentContentTypes icTypes = instrument.FirmwareDefinitionSupport.EnableDataLogInEEPROM(dataLogState);
            // Only the content types returned by the firmware support go into the transaction, and
            // they are marked for both volatile and non-volatile memory.
            WriteTransactionInstructions writeTransInst = new WriteTransactionInstructions(Side, icTypes, InstrumentWriteOptions.VolatileAndNonVolatile);
            _writeTransaction = instrument.FirmwareDefinitionSupport.CaptureInstrumentWriteTransaction(instrument.HiaAudiologyInstrumentHandle, writeTransInst);
        }

        protected override void ExecuteBodyOnCommThread
            (IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            IAudiologyInstrumentHandle handle = (leftInstrumentHandle != null) ? leftInstrumentHandle : rightInstrumentHandle;
            // The left handle is preferred, and the right one is used only when the left is null.
            programmingService.WriteTransaction(handle, _writeTransaction);
        }

    }
}
