using System;
using System.Reflection;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines the category in which a recommendation's area of concern belongs.  Categories are
    /// bit fields allowing multiple categories to be in one variable.
    /// </summary>
    [Obfuscation(Exclude = true)]
    [Flags]
    public enum RecommendationCategory : long
    {
        /// <summary>
        /// Single-bit values combine with OR; test membership with a bitwise AND.
        /// </summary>
        MemoryAllTab = 0x00000001,
        Memory1 = 0x00000002,
        Memory2 = 0x00000004,
        Memory3 = 0x00000008,
        Memory4 = 0x00000010,
        SummaryOnly = 0x00000020,
        Directionality = 0x00000040,
        WindNoise = 0x00000080,
        MachineNoise = 0x00000100,
        OwnVoice = 0x00000200,
        SpeechInNoise = 0x00000400,
        Quiet = 0x00000800,
        SelfCheck = 0x00001000,
        NoiseOnly = 0x00002000,
        CapSwitch = 0x00004000,
        DAI = 0x00008000,
        T2 = 0x00010000,
        /// <summary>
        /// The highest bit in use; a new category needs 0x00040000 and adding to AllScreens if
        /// shown on a screen.
        /// </summary>
        UserVolume = 0x00020000,

        /// <summary>
        /// Categories of the Tatra datalog recommendations (high bits, apart from the other additions).
        /// </summary>
        ClientComfort = 0x01000000,
        FittingAdjustment = 0x02000000,
        IoiSupport = 0x04000000,
        SupportedByBestFit = 0x08000000,
        SupportedByGuidedExamination = 0x10000000,
        SupportedByQuick = 0x20000000,

        /// <summary>
        /// Covers only memories 1 to 4 and the all-memories tab.
        /// </summary>
        AllMemories = Memory1 | Memory2 | Memory3 | Memory4 | MemoryAllTab,
        /// <summary>
        /// Every screen category, leaving out the memory bits.
        /// </summary>
        AllScreens = DAI | SelfCheck | CapSwitch | NoiseOnly | Quiet | SpeechInNoise | OwnVoice
        | MachineNoise | WindNoise | Directionality | SummaryOnly | T2 | UserVolume,

        /// <summary>
        /// The HIA data log recommendations' categories, one bit each above the int range. Always
        /// selects a recommendation for every memory; Comfort is the highest kind of recommendation
        /// (the data log's recommendation manager takes every bit up to Comfort as a kind).
        /// </summary>
        Always = 0x100000000,
        Counseling = 0x200000000,
        Tuning = 0x400000000,
        Equipment = 0x800000000,
        Upgrade = 0x1000000000,
        Change = 0x2000000000,
        DataLog = 0x4000000000,
        RepairDevice = 0x8000000000,
        MaintenanceCounseling = 0x10000000000,
        GenReports = 0x20000000000,
        EnvironmentAdjustments = 0x40000000000,
        SettingsOptimization = 0x80000000000,
        DirectionalityCharacteristics = 0x100000000000,
        Noise = 0x200000000000,
        NoiseDevice = 0x400000000000,
        WornInstruments = 0x800000000000,
        Memory = 0x1000000000000,
        HearingAlerts = 0x2000000000000,
        Compression = 0x4000000000000,
        Circuit = 0x8000000000000,
        Output = 0x10000000000000,
        Amplification = 0x20000000000000,
        Comfort = 0x40000000000000,
        AllMemoriesMask = AllMemories
    }
}
