using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Communications;
using Zenrovio.Dormerex.Audiology.Communications.Tasks;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Framework;
using Xunit;

namespace Tests
{
    // The app reads and writes the aids through the communication agent: each job runs as a task
    // against the programming service. A stand-in answers for the aid (programming service,
    // firmware definition handle and support) and records the calls in the order they arrive.
    public class CommunicationsTests
    {
        public class Stand : DispatchProxy
        {
            public List<string> Calls;
            public Dictionary<string, Func<object[], object>> Answers;

            public static T For<T>(List<string> calls, Dictionary<string, Func<object[], object>> answers)
            {
                T proxy = Create<T, Stand>();
                Stand stand = (Stand)(object)proxy;
                stand.Calls = calls;
                stand.Answers = answers;
                return proxy;
            }

            protected override object Invoke(MethodInfo method, object[] args)
            {
                Calls.Add(method.Name);
                Func<object[], object> answer;
                if (Answers.TryGetValue(method.Name, out answer))
                {
                    return answer(args);
                }
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        private readonly List<string> _calls = new List<string>();
        private readonly Dictionary<string, Func<object[], object>> _aid = new Dictionary<string, Func<object[], object>>();
        private readonly Dictionary<string, Func<object[], object>> _support = new Dictionary<string, Func<object[], object>>();
        private readonly IFirmwareDefinitionHandle _handle;
        private readonly CommunicationAgent _agent;

        public CommunicationsTests()
        {
            IFirmwareDefinitionSupport support = Stand.For<IFirmwareDefinitionSupport>(_calls, _support);
            _handle = Stand.For<IFirmwareDefinitionHandle>(new List<string>(), new Dictionary<string, Func<object[], object>> { { "get_FirmwareDefinitionSupport", a => support } });
            _aid["get_IsOpen"] = a => true;
            _aid["IsInstrumentConnected"] = a => true;
            _aid["Detect"] = a => _handle;
            _aid["IsProgrammerConnected"] = a => true;
            _aid["GetProgrammerFirmwareVersion"] = a => "1.0";
            _agent = new CommunicationAgent(CommunicationsLibrary.BLEProgrammerLib, "BLEProgrammer", CommunicationAgentThreadedState.SingleThreaded, true,
                Stand.For<IProgrammingService>(_calls, _aid), FirmwareDefinitionType.Hia);
            _calls.Clear();
        }

        // The calls that reach the aid, without the service's own bookkeeping.
        private IEnumerable<string> Seen()
        {
            return _calls.Where(c => c != "get_IsOpen" && c != "GetCommunicationStatistics");
        }

        [Fact]
        public void ConnectionCheckDetectsANewlyConnectedAidOnceAndAFailedCheckLeavesTheSideInError()
        {
            var changes = new List<InstrumentConnectionStatus>();
            _agent.InstrumentConnectionStatusChanged += (s, e) => changes.Add(e.InstrumentConnectionStatus);

            // Until the programmer is known to be connected, a side is marked NotConnected without
            // asking the aid.
            Assert.Equal(InstrumentConnectionStatus.NotConnected, _agent.GetCurrentInstrumentConnectionStatus(Side.Left));
            Assert.Equal(ProgrammerStatus.Connected, _agent.GetCurrentProgrammerStatus());

            Assert.Equal(InstrumentConnectionStatus.Connected, _agent.GetCurrentInstrumentConnectionStatus(Side.Left));
            Assert.Same(_handle, _agent.GetInstrument(Side.Left).HiaAudiologyInstrumentHandle);
            // A second check of a connected aid does not detect it again.
            Assert.Equal(InstrumentConnectionStatus.Connected, _agent.GetCurrentInstrumentConnectionStatus(Side.Left));
            Assert.Equal(new[] { "IsProgrammerConnected", "CreateLock", "GetProgrammerFirmwareVersion", "IsInstrumentConnected", "Detect", "IsInstrumentConnected" }, Seen());

            // An aid that no longer answers: the call fails with the same kind of exception and the
            // side is marked Error before the exception reaches the caller.
            _aid["IsInstrumentConnected"] = a => { throw new ProtocolException("no answer"); };
            Assert.Throws<ProtocolException>(() => _agent.GetCurrentInstrumentConnectionStatus(Side.Left));
            Assert.Equal(InstrumentConnectionStatus.Error, _agent.GetLastInstrumentConnectionStatus(Side.Left));
            Assert.Equal(new[] { InstrumentConnectionStatus.Connected, InstrumentConnectionStatus.Error }, changes);

            // A programmer that stops responding is reported once and both sides drop to
            // NotConnected; later checks do not reach the aid until the programmer answers again.
            int failures = 0;
            _agent.ProgrammerFailureEvent += (s, e) => failures++;
            _aid["IsInstrumentConnected"] = a => { throw new ProgrammerNotRespondingException(); };
            Assert.Throws<ProgrammerNotRespondingException>(() => _agent.GetCurrentInstrumentConnectionStatus(Side.Right));
            Assert.Equal(1, failures);
            Assert.Equal(ProgrammerStatus.Error, _agent.GetLastProgrammerStatus());
            _calls.Clear();
            Assert.Equal(InstrumentConnectionStatus.NotConnected, _agent.GetCurrentInstrumentConnectionStatus(Side.Left));
            Assert.Empty(Seen());
        }

        [Fact]
        public void ReadAndWriteRunAgainstTheDetectedAidAndAFailedWriteRestoresTheInstrumentState()
        {
            _agent.GetCurrentProgrammerStatus();
            _agent.GetCurrentInstrumentConnectionStatus(Side.Right);
            _calls.Clear();

            var readInstructions = new ReadTransactionInstructions(Side.Right, InstrumentContentTypes.ActiveMemory, false);
            IInstrumentReadTransaction read = Stand.For<IInstrumentReadTransaction>(new List<string>(), new Dictionary<string, Func<object[], object>> { { "get_Instructions", a => readInstructions } });
            _support["CreateReadTransaction"] = a => read;
            object[] readArgs = null;
            _aid["ReadTransaction"] = a => readArgs = a;

            Assert.Same(read, _agent.ReadTransaction(readInstructions));
            Assert.Same(_handle, readArgs[0]);
            Assert.Same(read, readArgs[1]);
            // The read is built by the firmware definition, run under the service lock, then applied.
            _agent.ApplyReadTransaction(read);
            Assert.Equal(new[] { "CreateReadTransaction", "CreateLock", "ReadTransaction", "ApplyReadTransaction" }, Seen());

            var writeInstructions = new WriteTransactionInstructions(Side.Right, InstrumentContentTypes.Memory1Parameters, InstrumentWriteOptions.VolatileAndNonVolatile);
            IInstrumentWriteTransaction write = Stand.For<IInstrumentWriteTransaction>(new List<string>(), new Dictionary<string, Func<object[], object>> { { "get_Instructions", a => writeInstructions } });
            _support["CaptureInstrumentWriteTransaction"] = a => write;
            _calls.Clear();

            Assert.Same(write, _agent.CaptureInstrumentWriteTransaction(writeInstructions));
            _agent.WriteTransaction(write);
            Assert.Equal(new[] { "CaptureInstrumentWriteTransaction", "MuteBeforeWrite", "CreateLock", "OnBeforeWrite", "WriteTransaction", "OnAfterWrite" }, Seen());

            // A write the aid refuses reaches the caller, and the instrument state is restored from
            // the failed transaction.
            _aid["WriteTransaction"] = a => { throw new ProtocolException("refused"); };
            _calls.Clear();
            Assert.Throws<ProtocolException>(() => _agent.WriteTransaction(write));
            Assert.Equal(new[] { "MuteBeforeWrite", "CreateLock", "OnBeforeWrite", "WriteTransaction", "IsProgrammerWireless", "RestoreInstrumentStateGivenFailedTransaction" }, Seen());
        }

        [Fact]
        public void AWriteThatDependsOnTheChecksumChecksTheAidOfItsOwnSide()
        {
            // Each side's aid answers with its own handle.
            IFirmwareDefinitionHandle right = Stand.For<IFirmwareDefinitionHandle>(new List<string>(), new Dictionary<string, Func<object[], object>> { { "get_FirmwareDefinitionSupport", a => _handle.FirmwareDefinitionSupport } });
            _aid["Detect"] = a => (Side)a[0] == Side.Right ? right : _handle;
            _agent.GetCurrentProgrammerStatus();
            _agent.GetCurrentInstrumentConnectionStatus(Side.Left);
            _agent.GetCurrentInstrumentConnectionStatus(Side.Right);
            object[] checkArgs = null;
            _aid["VerifyChecksum"] = a => { checkArgs = a; return true; };

            foreach (var side in new[] { Side.Right, Side.Left })
            {
                var instructions = new WriteTransactionInstructions(side, InstrumentContentTypes.Memory1Parameters, InstrumentWriteOptions.VolatileAndNonVolatile);
                IInstrumentWriteTransaction write = Stand.For<IInstrumentWriteTransaction>(new List<string>(), new Dictionary<string, Func<object[], object>> { { "get_Instructions", a => instructions } });
                checkArgs = null;
                _agent.EndWriteTransaction(_agent.BeginWriteTransactionWithChecksum(write, null, null));
                Assert.Same(side == Side.Right ? right : _handle, checkArgs[0]);
            }
        }

        [Fact]
        public void TheWaitHandleOfAFinishedWriteIsSet()
        {
            _agent.GetCurrentProgrammerStatus();
            _agent.GetCurrentInstrumentConnectionStatus(Side.Right);
            var instructions = new WriteTransactionInstructions(Side.Right, InstrumentContentTypes.Memory1Parameters, InstrumentWriteOptions.VolatileAndNonVolatile);
            IInstrumentWriteTransaction write = Stand.For<IInstrumentWriteTransaction>(new List<string>(), new Dictionary<string, Func<object[], object>> { { "get_Instructions", a => instructions } });

            // A single-threaded agent runs the write before Begin returns; waiting on it then
            // returns at once.
            IAsyncResult done = _agent.BeginWriteTransaction(write, null, null);
            Assert.True(done.IsCompleted);
            Assert.True(done.AsyncWaitHandle.WaitOne(0));
        }

        [Fact]
        public void WirelessMonitoringGoesOnAfterAFirstRunWhoseStartingStatisticsFail()
        {
            IAudiologyInstrument aid = Stand.For<IAudiologyInstrument>(new List<string>(), new Dictionary<string, Func<object[], object>>());
            var task = new TaskCheckWirelessCommunications(null, null, _agent, aid, TimeSpan.FromMinutes(1), TimeSpan.FromHours(1), r => { });

            // The first run's starting statistics meet a protocol error: one failed read.
            _aid["GetWirelessProgrammerStatistics"] = a => { throw new ProtocolException("no answer"); };
            task.Execute();
            Assert.Equal(100, task.FailedTransactionPercentage);

            // The hour of monitoring has only begun, so the next run reads again.
            _aid.Remove("GetWirelessProgrammerStatistics");
            task.Execute();
            Assert.Equal(50, task.FailedTransactionPercentage);
        }
    }
}
