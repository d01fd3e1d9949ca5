/*
 * Connects a wireless hearing aid found by discovery on the side recorded in its discovery info,
 * and builds an instrument model for it. The task repeats every 250 ms, and
 * ExecuteBodyOnCommThread works as a small state machine across passes. The first pass turns
 * discovery off and asks the programming service to assign the aid, and each pass then polls for a
 * connection until one appears or the timeout passes. Once connected, the aid is detected,
 * identified, checked against unsupported product families, turned into an instrument and filled
 * by a read of global and wireless configuration data. Success and failure both end with
 * SilentCancel and one start of the one-time callback; failure also stops the connection, removes
 * the side's instrument and rethrows.
 */
namespace Zenrovio.Dormerex.Audiology.Communications
{
    using System;
    using System.Reflection;
    using Zenrovio.Framework.Logging;
    using Zenrovio.Dormerex.Audiology.Definition;
    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;

    public partial class CommunicationAgent : ICommunicationAgent
    {
        /// <summary>
        /// Connects and Creates a Valid Instrument from Discovery Info.
        /// </summary>
        [Obfuscation(Exclude = true)]
        internal class TaskConnectAndCreateInstrumentFromDiscovery : Task
        {
            /// <summary>
            /// Supplies the side, connection address and app id; never null after construction.
            /// </summary>
            private WirelessAidDiscoveryInfo _aidDiscoveryInfo;
            /// <summary>
            /// Started asynchronously on success and on failure alike, so it cannot tell the two
            /// apart from being called; may be null.
            /// </summary>
            private AsyncCallback _oneTimeSuccessFailCallback = null;
            /// <summary>
            /// False until a pass has issued AssignAidToASide; later passes use it to switch from
            /// starting the connection to checking the timeout.
            /// </summary>
            private bool _assignAidToSideCalled;
            /// <summary>
            /// Taken when the assignment is issued, so the timeout is measured from then rather
            /// than from construction.
            /// </summary>
            private DateTime _dateTimeConnectionInitiated;
            private IAudiologyInstrument _audiologyInstrument;
            private IAudiologyInstrumentHandle _audInstHandle;
            private TimeSpan _connectionTimeout = TimeSpan.Zero;
            /// <summary>
            /// Guards _audiologyInstrument, which the comm thread sets and other threads, such as
            /// the callback, read through Instrument.
            /// </summary>
            private Object _audiologyInstrumentLock = new object();

            public TaskConnectAndCreateInstrumentFromDiscovery(
                AsyncCallback userCallback,
                Object stateObject,
                CommunicationAgent commAgent,
                WirelessAidDiscoveryInfo aidDiscoveryInfo,
                TimeSpan connectionTimeOut,
                AsyncCallback oneTimeCallback) 
                : base(userCallback, stateObject, commAgent)
            {

                this.Priority = TaskPriority.High;
                this.UseAutoResetEvent = true;
                // Sets the spacing between passes; for example, a 5-second timeout allows about 20
                // polls before the timeout exception.
                this._repeatDuration = TaskExecutive.TimeDiff.FromMilliseconds(250);

                if (aidDiscoveryInfo == null)
                {
                    throw new ArgumentNullException("aidDiscoveryInfo");
                }
                this._aidDiscoveryInfo = aidDiscoveryInfo;

                // Only a timeout of exactly zero is rejected; the value is later compared with the
                // time elapsed since the assignment.
                if (connectionTimeOut == TimeSpan.Zero)
                {
                    throw new ArgumentException("A connection takes time to occur; a timeout of 0 is not valid.", "connectionTimeout");
                }
                this._connectionTimeout = connectionTimeOut;
                this._oneTimeSuccessFailCallback = oneTimeCallback;
            }

            public override bool IsWriteTask { get { return false; } }

            public override bool AbortOnWriteFailure { get { return false; } }

            /// <summary>
            /// The created Instrument.
            /// </summary>
            public IAudiologyInstrument Instrument
            {
                get
                {
                    // Taken on both get and set, so a reader on another thread sees the instrument
                    // once the body has assigned it.
                    lock (this._audiologyInstrumentLock)
                    {
                        return this._audiologyInstrument;
                    }
                }
                private set
                {
                    lock (this._audiologyInstrumentLock)
                    {
                        this._audiologyInstrument = value;
                    }
                }
            }

            public override void ExecuteBodyOnCommThread()
            {
                IAudiologyIdentityMda identityMda = null;
                IFittingMda fittingMda = null;
                Version memoryLibraryVersion;

                //Need to capture this locally since other references are valid only while the comms agent is locked
                IProgrammingService programmingService = this.CommunicationAgent.GetInitializedProgrammingService();
                // A wired programmer makes every pass do nothing, and once _audiologyInstrument is
                // set later passes do nothing either.
                if (true == this.CommunicationAgent.IsProgrammerWireless())
                {
                    if (this._audiologyInstrument == null)
                    {
                        try
                        {
                            // The first pass turns discovery off before the assignment and records
                            // the start time, and it still goes on to check for a connection in
                            // the same pass.
                            if (!this._assignAidToSideCalled)
                            {
                                programmingService.SetDiscoveryMode(DiscoveryMode.Off);
                                programmingService.AssignAidToASide(_aidDiscoveryInfo.Side, _aidDiscoveryInfo.ConnectionAddress);
                                this._assignAidToSideCalled = true;
                                this._dateTimeConnectionInitiated = DateTime.Now;
                            }
                            else if (DateTime.Now - this._dateTimeConnectionInitiated > this._connectionTimeout)
                            {
                                // Thrown only on a later pass, once more than _connectionTimeout
                                // has passed since the assignment; the catch below turns it into
                                // cleanup, a callback and a rethrow.
                                throw new ConnectAndCreateInstrumentFromDiscoveryTimeoutException();
                            }
                            // While the aid is not connected, the pass just returns and the next
                            // repeat polls again.
                            if (programmingService.IsInstrumentConnected(this._aidDiscoveryInfo.Side))
                            {
                                
                              int? appId = null;
                              // An AppId of 0 is passed to Detect as null.
                              if (_aidDiscoveryInfo.AppId != 0) {
                                appId = _aidDiscoveryInfo.AppId;
                              }
                              _audInstHandle = programmingService.Detect(this._aidDiscoveryInfo.Side, appId);
                              identityMda = programmingService.Identify(_audInstHandle,
                                  out fittingMda,
                                  out memoryLibraryVersion,
                                  CommunicationAgent.FirmwareDefinitionTypeToUse);
                              // The product family check runs only when Identify returned an
                              // identity.
                              if (identityMda != null)
                              {
                                  int prodFamId = ((IAudiologyIdentityMdaV1)identityMda).ProductFamilyId;
                                  // An identity is rejected if its ProductFamilyId equals any
                                  // member of NoLongerSupportedProductFamilyIDs, and the exception
                                  // reaches the catch below like any other failure.
                                  foreach (NoLongerSupportedProductFamilyIDs value in Enum.GetValues(typeof(NoLongerSupportedProductFamilyIDs)))
                                  {
                                      if (prodFamId == (int)value)
                                      {
                                          throw new UnrecognizedCircuitException("This is a ProductFamilyID that we no longer support.");
                                      }
                                  }
                              }

                              // The model is created from the detected handle and identity; the
                              // read below then fills it.
                              this.Instrument = ((IFirmwareDefinitionHandle)this._audInstHandle).FirmwareDefinitionSupport.CreateInstrument(this._audInstHandle, identityMda);
                              // Reads only GlobalParameters and Wireless_Configuration for this
                              // side through the agent's programmer handle.
                              ReadTransactionInstructions readInstructions = new ReadTransactionInstructions(
                                  this._aidDiscoveryInfo.Side,
                                  this._commAgent.ProgrammerHandle,
                                  InstrumentContentTypes.GlobalParameters | InstrumentContentTypes.Wireless_Configuration, false);
                              IInstrumentReadTransaction readTransaction =
                                  programmingService.ReadAndCreateTransaction(this._audInstHandle, readInstructions);
                              ((IFirmwareDefinitionHandle)this._audInstHandle).FirmwareDefinitionSupport.ApplyReadTransaction(this._audInstHandle,
                                  this.Instrument,
                                  readTransaction,
                                  false);

                              // Gives the agent the handle of the newly connected aid for wireless
                              // diagnostics.
                              this.CommunicationAgent.WirelessDiagnosticsInstrumentHandle = _audInstHandle;
                              // The task is cancelled before the callback starts, so it stops
                              // repeating before the caller hears of the result; the callback
                              // receives this task and can read Instrument.
                              this.SilentCancel();
                              try
                              {
                                  if (this._oneTimeSuccessFailCallback != null)
                                  {
                                      // BeginInvoke runs the callback asynchronously, so it does
                                      // not hold the comm thread; an exception raised while
                                      // starting it is logged and swallowed.
                                      this._oneTimeSuccessFailCallback.BeginInvoke(this, null, null);
                                  }
                              }
                              catch (Exception x)
                              {
                                  BasicLogManager.GetLogger(this.GetType()).SwallowedExceptionDebug(1, "");
                              } 
                            }
                        }
                        catch (Exception)
                        {
                            // Every failure in the try block, including the timeout and an
                            // unsupported family, ends the task the same way.
                            this.SilentCancel();
                            try
                            {
                                // Errors from stopping the connection are ignored, so cleanup
                                // still goes on to RemoveInstrument and the callback.
                                programmingService.StopOneConnection(this._aidDiscoveryInfo.ConnectionAddress);
                            }
                            catch { }
                            // Frees the agent's instrument slot for the discovered side.
                            this.CommunicationAgent.RemoveInstrument(this._aidDiscoveryInfo.Side);
                            try
                            {
                                if (this._oneTimeSuccessFailCallback != null)
                                {
                                    this._oneTimeSuccessFailCallback.BeginInvoke(this, null, null);
                                }
                            }
                            catch (Exception x)
                            {
                                BasicLogManager.GetLogger(this.GetType()).SwallowedExceptionDebug(1, "");
                            }
                            // Rethrown after the callback, so the original exception still leaves
                            // ExecuteBodyOnCommThread.
                            throw;
                        }
                    }
                }
            }
        } // Class TaskConnectAndCreateInstrumentFromDiscovery
    } // Class CommunicationAgent
} // Namespace Zenrovio.Hia.Audiology.Communications
