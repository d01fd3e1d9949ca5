using System;

namespace Zenrovio.Programming
{
	/// <summary>
	/// Base for live device connections; concrete wireless types supply the start time and release
	/// behavior.
	/// </summary>
	abstract public class DeviceConnection: IDisposable
	{
		/// <summary>
		/// Gets a <see cref="DateTimeOffset"/> which represents the time that this connection was established.
		/// </summary>
		/// <value>The connection start time.</value>
		abstract public DateTimeOffset ConnectionStartTime { get; }

		#region IDisposable implementation   
		/// <summary>
		/// Each subclass must release its own connection resources when the session ends.
		/// </summary>
		abstract public void Dispose ();
		#endregion
	}
}
