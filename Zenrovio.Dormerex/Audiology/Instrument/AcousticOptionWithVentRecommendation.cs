using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Holds one recommendation item per acoustic option; every constructor fills all seven
    /// properties so that no property is left null, using the empty defaults with isRecommended
    /// false for options that do not apply.
    /// </summary>
    public class AcousticOptionWithVentRecommendation : IAcousticOptionRecommendation
    {
        #region defaults

        /// <summary>
        /// Empty defaults used for options that do not apply; each is wrapped with isRecommended
        /// false, so consumers can read Value and IsRecommended without null checks on the item
        /// itself.
        /// </summary>
        private const RICReceiverTypeEnum receiverEmptyType = RICReceiverTypeEnum.Unknown;
        private const Connector connectorEmptyType = Connector.None;
        /// <summary>
        /// The only empty default that is null, so Matrix.Value is null whenever the option does
        /// not apply.
        /// </summary>
        private const Matrix matrixEmptyType = null;
        /// <summary>
        /// An empty string rather than null marks a tube size that does not apply.
        /// </summary>
        private const string tubeSizeEmptyType = "";
        private const EarpieceType earpieceEmptyType = Audiology.EarpieceType.Unknown;
        private const EarbudType earbudEmptyType = Audiology.EarbudType.Unknown;
        private const ModelingVent ventEmptyType = ModelingVent.Undefined;

        #endregion defaults

        #region Constructors

        /// <summary>
        /// default constructor, for deserialization
        /// </summary>
        public AcousticOptionWithVentRecommendation()
        {
        }

        /// receiverType, matrix (open receiver), earpieceType, earbudType (options for Connector.Rec).
        /// connectorType and tubeSizeString are set to None and "" because they are not applicable for this option.
        public AcousticOptionWithVentRecommendation( AcousticOptionRecommendationItem< RICReceiverTypeEnum > receiverType,
                                                     AcousticOptionRecommendationItem< Matrix > matrix,
                                                     AcousticOptionRecommendationItem< EarpieceType > earpieceType,
                                                     AcousticOptionRecommendationItem< EarbudType > earbudType )
        {
            // The incoming items are stored as given; a null argument leaves that property null.
            RICReceiverType = receiverType;
            // Receiver-based option: the connector and tube size items are filled with their empty
            // defaults.
            ConnectorType = new AcousticOptionRecommendationItem< Connector >( connectorEmptyType, false );
            Matrix = matrix;
            TubeSizeString = new AcousticOptionRecommendationItem< string >( tubeSizeEmptyType, false );
            EarpieceType = earpieceType;
            EarbudType = earbudType;
            // This overload carries an earbud, so the vent is the empty default.
            Vent = new AcousticOptionRecommendationItem< ModelingVent >( ventEmptyType, false );
        }

        /// receiverType, matrix (open receiver), earpieceType, vent (options for Connector.Rec).
        /// connectorType and tubeSizeString are set to None and "" because they are not applicable for this option.
        /// earbudType is set to Unknown because it is not applicable for this option.
        public AcousticOptionWithVentRecommendation( AcousticOptionRecommendationItem< RICReceiverTypeEnum > receiverType,
                                                     AcousticOptionRecommendationItem< Matrix > matrix,
                                                     AcousticOptionRecommendationItem< EarpieceType > earpieceType,
                                                     AcousticOptionRecommendationItem< ModelingVent > vent )
        {
            RICReceiverType = receiverType;
            ConnectorType = new AcousticOptionRecommendationItem< Connector >( connectorEmptyType, false );
            Matrix = matrix;
            TubeSizeString = new AcousticOptionRecommendationItem< string >( tubeSizeEmptyType, false );
            EarpieceType = earpieceType;
            // This overload carries a vent, so the earbud is the empty default.
            EarbudType = new AcousticOptionRecommendationItem< EarbudType >( earbudEmptyType, false );
            Vent = vent;
        }

        /// connectorType, tubeSizeString, earpieceType, vent (options for Connector.OrdinaryDomeTube, FlextipTube, TipTube, PowerDomeTube or
        /// tube).
        /// receiverType is set to Unknown because it is not applicable for this option.
        /// matrix is set to null because it is not applicable for this option.
        /// earbudType is set to Unknown because it is not applicable for this option.
        public AcousticOptionWithVentRecommendation( AcousticOptionRecommendationItem< Connector > connectorType,
                                                     AcousticOptionRecommendationItem< string > tubeSizeString,
                                                     AcousticOptionRecommendationItem< EarpieceType > earpieceType,
                                                     AcousticOptionRecommendationItem< ModelingVent > vent )
        {
            // Tube-based option: the receiver and matrix items are empty because the connector and
            // tube size describe the hookup instead.
            RICReceiverType = new AcousticOptionRecommendationItem< RICReceiverTypeEnum >( receiverEmptyType, false );
            ConnectorType = connectorType;
            Matrix = new AcousticOptionRecommendationItem< Matrix >( matrixEmptyType, false );
            TubeSizeString = tubeSizeString;
            EarpieceType = earpieceType;
            EarbudType = new AcousticOptionRecommendationItem< EarbudType >( earbudEmptyType, false );
            Vent = vent;
        }

        /// connectorType, tubeSizeString, earpieceType, earbudType (options for Connector.Earbud and ManualEarbud).
        /// receiverType is set to Unknown because it is not applicable for this option.
        /// matrix is set to null because it is not applicable for this option.
        /// vent is set to Undefined because it is not applicable for this option.
        public AcousticOptionWithVentRecommendation( AcousticOptionRecommendationItem< Connector > connectorType,
                                                     AcousticOptionRecommendationItem< string > tubeSizeString,
                                                     AcousticOptionRecommendationItem< EarpieceType > earpieceType,
                                                     AcousticOptionRecommendationItem< EarbudType > earbudType )
        {
            // Earbud option: the receiver, matrix and vent items are empty.
            RICReceiverType = new AcousticOptionRecommendationItem< RICReceiverTypeEnum >( receiverEmptyType, false );
            ConnectorType = connectorType;
            Matrix = new AcousticOptionRecommendationItem< Matrix >( matrixEmptyType, false );
            TubeSizeString = tubeSizeString;
            EarpieceType = earpieceType;
            EarbudType = earbudType;
            Vent = new AcousticOptionRecommendationItem< ModelingVent >( ventEmptyType, false );
        }

        /// vent (option for Connector.ReceiverFitAccessory)
        /// receiverType is Unknown because it is not applicable for this option.
        /// matrix is null because it is not applicable for this option.
        /// connectorType is None because it is not applicable for this option.
        /// tubeSizeString is "" because it is not applicable for this option.
        /// earpieceType is Unknown because it is not applicable for this option.
        /// earbudType is Unknown because it is not applicable for this option.
        public AcousticOptionWithVentRecommendation( AcousticOptionRecommendationItem< ModelingVent > vent )
        {
            // Vent-only option: all six other items are empty, so only Vent can carry a
            // recommendation.
            RICReceiverType = new AcousticOptionRecommendationItem< RICReceiverTypeEnum >( receiverEmptyType, false );
            ConnectorType = new AcousticOptionRecommendationItem< Connector >( connectorEmptyType, false );
            Matrix = new AcousticOptionRecommendationItem< Matrix >( matrixEmptyType, false );
            TubeSizeString = new AcousticOptionRecommendationItem< string >( tubeSizeEmptyType, false );
            EarpieceType = new AcousticOptionRecommendationItem< EarpieceType >( earpieceEmptyType, false );
            EarbudType = new AcousticOptionRecommendationItem< EarbudType >( earbudEmptyType, false );
            Vent = vent;
        }

        #endregion Constructors

        #region IAcousticOptionRecommendation

        /// <summary>
        /// The recommended (or not) receiver type enumeration.
        /// </summary>
        public AcousticOptionRecommendationItem< RICReceiverTypeEnum > RICReceiverType { get; set; }

        /// <summary>
        /// The recommended (or not) acoustic hookup connector.
        /// </summary>
        public AcousticOptionRecommendationItem< Connector > ConnectorType { get; set; }

        /// <summary>
        /// The recommended (or not) enumerated open receiver distance value (does not differentiate specific matrices of the same sort,
        /// such as 3163-70 and 3163-71; just the sort).
        /// </summary>
        public AcousticOptionRecommendationItem< Matrix > Matrix { get; set; }

        /// <summary>
        /// The recommended (or not) standardized tube size string.
        /// </summary>
        public AcousticOptionRecommendationItem< string > TubeSizeString { get; set; }

        /// <summary>
        /// The recommended (or not) earpiece type.
        /// </summary>
        public AcousticOptionRecommendationItem< EarpieceType > EarpieceType { get; set; }

        /// <summary>
        /// The recommended (or not) earbud type.
        /// </summary>
        public AcousticOptionRecommendationItem< EarbudType > EarbudType { get; set; }

        /// <summary>
        /// The recommended (or not) vent.
        /// </summary>
        public AcousticOptionRecommendationItem< ModelingVent > Vent { get; set; }

        #endregion IAcousticOptionRecommendation
    }
}
