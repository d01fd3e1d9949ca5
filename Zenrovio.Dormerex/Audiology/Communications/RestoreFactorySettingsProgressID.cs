namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Identifier for the progress dialog messages.
    /// </summary>    

    public enum RestoreFactorySettingsProgressID
    {
        /// <summary>
        /// These identify the progress dialog messages shown during a factory restore. The values
        /// follow declaration order from 0.
        /// </summary>
        RebrandingInstrument,
        FinalProgrammingInstrument,        
        RestoreFactorySettingsComplete,
        RestoreSavedSettings,
        RestoreSavedSettingsComplete
    }
}
