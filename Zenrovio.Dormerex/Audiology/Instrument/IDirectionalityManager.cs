using System;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
    /// <summary>
    /// Defines the behavior of an object that synchronizes directional adjustment *sets* for consumption. 
    /// 
    /// A directionality mode can either be Omni, Adaptive or Fixed, and an object that implements this will synchronize the values
    /// for the sets of adjustments for a mode when querying the mode for its current state from the parameter values.
    /// </summary>
    /// <remarks>This class exists whose job is to synchronize Fixed Directionality adjustments with the fixed Directionality UI.
    /// Previous versions allowed this synchronization to occur in Audiology 1.0 in the FixedDirectionalityHandler's reaction to
    /// value changes in the FixedDirectionalityAngleAdjustment's PerformanceString and Value properties.
    /// The issue with synchronizing them in Audiology 1.0's ClientServer was that it produced a StackOverflow infinite recursion cycle
    /// when sometimes after a FixedDirectionalityAngleAdjustment was downloaded but the FixedDirectionalityAngleAdjustment "value" 
    /// hadn't changed subsequent downloads... (I can't remember why this was previously and I don't know why it now is.)
    /// since the position of the FixedDirectionalityAdjustment downloaded from Partner PCAG's instrument();.
    /// 
    /// In the new mta group we will want to preserve Fixed Directionality Angles used during fitting
    /// for the use again outside of a client server combo. This class will be feeble vessel to accomplish that task.
    /// </remarks>
    public interface IDirectionalityManager
    {
        /// <summary>
        /// This function will make Directionality set adjustments have the required parameters for their current positions.
        /// It will be necessary to dictate this when UI has moved a directionality position or when we begin to use
        /// Directionality Constraint Enforcers. The reason for this is the Adjustment sets are bundled together "by convention".
        /// Not by code. And some of the adjustment set have parameters that other interact with, and when UI or Audiology
        /// Core Loop changes directional positions it's necessary to dictate to modifying code that parametric relationships
        /// should be in a certain way.
        /// </summary>
        void SetParametersForCurrentAdjustmentPositions();

        /// <summary>
        /// This method will refresh "EnabledState" for adjustments based on settings of other
        /// directional adjustments. The reason why it's necessary to have this functionality separate from
        /// SetParametersForCurrentAdjustmentPositions() is that there are "invalid adjustment set" combinations
        /// that will result from normal Directionality adjustment manipulation. We need a way to invalidate
        /// those situations. Possibly this should move to an enforcer as it involves other parameters
        /// and uses core loop's DoLocks().
        /// </summary>
        void RefreshEnabledStates();

        /// <summary>
        /// Makes a tuple of a direction mode from the parameters of the directionality adjustment sets and a bool
        /// indicating whether natural ear is active or not. 
        /// </summary>
        /// <remarks>The boolean in the nullable returned here may lead to some weird code if people need to use it.
        /// I don't think this is something that should be exposed outside of there being a reason to rethink the directionality adjustment sets.</remarks>
        Tuple<DirectionalityMode, bool> GetDirectionalAndNaturalEarStateFromParameters();


        /// <summary>
        /// Same value as the bool in GetDirectionalAndNaturalEarStateFromParameters.
        /// </summary>
        bool IsNaturalEarActive { get; }
    }
}
