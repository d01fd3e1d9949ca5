/*
 * Gives extra SSI command codes 0x40 to 0x43 and 0x51 to 0x52, all above the highest SlaveCommands
 * value of 34.
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications.Tatra
{
    public enum CustomSSICommands
    {
        SSI_EnableAutoExecute = 0x40,
        SSI_DisableAutoExecute = 0x41,
        SSI_AbortFBCInitialization = 0x42,
        SSI_StopCustomToneSequence = 0x43,
        SSI_ReadSetupWithCRC = 0x51,
        SSI_WriteWithCRC =0x52
    }
}
