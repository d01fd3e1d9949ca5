namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// Firmware commands whose support a protocol reports through IsCommandSupported.
    /// </summary>
    public enum FirmwareCommand
    {
        BurnRAMBlock,
        ReadWriteBlockVersion3,
        StartTone,
        StopTone,
    }
}
