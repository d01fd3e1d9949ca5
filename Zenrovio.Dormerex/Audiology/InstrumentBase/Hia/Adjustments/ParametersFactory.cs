/*
 * Fetches parameter-name lists for an instrument configuration from a shared parameters data
 * object. Both methods pass the same seven configuration values plus the firmware configuration
 * string, and differ only in the data call they make.
 */
using System.Collections.Generic;

using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.InstrumentBase.Hia.Adjustments
{
	internal static class ParametersFactory
	{
		#region Construction

						/// <summary>
						/// Created once by the static constructor through a string-keyed factory
						/// lookup, and shared by both methods; the as cast leaves it null if the
						/// created object is not that interface.
						/// </summary>
						private static readonly IAudiologyParametersData	_params;


		static ParametersFactory()
		{
			_params	= new AudiologyDataFactory().Create("IAudiologyParametersData") as IAudiologyParametersData;
		}
		#endregion



		public static List<string> GetPerformanceParameters( AudiologyInstrumentConfig config, string fwConfig)
		{
			return _params.GetPerformanceParameterSet(
							config.ProductFamilyID,
							config.StyleID,
							config.Matrix.Output,
							config.Matrix.Gain,
							config.Matrix.Slope,
							config.DesignGroupID,
							config.CircuitFeaturePackageID,
							fwConfig);
		}

		public static List<string> GetCreationParameters( AudiologyInstrumentConfig config, string fwConfig)
		{
			return _params.GetCreationParameters(
							config.ProductFamilyID,
							config.StyleID,
							config.Matrix.Output,
							config.Matrix.Gain,
							config.Matrix.Slope,
							config.DesignGroupID,
							config.CircuitFeaturePackageID,
							fwConfig);
		}
	}
}
