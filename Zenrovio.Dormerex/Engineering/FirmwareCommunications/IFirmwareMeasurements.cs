namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// Measurements read from the running instrument.
    /// </summary>
    public interface IFirmwareMeasurements
    {
        bool IsMeasurementSupported(FirmwareMeasurement measurement);

        IMeasurementData GetOutputLevels();

        void ToggleRealTimeData(bool turnOn);

        double[] GetDigitalRealTimeData();
    }
}
