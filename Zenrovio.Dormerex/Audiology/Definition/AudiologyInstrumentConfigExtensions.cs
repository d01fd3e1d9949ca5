namespace Zenrovio.Dormerex.Audiology.Definition
{
    /// <summary>
    /// AudiologyInstrumentConfig Extensions
    /// </summary>
    public static class AudiologyInstrumentConfigExtensions
    {
        /// <summary>
        /// Determines whether the specified configuration is hawk.
        /// </summary>
        /// <param name="config">The configuration.</param>
        /// <returns>True if the configuration is hawk.</returns>
        public static bool IsHawk(this AudiologyInstrumentConfig config)
        {
            // Both parts are required: a Topaz Four or Hawk family alone is not enough without a
            // Custom product type, which comes from the style.
            return
                config.ProductFamily.IsTopazFourOrHawkProductFamily() &&
                config.ProductType == ProductType.Custom;
        }

        /// <summary>
        /// Determines whether the application should use IIC Type in 
        /// the product selection name for devices in ATMP.
        /// </summary>
        /// <param name="catalogEdition">The current catalog edition.</param>
        /// <returns>True if AIC should use IIC Type in the product selection name.</returns>
        public static bool UseIICinProductSelectionName(this int catalogEdition)
        {
            // catalogEdition is cast without a range check. Any value other than KIND or Lisound,
            // including an undefined one, gives false.
            Catalog catalog = (Catalog)catalogEdition;
            if (catalog == Catalog.KIND || catalog == Catalog.Lisound)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the fitting breaking version to use when loading the firmware config for this configuration.
        /// </summary>
        /// <param name="config">
        /// this
        /// </param>
        /// <returns>
        /// The <see cref="int"/>; -1 when no specific version is needed.
        /// </returns>
        public static int FittingBreakingVersionToUseForLoadingFirmwareConfig(this AudiologyInstrumentConfig config)
        {
            // Narwhal and Newt families need version 10 unless the device is BTE13 with gain 80.
            // For example, BTE13 with gain 70 gives 10, and BTE13 with gain 80 gives -1. Matrix
            // must be non-null once the family check passes.
            if (config.ProductFamily.IsNarwhalOrNewtProductFamily() && (config.Style != Style.BTE13 || config.Matrix.Gain != 80))
            {
                // the config files for Narwhal 1.0 that opol 10 reads does not match what opol 3 things it is reading
                return 10;
            }

            return -1;
        }

        /// <summary>
        /// Determines whether the AIC is for a KIND demo device.
        /// </summary>
        /// <param name="aic">The AIC to check.</param>
        /// <returns>True if the given AIC is for a KIND demo device.</returns>
        public static bool IsKINDDemoDevice(this AudiologyInstrumentConfig aic)
        {
            // A demo device is recognised only by family, BTE312 style and one exact gain: 59 for
            // Tesla-based wireless, 64 for Opal Two. Matrix must be non-null when family and style
            // match.
            if (aic.ProductFamily.IsTeslaBasedWirelessProductFamily() && aic.Style == Style.BTE312 && aic.Matrix.Gain == 59)
            {
                return true;
            }

            if (aic.ProductFamily.IsOpalTwoProductFamily() && aic.Style == Style.BTE312 && aic.Matrix.Gain == 64)
            {
                return true;
            }

            return false;
        }
    }
}
