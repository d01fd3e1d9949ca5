using System;

namespace Zenrovio.Dormerex.Engineering.Firmware.Interfaces
{
    /// <summary>
    /// Called when a parameter value that the handler subscribed to is set.
    /// </summary>
    public delegate void SettingChanged_EventHandler(object sender, SettingChanged_EventArgs e);
}
