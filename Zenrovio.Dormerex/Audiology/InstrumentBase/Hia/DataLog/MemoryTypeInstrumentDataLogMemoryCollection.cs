/*
 * Maps each MemoryType value to an InstrumentDataLogMemoryV1 by building on ArrayDictionary, which
 * receives the MemoryType enum type as its index type.
 */
using System;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Framework.Collections;


namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    public class MemoryTypeInstrumentDataLogMemoryCollection : ArrayDictionary
    {
        static Type _baseIndexType = typeof(MemoryType);

        public MemoryTypeInstrumentDataLogMemoryCollection() :
            base(_baseIndexType) { }

        private Type BaseIndexType
        {
            get
            {
                return _baseIndexType;
            }
        }

        /// <summary>
        /// This typed indexer hides the base one. A read casts the stored object, so a value of
        /// another type throws, and a write goes through Add.
        /// </summary>
        public new InstrumentDataLogMemoryV1 this[MemoryType index]
        {
            get
            {
                return (InstrumentDataLogMemoryV1)base[index]; 
            }

            set
            {
                this.Add(index, value);
            }
        }
    }
}
