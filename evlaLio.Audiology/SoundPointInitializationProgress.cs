namespace evlaLio.Audiology
{
    /// <summary>
    /// Progress reported while the sound point is initialized.
    /// </summary>
    public struct SoundPointInitializationProgress
    {
        /// <summary>
        /// Percentage of the initialization that is complete.
        /// </summary>
        public float PercentComplete;

        /// <summary>
        /// Indicates whether reading is complete.
        /// </summary>
        public bool ReadComplete;
    }
}
