using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Engineering.FirmwareEnums;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    public interface IAcousticOptionRecommendation
    {
        /// <summary>
        /// Each option is wrapped in a recommendation item rather than exposed as a raw value.
        /// </summary>
        AcousticOptionRecommendationItem<RICReceiverTypeEnum> RICReceiverType { get; }
        AcousticOptionRecommendationItem<Connector> ConnectorType { get; }
        AcousticOptionRecommendationItem<Matrix> Matrix { get; }
        /// <summary>
        /// Tube size is carried as text, not as an enum like the other options.
        /// </summary>
        AcousticOptionRecommendationItem<string> TubeSizeString { get; }
        AcousticOptionRecommendationItem<EarpieceType> EarpieceType { get; }
        AcousticOptionRecommendationItem<EarbudType> EarbudType { get; }
        AcousticOptionRecommendationItem<ModelingVent> Vent { get; }
    }
}
