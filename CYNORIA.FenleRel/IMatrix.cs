using System;
namespace CYNORIA.FenleRel
{
    /// <summary>
    /// Represents is a two dimensional generic matrix.
    /// </summary>
    /// <typeparam name="TValue">The generic data type.</typeparam>
    public interface IMatrix<TValue> : ICloneable where TValue : new()
    {
        /// <summary>
        /// Gets the data type of the matrix.
        /// </summary>
        TValue[][] Value { get; }

        /// <summary>
        /// Gets the column count.
        /// <remarks>
        /// This matches the current width of the data matrix.
        /// </remarks>
        /// </summary>
        int ColumnCount { get; }

        /// <summary>
        /// Gets the row count.
        /// <remarks>
        /// This matches the current height of the data matrix.
        /// </remarks>
        /// </summary>
        int RowCount { get; }

        /// <summary>
        /// Gets or sets the <see cref="TValue"/> with the specified <c>i</c>.
        /// </summary>
        /// <param name="i">The row index.</param>
        /// <param name="j">The column index.</param>
        /// <returns></returns>
        TValue this[int i, int j] { get; set; }

        /// <summary>
        /// Sets all elements to the specified value.
        /// </summary>
        /// <param name="value">The value of all elements.</param>
        void Set(TValue value);
    }
}
