namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia
{
    /// <summary>
    /// Names under which the instrument and its memories keep the adjustments the indicators and
    /// the directionality manager look up.
    /// </summary>
    public static class DefinitionManager
    {
        public const string CellPhoneEntertainmentDeviceEnabled = "CellPhoneEntertainmentDeviceEnabled";
        public const string Directionality = "Directionality";
        public const string DTMFVolumeControlEnabled = "DTMFVolumeControlEnabled";
        public const string IncludeLastMemoryInRotation = "IncludeLastMemoryInRotation";
        public const string MediumPushAndHoldEnabled = "MediumPushAndHoldEnabled";
        public const string PushAndHoldSwitchMemoriesEnabled = "PushAndHoldSwitchMemoriesEnabled";
        public const string RemoteControlEnabled = "RemoteControlEnabled";
        public const string RemoteControlSpecialFeature = "RemoteControlSpecialFeature";
        public const string RemoteControlType = "RemoteControlType";
    }
}
