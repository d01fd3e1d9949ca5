/*
 * Progress stages take implicit values 0 to 8, and Idle is 0, so it is also the enum's default.
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    public enum REMProgressID
    {
        Idle,
        CapturingState,
        InitializingMeasurement,
        PerformingREM,
        ReadingData,
        CalculatingSpectrum,
        TestingSpectrum,
        CalculatingRECD,
        UpdatingInstrument,
    }
}
