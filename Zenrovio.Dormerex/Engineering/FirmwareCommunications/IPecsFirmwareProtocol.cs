namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    /// <summary>
    /// A firmware protocol of the PECS family; measurements read through one keep it.
    /// </summary>
    public interface IPecsFirmwareProtocol : IFirmwareProtocol
    {
    }
}
