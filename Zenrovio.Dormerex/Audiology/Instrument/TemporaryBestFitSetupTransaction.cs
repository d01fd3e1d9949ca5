/*
 * Applies a best-fit group's adjustment positions to the instrument's STAR-normal memory for the
 * lifetime of the object and puts the old positions back on Dispose, so it belongs in a using
 * block around target calculation. Only adjustments that are in the given dictionary and also
 * exist on the STAR-normal memory are saved, changed and restored.
 */
using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// This class temporarily sets the STAR-N memory to the best-fit position 
    /// before calculating the target.
    /// </summary>
    public class TemporaryBestFitSetupTransaction : IDisposable
    {
        private BestFitGroup bestFitGroup;
        private IDictionary<string, int> savedAdjustmentPositions;

        public TemporaryBestFitSetupTransaction(BestFitGroup group, IDictionary<string, int> adjustmentPositionsForBestFit)
        {
            bestFitGroup = group;
            SetStarNormalToBestFitPositions(adjustmentPositionsForBestFit);
        }

        private void SetStarNormalToBestFitPositions(IDictionary<string, int> adjustmentPositionsForBestFit)
        {
            savedAdjustmentPositions = new Dictionary<string, int>();

            var parentInstrument = bestFitGroup.Memory.ParentInstrument;
            int starIndex = parentInstrument.FindStarNormalMemoryIndex();
            IMemory starNMemory = parentInstrument.GetMemory(starIndex);

            // All current positions are recorded before any are written, so Dispose restores the
            // values as they were before this transaction.
            foreach (string adjustmentName in adjustmentPositionsForBestFit.Keys)
            {
                if (!savedAdjustmentPositions.ContainsKey(adjustmentName) &&
                    starNMemory.Adjustments[adjustmentName] != null)
                {
                    IMemoryAdjustment adjustment = starNMemory.Adjustments[adjustmentName];
                    savedAdjustmentPositions.Add(adjustmentName, adjustment.Position);
                }
            }

            // Iterating the saved keys skips names the STAR-normal memory lacks, so the dictionary
            // lookup here always finds a value.
            foreach (string adjustmentName in savedAdjustmentPositions.Keys)
            {
                starNMemory.Adjustments[adjustmentName].Position = adjustmentPositionsForBestFit[adjustmentName];
            }
        }

        public void Dispose()
        {
            var parentInstrument = bestFitGroup.Memory.ParentInstrument;
            int starIndex = parentInstrument.FindStarNormalMemoryIndex();
            IMemory starNormalMemory = parentInstrument.GetMemory(starIndex);

            foreach (string adjustmentName in savedAdjustmentPositions.Keys)
            {
                // The STAR-normal memory is looked up again, and any name now missing on it is
                // skipped rather than dereferenced as null.
                if (starNormalMemory.Adjustments[adjustmentName] != null)
                {
                    starNormalMemory.Adjustments[adjustmentName].Position = savedAdjustmentPositions[adjustmentName];
                }
            }
        }
    }
}
