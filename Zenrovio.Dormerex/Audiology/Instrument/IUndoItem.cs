namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// An object whose whole state can be taken as a blob and put back, for undo and for
    /// restoring an instrument after an operation that may fail.
    /// </summary>
    public interface IUndoItem
    {
        byte[] SerializeForUndo();

        void DeserializeIntoForUndo(byte[] blobState);

        void DeserializeIntoForUndo(byte[] blobState, bool skipAidIsKingData);
    }
}
