/*
 * Turns data logging in the instrument's RAM on or off. On the main thread it sets the state in
 * the firmware definition support and captures a write transaction of the global parameters. On
 * the comm thread it passes both the flag and that transaction to the programming service's
 * EnableDataLogInRAM.
 */
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [Obfuscation(Exclude = true)]
    public class TaskEnableDataLogInRAM : CommunicationAgent.Task
    {
        private bool _dataLogOn;
        private IInstrumentWriteTransaction _writeTransaction;

        public TaskEnableDataLogInRAM(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, bool dataLogOn)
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
            // Instruments whose configured firmware is None skip preparation entirely. In that
            // case _writeTransaction stays null and the comm-thread call receives null.
            if (instrument.AudiologyInstrument.Definition.AudiologyInstrumentConfig.Firmware != Definition.Firmware.None)
            {
                double dataLogState = (_dataLogOn == true) ? 1 : 0;
                // The return value is not used; the transaction below always covers
                // GlobalParameters instead.
                instrument.FirmwareDefinitionSupport.EnableDataLogInRAM(dataLogState);
                // Unlike the EEPROM variant, this write is marked Volatile only.
                WriteTransactionInstructions writeTransInst = new WriteTransactionInstructions(Side, InstrumentContentTypes.GlobalParameters, InstrumentWriteOptions.Volatile);
                _writeTransaction = instrument.FirmwareDefinitionSupport.CaptureInstrumentWriteTransaction(instrument.HiaAudiologyInstrumentHandle, writeTransInst);
            }
        }

        protected override void ExecuteBodyOnCommThread
            (IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            IAudiologyInstrumentHandle handle = (leftInstrumentHandle != null) ? leftInstrumentHandle : rightInstrumentHandle;
            // The left handle is preferred, and the right one is used only when the left is null.
            programmingService.EnableDataLogInRAM(_dataLogOn, handle, _writeTransaction);
        }
    }
}
