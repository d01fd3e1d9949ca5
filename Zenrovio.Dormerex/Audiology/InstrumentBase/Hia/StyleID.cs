using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// The catalog styles (AudiologyInstrumentConfig.StyleID) the HIA builder turns into an
    /// engineering shell code. Styles the catalog also names in Style keep its numbers.
    /// </summary>
    public enum StyleID
    {
        ITE = Style.ITE,
        ITC = Style.ITC,
        CIC = Style.CIC,
        IIC = Style.IIC,
        RIC312 = Style.RIC312,
        RIC = Style.RIC13,
        BTE = Style.BTE,
        RITE = Style.RITE,
        MiniCanal = Style.MiniCanal,
        MiniBTE = 5101,
        MicroRIC = 5102,
        CustomIIC = 5103,
        Canal = 5104,
        MicroCanal = 5105,
        SlimFit2 = 5106,
        MicroRITE = 5107,
        MiniRITE = 5108,
    }
}
