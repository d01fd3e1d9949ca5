using System;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Suppresses gain control constraints for a scope; begin and end calls must stay balanced for
    /// IsSuppressed to return to false.
    /// </summary>
    public interface IGainControlConstraintSuppressor
    {
        /// <summary>
        /// Returns an object that may be used to indicate the beginning of a suppression scope - the 
        /// end of the suppression scope may be indicated by calling <c>EndSuppressionScope()</c> or 
        /// calling <c>Dispose()</c> on the returned object. If no suppression scope begin/end object
        /// is returned, no suppression ended will occur.
        /// </summary>
        /// <returns>An object marking the suppression scope begin/end or null.</returns>
        IDisposable BeginSuppressionScope();

        /// <summary>
        /// If appropriate, ends the current suppression scope. This method may be called any number
        /// of times to limit bouncing - additional logic is present to keep track of the number of
        /// nested suppression calls to maintain counting balance and help ensure consistent constraint 
        /// suppression in a user control suppression scope.
        /// </summary>
        void EndSuppressionScope();

        /// <summary>
        /// Read-only property that indicates the current suppression state of the memory or aid.
        /// </summary>
        bool IsSuppressed { get; }
    }
}
