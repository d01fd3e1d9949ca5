/*
 * Declares an audiology provider contract for reading minimum tinnitus band headroom and adjusting
 * bands toward a requested reserve output.
 */
using System;
using System.Collections.Generic;
using Zenrovio.Dormerex.Audiology.InternalProviders;

namespace Zenrovio.Dormerex.Audiology.Tinnitus.ReserveOutput.Interfaces
{
    public interface ITinnitusBandReserveOutputFunctions:IAudiologyProvider
    {
        IDictionary<Int32, Int32> GetTinnitusBandMinHeadroomPerMemory();
        /// <summary>
        /// Both levels are doubles here, unlike the int levels in the user control interfaces.
        /// </summary>
        void AdjustBandsToAllowTinnitusReserveOutput(double currentReserveOutput, double requestedMinReserveOutput);
        int GetTinnitusBandMinHeadroom();
    }
}
