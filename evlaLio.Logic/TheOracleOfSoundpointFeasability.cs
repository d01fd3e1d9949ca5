/*
 * Answers a yes/no check on a hearing aid from its active memory and custom memories.
 */
using evlaLio.Common;

namespace evlaLio.Logic
{
    public static class TheOracleOfSoundpointFeasability
    {
        public static bool AmIWorthyOfSoundpoint(HearingAid aid)
        {
            // False only when the custom memory index is active but no custom memories exist.
            return aid.ActiveProfessionalMemory.MemoryIndex != Constants.CustomMemoryIndex || aid.CustomMemories.Count != 0;
        }
    }
}
