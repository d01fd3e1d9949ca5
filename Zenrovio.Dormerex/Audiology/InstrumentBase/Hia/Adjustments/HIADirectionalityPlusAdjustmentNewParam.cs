namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    using Zenrovio.Dormerex.Engineering.Firmware;
    /// <summary>
    /// Directionality Plus adjustment that uses the param DIRPLUSENABLEPROD.
    /// </summary>
    public class HIADirectionalityPlusAdjustmentNewParam : HIADirectionalityPlusAdjustment
    {
        protected override ParamIdentifier ParamID()
        {
            return ParamIdentifier.DIRPLUSENABLEPROD;
        }
    }
}
