/*
 * Converts XML memory footprints into JSON and reads metadata from them.
 * ConvertXMLMemoryFootprintToJSON extracts three parameter IDs into a dictionary of per-channel
 * string arrays and serializes it with Json.NET. GetParentIndexFromXMLFootPrint reads the index
 * encoded in a Memory element's Type attribute, and IsValidXML checks whether a string parses as
 * XML.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace evlaLio.Data
{
    public static class JsonUtils
    {
        /// <summary>
        /// Builds a new list on every access. Only elements whose ID attribute matches one of these
        /// three names are extracted.
        /// </summary>
        private static List<string> ParametersToConvert
        {
            get
            {
                return new List<string>()
                {
                    "SpeechCompressionRatio",
                    "GainAtExpansionThreshold",
                    "GainAtCompThreshold"
                };
            }
        }

        /// <summary>
        /// Length of each per-parameter array. A Channel attribute outside 0 to 15 makes the array
        /// store throw IndexOutOfRangeException.
        /// </summary>
        private static int MaxChannels = 16;

        public static string Serialize(Dictionary<string, string[]> parameterDictionary)
        {
            return JsonConvert.SerializeObject(parameterDictionary);
        }

        public static Dictionary<string, string[]> Deserialize(string footprint)
        {
            return JsonConvert.DeserializeObject<Dictionary<string, string[]>>(footprint);
        }

        // Remove all but last eeprom in footprint and return as Json value
        public static string ConvertXMLMemoryFootprintToJSON(string xmlFootprint)
        {
            if (string.IsNullOrEmpty(xmlFootprint))
            {
                // Null or empty input yields an empty string, not a JSON object.
                return string.Empty;
            }

            return Serialize(DeserializeParameters(xmlFootprint));
        }

        private static Dictionary<string, string[]> DeserializeParameters(string xmlFootPrint)
        {
            // Every parameter is pre-seeded with a 16-slot array, so any channel absent from the
            // XML stays null and serializes as null in the JSON output.
            var returnDictionary = new Dictionary<string, string[]>();
            foreach (var param in ParametersToConvert)
            {
                returnDictionary.Add(param, new string[MaxChannels]);
            }
            XmlTextReader reader = new XmlTextReader(new StringReader(xmlFootPrint));
            // Disables resolution of external entities and DTDs referenced by the footprint.
            reader.XmlResolver = null;
            while (reader.Read())
            {
                // Find the "Memory" node
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "Memory")
                {
                    // The dictionary is not reset between Memory elements, so a later Memory
                    // overwrites the same ID and channel slots. Slots that only an earlier Memory
                    // set keep their values.
                    while (reader.Read())
                    {
                        // Stop if we hit the end of the "Memory" node
                        if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Memory") break;

                        // Check the list of elements we're interested in order to determine which Memory we're dealing with.
                        if (reader.NodeType == XmlNodeType.Element)
                        {
                            var id = reader.GetAttribute("ID");
                            // Elements without an ID attribute give null here, and
                            // are skipped.
                            if (id != null && returnDictionary.ContainsKey(id))
                            {
                                // A missing or non-numeric Channel attribute makes int.Parse
                                // throw, and the exception leaves the conversion.
                                var channel = int.Parse(reader.GetAttribute("Channel"));
                                returnDictionary[id][channel] = reader.GetAttribute("Value");
                            }
                        }
                    }
                }
            }
            return returnDictionary;
        }

        /// <summary>
        /// Returns -1 for empty input or when no Memory Type contains "EEPROM_Memory". Example:
        /// Type "EEPROM_Memory3" gives suffix "3", which becomes 3 - 1 = 2. If several Memory
        /// elements match, the last one wins.
        /// </summary>
        public static int GetParentIndexFromXMLFootPrint(string xmlFootPrint)
        {
            int parentIndex = -1;
            if (!string.IsNullOrEmpty(xmlFootPrint))
            {
                var reader = new XmlTextReader(new StringReader(xmlFootPrint));
                reader.XmlResolver = null;
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "Memory")
                    {
                        var memoryType = reader.GetAttribute("Type");
                        if (!string.IsNullOrEmpty(memoryType) && memoryType.Contains("EEPROM_Memory"))
                        {
                            // Takes the text after the prefix's length from the start of the
                            // attribute. A non-numeric remainder makes Convert.ToInt32 throw.
                            parentIndex = Convert.ToInt32(memoryType.Substring("EEPROM_Memory".Length)) - 1;
                        }
                    }
                }
            }

            return parentIndex;
        }

        /// <summary>
        /// Any exception while loading, such as malformed markup, is caught and reported as false.
        /// </summary>
        public static bool IsValidXML(string value)
        {
            try
            {
                var doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.LoadXml(value);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

    }
}
