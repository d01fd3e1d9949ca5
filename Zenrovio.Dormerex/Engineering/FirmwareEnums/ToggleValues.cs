namespace Zenrovio.Dormerex.Engineering.FirmwareEnums
{
    /// <summary>
    /// Values of a firmware on/off switch.
    /// </summary>
    public enum ToggleValues
    {
        Off = 0,
        On = 1
    }
}
