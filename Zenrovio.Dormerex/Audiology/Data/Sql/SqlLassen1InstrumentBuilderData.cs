/*
 * Provides instrument-builder lookups: the circuit features of a package, the hearing-instrument
 * row for a full configuration, and a check that returns an error text for a configuration. The
 * queries are built by formatting IDs into SQL strings and run through the base CreateDataReader
 * with CommandBehavior.CloseConnection, so closing a reader also closes its connection. The two
 * reader-returning methods leave closing to the caller. GetInstrumentConfigError closes its own
 * readers in a finally block.
 */
using System.Reflection;
using System.Reflection.Emit;
using System.Data;
using System.Globalization;

using Zenrovio.Dormerex.Audiology.Definition;

using Zenrovio.Framework.Data.Sql;


namespace Zenrovio.Dormerex.Audiology.Data.Sql
{
    [ObfuscationAttribute(Exclude = true, ApplyToMembers = false)]
    public abstract class SqlLassen1InstrumentBuilderData : SqlGenericDataBase, ILassenInstrumentBuilderData
	{
		#region Fields
		private const   string  SELECTION_DATA_INTERFACE    = "IAudiologyProductSelectionData";
		private const   string  SIDE_MESSAGE_LEFT_RIGHT     = "Side must be either left or right";
		private const   string  SIDE_MESSAGE_BINURIAL       = "Side must be either left, right, or binaural";
		private const   string  CIRCUIT_SELECTION_MESSAGE   = "CircuitGroup must be selected first.";

        /// <summary>
        /// Matches design group {0}, family {1}, style {2}, peak output {3}, gain {4}, slope {5}
        /// and package {6}. Slope is compared as a double-quoted text literal, while the other
        /// values are compared as bare numbers.
        /// </summary>
        private const string HEARING_INSTRUMENT = "SELECT AUDIOLOGYINSTRUMENT.DESIGN, HEARINGINSTRUMENT.PRODUCTFAMILY, HEARINGINSTRUMENT.STYLE, HEARINGINSTRUMENT.PEAKOUTPUT, HEARINGINSTRUMENT.GAIN, HEARINGINSTRUMENT.SLOPE, AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE FROM HEARINGINSTRUMENT INNER JOIN (DESIGN INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID = AUDIOLOGYINSTRUMENT.DESIGN) ON HEARINGINSTRUMENT.ID = DESIGN.HEARINGINSTRUMENT WHERE (((DESIGN.DESIGNGROUP)={0}) AND ((HEARINGINSTRUMENT.PRODUCTFAMILY)={1}) AND ((HEARINGINSTRUMENT.STYLE)={2}) AND ((HEARINGINSTRUMENT.PEAKOUTPUT)={3}) AND ((HEARINGINSTRUMENT.GAIN)={4}) AND ((HEARINGINSTRUMENT.SLOPE)=\"{5}\") AND ((AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE)={6}))";
        
		/// <summary>
		/// Lists the design group of every design whose audiology instrument uses package {0}. It
		/// returns one row per design, so a group can repeat.
		/// </summary>
		private const   string  CIRCUIT_FEATURE_BY_PRODUCT  = "SELECT AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE, DESIGN.DESIGNGROUP FROM DESIGN INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID = AUDIOLOGYINSTRUMENT.DESIGN WHERE (((AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE)={0}))";
        /// <summary>
        /// Returns the feature IDs contained in package {0} through the package-item link table.
        /// The property is virtual so a subclass can supply another query.
        /// </summary>
        protected virtual string CircuitFeaturesByProductIdQuery { get { return "SELECT CIRCUITFEATURE.ID\r\n\t\t\t\t\t\tFROM CIRCUITFEATURE\r\n\t\t\t\t\t\tINNER JOIN CIRCUITFEATUREPACKAGEITEM ON CIRCUITFEATURE.ID = CIRCUITFEATUREPACKAGEITEM.CIRCUITFEATURE\r\n\t\t\t\t\t\tINNER JOIN CIRCUITFEATUREPACKAGE ON CIRCUITFEATUREPACKAGE.ID = CIRCUITFEATUREPACKAGEITEM.CIRCUITFEATUREPACKAGE\r\n\t\t\t\t\t\tWHERE CIRCUITFEATUREPACKAGE.ID={0}"; }
        }
		#endregion


		#region ILassenInstrumentBuilderData Members

		public IDataReader GetCircuitFeaturesByPackage(int circuitFeatureID)
		{
			string query = string.Format(CultureInfo.InvariantCulture, CircuitFeaturesByProductIdQuery, circuitFeatureID);

			// The connection stays open until the caller closes the returned reader.
			return CreateDataReader(query, CommandBehavior.CloseConnection);
		}


        public IDataReader GetHearingInstrumentConfig(Zenrovio.Dormerex.Audiology.Definition.AudiologyInstrumentConfig audiologyInstrumentConfig)
		{
			// The seven values fill {0} to {6} in order, with output, gain and slope taken from
			// Matrix.
			string query = string.Format(CultureInfo.InvariantCulture, HEARING_INSTRUMENT, audiologyInstrumentConfig.DesignGroupID, audiologyInstrumentConfig.ProductFamilyID, audiologyInstrumentConfig.StyleID, audiologyInstrumentConfig.Matrix.Output, audiologyInstrumentConfig.Matrix.Gain, audiologyInstrumentConfig.Matrix.Slope, audiologyInstrumentConfig.CircuitFeaturePackageID);

			return CreateDataReader(query, CommandBehavior.CloseConnection);
		}


		/// <summary>
		/// Returns an empty string when the design group exists and the package has a design in
		/// that group. Otherwise it returns a message naming the failing ID. The group check runs
		/// first, so a missing group masks any package error. For example, group 5 with package 12,
		/// whose designs are in groups 3 and 5, passes on the second row.
		/// </summary>
		public string GetInstrumentConfigError(Zenrovio.Dormerex.Audiology.Definition.AudiologyInstrumentConfig audiologyInstrumentConfig)
		{
			string errorMessage     = string.Empty;
            string queryDesignGroup = string.Format(CultureInfo.InvariantCulture, "SELECT DESIGN.DESIGNGROUP FROM DESIGN WHERE (((DESIGN.DESIGNGROUP)={0}))", audiologyInstrumentConfig.DesignGroupID);
            string queryCF          = string.Format(CultureInfo.InvariantCulture, CIRCUIT_FEATURE_BY_PRODUCT, audiologyInstrumentConfig.CircuitFeaturePackageID);

			IDataReader reader      = null;
			IDataReader reader2     = null;

			try
			{
				reader = CreateDataReader(queryDesignGroup, CommandBehavior.CloseConnection);

				// Only whether a row exists matters here; no value from the row is read.
				if(!reader.Read())
				{
					return "The DesignGroupID was not found: " + audiologyInstrumentConfig.DesignGroupID;
				}

				reader2 = CreateDataReader(queryCF, CommandBehavior.CloseConnection);

				// The package counts only where one of its designs is in the selected design group.
				bool inDesignGroup = false;
				// Column 1 is DESIGNGROUP by the query's select order. The loop stops at the first
				// row equal to the requested group, and it also stops when the rows run out.
				while(!inDesignGroup && reader2.Read())
					inDesignGroup = System.Convert.ToInt32(reader2[1], CultureInfo.InvariantCulture) == audiologyInstrumentConfig.DesignGroupID;

				if(!inDesignGroup)
				{
					return "The CircuitFeatureID was not part of this design group: " + audiologyInstrumentConfig.CircuitFeaturePackageID;
				}

				return string.Empty;
			}
			finally
			{
				// The early returns also pass through here. Closing each open reader frees its
				// connection, while readers that were never created or are already closed are
				// skipped.
				if (!(reader == null || reader.IsClosed))
				{
					reader.Close();
				}

				if (!(reader2 == null || reader2.IsClosed))
				{
					reader2.Close();
				}
			}
		}

		#endregion
	}
}
