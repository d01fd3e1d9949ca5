/*
 * Loads the adjustment offsets for one environment, product family and style into a DataSet table
 * named "MemoryEnvironments". The three integer IDs are concatenated straight into the query text.
 * The rows come back sorted by environment and then by SORTORDER. The connection comes from the
 * base class and is released in a finally block whether or not the fill succeeds.
 */
namespace Zenrovio.Dormerex.Audiology.Data.Sql
{
    using System.Data;
    using System.Globalization;
    using System.Reflection;

    using Zenrovio.Framework.Data.Sql;

    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public abstract class SqlAudiologyMemoryEnvironmentData : SqlGenericDataBase, IAudiologyMemoryEnvironmentData
    {
        public DataSet GetMemoryEnvironmentOffsets(int productFamilyID, int environmentID, int styleID)
        {
            DataSet envOff = new DataSet();
            envOff.Locale = CultureInfo.InvariantCulture;

            // Each row gives an adjustment name with its change type, position change, channel
            // index and target-match flag. The ORDER BY on environment then SORTORDER fixes the
            // sequence that callers read.
            string getSQL = "SELECT ADJUSTMENT.NAME, \r\n" +
							"\t\t\t\t\t\t\t\t ENVIRONMENTADJUSTMENTMAP.ENVIRONMENTCHANGETYPE, \r\n" +
							"\t\t\t\t\t\t\t\t ENVIRONMENTADJUSTMENTMAP.POSITIONCHANGE, \r\n" +
							"\t\t\t\t\t\t\t\t ENVIRONMENTADJUSTMENTMAP.CHANNELINDEX, \r\n" +
							"\t\t\t\t\t\t\t\t ENVIRONMENTADJUSTMENTMAP.ENVIRONMENT, \r\n" +
							"\t\t\t\t\t\t\t\t ENVIRONMENTADJUSTMENTMAP.PRODUCTFAMILY, \r\n" +
							"\t\t\t\t\t\t\t\t ENVIRONMENTADJUSTMENTMAP.SORTORDER, \r\n" +
							"\t\t\t\t\t\t\t\t ENVIRONMENTADJUSTMENTMAP.INCLUDEINTARGETMATCH, \r\n" +
							"\t\t\t\t\t\t\t\t ENVIRONMENTSTYLEGROUPITEM.STYLE \r\n" +
							"\t\t\t\t\t\t\t\t FROM ADJUSTMENT \r\n" +
							"\t\t\t\t\t\t\t\t INNER JOIN ENVIRONMENTSTYLEGROUPITEM ON ADJUSTMENT.ID = ENVIRONMENTADJUSTMENTMAP.ADJUSTMENT \r\n" +
							"\t\t\t\t\t\t\t\t INNER JOIN ENVIRONMENTADJUSTMENTMAP ON ENVIRONMENTSTYLEGROUPITEM.ENVIRONMENTSTYLEGROUP = ENVIRONMENTADJUSTMENTMAP.ENVIRONMENTSTYLEGROUP\r\n" +
						    "\t\t\t\t\t\t\t\t WHERE ENVIRONMENTADJUSTMENTMAP.ENVIRONMENT=" + environmentID +
						    "  AND ENVIRONMENTADJUSTMENTMAP.PRODUCTFAMILY=" + productFamilyID +
						    " AND ENVIRONMENTSTYLEGROUPITEM.STYLE="+ styleID +
						    " ORDER BY ENVIRONMENTADJUSTMENTMAP.ENVIRONMENT, ENVIRONMENTADJUSTMENTMAP.SORTORDER;";
            IDbConnection connection = this.EstablishConnection();
            try
            {
                IDbCommand cmdEnvOff = this.CreateCommand(getSQL, connection);
                this.GetDataAdapter(cmdEnvOff).Fill(envOff);
                // The first filled table is renamed so callers can find it by name.
                envOff.Tables[0].TableName = "MemoryEnvironments";
            }
            finally
            {
                this.ReleaseConnection(connection);
            }
            return envOff;
        }
    }
}
