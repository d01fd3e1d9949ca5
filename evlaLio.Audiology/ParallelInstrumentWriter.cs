/*
 * Keeps one InstrumentWriter per fitting side and turns each public call into work on one side or
 * on both. InjectSomeBluetoothAids must run for a side before any other call for that side,
 * because it is the only place a writer is created; the other methods index the pair directly.
 * Calls that take a side use that side's writer, while ForEach calls apply the same action across
 * the pair. Failure handling differs by method: some log the error and post the Soundpoint
 * shutdown event, some return false, one rethrows a generic exception, and the rest let exceptions
 * through.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Tinnitus;
using Zenrovio.Dormerex.Engineering.Instrument;
using Zenrovio.Programming.Communication;
using evlaLio.Common;

namespace evlaLio.Audiology
{
    /// <summary>
    /// This InstrumentWriter may handle both left and right instruments
    /// </summary>
    public class ParallelInstrumentWriter
    {
        ParallelPair<InstrumentWriter> _instrumentWriterPair;
        /// <summary>
        /// The lock is static, so injections run one at a time across every
        /// ParallelInstrumentWriter instance and both sides. No other method takes this lock.
        /// </summary>
        static readonly object _lock = new object();

        public ParallelInstrumentWriter()
        {
            _instrumentWriterPair = new ParallelPair<InstrumentWriter>();
        }

        public IAudiologyInstrument InjectSomeBluetoothAids(IBluetoothConnection p, FittingSide side, CancellationToken cancellationToken)
        {
            // Throws OperationCanceledException before the lock is taken, so a cancelled request
            // neither waits for the lock nor creates a writer.
            cancellationToken.ThrowIfCancellationRequested();
            IAudiologyInstrument instrument = null;
            lock (_lock)
            {
                // A writer is created once per side. Later injections for that side reuse it,
                // reconnecting it and calling CreateInstrument again.
                if (_instrumentWriterPair[side] == null)
                {
                    _instrumentWriterPair[side] = new InstrumentWriter(side);
                }
                _instrumentWriterPair[side].ConnectWithAids(p, cancellationToken);
                instrument = _instrumentWriterPair[side].CreateInstrument(p);

                // this added rehash the memories 
                var memories = instrument.GetAllMemories();
                // Collects the index of every memory the new instrument reports, so the writer
                // reads all of them before the key store test runs.
                List<int> indexes = new List<int>();
                foreach (var memory in memories)
                {
                    indexes.Add(memory.MemoryIndex);
                }
                _instrumentWriterPair[side].ReadForMemoryChanges(indexes, instrument);
                _instrumentWriterPair[side].TestAndFixKeyStoreIfNeeded();
            }
            return instrument;
        }

        public void ReconnectWithAids(IBluetoothConnection p, FittingSide side, CancellationToken cancellationToken)
        {
            // There is no null check and no lock here. The side must already have a writer from
            // InjectSomeBluetoothAids, otherwise a NullReferenceException is thrown.
            _instrumentWriterPair[side].ConnectWithAids(p, cancellationToken);
        }

        public void SubjectiveSpaceWrite(CancellationTokenSource cancellationTokenSource)
        {
            try
            {
                _instrumentWriterPair.ForEach((w) => w.DoSubjectiveSpaceWrite());
            }
            catch (Exception e)
            {
                // The failure is not rethrown. Instead, the caller's token source is cancelled if
                // one was given, the error is logged, and the Soundpoint shutdown event is posted.
                if (cancellationTokenSource != null)
                {
                    cancellationTokenSource.Cancel();
                }
                Logger.Debug("Exception in SubjectiveSpaceWrite " + e.Message + e.StackTrace);
                NotificationProvider.PostInternalNotification(Constants.ShutdownSoundpointEvent);
            }
        }

        public void CustomMemoryWrite(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Only a real token that is already cancelled skips the write. The default token never
            // does.
            if (cancellationToken != default(CancellationToken) && cancellationToken.IsCancellationRequested)
            {
                return;
            }
            try
            {
                _instrumentWriterPair.ForEach((w) => w.CustomMemoryWrite(cancellationToken));
            }
            catch (Exception e)
            {
                Logger.Debug("Exception in CustomMemoryWrite" + e.Message + e.StackTrace);
                // Callers receive a plain Exception with a fixed message. The original exception's
                // message and stack trace go only to the debug log.
                throw new Exception("Custom Memory Write failed");
            }
        }

        /// <summary>
        /// Writes the custom streaming memory of one side only; exceptions reach the caller.
        /// </summary>
        public void CustomStreamingMemoryWrite(FittingSide side, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (cancellationToken != default(CancellationToken) && cancellationToken.IsCancellationRequested)
            {
                return;
            }
            _instrumentWriterPair[side].CustomStreamingMemoryWrite(cancellationToken);
        }

        /// <summary>
        /// Writes the auto stream enable flag to every connected side.
        /// </summary>
        public void WriteAutoStreamEnableFlag()
        {
            // There is no try/catch here, so an exception from a writer reaches the caller.
            _instrumentWriterPair.ForEach((w) => w.WriteAutoStreamEnableFlag());
        }

        public void ReadForAutoStreamState(FittingSide side)
        {
            _instrumentWriterPair[side].ReadForAutoStreamState();
        }

        public bool ReadForSoundpoint(int memoryIndex)
        {
            // Returns false if any writer throws, after logging the error and posting the
            // Soundpoint shutdown event. Returns true when no exception surfaced.
            bool success = true;
            try
            {
                _instrumentWriterPair.ForEach((w) => w.ReadForSoundpoint(memoryIndex));
            }
            catch (Exception e)
            {
                Logger.Debug("Exception in ReadForSoundPoint" + e.Message + e.StackTrace);
                NotificationProvider.PostInternalNotification(Constants.ShutdownSoundpointEvent);
                success = false;
            }
            return success;
        }

        internal void WriteRAMActiveForSoundSpaceFeatures(FittingSide side)
        {
            try
            {
                // Acts on a single side only. Errors are logged and trigger the shutdown event,
                // but the caller is not told about them.
                _instrumentWriterPair[side].RAMActiveWrite();
            }
            catch (Exception e)
            {
                Logger.Debug("Exception in WriteRAMActiveForSoundSpaceFeatures" + e.Message + e.StackTrace);
                NotificationProvider.PostInternalNotification(Constants.ShutdownSoundpointEvent);
            }
        }

        public void StartLudicrousSpeed()
        {
        }

        public void EndLudicrousSpeed()
        {
        }

        public bool ReadForCSMWriteInitialization(FittingSide side)
        {
            bool success = true;
            try
            {
                // Unlike ReadForSoundpoint, a failure here returns false without posting the
                // shutdown event.
                _instrumentWriterPair[side].ReadForCSMWriteInitialization();
            }
            catch (Exception e)
            {
                Logger.Debug("Exception in ReadForCSMWriteInitialization" + e.Message + e.StackTrace);
                success = false;
            }
            return success;
        }

        internal void ReadMemoryBlock(int memoryIndex)
        {
            // There is no error handling here, so an exception from a writer reaches the caller.
            _instrumentWriterPair.ForEach((w) => w.ReadMemoryBlock(memoryIndex));
        }


        public void PlayTone(FittingSide side, IndicatorTone tone, bool playRepeat)
        {
            // When playRepeat is set, the tone argument is ignored and the repeating phone tone
            // plays instead.
            if (playRepeat)
            {
                if (side == FittingSide.Both)
                {
                    // For Both, a failure on the left side is logged and swallowed so the right
                    // side still plays. A failure on the right side is not caught.
                    try
                    {
                        _instrumentWriterPair[FittingSide.Left].PlayPhoneToneRepeat();
                    }
                    catch
                    {
                        Logger.Debug("ParallelInstrumentWriter: Play tone failed for left side");
                    }
                    _instrumentWriterPair[FittingSide.Right].PlayPhoneToneRepeat();
                }
                else
                {
                    _instrumentWriterPair[side].PlayPhoneToneRepeat();
                }
            }
            else
            {
                if (side == FittingSide.Both)
                {
                    try
                    {
                        _instrumentWriterPair[FittingSide.Left].PlayTone(tone);
                    }
                    catch
                    {
                        Logger.Debug("ParallelInstrumentWriter: Play tone failed for left side");
                    }
                    _instrumentWriterPair[FittingSide.Right].PlayTone(tone);
                }
                else
                {
                    _instrumentWriterPair[side].PlayTone(tone);
                }
            }
        }
        public void WriteNoiseManagement(FittingSide side, int memoryIndex, bool refresh = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (cancellationToken != default(CancellationToken) && cancellationToken.IsCancellationRequested)
            {
                return;
            }
            // Errors from either side are logged at Error level and are not reported to the
            // caller.
            try
            {
                // For Both, ForEach passes the same memory index, refresh flag and token to each
                // writer. For Left or Right, only that side's writer is used.
                if (side == FittingSide.Both)
                {
                    _instrumentWriterPair.ForEach((w) => w.WriteNoiseManagement(memoryIndex, refresh, cancellationToken));
                }
                else
                {
                    _instrumentWriterPair[side].WriteNoiseManagement(memoryIndex, refresh, cancellationToken);
                }
            }
            catch (Exception e)
            {
                Logger.Error("An exception happened during a WriteNoiseManagement: " + e.Message + " " + e.StackTrace);
            }
        }

        public void WriteMemoryBlock(FittingSide side, int memoryIndex, bool refresh = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (cancellationToken != default(CancellationToken) && cancellationToken.IsCancellationRequested)
            {
                return;
            }
            // Side dispatch works as in WriteNoiseManagement, but there is no catch, so failures
            // reach the caller.
            if (side == FittingSide.Both)
            {
                _instrumentWriterPair.ForEach((w) => w.WriteMemoryBlock(memoryIndex, refresh, cancellationToken));
            }
            else
            {
                _instrumentWriterPair[side].WriteMemoryBlock(memoryIndex, refresh, cancellationToken);
            }
        }

        internal void WriteANCSChanges()
        {

        }
    }
}
