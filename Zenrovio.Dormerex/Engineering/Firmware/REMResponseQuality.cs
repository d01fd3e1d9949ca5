namespace Zenrovio.Dormerex.Engineering.Firmware
{
    /// <summary>
    /// How closely a real ear measurement must follow the desired response, as the desired
    /// REM response quality file names it.
    /// </summary>
    public enum REMResponseQuality
    {
        Low = 0,
        Medium = 1,
        High = 2,
    }
}
