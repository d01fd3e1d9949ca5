using System;

namespace Zenrovio.Programming.Communication
{
	/// <summary>
	/// A live Bluetooth LE link to one hearing aid: GATT characteristic reads and writes, the
	/// signal strength, and SSI data exchange with the aid.
	/// </summary>
	public interface IBluetoothConnection : IDisposable
	{
		bool IsConnected { get; }

		byte[] ReadCharacteristic(string uuid, string serviceUuid = null);

		void WriteCharacteristic(string characteristic, byte[] value, string serviceUuid = null);

		int ReadRemoteRssi();

		/// <summary>
		/// Sends the buffer to the aid; when recvCount is above zero, waits for the reply and returns it.
		/// </summary>
		byte[] ExchangeData(byte[] buffer, int recvCount);

		void EnableLudicrousSpeed();

		void DisableLudicrousSpeed();
	}
}
