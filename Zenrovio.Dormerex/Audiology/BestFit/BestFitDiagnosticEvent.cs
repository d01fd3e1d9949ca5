using System;
using Zenrovio.Dormerex.Audiology.TargetMatch;
using Zenrovio.Dormerex.Audiology.BestFit;
 
namespace Zenrovio.Dormerex.Audiology.BestFit
{
    /// <summary>
    /// Delegate for the gain event.
    /// </summary>
    /// <param name="bAllow">True to continue</param>
    /// <param name="inst">Audiology instrument</param>
    public delegate void ChangingReserveGain(ref bool bAllow, Instrument.IAudiologyInstrument inst);

    /// <summary>
    /// Raise diagnostic event without override to allow.
    /// </summary>
    /// <param name="sender">Best Fit IBestFit object</param>
    /// <param name="e">EventArgs.</param>
    public delegate void BestFitDiagnosticEvent(Object sender, EventArgs e);

    /// <summary>
    /// Raise diagnostic event with override to allow.
    /// </summary>
    /// <param name="bAllow">True to continue</param>
    /// <param name="eliminatedFrequencies">Eliminated frequencies</param>
    public delegate void UseOptimizedTargetCurves(ref bool bAllow, int[] eliminatedFrequencies);
}
