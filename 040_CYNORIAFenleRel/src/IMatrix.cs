using System;
namespace CYNORIA.FenleRel
{
    /// <summary>
    /// Represents a matrix.
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    public interface IMatrix<TValue> : ICloneable
        where TValue : new()
    {
        /// <summary>
        /// Gets the number of columns in the matrix.
        /// </summary>
        int ColumnCount { get; }
        /// <summary>
        /// Gets the number of rows in the matrix.
        /// </summary>
        int RowCount { get; }
        /// <summary>
        /// Gets or sets the element at position [i,j] of the matrix.
        /// </summary>
        /// <param name="i"></param>
        /// <param name="j"></param>
        /// <returns></returns>
        TValue this[int i, int j] { get; set; }
    }
}
