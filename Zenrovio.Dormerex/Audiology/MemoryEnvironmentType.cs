namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// How an environment's memory is set up. Simple is every environment that is not a telephone,
    /// disabled or offsets environment.
    /// </summary>
    public enum MemoryEnvironmentType
    {
        Simple = 0,
        Telephone = 1,
        TelephoneOffsets = 2,
        ReceiveStreamingOffsets = 3,
        Disabled = 4,
        Acoustic = 5,
        Audio = 6,
        AudioStreaming = 7,
        Auto = 8,
        AutomaticPediatric = 9,
        BluetoothStreaming = 10,
        BluetoothStreaming_Monaural = 11,
        CM3T = 12,
        E2ENormalTelecoilOffsets = 13,
        E2EReceiveStreamOffsets = 14,
        E2ePhoneStreaming = 15,
        EarToEarStream = 16,
        FoldBack = 17,
        FrequencyShift = 18,
        Hands_Only = 19,
        InSitu = 20,
        Inductive = 21,
        NonAcoustic = 22,
        None = 23,
        Normal = 24,
        ReceiveStream = 25,
        Streaming = 26,
        Ted = 27,
        Telecoil = 28,
        Teleloop = 29,
        Telephony = 30,
        TransmitOnlyEarToEar = 31,
        TreatedFOB = 32
    }
}
