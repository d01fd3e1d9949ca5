using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Communications.Tasks;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Firmware.Data;
using Zenrovio.Dormerex.Engineering.Firmware.Memory.Interfaces;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.Communications
{
   /// <summary>
   ///   Public interface for acquiring instruments, reading and writing from instruments
   /// </summary>
   public partial class CommunicationAgent : ICommunicationAgent, IDisposable
   {
      #region Properties

      /// <summary>
      /// This marks the end of an asynchronous operation that closes the current programming service.
      /// </summary>
      /// <param name="asyncResult">Pass this object in from BeginCloseProgrammingService</param>
      /// <returns>A new programming service object if the old one was closed successfully</returns>
      public IProgrammingService EndCloseProgrammingService(IAsyncResult asyncResult)
      {
         // Preconditions are checked here only in multi-threaded mode; a single-threaded agent
         // skips the check when ending a close.
         if (IsMultiThreaded)
         {
            TestServicePreconditions();
         }

         // Only the task object returned by the matching Begin call is accepted; any other
         // IAsyncResult, including null, is rejected.
         var tc = asyncResult as TaskCloseProgrammingService;
         if (tc == null)
         {
            throw new ArgumentException("Invalid IAsyncResult argument for EndCloseProgrammingService");
         }

         // In single-threaded mode the task has already run to completion inside the Begin call,
         // so there is nothing to wait for.
         if (IsMultiThreaded)
         {
            // Wait for completion
            tc.WaitOne();
         }

         // Process exception if any
         if (tc.Exception != null)
         {
            // The task's stored exception is rethrown on the caller's thread. The result callback
            // and the new service below are then never reached.
            tc.ThrowException();
         }

         // Process result callback if needed
         tc.PostProcessOnMainThread();

         // Return new programming service
         return tc.NewProgrammingService;
      }

      /// <summary>
      /// This is a no-op method that is used by the logging system.  The logging system needs an end marker when
      /// watching for the completion of a task, and this serves that purpose.
      /// </summary>
      private void NoOperationCompletionMarker()
      {
         // This is a synchronous wrapper. It blocks until the queued marker task has passed
         // through the task executive.
         TestServicePreconditions();

         // No callback or state is needed because the result is consumed at once by the matching
         // End call.
         var ar = BeginNoOperationCompletionMarker(null, null);
         EndNoOperationCompletionMarker(ar);
      }

      /// <summary>
      ///   This is a no-op method that is used by the logging system.  The logging system needs an end marker when
      ///   watching for the completion of a task, and this serves that purpose.
      /// </summary>
      /// <param name="userCallback">Callback method</param>
      /// <param name="stateObject">State Object </param>
      /// <returns>Iasync result</returns>
      public IAsyncResult BeginNoOperationCompletionMarker(AsyncCallback userCallback, Object stateObject)
      {
         // The marker is always queued, even on a single-threaded agent. Its position in the queue
         // is what makes it an end marker for the tasks queued before it.
         TestPreconditions();

         // The marker does no work of its own. It completes only when the executive reaches it.
         TaskNoOperationCompletionMarker tc = new TaskNoOperationCompletionMarker(userCallback, stateObject, this);
         TaskExecutive.Instance.AddTask(tc);

         // Return this task object
         return tc;
      }

      /// <summary>
      /// This marks the end of an asynchronous no-operation completion marker.
      /// </summary>
      /// <param name="asyncResult">A TaskNoOperationCompletionMarker object that was returned from BeginNoOperationCompletionMarker</param>
      public void EndNoOperationCompletionMarker(IAsyncResult asyncResult)
      {
         // The same preconditions apply at both ends of the pair.
         TestPreconditions();

         // Any IAsyncResult that did not come from BeginNoOperationCompletionMarker is rejected
         // here.
         TaskNoOperationCompletionMarker tc = asyncResult as TaskNoOperationCompletionMarker;
         if (tc == null)
         {
            // A null argument also lands here, because the "as" cast yields null.
            throw new ArgumentException("Invalid IAsyncResult argument");
         }

         // Tasks only run on their own threads, so wait for completion
         tc.WaitOne();

         // Process exception if any
         if (tc.Exception != null)
         {
            // Failures raised while the marker ran surface here rather than in the executive.
            tc.ThrowException();
         }
      }

      /// <summary>
      /// Determines if the given memory block exists (or can be constructed from existing data) in the
      /// driver memory image for the given side OR if the given Side has not been detected and ID'd yet.
      /// </summary>
      public bool IsBlockStateKnown(Side side, IMemoryBlockData memBlock)
      {
         // The side must already have an instrument entry; this method does no detect-state check
         // of its own.
         var definitionSupport = _instruments[side].FirmwareDefinitionSupport;
         var handle = _instruments[side].HiaAudiologyInstrumentHandle;
         return definitionSupport.IsBlockStateKnown(handle, memBlock);
      }

      /// <summary>
      /// Reports whether the given transaction is writing to the indicator memory block.
      /// </summary>
      public static bool IsIndicatorWriteTransaction(IInstrumentWriteTransaction writeTransaction)
      {
         // The null-conditional chain makes this return false, with no exception, for a null
         // transaction, a null memory part, or a memory part that is not a
         // MemoryDataWriteTransaction.
         var memTransaction = writeTransaction?.MemoryWriteTransaction as MemoryDataWriteTransaction;

         // CreateOrFind may create the block entry in the transaction's collection if it is not
         // already present.
         var indicatorBlock =
            memTransaction?.MemoryBlockCollection?.CreateOrFind(MemoryTypeID.SPI_BLOCK_ID_DRIVER_TO_HEADER_ID);

         // The result is true only when the block exists and the live blocks report it as
         // modified; a null LiveMemoryBlocks counts as not modified.
         return (indicatorBlock != null) &&
                (memTransaction?.LiveMemoryBlocks?.IsDataModified(indicatorBlock) == true);
      }

      /// <summary>
      /// Creates a read transaction.
      /// </summary>
      public IInstrumentReadTransaction CreateReadTransaction(ReadTransactionInstructions readInstructions)
      {
         // Get services
         var definitionSupport = _instruments[readInstructions.Side].FirmwareDefinitionSupport;
         // The handle comes from identification. The read is built against whatever instrument is
         // currently identified on that side.
         var handle = _instruments[readInstructions.Side].HiaAudiologyInstrumentHandle;

         // This only builds the transaction. Nothing is sent to the instrument until one of the
         // BeginReadTransaction overloads runs it.
         return definitionSupport.CreateReadTransaction(handle, readInstructions);
      }

      /// <summary>
      /// This method sequences the read of one or more memory blocks.  It is the primary interface for reading block data
      /// from the instrument.   The read instructions argument is important as it identifies the communication
      /// channel for the read and additionally whether a hardware reset or program lockout sequences are to be performed
      /// in conjunction with the read.
      /// </summary>
      /// <param name="readInstructions">An object specifying the sequencing and extent of the read transaction.</param>
      /// <param name="userCallback">This argument should specify the callback function is to be used at the completion
      /// of the read transaction.  Pass null if there is no callback.</param>
      /// <param name="stateObject">This argument is passed directly through to the callback function at the
      /// completion of the read transaction.  Pass null if there is no callback or if the callback does not require any
      /// state information.</param>
      /// <returns>An IAsyncResult object.  This return value passes back to the caller information about the status
      /// of the read transaction operation, and is passed to the EndPerformTransaction~transaction method at completion.</returns>
      public IAsyncResult BeginReadTransaction(ReadTransactionInstructions readInstructions, AsyncCallback userCallback,
         Object stateObject)
      {
         // Create a read transaction and call common begin
         IInstrumentReadTransaction readTransaction = CreateReadTransaction(readInstructions);
         // This overload passes no calledExternally flag, so it takes the public, externally
         // called path.
         return BeginReadTransaction(readTransaction, userCallback, stateObject);
      }


      /// <summary>
      ///   This method "sequences" the read of one or more memory blocks.  It is the primary interface for reading block data
      ///   from the instrument. The read instructions argument is important as it identifies the communication
      ///   channel for the read and additionally whether a hardware reset or program lockout sequences are to be performed
      ///   in conjunction with the read.
      /// </summary>
      /// <param name="readTransaction">An object specifying the sequencing and extent of the read transaction.</param>
      /// <param name="userCallback">This argument should contain the callback function is to be used at the completion
      ///   of the read transaction.  Pass null if there is no callback.</param>
      /// <param name="stateObject">This argument is passed directly through to the callback function at the
      ///   completion of the read transaction.  Pass null if there is no callback or if the
      ///   callback does not require any state information.</param>
      /// <returns>An IAsyncResult object.  This return value passes back to the caller information about the status
      ///   of the read transaction operation, and is passed to the EndReadTransaction method at completion.</returns>
      public
         IAsyncResult BeginReadTransaction(
         IInstrumentReadTransaction readTransaction,
         AsyncCallback userCallback,
         Object stateObject)
      {
         // Public callers are always treated as the Consumer initiator and as external callers.
         return BeginReadTransaction(
            readTransaction,
            userCallback,
            stateObject,
            InstrumentOperationInitiator.Consumer,
            true);
      }

      /// <summary>
      ///   This method "sequences" the read of one or more memory blocks.  It is the primary interface for reading block data
      ///   from the instrument. The read instructions argument is important as it identifies the communication
      ///   channel for the read and additionally whether a hardware reset or program lockout sequences are to be performed
      ///   in conjunction with the read.
      /// </summary>
      /// <param name="readTransaction">An object specifying the sequencing and extent of the read transaction.</param>
      /// <param name="userCallback">This argument should contain the callback function is to be used at the completion
      ///   of the read transaction.  Pass null if there is no callback.</param>
      /// <param name="stateObject">This argument is passed directly through to the callback function at the
      ///   completion of the read transaction.  Pass null if there is no callback or if the
      ///   callback does not require any state information.</param>
      /// <param name="calledExternally">A Bool indicating whether or not the read is called externally</param>
      /// <returns>An IAsyncResult object.  This return value passes back to the caller information about the status
      ///   of the read transaction operation, and is passed to the EndReadTransaction method at completion.</returns>
      protected IAsyncResult BeginReadTransaction(
         IInstrumentReadTransaction readTransaction,
         AsyncCallback userCallback,
         Object stateObject,
         Boolean calledExternally)
      {
         // Internal callers keep the Consumer initiator but may relax the external-call
         // precondition by passing false.
         return BeginReadTransaction(
            readTransaction,
            userCallback,
            stateObject,
            InstrumentOperationInitiator.Consumer,
            calledExternally);
      }

      /// <summary>
      ///   This method "sequences" the read of one or more memory blocks.  It is the primary interface for reading block data
      ///   from the instrument. The read instructions argument is important as it identifies the communication
      ///   channel for the read and additionally whether a hardware reset or program lockout sequences are to be performed
      ///   in conjunction with the read.
      /// </summary>
      /// <param name="readTransaction">An object specifying the sequencing and extent of the read transaction.</param>
      /// <param name="userCallback">This argument should contain the callback function is to be used at the completion
      ///   of the read transaction.  Pass null if there is no callback.</param>
      /// <param name="stateObject">This argument is passed directly through to the callback function at the
      ///   completion of the read transaction.  Pass null if there is no callback or if the
      ///   callback does not require any state information.</param>
      /// <param name="initiator">The type of process that is performing the transaction.</param>
      /// <param name="calledExternally">True if the read is called from outside the communcation.</param>
      /// <returns>An IAsyncResult object.  This return value passes back to the caller information about the status
      ///   of the read transaction operation, and is passed to the EndReadTransaction method at completion.</returns>
      protected IAsyncResult BeginReadTransaction(
         IInstrumentReadTransaction readTransaction,
         AsyncCallback userCallback,
         Object stateObject,
         InstrumentOperationInitiator initiator,
         Boolean calledExternally)
      {
         // The calledExternally flag decides which preconditions apply. Internal callers pass
         // false after they have already run their own check.
         TestPreconditions(calledExternally);

         // If not a single-threaded CommAgent then schedule the task in its own thread.
         var tc = new TaskReadTransaction(userCallback, stateObject, this, readTransaction, initiator);
         // Pre-processing always runs on the calling thread, before the task is either queued or
         // run inline. Moving it into Execute would move it off the main thread in multi-threaded
         // mode.
         tc.PreProcessOnMainThread();
         // Single-threaded agents run the task inline, so it has finished by the time this method
         // returns.
         if (IsMultiThreaded)
            TaskExecutive.Instance.AddTask(tc);
         else
            tc.Execute();

         // Return this task object
         return tc;
      }

      /// <summary>
      /// This marks the end of an asynchronous read transaction operation.
      /// </summary>
      /// <param name="asyncResult">A TaskReadTransaction object that was returned from BeginReadTransaction</param>
      /// <returns>The ReadTransaction instance passed in to BeginReadTransaction</returns>
      public IInstrumentReadTransaction EndReadTransaction(IAsyncResult asyncResult)
      {
         // The End call may come from a different call site than Begin, so preconditions are
         // tested again here.
         TestPreconditions();

         // Only a TaskReadTransaction is accepted here; a task from another Begin method is
         // rejected.
         var tc = asyncResult as TaskReadTransaction;
         if (tc == null)
            throw new ArgumentException("Invalid IAsyncResult argument for TaskReadTransaction");

         // Waiting is needed only when the task was queued. An inline task has already finished.
         if (IsMultiThreaded)
            tc.WaitOne();

         // Process exception if any
         if (tc.Exception != null)
            tc.ThrowException();

         // The returned transaction holds the data that was read, but nothing has been applied to
         // the database yet. Callers must call ApplyReadTransaction for that.
         return tc.ReadTransaction;
      }

      /// <summary>
      /// Performs a synchronous read transaction.  Do not call this method if you consider using it to be
      /// a performance problem.  It is exactly equivalent to CreateReadTransaction followed
      /// by a BeginReadTransaction call.
      /// </summary>
      public IInstrumentReadTransaction ReadTransaction(ReadTransactionInstructions readInstructions)
      {
         // Preconditions are tested once here. The inner Begin call then passes false so it does
         // not repeat the external-call check.
         TestPreconditions();

         // This blocks the caller until the read finishes, including in multi-threaded mode.
         IAsyncResult ar = BeginReadTransaction(CreateReadTransaction(readInstructions), null, null, false);
         // A failure during the read is rethrown from this call.
         return EndReadTransaction(ar);
      }

      /// <summary>
      /// This method copies the result of a memory block read into the communication agent's database.
      /// </summary>
      public void ApplyReadTransaction(IInstrumentReadTransaction readTransaction)
      {
         // Get the instrument, definition support, instrument handle.
         var inst = _instruments[readTransaction.Instructions.Side];

         // This always synchronizes adjustments. Use the two-argument overload to skip that step.
         inst.FirmwareDefinitionSupport.ApplyReadTransaction(
            inst.HiaAudiologyInstrumentHandle,
            inst.AudiologyInstrument,
            readTransaction,
            true);
      }

      /// <summary>
      /// Applies the read transaction to the database
      /// </summary>
      /// <param name="readTransaction">Read transaction</param>
      /// <param name="SyncAdjustments">True if the blocks are to be synchronized, false if not.</param>
      public void ApplyReadTransaction(IInstrumentReadTransaction readTransaction, Boolean SyncAdjustments)
      {
         // Get the instrument, definition support, instrument handle.
         var inst = _instruments[readTransaction.Instructions.Side];

         // Passing false lets the caller run SyncAdjustmentsSeparateFromApplyReadTransaction later
         // on its own.
         inst.FirmwareDefinitionSupport.ApplyReadTransaction(
            inst.HiaAudiologyInstrumentHandle,
            inst.AudiologyInstrument,
            readTransaction,
            SyncAdjustments);
      }

      /// <summary>
      /// This synchronizes adjustments only for the content types named in the transaction's
      /// instructions. It does nothing when no programming service can be obtained or the side has
      /// no instrument entry.
      /// </summary>
      public void SyncAdjustmentsSeparateFromApplyReadTransaction(IInstrumentReadTransaction readTransaction)
      {
         // This call may create and open the programming service as a side effect.
         var pgmService = GetInitializedProgrammingService();
         if (pgmService != null)
         {
            // The side is taken from the transaction's instructions, not supplied separately, so
            // it always matches the side that was read.
            var inst = _instruments[readTransaction.Instructions.Side];
            // A missing instrument entry skips the sync silently rather than throwing.
            if (inst != null)
            {
               // Only the instrument model is passed in, not the hardware handle, so no device
               // access is requested here.
               inst.FirmwareDefinitionSupport.SyncAdjustmentsSeparateFromApplyReadTransaction(inst.AudiologyInstrument,  readTransaction.Instructions.ContentTypes);
            }
         }
      }

      /// <summary>
      /// This returns false both when the checksum fails and when no programming service is
      /// available, so callers cannot tell the two apart.
      /// </summary>
      public bool VerifyChecksum(Side side, InstrumentContentTypes instrumentContentTypes)
      {
         // Getting the service may create and open it as a side effect.
         var pgmService = GetInitializedProgrammingService();
         // The null-coalescing operator turns a missing service into false.
         return pgmService?.VerifyChecksum(_instruments[side].HiaAudiologyInstrumentHandle, _instruments[side].AudiologyInstrument, instrumentContentTypes) ?? false;
      }

      /// <summary>
      /// Creates the audiology definition and places it in the instruments array
      /// </summary>
      public virtual IAudiologyInstrument CreateInstrument(Side side)
      {
         // false skips the external-call part of the preconditions for this step.
         TestPreconditions(false);

         // The side must have been detected and identified first. Without an identity there is
         // nothing to build the definition from.
         var inst = _instruments[side];
         if (inst.AudiologyIdentity == null)
            throw new CommunicationsException(side, "CommAgent Sequence Error:  Must do Detect and Identify before Read");

         // The definition support builds the instrument from the identity that was read off the
         // wire.
         var audiologyInstrument =
            inst.FirmwareDefinitionSupport.CreateInstrument(inst.HiaAudiologyInstrumentHandle, inst.AudiologyIdentity);

         // The new instrument replaces any instrument previously held for this side.
         inst.AudiologyInstrument = audiologyInstrument;
         // The stored identity is replaced by the one the new instrument carries, so the two stay
         // consistent for later compatibility checks.
         inst.AudiologyIdentity = audiologyInstrument.IdentityMDA;
         return audiologyInstrument;
      }

      /// <summary>
      /// Attaches the instrument and checks compatability. If not compatible throws an exception.
      /// </summary>
      public void AttachInstrument(Side side, IAudiologyInstrument instrument)
      {
         // Identity and instrument are stored before any check below. If a check throws, they stay
         // set to the rejected instrument.
         _instruments[side].AudiologyIdentity = instrument.IdentityMDA;
         _instruments[side].AudiologyInstrument = instrument;

         // A missing handle means the side was never identified. The identity can only be null
         // here if the instrument carries none.
         if (_instruments[side].HiaAudiologyInstrumentHandle == null || _instruments[side].AudiologyIdentity == null)
         {
            throw new AudiologyException("You must call Identify before calling AttachInstrument");
         }

         // This compares the supplied instrument with the one identified on the wire, using the
         // programming service.
         if (!IsInstrumentCompatible(side, instrument, _instruments[side].HiaAudiologyInstrumentHandle, _instruments[side].AudiologyIdentity))
         {
            // Attaching stops here. The programming service is never told about the instrument and
            // the event is not raised.
            throw new AudiologyException("Instrument attached is not the same as instrument on the wire. See the log for more details");
         }

         // Update connection status  
         GetCurrentInstrumentConnectionStatus(side);

         // Getting the service may create and open it as a side effect.
         var pgmService = GetInitializedProgrammingService();
         // The programming service must learn about the instrument before the firmware
         // configuration is read, which uses the same handle.
         pgmService.AttachInstrument(instrument, _instruments[side].HiaAudiologyInstrumentHandle);

         // An existing firmware configuration is kept. Only a missing one is fetched from the
         // instrument.
         if (_instruments[side].FirmwareConfig == null)
         {
            // This fetch happens once per side until ClearCurrentInstrumentState resets the
            // configuration to null.
            _instruments[side].FirmwareConfig = pgmService.GetFirmwareConfiguration(_instruments[side].HiaAudiologyInstrumentHandle);
         }

         // Listeners are notified only after the attach has fully succeeded.
         OnInstrumentAttached(side, instrument);
      }

      /// <summary>
      /// Clears the current instrument state (rarely called, could be for test purposes, detect fail, etc)
      /// </summary>
      public void ClearCurrentInstrumentState(Side side)
      {
         // The hardware handle and the connection status are not reset here; only the data derived
         // from reading is cleared.
         _instruments[side].AudiologyIdentity = null;
         _instruments[side].AudiologyInstrument = null;
         _instruments[side].FirmwareConfig = null;
         // After this, all read progress for the side reports nothing read.
         _instruments[side].BlocksRead = InstrumentContentTypes.None;
         // Both completion flags are reset together so they cannot disagree.
         _instruments[side].IsInstrumentCompletelyRead = false;
         // A later read must start again from the identify step before CreateInstrument or
         // AttachInstrument will succeed.
         _instruments[side].IsReadComplete = false;
      }

      /// <summary>
      /// Determines whether the hex file platform (CIC, BTE, RIC, etc.) is compatible.
      /// </summary>
      public bool IsPlatformCompatbile(IAudiologyInstrument instrumentToTest, Side side)
      {
         // The check only requires a handle from identification; this method does not look at the
         // stored identity.
         if (_instruments[side].HiaAudiologyInstrumentHandle == null)
         {
            // The message names AttachInstrument even though it is thrown from
            // IsPlatformCompatbile.
            throw new AudiologyException("You must call Identify before calling AttachInstrument");
         }

         // call the programming service isPlatformCompatible method.
         return _programmingService.IsPlatformCompatbile(
            _instruments[side].HiaAudiologyInstrumentHandle,
            instrumentToTest);
      }

      /// <summary>
      /// Determines if the aid the tech is swapping has the same bluetooth capabilities as the one that was read
      /// </summary>
      /// <param name="side">Either Left or Right</param>
      /// <param name="instrument">The instrument that was currently read</param>
      /// <param name="audiologyInstrumentHandle">The instrument that was just identified on the wire</param>
      /// <param name="audiologyIdentityMda">the MDA that has the value for bluetooth.</param>
      /// <returns>Is the instrument compatible</returns>
      private bool IsInstrumentCompatible(
         Side side,
         IAudiologyInstrument instrument,
         IAudiologyInstrumentHandle audiologyInstrumentHandle,
         IAudiologyIdentityMda audiologyIdentityMda)
      {
         // The decision is left entirely to the programming service. This call may create and open
         // that service.
         return GetInitializedProgrammingService().IsInstrumentCompatible(
            side,
            instrument,
            audiologyInstrumentHandle,
            audiologyIdentityMda);
      }

      /// <summary>
      ///   Method that gets called by the UI program when it what to know if the aids that are attached to the laptop
      ///   supports ExtendedPMInvalidDataCheck or StorageLocationList
      /// </summary>
      /// <param name="side">Which aid are interested in.</param>
      /// <param name="supportedFeature">the specific feature.</param>
      /// <returns>True if the aid supports the feature.</returns>
      public bool AidSupportsFWDefinitionFeature(
         Side side,
         FirmwareDefinitionSupportedFeatures supportedFeature)
      {
         // set the default return value to false
         bool supportsFeature = false;

         // This call may create and open the programming service.
         var pgmService = GetInitializedProgrammingService();
         // With no service the feature is reported as unsupported rather than throwing.
         if (pgmService != null)
         {
            // A side that was never identified passes a null handle through to the service.
            supportsFeature = pgmService.AidSupportsFWDefinitionFeature(
               _instruments[side].HiaAudiologyInstrumentHandle,
               supportedFeature);
         }

         // false means either that the feature is unsupported or that no service is available.
         return supportsFeature;
      }

      /// <summary>
      ///   Calls into the programming service to apply the emergency corrections for the instrument on the given side.
      /// </summary>
      /// <param name="side">Whatever side is currently plugged into the chirp.</param>
      public void ApplyFastOCLTimeConstantCorrection(Side side)
      {
         // This call may create and open the programming service.
         var pgmService = GetInitializedProgrammingService();
         if (pgmService != null)
         {
               // This calls ApplyEmergencyCorrections on the side's handle. It does nothing when
               // no service is available.
               pgmService.ApplyEmergencyCorrections(_instruments[side].HiaAudiologyInstrumentHandle);
         }
      }

      /// <summary>
      ///   Gets the passed in sound cal paramaters from the given instrument, if possible. Pass in -1 or null to
      ///   for the return values to indicate they could not be read.
      /// </summary>
      /// <param name="side">Whatever side that the user is attached too</param>
      /// <param name="powerTimeConstantParameterValue">Pass in the value of the power time constant parameter</param>
      /// <param name="powerLimitParameterValue">Pass in the value of the power limit parameter</param>
      public void GetSoundCalibrationInputLevelTimeConstants(Side side, out double powerTimeConstantParameterValue, out double powerLimitParameterValue)
      {
         // Initialize out values to -1 to indicate they were not able to be read in case of failure
         powerTimeConstantParameterValue = -1;
         // Both outputs stay at -1 whenever the instrument or the service is missing, so callers
         // must treat -1 as "not read".
         powerLimitParameterValue = -1;

         // if we are not connected, bail out
         var instrument = _instruments[side].AudiologyInstrument;

         // The service is fetched even when the instrument is null, so it may still be created and
         // opened as a side effect.
         var pgmService = GetInitializedProgrammingService();
         if (instrument != null && pgmService != null)
         {
               // The service writes both out values directly, replacing the -1 defaults.
               pgmService.GetSoundCalibrationInputLevelTimeConstants(
                  instrument,
                  out powerTimeConstantParameterValue,
                  out powerLimitParameterValue);
         }
      }

      /// <summary>
      ///   Sends the passed in parameters to the programmer to be restored and validated.
      /// </summary>
      /// <param name="side">Whatever side that the user is attached too</param>
      /// <param name="powerTimeConstantParameterValue">Pass in the value of the power time constant parameter</param>
      /// <param name="powerLimitParameterValue">Pass in the value of the power limit parameter</param>
      public void RestoreSoundCalibrationInputLevelTimeConstants(Side side, double powerTimeConstantParameterValue, double powerLimitParameterValue)
      {
         // if we are not connected, bail out
         var instrument = _instruments[side].AudiologyInstrument;

         // The service is fetched even when the instrument is null, so it may still be created and
         // opened as a side effect.
         var pgmService = GetInitializedProgrammingService();
         // The restore is skipped silently when the side has no instrument or no service.
         if (instrument != null && pgmService != null)
         {
               // The values are normally the ones returned earlier by
               // GetSoundCalibrationInputLevelTimeConstants.
               pgmService.RestoreSoundCalibrationInputLevelTimeConstants(instrument, powerTimeConstantParameterValue, powerLimitParameterValue);
         }
      }

      /// <summary>
      ///   Sends the passed in parameters to the programmer to be set and validated.
      /// </summary>
      /// <param name="side">Whatever side that the user is attached too</param>
      /// <param name="timeConstants">Pass in the values to set the time constants</param>
      public void SetSoundCalibrationInputLevelTimeConstants(Side side, SoundCalibrationInputLevelTimeConstants timeConstants)
      {
         // if we are not connected, bail out
         var instrument = _instruments[side].AudiologyInstrument;

         // The service is fetched even when the instrument is null, so it may still be created and
         // opened as a side effect.
         var pgmService = GetInitializedProgrammingService();
         // The set is skipped silently when the side has no instrument or no service.
         if (instrument != null && pgmService != null)
         {
               // Any validation is left to the programming service.
               pgmService.SetSoundCalibrationInputLevelTimeConstants(instrument, timeConstants);
         }
      }

      /// <summary>
      ///   Gets the passed in subjective space paramaters of the given instrument and returns a list of
      ///   values.
      /// </summary>
      /// <param name="side">Whatever side that the user is attached too</param>
      /// <param name="memoryIndex">Pass in the memory index to set the time constants on</param>
      public List<object> SetSubjectiveSpaceTimeConstants(Side side, int memoryIndex)
      {
         // A side with no instrument makes this method return null.
         var instrument = _instruments[side].AudiologyInstrument;

         // The service is fetched even when the instrument is null, so it may still be created and
         // opened as a side effect.
         var pgmService = GetInitializedProgrammingService();
         // Both the instrument and the service are required before the service is called.
         if (instrument != null && pgmService != null)
         {
               // The returned list is the value RestoreSubjectiveSpaceTimeConstants expects back
               // later.
               return pgmService.SetSubjectiveSpaceTimeConstants(memoryIndex, instrument);
         }

         // null means nothing was set. Callers must not pass this null on as values to restore.
         return null;
      }

      /// <summary>
      ///   Sends the passed in parameters to the programmer to be restored and validated.
      /// </summary>
      /// <param name="side">Whatever side that the user is attached too</param>
      /// <param name="timeConstantsToRestore">Values to restore the subjective space time constants too, this should be
      /// the values that were returned by SetSubjectiveSpaceTimeConstants</param>
      public void RestoreSubjectiveSpaceTimeConstants(Side side, List<object> timeConstantsToRestore)
      {
         // if we are not connected, bail out
         var instrument = _instruments[side].AudiologyInstrument;

         // The service is fetched even when the instrument is null, so it may still be created and
         // opened as a side effect.
         var pgmService = GetInitializedProgrammingService();
         // The restore is skipped silently when the side has no instrument or no service.
         if (instrument != null && pgmService != null)
         {
               // The list is passed through as it was received, without any checks.
               pgmService.RestoreSubjectiveSpaceTimeConstants(instrument, timeConstantsToRestore);
         }
      }

      /// <summary>
      /// This returns null for a side that has not been created or attached, or that was cleared.
      /// </summary>
      public IAudiologyInstrument GetAudiologyInstrument(Side side)
      {
         // This returns the stored reference itself, not a copy.
         return _instruments[side].AudiologyInstrument;
      }
      #region Firmware (Single Mode) Overrides

      /// <summary>
      /// This method initiates an asynchronous firmware download transaction.  The download 
      /// transaction is performed on its own thread.
      /// </summary>
      /// <param name="side">Determines the side and hence the communication channel
      /// for the firmware download</param>
      /// <param name="firmwareInfo">The firmware data to be downloaded.</param>
      /// <param name="config">The instrument configuration into which the firmware is to be downloaded.</param>
      /// <param name="userCallback">This argument should specify the callback function is to be used at the completion
      /// of the firmware download transaction.  Pass null if there is no callback.</param> 
      /// <param name="stateObject">This argument is passed directly through to the callback function at the
      /// completion of the write transaction.  Pass null if there is no callback or if the callback does not 
      /// require any state information.</param>
      /// <returns>An IAsyncResult object.  This return value passes back to the caller information about the status
      /// of the write transaction operation, and is passed to the EndDownloadFirmwareTransaction method at completion.</returns>
      public IAsyncResult BeginDownloadFirmwareTransaction(
         Side side,
         FirmwareInfo firmwareInfo,
         FirmwareConfigType config,
         AsyncCallback userCallback,
         Object stateObject)
      {
         // Public callers are treated as the Consumer initiator and as external callers.
         return BeginDownloadFirmwareTransaction(
            side,
            firmwareInfo,
            config,
            userCallback,
            stateObject,
            InstrumentOperationInitiator.Consumer,
            true);
      }

      /// <summary>
      /// This method initiates an asynchronous firmware download transaction.  The download 
      /// transaction is performed on its own thread.
      /// </summary>
      /// <param name="side">Determines the side and hence the communication channel
      /// for the firmware download</param>
      /// <param name="config">The instrument configuration into which the firmware is to be downloaded.</param>
      /// <param name="userCallback">This argument should specify the callback function is to be used at the completion
      ///   of the firmware download transaction.  Pass null if there is no callback.</param>
      /// <param name="stateObject">This argument is passed directly through to the callback function at the
      ///   completion of the write transaction.  Pass null if there is no callback or if the callback does not
      ///   require any state information.</param>
      /// <param name="calledExternally">This bool is used to validate whether this method was called from an outside source. </param>
      /// <returns>An IAsyncResult object.  This return value passes back to the caller information about the status
      ///   of the write transaction operation, and is passed to the EndDownloadFirmwareTransaction method at completion.</returns>
      protected IAsyncResult BeginDownloadFirmwareTransaction(
         Side side,
         FirmwareInfo firmwareInfo,
         FirmwareConfigType config,
         AsyncCallback userCallback,
         Object stateObject,
         Boolean calledExternally)
      {
         // Internal callers can pass false to skip the external-call part of the preconditions.
         return BeginDownloadFirmwareTransaction(
            side,
            firmwareInfo, 
            config,
            userCallback,
            stateObject,
            InstrumentOperationInitiator.Consumer,
            calledExternally);
      }

      /// <summary>
      ///   This method initiates an asynchronous firmware download transaction.  The download
      ///   transaction is performed on its own thread.
      /// </summary>
      /// <param name="side">
      ///   Determines the side and hence the communication channel
      ///   for the firmware download
      /// </param>
      /// <param name="config">The instrument configuration into which the firmware is to be downloaded.</param>
      /// <param name="userCallback">
      ///   This argument should specify the callback function is to be used at the completion
      ///   of the firmware download transaction.  Pass null if there is no callback.
      /// </param>
      /// <param name="stateObject">
      ///   This argument is passed directly through to the callback function at the
      ///   completion of the write transaction.  Pass null if there is no callback or if the callback does not
      ///   require any state information.
      /// </param>
      /// <param name="initiator">The type of process that is performing the transaction.</param>
      /// <param name="calledExternally">This bool is used to validate whether this method was called from an outside source. </param>
      /// <returns>
      ///   An IAsyncResult object.  This return value passes back to the caller information about the status
      ///   of the write transaction operation, and is passed to the EndDownloadFirmwareTransaction method at completion.
      /// </returns>
      protected IAsyncResult BeginDownloadFirmwareTransaction(
         Side side,
         FirmwareInfo firmwareInfo, 
         FirmwareConfigType config,
         AsyncCallback userCallback,
         Object stateObject,
         InstrumentOperationInitiator initiator,
         Boolean calledExternally)
      {
         // The calledExternally flag decides which preconditions apply.
         TestPreconditions(calledExternally);

         // Unlike reads, this task gets no main-thread pre-processing before it is queued or run.
         var tc = new TaskDownloadFirmwareTransaction(userCallback, stateObject, this, side, firmwareInfo, config, initiator);

         // Single-threaded agents block here for the whole download.
         if (IsMultiThreaded)
            TaskExecutive.Instance.AddTask(tc);
         else
            tc.Execute();

         // Return this task object
         return tc;
      }

      /// <summary>
      /// This method initiates an asynchronous firmware download transaction.  The download 
      /// transaction is performed on its own thread.
      /// </summary>
      /// <param name="side">Determines the side and hence the communication channel
      /// for the download.</param>
      /// <param name="firmwareInfo">Firmware Info Object.</param>
      /// <param name="firmwareImageType">Identifier that identifies which MDA block to use when sending down firmware.</param> 
      /// <param name="firmwareConfigType">enum specifying which firmware configuration(left, right or stereo) to assume for this firmware download</param> 
      /// <param name="userCallback">This argument should specify the callback function is to be used at the completion
      /// of the firmware download transaction.  Pass null if there is no callback.</param> 
      /// <param name="stateObject">This argument is passed directly through to the callback function at the
      /// completion of the write transaction.  Pass null if there is no callback or if the callback does not 
      /// require any state information.</param>
      /// <returns>An IAsyncResult object.  This return value passes back to the caller information about the status
      /// of the write transaction operation, and is passed to the EndDownloadFirmwareTransaction method at completion.</returns>
      public IAsyncResult BeginDownloadFirmwareTransaction(
         Side side,
         FirmwareInfo firmwareInfo,
         FirmwareBlockImageType firmwareImageType,
         FirmwareConfigType firmwareConfigType,
         AsyncCallback userCallback,
         Object stateObject)
      {
         // Public callers are treated as the Consumer initiator and as external callers.
         return BeginDownloadFirmwareTransaction(
            side,
            firmwareInfo,
            firmwareImageType,
            firmwareConfigType,
            userCallback,
            stateObject,
            InstrumentOperationInitiator.Consumer,
            true);
      }

      /// <summary>
      ///   This method initiates an asynchronous firmware download transaction.  The download
      ///   transaction is performed on its own thread.
      /// </summary>
      /// <param name="side">
      ///   Determines the side and hence the communication channel
      ///   for the download.
      /// </param>
      /// <param name="firmwareInfo">Firmware Info Object.</param>
      /// <param name="firmwareImageType">Identifier that identifies which MDA block to use when sending down firmware.</param>
      /// <param name="firmwareConfigType">enum specifying which firmware configuration(left, right or stereo) to assume for this firmware download</param>
      /// <param name="userCallback">
      ///   This argument should specify the callback function is to be used at the completion
      ///   of the firmware download transaction.  Pass null if there is no callback.
      /// </param>
      /// <param name="stateObject">
      ///   This argument is passed directly through to the callback function at the
      ///   completion of the write transaction.  Pass null if there is no callback or if the callback does not
      ///   require any state information.
      /// </param>
      /// <param name="calledExternally">This bool is used to validate whether this method was called from an outside source.</param>
      /// <returns>
      ///   An IAsyncResult object.  This return value passes back to the caller information about the status
      ///   of the write transaction operation, and is passed to the EndDownloadFirmwareTransaction method at completion.
      /// </returns>
      protected IAsyncResult BeginDownloadFirmwareTransaction(
         Side side,
         FirmwareInfo firmwareInfo,
         FirmwareBlockImageType firmwareImageType,
         FirmwareConfigType firmwareConfigType,
         AsyncCallback userCallback,
         Object stateObject,
         Boolean calledExternally)
      {
         // Internal callers can pass false to skip the external-call part of the preconditions.
         return BeginDownloadFirmwareTransaction(
            side,
            firmwareInfo,
            firmwareImageType,
            firmwareConfigType,
            userCallback,
            stateObject,
            InstrumentOperationInitiator.Consumer,
            calledExternally);
      }

      /// <summary>
      ///   This method initiates an asynchronous firmware download transaction.  The download
      ///   transaction is performed on its own thread.
      /// </summary>
      /// <param name="side">
      ///   Determines the side and hence the communication channel
      ///   for the firmware download
      /// </param>
      /// <param name="firmwareInfo">Firmware Info Object.</param>
      /// <param name="firmwareImageType">Identifier that identifies which MDA block to use when sending down firmware.</param>
      /// <param name="firmwareConfigType">enum specifying which firmware configuration(left, right or stereo) to assume for this firmware download</param>
      /// <param name="userCallback">
      ///   This argument should specify the callback function is to be used at the completion
      ///   of the firmware download transaction.  Pass null if there is no callback.
      /// </param>
      /// <param name="stateObject">
      ///   This argument is passed directly through to the callback function at the
      ///   completion of the write transaction.  Pass null if there is no callback or if the callback does not
      ///   require any state information.
      /// </param>
      /// <param name="initiator">The type of process that is performing the transaction.</param>
      /// <param name="calledExternally">This bool is used to validate whether this method was called from an outside source.</param>
      /// <returns>
      ///   An IAsyncResult object.  This return value passes back to the caller information about the status
      ///   of the write transaction operation, and is passed to the EndDownloadFirmwareTransaction method at completion.
      /// </returns>
      protected IAsyncResult BeginDownloadFirmwareTransaction(
         Side side,
         FirmwareInfo firmwareInfo,
         FirmwareBlockImageType firmwareImageType,
         FirmwareConfigType firmwareConfigType,
         AsyncCallback userCallback,
         Object stateObject,
         InstrumentOperationInitiator initiator,
         Boolean calledExternally)
      {
         // The calledExternally flag decides which preconditions apply.
         TestPreconditions(calledExternally);

         // This task type differs from the one built by the config-only overload. Which End method
         // accepts it depends on the task class hierarchy.
         var tc = new TaskDownloadFirmwareByImageAndConfigTransaction(userCallback, stateObject, this, side, firmwareInfo, firmwareImageType, firmwareConfigType, initiator);

         // Single-threaded agents block here for the whole download.
         if (IsMultiThreaded)
            TaskExecutive.Instance.AddTask(tc);
         else
            tc.Execute();

         // Return this task object
         return tc;
      }

      /// <summary>
      /// This method marks the synchronous end of an an asynchronous firmware download transaction.
      /// </summary>
      /// <param name="ar">An IAsyncResult object.  This object is returned from a call to the
      /// BeginDownloadFirmwareTransaction method, which is the asynchronous method that starts the firmware download.</param>
      public void EndDownloadFirmwareTransaction(IAsyncResult ar)
      {
         // Preconditions are tested again because End may be called from a different place than
         // Begin.
         TestPreconditions();

         // Only a TaskDownloadFirmwareTransaction, or a type derived from it, passes this cast.
         var tc = ar as TaskDownloadFirmwareTransaction;
         if (tc == null)
            throw new ArgumentException("Invalid IAsyncResult argument for TaskDownloadFirmwareTransaction");

         // An inline task has already finished, so waiting is needed only when the task was
         // queued.
         if (IsMultiThreaded)
            // Tasks only run on their own threads, so wait for completion
            tc.WaitOne();

         // Process exception if any
         if (tc.Exception != null)
            tc.ThrowException();
      }

      /// <summary>
      /// This method initiates an asynchronous firmware download transaction.  The download 
      /// transaction is performed on its own thread.
      /// </summary>
      /// <param name="side">Determines the side and hence the communication channel
      /// for the firmware download</param>
      /// <param name="firmwareInfo">FirmwareInfo.</param>
      /// <param name="config">The instrument configuration into which the firmware is to be downloaded.</param>
      /// <param name="userCallback">This argument should specify the callback function is to be used at the completion
      /// of the firmware download transaction.  Pass null if there is no callback.</param> 
      /// <param name="stateObject">This argument is passed directly through to the callback function at the
      /// completion of the write transaction.  Pass null if there is no callback or if the callback does not 
      /// require any state information.</param>
      /// <returns>An IAsyncResult object.  This return value passes back to the caller information about the status
      /// of the write transaction operation, and is passed to the EndDownloadFirmwareTransaction method at completion.</returns>
      public IAsyncResult BeginDownloadFirmwareAndHybridLabImageTransaction(
         Side side,
         FirmwareInfo firmwareInfo,
         FirmwareConfigType config,
         AsyncCallback userCallback,
         Object stateObject)
      {
         // Public callers are treated as the Consumer initiator and as external callers.
         return BeginDownloadFirmwareAndHybridLabImageTransaction(
            side,
            firmwareInfo,
            config,
            userCallback,
            stateObject,
            InstrumentOperationInitiator.Consumer,
            true);
      }

      /// <summary>
      /// This method initiates an asynchronous firmware download transaction.  The download 
      /// transaction is performed on its own thread.
      /// </summary>
      /// <param name="side">Determines the side and hence the communication channel
      /// for the firmware download</param>
      /// <param name="firmwareInfo">FirmwareInfo</param>
      /// <param name="config">The instrument configuration into which the firmware is to be downloaded.</param>
      /// <param name="userCallback">This argument should specify the callback function is to be used at the completion
      ///   of the firmware download transaction.  Pass null if there is no callback.</param>
      /// <param name="stateObject">This argument is passed directly through to the callback function at the
      ///   completion of the write transaction.  Pass null if there is no callback or if the callback does not
      ///   require any state information.</param>
      /// <param name="calledExternally">This bool is used to validate whether this method was called from an outside source. </param>
      /// <returns>An IAsyncResult object.  This return value passes back to the caller information about the status
      ///   of the write transaction operation, and is passed to the EndDownloadFirmwareTransaction method at completion.</returns>
      protected IAsyncResult BeginDownloadFirmwareAndHybridLabImageTransaction(
         Side side,
         FirmwareInfo firmwareInfo,
         FirmwareConfigType config,
         AsyncCallback userCallback,
         Object stateObject,
         Boolean calledExternally)
      {
         // Internal callers can pass false to skip the external-call part of the preconditions.
         return BeginDownloadFirmwareAndHybridLabImageTransaction(
            side,
            firmwareInfo,
            config,
            userCallback,
            stateObject,
            InstrumentOperationInitiator.Consumer,
            calledExternally);
      }

      /// <summary>
      ///   This method initiates an asynchronous firmware download transaction.  The download
      ///   transaction is performed on its own thread.
      /// </summary>
      /// <param name="side">
      ///   Determines the side and hence the communication channel
      ///   for the firmware download
      /// </param>
      /// <param name="firmwareInfo">FirmwareInfo</param>
      /// <param name="config">The instrument configuration into which the firmware is to be downloaded.</param>
      /// <param name="userCallback">
      ///   This argument should specify the callback function is to be used at the completion
      ///   of the firmware download transaction.  Pass null if there is no callback.
      /// </param>
      /// <param name="stateObject">
      ///   This argument is passed directly through to the callback function at the
      ///   completion of the write transaction.  Pass null if there is no callback or if the callback does not
      ///   require any state information.
      /// </param>
      /// <param name="initiator">The type of process that is performing the transaction.</param>
      /// <param name="calledExternally">This bool is used to validate whether this method was called from an outside source. </param>
      /// <returns>
      ///   An IAsyncResult object.  This return value passes back to the caller information about the status
      ///   of the write transaction operation, and is passed to the EndDownloadFirmwareTransaction method at completion.
      /// </returns>
      protected IAsyncResult BeginDownloadFirmwareAndHybridLabImageTransaction(
         Side side,
         FirmwareInfo firmwareInfo,
         FirmwareConfigType config,
         AsyncCallback userCallback,
         Object stateObject,
         InstrumentOperationInitiator initiator,
         Boolean calledExternally)
      {
         // The calledExternally flag decides which preconditions apply.
         TestPreconditions(calledExternally);

         // This combined download has its own End method,
         // EndDownloadFirmwareAndHybridLabImageTransaction.
         var tc = new TaskDownloadFirmwareAndHybridLabImageTransaction(
            userCallback,
            stateObject,
            this,
            side,
            firmwareInfo,
            config,
            initiator);

         // Single-threaded agents block here until the download ends.
         if (IsMultiThreaded)
            TaskExecutive.Instance.AddTask(tc);
         else
            tc.Execute();

         // Return this task object
         return tc;
      }

      /// <summary>
      /// This method marks the synchronous end of an an asynchronous firmware download transaction.
      /// </summary>
      /// <param name="ar">An IAsyncResult object.  This object is returned from a call to the
      /// BeginDownloadFirmwareAndHybridLabImageTransaction method, which is the asynchronous method that starts the firmware download.</param>
      public void EndDownloadFirmwareAndHybridLabImageTransaction(IAsyncResult ar)
      {
         // Preconditions are tested again at completion time.
         TestPreconditions();

         // Only a TaskDownloadFirmwareAndHybridLabImageTransaction, or a type derived from it, is
         // accepted.
         var tc = ar as TaskDownloadFirmwareAndHybridLabImageTransaction;
         if (tc == null)
            throw new ArgumentException("Invalid IAsyncResult argument for TaskDownloadFirmwareAndHybridLabImageTransaction");

         // An inline task has already finished, so waiting is needed only when the task was
         // queued.
         if (IsMultiThreaded)
            // Tasks only run on their own threads, so wait for completion
            tc.WaitOne();

         // Process exception if any
         if (tc.Exception != null)
            tc.ThrowException();
      }

      /// <summary>
      /// This method performs a synchronous firmware download transaction.
      /// </summary>
      /// <param name="side">Determines the side and hence the communication channel
      /// for the firmware download.</param>
      /// <param name="firmwareInfo">The firmware data to be downloaded.</param>
      /// <param name="config">The instrument configuration into which the firmware is to be downloaded.</param>
      public void DownloadFirmwareTransaction(Side side, FirmwareInfo firmwareInfo, FirmwareConfigType config)
      {
         // On single-threaded agents this method runs no precondition test of its own, and the
         // inner Begin call passes false.
         if (IsMultiThreaded)
            TestPreconditions();

         // false marks the call as internal for the precondition test.
         IAsyncResult ar = BeginDownloadFirmwareTransaction(
            side,
            firmwareInfo, 
            config, 
            null, 
            null, 
            false);

         // This blocks until the download finishes and rethrows any failure it raised.
         EndDownloadFirmwareTransaction(ar);
      }

      /// <summary>
      /// This method performs a synchronous firmware download transaction.
      /// </summary>
      /// <param name="side">Determines the side and hence the communication channel
      /// for the Firmware download.</param>
      /// <param name="firmwareInfo">The firmware data to be downloaded.</param>
      /// <param name="firmwareImageType">Identifier that identifies which setup MDA block to use when sending down firmware.</param> 
      /// <param name="firmwareConfigType">enum specifying which firmware configuration(left, right or stereo) to assume for this Firmware download</param> 
      public void DownloadFirmwareTransaction(
         Side side,
         FirmwareInfo firmwareInfo,
         FirmwareBlockImageType firmwareImageType,
         FirmwareConfigType firmwareConfigType)
      {
         // On single-threaded agents this method runs no precondition test of its own, and the
         // inner Begin call passes false.
         if (IsMultiThreaded)
            TestPreconditions();

         // This uses the image-and-config overload, whose task must still be accepted by
         // EndDownloadFirmwareTransaction.
         IAsyncResult ar = BeginDownloadFirmwareTransaction(
            side,
            firmwareInfo,
            firmwareImageType,
            firmwareConfigType,
            null,
            null,
            false);

         // This blocks until the download finishes and rethrows any failure it raised.
         EndDownloadFirmwareTransaction(ar);
      }

      /// <summary>
      /// This method performs a synchronous firmware download transaction.
      /// </summary>
      /// <param name="side">Determines the side and hence the communication channel
      /// for the firmware download.</param>
      /// <param name="firmwareInfo">The firmware data to be downloaded.</param>
      /// <param name="config">The instrument configuration into which the firmware is to be downloaded.</param>
      public void DownloadFirmwareAndHybridLabImageTransaction(Side side, FirmwareInfo firmwareInfo, FirmwareConfigType config)
      {
         // On single-threaded agents this method runs no precondition test of its own, and the
         // inner Begin call passes false.
         if (IsMultiThreaded)
            TestPreconditions();

         // false marks the call as internal for the precondition test.
         IAsyncResult ar = BeginDownloadFirmwareAndHybridLabImageTransaction(
            side,
            firmwareInfo,
            config,
            null,
            null,
            false);

         // This must use the matching End method, because the general download End method would
         // reject this task type.
         EndDownloadFirmwareAndHybridLabImageTransaction(ar);
      }
      #endregion

      #endregion

      #region Public Methods

      /// <summary>
      /// This method performs a synchronous Set Mandarin Parameters transaction for the given side.
      /// </summary>
      /// <param name="commAgent">The communication agent that performs the transaction</param>
      /// <param name="side">The side of the instrument to set to Mandarin mode</param>
      public void SetMandarinParameters(CommunicationAgent commAgent, Side side)
      {
         // This tests this agent's preconditions, while the work itself runs through the commAgent
         // argument.
         TestPreconditions();

         // The call to BeginSetMandarinParameters returns an IAsyncResult object which does not contain any
         // state information and so is unnecessary for this synchronous variant and so is disposed of by the Garbage Collector.

         IAsyncResult ar = BeginSetMandarinParameters(null, null, commAgent, side, false);
         // The same agent must be passed to End as to Begin, because the waiting and threading
         // mode are taken from it.
         EndSetMandarinParameters(ar, commAgent);
      }

      /// <summary>
      /// This method initiates an asynchronous Set Mandarin Parameter transaction.  The transaction is performed on
      /// its own thread.
      /// </summary>
      /// <param name="userCallback">This argument should specify the callback function is to be used at the completion
      /// of the mandarin parameter transaction.  Pass null if there is no callback.</param>
      /// <param name="stateObject">This argument is passed directly through to the callback function at the
      /// completion of the mandarin transaction.  Pass null if there is no callback or if the callback does not
      /// require any state information.</param>
      /// <param name="commAgent">The comm agent that performs the transaction</param>
      /// <param name="side">The side being changed to mandarin</param>
      /// <returns>An IAsyncResult object.  This return value passes back to the caller information about the status
      /// of the mandarin parameter transaction, and is passed to the EndSetMandarinParameters method at completion.</returns>
      public IAsyncResult BeginSetMandarinParameters(AsyncCallback userCallback, Object stateObject, CommunicationAgent commAgent, Side side, Boolean calledExternally = true)
      {
         {
            // All checks and scheduling use the commAgent argument, not this instance.
            commAgent.TestPreconditions(calledExternally);

            // The side must already be connected. Otherwise no task is created.
            if (commAgent._instruments[side].ConnectionStatus != InstrumentConnectionStatus.Connected)
               throw new InstrumentNotRespondingException();

            var tc = new TaskSetMandarinParameters(userCallback, stateObject, commAgent, side);
            // Pre-processing runs on the calling thread before the task is queued.
            tc.PreProcessOnMainThread();
            // Whether the task is queued or run inline depends on the commAgent argument's mode.
            if (commAgent.IsMultiThreaded)
               TaskExecutive.Instance.AddTask(tc);
            else
               tc.Execute();

            // Return this task object
            return tc;
         }
      }

      /// <summary>
      /// This method marks the synchronous end of an an asynchronous Set Mandarin Parameters transaction.
      /// </summary>
      /// <param name="result">An IAsyncResult object.  This object is returned from a call to the
      /// BeginSetMandarinParameters method, which is the asynchronous method that starts the transaction.</param>
      /// <param name="commAgent">The comm agent that calls this method</param>
      public void EndSetMandarinParameters(IAsyncResult result, CommunicationAgent commAgent)
      {
         // Preconditions are tested on the agent that is passed in.
         commAgent.TestPreconditions();

         // Only a TaskSetMandarinParameters is accepted here.
         var tc = result as TaskSetMandarinParameters;
         if (tc == null)
            throw new ArgumentException("Invalid IAsyncResult argument for EndMandarinParameters");

         // This waits only when the agent that is passed in is multi-threaded.
         if (commAgent.IsMultiThreaded)
            // Tasks only run on their own threads, so wait for completion
            tc.WaitOne();

         // Process exception if any
         if (tc.Exception != null)
            tc.ThrowException();
      }

      /// <summary>
      ///   This method checks for incomplete Bluetooth pairs found in NULL Personalization Slot(s) and
      ///   clears the Bluetooth pair data for any failed NULL personalization slots.
      /// </summary>
      public void CheckAndFixInvalidBLEPairs(Side side)
      {
         // The outer test runs once, and the inner Begin call passes false.
         TestPreconditions();

         // The call to BeginCheckAndFixInvalidBLEPairs returns an IAsyncResult object which does not contain any
         // state information and so is unnecessary for this synchronous variant and so is disposed of by the Garbage Collector.

         IAsyncResult ar = BeginCheckAndFixInvalidBLEPairingData(
            null,
            null,
            side,
            false);

         // This blocks until the fix has finished and rethrows any failure it raised.
         EndCheckAndFixInvalidBLEPairingData(ar);
      }

      /// <summary>
      ///   This method initiates an asynchronous Bluetooth Fix transaction.  The transaction is performed on
      ///   its own thread.
      /// </summary>
      /// <param name="userCallback">This argument should specify the callback function is to be used at the completion
      /// of the Bluetooth Fix transaction.  Pass null if there is no callback.</param>
      /// <param name="stateObject">This argument is passed directly through to the callback function at the
      /// completion of the Bluetooth Fix transaction.  Pass null if there is no callback or if the callback does not
      /// require any state information.</param>
      /// <returns>An IAsyncResult object.  This return value passes back to the caller information about the status
      /// of the Bluetooth Fix transaction, and is passed to the EndCheckAndFixInvalidBLEPairs method at completion.</returns>
      public IAsyncResult BeginCheckAndFixInvalidBLEPairingData(
         AsyncCallback userCallback,
         Object stateObject, Side side,
         Boolean calledExternally = true)
      {
         // The calledExternally flag decides which preconditions apply.
         TestPreconditions(calledExternally);

         // A disconnected side throws before any task is created or queued.
         if (_instruments[side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            throw new InstrumentNotRespondingException();

         var tc = new TaskBLECheckAndFixInvalidPairingData(userCallback, stateObject, this, side);
         // Pre-processing runs on the calling thread before the task is queued or run inline.
         tc.PreProcessOnMainThread();
         if (IsMultiThreaded)
            TaskExecutive.Instance.AddTask(tc);
         else
            tc.Execute();

         // Return this task object
         return tc;
      }

      /// <summary>
      /// This method marks the synchronous end of an asynchronous Bluetooth Fix transaction. 
      /// </summary>
      /// <param name="result">An IAsyncResult object.  This object is returned from a call to 
      /// the BeginCheckAndFixInvalidBLEPairingData method, which is the asynchronous method that 
      /// starts the Bluetooth Fix transaction.</param>
      public void EndCheckAndFixInvalidBLEPairingData(IAsyncResult result)
      {
         // Preconditions are tested again at completion time.
         TestPreconditions();

         // Only a TaskBLECheckAndFixInvalidPairingData is accepted here.
         var tc = result as TaskBLECheckAndFixInvalidPairingData;
         if (tc == null)
            throw new ArgumentException("Invalid IAsyncResult argument for EndCheckAndFixInvalidBLEPairingData");

         // An inline task has already finished, so waiting is needed only when the task was
         // queued.
         if (IsMultiThreaded)
            // Tasks only run on their own threads, so wait for completion
            tc.WaitOne();

         // Process exception if any
         if (tc.Exception != null)
            tc.ThrowException();
      }

      /// <summary>
      /// Caller method for Task that gets the number of valid bluetooth pairs.
      /// </summary>
      /// <param name="side">Instrument side.</param>
      /// <returns>Number of valid bluetooth pairs.</returns>
      public int GetBLEPairCount(Side side)
      {
         // The external-call part of the preconditions applies only on multi-threaded agents.
         TestPreconditions(IsMultiThreaded);

         // There is no Begin or End pair here; the task is created and awaited inside this method.
         var task = new TaskBLEGetPairCount(null, null, this, side);

         // This starts as true so the single-threaded path below is treated as having run.
         bool resultFromAdding = true;
         // 0 is returned whenever the executive refuses the task, with no exception, so callers
         // cannot tell a refusal from having no pairs.
         int blePairCount = 0;
         if (IsMultiThreaded)
         {
            // If the executive refuses the task, nothing is waited on and no exception is raised.
            resultFromAdding = TaskExecutive.Instance.AddTask(task);
            if (resultFromAdding)
            {
               task.WaitOne();
            }
         }
         else
         {
            // The completion flag that Execute reports is not used.
            bool bCompleted;
            task.Execute(out bCompleted);
         }

         // Results are read only when the task actually ran.
         if( resultFromAdding )
         {
            // Process exception if any
            if( task.Exception != null )
            {
               task.ThrowException();
            }

            // Return the pair count
            blePairCount = task.BLEPairCount;
         }

         return blePairCount;
      }

      /// <summary>
      /// This returns NoCorrectionsNeeded whenever the service is missing or closed. Unlike the
      /// other service calls, this one never opens the service.
      /// </summary>
      public AFIStateCorrectionStatus GetAFIState(Side side)
      {
         // Indexing with a side that has no entry behaves as the indexer defines; the check below
         // covers only a null entry.
         var instrument = _instruments[side];
         var correctionStatus = AFIStateCorrectionStatus.NoCorrectionsNeeded;
         if (instrument != null && _programmingService != null && _programmingService.IsOpen)
         {
             // A null AudiologyInstrument is passed through to the service unchanged.
             correctionStatus = _programmingService.GetAFIState(instrument.AudiologyInstrument);
         }

         return correctionStatus;
      }

      /// <summary>
      /// Validates the REM 2cc Data if Applicable.
      /// </summary>
      public void ValidateREM2ccDataIfApplicable(Side side)
      {
         // non-threaded calls this a lot after disposal
         if (_isDisposed)
         {
            // After disposal this returns quietly, so calls made late do not reach a disposed
            // service.
            return;
         }

         var instrument = _instruments[side];
         // Getting the service may create and open it as a side effect.
         var service = GetInitializedProgrammingService();
         // The checks run in order, so the instrument must be non-null before its definition is
         // read.
         if (service != null &&
             instrument != null &&
             instrument.AudiologyInstrument != null &&
             instrument.AudiologyInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.ValidateREM2ccData))
         {
               // Validation is done only for definitions that declare the ValidateREM2ccData
               // feature.
               service.ValidateREM2ccData(side, instrument.AudiologyInstrument);
         }
      }

      #region Firmware (Single Mode) Overrides

      /// <summary>
      /// This method initiates an asynchronous reboot hearing instrument transaction.  The transaction is performed on
      /// its own thread.
      /// </summary>
      /// <param name="side">The side of the instrument to reboot</param>
      /// <param name="userCallback">This argument should specify the callback function is to be used at the completion
      /// of the reset aid transaction.  Pass null if there is no callback.</param>
      /// <param name="stateObject">This argument is passed directly through to the callback function at the
      /// completion of the reboot transaction.  Pass null if there is no callback or if the callback does not
      /// require any state information.</param>
      /// <returns>An IAsyncResult object.  This return value passes back to the caller information about the status
      /// of the reboot transaction, and is passed to the EndRebootHearingInstrument method at completion.</returns>
      public IAsyncResult BeginRebootHearingInstrument(Side side, AsyncCallback userCallback, Object stateObject)
      {
         // Public callers are treated as the Consumer initiator and as external callers.
         return BeginRebootHearingInstrument(side, userCallback, stateObject, InstrumentOperationInitiator.Consumer, true);
      }

      /// <summary>
      /// This method initiates an asynchronous reboot hearing instrument transaction.  The transaction is performed on
      /// its own thread.
      /// </summary>
      /// <param name="side">The side of the instrument to reboot</param>
      /// <param name="userCallback">This argument should specify the callback function is to be used at the completion
      /// of the reset aid transaction.  Pass null if there is no callback.</param>
      /// <param name="stateObject">This argument is passed directly through to the callback function at the
      /// completion of the reboot transaction.  Pass null if there is no callback or if the callback does not
      /// require any state information.</param>
      /// <param name="calledExternally">A Bool indicating whether or not the reboot is called externally</param>
      /// <returns>An IAsyncResult object.  This return value passes back to the caller information about the status
      /// of the reboot transaction, and is passed to the EndRebootHearingInstrument method at completion.</returns>
      protected IAsyncResult BeginRebootHearingInstrument(
         Side side,
         AsyncCallback userCallback,
         Object stateObject,
         Boolean calledExternally)
      {
         // Internal callers can pass false to skip the external-call part of the preconditions.
         return BeginRebootHearingInstrument(side, userCallback, stateObject, InstrumentOperationInitiator.Consumer, calledExternally);
      }

      /// <summary>
      /// This method initiates an asynchronous reboot hearing instrument transaction.  The transaction is performed on
      /// its own thread.
      /// </summary>
      /// <param name="side">The side of the instrument to reboot.</param>
      /// <param name="userCallback">This argument should specify the callback function is to be used at the completion
      ///   of the reset aid transaction.  Pass null if there is no callback.</param>
      /// <param name="stateObject">This argument is passed directly through to the callback function at the
      ///   completion of the reboot transaction.  Pass null if there is no callback or if the callback does not
      ///   require any state information.</param>
      /// <param name="initiator">The type of process that is performing the transaction.</param>
      /// <param name="calledExternally">A Bool indicating whether or not the reboot is called externally.</param>
      /// <returns>An IAsyncResult object.  This return value passes back to the caller information about the status
      ///   of the reboot transaction, and is passed to the EndRebootHearingInstrument method at completion.</returns>
      protected IAsyncResult BeginRebootHearingInstrument(
         Side side,
         AsyncCallback userCallback,
         Object stateObject,
         InstrumentOperationInitiator initiator,
         Boolean calledExternally)
      {
         // A reboot does not check the connection status before its task is created.
         TestPreconditions(calledExternally);

         var tc = new TaskRebootHearingInstrument(userCallback, stateObject, this, side, initiator);
         // Single-threaded agents block here for the whole reboot.
         if (IsMultiThreaded)
            TaskExecutive.Instance.AddTask(tc);
         else
            tc.Execute();

         // Return this task object
         return tc;
      }

      /// <summary>
      /// This method marks the synchronous end of an an asynchronous reboot transaction.
      /// </summary>
      /// <param name="ar">An IAsyncResult object.  This object is returned from a call to the
      /// BeginRebootHearingInstrument method, which is the asynchronous method that starts the reboot sequence.</param>
      public void EndRebootHearingInstrument(IAsyncResult ar)
      {
         // Preconditions are tested again at completion time.
         TestPreconditions();

         // Only a TaskRebootHearingInstrument is accepted here.
         var tc = ar as TaskRebootHearingInstrument;
         if (tc == null)
            throw new ArgumentException("Invalid IAsyncResult argument for TaskRebootHearingInstrument");

         // An inline task has already finished, so waiting is needed only when the task was
         // queued.
         if (IsMultiThreaded)
            // Tasks only run on their own threads, so wait for completion
            tc.WaitOne();

         // Process exception if any
         if (tc.Exception != null)
            tc.ThrowException();
      }

      /// <summary>
      /// This method performs a synchronous instrument reboot.
      /// </summary>
      /// <param name="side">Determines the side and hence the communication channel
      /// for the reboot sequence.</param>
      public void RebootHearingInstrument(Side side)
      {
         // The outer test runs once, and the inner Begin call passes false.
         TestPreconditions();

         IAsyncResult ar = BeginRebootHearingInstrument(side, null, null, false);

         // This blocks until the reboot finishes and rethrows any failure it raised.
         EndRebootHearingInstrument(ar);
      }

      /// <summary>
      /// This is the synchronous form. Its outer test applies the external-call check only on
      /// multi-threaded agents, but Begin always applies the full test.
      /// </summary>
      public void PowerCycleInstrument(Side side)
      {
         TestPreconditions(IsMultiThreaded);
         // No callback or state is passed, because the result is consumed at once.
         IAsyncResult ar = BeginPowerCycleInstrument(side);
         EndPowerCycleInstrument(ar);
      }

      public
         IAsyncResult BeginPowerCycleInstrument(Side side)
      {
         // There is no calledExternally overload here, so every caller, including internal ones,
         // goes through the full test.
         TestPreconditions();

         // The task gets no pre-processing on the main thread and no connection check.
         var tc = new TaskPowerCycleInstrument(null, null, this, side);

         // Single-threaded agents block here until the power cycle ends.
         if (IsMultiThreaded)
            TaskExecutive.Instance.AddTask(tc);
         else
            tc.Execute();

         // Return this task object
         return tc;
      }

      public
         void EndPowerCycleInstrument(IAsyncResult asyncResult)
      {
         // Preconditions are tested again at completion time.
         TestPreconditions();

         // Only a TaskPowerCycleInstrument is accepted here.
         var tc = asyncResult as TaskPowerCycleInstrument;
         if (tc == null)
            throw new ArgumentException("Invalid IAsyncResult argument for EndPowerCycleInstrument");

         // An inline task has already finished, so waiting is needed only when the task was
         // queued.
         if (IsMultiThreaded)
            // Tasks only run on their own threads, so wait for completion
            tc.WaitOne();

         // Process exception if any
         if (tc.Exception != null)
            tc.ThrowException();
      }

      /// <summary>
      /// This method sets the user filter delay to align with the selected Table D159 used in computing FBC cal shifts.
      /// This is performed other than during detect or an across transaction to ensure it is available regardless
      /// of the current view.  This is potentially an expensive sequence (150-1000 msec).
      /// </summary>
      public void SetCalFBCFilterDelay(Side side)
      {
         // false marks the call as internal, and this method runs no precondition test of its own
         // before it.
         IAsyncResult asyncResult = BeginSetCalFBCFilterDelay(null, null, false, side);
         // This blocks until the task finishes and rethrows any failure it raised.
         EndSetCalFBCFilterDelay(asyncResult);
      }

      /// <summary>
      ///   This method marks the start of a configuration initialization transaction and should be followed by work performed and a eventual <see
      ///    cref="EndSetCalFBCFilterDelay" />.  The method initiates an asynchronous initial configuration transaction
      ///   and returns an AsyncResult.
      /// </summary>
      /// <param name="userCallback">
      ///   This argument should specify the callback function is to be used at the completion
      ///   of the initial configuration transaction.  Pass null if there is no callback.
      /// </param>
      /// <param name="stateObject">
      ///   This argument is passed directly through to the callback function at the
      ///   completion of the detection transaction.  Pass null if there is no callback or if the callback does not
      ///   require any state information.
      /// </param>
      /// <returns>
      ///   An IAsyncResult object.  This return value passes back to the caller information about the status
      ///   of the configuration initialization operation, and is passed to the EndSetCalFBCFilterDelay method at completion.
      /// </returns>
      public IAsyncResult BeginSetCalFBCFilterDelay(AsyncCallback userCallback, Object stateObject, Side side)
      {
         // Public callers are treated as external callers.
         return BeginSetCalFBCFilterDelay(userCallback, stateObject, true, side);
      }

      /// <summary>
      ///   This method marks the start of a configuration initialization transaction and should be followed by work performed and a eventual <see
      ///    cref="EndSetCalFBCFilterDelay" />.  The method initiates an asynchronous configuration initialization transaction
      ///   and returns an AsyncResult.
      /// </summary>
      /// <param name="userCallback">
      ///   This argument should specify the callback function is to be used at the completion
      ///   of the initial configuration transaction.  Pass null if there is no callback.
      /// </param>
      /// <param name="stateObject">
      ///   This argument is passed directly through to the callback function at the
      ///   completion of the detection transaction.  Pass null if there is no callback or if the callback does not
      ///   require any state information.
      /// </param>
      /// <param name="calledExternally">Determines whether the method was called from a public interface.</param>
      /// <returns>
      ///   An IAsyncResult object.  This return value passes back to the caller information about the status
      ///   of the configuration initialization operation, and is passed to the EndSetCalFBCFilterDelay method at completion.
      /// </returns>
      protected IAsyncResult BeginSetCalFBCFilterDelay(AsyncCallback userCallback, Object stateObject, Boolean calledExternally, Side side)
      {
         // The calledExternally flag decides which preconditions apply.
         TestPreconditions(calledExternally);

         // A disconnected side throws before any task is created.
         if (_instruments[side].ConnectionStatus != InstrumentConnectionStatus.Connected)
            throw new InstrumentNotRespondingException();

         // This task gets no pre-processing on the main thread.
         var tc = new TaskSetCalFBCFilterDelay(userCallback, stateObject, this, side);
         if (IsMultiThreaded)
            TaskExecutive.Instance.AddTask(tc);
         else
            tc.Execute();

         // Return this task object
         return tc;
      }

      /// <summary>
      /// This method marks the synchronous end of an an asynchronous configuration initialization transaction.
      /// </summary>
      /// <param name="result">An IAsyncResult object.  This object is returned from a call to the
      /// BeginSetCalFBCFilterDelay method, which is the asynchronous method that starts the configuration transaction.</param>
      public void EndSetCalFBCFilterDelay(IAsyncResult result)
      {
         // Preconditions are tested again at completion time.
         TestPreconditions();

         // Only results that cast to TaskConfigureFBCInitialization are accepted here.
         var tc = result as TaskConfigureFBCInitialization;
         if (tc == null)
            throw new ArgumentException("Invalid IAsyncResult argument");

         // An inline task has already finished, so waiting is needed only when the task was
         // queued.
         if (IsMultiThreaded)
            // Tasks only run on their own threads, so wait for completion
            tc.WaitOne();

         // Process exception if any
         if (tc.Exception != null)
            tc.ThrowException();
      }

      #endregion

      /// <summary>
      /// This method is used to update the FW Definition Post to the new programmer Handle
      /// after the programmer handle is changed
      /// </summary>
      public void UpdateProgrammerFirmwareDefinitionProgrammerReference(IFirmwareDefinitionHandle firmwareDefinitionHandle)
      {
         // This uses the field directly, so it never creates or opens the service.
         _programmingService.UpdateProgrammerFirmwareDefinitionProgrammerReference(firmwareDefinitionHandle);
      }

      /// <summary>
      /// Public method added to avoid initializing the programming service in the Compass.
      /// </summary>
      /// <returns>Current programming service object used in the COmmAgent.</returns>
      public IProgrammingService GetCurrentProgrammingService()
      {
         // A closed service is reported as null. A service that was never created is also null, so
         // callers cannot tell the two cases apart.
         if (_programmingService != null && !_programmingService.IsOpen)
         {
            // programming service is not usuable after this point.
            return null;
         }
         // This never creates or opens the service, unlike GetInitializedProgrammingService.
         return _programmingService;
      }

      /// <summary>
      /// Initialize the _programmingService
      /// </summary>
      public IProgrammingService GetInitializedProgrammingService()
      {
         // The external-call part of the preconditions applies only on multi-threaded agents.
         TestPreconditions(IsMultiThreaded);

         // Create services
         if (_programmingService == null)
         {
            // programmer handle shouldn't be null if the communicationAgent was properly initialized
            _programmingService = ProgrammingServiceFactory.Create(_programmerHandle);
            // Event subscription happens only when the service is created, so reopening a closed
            // service does not subscribe twice.
            SubscribeToProgrammingServiceEvents();
         }

         // A service that was closed is reopened, not replaced.
         if (!_programmingService.IsOpen)
         {
            // Opening happens on whatever thread calls this method, including task threads.
            _programmingService.Open();
         }
         return _programmingService;
      }

      #endregion

      #region Task Impl Methods.

      /// <summary>
      /// Implementation method intended to be called by the Read Transaction Task.
      /// </summary>
      /// <param name="readInstructions">read instructions</param>
      /// <returns>The complete read transaction object with the read in data.</returns>
      internal IInstrumentReadTransaction TaskImplGetInstrumentRead(ReadTransactionInstructions readInstructions)
      {
         // This is called from the read task. With the default overload of TestPreconditions it
         // runs on the task's own thread.
         TestPreconditions();

         // Get inputs
         Instrument instrument = _instruments[readInstructions.Side];

         // Call service and return result
         return GetInitializedProgrammingService().ReadAndCreateTransaction(instrument.HiaAudiologyInstrumentHandle, readInstructions);
      }

      #endregion
   }
}
