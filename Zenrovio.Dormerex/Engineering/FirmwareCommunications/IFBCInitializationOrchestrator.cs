using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;

namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// Runs the feedback canceller initialization of a pair of instruments and reports its steps.
    /// </summary>
    public interface IFBCInitializationOrchestrator
    {
        void Run(InstrumentHandle leftInstrumentHandle, IFirmwareData leftFirmwareDefinition,
            InstrumentHandle rightInstrumentHandle, IFirmwareData rightFirmwareDefinition, IFirmwareProtocol firmwareProtocolx,
            double[] frontMicResponseOverride = null, double[] rearMicResponseOverride = null);

        void CancelOperation();

        event FBCInitProgressEventHandler ProgressEvent;
    }
}
