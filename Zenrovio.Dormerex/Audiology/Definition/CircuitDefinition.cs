namespace Zenrovio.Dormerex.Audiology.Definition
{
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Available Circuit Features for audiology instrument
    /// </summary>
    public class CircuitDefinition
    {
        /// <summary>
        /// The available circuit features.
        /// </summary>
        private HashSet<CircuitFeatures> circuitFeatures = new HashSet<CircuitFeatures>();

        /// <summary>
        /// Initializes a new instance of the <see cref="CircuitDefinition"/> class.
        /// </summary>
        /// <param name="features">The collection of supported circuit features.</param>
        public CircuitDefinition(IEnumerable<CircuitFeatures> features)
        {
            // features is enumerated twice, here and in DependentCircuitFeatures, so it must be
            // re-enumerable. Duplicates collapse into one entry.
            this.circuitFeatures = new HashSet<CircuitFeatures>(features);
            // The implied features are added, and any already present collapse. For example,
            // {InductionCoil} becomes {InductionCoil, ProgrammableTelecoil, AutomaticTelecoil,
            // AutomaticTelephoneResponse}.
            this.circuitFeatures.UnionWith(DependentCircuitFeatures(features));
        }

        /// <summary>
        /// Determines if coil is enabled.
        /// </summary>
        /// <returns>true or false</returns>
        public bool SupportsCoil
        {
            get
            {
                // An InductionCoil device always passes, since the constructor also adds the other
                // two telecoil features for it.
                if (this.SupportsCircuitFeature(CircuitFeatures.InductionCoil) ||
                    this.SupportsCircuitFeature(CircuitFeatures.AutomaticTelecoil) ||
                    this.SupportsCircuitFeature(CircuitFeatures.ProgrammableTelecoil))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Determines dependent circuit features automatically 
        /// rather than hardcoding multiple places.
        /// </summary>
        /// <param name="features">
        /// The features.
        /// </param>
        /// <returns>
        /// The <see cref="IEnumerable{CircuitFeatures}"/>.
        /// </returns>
        private static IEnumerable<CircuitFeatures> DependentCircuitFeatures(IEnumerable<CircuitFeatures> features)
        {
            // if automatic telecoil then the baseline tr is automatic always
            if (features.Contains(CircuitFeatures.AutomaticTelecoil))
            {
                // This iterator is lazy and runs only while UnionWith consumes it. Added features
                // are not fed back, so each rule lists everything it implies.
                yield return CircuitFeatures.AutomaticTelephoneResponse;
            }

            // if programmable telecoil then it must:
            // 1) show a "programmable telecoil" parameter on the aux output screen
            // 2) show non-null baseline CV DSP parameters on the aux output/sound quality dsp screen 
            // 3) support the relevant behind the design rule
            // This means there must also be non-null configuration in TestPlan, StreamAdjustments,
            // and FirmwareConfigBehindTheDesignRule
            //
            // the first need results in Auto and Programmable features being textual, or needing multiple X values
            // versus PU which is fixed in the UI.
            if (features.Contains(CircuitFeatures.InductionCoil))
            {
                // InductionCoil yields telephone response itself, because the automatic telecoil
                // rule above is not re-applied to derived features.
                yield return CircuitFeatures.ProgrammableTelecoil;
                yield return CircuitFeatures.AutomaticTelecoil;
                yield return CircuitFeatures.AutomaticTelephoneResponse;
            }
        }

        /// <summary>
        /// Determines if circuit feature is supported or not.
        /// </summary>
        /// <param name="feature">The feature.</param>
        /// <returns>True if the circuit support the feature.</returns>
        public bool SupportsCircuitFeature(CircuitFeatures feature)
        {
            return this.circuitFeatures.Contains(feature);
        }
    }
}
