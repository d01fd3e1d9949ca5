/*
 * Declares a calculator contract for tinnitus user control reserve output, where setting a level
 * reports whether a curve flatten resulted and the need for one can be checked beforehand.
 */
using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Tinnitus.ReserveOutput.Interfaces
{
    public interface ITinnitusUserControlReserveOutputCalculator
    {
        ReserveOutputModelCurveFlattenAction SetTinnitusReserveOutput(int currentLevel, int requestedlevel);
        void Initialize();
        void UpdateDueToTinnitusBandChange(int memoryIndex);
        Boolean DoesReserveOutputSettingRequireCurveFlatten(int requestedLevel, int currentOutputLevel);
        /// <summary>
        /// This overload also returns the affected memories as a sequence of ints through its out
        /// parameter.
        /// </summary>
        Boolean DoesReserveOutputSettingRequireCurveFlatten(int adjustedreserveOutput, int currentReserveOutput, out IEnumerable<int> affectedMemories);
    }
}
