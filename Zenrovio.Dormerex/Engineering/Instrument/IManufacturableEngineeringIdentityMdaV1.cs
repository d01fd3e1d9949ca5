namespace Zenrovio.Dormerex.Engineering.Instrument
{
    /// <summary>
    /// An engineering identity that also names the engineering instrument (the manufacturable
    /// acoustic model) the instrument was built as.
    /// </summary>
    public interface IManufacturableEngineeringIdentityMdaV1 : IEngineeringIdentityMda
    {
        int EngineeringInstrumentID
        {
            get;
        }
    }
}
