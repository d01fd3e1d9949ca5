using System.Collections.Generic;
using System.Linq;
using Zenrovio.Dormerex.Audiology.Instrument;
using Zenrovio.Dormerex.Audiology.InstrumentBase.Hia;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Firmware.Interfaces;
using Zenrovio.Dormerex.Engineering.Firmware.Memory;
using System;
using System.Globalization;
using evlaLio.Data;

namespace evlaLio.Audiology
{
    /// <summary>
    /// Converts a memory's parameters to and from a JSON table that maps each parameter type name
    /// to one string per channel. Values are always written and parsed with the invariant culture,
    /// so a footprint reads back the same whatever the device locale.
    /// </summary>
    public static class MemoryFootprint
    {
        /// <summary>
        ///     Serializes the selected preset memory and provided parameters.
        /// </summary>
        /// <param name="audInst">Instrument instance.</param>
        /// <param name="presetMemory">Selected preset memory.</param>
        /// <param name="parameters">Parameters to save.</param>
        /// <param name="maxChannels">Maximum channels.  Depends on device.</param>
        /// <returns>Serialized string of the memory's parameters.</returns>
        public static string Serialize(IAudiologyInstrument audInst, MemoryTypeID presetMemory, IEnumerable<RegisterMemoryParameterMap> parameters, int maxChannels)
        {
            // Keys are parameter type names, so a parameter listed twice in the input keeps only
            // its last write.
            var jsonRepresentation = new Dictionary<string, string[]>();

            // Load the saved values
            var hia = (HIAInstrument)audInst;

            foreach (var fitParam in parameters)
            {
                // Every parameter gets exactly maxChannels entries, even on channels the memory
                // may not define.
                var paramChannels = new string[maxChannels];

                for (var channel = 0; channel < maxChannels; channel++)
                {
                    // Formatting with the invariant culture keeps '.' as the decimal separator,
                    // which double.Parse below expects.
                    paramChannels[channel] = string.Format(CultureInfo.InvariantCulture, "{0}", hia.GetParamValue(presetMemory, fitParam.MemoryParameter, channel));
                }

                jsonRepresentation[ParamDefinition.GetParameterTypeName(fitParam.MemoryParameter)] = paramChannels;
            }

            // Create a string containing our memory
            return JsonUtils.Serialize(jsonRepresentation);
        }

        /// <summary>
        ///     Deserializes the memory footprint and uploads the memory onto the instrument.
        /// </summary>
        /// <param name="audInst">Instrument instance.</param>
        /// <param name="memoryType">Memory to be uploaded.</param>
        /// <param name="footprint">JSON string representation of a memory.</param>
        public static void DeserializeFootprintAndLoadUpMemory(IAudiologyInstrument audInst, MemoryTypeID memoryType, string footprint)
        {
            // Each key must name a parameter that ParamDefinition can map back to an id. The
            // values for each key are written to consecutive channels starting at 0.
            var memoryTable = JsonUtils.Deserialize(footprint);
            var hia = (HIAInstrument)audInst;

            foreach (string key in memoryTable.Keys)
            {
                var parameter = (ParamIdentifier)ParamDefinition.GetParameterIdForName(key);

                var values = memoryTable[key];
                int channel = 0;

                // Null entries are skipped without advancing the channel, so later values shift
                // down. For example, ["1", null, "3"] writes channel 0 = 1 and channel 1 = 3.
                foreach (var val in values)
                {
                    if (val != null)
                    {
                        // A non-numeric string throws here. Values written on earlier keys stay
                        // written, because nothing is rolled back.
                        var value = double.Parse(val, CultureInfo.InvariantCulture);
                        // The false argument is passed to every SetParamValue call in this file.
                        hia.SetParamValue(memoryType, parameter, channel, value, false);
                        channel++;
                    }
                }
            }
        }

        /// <summary>
        ///     Serializes based on the comparison of provided memory index and selected memory index.
        /// </summary>
        /// <param name="audInst">Instrument instance.</param>
        /// <param name="presetMemory">Selected preset memory.</param>
        /// <param name="parentMemory">Parent of the selected preset memory.</param>
        /// <param name="maxChannels">Maximum channels.  Depends on device.</param>
        /// <returns>Serialized string of the parameters that differ from the parent memory.</returns>
        public static string SerializeBasedOnChangedParameters(IAudiologyInstrument audInst, MemoryTypeID presetMemory, MemoryTypeID parentMemory, int maxChannels)
        {
            // Only parameters whose value differs from the parent on at least one channel are
            // written. The parent's definition list decides which parameters are compared.
            var jsonRepresentation = new Dictionary<string, string[]>();
            var fitParameters = new List<RegisterMemoryParameterMap>();
            var hia = (HIAInstrument)audInst;

            IParameterCollection parentParameters = hia.FirmwareData.GetParameterCollection(parentMemory);
            // With no parameter collection for the parent, nothing is compared, and the result is
            // an empty JSON object.
            if (parentParameters != null)
            {
                foreach (var paramDefinition in parentParameters.ParameterDefinitionList)
                {
                    // This skips the channel loop once the parameter is already recorded. The
                    // inner check below stops a second add when several channels differ.
                    if (!fitParameters.Exists(p => p.MemoryParameter.Equals(paramDefinition.ParameterIdentifier)))
                    {
                        for (var channel = 0; channel < maxChannels; channel++)
                        {
                            var parentParamDef = hia.GetParamDefinition(parentMemory, paramDefinition.ParameterIdentifier, channel);
                            var fitParamDef = hia.GetParamDefinition(presetMemory, paramDefinition.ParameterIdentifier, channel);
                            // A channel is compared only when both memories define it. Channels
                            // defined in just one memory never mark a parameter as changed.
                            if (parentParamDef != null && fitParamDef != null)
                            {
                                double parentValue = hia.GetParamValue(parentMemory, paramDefinition.ParameterIdentifier, channel);
                                double fitValue = hia.GetParamValue(presetMemory, paramDefinition.ParameterIdentifier, channel);

                                // This is an exact double comparison, with no tolerance.
                                if (!parentValue.Equals(fitValue))
                                {
                                    if (!fitParameters.Exists(p => p.MemoryParameter.Equals(paramDefinition.ParameterIdentifier)))
                                    {
                                        fitParameters.Add(new RegisterMemoryParameterMap(paramDefinition.ParameterIdentifier));
                                    }
                                }
                            }
                        }
                    }
                }
            }

            foreach (var fitParam in fitParameters)
            {
                // Unlike Serialize, the array is cut at the first channel the preset memory does
                // not define. If a parameter defines channels 0 and 1 but not 2, with maxChannels
                // 4, it serializes two values.
                var paramChannels = new string[maxChannels];

                for (var channel = 0; channel < maxChannels; channel++)
                {
                    if (hia.GetParamDefinition(presetMemory, fitParam.MemoryParameter, channel) != null)
                    {
                        paramChannels[channel] = string.Format(CultureInfo.InvariantCulture, "{0}", hia.GetParamValue(presetMemory, fitParam.MemoryParameter, channel));
                    }
                    else
                    {
                        // Resizing to the current channel index keeps exactly the channels already
                        // filled, so the stored array never holds trailing nulls.
                        Array.Resize(ref paramChannels, channel);
                        break;
                    }
                }

                jsonRepresentation[ParamDefinition.GetParameterTypeName(fitParam.MemoryParameter)] = paramChannels;
            }

            // Create a string containing our memory
            return JsonUtils.Serialize(jsonRepresentation);
        }

        /// <summary>
        ///     Deserializes memory footprint then load memory to the instrument's register memory.
        /// </summary>
        /// <param name="audInst">Instrument instance.</param>
        /// <param name="parameters">Parameters to be loaded to register memory.</param>
        /// <param name="registerMemory">Register memory type.</param>
        /// <param name="footprint">JSON string representation of the memory to be loaded.</param>
        public static void DeserializeFootprintAndLoadRegisterMemory(IAudiologyInstrument audInst, IEnumerable<RegisterMemoryParameterMap> parameters, MemoryTypeID registerMemory, string footprint)
        {
            // Only the mapped parameters are read. Any of them missing from the footprint makes
            // the dictionary lookup throw, and footprint keys with no mapping are ignored.
            var memoryTable = JsonUtils.Deserialize(footprint);
            var hia = (HIAInstrument)audInst;

            foreach (var regMemMap in parameters)
            {
                ParamIdentifier memoryParameter = regMemMap.MemoryParameter;
                ParamIdentifier registerParameter = regMemMap.RegisterParameter;

                var values = memoryTable[ParamDefinition.GetParameterTypeName(memoryParameter)];
                int channel = 0;

                foreach (string val in values)
                {
                    if (val != null)
                    {
                        double value = double.Parse(val, CultureInfo.InvariantCulture);
                        // Each value goes both to the register parameter and to the matching
                        // memory parameter in working memory, so both hold the same value per
                        // channel.
                        hia.SetParamValue(registerMemory, registerParameter, channel, value, false);
                        hia.SetParamValue(MemoryTypeID.MemTypeWorkingMemory, memoryParameter, channel, value, false); // we should have working memory that matches hardware
                        channel++;
                    }
                }
            }
        }
    }
}
