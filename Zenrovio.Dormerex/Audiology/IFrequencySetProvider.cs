namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// The frequency sets (Hz) and band counts of a product's bandwidth: the grids curves are
    /// calculated and displayed on, the firmware's channel centres and the limits of the product.
    /// </summary>
    public interface IFrequencySetProvider
    {
        int ProductBandwidth { get; }

        int FirmwareBandwidth { get; }

        int MaxProductDSPBands { get; }

        int MaxFirmwareDSPBands { get; }

        int FrequencyCount { get; }

        int[] CurveFrequencies { get; }

        int[] ModeledResponseFrequencies { get; }

        int[] Audiometric100HzThirdOctaveCurveFrequencies { get; }

        int[] ThirdOctaveCurveFrequencies { get; }

        int[] FirmwareChannelCenterFrequencies { get; }

        int[] FirmwareChannelCenterDisplayedFrequencies { get; }

        int[] DualCompressionRMSFrequencies { get; }

        int[] AudiometerPlayableFrequencies { get; }

        double FrequencyTranslationThreshold { get; }

        double SpatialHearingThreshold { get; }

        System.Collections.Generic.IEnumerable<TinnitusBandDefinition> TinnitusBands { get; }
    }
}
