/*
 * Abstract contract for remote-control pairing: subclasses supply the address, enabled flag,
 * paired status and an unpair operation.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
	public abstract class InstrumentRemoteControlBehavior
	{
		#region Public abstract methods

		public abstract int RemoteControlAddress { get; set; }
		public abstract bool IsPairedWithRemoteControl { get; }
		public abstract bool IsEnabled { get; set; }
		public abstract void UnpairFromRemoteControl();

		#endregion

	}
}
