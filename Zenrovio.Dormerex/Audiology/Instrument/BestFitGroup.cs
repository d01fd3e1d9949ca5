using System.Collections.Generic;
using Zenrovio.Translation;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// This creates a way to group memories together based on how their targets should be best-fit.
    /// Logic for how memories are grouped in BestFitGroup created in DetermineBestFitAdjustmentPosition 
    /// must match the logic used for how memories are best-fit to a particular target in GetOptimalMemories.
    /// </summary>
    public class BestFitGroup
    {
        public IMemory Memory { get; private set; }

        /// <summary>
        /// Holds only adjustments this memory actually has. Absent adjustments get no entry rather
        /// than a default position.
        /// </summary>
        private IDictionary<string, int> AdjustmentPositionsForBestFit;
        private string[] AdjustmentsThatAffectBestFit =
        {
            "SpatialHearingEnabled",
            "FrequencyTranslationEnabled"
        };

        public BestFitGroup(IMemory memory, bool isTargetMatch)
        {
            Memory = memory;
            DetermineBestFitAdjustmentPosition(isTargetMatch);
        }

        private void DetermineBestFitAdjustmentPosition(bool isTargetMatch)
        {
            AdjustmentPositionsForBestFit = new Dictionary<string, int>();

            foreach (string adjustmentName in AdjustmentsThatAffectBestFit)
            {
                // The ContainsKey check keeps a repeated name in the array from making Add throw.
                if (!AdjustmentPositionsForBestFit.ContainsKey(adjustmentName)
                    && Memory.Adjustments[adjustmentName] != null)
                {
                    int adjustmentBestFitPosition = -1;
                    switch (adjustmentName)
                    {
                        case "SpatialHearingEnabled":
                            adjustmentBestFitPosition = GetBestFitSpatialHearingAdjustmentPosition(isTargetMatch);
                            break;
                        case "FrequencyTranslationEnabled":
                            adjustmentBestFitPosition = GetBestFitFrequencyTranslationAdjustmentPosition(isTargetMatch);
                            break;
                        default:
                            // A name added to AdjustmentsThatAffectBestFit needs a case here, or
                            // construction throws for any memory that has that adjustment.
                            throw new System.Exception("BestFitGroup looking for adjustment whose behavior has not yet been defined.");
                    }

                    AdjustmentPositionsForBestFit.Add(adjustmentName, adjustmentBestFitPosition);
                }
            }
        }

        /// <summary>
        /// Positions are applied when the transaction is created; the caller must dispose it to
        /// restore the star-normal memory.
        /// </summary>
        public TemporaryBestFitSetupTransaction SetUpStarNormalMemoryForBestFit()
        {
            return new TemporaryBestFitSetupTransaction(this, AdjustmentPositionsForBestFit);
        }

        /// <summary>
        /// Returns the SpatialHearingEnabled adjustment position that we need 
        /// </summary>
        private int GetBestFitSpatialHearingAdjustmentPosition(bool isTargetMatch)
        {
            int starIndex = Memory.ParentInstrument.FindStarNormalMemoryIndex();
            IMemory starNMemory = Memory.ParentInstrument.GetMemory(starIndex);
            // With no spatial hearing on the star-normal memory, the position is always 0.
            if (starNMemory.Adjustments["SpatialHearingEnabled"] == null)
            {
                return 0;
            }

            if (isTargetMatch)
            {
                // For OPN and any other product that supports different crossovers based on SH on/off, 
                // must ensure that targets are still being generated on SH ON for all memories that 
                // have SH on even if we're not hooking up a particular signal processing path, etc. 
                // For SES, we're not going to generating X-Over components that are dependent on 
                // the assigned environment, so we don't need to worry that case as much this way
                // as we would for OPN. 
                return Memory.Adjustments["SpatialHearingEnabled"]?.Position ?? 0;
            }

            if (!Memory.MemoryEnvironment.IsSpatialHearingSupported())
            {
                // For products that don't support SpatialHearing adjustment, we still want to mix environments.
                return 0; //spatial hearing off for all environments
            }

            // A mixed-environment memory follows the star-normal memory's spatial hearing
            // position.
            return starNMemory.Adjustments["SpatialHearingEnabled"].Position;
        }

        private int GetBestFitFrequencyTranslationAdjustmentPosition(bool isTargetMatch)
        {
            if (isTargetMatch)
            {
                return Memory.Adjustments["FrequencyTranslationEnabled"]?.Position ?? 0;
            }

            // Check for FT configured but not engaged
            var audiologyInstrument = Memory.ParentInstrument;
            // The explicit cast yields null for a null parent, which the first check covers.
            // Frequency translation is forced on (1) only when every condition holds, and never
            // for the "VA" audience.
            if (audiologyInstrument != null &&
                audiologyInstrument.Has(Definition.AudiologyFeature.FrequencyTranslation) &&
                audiologyInstrument.IsFrequencyTranslationCandidate &&
                !Memory.IsMusicMECOMemory() &&
                TranslationManager.TargetAudience != "VA")
            {
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Groups match when every adjustment this group holds has the same best-fit position in
        /// obj. Keys found only in obj are not checked.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is BestFitGroup))
            {
                return false;
            }

            var bestFitGroup = (BestFitGroup)obj;

            foreach (string adjustmentName in AdjustmentPositionsForBestFit.Keys)
            {
                if (!bestFitGroup.AdjustmentPositionsForBestFit.ContainsKey(adjustmentName) ||
                    AdjustmentPositionsForBestFit[adjustmentName] !=
                    bestFitGroup.AdjustmentPositionsForBestFit[adjustmentName])
                {
                    return false;
                }
            }

            return true;
        }

        public override int GetHashCode()
        {
            // Equals ignores keys found only in obj, so no key-based hash would stay consistent
            // with it; a constant hash leaves grouping to Equals.
            return 0;
        }
    }
}
