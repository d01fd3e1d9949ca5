namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// Names of the indicator level adjustments the indicator manager sets by name.
    /// </summary>
    public static class IndicatorNameStrings
    {
        public const string TelephoneBeepTonesLevel = "TelephoneBeepTonesLevel";
    }
}
