/*
 * Contract for fetching instrument parameter sets. GetManufacturingParameterSetVersion takes an
 * AudiologyInstrumentConfig, and the last method returns a Hashtable. The other nine methods all
 * end with the same seven configuration values in the same order, followed by FWConfigString. Two
 * of these return string arrays and seven return List<string>.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;

using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Data
{
    public interface IAudiologyParametersData
    {
        int GetManufacturingParameterSetVersion(AudiologyInstrumentConfig aic);

        /// <summary>
        /// Only method with a leading MemoryIndex. It and six of the next seven values are int, so
        /// arguments passed in the wrong order still compile.
        /// </summary>
        string[] GetBestFitParameterSet(
            int MemoryIndex,
            int ProductFamilyID,
            int StyleID,
            int PeakOutput,
            int Gain,
            string Slope,
            int DesignGroupID,
            int CircuitFeaturePackageID,
            string FWConfigString);

        /// <summary>
        /// Returns string[], while GetBrandingParameters below returns List&lt;string&gt; from the
        /// same parameter list, so the two results are not interchangeable at the call site.
        /// </summary>
        string[] GetBrandingParameterSet(
            int ProductFamilyID,
            int StyleID,
            int PeakOutput,
            int Gain,
            string Slope,
            int DesignGroupID,
            int CircuitFeaturePackageID,
            string FWConfigString);

        List<string> GetPerformanceParameterSet(
            int ProductFamilyID,
            int StyleID,
            int PeakOutput,
            int Gain,
            string Slope,
            int DesignGroupID,
            int CircuitFeaturePackageID,
            string FWConfigString);

        List<string> GetCompressionThresholdParameterSet(
            int ProductFamilyID,
            int StyleID,
            int PeakOutput,
            int Gain,
            string Slope,
            int DesignGroupID,
            int CircuitFeaturePackageID,
            string FWConfigString);

        List<string> GetCreationParameters(
            int ProductFamilyID,
            int StyleID,
            int PeakOutput,
            int Gain,
            string Slope,
            int DesignGroupID,
            int CircuitFeaturePackageID,
            string FWConfigString);

        List<string> GetBrandingParameters(
            int ProductFamilyID,
            int StyleID,
            int PeakOutput,
            int Gain,
            string Slope,
            int DesignGroupID,
            int CircuitFeaturePackageID,
            string FWConfigString);

        List<string> GetFullOnGainParameters(
            int ProductFamilyID,
            int StyleID,
            int PeakOutput,
            int Gain,
            string Slope,
            int DesignGroupID,
            int CircuitFeaturePackageID,
            string FWConfigString);

        List<string> GetShipSettingParameters(
            int ProductFamilyID,
            int StyleID,
            int PeakOutput,
            int Gain,
            string Slope,
            int DesignGroupID,
            int CircuitFeaturePackageID,
            string FWConfigString);

        List<string> GetDFOGCreationParameters(
            int ProductFamilyID,
            int StyleID,
            int PeakOutput,
            int Gain,
            string Slope,
            int DesignGroupID,
            int CircuitFeaturePackageID,
            string FWConfigString);

        /// <summary>
        /// Returns an untyped Hashtable, so callers cast both keys and values.
        /// </summary>
        Hashtable GetNonRoxoInstrumentsThatHaveParameterSets();
    }
}
