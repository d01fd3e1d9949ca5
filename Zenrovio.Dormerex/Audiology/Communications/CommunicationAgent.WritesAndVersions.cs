/*
 * Drives reads and writes against a hardware programmer and its attached instruments through one
 * Begin/End pattern. Each Begin method checks preconditions, builds a Task subclass for the
 * operation, and either queues it on the shared TaskExecutive or runs it inline, depending on
 * IsMultiThreaded. The matching End method casts the IAsyncResult back to that task type, waits
 * for it when multithreaded, rethrows any error the task recorded, and returns a result taken from
 * the task or from the per-side _instruments entry. Synchronous wrappers chain Begin and End with
 * no callback. Hybrid, firmware version, programmer serial number and programmer version info can
 * be served from caches, and write transactions are built through the side's firmware definition
 * support.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Communications.Tasks;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Instrument;
using HardwareProgrammer;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Executes the tasks for communications with a hardware programming device.
    /// </summary>
    public partial class CommunicationAgent : ICommunicationAgent, IDisposable
    {
        /// <summary>
        /// Raises the status event only when the status differs from the last one recorded, so
        /// reporting the same status twice yields a single event, and an error that arrives with an
        /// unchanged status is not reported. The stored status is updated before the event is
        /// raised, so handlers that read it see the new value.
        /// </summary>
        internal void SetProgrammerStatusIfNecessary(ProgrammerStatus status, Exception error)
        {
            if (this._lastProgrammerStatus != status)
            {
                this._lastProgrammerStatus = status;
                this.OnProgrammerStatusChanged(new ProgrammerStatusEventArgs(this._programmerHandle, status, error));
            }
        }

        /// <summary>
        /// Raises the discovery event every time it is called, with no change check; nodes and
        /// error go straight into the event arguments as given.
        /// </summary>
        protected void SetWirelessAidsDiscovered(WirelessAidDiscoveryInfo[] nodes, Exception error)
        {
            this.OnWirelessAidsDiscovered(new WirelessAidsDiscoveredEventArgs(nodes, error));
        }

        /// <summary>
        /// Checks if the hybrid IDs of the instruments are the same.
        /// </summary>
        /// <param name="instrumentHandle1">The first instrument to check.</param>
        /// <param name="instrumentHandle2">The second instrument to check.</param>
        /// <returns>True if the IDs match.</returns>
        protected internal bool HybridIdsMatch(IAudiologyInstrumentHandle instrumentHandle1, IAudiologyInstrumentHandle instrumentHandle2)
        {
            // Hands the comparison to the initialized programming service; unlike most members
            // here, it does not call TestPreconditions first.
            return this.GetInitializedProgrammingService().HybridIdsMatch(instrumentHandle1, instrumentHandle2);
        }

        /// <summary>
        /// Synchronous write: if the task fails, ProcessFailedTransaction receives the same
        /// transaction before the exception propagates to the caller.
        /// </summary>
        public void WriteTransaction(IInstrumentWriteTransaction writeTransaction)
        {
            // Precondition tests
            this.TestPreconditions();

            // Passing false selects the public overload that takes calledExternally, so the check
            // inside Begin runs with false; the check just above ran as TestPreconditions() with
            // no argument.
            IAsyncResult taskResult = this.BeginWriteTransaction(writeTransaction, null, null, false);

            try
            {
                // End waits when multithreaded and rethrows any exception the task recorded, which
                // is what lets the catch below see a failed write; in single-threaded mode the
                // task has already run inside Begin.
                this.EndWriteTransaction(taskResult);
            }
            catch (Exception e)
            {
                this.ProcessFailedTransaction(writeTransaction);
                throw e;
            }
        }

        /// <summary>
        /// Writes the active memory of one side. The transaction is captured from that side's
        /// firmware definition support before preconditions are tested, so a capture failure
        /// surfaces before TestPreconditions runs.
        /// </summary>
        public void WriteActiveMemoryTransaction(Side side, bool force)
        {
            // Build hardware options
            InstrumentWriteOptions options = InstrumentWriteOptions.Volatile;
            // Volatile is always set, and force adds ForceAll, so force=true sends
            // Volatile|ForceAll while force=false sends Volatile alone.
            if (force)
                options |= InstrumentWriteOptions.ForceAll;

            // Build transaction
            IInstrumentWriteTransaction writeActiveMemoryTransaction = this.CaptureInstrumentWriteTransaction(new WriteTransactionInstructions(
                side,
                InstrumentContentTypes.ActiveMemory,
                options));

            // Precondition tests
            this.TestPreconditions();

            // The captured transaction, which is null when the side has no firmware definition
            // support, goes to the task unchanged; false keeps the Consumer initiator and selects
            // the non-external precondition check.
            IAsyncResult taskResult = this.BeginWriteActiveMemoryTransaction(writeActiveMemoryTransaction, null, null, false);

            try
            {
                this.EndWriteActiveMemoryTransaction(taskResult);
            }
            catch (Exception e)
            {
                // The failure handler receives the transaction captured above, the same object the
                // task was given.
                this.ProcessFailedTransaction(writeActiveMemoryTransaction);
                throw e;
            }
        }

        /// <summary>
        /// Brand the instrument with the specified MDAs.
        /// </summary>
        /// <param name="side"></param>
        /// <param name="audiologyIdentityMda"></param>
        /// <param name="fittingMda"></param>
        /// <param name="MdasOnly">If true all branding steps that are not directly dependent on Mdas are to be skipped.
        ///                        For example, firmware updates, Aid hybrid ID writes, etc.</param>
        /// <param name="engineeringIdentityMda">If not null, the engineeringIdentityMda will also be branded.</param>
        /// <returns></returns>
        public IAudiologyInstrument Brand_Unsafe(Side side,
                IAudiologyIdentityMda audiologyIdentityMda,
                IFittingMda fittingMda,
                bool MdasOnly,
                IEngineeringIdentityMda engineeringIdentityMda)
        {
            // Preconditions
            this.TestPreconditions(true);

            // Take action
            IAsyncResult taskResult = this.BeginBrand(
                    side,
                    audiologyIdentityMda,
                    fittingMda,
                    MdasOnly,
                    engineeringIdentityMda,
                    null,
                    null);

            // Await result
            return EndBrand(taskResult);
        }

        /// <summary>
        /// Brands one side without an engineering identity MDA. The null in that slot and false for
        /// calledExternally route through the eight-argument BeginBrand, which supplies the
        /// Consumer initiator. The result is the side's AudiologyInstrument as read by EndBrand
        /// after the task finishes.
        /// </summary>
        public IAudiologyInstrument Brand(Side side, IAudiologyIdentityMda audiologyIdentityMda, IFittingMda fittingMda, bool MdasOnly)
        {
            //  Brand without the EngineeringIdentityMda
            //  Preconditions
            this.TestPreconditions();

            // Take action
            IAsyncResult taskResult = this.BeginBrand(
                    side,
                    audiologyIdentityMda,
                    fittingMda,
                    MdasOnly,
                    null,
                    null,
                    null,
                    false);
            // Await result
            return EndBrand(taskResult);
        }

        /// <summary>
        /// Follows the same path as the four-argument Brand but passes the engineering identity MDA
        /// on to TaskBrand. Brand_Unsafe differs in checking preconditions with true and going
        /// through the public BeginBrand, which passes calledExternally as true.
        /// </summary>
        public IAudiologyInstrument Brand(Side side, IAudiologyIdentityMda audiologyIdentityMda, IFittingMda fittingMda, bool MdasOnly, IEngineeringIdentityMda engineeringMDA)
        {
            // Brand with IEngineeringIdentityMda
            // Precondidtions
            this.TestPreconditions();

            // Take action
            IAsyncResult taskResult = this.BeginBrand(
                  side,
                  audiologyIdentityMda,
                  fittingMda,
                  MdasOnly,
                  engineeringMDA,
                  null,
                  null,
                  false);

            // Await results
            return EndBrand(taskResult);
        }

        /// <summary>
        /// Returns the hybrid cached in the side's instrument entry when it is non-empty. A null or
        /// empty cached value triggers a hardware read, so a side whose hybrid stays empty is read
        /// from the hardware on every call.
        /// </summary>
        public string ReadHybrid(Side side)
        {
            this.TestPreconditions();

            string hybrid = this._instruments[side].Hybrid;

            if (string.IsNullOrEmpty(hybrid))
            {
                IAsyncResult taskResult = this.BeginReadHybrid(side, null, null, InstrumentOperationInitiator.Consumer);
                // EndReadHybrid returns the cached field again, not a value from the task, so this
                // result depends on the task having stored the hybrid into _instruments for this
                // side.
                return this.EndReadHybrid(taskResult);
            }
            else
            {
                return hybrid;
            }
        }



        /// <summary>
        /// Every Begin method in this file has this shape: test preconditions, construct the task
        /// with the caller's callback and state, dispatch it, and return the task itself as the
        /// IAsyncResult that the matching End method casts back.
        /// </summary>
        protected IAsyncResult BeginReadHybrid(Side side, AsyncCallback userCallback, object stateObject, InstrumentOperationInitiator initiator)
        {
            // Preconditions
            this.TestPreconditions();

            Task task = new TaskReadInstrumentHybrid(userCallback, stateObject, this, side, initiator);

            // Dispatch task
            if (this.IsMultiThreaded)
            {
                // Multithreaded: the task is queued and Begin returns at once, so the caller must
                // pass the result to the End method to wait for completion and observe errors.
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                // Single-threaded: the task runs to completion on this thread before Begin
                // returns, which is why the End methods skip WaitOne in this mode.
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Accepts only a TaskReadInstrumentHybrid; any other IAsyncResult, including null, fails
        /// the cast and throws ArgumentException.
        /// </summary>
        public string EndReadHybrid(IAsyncResult ar)
        {
            // Preconditions
            this.TestPreconditions();

            // Verify command object
            TaskReadInstrumentHybrid task = ar as TaskReadInstrumentHybrid;

            if (task == null)
                throw new ArgumentException("Invalid IAsyncResult argument for TaskReadFirmwareVersionInfo");

            // Wait for the task to complete
            if (this.IsMultiThreaded)
                task.WaitOne();

            // Throw exception
            if (task.Exception != null)
                task.ThrowException();

            // The entry is looked up by the side recorded on the task, so it always matches the
            // side that was given to Begin.
            return this._instruments[task.Side].Hybrid;
        }

        /// <summary>
        /// Unlike ReadFirmwareVersion, this method has no cache lookup, so every call goes to the
        /// hardware.
        /// </summary>
        public Version ReadFirmwareDevelopmentVersion(Side side)
        {
            this.TestPreconditions();
            IAsyncResult taskResult = this.BeginReadFirmwareDevelopmentVersion(side, null, null, InstrumentOperationInitiator.Consumer);
            return this.EndReadFirmwareDevelopmentVersion(taskResult);
        }

        protected IAsyncResult BeginReadFirmwareDevelopmentVersion(Side side, AsyncCallback userCallback, object stateObject, InstrumentOperationInitiator initiator)
        {
            // Preconditions
            this.TestPreconditions();

            Task task = new TaskReadInstrumentFirmwareDevelopmentVersionInfo(userCallback, stateObject, this, side, initiator);

            // Dispatch task
            if (this.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Returns the version carried on the task object itself rather than any value held in
        /// _instruments.
        /// </summary>
        public Version EndReadFirmwareDevelopmentVersion(IAsyncResult ar)
        {
            // Preconditions
            this.TestPreconditions();

            // Verify command object
            TaskReadInstrumentFirmwareDevelopmentVersionInfo task = ar as TaskReadInstrumentFirmwareDevelopmentVersionInfo;

            if (task == null)
                throw new ArgumentException("Invalid IAsyncResult argument for TaskReadFirmwareDevelopmentVersionInfo");

            // Wait for the task to complete
            if (this.IsMultiThreaded)
                task.WaitOne();

            // Throw exception
            if (task.Exception != null)
                task.ThrowException();

            // SUCCESS - Return results
            return task.DevelopmentVersionInfo;
        }

        /// <summary>
        /// Checks the cache first: a null version, or one for which IsDefaultValue is true, counts
        /// as not yet read. A cached default value therefore leads to a hardware read, while any
        /// other cached value is returned without contacting the instrument.
        /// </summary>
        public Version ReadFirmwareVersion(Side side)
        {
            // Preconditions
            this.TestPreconditions();

            // Look in the cache for the firmware version
            Version versionInfo = this._instruments[side].FirmwareVersionInfo;

            if (versionInfo == null || versionInfo.IsDefaultValue())
            {
                // Read firmware version from hardware
                IAsyncResult taskResult =
                        this.BeginReadFirmwareVersion(side, null, null, InstrumentOperationInitiator.Consumer);
                return EndReadFirmwareVersion(taskResult);
            }
            else
            {
                return versionInfo;
            }
        }

        protected IAsyncResult BeginReadFirmwareVersion(Side side, AsyncCallback userCallback, object stateObject, InstrumentOperationInitiator initiator)
        {
            // Preconditions
            this.TestPreconditions();

            Task task = new TaskReadInstrumentFirmwareVersionInfo(userCallback, stateObject, this, side, initiator);

            // Dispatch task
            if (this.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Like EndReadHybrid, the result is read back from the side's instrument entry after the
        /// task completes, not from the task object.
        /// </summary>
        public Version EndReadFirmwareVersion(IAsyncResult ar)
        {
            // Preconditions
            this.TestPreconditions();

            // Verify command object
            TaskReadInstrumentFirmwareVersionInfo task = ar as TaskReadInstrumentFirmwareVersionInfo;
            if (task == null)
                throw new ArgumentException("Invalid IAsyncResult argument for TaskReadFirmwareVersionInfo");

            // Wait for the task to complete
            if (this.IsMultiThreaded)
                task.WaitOne();

            // Throw exception
            if (task.Exception != null)
                task.ThrowException();

            // Return results
            return this._instruments[task.Side].FirmwareVersionInfo;
        }

        /// <summary>
        /// Always reads from the programmer; the firmware version has no cache, unlike the serial
        /// number and version info reads.
        /// </summary>
        public string ReadProgrammerFirmwareVersion()
        {
            // Preconditions
            this.TestPreconditions();

            // Perform version read task
            IAsyncResult ar = this.BeginReadProgrammerFirmwareVersion(null, null, InstrumentOperationInitiator.Consumer);
            return this.EndReadProgrammerFirmwareVersion(ar);
        }

        /// <summary>
        /// Public entry point that fixes the initiator to Consumer before handing off to the
        /// protected overload.
        /// </summary>
        public IAsyncResult BeginReadProgrammerFirmwareVersion(AsyncCallback userCallback, object stateObject)
        {
            return this.BeginReadProgrammerFirmwareVersion(userCallback, stateObject, InstrumentOperationInitiator.Consumer);
        }

        protected IAsyncResult BeginReadProgrammerFirmwareVersion(AsyncCallback userCallback,
            object stateObject, InstrumentOperationInitiator initiator)
        {
            // Preconditions
            this.TestPreconditions();

            Task task = new TaskReadProgrammerFirmwareVersionInfo(userCallback, stateObject, this);

            if (this.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// The string comes from the task's ProgrammerFirmwareVersion method, called only after the
        /// task has finished without a recorded error.
        /// </summary>
        public string EndReadProgrammerFirmwareVersion(IAsyncResult ar)
        {
            // Preconditions
            this.TestPreconditions();

            // Verify command object
            TaskReadProgrammerFirmwareVersionInfo task = ar as TaskReadProgrammerFirmwareVersionInfo;
            if (task == null)
                throw new ArgumentException("Invalid IAsyncResult argument for TaskReadProgrammerFirmwareVersionInfo");

            // Wait for the task to complete
            if (this.IsMultiThreaded)
                task.WaitOne();

            // Throw exception
            if (task.Exception != null)
                task.ThrowException();

            // SUCCESS - Return results
            return task.ProgrammerFirmwareVersion();
        }

        /// <summary>
        /// Same shape as ReadProgrammerFirmwareVersion but reads the hardware version; there is no
        /// caching.
        /// </summary>
        public string ReadProgrammerHardwareVersion()
        {
            //  Verify state
            this.TestPreconditions();

            // Perform version read task
            IAsyncResult ar = this.BeginReadProgrammerHardwareVersion(null, null, InstrumentOperationInitiator.Consumer);
            return this.EndReadProgrammerHardwareVersion(ar);
        }

        public IAsyncResult BeginReadProgrammerHardwareVersion(AsyncCallback userCallback, object stateObject)
        {
            return this.BeginReadProgrammerHardwareVersion(userCallback, stateObject, InstrumentOperationInitiator.Consumer);
        }

        protected IAsyncResult BeginReadProgrammerHardwareVersion(AsyncCallback userCallback,
            object stateObject, InstrumentOperationInitiator initiator)
        {
            // Preconditions
            this.TestPreconditions();

            Task task = new TaskReadProgrammerHardwareVersionInfo(userCallback, stateObject, this);

            // Dispatch task
            if (this.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public string EndReadProgrammerHardwareVersion(IAsyncResult ar)
        {
            // Preconditions
            this.TestPreconditions();

            // Verify command object
            TaskReadProgrammerHardwareVersionInfo task = ar as TaskReadProgrammerHardwareVersionInfo;
            if (task == null)
                throw new ArgumentException("Invalid IAsyncResult argument for TaskReadProgrammerHardwarewareVersionInfo");

            // Wait for the task to complete
            if (this.IsMultiThreaded)
                task.WaitOne();

            // Throw exception
            if (task.Exception != null)
                task.ThrowException();

            // SUCCESS - Return results
            return task.ProgrammerHardwareVersion();
        }

        /// <summary>
        /// Serial numbers are cached per programmer handle. With useCache true, a hit returns the
        /// stored value and a miss reads the hardware and stores the result. With useCache false,
        /// the hardware is always read and the cache is neither consulted nor updated, so an older
        /// entry survives such a read.
        /// </summary>
        public string ReadProgrammerSerialNumber(bool useCache)
        {
            // Preconditions
            this.TestPreconditions();

            // Return the serial number from the cache
            if (useCache && this._programmerSerialNumberCache.ContainsKey(this._programmerHandle))
            {
                return this._programmerSerialNumberCache[this._programmerHandle];
            }

            // Perform data read task
            IAsyncResult ar = this.BeginReadProgrammerSerialNumber(null, null, InstrumentOperationInitiator.Consumer);
            // If the read fails, the exception propagates from EndReadProgrammerSerialNumber
            // before anything is cached.
            string serialnumber = this.EndReadProgrammerSerialNumber(ar);

            if (useCache)
            {
                this._programmerSerialNumberCache[this._programmerHandle] = serialnumber;
            }

            // Return results
            return serialnumber;
        }

        /// <summary>
        /// Defaults to useCache false, so this overload always contacts the programmer.
        /// </summary>
        public string ReadProgrammerSerialNumber()
        {
            return this.ReadProgrammerSerialNumber(false);
        }

        protected IAsyncResult BeginReadProgrammerSerialNumber(AsyncCallback userCallback,
            object stateObject, InstrumentOperationInitiator initiator)
        {
            // Preconditions
            this.TestPreconditions();

            Task task = new TaskReadProgrammerSerialNumberInfo(userCallback, stateObject, this);

            // Dispatch task
            if (this.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Same cast, wait and rethrow sequence as the other End methods; the serial number comes
        /// from the task object.
        /// </summary>
        public string EndReadProgrammerSerialNumber(IAsyncResult ar)
        {
            // Preconditions
            this.TestPreconditions();

            // Verify command object
            TaskReadProgrammerSerialNumberInfo task = ar as TaskReadProgrammerSerialNumberInfo;
            if (task == null)
                throw new ArgumentException("Invalid IAsyncResult argument for TaskReadProgrammerSerialNumberInfo");

            // Wait for the task to complete
            if (this.IsMultiThreaded)
                task.WaitOne();

            // Throw exception
            if (task.Exception != null)
                task.ThrowException();

            // SUCCESS - Return results
            return task.ProgrammerSerialNumber();
        }

        /// <summary>
        /// Uses the same caching rule as ReadProgrammerSerialNumber, keyed by the current
        /// programmer handle. A cache hit hands back the stored Dictionary instance itself, so
        /// changes a caller makes to it are seen by later cached reads.
        /// </summary>
        public Dictionary<string, Version> ReadProgrammerVersionInfo(bool useCache)
        {
            // Preconditions
            this.TestPreconditions();

            // Return Info from the cache
            if (useCache && this._programmerInfoCache.ContainsKey(this._programmerHandle))
            {
                return this._programmerInfoCache[this._programmerHandle];
            }

            // Perform data read task
            IAsyncResult ar = this.BeginReadProgrammerVersionInfo(null, null, InstrumentOperationInitiator.Consumer);
            Dictionary<string, Version> versions = this.EndReadProgrammerVersionInfo(ar);

            if (useCache)
            {
                this._programmerInfoCache[this._programmerHandle] = versions;
            }

            // Return results
            return versions;
        }

        /// <summary>
        /// Defaults to useCache false, so it always reads from the programmer and leaves the cache
        /// unchanged.
        /// </summary>
        public Dictionary<string, Version> ReadProgrammerVersionInfo()
        {
            return this.ReadProgrammerVersionInfo(false);
        }

        protected IAsyncResult BeginReadProgrammerVersionInfo(AsyncCallback userCallback,
            object stateObject, InstrumentOperationInitiator initiator)
        {
            // Preconditions
            this.TestPreconditions();

            Task task = new TaskReadProgrammerVersionInfo(userCallback, stateObject, this);

            // Dispatch task
            if (this.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public Dictionary<string, Version> EndReadProgrammerVersionInfo(IAsyncResult ar)
        {
            // Preconditions
            this.TestPreconditions();

            // Verify command object
            TaskReadProgrammerVersionInfo task = ar as TaskReadProgrammerVersionInfo;
            if (task == null)
                throw new ArgumentException("Invalid IAsyncResult argument for TaskReadProgrammerVersionInfo");

            // Wait for the task to complete
            if (this.IsMultiThreaded)
                task.WaitOne();

            // Throw exception
            if (task.Exception != null)
                task.ThrowException();

            // SUCCESS - Return results
            return task.ProgrammerVersionInfo();
        }

        /// <summary>
        /// Always reads from the hardware and passes calledExternally as false, whereas the public
        /// BeginBootloaderReadFirmwareVersion passes true.
        /// </summary>
        public Version ReadBootloaderFirmwareVersion(Side side)
        {
            // Preconditions
            this.TestPreconditions();

            // Read firmware version from hardware
            IAsyncResult taskResult =
                    this.BeginBootloaderReadFirmwareVersion(side, null, null, InstrumentOperationInitiator.Consumer, false);

            // Await result
            return this.EndReadBootloaderFirmwareVersion(taskResult);
        }

        public IAsyncResult BeginBootloaderReadFirmwareVersion(Side side, AsyncCallback userCallback, object stateObject, InstrumentOperationInitiator initiator)
        {
            return this.BeginBootloaderReadFirmwareVersion(side, userCallback, stateObject, initiator, true);
        }

        /// <summary>
        /// The calledExternally flag is forwarded to TestPreconditions, which is its only use here.
        /// </summary>
        protected IAsyncResult BeginBootloaderReadFirmwareVersion(Side side, AsyncCallback userCallback, object stateObject, InstrumentOperationInitiator initiator, bool calledExternally)
        {
            // Preconditions
            this.TestPreconditions(calledExternally);

            Task task = new TaskReadBootloaderFirmwareVersionInfo(userCallback, stateObject, this, side, initiator);

            // Dispatch task
            if (this.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Returns the version from the task itself; this method neither stores anything in nor
        /// reads from the instrument cache.
        /// </summary>
        public Version EndReadBootloaderFirmwareVersion(IAsyncResult ar)
        {
            // Preconditions
            this.TestPreconditions();

            // Verify command object
            TaskReadBootloaderFirmwareVersionInfo task = ar as TaskReadBootloaderFirmwareVersionInfo;

            if (task == null)
                throw new ArgumentException("Invalid IAsyncResult argument for TaskReadFirmwareVersionInfo");

            // Wait for the task to complete
            if (this.IsMultiThreaded)
                task.WaitOne();

            // Throw exception
            if (task.Exception != null)
                task.ThrowException();

            // Return results
            return task.VersionInfo;
        }

        /// <summary>
        /// Query handed to the programming service after the precondition check; no task is created
        /// or dispatched.
        /// </summary>
        public bool IsBootloaderProduction(FirmwareVersion firmwareVersion, Version bootLoader)
        {
            this.TestPreconditions();

            return this.GetInitializedProgrammingService().IsBootloaderProduction(firmwareVersion, bootLoader);
        }

        /// <summary>
        /// Same as IsBootloaderProduction, with the firmware config type passed through to the
        /// service unchanged.
        /// </summary>
        public bool IsBootloaderForFirmwareConfigType(FirmwareVersion firmware, Version bootLoader, FirmwareConfigType config)
        {
            this.TestPreconditions();

            return this.GetInitializedProgrammingService().IsBootloaderForFirmwareConfigType(firmware, bootLoader, config);
        }

        /// <summary>
        /// The public Begin overloads for the three write kinds default the initiator to Consumer
        /// and calledExternally to true, and all of them end at the five-argument protected
        /// methods.
        /// </summary>
        public IAsyncResult BeginWriteTransaction(IInstrumentWriteTransaction writeTransaction, AsyncCallback userCallback, object stateObject)
        {
            return this.BeginWriteTransaction(writeTransaction, userCallback, stateObject, InstrumentOperationInitiator.Consumer);
        }

        public IAsyncResult BeginWriteTransactionWithChecksum(IInstrumentWriteTransaction writeTransaction, AsyncCallback userCallback, object stateObject)
        {
            return this.BeginWriteTransactionWithChecksum(writeTransaction, userCallback, stateObject, InstrumentOperationInitiator.Consumer);
        }

        public IAsyncResult BeginSubjectiveSpaceWriteTransaction(IInstrumentWriteTransaction writeTransaction, AsyncCallback userCallback, object stateObject)
        {
            return this.BeginSubjectiveSpaceWriteTransaction(writeTransaction, userCallback, stateObject, InstrumentOperationInitiator.Consumer, true);
        }

        protected IAsyncResult BeginWriteTransaction(IInstrumentWriteTransaction writeTransaction, AsyncCallback userCallback, object stateObject, InstrumentOperationInitiator initiator)
        {
            return this.BeginWriteTransaction(writeTransaction, userCallback, stateObject, initiator, true);
        }

        protected IAsyncResult BeginWriteTransactionWithChecksum(IInstrumentWriteTransaction writeTransaction, AsyncCallback userCallback, object stateObject, InstrumentOperationInitiator initiator)
        {
            return this.BeginWriteTransactionWithChecksum(writeTransaction, userCallback, stateObject, initiator, true);
        }

        /// <summary>
        /// Public overload that lets the caller choose calledExternally while keeping the Consumer
        /// initiator; WriteTransaction uses it with false.
        /// </summary>
        public IAsyncResult BeginWriteTransaction(IInstrumentWriteTransaction writeTransaction, AsyncCallback userCallback, Object stateObject, bool calledExternally)
        {
            return this.BeginWriteTransaction(writeTransaction, userCallback, stateObject, InstrumentOperationInitiator.Consumer, calledExternally);
        }

        protected IAsyncResult BeginWriteTransaction(IInstrumentWriteTransaction writeTransaction, AsyncCallback userCallback, Object stateObject, InstrumentOperationInitiator initiator, bool calledExternally)
        {
            // Preconditions
            this.TestPreconditions(calledExternally);

            Task task = new TaskWriteTransaction(userCallback, stateObject, this, writeTransaction, initiator);
            // PreProcessOnMainThread runs on the calling thread before the task is queued, so its
            // work is finished before a worker can pick the task up. The other write tasks and the
            // GATT tasks do the same, while the read and brand tasks skip this step.
            task.PreProcessOnMainThread();

            // Dispatch task
            if (this.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Differs from BeginWriteTransaction only in the task type it builds.
        /// </summary>
        protected IAsyncResult BeginWriteTransactionWithChecksum(IInstrumentWriteTransaction writeTransaction, AsyncCallback userCallback, Object stateObject, InstrumentOperationInitiator initiator, bool calledExternally)
        {
            //Precondtions
            this.TestPreconditions(calledExternally);

            Task task = new TaskChecksumDependentWriteTransaction(userCallback, stateObject, this, writeTransaction, initiator);
            task.PreProcessOnMainThread();

            // Dispatch task
            if (this.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Differs only in building a TaskSubjectiveSpaceWriteTransaction; public callers reach it
        /// with the Consumer initiator and calledExternally true.
        /// </summary>
        protected IAsyncResult BeginSubjectiveSpaceWriteTransaction(IInstrumentWriteTransaction writeTransaction, AsyncCallback userCallback, Object stateObject, InstrumentOperationInitiator initiator, bool calledExternally)
        {
            // Precondtions
            this.TestPreconditions(calledExternally);

            Task task = new TaskSubjectiveSpaceWriteTransaction(userCallback, stateObject, this, writeTransaction, initiator);
            task.PreProcessOnMainThread();

            // Dispatch task
            if (this.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }


        /// <summary>
        /// Returns nothing, so success is signalled only by returning without an exception. The
        /// cast requires the TaskWriteTransaction type, so a result whose task is not of that type
        /// is rejected with ArgumentException.
        /// </summary>
        public void EndWriteTransaction(IAsyncResult ar)
        {
            // Preconditions
            this.TestPreconditions();

            // Verify command object
            TaskWriteTransaction task = ar as TaskWriteTransaction;

            if (task == null)
                throw new ArgumentException("Invalid IAsyncResult argument for TaskWriteTransaction");

            // Wait for the task to complete
            if (this.IsMultiThreaded)
                task.WaitOne();

            // Throw exception
            if (task.Exception != null)
                task.ThrowException();
        }

        /// <summary>
        /// This public overload adds the Consumer initiator, the next one adds calledExternally
        /// true, and both end at the five-argument method below.
        /// </summary>
        public IAsyncResult BeginWriteActiveMemoryTransaction(IInstrumentWriteTransaction writeTransaction, AsyncCallback userCallback, object stateObject)
        {
            return this.BeginWriteActiveMemoryTransaction(writeTransaction, userCallback, stateObject, InstrumentOperationInitiator.Consumer);
        }

        protected IAsyncResult BeginWriteActiveMemoryTransaction(IInstrumentWriteTransaction writeTransaction, AsyncCallback userCallback, object stateObject, InstrumentOperationInitiator initiator)
        {
            return this.BeginWriteActiveMemoryTransaction(writeTransaction, userCallback, stateObject, initiator, true);
        }

        /// <summary>
        /// Used by WriteActiveMemoryTransaction with false, keeping the Consumer initiator.
        /// </summary>
        protected IAsyncResult BeginWriteActiveMemoryTransaction(IInstrumentWriteTransaction writeTransaction, AsyncCallback userCallback, Object stateObject, bool calledExternally)
        {
            return this.BeginWriteActiveMemoryTransaction(writeTransaction, userCallback, stateObject, InstrumentOperationInitiator.Consumer, calledExternally);
        }

        protected IAsyncResult BeginWriteActiveMemoryTransaction(IInstrumentWriteTransaction writeTransaction, AsyncCallback userCallback, Object stateObject, InstrumentOperationInitiator initiator, bool calledExternally)
        {
            // Preconditions
            this.TestPreconditions(calledExternally);

            Task task = new TaskWriteActiveMemoryTransaction(userCallback, stateObject, this, writeTransaction, initiator);
            task.PreProcessOnMainThread();

            // Dispatch task
            if (this.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Mirrors EndWriteTransaction for active memory writes; a task of any other type is
        /// rejected with ArgumentException.
        /// </summary>
        public void EndWriteActiveMemoryTransaction(IAsyncResult ar)
        {
            // Preconditions
            this.TestPreconditions();

            // Verify command object
            TaskWriteActiveMemoryTransaction task = ar as TaskWriteActiveMemoryTransaction;

            if (task == null)
                throw new ArgumentException("Invalid IAsyncResult argument for TaskWriteActiveMemoryTransaction");

            // Wait for the task to complete
            if (this.IsMultiThreaded)
                task.WaitOne();

            // Throw exception
            if (task.Exception != null)
                task.ThrowException();
        }

        /// <summary>
        /// The public BeginBrand always uses the Consumer initiator and calledExternally true; the
        /// protected eight-argument overload lets the Brand methods pass false.
        /// </summary>
        public IAsyncResult BeginBrand(
                Side side,
                IAudiologyIdentityMda audiologyIdentityMda,
                IFittingMda fittingMda,
                bool MdasOnly,
                IEngineeringIdentityMda engineeringIdentityMda,
                AsyncCallback userCallback,
                Object stateObject)
        {
            return this.BeginBrand(side, audiologyIdentityMda, fittingMda, MdasOnly, engineeringIdentityMda, userCallback, stateObject, InstrumentOperationInitiator.Consumer, true);
        }

        protected IAsyncResult BeginBrand(
                    Side side,
                    IAudiologyIdentityMda audiologyIdentityMda,
                    IFittingMda fittingMda,
                    bool MdasOnly,
                    IEngineeringIdentityMda engineeringIdentityMda,
                    AsyncCallback userCallback,
                    object stateObject,
                    bool calledExternaly)
        {
            return this.BeginBrand(
                    side,
                    audiologyIdentityMda,
                    fittingMda,
                    MdasOnly,
                    engineeringIdentityMda,
                    userCallback,
                    stateObject,
                    InstrumentOperationInitiator.Consumer,
                    calledExternaly);
        }

        protected IAsyncResult BeginBrand(
                Side side,
                IAudiologyIdentityMda audiologyIdentityMda,
                IFittingMda fittingMda,
                bool MdasOnly,
                IEngineeringIdentityMda engineeringIdentityMda,
                AsyncCallback userCallback,
                object stateObject,
                InstrumentOperationInitiator initiator,
                bool calledExternally)
        {
            // Preconditions
            this.TestPreconditions(calledExternally);

            // All branding inputs, including MdasOnly and a possibly null engineering identity
            // MDA, are handed to TaskBrand as given; this method only decides where the task runs.
            Task task = new TaskBrand(
                    userCallback,
                    stateObject,
                    this,
                    side,
                    initiator,
                    audiologyIdentityMda,
                    fittingMda,
                    MdasOnly,
                    engineeringIdentityMda);

            // Dispatch task
            if (this.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Returns the AudiologyInstrument held in the instrument entry for the task's side once
        /// branding completes, so the result reflects what is stored there at that point.
        /// </summary>
        public IAudiologyInstrument EndBrand(IAsyncResult ar)
        {
            // Preconditions
            this.TestPreconditions();

            // Verify command object
            TaskBrand task = ar as TaskBrand;

            if (task == null)
                throw new ArgumentException("Invalid IAsyncResult argument for TaskBrand");

            // Wait for the task to complete
            if (this.IsMultiThreaded)
                task.WaitOne();

            // Throw exception
            if (task.Exception != null)
                task.ThrowException();

            return this._instruments[task.Side].AudiologyInstrument;
        }

        /// <summary>
        /// Synchronous volume update for one side: Begin with no callback, then End to wait and
        /// rethrow.
        /// </summary>
        public void GATTUpdateVolumeControlLevel(int level, Side side)
        {
            // Preconditions
            this.TestPreconditions();
            IAsyncResult taskResult = this.BeginGATTUpdateVolumeControlLevel(level, side, null, null);
            // Await result
            EndGATTUpdateVolumeControlLevel(taskResult);
        }

        public IAsyncResult BeginGATTUpdateVolumeControlLevel(int level, Side side, AsyncCallback userCallback, object stateObject)
        {
            return this.BeginGATTUpdateVolumeControlLevel(level, side, userCallback, stateObject, true);
        }

        protected IAsyncResult BeginGATTUpdateVolumeControlLevel(int level, Side side, AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            // Preconditions
            this.TestPreconditions(calledExternally);

            Task task = new TaskRefreshGATTVolumeControl(userCallback, stateObject, this, level, side);

            // Runs the task's main-thread preparation before dispatch, as the write tasks do.
            task.PreProcessOnMainThread();

            // Dispatch task
            if (this.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        /// <summary>
        /// Only a TaskRefreshGATTVolumeControl is accepted; on success nothing is returned.
        /// </summary>
        public void EndGATTUpdateVolumeControlLevel(IAsyncResult result)
        {
            // Preconditions
            this.TestPreconditions();

            // Verify command object
            TaskRefreshGATTVolumeControl task = result as TaskRefreshGATTVolumeControl;
            if (task == null)
                throw new ArgumentException("Invalid IAsyncResult argument for EndGATTUpdateVolumeControlLevel");

            // Wait for the task to complete
            if (this.IsMultiThreaded)
                task.WaitOne();

            // Throw exception
            if (task.Exception != null)
                task.ThrowException();
        }

        /// <summary>
        /// Synchronous wrapper that passes enable and memoryIndex for one side to the task; this
        /// method does not check the index range.
        /// </summary>
        public void GATTUpdateMemoryEnable(bool enable, int memoryIndex, Side side)
        {
            // Preconditions
            this.TestPreconditions();

            IAsyncResult taskResult = this.BeginGATTUpdateMemoryEnable(enable, memoryIndex, side, null, null);

            // Await result
            EndGATTUpdateMemoryEnable(taskResult);
        }

        public IAsyncResult BeginGATTUpdateMemoryEnable(bool enable, int memoryIndex, Side side, AsyncCallback userCallback, object stateObject)
        {
            return this.BeginGATTUpdateMemoryEnable(enable, memoryIndex, side, userCallback, stateObject, true);
        }

        protected IAsyncResult BeginGATTUpdateMemoryEnable(bool enable, int memoryIndex, Side side, AsyncCallback userCallback, object stateObject, bool calledExternally)
        {
            // Preconditions
            this.TestPreconditions(calledExternally);

            Task task = new TaskRefreshGATTMemoryEnable(userCallback, stateObject, this, enable, memoryIndex, side);

            task.PreProcessOnMainThread();

            // Dispatch task
            if (this.IsMultiThreaded)
            {
                TaskExecutive.Instance.AddTask(task);
            }
            else
            {
                task.Execute();
            }

            return task;
        }

        public void EndGATTUpdateMemoryEnable(IAsyncResult result)
        {
            // Preconditions
            this.TestPreconditions();

            // Verify command object
            TaskRefreshGATTMemoryEnable task = result as TaskRefreshGATTMemoryEnable;
            if (task == null)
                throw new ArgumentException("Invalid IAsyncResult argument for EndGATTUpdateMemoryEnable");

            // Wait for the task to complete
            if (this.IsMultiThreaded)
                task.WaitOne();

            // Throw exception
            if (task.Exception != null)
                task.ThrowException();
        }

        /// <summary>
        /// Builds a write transaction from the side's firmware definition support and audiology
        /// instrument handle. It returns null when that side has no firmware definition support,
        /// and WriteActiveMemoryTransaction passes that null on. No preconditions are tested here.
        /// </summary>
        public IInstrumentWriteTransaction CaptureInstrumentWriteTransaction(WriteTransactionInstructions transactionInstructions)
        {
            // Both _instruments lookups happen before the try, so a failure in them is not handled
            // by the catch below.
            IFirmwareDefinitionSupport fws = this._instruments[transactionInstructions.Side].FirmwareDefinitionSupport;
            IInstrumentWriteTransaction writeTransaction = null;
            IAudiologyInstrumentHandle aih = this._instruments[transactionInstructions.Side].HiaAudiologyInstrumentHandle;
            try
            {
                if (fws != null)
                {
                    writeTransaction = fws.CaptureInstrumentWriteTransaction(aih, transactionInstructions);
                }
            }
            catch (InvalidOperationException e)
            {
                // An InvalidOperationException from the capture is rethrown to the caller; other
                // exceptions propagate without passing through this handler.
                throw e;
            }

            return writeTransaction;
        }


    }
}
