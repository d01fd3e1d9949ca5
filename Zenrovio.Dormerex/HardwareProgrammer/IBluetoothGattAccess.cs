/*
 * Abstracts GATT characteristic reads and writes by UUID, plus raw byte exchange with a transfer
 * length and header size.
 */
namespace Zenrovio.Dormerex.HardwareProgrammer
{
    public interface IBluetoothGattAccess
    {
        T ReadCharacteristic<T>(string uuid);
        void WriteCharacteristic<T>(string uuid, T data);

        int TransferLength { get; }
        int HeaderSize { get; }
        byte[] ExchangeData(byte[] dataOut);
    }
}
