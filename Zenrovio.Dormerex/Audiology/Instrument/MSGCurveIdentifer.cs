namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// The six maximum stable gain (MSG) curves of the model, in the order the model adapters
    /// fill them.
    /// </summary>
    public enum MSGCurveIdentifer
    {
        /// <summary>
        /// Coupler, open ear.
        /// </summary>
        Coupler = 0,
        /// <summary>
        /// 2cc, pediatric, REAR.
        /// </summary>
        Pediatric2cc = 1,
        RECDClinical = 2,
        /// <summary>
        /// Ear to canal, REUG.
        /// </summary>
        EarToCanal = 3,
        /// <summary>
        /// REAV, 9 cm.
        /// </summary>
        REAV9cm = 4,
        /// <summary>
        /// Bell, 15 cm.
        /// </summary>
        Bell15cm = 5,
    }
}
