namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Identifier for the steps reported while a real ear measurement is in progress.
    /// </summary>
    public enum REMProgressID
    {
        /// <summary>
        /// Steps reported during a real ear measurement, in declared order. Idle is 0 and is the
        /// default.
        /// </summary>
        Idle,
        CapturingState,
        InitializingMeasurement,
        PerformingREM,
        ReadingData,
        CalculatingSpectrum,
        TestingSpectrum,
        CalculatingRECD,
        UpdatingInstrument
    }
}
