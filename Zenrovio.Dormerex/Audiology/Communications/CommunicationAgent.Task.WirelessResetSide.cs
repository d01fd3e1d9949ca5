/*
 * Moves a discovered wireless aid to a new side. The task repeats every 250 ms. The first pass may
 * set a temporary frequency band and connects the aid on whichever side slot is free, and later
 * passes poll until it connects or the timeout passes. Once connected, the aid is detected,
 * identified, checked against unsupported families, built into a model and filled by a read. With
 * the model built and the aid still connected, SetAidSide gives it the new side; then the callback
 * starts, the connection stops, the temporary slot is emptied and the task cancels itself. A
 * failure while connecting cleans up in the same way and rethrows, and a wired programmer simply
 * cancels the task.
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
        /// New Aid Side.
        /// On Success attempts to Create a valid instrument from Discovery Info passed in.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public class TaskResetAidSide : Task
        {
            //--------------------------------------------------------------------------

            public string ProgrammerHandle { get; set; }

            //--------------------------------------------------------------------------

            private WirelessAidDiscoveryInfo _aidDiscoveryInfo;
            /// <summary>
            /// Side handed to SetAidSide; the constructor allows only Left or Right.
            /// </summary>
            private Side _newSide;
            /// <summary>
            /// Started asynchronously from the failure path or after SetAidSide; may be null.
            /// </summary>
            private AsyncCallback _oneTimeSuccessFailCallback = null;
            /// <summary>
            /// Set when the assignment is issued and set again once the model is built.
            /// </summary>
            private DateTime _dateTimeConnectionInitiated;
            private IAudiologyInstrument _audiologyInstrument;
            private IAudiologyInstrumentHandle _audInstHandle;
            private TimeSpan _connectionTimeout = TimeSpan.Zero;
            /// <summary>
            /// True until the first pass issues AssignAidToASide; after that, passes only poll.
            /// </summary>
            private bool firstTimeThrough = true;
            //--------------------------------------------------------------------------

            public TaskResetAidSide(
                AsyncCallback userCallback,
                Object stateObject,
                CommunicationAgent commAgent,
                WirelessAidDiscoveryInfo aidDiscoveryInfo,
                Side newSide,
                TimeSpan connectionTimeOut,
                AsyncCallback oneTimeCallback) 
                : base(userCallback, stateObject, commAgent)
            {
                // Copied from the agent when the task is built, not when it runs.
                this.ProgrammerHandle = this._commAgent.ProgrammerHandle;

                this.Priority = TaskPriority.High;
                this.UseAutoResetEvent = true;
                // Spacing between passes; for example, a 10 s timeout allows about 40 polls.
                this._repeatDuration = TaskExecutive.TimeDiff.FromMilliseconds(250);

                if (aidDiscoveryInfo == null)
                {
                    throw new ArgumentNullException("aidDiscoveryInfo");
                }
                _aidDiscoveryInfo = aidDiscoveryInfo;

                // Side.Both and any other value are rejected.
                if (newSide == Side.Left || newSide == Side.Right)
                {
                    _newSide = newSide;
                }
                else
                {
                    throw new ArgumentException("Invalid side", "newSide");
                }
                // Only a timeout of exactly zero is rejected.
                if (connectionTimeOut == TimeSpan.Zero)
                {
                    throw new ArgumentException("A connection takes time to occur; a timeout of 0 is not valid.", "connectionTimeout");
                }
                this._connectionTimeout = connectionTimeOut;
                this._oneTimeSuccessFailCallback = oneTimeCallback;
            }

            //--------------------------------------------------------------------------

            public override bool IsWriteTask { get { return false; } }

            //--------------------------------------------------------------------------

            public override bool AbortOnWriteFailure { get { return false; } }

            //--------------------------------------------------------------------------

            public override void ExecuteBodyOnCommThread()
            {
                // Side.Both here means no side slot is free. This throw sits outside the cleanup
                // below, so no connection is stopped and no callback is started.
                Side unconnectedSide = CommunicationAgent.GetUnconnectedSide();
                if (unconnectedSide == Side.Both)
                {
                    throw new AudiologyException("There are no open connections available to reset the side of the desired aid");
                }

                IAudiologyIdentityMda identityMda = null;
                IFittingMda fittingMda = null;
                Version memoryLibraryVersion;
                IProgrammingService programmerThread = this.CommunicationAgent.GetInitializedProgrammingService();

                if (true == this.CommunicationAgent.IsProgrammerWireless())
                {
                    // Once the model is built, later passes skip this block and go straight to the
                    // SetAidSide check.
                    if (_audiologyInstrument == null)
                    {
                        try
                        {
                            // Checked again inside the try block, so a missing free slot now leads
                            // to the cleanup and callback in the catch.
                            unconnectedSide = CommunicationAgent.GetUnconnectedSide();
                            if (unconnectedSide == Side.Both)
                            {
                                throw new AudiologyException("There are no open connections available to reset the aid side to the desired aid");
                            }
                            // A band is sent only when the discovery info requires one; DoNotCare
                            // sends nothing.
                            if (firstTimeThrough)
                            {
                                // sets the frequency band if used
                                if (FrequencyBand.DoNotCare != this._aidDiscoveryInfo.RequiredFrequencyBand)
                                {
                                    programmerThread.SetTemporaryFrequencyBand((byte)this._aidDiscoveryInfo.RequiredFrequencyBand);
                                }

                                // The aid is connected on the free slot, not on _newSide, and that
                                // slot is released again at the end.
                                programmerThread.AssignAidToASide(unconnectedSide, _aidDiscoveryInfo.ConnectionAddress);
                                firstTimeThrough = false;
                                _dateTimeConnectionInitiated = DateTime.Now;
                            }
                            else if (DateTime.Now - this._dateTimeConnectionInitiated > this._connectionTimeout && !programmerThread.IsInstrumentConnected(unconnectedSide))
                            {
                                // Unlike the discovery connect task, the timeout applies only if
                                // the aid is still unconnected. For example, with a 10 s timeout
                                // and a connection first seen at 12 s, the pass goes on instead of
                                // throwing.
                                throw new ResetAidSideTimeoutException();
                            }
                            if (programmerThread.IsInstrumentConnected(unconnectedSide)) {
                              int? appId = null;
                              // A non-zero AppId is passed to Detect; 0 becomes null.
                              if (_aidDiscoveryInfo.AppId != 0) {
                                appId = _aidDiscoveryInfo.AppId;
                              }
                              _audInstHandle = programmerThread.Detect(unconnectedSide, appId);
                              identityMda = programmerThread.Identify(_audInstHandle,
                                  out fittingMda,
                                  out memoryLibraryVersion,
                                  CommunicationAgent.FirmwareDefinitionTypeToUse);
                              if (identityMda != null)
                              {
                                  int prodFamId = ((IAudiologyIdentityMdaV1)identityMda).ProductFamilyId;
                                  foreach (NoLongerSupportedProductFamilyIDs value in Enum.GetValues(typeof(NoLongerSupportedProductFamilyIDs)))
                                  {
                                      if (prodFamId == (int)value)
                                      {
                                          // Caught below and handled like any other connection
                                          // failure.
                                          throw new UnrecognizedCircuitException("This is a ProductFamilyID that we no longer support.");
                                      }
                                  }
                              }
                               
                              _audiologyInstrument = ((IFirmwareDefinitionHandle)_audInstHandle).FirmwareDefinitionSupport.CreateInstrument(this._audInstHandle, identityMda);

                              // Starts with GlobalParameters; 2.4 GHz wireless product families
                              // also read WirelessInformation1, WirelessInformation2 and CM3_RAM.
                              InstrumentContentTypes contentTypes = InstrumentContentTypes.GlobalParameters;
                              if (ProductFamilyExtensions.Is2_4GhzWirelessProductFamily(_audiologyInstrument.Definition.AudiologyInstrumentConfig.ProductFamily))
                              {
                                contentTypes |= InstrumentContentTypes.WirelessInformation1 | InstrumentContentTypes.WirelessInformation2 | InstrumentContentTypes.CM3_RAM;
                              }

                              ReadTransactionInstructions readInstructions = new ReadTransactionInstructions(
                                  unconnectedSide, this._commAgent.ProgrammerHandle, contentTypes, false);

                              IInstrumentReadTransaction readTransaction =
                                programmerThread.ReadAndCreateTransaction(this._audInstHandle, readInstructions);
                              ((IFirmwareDefinitionHandle)_audInstHandle).FirmwareDefinitionSupport.ApplyReadTransaction(this._audInstHandle,
                                  this._audiologyInstrument,
                                  readTransaction,
                                  false);
                              // Sets the timestamp again now that the model is built.
                              _dateTimeConnectionInitiated = DateTime.Now;
                            }
                        }
                        catch (Exception)
                        {
                            // if any error on finding an aid to communicate with, cancel task
                            this.SilentCancel();
                            try
                            {
                                // Errors from stopping the connection are ignored, so the slot is
                                // still emptied and the callback still starts.
                                programmerThread.StopOneConnection(this._aidDiscoveryInfo.ConnectionAddress);
                            }
                            catch
                            { }
                            // Empties the slot returned by the latest GetUnconnectedSide call.
                            this.CommunicationAgent.RemoveInstrument(unconnectedSide);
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
                            // Rethrows the original failure after cleanup.
                            throw;
                        }
                    }
                    // Runs in the same pass that built the model if the aid is still connected;
                    // otherwise a later pass tries again.
                    if (_audiologyInstrument != null && programmerThread.IsInstrumentConnected(unconnectedSide))
                    {
                        try
                        {
                            // Gives the connected aid _newSide, using the handle and model built
                            // above.
                            programmerThread.SetAidSide(_audInstHandle, _audiologyInstrument, _newSide);
                        }
                        finally
                        {
                            // Whether SetAidSide succeeds or fails, the caller is called back and
                            // the connection, the instrument slot and the repeats are always
                            // ended, because the aid is assigned a new side.
                            try
                            {
                                // The callback starts before the connection is stopped and the
                                // slot is emptied.
                                if (this._oneTimeSuccessFailCallback != null)
                                {
                                    this._oneTimeSuccessFailCallback.BeginInvoke(this, null, null);
                                }
                            }
                            catch (Exception x)
                            {
                                BasicLogManager.GetLogger(this.GetType()).SwallowedExceptionDebug(1, "");
                            }
                            programmerThread.StopOneConnection(this._aidDiscoveryInfo.ConnectionAddress);
                            try
                            {
                                // Errors from removing the instrument are ignored, so SilentCancel
                                // still runs.
                                this.CommunicationAgent.RemoveInstrument(unconnectedSide);
                            }
                            catch (Exception e)
                            {
                            }
                            this.SilentCancel();
                        }
                    }
                }
                else //wired
                {
                    // A wired programmer has no aid to move, so the task only cancels itself.
                    this.SilentCancel();
                }
            }
        } // Class TaskResetAidSide
    } // Class CommunicationAgent
} // Namespace Zenrovio.Hia.Audiology.Communications
