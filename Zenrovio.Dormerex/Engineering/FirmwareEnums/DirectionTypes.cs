namespace Zenrovio.Dormerex.Engineering.FirmwareEnums
{
    /// <summary>
    /// Direction of a user control function as the firmware's direction flags store it.
    /// </summary>
    public enum DirectionTypes
    {
        Decrease = 0,
        Increase = 1
    }
}
