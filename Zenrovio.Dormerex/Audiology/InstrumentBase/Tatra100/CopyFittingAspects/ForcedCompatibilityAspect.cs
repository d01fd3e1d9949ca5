/*
 * Builds a copy-fitting aspect for a Tatra instrument that applies only when the source is null or
 * its firmware configuration differs from the destination's. The parameter list comes from a
 * post-processing XML string looked up by source and destination firmware identifiers. Product
 * elements in that XML contribute parameters globally or by product family, style and matrix, and
 * only Parameter entries with AidIsKing true are kept. Each kept parameter that the destination
 * defines becomes a CommonMemoryAccessMemento in a composite aspect. That aspect is built lazily
 * per source instrument and followed by a cleanup that syncs instrument and memory adjustments.
 */
namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Tatra100.CopyFittingAspects
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Reflection;
    using System.Xml;
    using System.Xml.Linq;

    using Zenrovio.Dormerex.Audiology.Instrument;
    using Zenrovio.Dormerex.Audiology.Instrument.CopyFittingAspects;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
    using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.CopyFittingAspects;
    using Zenrovio.Dormerex.Engineering.Firmware;
    using Zenrovio.Dormerex.Engineering.Instrument;

    public static class ForcedCompatibilityAspect
    {
        public static bool IsForcedCompatibilitySituation(IAudiologyInstrument sourceInstrument,
                                                          TatraInstrument destinationInstrument)
        {
            // A null source counts as forced compatibility by short-circuit, without reading any
            // firmware config; otherwise any nonzero CompareTo result, in either direction, counts
            // too.
            return sourceInstrument == null
                   || destinationInstrument.Definition.FirmwareConfig.CompareTo(sourceInstrument.Definition.FirmwareConfig)
                   != 0;
        }

        public static CopyFittingMementoAspect GetForcedCompatibilityAspectFor(TatraInstrument instrument)
        {
            // The core aspect is wrapped first with the cleanup and then with a condition that
            // runs the public predicate against each source instrument.
            return GetCoreAspectFor(instrument)
                .WithCleanup(HIACopyFittingMementoAspect.CleanupToSyncInstrumentAndMemoryAdjustmentsFor(instrument))
                .OnlyIf(src => IsForcedCompatibilitySituation(src, instrument));
        }

        private static CopyFittingMementoAspect GetCoreAspectFor(TatraInstrument instrument)
        {
            return new LazyCopyFittingAspect(
                sourceInstrument =>
                    {
                        // Parameters whose block, identifier and channel have no definition on the
                        // destination are dropped, so the XML may list parameters this firmware
                        // lacks.
                        return new CompositeCopyFittingAspect(GetParameters(instrument, sourceInstrument).Where(
                            param =>
                                {
                                    return instrument.GetParamDefinition(
                                        param.MemoryBlock, 
                                        param.ParameterState.ParamIdentifier, 
                                        param.ParameterState.ChannelIndex) != null;
                                }).Select(
                                    param =>
                                        {
                                            // One memento is made per remaining parameter, and
                                            // ToArray fixes the list when the factory runs for a
                                            // given source.
                                            return new CommonMemoryAccessMemento(
                                                instrument, 
                                                param.MemoryBlock, 
                                                param.ParameterState.ParamIdentifier, 
                                                param.ParameterState.ChannelIndex);
                                        }).ToArray());
                    });
        }

        // $CQT - Complexity is acceptable
        [Obfuscation(Exclude = true)] // Only calls obfuscated string methods
        private static IEnumerable<HIAParameterStateExtended> GetParameters(
            TatraInstrument instrument, 
            IAudiologyInstrument sourceInstrument)
        {
            // Each identifier has five dot-joined fields formatted with at least two digits. For
            // example, platform 7, version 1, firmware 12, breaking 3 and compatible 0 give
            // "07.01.12.03.00", while a value of 100 keeps all three digits.
            var destinationConfig = ((EngineeringInstrument)instrument).FirmwareData.FirmwareConfig;
            var destinationId =
                string.Format(
                    CultureInfo.InvariantCulture, 
                    "{0}.{1}.{2}.{3}.{4}", 
                    destinationConfig.PlatformID.ToString("D2", CultureInfo.InvariantCulture), 
                    destinationConfig.PlatformVersion.ToString("D2", CultureInfo.InvariantCulture), 
                    destinationConfig.FirmwareID.ToString("D2", CultureInfo.InvariantCulture), 
                    destinationConfig.FittingBreakingVersion.ToString("D2", CultureInfo.InvariantCulture), 
                    destinationConfig.FittingCompatibleVersion.ToString("D2", CultureInfo.InvariantCulture));

            // The source must be an HIAInstrument that is also an EngineeringInstrument, or the
            // casts throw; a null source passes both casts and then fails on FirmwareData.
            var sourceConfig = ((EngineeringInstrument)(HIAInstrument)sourceInstrument).FirmwareData.FirmwareConfig;
            var sourceId =
                string.Format(
                    CultureInfo.InvariantCulture, 
                    "{0}.{1}.{2}.{3}.{4}", 
                    sourceConfig.PlatformID.ToString("D2", CultureInfo.InvariantCulture), 
                    sourceConfig.PlatformVersion.ToString("D2", CultureInfo.InvariantCulture), 
                    sourceConfig.FirmwareID.ToString("D2", CultureInfo.InvariantCulture), 
                    sourceConfig.FittingBreakingVersion.ToString("D2", CultureInfo.InvariantCulture), 
                    sourceConfig.FittingCompatibleVersion.ToString("D2", CultureInfo.InvariantCulture));

            List<HIAParameterStateExtended> parameters = new List<HIAParameterStateExtended>();

            // The XML file is picked by the source's platform ID, while the lookup inside it is
            // keyed by both identifiers.
            string postProcessingDataStr = CommonFunctions.TatraGetFFUPostProcessingXMLstring(
                sourceId, 
                destinationId, 
                CommonFunctions.GetFFUPostProcessingFilename(sourceConfig.PlatformID));

            // When no data is found, the empty list is returned and the composite aspect gets no
            // mementos.
            if (postProcessingDataStr != null)
            {
                //// Load into the XmlDocument
                var xmlPostProcessingData = new XmlDocument();
                // A null resolver stops LoadXml from fetching external DTDs or entities referenced
                // by the string.
                xmlPostProcessingData.XmlResolver = null;
                xmlPostProcessingData.LoadXml(postProcessingDataStr.ToString());
                // The loaded text is reparsed into LINQ to XML, and only Product elements directly
                // under Products elements are searched.
                IEnumerable<XElement> docElement = XDocument.Parse(xmlPostProcessingData.OuterXml).Descendants("Products").Elements("Product");

                // Groups are appended in the order global, product family, style, matrix, without
                // de-duplication, so a parameter listed under several matching Products appears
                // more than once.
                foreach (var param in GetGlobalParametersFromXElements(docElement))
                {
                    parameters.Add(param);
                }

                // The destination's product family, style and matrix decide which attribute-tagged
                // Product elements apply.
                var productFamilyAI = instrument.Definition.AudiologyInstrumentConfig.ProductFamilyID;
                foreach (var param in GetProductFamilySpecificParametersFromXElements(docElement, productFamilyAI))
                {
                    parameters.Add(param);
                }

                var styleAI = instrument.Definition.AudiologyInstrumentConfig.StyleID;
                foreach (var param in GetStyleSpecificParametersFromXElements(docElement, styleAI))
                {
                    parameters.Add(param);
                }

                var matrixAI = instrument.Definition.AudiologyInstrumentConfig.Matrix.ToString();
                foreach (var param in GetMatrixSpecificParameters(docElement, matrixAI))
                {
                    parameters.Add(param);
                }
            }

            return parameters;
        }

        private static IEnumerable<HIAParameterStateExtended> GetGlobalParametersFromXElements(
            IEnumerable<XElement> nodes)
        {
            // A Product with no attributes at all is global; one carrying any attribute, even one
            // not checked here, is not.
            return GetHIAParamStateExtendedFromParameterXList(
                nodes.Where(parameters => parameters.Attributes().Count() == 0));
        }

        private static IEnumerable<HIAParameterStateExtended> GetProductFamilySpecificParametersFromXElements(
            IEnumerable<XElement> nodes, 
            int productFamilyAI)
        {
            return GetHIAParamStateExtendedFromParameterXList(
                GetNodesByNameValue(nodes, "ProductFamily", productFamilyAI.ToString(CultureInfo.InvariantCulture)));
        }

        private static IEnumerable<HIAParameterStateExtended> GetStyleSpecificParametersFromXElements(
            IEnumerable<XElement> nodes, 
            int styleAI)
        {
            return GetHIAParamStateExtendedFromParameterXList(
                GetNodesByNameValue(nodes, "Style", styleAI.ToString(CultureInfo.InvariantCulture)));
        }

        private static IEnumerable<HIAParameterStateExtended> GetMatrixSpecificParameters(
            IEnumerable<XElement> nodes, 
            string matrixAI)
        {
            return GetHIAParamStateExtendedFromParameterXList(GetNodesByNameValue(nodes, "Matrix", matrixAI));
        }

        private static IEnumerable<XElement> GetNodesByNameValue(
            IEnumerable<XElement> nodes, 
            string attributeName, 
            string value)
        {
            // The attribute holds a comma-separated list matched by exact string equality, so
            // ProductFamily="3,12" matches 12 but not 1. Pieces are not trimmed, so "3, 12" does
            // not match 12.
            return
                nodes.Select(p => new { p, attribute = p.Attribute(attributeName) }).Where(
                    c => c.attribute != null && c.attribute.Value.Split(',').Contains(value)).Select(c => c.p);
        }

        private static IEnumerable<HIAParameterStateExtended> GetHIAParamStateExtendedFromParameterXList(
            IEnumerable<XElement> nodes)
        {
            // Parameter elements at any depth are read. AidIsKing must parse as a boolean and be
            // true, Name is parsed case-sensitively as a ParamIdentifier, and Chan must be an
            // integer. A missing attribute throws NullReferenceException, and bad text throws
            // FormatException or ArgumentException. All of these errors surface only when the
            // caller enumerates. The value is always 0.0.
            return
                nodes.Descendants("Parameter").Where(
                    parameterElement =>
                    Convert.ToBoolean(
                        parameterElement.Attribute("AidIsKing").Value, 
                        CultureInfo.InvariantCulture)).Select(
                            parameterElement =>
                            new HIAParameterStateExtended(
                                parameterElement.Attribute("Block").Value, 
                                (ParamIdentifier)
                                Enum.Parse(
                                    typeof(ParamIdentifier), 
                                    parameterElement.Attribute("Name").Value), 
                                Convert.ToInt32(
                                    parameterElement.Attribute("Chan").Value, 
                                    CultureInfo.InvariantCulture), 
                                0.0));
        }
    }
}
