using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Names an undo transaction (the text shown for undo/redo) and the side it belongs to.
    /// </summary>
    public class UndoTransactionEventArgs : EventArgs
    {
        public static new readonly UndoTransactionEventArgs Empty = new UndoTransactionEventArgs(string.Empty, Side.None);

        public UndoTransactionEventArgs(string undoRedoText, Side side)
        {
            UndoRedoText = undoRedoText;
            Side = side;
        }

        public string UndoRedoText { get; private set; }

        public Side Side { get; private set; }
    }
}
