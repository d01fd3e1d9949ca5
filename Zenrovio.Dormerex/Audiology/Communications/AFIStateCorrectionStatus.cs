namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// This is the status of the AFI after the settings have been checked and corrected.
    /// </summary>
    public enum AFIStateCorrectionStatus
    {
        /// <summary>
        /// No changes to the AFI settings were needed.
        /// </summary>
        NoCorrectionsNeeded,

        /// <summary>
        /// Changes to the AFI settings were needed and changes were made. The AFI needs to be re-initialized.
        /// </summary>
        AFIReinitializationNeeded
    }
}
