/*
 * Indexes the entries of a real-time data block with implicit offsets. Twelve output levels take 0
 * to 11, broadband input takes 12, eight expansion flags take 13 to 20, the next four take 21 to
 * 24, and eight adaptation gains take 25 to 32.
 */
namespace Zenrovio.Dormerex.Engineering.FirmwareCommunications.Tatra
{
    public enum RealTimeDataOffset
    {
        OutputLevel1 = 0,
        OutputLevel2,
        OutputLevel3,
        OutputLevel4,
        OutputLevel5,
        OutputLevel6,
        OutputLevel7,
        OutputLevel8,
        OutputLevel9,
        OutputLevel10,
        OutputLevel11,
        OutputLevel12,
        BroadbandInputLevel,
        ExpansionActive1,
        ExpansionActive2,
        ExpansionActive3,
        ExpansionActive4,
        ExpansionActive5,
        ExpansionActive6,
        ExpansionActive7,
        ExpansionActive8,
        /// <summary>
        /// Adding or removing a member shifts every offset below it; DirectionalWeight is 21 only
        /// because 21 members come before it.
        /// </summary>
        DirectionalWeight,
        OwnSpeechActive,
        WindNoiseActive,
        MachineNoiseActive,
        EnvAdaptationGain1,
        EnvAdaptationGain2,
        EnvAdaptationGain3,
        EnvAdaptationGain4,
        EnvAdaptationGain5,
        EnvAdaptationGain6,
        EnvAdaptationGain7,
        EnvAdaptationGain8,
    };
}
