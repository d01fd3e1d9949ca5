/*
 * Runs a fitting against instruments built in memory rather than connected devices.
 * CreateInstruments builds an instrument for a side from a fixed configuration with firmware data.
 * It then creates the same three providers the Bluetooth fitting uses, so the provider-based
 * features of the base class work. The device-facing overrides do nothing or return fixed results:
 * the CSM read always reports success, auto-stream is Unknown, the style is empty and power-on
 * gain is a constant ratio.
 */
using System.Threading;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Tesla100;
using Zenrovio.Dormerex;
using Zenrovio.Dormerex.Audiology;
using evlaLio.Common;
using Constants = evlaLio.Common.Constants;

namespace evlaLio.Audiology
{
    public class SimulatedFitting : FittingBase
    {
        public void CreateInstruments(FittingSide side)
        {
            // Every ID and the matrix size are fixed, so each side gets an instrument of the same
            // kind.
            var aidConfig = new AudiologyInstrumentConfig
            {
                ProductFamilyID = 900,
                DesignGroupID = 1971,
                StyleID = 36,
                FitDepthID = 0,
                CircuitFeaturePackageID = 320,
                Matrix = new Matrix(120, 60),
                ProductLineIncludeID = 0x3F99
            };

            _fittingAids[side] = AudiologyInstrumentBuilder.CreateInstrumentWithFirmwareData(aidConfig);
            // The simulated instrument needs its side set explicitly. Any value other than
            // Left is treated as Right.
            _fittingAids[side].Side = (side == FittingSide.Left) ? Zenrovio.Dormerex.Audiology.Side.Left : Zenrovio.Dormerex.Audiology.Side.Right;
            _firmwareMemoryParameterProvider[side] = new FirmwareMemoryParameterProvider(_fittingAids[side]);
            _tinnitusSpeedControlProvider[side] = new TinnitusSpeedControlProvider(_fittingAids[side]);
            _noiseManagementFeatureProvider[side] = new NoiseManagementFeatureProvider(_fittingAids[side]);
            // Created is set on every call, so OnCreated fires once per created side, and the side
            // is added to CreatedSides only after those handlers run.
            Created = true;
            CreatedSides = CreatedSides.AddSide(side);
        }

        public override bool ReadForCSMWriteInitialization(FittingSide side)
        {
            return true;
        }

        public override void ReadForSoundPoint(int memoryIndex)
        {
        }

        public override void PlayTone(FittingSide side, IndicatorTone tone, bool playRepeat=false)
        {
        }

        public override void PushCustomMemory(CancellationToken cancellationToken)
        {
        }

        public override void PushCustomStreamingMemory(CancellationToken cancellationToken, FittingSide side)
        {
        }

        public override void ToggleAutoStreamState(bool enable)
        {
        }

        public override AutoStreamState AutoStreamEnabledState(FittingSide side)
        {
            return AutoStreamState.Unknown;
        }

        public override void DoSubjectiveSpaceWrite(CancellationTokenSource cancellationTokenSource)
        {
        }

        public override double GetPowerOnGainPercentage(FittingSide side)
        {
            // Both constants are cast to double, so the division is floating-point and keeps its
            // fraction.
            return (double)Constants.RestoreVolume / (double)Constants.MaxVolume;
        }

        public override string GetHearingAidStyle(FittingSide side)
        {
            return string.Empty;
        }
    }
}
