using System;
using System.Collections.Generic;
using System.Threading;
using System.Timers;
using Zenrovio.Framework;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Communications;
using Zenrovio.Dormerex.Audiology.CommunicationsBase.Hia;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.HardwareProgrammer;
using Zenrovio.Programming.Communication;
using evlaLio.Common;
using Constants = evlaLio.Common.Constants;
using Side = Zenrovio.Dormerex.Audiology.Side;
using ProgrammerException = Zenrovio.Dormerex.HardwareProgrammer.ProgrammerException;
using AudiologyFeature = Zenrovio.Dormerex.Audiology.Definition.AudiologyFeature;
using Timer = System.Timers.Timer;

namespace evlaLio.Audiology
{
	//
	// Class
	//
	public class InstrumentWriter
	{
		readonly CommunicationAgent _agent;
		readonly HIAProgrammingService _programmingService;
		readonly FittingSide _side;
		IBluetoothConnection _p;

		List<InstrumentContentTypes> _memoriesRead; // keep track of what we've already read for memory changes so we don't read twice
		bool _ludicrousSpeedTimerElapsed; // keeps track of Ludicrous Speed timeout/cutoff
		readonly Timer _ludicrousSpeedTimer; // System timer to try and accomplish the 1.75 minute timeout for encompassing LS calls. I don't feel great about this, but Data SQLite didn't either.

        // Auto Stream Switch and ANCS flags may get written to different memory locations for different instruments, determine this in the constructor based on platform and set accordingly.
        InstrumentContentTypes _autoStreamSwitchContentType;
        InstrumentContentTypes _ancsContentTypes;

		//
		// Constructors
		//
		internal InstrumentWriter(FittingSide side)
		{
			_memoriesRead = new List<InstrumentContentTypes>();

			// Only a single side is accepted; FittingSide.Both is rejected here even though
			// ToAudSide can map it.
			if (!side.Equals(FittingSide.Right) && !side.Equals(FittingSide.Left))
			{
				throw new ArgumentException("Parameter Error. FittingSide must be Right or Left.", side.ToString());
			}

			// If we had non-single-sided ear picking, we'd have to check what Edit Mode was Enabled or Disabled and use FittingSide.Both 
			_side = side;
			_ludicrousSpeedTimerElapsed = true;
			// 105000 ms is 1.75 minutes; AutoReset is false so Elapsed fires once per Start.
			_ludicrousSpeedTimer = new Timer(105000);
			_ludicrousSpeedTimer.AutoReset = false;
			_ludicrousSpeedTimer.Elapsed += (sender,
				e) =>
			{
				ResetLudicrousSpeedTimer();
			};

			// Only the first detected programmer is used; this indexing throws if Detect returns
			// an empty result.
			var handle = ProgrammerDetector.Detect();
			_programmingService = new HIAProgrammingService(handle[0].ToString());
			_programmingService.Open();
			// The agent shares the already opened programming service, so the Open call must come
			// first.
			_agent = new CommunicationAgent(CommunicationsLibrary.BLEProgrammerLib, handle[0].ToString(), CommunicationAgentThreadedState.SingleThreaded, true, _programmingService, FirmwareDefinitionType.Hia);
		}

		// Method called after 105 second timeout after entering Ludicrous Speed calls 
		void ResetLudicrousSpeedTimer()
		{
			// Allow ludicrous speed calls afterwards for 105 seconds
			_ludicrousSpeedTimerElapsed = true;
			_ludicrousSpeedTimer.Stop();
		}

		internal IAudiologyInstrument CreateInstrument(IBluetoothConnection p)
		{
			var audSide = _side.ToAudSide();

			// Identify and CreateInstrument only run once the programmer reports a successful
			// connection on this side; otherwise InstrumentNotRespondingException is thrown.
			_agent.GetCurrentProgrammerStatus();
			if (_agent.GetCurrentInstrumentConnectionStatus(audSide) != InstrumentConnectionStatus.Connected)
			{
				throw new InstrumentNotRespondingException("Programmer exception: Not able to get handle to instrument");
			}
			_agent.Identify(audSide);

			// The content types must be set before any read or write, because until then both
			// fields hold the enum default.
			var instrument = _agent.CreateInstrument(audSide);
            SetAutoStreamSwitchMemoryBlockType(instrument);
            SetANCSMemoryBlockType(instrument);
			return instrument;
		}

        // Figure out whether we should read / write Auto Stream Enable Flag to Global Param or AS Enable Flag memory block
        void SetAutoStreamSwitchMemoryBlockType(IAudiologyInstrument instrument)
        {
            // If the platform id is as least logan/tesla+, use global params
            if (((HIAInstrument)instrument).FirmwareConfig.PlatformID >= Constants.TeslaFirmware)
            {
                _autoStreamSwitchContentType = InstrumentContentTypes.GlobalParameters;
            } else {
                _autoStreamSwitchContentType = InstrumentContentTypes.AutoStreamEnableFlag;
            }
        }

        void SetANCSMemoryBlockType(IAudiologyInstrument instrument)
        {
            // If it's a Ludicrous/Mobile/ANC Hearing Aid
            if (((HIAInstrument)instrument).Definition.SupportsAudiologyFeature(AudiologyFeature.ANCSLudicrous)) {
                _ancsContentTypes = InstrumentContentTypes.GlobalParameters | InstrumentContentTypes.MobileIndicatorBlocks;
            } else {
                _ancsContentTypes = InstrumentContentTypes.GlobalParameters;
            }
        }

		internal void PlayTone(IndicatorTone tone)
		{
			ToneSequence sequence;
			switch (tone)
			{
				case IndicatorTone.Social:
					sequence = ToneSequence.App_Repeat;
					break;
				case IndicatorTone.Schedule:
					sequence = ToneSequence.App_Repeat_Soft;
					break;
				case IndicatorTone.Email:
					sequence = ToneSequence.App_LowHigh_Repeat;
					break;
				case IndicatorTone.Phone:
					sequence = ToneSequence.PhoneAlert;
					break;
				default:
					// Shouldn't happen
					return;
			}

			var instr = _agent.GetInstrument(_side.ToAudSide());
			_programmingService.GenerateToneSequence(_side.ToAudSide(), instr.HiaAudiologyInstrumentHandle, instr.AudiologyInstrument, sequence);
		}

		internal void PlayPhoneToneRepeat()
		{
			_programmingService.PlayToneRepeat(GetAudiologyHandle(), ToneSequence.PhoneAlert);
		}

		internal void TestAndFixKeyStoreIfNeeded()
		{
			try
			{
				// A return value of -1 means no pairing issue was found; any other value is logged
				// and reported with the side and pairing count.
				var retVal = _programmingService.CheckAndFixInvalidBLEPairingData(GetAudiologyHandle(), _agent.GetInstrument(_side.ToAudSide()).AudiologyInstrument);

				//dont send anything to appcenter unless theres an issue to report. We would have missed several pairing count issues otherwise
				if (retVal > -1)//dont send anything for -1 which is legitimately no issue
				{
                    evlaLio.Common.Logger.Error($"BLE Pairing Error detected in keystore for side {_side.ToString()} with pairing count of {retVal} ");
					var values = new Dictionary<string, string>
					{
						{ "Side", _side.ToString() },
						{ "PairingCount", retVal.ToString() }
					};
                    Logger.AnalyticsEvent("BleKeystoreError", values);
				}
			}
			catch (Exception e)
			{
				Logger.Debug("Exception thrown in KeyStore fix is " + e.Message + e.StackTrace);
			}
		}

		internal void StartFittingSession()
		{
			// Disable Volume Control and Image Button
			_programmingService.EnableAidControls(GetAudiologyHandle(), false);
		}

		internal void EndFittingSession()
		{
			// Enable Volume Control and Image Button
			_programmingService.EnableAidControls(GetAudiologyHandle(), true);
		}

		internal void StartLudicrousSpeed()
		{
			// Disable Battery readings (Voltage Watchdog Flag, Average Battery Volts, and Minimum Battery Volts)
			// Does nothing in C# SDK
		}

		internal void EndLudicrousSpeed()
		{
			// Enable Battery readings (Voltage Watchdog Flag, Average Battery Volts, and Minimum Battery Volts)
			// Does nothing in C# SDK
		}

		internal void ConnectWithAids(IBluetoothConnection p, CancellationToken cancellationToken)
		{
			// Later writes return early when this connection is not connected, so this must be set
			// before any write; until then _p is null.
			_p = p;
			// If we are in unilateral or connected to the non-FR aid in bilateral/nonlocked, connect with the right aid
			if (_side == FittingSide.Right)
			{
				_programmingService.ConnectRetrievedAidsToCBProgrammer(p, null, cancellationToken);
			}
			else
			{
				_programmingService.ConnectRetrievedAidsToCBProgrammer(null, p, cancellationToken);
			}
		}

		InstrumentContentTypes GetMemoryType(int memoryIndex)
		{
			switch (memoryIndex)
			{
				case 0:
					return InstrumentContentTypes.Memory1Parameters;
				case 1:
					return InstrumentContentTypes.Memory2Parameters;
				case 2:
					return InstrumentContentTypes.Memory3Parameters;
				case 3:
					return InstrumentContentTypes.Memory4Parameters;
				case 4:
					return InstrumentContentTypes.Memory5Parameters;
				case 5:
					return InstrumentContentTypes.Memory6Parameters;
				default:
					Logger.Debug("GetMemoryType memoryIndex is " + memoryIndex);
					return InstrumentContentTypes.None;
			}
		}

		//
		// Reads
		//
		internal void ReadMemoryBlock(int memoryIndex)
		{
			var memoryType = GetMemoryType(memoryIndex);

			// A memory index already read in this session is skipped, and so is an index outside
			// 0..5 once None has been recorded, so each block is read at most once until the list
			// is cleared.
			if (_memoriesRead.Contains(memoryType))
			{
				return;
			}

			using (BeginSSITransaction())
			{
				Read(memoryType);
			}

			// The block is recorded only after the read returns; a
			// HearingAidCommunicationException from Read leaves it unrecorded so a later call
			// tries again.
			_memoriesRead.Add(memoryType);
		}

		// Fitting receiver is the only thing that reads active!
		internal void ReadForCSMWriteInitialization()
		{
			Read(InstrumentContentTypes.ActiveMemory);
		}

		// Reads memory block and active memory to send over to binding. UI must call this BEFORE memory index is changed, otherwise we will read bad data from active memory block
		// WHY? Because sound processing watch dog resets. MEMORY PROGRAM GUY IS THAT!!
		internal void ReadForSoundpoint(int memoryIndex)
		{
			// Active memory and subjective space data are read together, outside a fitting
			// session; the caller must do this before switching the memory index.
			var readType = InstrumentContentTypes.ActiveMemory | InstrumentContentTypes.SubjectiveSpaceData;
			StartLudicrousSpeed();
			Read(readType);

			ReadMemoryBlock(memoryIndex);
		}

		// Make sure to call this after ClearReadMemories for the first time in a valid read memory session!
		internal void ReadForMemoryChanges(List<int> memoryIndexList, IAudiologyInstrument instrument)
		{
			var readType = InstrumentContentTypes.None;

			foreach (var mi in memoryIndexList)
			{
				var memoryType = GetMemoryType(mi);
				// For Memory Set Up, we need to make sure to NOT read stuff we already read for sound processing (mainly just the active memory block)
				if (_memoriesRead.Contains(memoryType))
				{
					continue;
				}
				// The new blocks are OR-ed into one flags value so they all travel in a single
				// read transaction along with the fitting and global blocks added below.
				readType |= memoryType;
				// Recorded before the read runs, so if the read fails these blocks are not read
				// again in this session.
				_memoriesRead.Add(memoryType);
			}

			readType |= InstrumentContentTypes.FittingMda | InstrumentContentTypes.GlobalParameters;

			// Only ANCS aids at the moment support this, jaguar doesn't
			if (((HIAInstrument)instrument).Definition.SupportsAudiologyFeature(AudiologyFeature.ANCSLudicrous))
			{
				readType |= InstrumentContentTypes.MobileIndicatorBlocks;
			}

			using (BeginSSITransaction())
			{
				// Passing true asks the read to refresh EEPROM from RAM; the other reads use the
				// default false.
				Read(readType, true);
			}
		}

		internal void ReadForAutoStreamState()
		{
            // Already read for Auto Stream Enable Flag, return.
            if (_autoStreamSwitchContentType == InstrumentContentTypes.GlobalParameters) {
                return;
            }
			using (BeginSSITransaction())
			{
				Read(InstrumentContentTypes.AutoStreamEnableFlag);
			}
		}

        void Read(InstrumentContentTypes types, bool UpdateEEPROMfromRAM = false)
		{
			try
			{
				var what = types;
				var instructions = new ReadTransactionInstructions(_side.ToAudSide(), what, UpdateEEPROMfromRAM);
				var transaction = _agent.ReadTransaction(instructions);
				// Only ProgrammerException reaches the caller, as
				// HearingAidCommunicationException; any other exception from the read or apply is
				// swallowed, so a caller cannot tell a completed read from one that stopped
				// partway.
				_agent.ApplyReadTransaction(transaction);
			}
			catch (ProgrammerException)
			{
				throw new HearingAidCommunicationException();
			}
			//HARMLESS! Happens when Read operation still completes and transaction isn't committed
			catch (Exception)
			{
			}

		}

		//
		// Writes
		//
		internal void WriteAutoStreamEnableFlag()
		{
			if (!_p.IsConnected)
			{
				return;
			}

			var writeOption = InstrumentWriteOptions.EEPROM | InstrumentWriteOptions.DeviceReset;
			var typesToWrite = _autoStreamSwitchContentType;

			using (BeginSSITransaction())
			{
				CaptureAndWriteTransaction(writeOption, typesToWrite);
			}
		}

		internal void WriteMemoryBlock(int memoryIndex, bool refresh = false, CancellationToken cancellationToken = default(CancellationToken))
		{
			if (!_p.IsConnected)
			{
				return;
			}

			// Cancellation is checked before the write transaction starts; once the transaction
			// begins it is not interrupted.
			if (cancellationToken != default(CancellationToken) && cancellationToken.IsCancellationRequested)
			{
				return;
			}

			var typeToWrite = GetMemoryType(memoryIndex);
			var writeOption = InstrumentWriteOptions.EEPROM | InstrumentWriteOptions.DeviceReset;

			if (cancellationToken != default(CancellationToken) && cancellationToken.IsCancellationRequested)
			{
				return;
			}

			using (BeginSSITransaction())
			{
				CaptureAndWriteTransaction(writeOption, typeToWrite);
			}

			// Both write types write to active, so we don't need to explicitly write!
			if (refresh)
			{
				_programmingService.ActivateMemory(GetAudiologyHandle(), _agent.GetInstrument(_side.ToAudSide()).AudiologyInstrument, memoryIndex);
			}
		}

		internal void WriteNoiseManagement(int memoryIndex, bool refresh = false, CancellationToken cancellationToken = default(CancellationToken))
		{
			if (!_p.IsConnected)
			{
				return;
			}
			if (cancellationToken != default(CancellationToken) && cancellationToken.IsCancellationRequested)
			{
				return;
			}

			var typeToWrite = GetMemoryType(memoryIndex);
			var writeOption = InstrumentWriteOptions.EEPROM | InstrumentWriteOptions.DeviceReset;

			StartLudicrousSpeed();

			if (cancellationToken != default(CancellationToken) && cancellationToken.IsCancellationRequested)
			{
				return;
			}

			using (BeginSSITransaction())
			{
				CaptureAndWriteTransaction(writeOption, typeToWrite);
			}

			// Both write types write to active, so we don't need to explicitly write!
			if (refresh)
			{
				_programmingService.ActivateMemory(GetAudiologyHandle(), _agent.GetInstrument(_side.ToAudSide()).AudiologyInstrument, memoryIndex);
			}

			EndLudicrousSpeed();
		}

		// Only for ANCS Aids (Tesla with specific firmware on one memory block OR Mercury/Jaguar)
		internal void WriteANCSChanges(CancellationToken cancellationToken = default(CancellationToken))
		{
			if (!_p.IsConnected)
			{
				return;
			}

			var writeOption = InstrumentWriteOptions.EEPROM | InstrumentWriteOptions.DeviceReset;
            var typeToWrite = _ancsContentTypes;

			if (cancellationToken != default(CancellationToken) && cancellationToken.IsCancellationRequested)
			{
				return;
			}

			using (BeginSSITransaction())
			{
				CaptureAndWriteTransaction(writeOption, typeToWrite); // glob param + mobile indicator
			}
		}

        private IAudiologyInstrumentHandle GetAudiologyHandle()
		{
			return _agent.GetInstrument(_side.ToAudSide()).HiaAudiologyInstrumentHandle;
		}

		internal void DoSubjectiveSpaceWrite()
		{
			var writeOption = InstrumentWriteOptions.EEPROM | InstrumentWriteOptions.SessionVolume;
			StartLudicrousSpeed();
			// This write runs without BeginSSITransaction, so the aid's controls stay enabled
			// during it.
			CaptureAndWriteTransaction(writeOption, InstrumentContentTypes.SubjectiveSpaceData);
		}

		internal void RAMActiveWrite()
		{
			try
			{
				// Writes only the active memory in RAM; the false argument is passed as-is to the
				// agent.
				_agent.WriteActiveMemoryTransaction(_side.ToAudSide(), false);

			}
			//WriteActiveMemoryTransaction can return InvalidOperationException or Programmer Exception due to invalid state. This is a temporary fix until Hearing Systems can return a different exception
			catch (ProgrammerException e)
			{
				throw new InstrumentNotRespondingException("Programmer exception", e);
			}
			catch (InvalidOperationException e)
			{
				throw new InstrumentNotRespondingException("invalid operation exception", e);
			}
		}

		// REALLY don't use this for any other memory type!
		internal void CustomStreamingMemoryWrite(CancellationToken cancellationToken = default(CancellationToken))
		{
			// Custom Streaming Memory Parameters write to active ONLY! No internal data strutures to the memory block! For Mercury, UC_MA memory will be activated. For all other ludi/anc mobile/mobile 3.0/streaming aids, this goes to Mobile_MA memory
			//The DLL handles invalid operation exception by sending an InstrumentNotRespondingException to let the app know that this operation wasn't completed properly
			_agent.WriteActiveMemoryTransaction(_side.ToAudSide(), false);
		}

		internal void CustomMemoryWrite(CancellationToken cancellationToken = default(CancellationToken))
		{
			if (!_p.IsConnected)
			{
				return;
			}

			if (cancellationToken != default(CancellationToken) && cancellationToken.IsCancellationRequested)
			{
				return;
			}
			//custom streaming aids write to memory5 as a sketchy method to get this write to actually stick.
			var writeOption = InstrumentWriteOptions.EEPROM | InstrumentWriteOptions.DeviceReset;
			// Memory 5 is always the target, no matter which memory is active.
			var typeToWrite = InstrumentContentTypes.Memory5Parameters;
			//If SI is present, allow refresh of active SI memory
			StartLudicrousSpeed();
			if (cancellationToken != default(CancellationToken) && cancellationToken.IsCancellationRequested)
			{
				return;
			}
			using (BeginSSITransaction())
			{
				CaptureAndWriteTransaction(writeOption, typeToWrite);
			}
			EndLudicrousSpeed();
		}

		private void CaptureAndWriteTransaction(InstrumentWriteOptions writeOption, InstrumentContentTypes blocksToWriteTo)
		{
			//There are a few spots in the state machine where we can end up in a state where we still have Memory1Parameters as the blocks to write to, but we previously wrote EEPROM|DeviceReset
			//DeviceReset doesn't take effect until after the transaction is committed
			//everything is done running so don't create the transaction and commit. If you continue to capture ContentTypes.None it results in an exception
			if (blocksToWriteTo == InstrumentContentTypes.None)
			{
				return;
			}

			var instructions = new WriteTransactionInstructions(_side.ToAudSide(), blocksToWriteTo, writeOption);
			try
			{
				var transaction = _agent.CaptureInstrumentWriteTransaction(instructions);
				_agent.WriteTransaction(transaction);
			}
			//WriteTransaction can return InvalidOperationException or ProgrammerException due to invalid state. This is a temporary fix until Hearing Systems can return a different exception
			catch (ProgrammerException e)
			{
				throw new InstrumentNotRespondingException("Programmer exception", e);
			}
			catch (InvalidOperationException e)
			{
				throw new InstrumentNotRespondingException("invalid operation exception", e);
			}
		}

		FittingSessionWrapper BeginSSITransaction()
		{
			return new FittingSessionWrapper(this);
		}

		// Disables the aid's controls for the duration of a transaction and enables them again on dispose
		class FittingSessionWrapper : IDisposable
		{
			readonly InstrumentWriter _writer;

			public FittingSessionWrapper(InstrumentWriter writer)
			{
				_writer = writer;
				_writer.StartFittingSession();
			}

			public void Dispose()
			{
				_writer.EndFittingSession();
			}
		}
	}

	//
	// Extension methods
	//
	public static class SideExtensions
	{
		/// <summary>
		/// FittingSide.Both matches only Side.Both; any other FittingSide value throws
		/// ArgumentException.
		/// </summary>
		public static bool Equals(this FittingSide side, Side audSide)
		{
			switch (side)
			{
				case FittingSide.Left:
					return audSide == Side.Left;
				case FittingSide.Right:
					return audSide == Side.Right;
				case FittingSide.Both:
					return audSide == Side.Both;
				default:
					throw new ArgumentException("Unknown side");
			}
		}

		/// <summary>
		/// A direct one-to-one mapping; unknown values throw rather than picking a default side.
		/// </summary>
		public static Side ToAudSide(this FittingSide side)
		{
			switch (side)
			{
				case FittingSide.Left:
					return Side.Left;
				case FittingSide.Right:
					return Side.Right;
				case FittingSide.Both:
					return Side.Both;
				default:
					throw new ArgumentException("Unknown side");
			}
		}
	}
}
