/*
 * Voice-phrase adjustment tied to a memory: it carries a unique phrase ID, sets default indicators
 * per memory environment, and refreshes which indicators are available.
 */
namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Interface for voice phrase adjusment
    /// </summary>
    public interface IMemoryVoicePhraseAdjustment : IVoicePhraseAdjustment
    {
        int VoicePhraseUniqueID { get; }

        void SetDefaultIndicatorForMemory(MemoryEnvironment memoryEnvironment);

        void SetDefaultIndicatorForMemoryCurrentEnvironment();

        void RefreshAvailableIndicators();
    }
}
