namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines various pairing conflict categories.  Rather than expose class names and internal
    /// learning details, these more general terms are used to convey what is going on to the
    /// user at a higher level.
    /// </summary>
    public enum PairingConflictCategories
    {
        /// <summary>Conflicting memory configuration exists</summary>
        Memories,

        /// <summary>Conflicting remote control configuration exists</summary>
        RemoteControl,

        /// <summary>Conflicting audio streaming configuration exists</summary>
        AudioStreaming,

        /// <summary>Conflicting push button configuration exists</summary>
        PushButton,

        /// <summary>Conflicting self-learning configuration exists</summary>
        SelfLearning,

        /// <summary>Conflicting user control direction exists</summary>
        UserControlDirection,

        /// <summary>Conflicting microphone settings per memory exists</summary>
        MicrophoneSettingsPerMemory,

        /// <summary>Conflicting Auto streaming settings exists</summary>
        AutoStreamingEnabled,

        /// <summary>Conflicting RemoteMic settings exists</summary>
        RemoteMic,

        /// <summary>Conflicting MiniMobile setting exists</summary>
        MiniMobile
    }
}
