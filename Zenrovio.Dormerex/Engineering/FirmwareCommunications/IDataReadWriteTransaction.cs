namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// A block of data that a protocol implementing IWriteDataCommands moves to or from the
    /// instrument in one exchange.
    /// </summary>
    public interface IDataReadWriteTransaction
    {
    }
}
