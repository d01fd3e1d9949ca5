/*
 * Defines CommunicationAgent tasks that run programming-service calls against an instrument on the
 * communication thread: branding, firmware downloads, data-log and feedback-canceller resets,
 * custom tone control, feedback-canceller initialization, and a self-contained wireless tone
 * presentation. Most tasks look up the Instrument for their side in the agent's _instruments,
 * fetch the initialized programming service, and pass it the instrument's handle and audiology
 * instrument; some store the result back on the Instrument. Each task reports its write behaviour
 * through IsWriteTask and AbortOnWriteFailure. The feedback-canceller task then finishes on the
 * main thread by updating the model and writing fitting data back through a write transaction. Its
 * cancel method, like the tone and real-ear cancel methods, works with the running task through
 * the task object itself, under a lock where one is taken.
 */
namespace Zenrovio.Dormerex.Audiology.Communications
{
	public partial class CommunicationAgent : ICommunicationAgent, System.IDisposable
	{
		internal partial class TaskBrand : CommunicationAgent.Task
		{
			/// <summary>
			/// Keeps the identity, fitting and engineering MDAs and the MdasOnly flag unchanged for
			/// ExecuteBodyOnCommThread, and tells the base that the operation writes to volatile
			/// and non-volatile memory.
			/// </summary>
			public TaskBrand(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, InstrumentOperationInitiator initiator, Zenrovio.Dormerex.Audiology.Instrument.IAudiologyIdentityMda audiologyIdentityMda, Zenrovio.Dormerex.Audiology.Instrument.IFittingMda fittingMda, bool MdasOnly, Zenrovio.Dormerex.Engineering.Instrument.IEngineeringIdentityMda engineeringIdentityMda)
				: base(userCallback, stateObject, commAgent, initiator, side, InstrumentOperation.WriteToVolatileAndNonVolatile)
			{
				_side = side;
				_audiologyIdentityMda = audiologyIdentityMda;
				_fittingMda = fittingMda;
				_MdasOnly = MdasOnly;
				_engineeringIdentityMda = engineeringIdentityMda;
			}

			public override void ExecuteBodyOnCommThread()
			{
				// A missing HIA handle means the instrument has not been read, so branding is
				// refused with InstrumentNotReadException before the service is used.
				Instrument instrument = this.CommunicationAgent._instruments[_side];
				if (instrument.HiaAudiologyInstrumentHandle == null)
				{
					throw new InstrumentNotReadException();
				}
				IProgrammingService service = this.CommunicationAgent.GetInitializedProgrammingService();
				// Brand returns a new audiology instrument that replaces the stored one, and the
				// identity on the next line is read from it, so that step must come after
				// branding.
				instrument.AudiologyInstrument = service.Brand(_side, instrument.HiaAudiologyInstrumentHandle, _audiologyIdentityMda, _fittingMda, _MdasOnly, _engineeringIdentityMda);
				instrument.AudiologyIdentity = instrument.AudiologyInstrument.IdentityMDA;
				// The firmware configuration is queried through the HIA handle rather than the new
				// instrument object.
				instrument.FirmwareConfig = service.GetFirmwareConfiguration(instrument.HiaAudiologyInstrumentHandle);
			}

			// Properties
			public override bool IsWriteTask { get { return true; } }
			public override bool AbortOnWriteFailure { get { return true; } }
		}

		[System.Reflection.ObfuscationAttribute(Exclude = true)]
		internal class TaskDownloadFirmwareTransaction : CommunicationAgent.Task
		{
			/// <summary>
			/// Protected so the image-and-config subclass can pass the same firmware info and
			/// configuration to its own download call.
			/// </summary>
			protected Zenrovio.Dormerex.Audiology.Instrument.FirmwareInfo _firmwareInfo;
			protected FirmwareConfigType _config;

			public TaskDownloadFirmwareTransaction(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, Zenrovio.Dormerex.Audiology.Instrument.FirmwareInfo firmwareInfo, FirmwareConfigType config, InstrumentOperationInitiator initiator)
				: base(userCallback, stateObject, commAgent, initiator, side, InstrumentOperation.WriteToVolatileAndNonVolatile)
			{
				_firmwareInfo = firmwareInfo;
				_config = config;
			}

			public override void ExecuteBodyOnCommThread()
			{
				Instrument instrument = this.CommunicationAgent._instruments[_side];
				if (instrument.HiaAudiologyInstrumentHandle == null)
				{
					throw new InstrumentNotReadException();
				}
				IProgrammingService service = this.CommunicationAgent.GetInitializedProgrammingService();
				// The returned firmware definition handle replaces the one held on the Instrument
				// for this side.
				instrument.FirmwareDefinitionHandle = service.DownloadFirmware(_firmwareInfo, _side, instrument.HiaAudiologyInstrumentHandle, _config);
			}

			// Properties
			public override bool IsWriteTask { get { return true; } }
			public override bool AbortOnWriteFailure { get { return true; } }
		}

		[System.Reflection.ObfuscationAttribute(Exclude = true)]
		internal class TaskDownloadFirmwareByImageAndConfigTransaction : CommunicationAgent.TaskDownloadFirmwareTransaction
		{
			private FirmwareBlockImageType _firmwareImageType;

			public TaskDownloadFirmwareByImageAndConfigTransaction(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, Zenrovio.Dormerex.Audiology.Instrument.FirmwareInfo firmwareInfo, FirmwareBlockImageType firmwareImageType, FirmwareConfigType firmwareConfigType, InstrumentOperationInitiator initiator)
				: base(userCallback, stateObject, commAgent, side, firmwareInfo, firmwareConfigType, initiator)
			{
				_firmwareImageType = firmwareImageType;
			}

			/// <summary>
			/// Replaces the base body entirely, repeating its read check, so that the download
			/// overload that also takes _firmwareImageType is used instead of the base one.
			/// </summary>
			public override void ExecuteBodyOnCommThread()
			{
				Instrument instrument = this.CommunicationAgent._instruments[_side];
				if (instrument.HiaAudiologyInstrumentHandle == null)
				{
					throw new InstrumentNotReadException();
				}
				IProgrammingService service = this.CommunicationAgent.GetInitializedProgrammingService();
				instrument.FirmwareDefinitionHandle = service.DownloadFirmware(_firmwareInfo, _side, instrument.HiaAudiologyInstrumentHandle, _firmwareImageType, _config);
			}

			// Properties
			public override bool IsWriteTask { get { return true; } }
			public override bool AbortOnWriteFailure { get { return true; } }
		}

		[System.Reflection.ObfuscationAttribute(Exclude = true)]
		internal class TaskDownloadFirmwareAndHybridLabImageTransaction : CommunicationAgent.Task
		{
			private Zenrovio.Dormerex.Audiology.Instrument.FirmwareInfo _firmwareInfo;
			private FirmwareConfigType _config;

			public TaskDownloadFirmwareAndHybridLabImageTransaction(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, Zenrovio.Dormerex.Audiology.Instrument.FirmwareInfo firmwareInfo, FirmwareConfigType config, InstrumentOperationInitiator initiator)
				: base(userCallback, stateObject, commAgent, initiator, side, InstrumentOperation.WriteToVolatileAndNonVolatile)
			{
				_firmwareInfo = firmwareInfo;
				_config = config;
			}

			public override void ExecuteBodyOnCommThread()
			{
				Instrument instrument = this.CommunicationAgent._instruments[_side];
				if (instrument.HiaAudiologyInstrumentHandle == null)
				{
					throw new InstrumentNotReadException();
				}
				IProgrammingService service = this.CommunicationAgent.GetInitializedProgrammingService();
				// Same flow as the plain download task, but it uses the call that also sends the
				// hybrid lab image; the resulting handle is stored the same way.
				instrument.FirmwareDefinitionHandle = service.DownloadFirmwareAndHybridLabImage(_firmwareInfo, _side, instrument.HiaAudiologyInstrumentHandle, _config);
			}

			// Properties
			public override bool IsWriteTask { get { return true; } }
			public override bool AbortOnWriteFailure { get { return true; } }
		}

		[System.Reflection.ObfuscationAttribute(Exclude = true)]
		internal class TaskClearDataLog : CommunicationAgent.Task
		{
			public TaskClearDataLog(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
				: base(userCallback, stateObject, commAgent, side)
			{
			}

			public override void ExecuteBodyOnCommThread()
			{
				// Passes the side's handle and audiology instrument straight to the service, with
				// no read check first.
				Instrument instrument = this.CommunicationAgent._instruments[this.Side];
				this.CommunicationAgent.GetInitializedProgrammingService().ClearDataLog(this.Side, instrument.HiaAudiologyInstrumentHandle, instrument.AudiologyInstrument);
			}

			// Properties
			public override bool IsWriteTask { get { return false; } }
			public override bool AbortOnWriteFailure { get { return false; } }
		}

		[System.Reflection.ObfuscationAttribute(Exclude = true)]
		internal class TaskSetCrosBiCrosDeviceType : CommunicationAgent.Task
		{
			private readonly Zenrovio.Dormerex.Audiology.Definition.CrosBiCrosDeviceType crosBiCrosDeviceType;

			public TaskSetCrosBiCrosDeviceType(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, Zenrovio.Dormerex.Audiology.Definition.CrosBiCrosDeviceType crosBiCrosDeviceType)
				: base(userCallback, stateObject, commAgent, side)
			{
				this.crosBiCrosDeviceType = crosBiCrosDeviceType;
			}

			public override void ExecuteBodyOnCommThread()
			{
				Instrument instrument = this.CommunicationAgent._instruments[this.Side];
				// Sends the device type captured at construction, together with the side's handle
				// and instrument object.
				this.CommunicationAgent.GetInitializedProgrammingService().SetCrosBiCrosDeviceType(this.Side, instrument.HiaAudiologyInstrumentHandle, instrument.AudiologyInstrument, crosBiCrosDeviceType);
			}

			// Properties
			public override bool IsWriteTask { get { return true; } }
			public override bool AbortOnWriteFailure { get { return false; } }
		}

		[System.Reflection.ObfuscationAttribute(Exclude = true)]
		internal class TaskResetFBCInitialization : CommunicationAgent.Task
		{
			public TaskResetFBCInitialization(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
				: base(userCallback, stateObject, commAgent, side)
			{
			}

			public override void ExecuteBodyOnCommThread()
			{
				Instrument instrument = this.CommunicationAgent._instruments[this.Side];
				this.CommunicationAgent.GetInitializedProgrammingService().ResetFBCInitialization(this.Side, instrument.HiaAudiologyInstrumentHandle, instrument.AudiologyInstrument);
			}

			// Properties
			public override bool IsWriteTask { get { return false; } }
			public override bool AbortOnWriteFailure { get { return false; } }
		}

		[System.Reflection.ObfuscationAttribute(Exclude = true)]
		internal class TaskSetCalFBCFilterDelay : CommunicationAgent.Task
		{
			public TaskSetCalFBCFilterDelay(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
				: base(userCallback, stateObject, commAgent, side)
			{
			}

			public override void ExecuteBodyOnCommThread()
			{
				this.CommunicationAgent.GetInitializedProgrammingService().SetCalFBCFilterDelay(this.Side, this.CommunicationAgent._instruments[this.Side].HiaAudiologyInstrumentHandle, this.CommunicationAgent._instruments[this.Side].AudiologyInstrument);
			}

			// Properties
			public override bool IsWriteTask { get { return false; } }
			public override bool AbortOnWriteFailure { get { return false; } }
		}

		/// <summary>
		/// Connects to a discovered wireless aid on a free side and identifies it, plays a tone a
		/// set number of times at a level derived from an audiogram, and then tears the temporary
		/// connection down again.
		/// </summary>
		[System.Reflection.ObfuscationAttribute(Exclude = true)]
		public class TaskPresentTone : CommunicationAgent.Task
		{
			/// <summary>
			/// Fallback level used when neither the instrument's audiogram nor the office audiogram
			/// yields a pure-tone average; it equals the literal floor applied in CalculateLevel.
			/// </summary>
			private const int DefaultLevel = 70;
			private IProgrammingService _ips;
			private Zenrovio.Dormerex.Audiology.Instrument.IAudiologyIdentityMda _identityMda;
			private Zenrovio.Dormerex.Audiology.Instrument.IFittingMda _fittingMda;
			private WirelessAidDiscoveryInfo _aidDiscoveryInfo;
			private IAudiologyInstrumentHandle _audInstHandle;
			private Zenrovio.Dormerex.Audiology.Instrument.IAudiologyInstrument _audiologyInstrument;
			/// <summary>
			/// Set when the aid is assigned to a side; WaitForConnectionToBeEstablished measures
			/// the timeout from this moment.
			/// </summary>
			private System.DateTime _dateTimeConnectionInitiated;
			/// <summary>
			/// Stays Side.None until StartAidConnection claims a side; the failure handler uses
			/// this to decide whether there is a connection to undo.
			/// </summary>
			private Side _sideUsed;
			/// <summary>
			/// Decremented once per tone played, so it reads zero after a run that finished without
			/// a cancel or an error.
			/// </summary>
			private byte _count;
			private int _additionalLevel;
			private System.Nullable<int> _frequency;
			private System.TimeSpan _interval;
			private System.TimeSpan _duration;
			private System.TimeSpan _connectionTimeout;
			private Audiogram _officeSystemAudiogram;
			private System.AsyncCallback _oneTimeSuccessFailCallback;
			/// <summary>
			/// Set by PresentToneCancel and polled by CheckForCancel between steps.
			/// </summary>
			private bool _presentToneCancelRequest;

			public string ProgrammerHandle { get; set; }

			public TaskPresentTone(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, WirelessAidDiscoveryInfo aidDiscoveryInfo, System.TimeSpan interval, System.TimeSpan duration, System.TimeSpan connectionTimeOut, byte count, int additionalLevel, System.Nullable<int> frequency, Audiogram officeSystemAudiogram, System.AsyncCallback oneTimeSuccessFailCallback)
				: base(userCallback, stateObject, commAgent, aidDiscoveryInfo.Side)
			{
				ProgrammerHandle = _commAgent.ProgrammerHandle;
				// Rejects a count of zero, an extra level outside 0 to 20, a null discovery info,
				// and a zero duration, interval or connection timeout.
				if (count == 0)
				{
					throw new System.ArgumentException("Tone must be presented at least once.", "count");
				}
				_count = count;
				if (additionalLevel < 0 || additionalLevel > 20)
				{
					throw new System.ArgumentOutOfRangeException("additionalLevel", "additionalLevel must be 0 <= additionalLevel <= 20");
				}
				_additionalLevel = additionalLevel;
				if (aidDiscoveryInfo == null)
				{
					throw new System.ArgumentNullException("aidDiscoveryInfo");
				}
				_aidDiscoveryInfo = aidDiscoveryInfo;
				if (duration == System.TimeSpan.Zero)
				{
					throw new System.ArgumentException("Can not present a tone for a duration of zero.", "duration");
				}
				_duration = duration;
				if (interval == System.TimeSpan.Zero)
				{
					throw new System.ArgumentException("Can not present a tone with an interval of zero.", "interval");
				}
				_interval = interval;
				if (connectionTimeOut == System.TimeSpan.Zero)
				{
					throw new System.ArgumentException("A connection takes time to occur; a timeout of 0 is not valid.", "connectionTimeout");
				}
				_connectionTimeout = connectionTimeOut;
				// A missing frequency becomes 3000, so _frequency.Value can be read later without
				// a check.
				if (frequency.HasValue)
				{
					_frequency = frequency;
				}
				else
				{
					_frequency = new System.Nullable<int>(3000);
				}
				_oneTimeSuccessFailCallback = oneTimeSuccessFailCallback;
				_officeSystemAudiogram = officeSystemAudiogram;
			}

			/// <summary>
			/// Only records the request; the running body notices it at its next CheckForCancel and
			/// unwinds through PresentToneCancelled.
			/// </summary>
			public void PresentToneCancel()
			{
				lock (this)
				{
					_presentToneCancelRequest = true;
				}
			}

			public override void ExecuteBodyOnCommThread()
			{
				// The service is fetched once and kept in _ips for all the helper methods.
				_ips = this.CommunicationAgent.GetInitializedProgrammingService();
				try
				{
					// Phase one claims a side, waits for the link, detects and identifies the aid
					// and builds its instrument, then disables the aid's controls while tones
					// play; a timed-out wait becomes PresentToneTimeoutException.
					StartAidConnection();
					CheckForCancel();
					bool connected = WaitForConnectionToBeEstablished();
					CheckForCancel();
					if (connected)
					{
						DetectIdentifyAndCreateInstrument(_aidDiscoveryInfo.AppId);
						_ips.EnableAidControls(_audInstHandle, false);
					}
					else
					{
						throw new PresentToneTimeoutException("Failed to establish a connection with the aid");
					}
				}
				catch (System.Exception ex)
				{
					// Cleanup runs only if a side was claimed: controls are re-enabled best
					// effort, the connection is stopped and the side's instrument removed. The
					// callback fires here because the return or rethrow below skips phase two and
					// its finally block.
					if (_sideUsed != Side.None)
					{
						try
						{
							_ips.EnableAidControls(_audInstHandle, true);
						}
						catch (System.Exception)
						{
						}
						StopAidConnection();
						this.CommunicationAgent.RemoveInstrument(_sideUsed);
					}
					PerformCallBack();
					// A cancel ends the task quietly; any other error, the timeout included,
					// propagates to the caller.
					if (ex is PresentToneCancelled)
					{
						return;
					}
					throw;
				}
				try
				{
					// The level comes from the instrument's audiogram, else the office audiogram,
					// else DefaultLevel. For example, an average of 48 gives 73; with
					// _additionalLevel 10 that becomes 83, which is capped at the playable maximum
					// for the frequency, say 80.
					double level = double.MinValue;
					Zenrovio.Dormerex.Audiology.Instrument.IFittingMdaV1 fittingMda = _audiologyInstrument.FittingMDA as Zenrovio.Dormerex.Audiology.Instrument.IFittingMdaV1;
					Audiogram audiogram = fittingMda.GetAudiogramCopy(true);
					CheckForCancel();
					if (!CalculateLevel(audiogram, _audiologyInstrument.Side, fittingMda.FittingFormula, out level) && !CalculateLevel(_officeSystemAudiogram, _audiologyInstrument.Side, fittingMda.FittingFormula, out level))
					{
						level = DefaultLevel;
					}
					level += _additionalLevel;
					double maximumLevel = GetMaximumPlayableRangeForAFrequency(_frequency.Value);
					if (level > maximumLevel)
					{
						level = maximumLevel;
					}
					// Each pass turns the tone on for _duration, turns it off, then waits
					// _interval. Cancel is checked before the tone starts and after it stops, so a
					// cancel never exits the loop between the on and off calls.
					while (_count > 0)
					{
						CheckForCancel();
						_ips.WirelessPresentTone(_audInstHandle, _audiologyInstrument, true, _frequency.Value, level);
						System.Threading.Thread.Sleep(_duration);
						_ips.WirelessPresentTone(_audInstHandle, _audiologyInstrument, false, _frequency.Value, level);
						CheckForCancel();
						System.Threading.Thread.Sleep((int)_interval.TotalMilliseconds);
						_count--;
					}
				}
				catch (System.Exception ex)
				{
					// A cancel is swallowed here, but the finally block still runs, so cleanup and
					// the callback happen on every exit from phase two.
					if (ex is PresentToneCancelled)
					{
						return;
					}
					throw;
				}
				finally
				{
					// Re-enabling the controls is best effort, so StopAidConnection and
					// RemoveInstrument still run if it fails.
					try
					{
						_ips.EnableAidControls(_audInstHandle, true);
					}
					catch (System.Exception)
					{
					}
					StopAidConnection();
					this.CommunicationAgent.RemoveInstrument(_sideUsed);
					PerformCallBack();
				}
			}

			/// <summary>
			/// Returns false, leaving level at double.MinValue, when the audiogram is null, is not
			/// valid for the side and formula, or lacks any of the three frequencies. A computed
			/// level below 70 is raised to 70: an average of 30 gives 55, which is reported as 70.
			/// </summary>
			private bool CalculateLevel(Audiogram audioGram, Side side, FittingFormula fittingFormula, out double level)
			{
				bool calculated = false;
				level = double.MinValue;
				if (audioGram != null && audioGram.Valid(side, fittingFormula))
				{
					calculated = CalculatePureToneAverage(audioGram.GetATLCurve(side), out level);
					if (calculated && level < 70d)
					{
						level = 70d;
					}
				}
				return calculated;
			}

			/// <summary>
			/// Averages the curve's values at 500, 1000 and 2000, rounding halves away from zero,
			/// then adds 25. Values 40, 45 and 50 average 45 and give 70; values 40, 40 and 41
			/// average 40.33, rounded to 40, giving 65. A missing key, or a value equal to
			/// Constants.INVALID_FREQUENCY_DOUBLE, makes the result false.
			/// </summary>
			private bool CalculatePureToneAverage(AudiogramCurve atlCurve, out double pureToneAverage)
			{
				bool calculated = false;
				pureToneAverage = double.MinValue;
				if (atlCurve.ContainsKey(500) && atlCurve[500].Value != Constants.INVALID_FREQUENCY_DOUBLE
					&& atlCurve.ContainsKey(1000) && atlCurve[1000].Value != Constants.INVALID_FREQUENCY_DOUBLE
					&& atlCurve.ContainsKey(2000) && atlCurve[2000].Value != Constants.INVALID_FREQUENCY_DOUBLE)
				{
					pureToneAverage = System.Math.Round((atlCurve[500].Value + atlCurve[1000].Value + atlCurve[2000].Value) / 3d, 0, System.MidpointRounding.AwayFromZero);
					pureToneAverage = pureToneAverage + 25d;
					calculated = true;
				}
				return calculated;
			}

			/// <summary>
			/// Claims the side that GetUnconnectedSide returns and assigns the aid's connection
			/// address to it. When no side is free, _sideUsed stays None and AudiologyException is
			/// thrown, which makes the failure handler skip connection cleanup.
			/// </summary>
			private void StartAidConnection()
			{
				_sideUsed = this.CommunicationAgent.GetUnconnectedSide();
				if (_sideUsed != Side.None)
				{
					_ips.AssignAidToASide(_sideUsed, _aidDiscoveryInfo.ConnectionAddress);
					_dateTimeConnectionInitiated = System.DateTime.Now;
					return;
				}
				throw new AudiologyException("There are no open connections available to present tone to the desired aid");
			}

			/// <summary>
			/// Errors while stopping are swallowed, so the cleanup paths that call this carry on to
			/// RemoveInstrument and the callback.
			/// </summary>
			private void StopAidConnection()
			{
				try
				{
					_ips.StopOneConnection(_aidDiscoveryInfo.ConnectionAddress);
				}
				catch
				{
				}
			}

			/// <summary>
			/// Polls IsInstrumentConnected until it reports true or the time since
			/// _dateTimeConnectionInitiated reaches _connectionTimeout, sleeping a fifth of the
			/// timeout between polls: a 10 second timeout polls every 2000 ms, about five times.
			/// Cancel is checked before each sleep.
			/// </summary>
			private bool WaitForConnectionToBeEstablished()
			{
				bool connected = false;
				int sleepInterval = (int)(_connectionTimeout.TotalMilliseconds / 5d);
				while (!connected && (System.DateTime.Now - _dateTimeConnectionInitiated).CompareTo(_connectionTimeout) < 0)
				{
					if (_ips.IsInstrumentConnected(_sideUsed))
					{
						connected = true;
					}
					else
					{
						CheckForCancel();
						System.Threading.Thread.Sleep(sleepInterval);
					}
				}
				return connected;
			}

			/// <summary>
			/// An appID of 0 is passed to Detect as null rather than as an id. Detect, Identify and
			/// the product check run in this order because each needs the previous result, and
			/// cancel is checked between the service calls.
			/// </summary>
			private void DetectIdentifyAndCreateInstrument(int appID)
			{
				System.Version version;
				System.Nullable<int> applicationId = default(System.Nullable<int>);
				if (appID != 0)
				{
					applicationId = new System.Nullable<int>(appID);
				}
				_audInstHandle = _ips.Detect(_sideUsed, applicationId);
				CheckForCancel();
				_identityMda = _ips.Identify(_audInstHandle, out _fittingMda, out version, Zenrovio.Framework.FirmwareDefinitionType.Default);
				CheckForCancel();
				VerifyProductIsSupported(_identityMda);
				// The handle is cast to IFirmwareDefinitionHandle to reach the firmware definition
				// support that builds the instrument; the result is used for level calculation and
				// tone playback.
				_audiologyInstrument = ((IFirmwareDefinitionHandle)_audInstHandle).FirmwareDefinitionSupport.CreateInstrument(_audInstHandle, _identityMda);
			}

			/// <summary>
			/// Throws UnrecognizedCircuitException when the product family id equals any value of
			/// NoLongerSupportedProductFamilyIDs, and ArgumentException when Identify returned
			/// null.
			/// </summary>
			private void VerifyProductIsSupported(Zenrovio.Dormerex.Audiology.Instrument.IAudiologyIdentityMda identityMda)
			{
				if (identityMda != null)
				{
					int productFamilyId = ((Zenrovio.Dormerex.Audiology.Instrument.IAudiologyIdentityMdaV1)identityMda).ProductFamilyId;
					foreach (NoLongerSupportedProductFamilyIDs unsupportedId in System.Enum.GetValues(typeof(NoLongerSupportedProductFamilyIDs)))
					{
						if (productFamilyId == (int)unsupportedId)
						{
							throw new Zenrovio.Dormerex.Audiology.Instrument.UnrecognizedCircuitException("This is a ProductFamilyID that we no longer support.");
						}
					}
				}
				else
				{
					throw new System.ArgumentException("Identify MDA is NULL");
				}
			}

			/// <summary>
			/// Starts the one-time callback asynchronously through BeginInvoke, passing this task
			/// as the result. Any exception from starting the call is logged and swallowed, so it
			/// does not replace the task's own outcome.
			/// </summary>
			private void PerformCallBack()
			{
				try
				{
					if (_oneTimeSuccessFailCallback != null)
					{
						_oneTimeSuccessFailCallback.BeginInvoke(this, null, null);
					}
				}
				catch
				{
					Zenrovio.Framework.Logging.BasicLogManager.GetLogger(base.GetType()).SwallowedExceptionDebug(1, "");
				}
			}

			/// <summary>
			/// Turns a pending cancel request into PresentToneCancelled, which
			/// ExecuteBodyOnCommThread catches and treats as a quiet exit.
			/// </summary>
			private void CheckForCancel()
			{
				if (_presentToneCancelRequest)
				{
					throw new PresentToneCancelled();
				}
			}

			/// <summary>
			/// Reads the in-situ playable range for the instrument configuration, trims each value
			/// to a multiple of five, and returns the value stored at exactly this frequency. A
			/// frequency that is not a key throws ArgumentException.
			/// </summary>
			private double GetMaximumPlayableRangeForAFrequency(int frequency)
			{
				double maximumLevel = 0d;
				Curve playableRange;
				Curve otherRange;
				Curve roundedRange = new Curve();
				(_audiologyInstrument as Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.HIAInstrument).GetRawPlayableRangesForInSituByInstrumentConfig(out playableRange, out otherRange);
				for (int index = 0; index < playableRange.Count; index++)
				{
					roundedRange.Add(playableRange.Keys[index], RoundToTheNearestMultipleOfFive(playableRange.Values[index]));
				}
				if (!roundedRange.TryGetValue(frequency, out maximumLevel))
				{
					throw new System.ArgumentException("Frequency provided as input is not found in the playable range collection.");
				}
				return maximumLevel;
			}

			/// <summary>
			/// Subtracts the remainder, so 83 becomes 80 and 79.5 becomes 75; because % keeps the
			/// sign of the input, -7 becomes -5.
			/// </summary>
			private static double RoundToTheNearestMultipleOfFive(double input)
			{
				double remainder = input % 5d;
				return input - remainder;
			}

			// Properties
			public override bool IsWriteTask { get { return false; } }
			public override bool AbortOnWriteFailure { get { return false; } }
		}

		[System.Reflection.ObfuscationAttribute(Exclude = true)]
		internal class TaskToneSequenceGeneration : CommunicationAgent.Task
		{
			private ToneSequence _toneSequence;

			/// <summary>
			/// Keeps the tone sequence for GenerateToneSequence and raises the task's priority to
			/// High.
			/// </summary>
			public TaskToneSequenceGeneration(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, ToneSequence toneSequence)
				: base(userCallback, stateObject, commAgent, side)
			{
				Priority = TaskPriority.High;
				_toneSequence = toneSequence;
			}

			public override void ExecuteBodyOnCommThread()
			{
				Instrument instrument = this.CommunicationAgent._instruments[this.Side];
				this.CommunicationAgent.GetInitializedProgrammingService().GenerateToneSequence(this.Side, instrument.HiaAudiologyInstrumentHandle, instrument.AudiologyInstrument, _toneSequence);
			}

			// Properties
			public override bool IsWriteTask { get { return false; } }
			public override bool AbortOnWriteFailure { get { return false; } }
		}

		[System.Reflection.ObfuscationAttribute(Exclude = true)]
		internal class TaskStopCustomToneGeneration : CommunicationAgent.Task
		{
			public TaskStopCustomToneGeneration(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
				: base(userCallback, stateObject, commAgent, side)
			{
				Priority = TaskPriority.High;
			}

			public override void ExecuteBodyOnCommThread()
			{
				Instrument instrument = this.CommunicationAgent._instruments[this.Side];
				this.CommunicationAgent.GetInitializedProgrammingService().StopCustomTone(this.Side, instrument.HiaAudiologyInstrumentHandle, instrument.AudiologyInstrument);
			}

			// Properties
			public override bool IsWriteTask { get { return false; } }
			public override bool AbortOnWriteFailure { get { return false; } }
		}

		/// <summary>
		/// Runs feedback-canceller initialization for one side or both through an orchestrator in
		/// the programming service, then on the main thread updates the model and writes the
		/// fitting data back.
		/// </summary>
		[System.Reflection.ObfuscationAttribute(Exclude = true)]
		internal class TaskFeedbackCanceller2 : CommunicationAgent.Task
		{
			private readonly double[] _frontMicResponseOverride;
			private readonly double[] _rearMicResponseOverride;
			/// <summary>
			/// Set when a cancel arrives before the orchestrator exists; it is checked under the
			/// same lock when execution starts.
			/// </summary>
			private bool _fbcCancelRequest;

			/// <summary>
			/// Convenience form with no front or rear microphone response overrides.
			/// </summary>
			public TaskFeedbackCanceller2(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
				: this(userCallback, stateObject, commAgent, side, null, null)
			{
			}

			public TaskFeedbackCanceller2(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side, double[] frontMicResponseOverride, double[] rearMicResponseOverride)
				: base(userCallback, stateObject, commAgent, side)
			{
				_frontMicResponseOverride = frontMicResponseOverride;
				_rearMicResponseOverride = rearMicResponseOverride;
			}

			/// <summary>
			/// The lock makes this check-and-cancel atomic with orchestrator creation in
			/// ExecuteBodyOnCommThread. Either the orchestrator already exists and is cancelled
			/// directly, or the flag is set before execution checks it.
			/// </summary>
			public void FBCInitializationCancel()
			{
				IProgrammingService service = null;
				service = this.CommunicationAgent.GetInitializedProgrammingService();
				lock (this)
				{
					if (service.ValidFBCInitializationOrch())
					{
						service.CancelFBCInitializationOrch();
						return;
					}
					_fbcCancelRequest = true;
				}
			}

			public override void ExecuteBodyOnCommThread()
			{
				IAudiologyInstrumentHandle rightHandle = null;
				IAudiologyInstrumentHandle leftHandle = null;
				IProgrammingService service = null;
				service = this.CommunicationAgent.GetInitializedProgrammingService();
				lock (this)
				{
					if (_fbcCancelRequest)
					{
						throw new FBCInitCancelException(this.Side, "FBC Initialization process cancelled before starting execution.");
					}
					// A handle is null for a side the task does not cover, or for a side whose
					// CrosBiCrosDeviceType is Transmitter.
					rightHandle = GetFBCAudiologyInstrumentHandle(Side.Right);
					leftHandle = GetFBCAudiologyInstrumentHandle(Side.Left);
					// The orchestrator is created from the right handle when there is one,
					// otherwise from the left; with neither, there is nothing to initialize and an
					// ArgumentException is thrown.
					if (rightHandle != null)
					{
						service.CreateFBCInitializationOrch(rightHandle);
					}
					else if (leftHandle != null)
					{
						service.CreateFBCInitializationOrch(leftHandle);
					}
					else
					{
						throw new System.ArgumentException("Invalid side argument for TaskFeedbackCanceller2.");
					}
				}
				// Runs outside the lock so FBCInitializationCancel can take it and cancel the
				// orchestrator while initialization is in progress; either handle may be null
				// here.
				service.RunFBCInitializationOrch(rightHandle, leftHandle, _frontMicResponseOverride, _rearMicResponseOverride);
			}

			private IAudiologyInstrumentHandle GetFBCAudiologyInstrumentHandle(Side side)
			{
				if (this.Side != Side.Both && this.Side != side)
				{
					return null;
				}
				Instrument instrument = this.CommunicationAgent._instruments[side];
				if (instrument.AudiologyInstrument.CrosBiCrosDeviceType == Zenrovio.Dormerex.Audiology.Definition.CrosBiCrosDeviceType.Transmitter)
				{
					return null;
				}
				return instrument.HiaAudiologyInstrumentHandle;
			}

			/// <summary>
			/// Right is processed before left, and each side is skipped unless the task covered it.
			/// </summary>
			public override void PostProcessOnMainThread()
			{
				PostProcessSideOnMainThread(Side.Right);
				PostProcessSideOnMainThread(Side.Left);
			}

			private void PostProcessSideOnMainThread(Side sideToPostProcess)
			{
				if (this.Side == Side.Both || this.Side == sideToPostProcess)
				{
					IProgrammingService service = this.CommunicationAgent.GetInitializedProgrammingService();
					Zenrovio.Dormerex.Audiology.Instrument.IAudiologyInstrument audiologyInstrument = this.CommunicationAgent._instruments[sideToPostProcess].AudiologyInstrument;
					Instrument instrument = this.CommunicationAgent._instruments[sideToPostProcess];
					// The taper is adjusted and the MSG curves are saved before the fitting data
					// is written below.
					service.AdjustFBCInitializationTaper(audiologyInstrument);
					audiologyInstrument.Model.SaveMSGCurves();
					service.UpdateMusicAdaptationSettings(audiologyInstrument);
					Zenrovio.Dormerex.Audiology.Instrument.IFittingMdaV1 fittingMda = (Zenrovio.Dormerex.Audiology.Instrument.IFittingMdaV1)audiologyInstrument.FittingMDA;
					// For the Infant or Child pediatric group, on firmware that needs FBC
					// initialization configuration, a calibrated filter delay request is started
					// for this side without waiting for it.
					if (instrument.FirmwareDefinitionSupport.IsFBCInitializationConfigurationNeeded())
					{
						if (fittingMda.PediatricGroup == PediatricGroup.Infant || fittingMda.PediatricGroup == PediatricGroup.Child)
						{
							_commAgent.BeginSetCalFBCFilterDelay(null, null, sideToPostProcess);
						}
					}
					if (fittingMda != null)
					{
						// The AFI state is marked valid before the write, so the fitting MDA
						// written below carries it.
						fittingMda.AFIStateIsValid = true;
						WriteTransactionInstructions instructions;
						IInstrumentWriteTransaction transaction;
						System.IAsyncResult asyncResult;
						// With per-memory initialization, memory indices 1 to 5 add Memory2 to
						// Memory6 parameters; index 0 and any other index add nothing beyond the
						// fitting MDA. Memories with indices 0, 1 and 3 write FittingMda,
						// Memory2Parameters and Memory4Parameters.
						if (audiologyInstrument.Definition.SupportsAudiologyFeature(Zenrovio.Dormerex.Audiology.Definition.AudiologyFeature.FBCInitializationPerMemory))
						{
							InstrumentContentTypes contentTypes = InstrumentContentTypes.FittingMda;
							foreach (Zenrovio.Dormerex.Audiology.Instrument.IMemory memory in audiologyInstrument.GetAllMemories())
							{
								switch (memory.MemoryIndex)
								{
									case 1:
										contentTypes |= InstrumentContentTypes.Memory2Parameters;
										break;
									case 2:
										contentTypes |= InstrumentContentTypes.Memory3Parameters;
										break;
									case 3:
										contentTypes |= InstrumentContentTypes.Memory4Parameters;
										break;
									case 4:
										contentTypes |= InstrumentContentTypes.Memory5Parameters;
										break;
									case 5:
										contentTypes |= InstrumentContentTypes.Memory6Parameters;
										break;
								}
							}
							instructions = new WriteTransactionInstructions(sideToPostProcess, contentTypes, InstrumentWriteOptions.VolatileAndNonVolatile);
						}
						else
						{
							instructions = new WriteTransactionInstructions(sideToPostProcess, InstrumentContentTypes.FittingMda, InstrumentWriteOptions.VolatileAndNonVolatile);
						}
						// EndWriteTransaction blocks until the write completes, so post-processing
						// does not return before the data is on the instrument.
						transaction = _commAgent.CaptureInstrumentWriteTransaction(instructions);
						asyncResult = _commAgent.BeginWriteTransaction(transaction, null, null, true);
						_commAgent.EndWriteTransaction(asyncResult);
					}
				}
			}

			// Properties
			public override bool IsWriteTask { get { return false; } }
			public override bool AbortOnWriteFailure { get { return false; } }
		}

		[System.Reflection.ObfuscationAttribute(Exclude = true)]
		internal class TaskClearFeedbackCancellerData : CommunicationAgent.Task
		{
			public TaskClearFeedbackCancellerData(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
				: base(userCallback, stateObject, commAgent, side)
			{
			}

			/// <summary>
			/// Resets initialization, then clears the canceller data, then the MSG data on the
			/// instrument, in that order.
			/// </summary>
			public override void ExecuteBodyOnCommThread()
			{
				Instrument instrument = this.CommunicationAgent._instruments[this.Side];
				IProgrammingService service = this.CommunicationAgent.GetInitializedProgrammingService();
				service.ResetFBCInitialization(this.Side, instrument.HiaAudiologyInstrumentHandle, instrument.AudiologyInstrument);
				service.ClearFeedbackCancellerData(this.Side, instrument.HiaAudiologyInstrumentHandle, instrument.AudiologyInstrument);
				service.ClearFBCMSGData(this.Side, instrument.AudiologyInstrument, instrument.HiaAudiologyInstrumentHandle);
			}

			/// <summary>
			/// Follows the clear on the main thread by adjusting the taper and clearing the model's
			/// MSG curves.
			/// </summary>
			public override void PostProcessOnMainThread()
			{
				Instrument instrument = this.CommunicationAgent._instruments[this.Side];
				this.CommunicationAgent.GetInitializedProgrammingService().AdjustFBCInitializationTaper(instrument.AudiologyInstrument);
				instrument.AudiologyInstrument.Model.ClearMSGCurves();
			}

			// Properties
			public override bool IsWriteTask { get { return false; } }
			public override bool AbortOnWriteFailure { get { return false; } }
		}

		[System.Reflection.ObfuscationAttribute(Exclude = true)]
		internal partial class TaskRealEarMeasurement : CommunicationAgent.Task
		{
			/// <summary>
			/// Set when a cancel arrives while no REM orchestrator is valid.
			/// </summary>
			private bool _remCancelRequest;

			public TaskRealEarMeasurement(System.AsyncCallback userCallback, object stateObject, CommunicationAgent commAgent, Side side)
				: base(userCallback, stateObject, commAgent, side)
			{
			}

			/// <summary>
			/// Under the task lock, cancels a valid REM orchestrator directly; otherwise it records
			/// the request in _remCancelRequest.
			/// </summary>
			public void RealEarMeasurementCancel()
			{
				IProgrammingService service = this.CommunicationAgent.GetInitializedProgrammingService();
				lock (this)
				{
					if (service.ValidREMOrchestrator())
					{
						service.CancelREMOrchestrator();
						return;
					}
					_remCancelRequest = true;
				}
			}

			// Properties
			public override bool IsWriteTask { get { return false; } }
			public override bool AbortOnWriteFailure { get { return false; } }
		}
	}
}
