using System;
using System.Collections.Generic;
namespace CYNORIA.FenleRel
{
    /// <summary>
    /// Represents a vector.
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    public interface IVector<TValue> : ICloneable, IEnumerable<TValue> where TValue : new()
    {
        /// <summary>
        /// Gets the length of the vector.
        /// </summary>
        int Length { get; }
        /// <summary>
        /// Gets or sets the element at [i] of the vector.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        TValue this[int i] { get; set; }
    }
}
