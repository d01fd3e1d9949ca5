/*
 * Radio commands carry explicit codes 0 to 9, so reordering the members does not change their
 * values.
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications
{
    public enum RadioCommand : int
    {
        RF_TrimAndTune = 0,
        RF_ADV_BER_Transmit = 1,
        RF_ADV_BER_Receive = 2,
        RF_ADV_BER_Echo = 3,
        RF_ADV_BER_Stop = 4,
        RF_TimedConstantWave = 5,
        RF_ConstantWaveStop = 6,
        RF_GetCapabilities = 7,
        RF_EnableWireless = 8,
        RF_RSSI_Test = 9
    };
}
