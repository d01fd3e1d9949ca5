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
        /// True when a family can be fitted with a formula: a formula of one maker's line is
        /// offered only on that line's families; every other known formula on any family.
        /// </summary>
        public static bool IsFittingFormulaSupportedForProductFamily(ProductFamily productFamily, FittingFormula fittingFormula)
        {
            if (fittingFormula == FittingFormula.Undefined)
            {
                return false;
            }
            if (fittingFormula.IsOtotronixSpecific())
            {
                return productFamily.IsVelradexProductFamily();
            }
            if (fittingFormula.IsPelvitixSpecific())
            {
                return productFamily.IsPelvitixMedBoneProductFamily();
            }
            return true;
        }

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

        /// <summary>
        /// True when the two families are different tiers of one product line, so a fitting can
        /// move from one to the other as a product upgrade.
        /// </summary>
        public static bool CompareProductFamiliesForProductUpgrade(ProductFamily productFamily, ProductFamily otherProductFamily)
        {
            if (productFamily == otherProductFamily)
            {
                return false;
            }
            foreach (var isProductLine in ProductLines)
            {
                if (isProductLine(productFamily) && isProductLine(otherProductFamily))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True when the two circuit feature packages are the same once the family's conversion
        /// is applied: the Maracas and Cobra families run an Opus Direct package as the Dual PSP
        /// package with the same microphone count.
        /// </summary>
        public static bool ConvertandCompareCircuitFeaturePackages(ProductFamily productFamily, CircuitFeaturePackageID circuitFeaturePackage, CircuitFeaturePackageID otherCircuitFeaturePackage)
        {
            return ConvertCircuitFeaturePackage(productFamily, circuitFeaturePackage) == ConvertCircuitFeaturePackage(productFamily, otherCircuitFeaturePackage);
        }

        private static CircuitFeaturePackageID ConvertCircuitFeaturePackage(ProductFamily productFamily, CircuitFeaturePackageID circuitFeaturePackage)
        {
            if (productFamily == ProductFamily.Maracas || productFamily == ProductFamily.Cobra)
            {
                if (circuitFeaturePackage == CircuitFeaturePackageID._OpusDirectDualMic)
                    return CircuitFeaturePackageID._DualPspDualMic;
                if (circuitFeaturePackage == CircuitFeaturePackageID._OpusDirectSingleMic)
                    return CircuitFeaturePackageID._DualPspSingleMic;
            }
            return circuitFeaturePackage;
        }

        /// <summary>
        /// The product lines whose tiers share one platform.
        /// </summary>
        private static readonly System.Func<ProductFamily, bool>[] ProductLines =
        {
            ProductFamilyExtensions.IsNightHawkProductFamily, ProductFamilyExtensions.IsNewtProductFamily,
            ProductFamilyExtensions.IsNarwhalProductFamily, ProductFamilyExtensions.IsOtterProductFamily,
            ProductFamilyExtensions.IsPigProductFamily, ProductFamilyExtensions.IsKoalaProductFamily,
            ProductFamilyExtensions.IsKuduProductFamily, ProductFamilyExtensions.IsLionProductFamily,
            ProductFamilyExtensions.IsLynxProductFamily, ProductFamilyExtensions.IsLemurProductFamily,
            ProductFamilyExtensions.IsJaguarProductFamily, ProductFamilyExtensions.IsHydraProductFamily,
            ProductFamilyExtensions.IsGeckoProductFamily, ProductFamilyExtensions.IsHumpbackProductFamily,
            ProductFamilyExtensions.IsIbexProductFamily, ProductFamilyExtensions.IsIbexMandarinProductFamily,
            ProductFamilyExtensions.IsIndriProductFamily, ProductFamilyExtensions.IsInchwormProductFamily,
            ProductFamilyExtensions.IsImpalaProductFamily, ProductFamilyExtensions.IsGorillaProductFamily,
            ProductFamilyExtensions.IsOpalOneProductFamily, ProductFamilyExtensions.IsOpalTwoProductFamily,
            ProductFamilyExtensions.IsTopazOneProductFamily, ProductFamilyExtensions.IsTopazTwoProductFamily,
            ProductFamilyExtensions.IsTopazThreeProductFamily, ProductFamilyExtensions.IsTopazFourProductFamily,
            ProductFamilyExtensions.IsTopazFourMandarinProductFamily,
        };

        /// The vent the model starts with when no acoustic option says otherwise (VIP-9887, at the
        /// callers): every product defaults to occluded and an open RIC to Vent 1.
        /// </summary>
        public static ModelingVent GetDefaultModelingVent(Audiogram audiogram, Matrix matrix, int styleId, RICReceiverTypeEnum receiverType,
            Side side, Side earSide, ProductFamily productFamily)
        {
            return (Style)styleId == Style.RicOpen ? ModelingVent.Vent1Occluded : ModelingVent.Occluded;
        }
    }
}
