namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// AudiologyInstrumentDefinition Extensions
    /// </summary>
    public static class AudiologyInstrumentDefinitionExtensions
    {
        /// <summary>Determines whether this instance supports florence features.</summary>
        /// <param name="definition">The AudiologyInstrumentDefinition which represents this.</param>
        /// <returns>True if florence bluetooth features are supported.</returns>
        public static bool SupportsFlorenceFeatures(this AudiologyInstrumentDefinition definition)
        {
            // && binds tighter than ||, so there are three cases. Platform 5 needs firmware 9 or
            // higher, and platform 6 needs firmware 10 or higher, both excluding firmware 31.
            // Topaz Four or Hawk families qualify whatever the firmware. FirmwareConfig must be
            // non-null.
            return definition.FirmwareConfig.PlatformID == 5 && definition.FirmwareConfig.FirmwareID >= 9 && definition.FirmwareConfig.FirmwareID != 31
                || definition.FirmwareConfig.PlatformID == 6 && definition.FirmwareConfig.FirmwareID >= 10 && definition.FirmwareConfig.FirmwareID != 31
                || definition.AudiologyInstrumentConfig.ProductFamily.IsTopazFourOrHawkProductFamily();
        }
    }
}
