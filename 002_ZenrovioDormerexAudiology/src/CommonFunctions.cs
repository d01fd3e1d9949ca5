using System;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology
{
    /// <summary>
    /// Rules shared by the instruments and the target generation.
    /// </summary>
    public static class CommonFunctions
    {
        /// <summary>
        /// The user control kinds whose packages pair only with a package of the same kind, longest
        /// name first so that a touch package is not taken for another touch package.
        /// </summary>
        private static readonly string[] SpecialControlKinds =
        {
            "TouchVCviaSingleCap", "TouchVCviaDualCap", "TouchVCandAnalogVC", "TouchVCandDigitalVC",
            "RockerSwitchVC", "CapSwitchVC", "Switchless", "TouchVC"
        };

        /// <summary>
        /// True when the package (a CircuitFeaturePackageID value) carries the assistive listening
        /// (AV) input: its name ends in _AV.
        /// </summary>
        public static bool CircuitFeaturePackageHasAV(int circuitFeaturePackageID)
        {
            return Enum.IsDefined(typeof(CircuitFeaturePackageID), circuitFeaturePackageID)
                && ((CircuitFeaturePackageID)circuitFeaturePackageID).ToString().EndsWith("_AV", StringComparison.Ordinal);
        }

        /// <summary>
        /// True when two packages can be fitted as a pair: packages with a special user control
        /// (switchless, touch, rocker or cap switch) pair only with a package of the same control,
        /// and the other packages only with one another.
        /// </summary>
        public static bool CheckForSpecialCircuitFeaturePackageCompatibility(CircuitFeaturePackageID package1, CircuitFeaturePackageID package2)
        {
            return SpecialControlKind(package1) == SpecialControlKind(package2);
        }

        private static string SpecialControlKind(CircuitFeaturePackageID package)
        {
            string name = package.ToString();
            return SpecialControlKinds.FirstOrDefault(kind => name.Contains("_" + kind)) ?? string.Empty;
        }

        /// <summary>
        /// True for a music memory (MECO) that gets the music targets: a music environment on any
        /// family but the partner's bone conduction device, whose music memory keeps the normal
        /// target.
        /// </summary>
        public static bool IsMusicMECO(MemoryEnvironment memoryEnvironment, ProductFamily productFamily)
        {
            return memoryEnvironment.IsMusicMECOEnvironment() && !productFamily.IsPelvitixMedBoneProductFamily();
        }
    }
}
