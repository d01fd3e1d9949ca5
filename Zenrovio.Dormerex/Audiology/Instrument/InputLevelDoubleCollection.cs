/*
 * Stores double values keyed by InputLevel on an ArrayDictionary built with InputLevel as its
 * index type; the typed indexer boxes key and value.
 */
using System;
using Zenrovio.Framework.Collections;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Keyed by InputLevel.
    /// </summary>
    public class InputLevelDoubleCollection : ArrayDictionary
    {
        private static Type _baseIndexType = typeof(InputLevel);

        public InputLevelDoubleCollection()
            : base(_baseIndexType)
        {

        }

        private System.Type BaseIndexType
        {
            get
            {
                return _baseIndexType;
            }
        }

        public double this[InputLevel index]
        {
            get
            {
                // The unboxing cast requires the stored object to be a boxed double.
                return (double)(this[(object)index]);
            }
            set
            {
                this.Add((object)index, (object)value);
            }
        }
    }
}
