namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Names of the adjustments the instrument definition gives an HIA instrument and its
    /// memories, for lookups in their adjustment collections. Each value is the adjustment's
    /// name.
    /// </summary>
    public static class DefinitionManager
    {
        public const string CellPhoneEntertainmentDeviceEnabled = "CellPhoneEntertainmentDeviceEnabled";
        public const string DTMFVolumeControlEnabled = "DTMFVolumeControlEnabled";
        public const string Directionality = "Directionality";
        public const string IncludeLastMemoryInRotation = "IncludeLastMemoryInRotation";
        public const string MediumPushAndHoldEnabled = "MediumPushAndHoldEnabled";
        public const string PushAndHoldSwitchMemoriesEnabled = "PushAndHoldSwitchMemoriesEnabled";
        public const string RemoteControlEnabled = "RemoteControlEnabled";
        public const string RemoteControlSpecialFeature = "RemoteControlSpecialFeature";
        public const string RemoteControlType = "RemoteControlType";
    }
}
