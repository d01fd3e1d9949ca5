using System;
using System.Collections.Generic;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines the behavior of an object that enforces constraints
    /// between two channel adjustments. An example of this is Taper settings, where once a channel has a 
    /// certain taper setting, all other channels have to have the same value for that taper.
    /// </summary>
    /// <remarks>This could potentially be named IAdjacentChannelConstrainer, but
    /// Enforcer was taken from the classname that it was extracted from so that was kept.</remarks>
    public interface IAdjacentChannelConstraintEnforcer
    {
        /// <summary>
        /// The gain offset constraint, defines the minimum amount of required gain offset between adjacent channels.
        /// 
        /// **IMPORTANT**: This is symmetrical. i.e. 2 is sufficient to express +2,-2.
        /// </summary> 
        double GainOffsetConstraint
        {
            // The value is symmetric, so 2 constrains the neighbour to within plus or minus 2 of
            // this channel.
            get;
        }

        /// <summary>
        /// Enforces adjacent channel constraints for the provided channel, adjustment name and channel index.  
        /// </summary>
        /// <param name="channel">Channel receiving the adjustment.</param>
        /// <param name="adjustmentName">Name of adjustment committing the change in value.</param>
        /// <param name="constrainingPosition">Position of adjustment value to us as the constraining position.</param>
        /// <param name="adjustmentsConstrainingCurrentAdjustment">Code that delivers enumeration of constraint-participating adjustments.</param>
        /// <remarks>This method was changed to strip all the constraining adjustment retrieval logic
        /// for the current adjustment out and make it a code block provided by the enumerating class. The idea is to
        /// make the adjustment constraint enforcer more reusable so that we can plug things in that
        /// raise events when the constraints change, etc.</remarks>
        void EnforceAdjacentChannelConstraint(IChannel channel, string adjustmentName, int constrainingPosition,
                                              Func<IChannel, int, IList<IChannelAdjustment>>
                                                  adjustmentsConstrainingCurrentAdjustment);

        /// <summary>
        /// Method that turns off enforcement. Hook up like:
        /// 
        /// using (<ICACEnforcerInstance>.BeginEnforcementSuppressionScope())
        ///  {
        ///  }
        /// </summary>
        /// <remarks>
        /// This will probably only be used as starting point for creation of AdjustmentValueChangeSuppressionScopes.
        /// </remarks>
        /// <returns>A disposable object that automatically completes the enforcement suppression scope.</returns>
        IDisposable BeginEnforcementSuppressionScope();

        /// <summary>
        /// Ends the enforcement suppression scope.
        /// </summary>
        /// <remarks>
        /// This will probably be used by undoable enforcement scopes for when that class completes.
        /// </remarks>
        void EndEnforcementSuppressionScope();

        /// <summary>
        /// Queries whether enforcement suppression is currently active.
        /// </summary>
        bool IsEnforcementSuppressed
        {
            // While this is true, EnforceAdjacentChannelConstraint calls are expected to leave
            // neighbours unchanged; nested scopes depend on how the implementation counts them.
            get;
        }

        /// <summary>
        /// Begins an undoable adjacent channel constraint enforcement scope.  Designed to be called within a using block, 
        /// for example using (<ICACEnforcerInstance>.BeginUndoableEnforcementScope()){}.
        /// </summary>
        /// <returns>An undoable adjacent channel constraint enforcement scope.</returns>
        IUndoableAdjacentChannelConstraintEnforcementScope BeginUndoableEnforcementScope();
    }
}
