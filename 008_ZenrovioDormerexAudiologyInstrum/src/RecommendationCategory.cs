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
    public enum RecommendationCategory : int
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
        | MachineNoise | WindNoise | Directionality | SummaryOnly | T2 | UserVolume
    }
}
