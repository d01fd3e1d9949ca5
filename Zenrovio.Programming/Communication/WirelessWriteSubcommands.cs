namespace Zenrovio.Programming.Communication
{
	/// <summary>
	/// Kinds of SSI write passed to IBluetoothConnection.ExchangeData. Both are answered by the
	/// aid, so the exchange waits for the reply.
	/// </summary>
	public static class WirelessWriteSubcommands
	{
		public const int RegularCommand = 1;
		public const int RegularCommandResponse = 2;
	}
}
