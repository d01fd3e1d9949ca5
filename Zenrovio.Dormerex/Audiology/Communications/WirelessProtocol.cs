namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// Wireless Protocols supported by the instruments.
    /// </summary>
    // PLEASE BE CAREFUL MODIFYING THIS from the legacy values IN THIS file, ProtocolSelect.cs in Audiology.Definition
    // and wireless_def.h
    public enum WirelessProtocol
    {

        /// <summary>
        /// The values start at 1, so a value of 0 matches no protocol. They are explicit, so they
        /// must stay aligned with the other definitions named above.
        /// </summary>
        Procom = 1,
        Starcom = 2,
        Bluetooth_Low_Energy = 3 
    }
}
