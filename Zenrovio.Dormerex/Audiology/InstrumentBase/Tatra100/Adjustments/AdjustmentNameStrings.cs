namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// Names the Tatra instrument adjustments are registered under.
    /// </summary>
    public static class AdjustmentNameStrings
    {
        public const string TelephoneBeepTonesEnabled = "TelephoneBeepTonesEnabled";
    }
}
