using System;

namespace Zenrovio.Dormerex.Audiology.BestFit
{
    /// <summary>
    /// Specifies the data structure for a rule in BestFit.
    /// </summary>
    public struct RuleData
    {
        /// <summary>
        /// Rule Name
        /// </summary>
        public string RuleName;
        /// <summary>
        /// Rule Type
        /// </summary>
        public string RuleType;
        /// <summary>
        /// Rule Memory Index.
        /// </summary>
        public int MemoryIndex;
        /// <summary>
        /// Rule Channel Index
        /// </summary>
        public int ChannelIndex;
        /// <summary>
        /// Rule Adjustment Name.
        /// </summary>
        public string AdjustmentName;
        /// <summary>
        /// Rule Adjustment Position.
        /// </summary>
        public int AdjustmentPosition;
        /// <summary>
        /// Rule Adjustment Feature.
        /// </summary>
        public string Feature;
        /// <summary>
        /// Rule Adjustment Position If Present.
        /// </summary>
        public int PositionIfPresent;
        /// <summary>
        /// Rule Adjustment Position (Only) If not present.
        /// </summary>
        public int PositionIfNotPresent;
        /// <summary>
        /// Rule Source adjustment name.
        /// </summary>
        public string SourceAdjustmentName;
        /// <summary>
        /// Rule Target Adjustment Name.
        /// </summary>
        public string TargetAdjustmentName;
        /// <summary>
        /// Rule Relative Source Adjustment Position.
        /// </summary>
        public int RelativePosition;
        /// <summary>
        /// Rule Level Offset From Threshold.
        /// </summary>
        public int LevelOffsetFromThreshold;
        /// <summary>
        /// Rule Minimum Level.
        /// </summary>
        public int MinimumLevel;
        /// <summary>
        /// Rule Maximum Level.
        /// </summary>
        public int MaximumLevel;
    }
}
