using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// An undo item whose stored state can go stale (e.g. memory blocks not read yet) and be
    /// brought up to date again.
    /// </summary>
    public interface IReserializableUndoItem : IUndoItem
    {
        /// <summary>
        /// Takes a stored state and returns it with this item's current valid data in it.
        /// </summary>
        byte[] ReserializeForUndo(byte[] serializedData);

        /// <summary>
        /// Raised when stored states should be reserialized.
        /// </summary>
        event EventHandler RequestReserializeForUndo;
    }
}
