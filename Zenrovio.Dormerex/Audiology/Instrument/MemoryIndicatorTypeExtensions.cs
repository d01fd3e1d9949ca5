namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Extension methods for <c>MemoryIndicatorType</c> enumeration.
    /// </summary>
    public static class MemoryIndicatorTypeExtensions
    {
        /// <summary>
        /// Determines whether the specified <c>MemoryIndicatorType</c> is a
        /// <c>Telephone</c>.
        /// </summary>
        /// <param name="type">Type of the <c>MemoryIndicatorType</c>.</param>
        /// <returns>
        /// 	<c>true</c> if is indicator type telephone the specified type.
        /// </returns>
        public static bool IsIndicatorTypeTelephone(this MemoryIndicatorType type)
        {
            // This is an exact match. Every other MemoryIndicatorType value, MemoryChange
            // included, returns false.
            return type == MemoryIndicatorType.Telephone;
        }

        /// <summary>
        /// Determines whether the specified <c>MemoryIndicatorType</c> is a
        /// <c>MemoryChange</c>.
        /// </summary>
        /// <param name="type">Type of the <c>MemoryIndicatorType</c>.</param>
        /// <returns>
        /// 	<c>true</c> if the specified type is a memory indicator type memory change; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsIndicatorTypeMemoryChange(this MemoryIndicatorType type)
        {
            // This is an exact match. Telephone and every other value return false.
            return type == MemoryIndicatorType.MemoryChange;
        }
    }
}
