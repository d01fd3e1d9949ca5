using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Interface for the acoustic option recommendation objects - to assist with the genearlization of a feature that displays the
    /// recommended acoustic option information.
    /// </summary>
    public partial interface IAcousticOptionRecommendation
    {
        /// <summary>
        /// The receiver type is not applicable - I/O clears stored value, uses available value or default definition value (with isRecommended
        /// set to false).
        /// If the receiver type is applicable - on PI it sets stored value to the recommended value (or definition value as fallback)
        /// with isRecommended set to false.
        /// </summary>
        AcousticOptionRecommendationItem< RICReceiverTypeEnum > RICReceiverType { get; set; }

        /// <summary>
        /// The connector type is not applicable -  I/O clears stored value, uses available value or default definition value (with isRecommended
        /// set to false).
        /// If the connector type is applicable - on PI it sets stored value to the recommended value with isRecommended set to false.
        /// </summary>
        AcousticOptionRecommendationItem< Connector > ConnectorType { get; set; }

        /// <summary>
        /// The matrix (open receiver setting) is not applicable - I/O clears stored value, uses available value or default definition value (with isRecommended
        /// set to false).
        /// If the matrix is applicable - on PI it sets stored value to the recommended value (or definition value as fallback)
        /// with isRecommended set to false.
        /// </summary>
        AcousticOptionRecommendationItem< Matrix > Matrix { get; set; }

        /// <summary>
        /// The tube size string is not applicable - I/O clears stored value, uses available value or default definition value
        /// (with isRecommended set to false).
        /// If the tube size string is applicable - on PI it sets stored value to the recommended value with isRecommended set to false.
        /// </summary>
        AcousticOptionRecommendationItem< string > TubeSizeString { get; set; }

        /// <summary>
        /// The earpiece type is not applicable - I/O clears stored value, uses available value or default definition value with
        /// isRecommended_definition set to false.
        /// If the earpiece type is applicable -  on PI it sets stored value to the recommended value (or definition value as fallback)
        /// with isRecommended set to false.
        /// </summary>
        AcousticOptionRecommendationItem< EarpieceType > EarpieceType { get; set; }

        /// <summary>
        /// The earbud type is not applicable - I/O clears stored value, uses available value or default definition value (with isRecommended
        /// set to false).
        /// If the earbud type is applicable - on PI it sets stored value to the recommended value (or definition value as fallback)
        /// with isRecommended set to false.
        /// </summary>
        AcousticOptionRecommendationItem< EarbudType > EarbudType { get; set; }

        /// <summary>
        /// The vent is not applicable - I/O clears stored value, uses available value or default definition value (with isRecommended
        /// set to false).
        /// If the vent is applicable -  on PI it sets stored value to the recommended value (or definition value as fallback)
        /// with isRecommended set to false.
        /// </summary>
        AcousticOptionRecommendationItem< ModelingVent > Vent { get; set; }
    }
}
