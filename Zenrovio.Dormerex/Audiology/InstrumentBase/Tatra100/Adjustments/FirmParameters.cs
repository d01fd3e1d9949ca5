using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.Adjustments
{
    /// <summary>
    /// The firmware parameters of the dual compression ratio channels under the names the Tatra
    /// adjustments give them. Each value is the identifier of the parameter: the gains and the
    /// ratio are firmware parameters (cast to ParamIdentifier), the thresholds acoustic ones (cast
    /// to ParamIdentifierAcoustic).
    /// </summary>
    public enum FirmParameters
    {
        /// <summary>Gain at the compression threshold (the kneepoint), set from GSoft.</summary>
        gainAtOutputCompressionThreshold = ParamIdentifier.HearingAids_HearingAidsDefineAdaptiveExpansion_GainAtCompressionThr,

        /// <summary>Gain at the expansion threshold, set from GAverage.</summary>
        gainAtOutputExpansionThreshold = ParamIdentifier.HearingAids_HearingAidsDefineAdaptiveExpansion_GainAtAdaptiveExpansionThr,

        /// <summary>Compression ratio for speech between the two thresholds (ratio = 1 / (slope + 1)).</summary>
        kSpeech = ParamIdentifier.HearingAids_ExpandoCompress_Ratio,

        /// <summary>Expansion threshold in dB SPL.</summary>
        expansionThreshold = ParamIdentifierAcoustic.EXPANSION_THRESHOLD,

        /// <summary>Compression threshold in dB SPL.</summary>
        kneepoint = ParamIdentifierAcoustic.COMPRESSION_THRESHOLD,
    }
}
