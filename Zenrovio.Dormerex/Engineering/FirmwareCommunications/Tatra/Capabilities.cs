/*
 * Gives each firmware capability one bit in a 64-bit flags enum, so a set of capabilities is a
 * bitwise OR of flags and a test is (set & flag) != 0. The trailing comments give each bit's
 * decimal value.
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications.Tatra
{
    /// <summary>
    /// Capabilities supported by this firmware.
    /// </summary>
    [System.Flags]
    public enum Capabilities : long
    {
        NoOperation         = 0x0000000000000001,   //      1
        ReadToBuffer        = 0x0000000000000002,   //      2
        WriteFromBuffer     = 0x0000000000000004,   //      4
        ResetCommand        = 0x0000000000000008,   //      8
        BlockChecksum       = 0x0000000000000010,   //     16
        DSPEnable           = 0x0000000000000020,   //     32
        CallSubProgram      = 0x0000000000000040,   //     64
        EnableOutput        = 0x0000000000000080,   //    128
        EnableFittingSession= 0x0000000000000100,   //    256
        RefreshMemory       = 0x0000000000000200,   //    512
        ToggleSine          = 0x0000000000000400,   //  1,024
        PlayIndicator       = 0x0000000000000800,   //  2,048
        CopyMemory          = 0x0000000000001000,   //  4,096
        ReadWriteMemory     = 0x0000000000002000,   //  8,192
        RealTimeStreaming   = 0x0000000000004000,   // 16,384
        SetParameters       = 0x0000000000008000,   // 32,768
        DataLogSupport      = 0x0000000000010000,   // 65,536
        /// <summary>
        /// TeslaSetUI shares 0x10000 with DataLogSupport. Likewise, TeslaResistiveID shares 0x20000
        /// with SelfDiagnostics, and PowerOff shares 0x100000 with FBCInitializationSupport.
        /// Testing one name of a pair therefore also matches the other, and ToString shows only one
        /// of the two names.
        /// </summary>
        TeslaSetUI          = 0x0000000000010000,   // 65,536
        TeslaResistiveID    = 0x0000000000020000,   // 131,072
        SelfDiagnostics     = 0x0000000000020000,   // 131,072
        CustomToneSeq       = 0x0000000000040000,   // 262,144
        FBCResetSupport     = 0x0000000000080000,   // 524,288
        PowerOff            = 0x0000000000100000,
        FBCInitializationSupport = 0x0000000000100000,  // 1,048,576
        ReadWriteChecksum   = 0x0000000000200000,   // 2,097,152
        RealEarMeasurement  = 0x0000000000400000,   // 4,194,304
        ReadWriteChecksum2  = 0x0000000000800000,   // 8,388,608
        RWBlock2            = 0x0000000001000000,   // 16,777,216
        RWBlock3            = 0x0000000002000000,   // 33,554,432
        RWBlock4            = 0x0000000004000000,   // 67,108,864

        /// <summary>
        /// Bits 27 to 31 are unused, and the flags from here start at bit 32, so they exist only in
        /// a 64-bit value. Casting a capability set to int drops RFEnable and every flag after it.
        /// </summary>
        RFEnable            = 0x0000000100000000,
        WirelessRefresh     = 0x0000000200000000,
        SparseWrite         = 0x0000000400000000,
        EnableBLEWirelessLinkSpeed = 0x0000000800000000,
        EnableIPhoneHSM     = 0x0000001000000000,

        /// <summary>
        /// TeslaRFCommands is bit 39 and Reinitialize is bit 37, which leaves bit 38 unused.
        /// </summary>
        TeslaRFCommands     = 0x0000008000000000,
        Reinitialize        = 0x0000002000000000,
    };
}
