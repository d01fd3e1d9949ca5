/*
 * Parameter set use codes with fixed values 1 through 5.
 */
namespace Zenrovio.Dormerex.Audiology.Data
{
    public enum ParameterSetUseType
    {
        InstrumentCreation = 1,
        InstrumentBranding = 2,
        InstrumentBestFit = 3,
        InstrumentFOG = 4,
        InstrumentShipSettings = 5
    }
}
