namespace Zenrovio.Dormerex.Audiology.Communications.Tasks
{
    /// <summary>
    /// Identifies the catalog that should be used when mapping a resistive ID value to an instrument
    /// matrix.
    /// </summary>    
    public enum ResistiveIDCatalog
    {
        /// <summary>
        /// Default is 0 and is used when no catalog is chosen.
        /// </summary>
        Default,
        Pelvitix
    }

}
