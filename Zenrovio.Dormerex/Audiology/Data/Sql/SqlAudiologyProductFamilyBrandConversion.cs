/*
 * Looks up replacement product data for hearing instruments that share a catalog edition with a
 * given product-line include. GetRemappedProductFamilyBrandInfo formats integer IDs into one fixed
 * query. It then opens a connection through the base class, fills a fresh invariant-culture
 * DataSet through CreateCommand and GetDataAdapter, and releases the connection in a finally
 * block. It returns the first table.
 */
using System.Reflection;
using System.Reflection.Emit;
using System.Globalization;
using System.Data;

using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Framework.Data.Sql;

namespace Zenrovio.Dormerex.Audiology.Data.Sql
{
    [ObfuscationAttribute(Exclude = true, ApplyToMembers = false)]
    public abstract class SqlAudiologyProductFamilyBrandConversion : SqlGenericDataBase, IAudiologyProductFamilyBrandConversion
	{
		#region Fields
        /// <summary>
        /// The self-join on CATALOGEDITION turns the filter on one include ID into every include
        /// row of that catalog edition, the given one included. The chain then runs through catalog
        /// items, hearing instruments, designs, audiology instruments and engineering maps. The
        /// placeholders {0} to {5} are filled by position.
        /// </summary>
        private const string ProductFamilyBrandConversionQuery = "SELECT PRODUCTLINEINCLUDE_NEW.ID AS PRODUCTLINE\r\n\t\t\t\t   , DESIGN.DESIGNGROUP AS DESIGNGROUP\r\n\t\t\t\t   , AUDIOLOGYENGINEERINGMAP.ENGINEERINGINSTRUMENT AS ENGINEERINGINSTRUMENTID\r\n\t\t\t\t   , AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE AS CFP\r\n\t\t\tFROM PRODUCTLINEINCLUDE AS PRODUCTLINEINCLUDE_OLD\r\n\t\t\t\t INNER JOIN PRODUCTLINEINCLUDE AS PRODUCTLINEINCLUDE_NEW ON PRODUCTLINEINCLUDE_OLD.CATALOGEDITION = PRODUCTLINEINCLUDE_NEW.CATALOGEDITION \r\n\t\t\t\t INNER JOIN CATALOGITEM ON PRODUCTLINEINCLUDE_NEW.ID = CATALOGITEM.PRODUCTLINE\r\n\t\t\t\t INNER JOIN HEARINGINSTRUMENT ON CATALOGITEM.HEARINGINSTRUMENT = HEARINGINSTRUMENT.ID\r\n\t\t\t\t INNER JOIN DESIGN ON HEARINGINSTRUMENT.ID = DESIGN.HEARINGINSTRUMENT\r\n\t\t\t\t INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID = AUDIOLOGYINSTRUMENT.DESIGN\r\n\t\t\t\t INNER JOIN AUDIOLOGYENGINEERINGMAP ON AUDIOLOGYINSTRUMENT.ID = AUDIOLOGYENGINEERINGMAP.AUDIOLOGYINSTRUMENT \r\n\t\t\tWHERE PRODUCTLINEINCLUDE_OLD.ID = {0}\r\n\t\t\t\t  AND HEARINGINSTRUMENT.PRODUCTFAMILY = {1}\r\n\t\t\t\t  AND HEARINGINSTRUMENT.STYLE = {2}\r\n\t\t\t\t  AND HEARINGINSTRUMENT.PEAKOUTPUT = {3}\r\n\t\t\t\t  AND HEARINGINSTRUMENT.GAIN = {4}\r\n\t\t\t\t  AND AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE = {5}";
		#endregion


		#region IAudiologyProductFamilyBrandConversion Members

		public DataTable GetRemappedProductFamilyBrandInfo(int FromProductFamilyID, int ToProductFamilyID, int StyleID, int PeakOutput, int Gain, int CircuitFeaturePackage, int newCircuitFeaturePackage, int FromProductLineInclude)
		{
			DataSet set = new DataSet();
            set.Locale = CultureInfo.InvariantCulture;

            // The six placeholders take, in order, FromProductLineInclude, ToProductFamilyID,
            // StyleID, PeakOutput, Gain and newCircuitFeaturePackage. InvariantCulture keeps the
            // integers in plain digits whatever the current culture is.
            string query = string.Format(CultureInfo.InvariantCulture, ProductFamilyBrandConversionQuery, FromProductLineInclude, ToProductFamilyID, StyleID, PeakOutput, Gain, newCircuitFeaturePackage);
		
			IDbConnection connection = EstablishConnection();
			
			try
			{
				IDbCommand command = CreateCommand(query, connection);
				
				GetDataAdapter(command).Fill(set);
			}
			finally
			{
				// This runs even when command creation or Fill throws, so the connection from
				// EstablishConnection is handed back on every path.
				ReleaseConnection(connection);
			}

			// Only one query fills this DataSet, so its single result table sits at index 0.
			return set.Tables[0];
		}

		#endregion
    }
}
