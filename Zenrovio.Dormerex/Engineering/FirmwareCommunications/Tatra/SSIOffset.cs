namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications.Tatra
{
    /// <summary>
    /// Byte positions in the SSI control block. Offset 9 is not named, and SSIControlLength is 12 -
    /// 2 = 10.
    /// </summary>
    public enum SSIOffset
    {
        StatusWordHigh = 0,
        StatusWordLow = 1,
        SlaveCommand = 2,
        TargetMemorySpec = 3,
        TransferLengthHigh = 4,      // upper byte of 16-bit word
        TransferLengthLow = 5,
        TargetAddressHigh = 6,
        TargetAddressMid = 7,
        TargetAddressLow = 8,
        SSIBufferAddressHigh = 10,
        SSIBufferAddressLow = 11,
        SSIGeneralPurposeBuffer = 12,
        /// <summary>
        /// 12 + 384 = 396 bytes into the control area. 384 is 128 words at 3 bytes each.
        /// </summary>
        SSIRealTimeDataBuffer = 12 + 384,
        SSIRealTimeDataBufferLength = 60, // in words
        SSIControlLength = 12 - 2,        // up to the general purpose buffer
        MaxBufferLengthinWords = 170,     // length of the fixed memory segment used for SSI buffering
        /// <summary>
        /// 170 words * 3 bytes = 510 bytes; each word is 3 bytes.
        /// </summary>
        MaxBufferLengthinBytes = MaxBufferLengthinWords * 3,
        /// <summary>
        /// 510 + 12 = 522 bytes in total.
        /// </summary>
        SSIMemoryLength = MaxBufferLengthinWords * 3 + 12,  // SSI control plus buffer length
    }
}
