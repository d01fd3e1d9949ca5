using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// One acoustic option of an instrument: the receiver, connector, earpiece, dome and vent it is
    /// fitted with.
    /// </summary>
    public interface IAcousticOption
    {
        int EngineeringInstrumentId { get; }

        int DefaultWeighting { get; }

        Connector ConnectorType { get; }

        ModelingVent Vent { get; }

        string TubeSizeString { get; }

        AcousticPlumbingItem AcousticPlumbingItem { get; }

        EarpieceType EarpieceType { get; }

        EarbudType EarbudType { get; }

        RICReceiverTypeEnum RICReceiverTypeEnum { get; }

        bool IsOpen { get; }
    }
}
