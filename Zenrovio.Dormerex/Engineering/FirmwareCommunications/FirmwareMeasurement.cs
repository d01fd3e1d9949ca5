namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// Measurements whose support a protocol reports through IsMeasurementSupported.
    /// </summary>
    public enum FirmwareMeasurement
    {
        CorrectedInputLevels,
        SpeechAndNoiseClassification,
    }
}
