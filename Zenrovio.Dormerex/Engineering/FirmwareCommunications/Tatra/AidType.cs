namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications.Tatra
{
    /// <summary>
    /// These flags are used to specify the type or style of hearing aid.
    /// </summary>
    public enum AidType
    {
        Unknown,
        Omni,
        Directional,
        DirectionalOnly,
        AdaptivityDisabled,
        OmniAdaptivity,
        JMA,
    };
}
