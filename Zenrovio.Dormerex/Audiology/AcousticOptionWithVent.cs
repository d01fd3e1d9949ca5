namespace Zenrovio.Dormerex.Audiology
{
    using System;
    using System.Globalization;
    using Definition;

    /// <summary>
    /// Represents a combination of receiver, dome, earhook, and tube size.
    /// </summary>
    public sealed class AcousticOptionWithVent : IAcousticOption
    {
        /// <summary>
        /// Starts empty rather than null so the getter never returns null; the setter keeps that
        /// rule.
        /// </summary>
        private string _tubeSizeString = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="AcousticOptionWithVent"/> class.
        /// </summary>
        /// <param name="eiId">engineering instrument ID.</param>
        /// <param name="receiverType">receiver type enum.</param>
        public AcousticOptionWithVent(int eiId, RICReceiverTypeEnum receiverType = RICReceiverTypeEnum.StockReceiver)
        {
            // RICReceiverTypeEnum has a private setter, so only the constructors can set it; when
            // omitted it is the stock (standard) receiver.
            EngineeringInstrumentId = eiId;
            RICReceiverTypeEnum = receiverType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AcousticOptionWithVent"/> class.
        /// </summary>
        /// <param name="that">The AcousticOptionWithVent to copy from.</param>
        public AcousticOptionWithVent(IAcousticOption that)
        {
            // Copies member by member. AcousticPlumbingItem is a class, so the copy shares the
            // same item instance with the source. A null TubeSizeString on the source makes this
            // constructor throw through the setter below.
            EngineeringInstrumentId = that.EngineeringInstrumentId;
            DefaultWeighting = that.DefaultWeighting;
            ConnectorType = that.ConnectorType;
            Vent = that.Vent;
            TubeSizeString = that.TubeSizeString;
            AcousticPlumbingItem = that.AcousticPlumbingItem;
            EarpieceType = that.EarpieceType;
            EarbudType = that.EarbudType;
            RICReceiverTypeEnum = that.RICReceiverTypeEnum;
        }

        /// <summary>
        /// Gets or sets the DefaultWeighting (more weight = more preferred).
        /// </summary>
        public int DefaultWeighting { get; set; }

        /// <summary>
        /// Gets or sets the receiver.
        /// </summary>
        public Connector ConnectorType { get; set; }

        /// <summary>
        /// Gets or sets the Vent ("open" or "closed").
        /// </summary>
        public ModelingVent Vent { get; set; }

        /// <summary>
        /// Gets or sets the TubeSize (as displayed in the UI / used in audiologist reports).
        /// </summary>
        public string TubeSizeString
        {
            get
            {
                return _tubeSizeString;
            }

            set
            {
                // Null is refused; use an empty string when there is no tube size.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                _tubeSizeString = value;
            }
        }

        /// <summary>
        /// Gets AcousticPlumbingItem.
        /// </summary>
        public AcousticPlumbingItem AcousticPlumbingItem { get; set; }

        /// <summary>
        /// Gets Earpiece type.
        /// </summary>
        public EarpieceType EarpieceType { get; set; }

        /// <summary>
        /// Gets Earbud type.
        /// </summary>
        public EarbudType EarbudType { get; set; }

        /// <summary>
        /// Gets Ric receiver type.
        /// </summary>
        public RICReceiverTypeEnum RICReceiverTypeEnum { get; private set; }

        /// <summary>
        /// Gets value of earpiece specific engineering instrument Id.
        /// </summary>
        public int EngineeringInstrumentId { get; private set; }

        /// <summary>
        /// Returns a string that represents the current object.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            // A missing plumbing item prints as "null" instead of throwing.
            string apiString = AcousticPlumbingItem != null ? AcousticPlumbingItem.Id.ToString(CultureInfo.InvariantCulture) : "null";
            // Placeholder {8}, the instrument id, comes first in the text although it is the last
            // argument; keep the format and the argument list in step when adding fields.
            return string.Format(
                CultureInfo.InvariantCulture,
                "eiId={8}, API={0}, Connector={1}, Vent={2}, TubeSize={3}, Earpiece={4}, Earbud={5}, DefaultWeighting={6}, RICReceiverTypeEnum={7}",
                    apiString, ConnectorType, Vent, TubeSizeString, EarpieceType, EarbudType, DefaultWeighting, RICReceiverTypeEnum, EngineeringInstrumentId
                );
        }

        /// <summary>
        /// For an earbud earpiece only the earbud type decides openness; every other earpiece goes
        /// by the vent, whatever the earbud type holds.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return EarpieceType == EarpieceType.Earbud ?
                    EarbudType.IsOpen() :
                    Vent.IsOpen();
            }
        }
    }
}
