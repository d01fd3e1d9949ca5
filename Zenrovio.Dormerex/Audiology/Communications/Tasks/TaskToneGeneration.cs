using System;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// A public class to generate a tone
    /// </summary>
    [System.Reflection.ObfuscationAttribute(Exclude = true)]
    public class TaskToneGeneration : CommunicationAgent.Task
    {
        /// <summary>
        /// Internal constructor.
        /// </summary>
        /// <param name="userCallback">the user's call back method</param>
        /// <param name="stateObject">user's state object</param>
        /// <param name="commAgent">reference to the communication agent</param>
        /// <param name="side">Left, right or both</param>
        /// <param name="turnOn">true turns the tone generator ON; false turns it OFF</param>
        /// <param name="frequency">Frequency of the tone</param>
        /// <param name="level">volume of the tone</param>
        public TaskToneGeneration(AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, bool turnOn, int frequency, double level) :
            base(userCallback, stateObject, commAgent, side)
        {
            // High priority lets a tone request run ahead of queued routine jobs.
            this.Priority = TaskPriority.High;
            _turnOn = turnOn;
            _frequency = frequency;
            _level = level;
        }

        #region CommunicationAgent.Task method overrides

        /// <summary>
        /// Read topn,off only
        /// </summary>
        public override bool IsWriteTask
        {
            get
            {
                return false;
            }

        }

        /// <summary>
        /// This task, in and of itself, has no downstream negative consequences
        /// </summary>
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
            // When both sides are present the left instrument is used; the right one is used only
            // when the left is null.
            Instrument instrument = (leftInstrument == null ? rightInstrument : leftInstrument);

            // Only turning the tone on needs the frequency and level written. They go into the
            // algorithm control area in volatile memory, so power-off does not keep them.
            if (_turnOn)
            {
                instrument.FirmwareDefinitionSupport.SetFrequencyAndLevel(_frequency, _level);

                WriteTransactionInstructions writeTransactionInstructions = new WriteTransactionInstructions(this.Side, InstrumentContentTypes.AlgorithmControlArea_A, InstrumentWriteOptions.Volatile);
                _writeTransaction = instrument.FirmwareDefinitionSupport.CaptureInstrumentWriteTransaction(instrument.HiaAudiologyInstrumentHandle, writeTransactionInstructions);
            }
        }

        /// <summary>
        /// Method to execute the main body. This method is executed on a non-ui thread.
        /// </summary>
        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            IAudiologyInstrumentHandle audiologyInstrumentHandle = (leftInstrumentHandle == null ? rightInstrumentHandle : leftInstrumentHandle);

            // The write is skipped when no transaction was captured or no handle is available.
            // GenerateTone is still called in both cases, which is the only step that turns the
            // tone off.
            if (_turnOn && _writeTransaction != null && audiologyInstrumentHandle != null)
            {
                programmingService.WriteTransaction(audiologyInstrumentHandle, _writeTransaction);
            }

            programmingService.GenerateTone(audiologyInstrumentHandle, _turnOn, null);
        }
        #endregion

        #region private members

        private bool _turnOn;           // Whether to turn tone generator on or off
        private int _frequency;   // tone frequency
        private double _level;         // tone volume

        private IInstrumentWriteTransaction _writeTransaction;


        #endregion

    }
}
