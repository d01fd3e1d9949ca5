namespace evlaLio.Data
{
    /// <summary>
    /// A circular region around a coordinate, described by its radius.
    /// </summary>
    public interface IGeoMemoryLocation
    {
        /// <summary>
        /// Radius
        /// </summary>
        int Radius { get; set; }
        /// <summary>
        /// Latitude
        /// </summary>
        double Latitude { get; set; }
        /// <summary>
        /// Longitude
        /// </summary>
        double Longitude { get; set; }
        /// <summary>
        /// Checks related equality
        /// </summary>
        /// <param name="other">Geographical location</param>
        /// <returns>True if some related fields are equal</returns>
        bool IsEqualTo(IGeoMemoryLocation other);
    }
}
