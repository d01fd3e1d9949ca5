namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Interface for a Pairing Address Prefix
    /// </summary>
    public interface IPairingAddressPrefix
    {
        /// <summary>
        /// Prefix used for pairing addresses.
        /// </summary>
        string Prefix { get; }
    }
}
