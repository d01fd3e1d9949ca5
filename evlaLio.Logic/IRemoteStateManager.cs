using System;
using evlaLio.Common;

namespace evlaLio.Logic
{
	/// <summary>
	/// Enablement of the remote-control view's controls.
	/// </summary>
	public interface IRemoteStateManager
	{
		event EventHandler DisableControls;

		event EventHandler<BoolCharacteristicEventArgs> NoiseControlEnablementChanged;
	}
}
