namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// kind of a hack interface so the tapers can redo their enabled states when necessary so
    /// that the UI updates
    /// </summary>
    public interface IRecalculateTaperEnabledStates
    {
        /// <summary>
        /// Recomputes the enabled states so the UI updates.
        /// </summary>
        void ReCalculateEnabledStates();
    }
}
