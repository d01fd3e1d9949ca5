/*
 * Drives a pair of hearing aids over Bluetooth connections. It keeps one instrument and three
 * feature providers per side in the base class's pairs, and hands device reads and writes to one
 * shared ParallelInstrumentWriter. BindPeripheral must run for a side before the side-specific
 * methods can do useful work: it builds or reconnects that side's instrument, and once every
 * overlapping bind has finished it sets Created. Most overrides are one-line hand-offs to the
 * writer, while the stream, power-on gain and style methods first check for an instrument and fall
 * back to a default result without one.
 */
using System;
using System.Threading;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Programming.Communication;
using evlaLio.Common;

namespace evlaLio.Audiology
{
    public class BluetoothFitting : FittingBase
    {
        /// <summary>
        /// Count of BindPeripheral calls still in progress, read and changed only under
        /// _pendingConnectionLock, so overlapping binds agree on which one finishes last.
        /// </summary>
        private ushort _pendingConnection;
        private readonly object _pendingConnectionLock = new object();
        /// <summary>
        /// One writer serves both sides and every call, so all device traffic of this fitting goes
        /// through it.
        /// </summary>
        ParallelInstrumentWriter _writer = new ParallelInstrumentWriter();

        public BluetoothFitting()
        {
            FullyReadSides = (FittingSide)~0;
        }

        public override void PushCustomMemory(CancellationToken cancellationToken)
        {
            _writer.CustomMemoryWrite(cancellationToken);
        }

        public override void PushCustomStreamingMemory(CancellationToken cancellationToken, FittingSide side)
        {
            _writer.CustomStreamingMemoryWrite(side, cancellationToken);
        }

        public override void ToggleAutoStreamState(bool enable)
        {
            // Parameters are set on both sides before the flag is written; a side without an
            // instrument is skipped.
            EnableStreamParametersPerSide(enable);
            _writer.WriteAutoStreamEnableFlag();
        }

        private void EnableStreamParametersPerSide(bool enable)
        {
            double streamEnable = enable ? 1.0 : 0.0;
            EnableStreamParameters(FittingSide.Right, streamEnable);
            EnableStreamParameters(FittingSide.Left, streamEnable);
        }

        private void EnableStreamParameters(FittingSide side, double enable)
        {
            if (_fittingAids[side] == null)
            {
                return;
            }
            _firmwareMemoryParameterProvider[side].EnableStreamParameters(_fittingAids[side], enable);
        }

        public override AutoStreamState AutoStreamEnabledState(FittingSide side)
        {
            AutoStreamState autostreamState = AutoStreamState.Unknown;
            IAudiologyInstrument instrument = _fittingAids[side];
            if (instrument == null)
            {
                return autostreamState;
            }

            // Without an instrument the result stays Unknown and nothing is read; otherwise the
            // side is read before the provider evaluates the instrument.
            _writer.ReadForAutoStreamState(side);
            autostreamState = _firmwareMemoryParameterProvider[side].AutoStreamEnabledState(instrument);
            return autostreamState;
        }

        public override double GetPowerOnGainPercentage(FittingSide side)
        {
            if (_fittingAids[side] == null)
            {
                // -1.0 marks a side with no instrument; otherwise the provider's result is scaled
                // against Constants.MaxVolume.
                return -1.0;
            }
            return _firmwareMemoryParameterProvider[side].PowerOnGainPercentage(_fittingAids[side], Constants.MaxVolume);
        }

        public override string GetHearingAidStyle(FittingSide side)
        {
            string style = string.Empty;
            IAudiologyInstrument instrument = _fittingAids[side];

            // With no instrument, the style comes from persisted application defaults when the
            // checked key exists, and is an empty string otherwise.
            if (instrument == null)
            {
                if (side == evlaLio.Common.FittingSide.Right && PersistentApplicationDefaults.KeyExist("LeftPowerOnGain"))
                {
                    style = PersistentApplicationDefaults.GetStringForKey("LeftHearingAidStyle");
                }
                else if (side == evlaLio.Common.FittingSide.Left && PersistentApplicationDefaults.KeyExist("RightPowerOnGain"))
                {
                    style = PersistentApplicationDefaults.GetStringForKey("RightHearingAidStyle");
                }
                return style;
            }

            // A connected instrument's style is returned and also saved for later calls on a
            // disconnected side; for Both nothing is saved.
            style = instrument.Definition.AudiologyInstrumentConfig.Style.ToString();

            if (side == evlaLio.Common.FittingSide.Right)
            {
                PersistentApplicationDefaults.SetStringForKey(style, "LeftHearingAidStyle");
            }
            else if (side == evlaLio.Common.FittingSide.Left)
            {
                PersistentApplicationDefaults.SetStringForKey(style, "RightHearingAidStyle");
            }
            return style;
        }

        internal override void StartLudicrousSpeed()
        {
            _writer.StartLudicrousSpeed();
        }

        internal override void EndLudicrousSpeed()
        {
            _writer.EndLudicrousSpeed();
        }

        public override void DoSubjectiveSpaceWrite(CancellationTokenSource cancellationTokenSource)
        {
            _writer.SubjectiveSpaceWrite(cancellationTokenSource);
        }

        private FittingSide FullyReadSides { get; set; }

        public override bool ReadForCSMWriteInitialization(FittingSide side)
        {
            return _writer.ReadForCSMWriteInitialization(side);
        }

        public override void ReadForSoundPoint(int memoryIndex)
        {
            _writer.ReadForSoundpoint(memoryIndex);
        }

        internal override void WriteRAMActiveForSoundspaceFeatures(FittingSide side)
        {
            _writer.WriteRAMActiveForSoundSpaceFeatures(side);
        }

        public override void PlayTone(FittingSide side, IndicatorTone tone, bool playRepeat = false)
        {
            _writer.PlayTone(side, tone, playRepeat);
        }

        public override void WriteTinnitusSpeed(FittingSide side, int memoryIndex)
        {
            // A default CancellationToken can never be cancelled, so this write, like the
            // noise-management write below, cannot be stopped once started.
            CancellationToken token = new CancellationToken();
            _writer.WriteMemoryBlock(side, memoryIndex, true, token);
        }
        public override void EnableANCSNotifications(bool enable)
        {
            base.EnableANCSNotifications(enable);
            _writer.WriteANCSChanges();
        }
        public override void WriteNoiseManagementAdjustment(FittingSide side, int memoryIndex)
        {
            base.WriteNoiseManagementAdjustment(side, memoryIndex);
            CancellationToken token = new CancellationToken();
            _writer.WriteNoiseManagement(side, memoryIndex, true, token);
        }

        public void BindPeripheral(IBluetoothConnection p, FittingSide side, CancellationToken cancellationToken, IProgress<ProgressStatusEnum> progress)
        {
            Logger.Debug("in Fitting.BindPeriperhal for side " + side);
            // The count rises before any work, so a bind still running keeps another from setting
            // Created too early.
            lock (_pendingConnectionLock) { _pendingConnection++; }

            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                // On a side's first bind, the instrument is built from the connection and then the
                // three providers are created from it. A side that already has an instrument only
                // reconnects, keeps its providers and reports no progress.
                if (_fittingAids[side] == null)
                {
                    progress.Report(ProgressStatusEnum.Running);
                    // Ludicrous speed is switched on for the connection only around building the
                    // instrument.
                    p.EnableLudicrousSpeed();
                    _fittingAids[side] = _writer.InjectSomeBluetoothAids(p, side, cancellationToken);
                    p.DisableLudicrousSpeed();

                    _firmwareMemoryParameterProvider[side] = new FirmwareMemoryParameterProvider(_fittingAids[side]);
                    _tinnitusSpeedControlProvider[side] = new TinnitusSpeedControlProvider(_fittingAids[side]);
                    _noiseManagementFeatureProvider[side] = new NoiseManagementFeatureProvider(_fittingAids[side]);

                    progress.Report(ProgressStatusEnum.Success);
                }
                else
                {
                    _writer.ReconnectWithAids(p, side, cancellationToken);
                }

                lock (_pendingConnectionLock) { CreatedSides = CreatedSides.AddSide(side); }
                bool lastPending;
                // Example: left and right start, so the count goes to 2; left finishes, 2 to 1,
                // not last; right finishes, 1 to 0, so Created becomes true and OnCreated fires.
                lock (_pendingConnectionLock) { lastPending = --_pendingConnection == 0; }
                if (lastPending)
                {
                    Created = true;
                }

            }
            catch (Exception e)
            {
                Logger.Error("in BluetoothFitting.BindPeriperhal, exception is " + e.Message + e.InnerException + e.StackTrace);
                // A failed bind lowers the count and adds no side, and the caller receives a
                // GeneralAudiologyException wrapping the original.
                lock (_pendingConnectionLock) { --_pendingConnection; }
                progress.Report(ProgressStatusEnum.Error);
                throw new GeneralAudiologyException(e);
            }
        }
    }
}
