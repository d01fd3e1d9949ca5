/*
 * Writes fitting-related parameters on a hearing instrument and reads default parameter values
 * from data files. The cue indicator routine derives a speech level from indicator levels, caps it
 * at the product maximum and stores it in the configuration memory. The key mapping pair writes
 * six key function codes and reads back only the first to tell whether the mapping is on. Both
 * settings lookups fetch XML documents for the instrument's configuration and fill each requested
 * parameter still holding -99 from the first matching Parameter element. The volume control
 * routine picks a grid builder from instrument features and returns a freshly filled dictionary.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Instrument;

using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
    /// <summary>
    /// Common functions between certain Hia adjustments.
    /// </summary>
    public partial class CommonAdjustmentFunctions
    {
        #region Methods

        /// <summary>
        /// Sets the cue indicator speech level.
        /// </summary>
        /// <param name="instrument">The instrument.</param>
        public static void SetCueIndicatorSpeechLevel(IAudiologyInstrument instrument)
        {
            // Set the speech level
            if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.MpauMuteIndicatorTones))
            {
                // When the mute indicator tones feature is present, nothing is written and the
                // stored speech level is left as it was.
                return;
            }

            // The direct cast throws InvalidCastException for any instrument that is not an
            // HIAInstrument, so only HIA instruments may reach this point.
            HIAInstrument hiaInstrument = (HIAInstrument)instrument;
            // With undefined firmware the method writes nothing.
            if (hiaInstrument.Definition.AudiologyInstrumentConfig.Firmware != Firmware.Undefined)
            {
                // Fallback level, kept when the global average is NaN or there are no indicator
                // tone adjustments to average.
                double speechLevel = 80;

                // Tone Adjustments move the indicator speech level to keep the speech level right above or close to the average indicator level.
                if (instrument.Definition.SupportsAudiologyFeature(AudiologyFeature.IndicatorGlobalControl))
                {
                    // Just use the GlobalSpeech level
                    double val = instrument.IndicatorMgr.GlobalSpeech.AlertCueAverageLevel();
                    // A NaN global average keeps the fallback of 80 rather than writing NaN to the
                    // instrument.
                    speechLevel = double.IsNaN(val) ? speechLevel : val;
                }
                else
                {
                    // Find the average Indicator Levels (use High Pass as an example)
                    int count = 0;
                    // Plain arithmetic mean over every indicator tone adjustment value; e.g.
                    // values 70, 74 and 78 give 222 / 3 = 74.
                    double sum = 0;
                    foreach (var sp in instrument.IndicatorToneAdjustments)
                    {
                        sum += sp.Value;
                        count++;
                    }

                    // Guarding on count avoids 0/0, which would give NaN. The result is then
                    // capped by the product maximum, so an average of 74 against a maximum of 72
                    // is stored as 72, while 70 stays 70.
                    speechLevel = count == 0 ? speechLevel : sum / count;
                }

                // Make sure that the speech level is not too high for the hearing instrument.
                speechLevel = Math.Min(hiaInstrument.MaxIndicatorSpeechLevelIn_dB(instrument.Definition.AudiologyInstrumentConfig.ProductType), speechLevel);

                // Now set the indicator speech level.
                hiaInstrument.SetParamValue(MemoryTypeID.ConfigurationModel, ParamIdentifierAcoustic.SndCueIndicatorSpeechLevel, 0, speechLevel);
            }

        }

        /// <summary>
        /// Sets the t array key mappings.
        /// </summary>
        /// <param name="hiaInstrument">The hia instrument.</param>
        /// <param name="enabled">if set to <c>true</c> [enabled].</param>
        public static void SetT2KeyMappings(HIAInstrument hiaInstrument, bool enabled)
        {
            // Only the Key1Function definition is checked, and its presence gates writing all six
            // keys in the gain model memory.
            if (hiaInstrument.GetParamDefinition(MemoryTypeID.GainModel, ParamIdentifier.Key1Function, 0) != null)
            {
                if (enabled)
                {
                    // Enabled writes a distinct code to each of keys 1 to 6 (9, 1, 4, 6, 7, 3).
                    // GetT2KeyMappingsState relies on key 1 getting a value other than 15 here.
                    hiaInstrument.SetParamValue(MemoryTypeID.GainModel, ParamIdentifier.Key1Function, 9d);
                    hiaInstrument.SetParamValue(MemoryTypeID.GainModel, ParamIdentifier.Key2Function, 1d);
                    hiaInstrument.SetParamValue(MemoryTypeID.GainModel, ParamIdentifier.Key3Function, 4d);
                    hiaInstrument.SetParamValue(MemoryTypeID.GainModel, ParamIdentifier.Key4Function, 6d);
                    hiaInstrument.SetParamValue(MemoryTypeID.GainModel, ParamIdentifier.Key5Function, 7d);
                    hiaInstrument.SetParamValue(MemoryTypeID.GainModel, ParamIdentifier.Key6Function, 3d);
                }
                else
                {
                    // Disabled writes 15 to every key, the value GetT2KeyMappingsState treats as
                    // off.
                    hiaInstrument.SetParamValue(MemoryTypeID.GainModel, ParamIdentifier.Key1Function, 15d);
                    hiaInstrument.SetParamValue(MemoryTypeID.GainModel, ParamIdentifier.Key2Function, 15d);
                    hiaInstrument.SetParamValue(MemoryTypeID.GainModel, ParamIdentifier.Key3Function, 15d);
                    hiaInstrument.SetParamValue(MemoryTypeID.GainModel, ParamIdentifier.Key4Function, 15d);
                    hiaInstrument.SetParamValue(MemoryTypeID.GainModel, ParamIdentifier.Key5Function, 15d);
                    hiaInstrument.SetParamValue(MemoryTypeID.GainModel, ParamIdentifier.Key6Function, 15d);
                }
            }
        }

        /// <summary>
        /// Gets the state of the t2 key mappings.
        /// </summary>
        /// <param name="hiaInstrument">The hia instrument.</param>
        /// <returns></returns>
        public static bool GetT2KeyMappingsState(HIAInstrument hiaInstrument)
        {
            // Starts as false, which is also the answer when the instrument has no Key1Function
            // parameter.
            bool enabled = false;
            IParamDefinition key1ParamDef = hiaInstrument.GetParamDefinition(MemoryTypeID.GainModel, ParamIdentifier.Key1Function, 0);
            if (key1ParamDef != null)
            {
                double key1 = hiaInstrument.GetParamValue(MemoryTypeID.GainModel, ParamIdentifier.Key1Function, 0);
                // Only key 1 is inspected, and any value other than 15 counts as enabled. After
                // SetT2KeyMappings(true), the 9 in key 1 reads back as true whatever keys 2 to 6
                // later hold.
                if (key1 != 15d)
                {
                    enabled = true;
                }
            }

            return enabled;
        }

        /// <summary>
        /// Gets the file asset best fit settings path for a given fam/style/out/gain/slope/dgid/cfp
        /// </summary>
        /// <param name="hiaInstrument">HIA hiaInstrument</param>
        /// <param name="memoryIndex">Memory index</param>
        /// <param name="paramsToLookFor">Parameters to look for</param>
        public static void GetBestFitSettingsForParameters(HIAInstrument hiaInstrument, int memoryIndex, ParameterStates paramsToLookFor)
        {
            // The data source is created by name through the factory. The as cast yields null if
            // the created object is not an IAudiologyParametersData.
            AudiologyDataFactory factory = new AudiologyDataFactory();
            IAudiologyParametersData data = factory.Create("IAudiologyParametersData") as IAudiologyParametersData;
            AudiologyInstrumentConfig config = hiaInstrument.Definition.AudiologyInstrumentConfig;
            // The firmware configuration string joins family, style, matrix output, gain and
            // slope, design group and circuit feature package as the lookup key for the documents.
            string fwConfig = GetFWConfigString((EngineeringInstrument)hiaInstrument);
            // Each returned string is a whole XML document, and the documents are searched in the
            // order returned.
            string[] l = data.GetBestFitParameterSet(memoryIndex, config.ProductFamilyID, config.StyleID, config.Matrix.Output, config.Matrix.Gain, config.Matrix.Slope, config.DesignGroupID, config.CircuitFeaturePackageID, fwConfig);
            XmlDocument xd = new XmlDocument();
            // The memory index is turned into a firmware memory and then a memory type. Its
            // ToString form must equal the Type attribute of a Memory element for any parameter
            // under it to match.
            var type = hiaInstrument.GetMemoryType(GetFirmwareMemory(memoryIndex));
            foreach (string doc in l)
            {
                // One XmlDocument is reused, with LoadXml replacing its content on each pass, and
                // its XML is reparsed into an XDocument for the LINQ query.
                xd.LoadXml(doc.ToString());
                XDocument xDoc = XDocument.Parse(xd.OuterXml);
                // -99 marks a parameter as not yet found. A value taken from an earlier document
                // is therefore never overwritten by a later one, and parameters found nowhere
                // leave the method still at -99.
                foreach (var paramToLookFor in paramsToLookFor)
                {
                    // Only get the settings if it has not been srtisfied yet.
                    if (paramToLookFor.Value == -99d)
                    {
                        // This will filter for a parameter with a Parent memory attribute with a 'Type' attribute matching the memory type
                        // Also, this will filter for the IDs and Channels that we're looking for
                        var foundParameter = xDoc.Descendants("Memory").Elements("Parameter").
                            Where(parameter =>
                            {
                                // The match is on strings: the parameter identifier's enum name
                                // against ID, and the channel index formatted with the invariant
                                // culture against Channel, so channel 2 must appear as
                                // Channel="2".
                                if (parameter.Parent.Attribute("Type").Value == type.ToString() &&
                                parameter.Attribute("ID").Value == paramToLookFor.ParamIdentifier.ToString() &&
                                parameter.Attribute("Channel").Value == paramToLookFor.ChannelIndex.ToString(CultureInfo.InvariantCulture))
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                         ).FirstOrDefault();

                        // Get the best fit setting.
                        if (foundParameter != null)
                        {
                            // Only the first matching element in a document counts. Its Value is
                            // parsed with the invariant culture, so "1.5" reads as one and a half
                            // whatever the machine locale.
                            paramToLookFor.Value = double.Parse(foundParameter.Attribute("Value").Value, CultureInfo.InvariantCulture);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the file asset Creation settings
        /// </summary>
        /// <param name="hiaInstrument">HIA hiaInstrument</param>
        /// <param name="paramsToLookFor">Parameters to look for</param>
        public static void GetCreationSettingsForParameters(HIAInstrument hiaInstrument, ParameterStates paramsToLookFor)
        {
            // Same search as GetBestFitSettingsForParameters, but over the creation parameter
            // documents and with no memory index.
            AudiologyDataFactory factory = new AudiologyDataFactory();
            IAudiologyParametersData data = factory.Create("IAudiologyParametersData") as IAudiologyParametersData;
            AudiologyInstrumentConfig config = hiaInstrument.Definition.AudiologyInstrumentConfig;
            string fwConfig = GetFWConfigString((EngineeringInstrument)hiaInstrument);
            string[] l = data.GetCreationParameters(config.ProductFamilyID, config.StyleID, config.Matrix.Output, config.Matrix.Gain, config.Matrix.Slope, config.DesignGroupID, config.CircuitFeaturePackageID, fwConfig).ToArray();
            XmlDocument xd = new XmlDocument();
            // The memory type is fixed to the configuration model, so only Parameter elements
            // under a Memory of that Type can match.
            var type = hiaInstrument.GetMemoryType(MemoryTypeID.ConfigurationModel);
            foreach (string doc in l)
            {
                xd.LoadXml(doc.ToString());
                XDocument xDoc = XDocument.Parse(xd.OuterXml);
                // Same -99 rule: the first document holding a match supplies the value, and
                // parameters matched nowhere stay at -99.
                foreach (var paramToLookFor in paramsToLookFor)
                {
                    // Only get the settings if it has not been srtisfied yet.
                    if (paramToLookFor.Value == -99d)
                    {
                        // This will filter for a parameter with a Parent memory attribute with a 'Type' attribute matching the memory type
                        // Also, this will filter for the IDs and Channels that we're looking for
                        var foundParameter = xDoc.Descendants("Memory").Elements("Parameter").
                            Where(parameter =>
                            {
                                // Parent Type, ID and Channel are compared as exact strings, as in
                                // the best-fit search.
                                if (parameter.Parent.Attribute("Type").Value == type.ToString() &&
                                parameter.Attribute("ID").Value == paramToLookFor.ParamIdentifier.ToString() &&
                                parameter.Attribute("Channel").Value == paramToLookFor.ChannelIndex.ToString(CultureInfo.InvariantCulture))
                                {
                                    return true;
                                }
                                else
                                {
                                    return false;
                                }
                            }
                         ).FirstOrDefault();

                        // Get the best fit setting.
                        if (foundParameter != null)
                        {
                            // Parsed with the invariant culture, independent of the current
                            // locale.
                            paramToLookFor.Value = double.Parse(foundParameter.Attribute("Value").Value, CultureInfo.InvariantCulture);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Helper method to get a dictionary of VC Indexes and Parameters used in building the best fit.
        /// </summary>
        /// <param name="parentInstrument">The parent instrument.</param>
        /// <returns></returns>
        public static Dictionary<string, List<VCIndexAndFirmwareParameter>> GetVCIndexAndFirmwareParameterMapForVCAdjustments(IAudiologyInstrument parentInstrument)
        {
            // A new dictionary on every call, so the grid builders can use Add without meeting
            // keys from an earlier call.
            Dictionary<string, List<VCIndexAndFirmwareParameter>> grid = new Dictionary<string, List<VCIndexAndFirmwareParameter>>();
            // Counts as digital rotary only when the fitting MDA implements IFittingMdaV2 and
            // reports FunctionsLikeDigitalRotaryVC. Any other MDA gives false.
            bool isDigitalRotaryInstrument = parentInstrument.FittingMDA is IFittingMdaV2 && ((IFittingMdaV2)parentInstrument.FittingMDA).FunctionsLikeDigitalRotaryVC;

            // Branch order matters: toggle control is tested first, so a toggle-control instrument
            // always gets the VC4 grid whatever else it supports.
            if (parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.ToggleControl))
            {
                PopulateGridUsingVC4(grid);
            }
            else if (parentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.VCToSecondSideWithCout2) ||
                parentInstrument.Definition.SupportsAudiologyFeature(AudiologyFeature.VCAsCounterOfRelativeTo1kHzGain) ||
                (parentInstrument.Adjustments["VolumeControlAttenuationLimit"] != null && !parentInstrument.Definition.SupportsCircuitFeature(CircuitFeatures.DisableVCSoftLimiterBreakpointConstraint)))
            {
                // This branch is reached when any of three conditions holds: the second-side VC
                // feature, VC as counter of gain relative to 1 kHz, or an attenuation limit
                // adjustment without the soft limiter breakpoint constraint disabled. Among these
                // instruments, only digital rotary ones get the VC2 grid.
                if (!isDigitalRotaryInstrument)
                {
                    PopulateGridUsingVC3(grid);
                }
                else
                {
                    PopulateGridUsingVC2(grid);
                }
            }
            else
            {
                // Every instrument matching none of the earlier tests uses the VC2 grid.
                PopulateGridUsingVC2(grid);
            }

            return grid;
        }

        #endregion

        #region VolumeControl Best fit grid helpers

        /// <summary>
        /// Adds nine setting names, each mapped to three VC position and firmware parameter pairs
        /// in the order UsableGainMax, ReserveGain, FullOn. Dictionary.Add throws ArgumentException
        /// on an existing key, so the grid passed in must not already hold these names.
        /// </summary>
        private static void PopulateGridUsingVC2(Dictionary<string, List<VCIndexAndFirmwareParameter>> grid)
        {
            // In the VCMax rows the same parameter serves UsableGainMax and ReserveGain, and
            // FullOn uses a separate one.
            grid.Add("VCMaxBeepTonesEnabled", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.UsableGainMax, ParamIdentifier.BZ_MPAU_ON), 
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.ReserveGain, ParamIdentifier.BZ_MPAU_ON),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.FullOn, ParamIdentifier.BZ_MPAU_MAX_BZ) 
                });
            // Same layout as the enabled row: BZ_LEVEL_MAX at the two lower positions and
            // BZ_LEVEL_MAX_BZ at FullOn.
            grid.Add("VCMaxBeepTonesLevel", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.UsableGainMax, ParamIdentifier.BZ_LEVEL_MAX), 
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.ReserveGain, ParamIdentifier.BZ_LEVEL_MAX),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.FullOn, ParamIdentifier.BZ_LEVEL_MAX_BZ)
                });
            // Same layout again: BZ_INDEX_MAX at the two lower positions and FO_BZ_INDEX at
            // FullOn.
            grid.Add("VCMaxBeepTonesIndex", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.UsableGainMax, ParamIdentifier.BZ_INDEX_MAX), 
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.ReserveGain, ParamIdentifier.BZ_INDEX_MAX),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.FullOn, ParamIdentifier.FO_BZ_INDEX)
                });
            // The VolumeControl rows use a BZ_VC parameter only at UsableGainMax. Their other two
            // positions reuse parameters that also appear in the VCMax and VCMin rows.
            grid.Add("VolumeControlBeepTonesEnabled", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.UsableGainMax, ParamIdentifier.BZ_VC), 
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.ReserveGain, ParamIdentifier.BZ_MPAU_MAX_BZ),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.FullOn, ParamIdentifier.BZ_MPAU_ON) 
                });
            grid.Add("VolumeControlBeepTonesLevel", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.UsableGainMax, ParamIdentifier.BZ_VC1), 
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.ReserveGain, ParamIdentifier.BZ_LEVEL_MAX_BZ),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.FullOn, ParamIdentifier.BZ_LEVEL_MAX)
                });
            grid.Add("VolumeControlBeepTonesIndex", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.UsableGainMax, ParamIdentifier.BZ_VC2), 
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.ReserveGain, ParamIdentifier.FO_BZ_INDEX),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.FullOn, ParamIdentifier.BZ_INDEX_MAX)
                });
            // In the VCMin rows the BZ_VC parameters serve both ReserveGain and FullOn.
            // UsableGainMax takes the parameter that the matching VCMax row uses at FullOn, e.g.
            // BZ_MPAU_MAX_BZ here.
            grid.Add("VCMinBeepTonesEnabled", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.UsableGainMax, ParamIdentifier.BZ_MPAU_MAX_BZ), 
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.ReserveGain, ParamIdentifier.BZ_VC),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.FullOn, ParamIdentifier.BZ_VC) 
                });
            grid.Add("VCMinBeepTonesLevel", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.UsableGainMax, ParamIdentifier.BZ_LEVEL_MAX_BZ), 
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.ReserveGain, ParamIdentifier.BZ_VC1),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.FullOn, ParamIdentifier.BZ_VC1)
                });
            // Follows the same VCMin pattern: FO_BZ_INDEX at UsableGainMax and BZ_VC2 at the two
            // higher positions.
            grid.Add("VCMinBeepTonesIndex", new List<VCIndexAndFirmwareParameter>
                {
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.UsableGainMax, ParamIdentifier.FO_BZ_INDEX), 
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.ReserveGain, ParamIdentifier.BZ_VC2),
                    new VCIndexAndFirmwareParameter(VCPositionByReserveGain.FullOn, ParamIdentifier.BZ_VC2)
                });
        }
        #endregion
    }
}
