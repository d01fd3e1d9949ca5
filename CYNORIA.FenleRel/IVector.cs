using System;
using System.Collections.Generic;
namespace CYNORIA.FenleRel
{
    /// <summary>
    /// Represents a vector data type, a list of elements.
    /// </summary>
    /// <typeparam name="TValue">The vector data type.</typeparam>
    public interface IVector<TValue> : IEnumerable<TValue>, System.Collections.IEnumerable, 
        ICloneable where TValue : new() 
    {
        /// <summary>
        /// Gets the data value.
        /// </summary>
        TValue[] Value { get; }

        /// <summary>
        /// Gets the length.
        /// <remarks>
        /// This matches the current size of the data array.
        /// </remarks>
        /// </summary>
        int Length { get; }

        /// <summary>
        /// Gets or sets an element at the specified <c>index</c>.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        TValue this[int index] { get; set; }

        /// <summary>
        /// Circular shifts the specified <c>shift</c>.
        /// </summary>
        /// <param name="shift">The shift length.</param>
        void CircularShift(int shift);

        /// <summary>
        /// Gets a text description of the instance.
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Sets all elements to the specified value.
        /// </summary>
        /// <param name="value">The value of all elements.</param>
        void Set(TValue value);
    }
}
