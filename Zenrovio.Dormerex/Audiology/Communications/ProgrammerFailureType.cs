namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// ProgrammerFailuretype - defines the different types of programmer failures possible
    /// </summary>
    public enum ProgrammerFailureType
    {
        /// <summary>
        /// These are the failure kinds a programmer can report. The values follow declaration order
        /// starting at 0 (Local).
        /// </summary>
        Local,
        Remote,
        LocalNotInstalled
    }
}
