namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// Builds the engineering instrument of a manufacturable acoustic model, named by its
    /// engineering instrument id in the engineering product catalog.
    /// </summary>
    public class EngineeringInstrumentConfigManufacturableAcousticModel : EngineeringInstrumentConfig
    {
        public int EngineeringInstrumentId { get; set; }
    }
}
