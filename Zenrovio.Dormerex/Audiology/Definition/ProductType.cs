namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// These are implicit codes from 0 to 2, so reordering the members changes their values.
    /// </summary>
    public enum ProductType
    {
        Custom,
        Standard,
        EarMold,
        BTE = Standard,
        Ric = 3,
        // Product lines the best fit treats apart
        Evolv = 40,
        Summit = 41,
        Behind_The_Ear = BTE,
        Cic = 5101,
        Di = 5102,
        None = 5103,
        niRIC = 5104,
        Smart = 1100,

        /// <summary>
        /// A hearing-aid product, as against an accessory.
        /// </summary>
        Hearing_Aid = 1200,
        Aid = 4,
        RemoteControl = 5,
    }
}
