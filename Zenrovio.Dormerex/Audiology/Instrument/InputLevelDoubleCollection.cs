using System;
using Zenrovio.Framework.Collections;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Keyed by the InputLevel type that is resolved by name at load.
    /// </summary>
    public class InputLevelDoubleCollection : ArrayDictionary
    {
        private static Type _baseIndexType = System.Type.GetType("Zenrovio.Hia.Audiology.InputLevel, Zenrovio.Hia.Audiology");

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

        public double this[MemoryType index]
        {
            get
            {
                return (double)(this[(object)index]);
            }
            set
            {
                // The setter calls Add, so what happens to an existing key depends on
                // ArrayDictionary.Add.
                this.Add((object)index, (object)value);
            }
        }
    }
}
