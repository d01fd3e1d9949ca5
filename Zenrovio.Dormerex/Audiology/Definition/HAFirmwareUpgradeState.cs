namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// Firmware upgrade state stored in the fitting MDA. HAFirmwareUpgradeSuccess is 0, so a
    /// cleared MDA reports no upgrade in progress; any other state counts as an upgrade in
    /// progress.
    /// </summary>
    public enum HAFirmwareUpgradeState
    {
        HAFirmwareUpgradeSuccess = 0,
        Upgrade = 1,
        RestoreSettings = 2,
        FirmwareUpgradeNecessary = 3,
        GainMapInvalidated = 4,
        MdaNotSet = 5
    }
}
