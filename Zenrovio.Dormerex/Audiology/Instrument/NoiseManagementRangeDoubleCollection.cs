using System;
using Zenrovio.Framework.Collections;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Collection of double values indexed by <see cref="NoiseManagementRange" />.
    /// </summary>
    public class NoiseManagementRangeDoubleCollection : ArrayDictionary
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NoiseManagementRangeDoubleCollection" /> class.
        /// </summary>
        public NoiseManagementRangeDoubleCollection()
            : base(typeof(NoiseManagementRange))
        {
            // Every enum member is added with 0.0 up front, so reading any defined range never
            // hits a missing key.
            foreach (NoiseManagementRange value in Enum.GetValues(typeof(NoiseManagementRange)))
            {
                Add(value, 0.0);
            }
        }

        /// <summary>
        /// Gets the type of the base index.
        /// </summary>
        /// <value>
        /// The type of the base index.
        /// </value>
        private Type BaseIndexType
        {
            get 
            {
                return typeof(NoiseManagementRange);
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="T:System.Double" /> with the key of <paramref name="index" />.
        /// </summary>
        public double this[NoiseManagementRange index]
        {
            get
            {
                // The cast expects a boxed double; the constructor and the typed setter store only
                // doubles.
                return (double)base[index];
            }

            set
            {
                base[index] = value;
            }
        }
    }
}
