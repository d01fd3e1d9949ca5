/*
 * Starts or stops real-time measurement for an instrument and keeps the programming service's
 * model-changed handlers in step with that state. The main-thread pre-process checks for an
 * audiology instrument and, when stopping, unhooks the handlers; the comm-thread body calls start
 * or stop under the programming service lock; the main-thread post-process hooks the handlers on
 * after a start. The left instrument is used when present, otherwise the right.
 */
using System;

namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    [System.Reflection.Obfuscation(Exclude=true)]
    public class TaskRealtimeStartStop : CommunicationAgent.Task
    {
        
        /// <summary>
        /// Chooses start or stop both for the operation passed to the base and for each of the
        /// three phases.
        /// </summary>
        bool _turnOn;
        Framework.RealTimeDataFlags _realTimeDataFlags;

        public TaskRealtimeStartStop(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, bool turnOn, Framework.RealTimeDataFlags realTimeDataFlags, InstrumentOperationInitiator initiator)
            : base(userCallback, stateObject, commAgent, initiator, side, turnOn ? InstrumentOperation.RealTimeDataStart : InstrumentOperation.RealTimeDataStop)
        {
            _turnOn = turnOn;
            _realTimeDataFlags = realTimeDataFlags;
            // High priority so that starting or stopping real-time data can go ahead of queued
            // work.
            Priority = TaskPriority.High;
        }

        /// <summary>
        /// Returns true, so this task is flagged for wireless statistics gathering.
        /// </summary>
        public override bool ShouldGatherWirelessStatistics
        {
            get { return true; }
        }

        public override bool IsWriteTask
        {
            get { return false; }
        }

        public override bool AbortOnWriteFailure
        {
            get { return false; }
        }

        internal override void PreProcessOnMainThread(Instrument rightInstrument,
                                                      Instrument leftInstrument)
        {
            base.PreProcessOnMainThread(rightInstrument, leftInstrument);
            // Left wins when both are given, so a task for both sides checks only the left
            // instrument here.
            var instrument = leftInstrument ?? rightInstrument;
            // Throws before any handler is touched when neither side has an audiology instrument.
            if (instrument == null || instrument.AudiologyInstrument == null)
                throw new InstrumentHandleNullException(_side, "IAudiologyInstrument handle is NULL");

            // Handlers are removed before stopping, so no model change reaches real-time data
            // while it is shutting down.
            if (_turnOn == false)
            {
                // Each side's handler is removed only if that side's instrument was passed.
                if (leftInstrument != null)
                    leftInstrument.AudiologyInstrument.Model.ModelChanged -= CommunicationAgent.GetCurrentProgrammingService().RealTimeData_leftModelChanged;
                if (rightInstrument != null)
                    rightInstrument.AudiologyInstrument.Model.ModelChanged -= CommunicationAgent.GetCurrentProgrammingService().RealTimeData_rightModelChanged;
            }
        }

        protected override void ExecuteBodyOnCommThread(IProgrammingService programmingService, IAudiologyInstrumentHandle rightInstrumentHandle, IAudiologyInstrumentHandle leftInstrumentHandle)
        {
            // The same left-first choice as in pre-processing picks one handle; the side passed
            // with it comes from the task.
            var instrumentHandle = leftInstrumentHandle ?? rightInstrumentHandle;
            // The lock keeps other tasks off the programmer for the length of the start or stop
            // call.
            using (programmingService.CreateLock())
            {		
                if (_turnOn == true)
                {
                    programmingService.StartRealtimeMeasurement(instrumentHandle, Side);
                }
                else
                {
                    programmingService.StopRealtimeMeasurement(instrumentHandle, Side);
                }
            }
        }

        internal override void PostProcessOnMainThread(Instrument rightInstrument,
                                                       Instrument leftInstrument)
        {
            base.PostProcessOnMainThread(rightInstrument, leftInstrument);
            // Handlers are added only after the start succeeds on the comm thread, and are paired
            // with the removal in pre-processing.
            if (_turnOn == true)
            {
                // Each side gets its own handler, left and right, matching the pair removed when
                // stopping.
                if (leftInstrument != null)
                    leftInstrument.AudiologyInstrument.Model.ModelChanged += CommunicationAgent.GetCurrentProgrammingService().RealTimeData_leftModelChanged;
                if (rightInstrument != null)
                    rightInstrument.AudiologyInstrument.Model.ModelChanged += CommunicationAgent.GetCurrentProgrammingService().RealTimeData_rightModelChanged;
            }
        }
    }
}
