using System;
using Zenrovio.Framework.Collections;
using Zenrovio.Dormerex.Audiology.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.DataLog
{
    /// <summary>
    /// Enum keyed collection of FirmwareInputLevel ints
    /// </summary>
    internal class FirmwareInputLevelIntCollection : ArrayDictionary
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public FirmwareInputLevelIntCollection()
            : base(typeof(FirmwareInputLevel))
        {
        }


        private Type BaseIndexType
        {
            get { return typeof(FirmwareInputLevel); }
        }
        /// <summary>
        /// Gets/sets the dictionary entry for the specified FirmwareInputLevel.
        /// </summary>
        /// <param name="index">firmware input level.</param>
        /// <returns>int value.</returns>
        public int this[FirmwareInputLevel index]
        {
            get
            {
                // The cast throws if no int was stored for this level.
                return (int)base[index];
            }
            set
            {
                // The setter goes through Add, so its behaviour on an existing key is that of the
                // base collection.
                base.Add(index, value);
            }
        }
    }
}
