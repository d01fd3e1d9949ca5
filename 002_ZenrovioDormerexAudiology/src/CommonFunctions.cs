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

        /// <summary>
        /// Third-octave centre frequencies (Hz) of the long-term average speech spectrum below.
        /// </summary>
        private static readonly int[] SpeechSpectrumThirdOctaveFrequencies =
        {
            100, 125, 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000, 10000
        };

        /// <summary>
        /// Long-term average speech spectrum in third octaves (dB SPL) at 70 dB SPL overall, as the
        /// target corrections use it.
        /// </summary>
        private static readonly double[] SpeechSpectrumThirdOctaveLevels =
        {
            55.5, 56.6, 57.8, 58.9, 59.8, 60.9, 62.1, 62.1, 60.5, 56.8, 53.7, 53.0, 52.0, 48.7, 48.1, 46.8, 45.6, 44.5, 44.3, 43.7, 43.4
        };

        /// <summary>
        /// Soft speech (55 dB SPL overall) lies this far below the 70 dB spectrum.
        /// </summary>
        private const double SoftSpeechBelowSpectrumLevel = 15.0;

        /// <summary>
        /// The compression threshold (dB SPL) of a channel from lowFrequency to highFrequency (Hz):
        /// the level of soft speech in that band. The third-octave bands whose centres lie in the
        /// channel are summed in power; a channel narrower than a third octave takes the share of
        /// the nearest band that its width covers.
        /// </summary>
        public static double LookupAugmentedCompressionThreshold(double lowFrequency, double highFrequency, AudiologyInstrumentConfig config)
        {
            double power = 0.0;
            for (int i = 0; i < SpeechSpectrumThirdOctaveFrequencies.Length; i++)
            {
                int frequency = SpeechSpectrumThirdOctaveFrequencies[i];
                if (frequency >= lowFrequency && frequency < highFrequency)
                {
                    power += Math.Pow(10.0, SpeechSpectrumThirdOctaveLevels[i] / 10.0);
                }
            }

            if (power == 0.0)
            {
                double centre = Math.Sqrt(Math.Max(lowFrequency, 1.0) * Math.Max(highFrequency, 1.0));
                int nearest = 0;
                for (int i = 1; i < SpeechSpectrumThirdOctaveFrequencies.Length; i++)
                {
                    if (Math.Abs(Math.Log(SpeechSpectrumThirdOctaveFrequencies[i] / centre)) < Math.Abs(Math.Log(SpeechSpectrumThirdOctaveFrequencies[nearest] / centre)))
                    {
                        nearest = i;
                    }
                }
                double thirdOctaveWidth = SpeechSpectrumThirdOctaveFrequencies[nearest] * (Math.Pow(2.0, 1.0 / 6.0) - Math.Pow(2.0, -1.0 / 6.0));
                double share = Math.Min(1.0, Math.Max(highFrequency - lowFrequency, 1.0) / thirdOctaveWidth);
                power = Math.Pow(10.0, SpeechSpectrumThirdOctaveLevels[nearest] / 10.0) * share;
            }

            return 10.0 * Math.Log10(power) - SoftSpeechBelowSpectrumLevel;
        }
    }
}
