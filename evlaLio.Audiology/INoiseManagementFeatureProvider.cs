namespace evlaLio.Audiology
{
    /// <summary>
    /// Reads and sets noise management positions per memory index. Implementations return 0 when
    /// the memory or adjustment is missing, rather than throwing.
    /// </summary>
    public interface INoiseManagementFeatureProvider
    {
        /// <summary>
        ///     Sets the noise management adjustment at the selected type to the given position for the memory at the memory index.
        /// </summary>
        /// <param name="type">Type of noise management.</param>
        /// <param name="memoryIndex">Selected memory index.</param>
        /// <param name="position">Position to change to.</param>
        void SetNoiseManagementAdjustment(NoiseManagementType type, int memoryIndex, int position);

        /// <summary>
        ///     Gets the noise management position of the given noise management type for the selected memory index.
        /// </summary>
        /// <param name="type">Type of noise management.</param>
        /// <param name="memoryIndex">Selected memory index.</param>
        /// <returns>Selected memory position for noise management.</returns>
        int GetNoiseManagementAdjustment(NoiseManagementType type, int memoryIndex);

        /// <summary>
        ///     Gets the maximum position that the noise management adjustment is able to set to.
        /// </summary>
        /// <param name="type">Type of noise management.</param>
        /// <param name="memoryIndex">Selected memory index.</param>
        /// <returns>Maximum position value of the noise management.</returns>
        int GetNoiseManagementAdjustmentMaxPosition(NoiseManagementType type, int memoryIndex);
    }
}
