/*
 * Builds a copy-fitting aspect for a Tatra instrument that applies only when
 * CommonFunctions.CompareProductFamiliesForProductUpgrade accepts the destination and source
 * product families. For each source instrument a working aspect is created lazily. It is a
 * composite of CommonMemoryAccessMemento objects for the upgrade parameters the destination
 * defines, followed by a cleanup that syncs instrument and memory adjustments, all gated by that
 * family comparison. The parameter list comes from product-upgrade post-processing data chosen by
 * the destination's platform and the two product family IDs.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.CopyFittingAspects
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Audiology.Instrument.CopyFittingAspects;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.CopyFittingAspects;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Instrument;

    public static class ProductUpgradeAspect
    {
        public static CopyFittingMementoAspect GetProductUpgradeAspectFor(TatraInstrument instrument)
        {
            // The source instrument is known only when the aspect is applied, so the working
            // aspect is built then rather than here.
            return new LazyCopyFittingAspect(sourceInstrument =>
            {
                return GetWorkingAspectFor(instrument, sourceInstrument);
            });
        }

        private static bool IsProductUpgradeScenario(TatraInstrument destinationInstrument, IAudiologyInstrument sourceInstrument)
        {
            return CommonFunctions.CompareProductFamiliesForProductUpgrade(
                destinationInstrument.Definition.AudiologyInstrumentConfig.ProductFamily,
                sourceInstrument.Definition.AudiologyInstrumentConfig.ProductFamily);
        }

        private static CopyFittingMementoAspect GetWorkingAspectFor(
            TatraInstrument destinationInstrument,
            IAudiologyInstrument sourceInstrument)
        {
            // The condition takes no argument because both instruments are already captured,
            // unlike the forced-compatibility aspect, which receives the source at evaluation.
            return GetCoreAspect(destinationInstrument, sourceInstrument)
                .WithCleanup(HIACopyFittingMementoAspect.CleanupToSyncInstrumentAndMemoryAdjustmentsFor(
                    destinationInstrument))
                .OnlyIf(() => IsProductUpgradeScenario(destinationInstrument, sourceInstrument));
        }

        private static CopyFittingMementoAspect GetCoreAspect(TatraInstrument destinationInstrument,
                                                              IAudiologyInstrument sourceInstrument)
        {
            // This parameterless factory defers reading the post-processing data and building
            // mementos until the core aspect itself is evaluated.
            return new LazyCopyFittingAspect(() =>
           new CompositeCopyFittingAspect(GetParameters(destinationInstrument, sourceInstrument)
                .Where(param => destinationInstrument.GetParamDefinition(
                                    param.MemoryBlock, param.ParameterState.ParamIdentifier,
                                    param.ParameterState.ChannelIndex) != null)
                .Select(param => new CommonMemoryAccessMemento(
                            destinationInstrument, param.MemoryBlock,
                            param.ParameterState.ParamIdentifier, param.ParameterState.ChannelIndex)).ToArray()));
        }

        private static List<HIAParameterStateExtended> GetParameters(TatraInstrument destinationInstrument, IAudiologyInstrument sourceInstrument)
        {
            // Only the product family IDs come from both instruments; style, matrix and platform
            // are all taken from the destination.
            string destinationProductFamilyAI = destinationInstrument.Definition.AudiologyInstrumentConfig.ProductFamilyID.ToString(CultureInfo.InvariantCulture);
            string sourceProductFamilyAI = sourceInstrument.Definition.AudiologyInstrumentConfig.ProductFamilyID.ToString(CultureInfo.InvariantCulture);
            var styleAI = destinationInstrument.Definition.AudiologyInstrumentConfig.StyleID;
            var matrixAI = destinationInstrument.Definition.AudiologyInstrumentConfig.Matrix.ToString();
            var platformID = ((EngineeringInstrument)destinationInstrument).FirmwareData.FirmwareConfig.PlatformID;
            var parameters = new List<HIAParameterStateExtended>();
            var xElementList = new List<string>();

            // The lookup uses the fixed key "0" and the section "ProductFamilyUpgrade", with its
            // file chosen by the destination's platform ID. The list created above is replaced by
            // whatever this call returns through its out parameter.
            CommonFunctions.TatraGetProductUpgradePostProcessingData(
                "0",
                CommonFunctions.GetTatraProductUpgradePostProcessingFilename(platformID),
                "ProductFamilyUpgrade",
                sourceProductFamilyAI,
                destinationProductFamilyAI,
                styleAI,
                matrixAI,
                out parameters,
                out xElementList);

            return parameters;
        }
    }
}
