namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.CopyFittingAspects
{
    using System.Linq;

    using Zenrovio.Dormerex.Audiology.Instrument.CopyFittingAspects;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments;

    /// <summary>
    /// Brings the beep tone (indicator tone) adjustments in line with the beep tone parameters a
    /// copy fit wrote, so no tone keeps a setting the copied parameters no longer hold.
    /// </summary>
    public static class BeepToneFix
    {
        public static CopyFittingMementoAspect GetBeepToneFixAspectFor(TatraInstrument instrument)
        {
            // Nothing is kept from before the copy; the fix runs as the cleanup after it.
            return CopyFittingMementoAspect.Empty.WithCleanup(() =>
            {
                foreach (HIAAdjustmentBase beepToneAdjustment in instrument.Adjustments.Values.OfType<HIAAdjustmentBase>()
                    .Where(adjustment => adjustment.Name.Contains("BeepTone")))
                {
                    beepToneAdjustment.SyncPositionWithParameters(false);
                }
            });
        }
    }
}
