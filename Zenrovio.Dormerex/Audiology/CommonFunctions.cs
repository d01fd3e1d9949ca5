using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering.Firmware;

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

        /// The vent the model starts with when no acoustic option says otherwise (at the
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

        /// <summary>
        /// The serialized parameter nodes a parameter set loses on Evanston firmware or newer: the
        /// MECO memory (its dynamic domain), from its start tag to its end tag.
        /// </summary>
        public static Dictionary<string, string> GetMECORemovalList()
        {
            return new Dictionary<string, string>
            {
                { "<Memory Type=\"EEPROM_MecoMemory\"", "</Memory>" },
            };
        }

        /// <summary>
        /// The serialized parameter nodes a parameter set loses where the memory's maximum output
        /// (MEMPO) sets the output limiting: the output compression limiting thresholds.
        /// </summary>
        public static Dictionary<string, string> GetThresholdRemovalList()
        {
            return new Dictionary<string, string>
            {
                { "<Parameter ID=\"MOCL_", "/>" },
            };
        }

        /// <summary>
        /// True when the audiogram is fitted with spatial hearing rather than frequency
        /// translation: it holds valid thresholds, neither side is fitted with DomeRite, and it is
        /// no frequency translation candidate (the two exclude each other in a memory).
        /// </summary>
        public static bool IsSpatialHearingBestFitCandidate(Curve audiogram, PediatricGroup pediatricGroup,
            AudiogramCurve otherSideACAudiogramCurve, FittingFormula thisSideFittingFormula, FittingFormula otherSideFittingFormula)
        {
            if (thisSideFittingFormula == FittingFormula.DomeRite || otherSideFittingFormula == FittingFormula.DomeRite)
            {
                return false;
            }

            if (audiogram == null || audiogram.CountOfValid == 0)
            {
                return false;
            }

            return !FrequencyTranslation.IsBestFitCandidate(audiogram, pediatricGroup, otherSideACAudiogramCurve,
                thisSideFittingFormula, otherSideFittingFormula);
        }

        /// <summary>
        /// The firmware update post-processing rules of a Tatra platform: platform 5 (Tatra 1) has
        /// its own file, every later platform the Tatra 2 file.
        /// </summary>
        public static string GetFFUPostProcessingFilename(int platformID)
        {
            return platformID == 5
                ? Path.Combine(SDKAppSettings.GetProgramDataDataUnitsPath(), "FFU-Tatra1", "Current", "Tatra1FFUPostProcessor.xml")
                : Path.Combine(SDKAppSettings.GetProgramDataDataUnitsPath(), "FFU-Tatra2", "Current", "Tatra2FFUPostProcessor.xml");
        }

        /// <summary>
        /// The product upgrade post-processing rules of a Tatra platform, laid out like the firmware
        /// update rules.
        /// </summary>
        public static string GetTatraProductUpgradePostProcessingFilename(int platformID)
        {
            return platformID == 5
                ? Path.Combine(SDKAppSettings.GetProgramDataDataUnitsPath(), "ProductUpgrade-Tatra1", "Current", "Tatra1ProductUpgradePostProcessor.xml")
                : Path.Combine(SDKAppSettings.GetProgramDataDataUnitsPath(), "ProductUpgrade-Tatra2", "Current", "Tatra2ProductUpgradePostProcessor.xml");
        }

        /// <summary>
        /// The rule of the post-processing file for a firmware update from the source to the
        /// destination firmware (ids as "platform.version.firmware.breaking.compatible"): the
        /// first element whose Source and Destination attributes are those ids, as XML holding its
        /// Products. Null when the file or such a rule does not exist.
        /// </summary>
        public static string TatraGetFFUPostProcessingXMLstring(string sourceId, string destinationId, string fileName)
        {
            XDocument rules = LoadPostProcessingRules(fileName);
            if (rules == null)
            {
                return null;
            }

            XElement rule = rules.Descendants().FirstOrDefault(element =>
                (string)element.Attribute("Source") == sourceId && (string)element.Attribute("Destination") == destinationId);
            return rule == null ? null : rule.ToString(SaveOptions.DisableFormatting);
        }

        /// <summary>
        /// Reads the product upgrade rules (elements named elementName whose Source and Destination
        /// attributes list the product family ids, and whose Version, where given, is the one
        /// asked for). Of each rule's Products, those without attributes and those whose Style or
        /// Matrix lists the destination's give their parameters marked AidIsKing. A missing file
        /// gives nothing.
        /// </summary>
        public static void TatraGetProductUpgradePostProcessingData(string version, string fileName, string elementName,
            string sourceProductFamily, string destinationProductFamily, int style, string matrix,
            out List<HIAParameterStateExtended> parameters, out List<string> elements)
        {
            parameters = new List<HIAParameterStateExtended>();
            elements = new List<string>();

            XDocument rules = LoadPostProcessingRules(fileName);
            if (rules == null)
            {
                return;
            }

            string styleText = style.ToString(CultureInfo.InvariantCulture);
            foreach (XElement rule in rules.Descendants(elementName).Where(rule =>
                ListsValue(rule, "Source", sourceProductFamily) && ListsValue(rule, "Destination", destinationProductFamily)
                && (rule.Attribute("Version") == null || (string)rule.Attribute("Version") == version)))
            {
                elements.Add(rule.ToString(SaveOptions.DisableFormatting));
                var products = rule.Descendants("Product").Where(product => !product.HasAttributes
                    || ListsValue(product, "Style", styleText) || ListsValue(product, "Matrix", matrix));
                foreach (XElement parameter in products.Descendants("Parameter").Where(parameter =>
                    Convert.ToBoolean((string)parameter.Attribute("AidIsKing"), CultureInfo.InvariantCulture)))
                {
                    parameters.Add(new HIAParameterStateExtended(
                        (string)parameter.Attribute("Block"),
                        (ParamIdentifier)Enum.Parse(typeof(ParamIdentifier), (string)parameter.Attribute("Name")),
                        Convert.ToInt32((string)parameter.Attribute("Chan"), CultureInfo.InvariantCulture),
                        0.0));
                }
            }
        }

        private static XDocument LoadPostProcessingRules(string fileName)
        {
            return string.IsNullOrEmpty(fileName) || !File.Exists(fileName) ? null : XDocument.Load(fileName);
        }

        /// <summary>
        /// True when the attribute (a comma-separated list) holds the value.
        /// </summary>
        private static bool ListsValue(XElement element, string attributeName, string value)
        {
            XAttribute attribute = element.Attribute(attributeName);
            return attribute != null && attribute.Value.Split(',').Contains(value);
        }
    }
}
