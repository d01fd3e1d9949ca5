/*
 * Finds catalog items for a hearing-instrument configuration, and fetches the instrument
 * attributes of a given catalog item, each returned in a DataSet whose first table is renamed.
 * GetCatalogItem first formats the lifecycle subquery with the date and order type. It embeds that
 * subquery in the FROM clause and then appends one of two WHERE templates, chosen by whether a
 * slope was given. Both methods take a connection from the base class, fill the DataSet through
 * its data adapter and release the connection in a finally block. FormatDateTime is the only
 * dialect-specific step and can be overridden.
 */
namespace Zenrovio.Dormerex.Audiology.Data.Sql
{
    using System;
    using System.Data;
    using System.Globalization;
    using System.Reflection;
    using System.Text;

    using Zenrovio.Framework.Data.Sql;

    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public abstract class SqlAudiologyCatalogItemData : SqlGenericDataBase, IAudiologyCatalogItemData
    {
        /************************************
         * This query gets the lifecycles that
         * apply to an order type at a date.
         * ***********************************/
        private const string LCBOT = @"SELECT CLC.ID AS LIFECYCLEID
											FROM (
												SELECT LC.ID, Q.LIFECYCLECATEGORY
												FROM LIFECYCLE AS LC
												LEFT JOIN
													(
														SELECT LIFECYCLESTART.LIFECYCLE
															, MAX(LIFECYCLESTART.LIFECYCLECATEGORY) AS LIFECYCLECATEGORY
														FROM LIFECYCLESTART
														WHERE LIFECYCLESTART.STARTDATE<='{0}'
														GROUP BY LIFECYCLESTART.LIFECYCLE
													) AS Q ON LC.ID = Q.LIFECYCLE
											) AS CLC
											LEFT JOIN LIFECYCLECATEGORYORDERTYPEMAP ON CLC.LIFECYCLECATEGORY = LIFECYCLECATEGORYORDERTYPEMAP.LIFECYCLECATEGORY
											WHERE LIFECYCLECATEGORYORDERTYPEMAP.ORDERTYPE={1} OR (LIFECYCLECATEGORYORDERTYPEMAP.ORDERTYPE Is Null AND (CLC.LIFECYCLECATEGORY Is Null))";

        /// <summary>
        /// The {0} slot takes the fully formatted lifecycle subquery, so only catalog items on a
        /// lifecycle valid for the date and order type are returned.
        /// </summary>
        private const string CATALOG_ITEM_SELECT_FROM = @"SELECT CATALOGITEM.ID AS CatalogItemID FROM ({0}) AS LCBOT INNER JOIN (HEARINGINSTRUMENT INNER JOIN CATALOGITEM ON HEARINGINSTRUMENT.ID = CATALOGITEM.HEARINGINSTRUMENT) ON LCBOT.LIFECYCLEID = CATALOGITEM.LIFECYCLE ";
        private const string CATALOG_ITEM_WHERE = @"WHERE (((CATALOGITEM.PRODUCTLINE)={0}) AND ((HEARINGINSTRUMENT.PRODUCTFAMILY)={1}) AND ((HEARINGINSTRUMENT.STYLE)={2}) AND ((HEARINGINSTRUMENT.PEAKOUTPUT)={3}) AND ((HEARINGINSTRUMENT.GAIN)={4}) AND ((HEARINGINSTRUMENT.SLOPE)='{5}'))";
        /// <summary>
        /// Used for a blank slope. It matches both a NULL and an empty SLOPE column, since either
        /// can mean no slope.
        /// </summary>
        private const string CATALOG_ITEM_WHERE_NO_SLOPE = @"WHERE (((CATALOGITEM.PRODUCTLINE)={0}) AND ((HEARINGINSTRUMENT.PRODUCTFAMILY)={1}) AND ((HEARINGINSTRUMENT.STYLE)={2}) AND ((HEARINGINSTRUMENT.PEAKOUTPUT)={3}) AND ((HEARINGINSTRUMENT.GAIN)={4}) AND (HEARINGINSTRUMENT.SLOPE is null OR HEARINGINSTRUMENT.SLOPE ='')) ";

        /****************************************************
         * GetCatalogItemData
         * This gets the hearing instrument data of a catalog item.
         * ***************************************************/
        private const string CATALOGITEMDATA = @"SELECT CATALOGITEM.ID, HEARINGINSTRUMENT.PRODUCTFAMILY, HEARINGINSTRUMENT.STYLE, HEARINGINSTRUMENT.PEAKOUTPUT, HEARINGINSTRUMENT.GAIN, HEARINGINSTRUMENT.SLOPE FROM HEARINGINSTRUMENT INNER JOIN CATALOGITEM ON HEARINGINSTRUMENT.ID = CATALOGITEM.HEARINGINSTRUMENT WHERE (((CATALOGITEM.ID)={0}))";

        /// <summary>
        /// Returns a DataSet whose "CatalogItem" table lists matching catalog item IDs. The table
        /// may have no rows.
        /// </summary>
        public DataSet GetCatalogItem(int ProductLineIncludeID, int ProductFamilyID, int StyleID, int PeakOutput, int Gain, string Slope, DateTime createdDate, int WorkOrderType)
        {
            DataSet catalogItem = new DataSet();
            catalogItem.Locale = CultureInfo.InvariantCulture;

            StringBuilder catItemSelect = new StringBuilder();
            // The date goes through the overridable FormatDateTime, so the literal placed inside
            // '{0}' follows the derived class's SQL dialect.
            string lcbot = string.Format(CultureInfo.InvariantCulture, SqlAudiologyCatalogItemData.LCBOT, FormatDateTime(createdDate), WorkOrderType);

            catItemSelect.AppendFormat(SqlAudiologyCatalogItemData.CATALOG_ITEM_SELECT_FROM, lcbot);

            if ((Slope == null) || (Slope == string.Empty) || (Slope.Trim().Length == 0))
            {
                catItemSelect.AppendFormat(CultureInfo.InvariantCulture, SqlAudiologyCatalogItemData.CATALOG_ITEM_WHERE_NO_SLOPE, ProductLineIncludeID, ProductFamilyID, StyleID, PeakOutput, Gain, FormatDateTime(createdDate));
            }
            else
            {
                // Single quotes in the slope are doubled so the value stays within the '{5}'
                // literal of the WHERE template.
                catItemSelect.AppendFormat(CultureInfo.InvariantCulture, SqlAudiologyCatalogItemData.CATALOG_ITEM_WHERE, ProductLineIncludeID, ProductFamilyID, StyleID, PeakOutput, Gain, Slope.Replace("'", "''"), FormatDateTime(createdDate));
            }

            IDbConnection connection = this.EstablishConnection();
            try
            {
                IDbCommand cmdCatalogItem = this.CreateCommand(catItemSelect.ToString(), connection);
                this.GetDataAdapter(cmdCatalogItem).Fill(catalogItem);
                // Fill puts the result set in the first table, and the rename lets callers look it
                // up by name.
                catalogItem.Tables[0].TableName = "CatalogItem";
            }
            finally
            {
                // The connection is handed back even when filling throws.
                this.ReleaseConnection(connection);
            }

            return catalogItem;
        }

        /// <summary>
        /// Returns the catalog item's ID together with its hearing instrument's product family,
        /// style, peak output, gain and slope, in a table named "CatalogItemData".
        /// </summary>
        public DataSet GetCatalogItemData(int CatalogItemID)
        {
            DataSet catalogItemData = new DataSet();
            catalogItemData.Locale = CultureInfo.InvariantCulture;
            string cataItemDataSQL = string.Format(CultureInfo.InvariantCulture, SqlAudiologyCatalogItemData.CATALOGITEMDATA, CatalogItemID);
            IDbConnection connection = this.EstablishConnection();
            try
            {
                IDbCommand cmdCatalogItemData = this.CreateCommand(cataItemDataSQL, connection);
                this.GetDataAdapter(cmdCatalogItemData).Fill(catalogItemData);
                catalogItemData.Tables[0].TableName = "CatalogItemData";
            }
            finally
            {
                this.ReleaseConnection(connection);
            }
            return catalogItemData;
        }

        /// <summary>
        /// Formats the DateTime, based on the SQL dialect.
        /// </summary>
        /// <param name="dateTime">An unformatted DateTime instance.</param>
        /// <returns>A representation of the date and time.</returns>
        protected virtual string FormatDateTime(DateTime dateTime)
        {
            // The default uses the invariant round-trip "O" pattern, which gives ISO 8601 with
            // fractional seconds.
            return dateTime.ToString("O", CultureInfo.InvariantCulture);
        }
    }
}
