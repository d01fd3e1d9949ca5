/*
 * Moves raw data for a transaction over a programmer channel, the same 64-bit number Identify
 * takes, and ReadData returns the bytes.
 */
using Zenrovio.Dormerex.Engineering.Firmware;


namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    public interface IWriteDataCommands
    {
        void WriteData(IDataReadWriteTransaction transaction, ulong programmerChannel);
        byte[] ReadData(IDataReadWriteTransaction transaction, ulong programmerChannel);
    }
}
