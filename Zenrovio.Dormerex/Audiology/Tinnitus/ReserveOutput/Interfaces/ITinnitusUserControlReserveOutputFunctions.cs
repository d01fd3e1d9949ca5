/*
 * Declares the user control reserve output provider contract and the enum reporting whether a
 * curve flatten happened.
 */
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.InternalProviders;

namespace Zenrovio.Dormerex.Audiology.Tinnitus.ReserveOutput.Interfaces
{
    public interface ITinnitusUserControlReserveOutputFunctions : IAudiologyProvider
    {
        bool SetDesiredReserveOutput(int reserveOutputLevel);
        int GetCurrentReserveOutputValue();
        IEnumerable<double> GetAllReserveOutputTaperValues();
    }

    /// <summary>
    /// NoActionTaken is zero, so it is this enum's default value.
    /// </summary>
    public enum ReserveOutputModelCurveFlattenAction
    {
        ReserveOutputCausedCurveFlatten = 1,
        NoActionTaken = 0
    }
}
