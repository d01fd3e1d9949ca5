/*
 * Reads hearing-instrument product-selection data for one catalog edition by building SQL text
 * with string.Format, filling in-memory DataSets or returning readers. Most public methods follow
 * one path: build clause fragments (the lifecycle join from LCBOT and LCINNERJOIN, the
 * first-read-rule exclusion, the soundlens and style filters), put them and the catalog ID into a
 * query template, get a connection from the base class, fill a DataSet, and hand the connection
 * back in a finally block. The lifecycle cutoff date comes from an app setting through
 * GetLifeCycleUseDateFromAppSettings and is turned into text by the overridable FormatDateTime.
 * The config lookups near the end read through CreateDataReader instead, and close the reader
 * before they return.
 */
namespace Zenrovio.Dormerex.Audiology.Data.Sql
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Text;
    using Zenrovio.Dormerex.Audiology.Definition;

    /// <summary>
    /// Concrete class for interfacing with an underlying data store.
    /// </summary>
    [System.Reflection.Obfuscation(ApplyToMembers = false, Exclude = true)]
    public abstract class SqlProductSelectionData : Framework.Data.Sql.SqlGenericDataBase, IProductSelectionData
    {
        /// <summary>
        /// Subquery that yields the LIFECYCLEID values allowed for an order type at a cutoff date:
        /// {0} is the quoted cutoff from FormatDateTime and {1} is the order type. For each
        /// lifecycle it takes the highest category PRIORITY among start rows that have begun by the
        /// cutoff, plus category 1 rows at any date, where a category 1 row starting after the
        /// cutoff counts as 5. For example, a started priority-3 row and a future category 1 row
        /// give max(3, 5) = 5. It then keeps the lifecycle if the category with that priority maps
        /// to order type {1}, or if the lifecycle has no qualifying start rows at all.
        /// </summary>
        private const string LCBOT = @"SELECT LIFECYCLE.ID AS LIFECYCLEID
										FROM LIFECYCLE
										LEFT JOIN 
											(
												SELECT LIFECYCLESTART.LIFECYCLE, Max(CASE WHEN [LIFECYCLECATEGORY].[ID]=1 And [LIFECYCLESTART].[STARTDATE]>'{0}' THEN 5 ELSE [LIFECYCLECATEGORY].[PRIORITY] END) AS PRIORITY
												FROM LIFECYCLECATEGORY
												INNER JOIN LIFECYCLESTART ON LIFECYCLECATEGORY.ID = LIFECYCLESTART.LIFECYCLECATEGORY 
												WHERE LIFECYCLESTART.STARTDATE<='{0}' OR LIFECYCLESTART.LIFECYCLECATEGORY=1 
												GROUP BY LIFECYCLESTART.LIFECYCLE
											) AS LCS ON LCS.LIFECYCLE = LIFECYCLE.ID
										LEFT JOIN LIFECYCLECATEGORY ON LCS.PRIORITY = LIFECYCLECATEGORY.PRIORITY
										LEFT JOIN LIFECYCLECATEGORYORDERTYPEMAP ON LIFECYCLECATEGORY.ID = LIFECYCLECATEGORYORDERTYPEMAP.LIFECYCLECATEGORY
										WHERE LIFECYCLECATEGORYORDERTYPEMAP.ORDERTYPE={1} OR LCS.PRIORITY Is Null";

        /// <summary>
        /// Join fragment that uses the formatted LCBOT text twice, so both the product line's and
        /// the catalog item's LIFECYCLE must be in the allowed set. Because these are inner joins,
        /// a row whose lifecycle is not returned, or is NULL, is dropped. It is formatted with an
        /// already-formatted LCBOT string, so only one level of placeholders remains.
        /// </summary>
        private const string LCINNERJOIN = @"INNER JOIN ({0}) AS LCBOT_1 ON PRODUCTLINEINCLUDE.LIFECYCLE = LCBOT_1.LIFECYCLEID
										INNER JOIN ({0}) AS LCBOT_2 ON CATALOGITEM.LIFECYCLE = LCBOT_2.LIFECYCLEID ";

        /// <summary>
        /// Default query for GetProductGroupsAndItems, which always fills {0} with the lifecycle
        /// join, {1} with the catalog ID, {2} with the soundlens clause, {3} with the
        /// first-read-rule clause and {4} with the style exclusion clause. An override must keep
        /// those placeholder meanings and the column aliases, because
        /// EnsureAllProductGroupItemsHaveHeadersOrNoHeaders reads PFSPRODUCTSELECTIONGROUPID and
        /// HeaderStringKey by name.
        /// </summary>
        protected virtual string GetProductGroupsAndItemsQuery
        {
            get
            {
                // The lifecycle join {0} comes after CATALOGITEM and PRODUCTLINEINCLUDE are
                // joined, because it refers to both. The inner join to
                // AUDIOLOGYINSTRUMENTCATALOGMAP, together with its CATALOGEDITION condition,
                // limits rows to instruments mapped into this catalog edition. The two SORTORDER
                // columns are left unaliased and are used only for ordering. DISTINCT collapses
                // the duplicates produced when one item reaches many catalog items.
                return @"SELECT DISTINCT PFSPRODUCTSELECTIONGROUPMAP.SORTORDER
							, PFSPRODUCTSELECTIONGROUPITEMS.SORTORDER
							, PFSPRODUCTSELECTIONGROUP.ID AS PFSPRODUCTSELECTIONGROUPID
							, PFSPRODUCTSELECTIONGROUP.FONTNAME AS FONTNAME
							, PFSPRODUCTSELECTIONGROUP.FONTSIZE AS FONTSIZE
							, PFSPRODUCTSELECTIONGROUP.ICONKEY AS ICONKEY
							, PFSPRODUCTSELECTIONGROUP.STYLEGROUPFILTERKEY AS STYLEGROUPFILTERKEY
							, PFSPRODUCTSELECTIONGROUPITEM.ID AS PFSPRODUCTSELECTIONGROUPITEMID
							, PFSPRODUCTSELECTIONGROUP.TEXT AS GroupText
							, PFSPRODUCTSELECTIONGROUPITEM.TEXT AS ItemText
							, PFSPRODUCTSELECTIONGROUPHEADER.TEXT AS HeaderStringKey
						FROM PFSPRODUCTSELECTIONGROUPMAP 
						INNER JOIN PFSPRODUCTSELECTIONGROUP ON PFSPRODUCTSELECTIONGROUPMAP.PFSPRODUCTSELECTIONGROUP = PFSPRODUCTSELECTIONGROUP.ID 
						INNER JOIN PFSPRODUCTSELECTIONGROUPITEMS ON PFSPRODUCTSELECTIONGROUP.ID = PFSPRODUCTSELECTIONGROUPITEMS.PFSPRODUCTSELECTIONGROUP 
						INNER JOIN PFSPRODUCTSELECTIONGROUPITEM ON PFSPRODUCTSELECTIONGROUPITEMS.PFSPRODUCTSELECTIONGROUPITEM = PFSPRODUCTSELECTIONGROUPITEM.ID 
						INNER JOIN PFSPRODUCTSELECTIONGROUPITMMAP ON PFSPRODUCTSELECTIONGROUPITEM.ID = PFSPRODUCTSELECTIONGROUPITMMAP.PFSPRODUCTSELECTIONGROUPITEM 
						INNER JOIN MASTERPRODUCTLINE ON PFSPRODUCTSELECTIONGROUPITMMAP.MASTERPRODUCTLINE = MASTERPRODUCTLINE.ID 
						INNER JOIN PRODUCTLINEINCLUDE ON MASTERPRODUCTLINE.ID = PRODUCTLINEINCLUDE.MASTERPRODUCTLINE 
						INNER JOIN CATALOGITEM ON PRODUCTLINEINCLUDE.ID = CATALOGITEM.PRODUCTLINE 
						INNER JOIN HEARINGINSTRUMENT ON CATALOGITEM.HEARINGINSTRUMENT = HEARINGINSTRUMENT.ID 
						INNER JOIN DESIGN ON HEARINGINSTRUMENT.ID = DESIGN.HEARINGINSTRUMENT 
						LEFT JOIN CATALOGITEMAIGMAP ON CATALOGITEM.ID = CATALOGITEMAIGMAP.CATALOGITEM 
						{0} 
						INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID = AUDIOLOGYINSTRUMENT.DESIGN 
						LEFT JOIN PFSPRODUCTSELECTIONGROUPHEADER ON PFSPRODUCTSELECTIONGROUPITEM.PFSPRODUCTSELECTIONGROUPHEADER=PFSPRODUCTSELECTIONGROUPHEADER.ID 
						INNER JOIN AUDIOLOGYINSTRUMENTCATALOGMAP ON AUDIOLOGYINSTRUMENT.ID = AUDIOLOGYINSTRUMENTCATALOGMAP.AUDIOLOGYINSTRUMENT 
					    LEFT JOIN AUDIOLOGYINSTRUMENTFIRSTREADRULE ON (AUDIOLOGYINSTRUMENT.ID = AUDIOLOGYINSTRUMENTFIRSTREADRULE.AUDIOLOGYINSTRUMENT AND (AUDIOLOGYINSTRUMENTFIRSTREADRULE.CATALOGEDITION={1} OR AUDIOLOGYINSTRUMENTFIRSTREADRULE.CATALOGEDITION IS NULL))
						WHERE PFSPRODUCTSELECTIONGROUPMAP.CATALOGEDITION = {1}
							AND PRODUCTLINEINCLUDE.CATALOGEDITION = {1}
							AND AUDIOLOGYINSTRUMENTCATALOGMAP.CATALOGEDITION = {1}
							{2}
							{3}
							{4}
						ORDER BY PFSPRODUCTSELECTIONGROUPMAP.SORTORDER,PFSPRODUCTSELECTIONGROUPITEMS.SORTORDER";
            }
        }

        /// <summary>
        /// Variant chosen when the IncludeInternalMatricesInProductSelection setting is "true". It
        /// uses the same placeholders as GetProductGroupsAndItemsQuery but has no join to
        /// AUDIOLOGYINSTRUMENTCATALOGMAP, so instruments are not limited to those mapped into the
        /// catalog edition.
        /// </summary>
        protected virtual string GetProductGroupsAndItemsIncludeInternalInstrumentsQuery
        {
            get
            {
                // The temp table is dropped first so that a second call on the same connection
                // does not fail because PFSPSGM already exists. The two SORTORDER columns get
                // bracketed aliases so that both can exist as separate columns in the temp table,
                // and the final SELECT DISTINCT orders by those alias names.
                return @"DROP TABLE IF EXISTS PFSPSGM;
						CREATE TEMP TABLE PFSPSGM AS 
							SELECT PFSPRODUCTSELECTIONGROUPMAP.SORTORDER AS [PFSPRODUCTSELECTIONGROUPMAP.SORTORDER]
								, PFSPRODUCTSELECTIONGROUPITEMS.SORTORDER AS [PFSPRODUCTSELECTIONGROUPITEMS.SORTORDER]
								, PFSPRODUCTSELECTIONGROUP.ID AS PFSPRODUCTSELECTIONGROUPID
								, PFSPRODUCTSELECTIONGROUP.FONTNAME AS FONTNAME
								, PFSPRODUCTSELECTIONGROUP.FONTSIZE AS FONTSIZE
								, PFSPRODUCTSELECTIONGROUP.ICONKEY AS ICONKEY
								, PFSPRODUCTSELECTIONGROUP.STYLEGROUPFILTERKEY AS STYLEGROUPFILTERKEY
								, PFSPRODUCTSELECTIONGROUPITEM.ID AS PFSPRODUCTSELECTIONGROUPITEMID
								, PFSPRODUCTSELECTIONGROUP.TEXT AS GroupText
								, PFSPRODUCTSELECTIONGROUPITEM.TEXT AS ItemText
								, PFSPRODUCTSELECTIONGROUPHEADER.TEXT AS HeaderStringKey
							FROM PFSPRODUCTSELECTIONGROUPMAP 
								INNER JOIN PFSPRODUCTSELECTIONGROUP ON PFSPRODUCTSELECTIONGROUPMAP.PFSPRODUCTSELECTIONGROUP = PFSPRODUCTSELECTIONGROUP.ID 
								INNER JOIN PFSPRODUCTSELECTIONGROUPITEMS ON PFSPRODUCTSELECTIONGROUP.ID = PFSPRODUCTSELECTIONGROUPITEMS.PFSPRODUCTSELECTIONGROUP 
								INNER JOIN PFSPRODUCTSELECTIONGROUPITEM ON PFSPRODUCTSELECTIONGROUPITEMS.PFSPRODUCTSELECTIONGROUPITEM = PFSPRODUCTSELECTIONGROUPITEM.ID 
								INNER JOIN PFSPRODUCTSELECTIONGROUPITMMAP ON PFSPRODUCTSELECTIONGROUPITEM.ID = PFSPRODUCTSELECTIONGROUPITMMAP.PFSPRODUCTSELECTIONGROUPITEM 
								INNER JOIN MASTERPRODUCTLINE ON PFSPRODUCTSELECTIONGROUPITMMAP.MASTERPRODUCTLINE = MASTERPRODUCTLINE.ID 
								INNER JOIN PRODUCTLINEINCLUDE ON MASTERPRODUCTLINE.ID = PRODUCTLINEINCLUDE.MASTERPRODUCTLINE 
								INNER JOIN CATALOGITEM ON PRODUCTLINEINCLUDE.ID = CATALOGITEM.PRODUCTLINE 
								INNER JOIN HEARINGINSTRUMENT ON CATALOGITEM.HEARINGINSTRUMENT = HEARINGINSTRUMENT.ID 
								INNER JOIN DESIGN ON HEARINGINSTRUMENT.ID = DESIGN.HEARINGINSTRUMENT 
								INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID = AUDIOLOGYINSTRUMENT.DESIGN 
								{0}
								LEFT JOIN CATALOGITEMAIGMAP ON CATALOGITEM.ID = CATALOGITEMAIGMAP.CATALOGITEM
								LEFT JOIN PFSPRODUCTSELECTIONGROUPHEADER ON PFSPRODUCTSELECTIONGROUPITEM.PFSPRODUCTSELECTIONGROUPHEADER=PFSPRODUCTSELECTIONGROUPHEADER.ID
								LEFT JOIN AUDIOLOGYINSTRUMENTFIRSTREADRULE ON (AUDIOLOGYINSTRUMENT.ID = AUDIOLOGYINSTRUMENTFIRSTREADRULE.AUDIOLOGYINSTRUMENT AND (AUDIOLOGYINSTRUMENTFIRSTREADRULE.CATALOGEDITION={1} OR AUDIOLOGYINSTRUMENTFIRSTREADRULE.CATALOGEDITION IS NULL))
							WHERE PFSPRODUCTSELECTIONGROUPMAP.CATALOGEDITION = {1}
								AND PRODUCTLINEINCLUDE.CATALOGEDITION = {1}
								{2}
								{3}
								{4};
							SELECT DISTINCT * from PFSPSGM ORDER BY [PFSPRODUCTSELECTIONGROUPMAP.SORTORDER],[PFSPRODUCTSELECTIONGROUPITEMS.SORTORDER]";
            }
        }

        /// <summary>
        /// Returns a data reader for all the Product Groups and Items for a catalog
        /// </summary>
        public IDataReader GetProductGroupsAndItems(int catalogID, int[] audInstGroupIDs)
        {
            // The list always contains group 1, so the IN (...) in the first-read-rule clause is
            // never empty, even when audInstGroupIDs is null.
            var audInstGroupIDsForQuery = ConvertAudInstGroupIDsToCommaSeparatedList(audInstGroupIDs);
            // Order type 1 is passed to LCBOT as {1}, so only lifecycle categories mapped to that
            // order type admit instruments.
            const int orderTypeSell = 1;
            var lifeCycleUseDateFromAppSettings = GetLifeCycleUseDateFromAppSettings();
            // LCBOT is formatted first with the date and the order type; the result is then placed
            // into both slots of LCINNERJOIN.
            var selectLcBot = string.Format(CultureInfo.InvariantCulture, LCBOT, FormatDateTime(lifeCycleUseDateFromAppSettings), orderTypeSell);
            var lCInnerJoin = string.Format(CultureInfo.InvariantCulture, LCINNERJOIN, selectLcBot);
            string query;
            // A missing setting (null) or any value other than "true", compared
            // case-insensitively, selects the standard query, which filters by the catalog map.
            var includeInternal = SDKAppSettings.GetAppSettingFromAnywhere("IncludeInternalMatricesInProductSelection");
            if (includeInternal != null && includeInternal.ToLower(CultureInfo.InvariantCulture) == "true")
            {
                query = this.GetProductGroupsAndItemsIncludeInternalInstrumentsQuery;
            }
            else
            {
                query = this.GetProductGroupsAndItemsQuery;
            }
            // All five arguments are filled in one pass in the fixed order {0} to {4} that both
            // templates expect. Each argument string is inserted as it is, so braces inside the
            // already-formatted lifecycle text are not read as placeholders a second time.
            query = string.Format(
                CultureInfo.InvariantCulture,
                query,
                lCInnerJoin,
                catalogID,
                CommonWhereClauseForSoundlens(catalogID),
                CommonWhereClauseForFirstReadRule(catalogID, audInstGroupIDsForQuery),
                WhereClauseForExcludingStylesInXinoButton());
            DataSet ds = new DataSet { Locale = CultureInfo.InvariantCulture };
            System.Data.IDbConnection connection = this.EstablishConnection();

            // The connection from EstablishConnection is passed back to ReleaseConnection in
            // finally, so it is released even when CreateCommand or Fill throws.
            try
            {
                System.Data.IDbCommand command = this.CreateCommand(query, connection);
                System.Data.IDbDataAdapter adap = this.GetDataAdapter(command);
                adap.Fill(ds);
                // The first result table is renamed so that callers and the returned reader see it
                // as ProductGroupsAndItems.
                ds.Tables[0].TableName = "ProductGroupsAndItems";
            }
            finally
            {
                this.ReleaseConnection(connection);
            }

            // Header normalisation runs after the connection is released, because it works only on
            // the in-memory table and changes its rows in place.
            EnsureAllProductGroupItemsHaveHeadersOrNoHeaders(ds.Tables[0]);

            // The reader is created over the in-memory DataTable, so reading from it needs no open
            // database connection.
            return ds.CreateDataReader(ds.Tables[0]);
        }

        /// <summary>
        /// Makes each product-selection group show its headers on all items or on none. It first
        /// collects the distinct PFSPRODUCTSELECTIONGROUPID values in the order they first appear.
        /// For each group it counts the rows whose HeaderStringKey starts with the
        /// PC_PFSPRODUCTSELECTIONGROUPHEADER_ prefix and gathers the distinct non-empty header
        /// values. Headers survive only when every row in the group has the prefix and there are at
        /// least two distinct values; otherwise every header in the group is set to DBNull. An
        /// empty table does nothing.
        /// </summary>
        private void EnsureAllProductGroupItemsHaveHeadersOrNoHeaders(DataTable dt)
        {
            // List of used struct IDs
            var structIDsDictionary = new List<int>();
            foreach (DataRow row in dt.Rows)
            {
                // Convert.ToInt32 throws if this column is DBNull; the queries select it from an
                // inner-joined ID, so it is filled.
                var structID = Convert.ToInt32(row["PFSPRODUCTSELECTIONGROUPID"], CultureInfo.InvariantCulture);
                if (!structIDsDictionary.Contains(structID))
                {
                    structIDsDictionary.Add(structID);
                }
            }

            foreach (var structID in structIDsDictionary)
            {
                // DataTable.Select with a filter expression returns the rows of this group, in
                // table order; the ID is written with the invariant culture so the expression
                // parses the same way in any locale.
                DataRow[] rows = dt.Select("PFSPRODUCTSELECTIONGROUPID = " + structID.ToString(CultureInfo.InvariantCulture));

                var numberBlankHeaders = 0;

                // Distinct list of used non-empty headers
                var distinctHeadersInThisStruct = new List<string>();
                foreach (DataRow rData in rows)
                {
                    // A NULL header from the LEFT JOIN is DBNull, and its ToString() gives an
                    // empty string, so it neither starts with the prefix nor counts as a distinct
                    // header.
                    var headerValue = rData["HeaderStringKey"].ToString();
                    // The counter numberBlankHeaders is raised for every row whose header has the
                    // prefix, so it equals rows.Length only when no row lacks one.
                    if (headerValue.StartsWith("PC_PFSPRODUCTSELECTIONGROUPHEADER_"))
                    {
                        numberBlankHeaders++;
                    }

                    if (!string.IsNullOrEmpty(headerValue) && !distinctHeadersInThisStruct.Contains(headerValue))
                    {
                        distinctHeadersInThisStruct.Add(headerValue);
                    }
                }

                // Example: a group of three rows with headers X_1, X_1 and X_2, all prefixed,
                // gives a count of 3 equal to 3 and two distinct values, so the headers are kept.
                // If one of those rows had no header, the count would be 2 against 3 and all three
                // would be cleared. If all three were X_1, there would be one distinct value and
                // they would also be cleared.
                if (numberBlankHeaders != rows.Length || distinctHeadersInThisStruct.Count == 1)
                {
                    // Clear all the headers of this group
                    for (var index = 0; index < rows.Length; index++)
                    {
                        rows[index]["HeaderStringKey"] = DBNull.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the comma-separated group list that goes inside an SQL IN (...). It starts with 1
        /// and adds every other ID in array order, skipping any 1s. For example, {4, 1, 7} gives
        /// "1, 4, 7", and null or an empty array gives "1". Duplicate IDs other than 1 are kept, so
        /// {4, 4} gives "1, 4, 4", which the IN test does not mind.
        /// </summary>
        private string ConvertAudInstGroupIDsToCommaSeparatedList(int[] audInstGroupIDs)
        {
            const int defaultAudInstGroupID = 1;
            string audInstGroupIDsForQuery = defaultAudInstGroupID.ToString(CultureInfo.InvariantCulture); // always include the default one
            if (audInstGroupIDs != null)
            {
                for (int i = 0; i < audInstGroupIDs.Length; i++)
                {
                    // Skipping the default ID stops it from appearing twice, since it is already
                    // written at the front.
                    if (audInstGroupIDs[i] != defaultAudInstGroupID)
                    {
                        audInstGroupIDsForQuery += ", ";
                        audInstGroupIDsForQuery += audInstGroupIDs[i].ToString(CultureInfo.InvariantCulture);
                    }
                }
            }

            return audInstGroupIDsForQuery;
        }

        /// <summary>
        /// Returns a data reader for all the Product Groups and Items for a catalog
        /// </summary>
        public IDataReader GetProductGroupsAndItems_ShowAll(int catalogID)
        {
            // Unfiltered counterpart of GetProductGroupsAndItems: it has no lifecycle join, no
            // first-read-rule or soundlens clause and no catalog-map join. Only the catalog
            // edition on the group map and product line ({0}) and the style exclusion clause ({1})
            // limit the rows. The same header normalisation is applied to the result afterwards.
            string query = string.Format(
                CultureInfo.InvariantCulture,
                @"SELECT DISTINCT
									PFSPRODUCTSELECTIONGROUPMAP.SORTORDER,
									PFSPRODUCTSELECTIONGROUPITEMS.SORTORDER,
									PFSPRODUCTSELECTIONGROUP.ID						AS PFSPRODUCTSELECTIONGROUPID,
									PFSPRODUCTSELECTIONGROUP.FONTNAME,
									PFSPRODUCTSELECTIONGROUP.FONTSIZE,
									PFSPRODUCTSELECTIONGROUP.ICONKEY,
									PFSPRODUCTSELECTIONGROUP.STYLEGROUPFILTERKEY,
									PFSPRODUCTSELECTIONGROUPITEM.ID 			AS PFSPRODUCTSELECTIONGROUPITEMID,
									PFSPRODUCTSELECTIONGROUP.TEXT					AS GroupText,
									PFSPRODUCTSELECTIONGROUPITEM.TEXT				AS ItemText,
									PFSPRODUCTSELECTIONGROUPHEADER.TEXT				AS HeaderStringKey
								FROM PFSPRODUCTSELECTIONGROUPMAP 
									INNER JOIN PFSPRODUCTSELECTIONGROUP ON PFSPRODUCTSELECTIONGROUPMAP.PFSPRODUCTSELECTIONGROUP = PFSPRODUCTSELECTIONGROUP.ID 
									INNER JOIN PFSPRODUCTSELECTIONGROUPITEMS ON PFSPRODUCTSELECTIONGROUP.ID = PFSPRODUCTSELECTIONGROUPITEMS.PFSPRODUCTSELECTIONGROUP 
									INNER JOIN PFSPRODUCTSELECTIONGROUPITEM ON PFSPRODUCTSELECTIONGROUPITEMS.PFSPRODUCTSELECTIONGROUPITEM = PFSPRODUCTSELECTIONGROUPITEM.ID 
									INNER JOIN PFSPRODUCTSELECTIONGROUPITMMAP ON PFSPRODUCTSELECTIONGROUPITEM.ID = PFSPRODUCTSELECTIONGROUPITMMAP.PFSPRODUCTSELECTIONGROUPITEM 
									INNER JOIN MASTERPRODUCTLINE ON PFSPRODUCTSELECTIONGROUPITMMAP.MASTERPRODUCTLINE = MASTERPRODUCTLINE.ID 
									INNER JOIN PRODUCTLINEINCLUDE ON MASTERPRODUCTLINE.ID = PRODUCTLINEINCLUDE.MASTERPRODUCTLINE 
									INNER JOIN CATALOGITEM ON PRODUCTLINEINCLUDE.ID = CATALOGITEM.PRODUCTLINE 
									INNER JOIN HEARINGINSTRUMENT ON CATALOGITEM.HEARINGINSTRUMENT = HEARINGINSTRUMENT.ID 
									INNER JOIN DESIGN ON HEARINGINSTRUMENT.ID = DESIGN.HEARINGINSTRUMENT 
									INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID = AUDIOLOGYINSTRUMENT.DESIGN 
									LEFT JOIN PFSPRODUCTSELECTIONGROUPHEADER ON PFSPRODUCTSELECTIONGROUPITEM.PFSPRODUCTSELECTIONGROUPHEADER = PFSPRODUCTSELECTIONGROUPHEADER.ID
								WHERE PFSPRODUCTSELECTIONGROUPMAP.CATALOGEDITION={0}
									AND PRODUCTLINEINCLUDE.CATALOGEDITION={0}
									{1}
								ORDER BY PFSPRODUCTSELECTIONGROUPMAP.SORTORDER, PFSPRODUCTSELECTIONGROUPITEMS.SORTORDER",
                catalogID,
                this.WhereClauseForExcludingStylesInXinoButton());

            DataSet ds = new DataSet { Locale = CultureInfo.InvariantCulture };
            System.Data.IDbConnection connection = this.EstablishConnection();

            try
            {
                System.Data.IDbCommand command = this.CreateCommand(query, connection);
                System.Data.IDbDataAdapter adap = this.GetDataAdapter(command);
                adap.Fill(ds);

                ds.Tables[0].TableName = "ProductGroupsAndItems";
            }
            finally
            {
                this.ReleaseConnection(connection);
            }

            // Applied here as well, so both variants return headers under the same all-or-none
            // rule per group.
            EnsureAllProductGroupItemsHaveHeadersOrNoHeaders(ds.Tables[0]);

            return ds.CreateDataReader(ds.Tables[0]);
        }

        /// <summary>
        /// Returns a fragment that begins with " AND", so it can be appended straight after an
        /// existing WHERE condition.
        /// </summary>
        private string WhereClauseForExcludingStylesInXinoButton()
        {
            // BETWEEN includes both ends, so items 99, 100, 101, 102 and 103 are kept only when
            // the instrument's STYLE is 34, while rows for any other item pass unchanged.
            return @" AND (PFSPRODUCTSELECTIONGROUPITEM.ID NOT BETWEEN 99 and 103 OR (PFSPRODUCTSELECTIONGROUPITEM.ID BETWEEN 99 and 103 AND HEARINGINSTRUMENT.STYLE=34) ) ";
        }

        /// <summary>
        /// Returns a data table with the Styles and Features for a Catalog and ProductItem
        /// </summary>
        /// <param name="productItemID">The ID of the ProductItem</param>
        /// <param name="catalogID">The ID of the Catalog</param>
        /// <returns>A data table with the Styles and Features</returns>
        public DataTable GetAllInstrumentsPerProductItem(int catalogID, int productItemID, int[] audInstGroupIDs)
        {
            string query;
            var audInstGroupIDsForQuery = ConvertAudInstGroupIDsToCommaSeparatedList(audInstGroupIDs);
            // Placeholders: {0} lifecycle join, {1} catalog ID, {2} product item, {3} soundlens
            // clause, {4} first-read-rule clause, {5} style clause from
            // IncludedStylesInQueryForSpecialXinoButton. The LEFT JOIN to HEARINGINSTRUMENTSPECMAP
            // returns one row for each specification attribute, and a NULL RECEIVERTYPE when an
            // instrument has none. The ORDER BY sorts by style, feature package, output, gain and
            // slope.
            query = @"SELECT DISTINCT CATALOGITEM.PRODUCTLINE AS PRODUCTLINEINCLUDE
									, HEARINGINSTRUMENT.ID AS HEARINGINSTRUMENTID
									, HEARINGINSTRUMENT.PRODUCTFAMILY AS PRODUCTFAMILY
									, HEARINGINSTRUMENT.STYLE AS STYLE
									, AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE AS CIRCUITFEATUREPACKAGE
									, HEARINGINSTRUMENT.PEAKOUTPUT AS PEAKOUTPUT
									, HEARINGINSTRUMENT.GAIN AS GAIN
									, HEARINGINSTRUMENT.SLOPE AS SLOPE
									, CATALOGITEM.AUTOSELECTMATRIX AS AUTOSELECTMATRIX
									, HEARINGINSTRUMENTSPECMAP.SPECIFICATIONATTRIBUTE AS RECEIVERTYPE
								FROM PFSPRODUCTSELECTIONGROUPITMMAP 
								INNER JOIN MASTERPRODUCTLINE ON PFSPRODUCTSELECTIONGROUPITMMAP.MASTERPRODUCTLINE = MASTERPRODUCTLINE.ID 
								INNER JOIN PRODUCTLINEINCLUDE ON MASTERPRODUCTLINE.ID = PRODUCTLINEINCLUDE.MASTERPRODUCTLINE 
								INNER JOIN CATALOGITEM ON PRODUCTLINEINCLUDE.ID = CATALOGITEM.PRODUCTLINE 
								INNER JOIN HEARINGINSTRUMENT ON CATALOGITEM.HEARINGINSTRUMENT = HEARINGINSTRUMENT.ID 
								INNER JOIN DESIGN ON HEARINGINSTRUMENT.ID = DESIGN.HEARINGINSTRUMENT 
								INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID = AUDIOLOGYINSTRUMENT.DESIGN 
								INNER JOIN AUDIOLOGYINSTRUMENTCATALOGMAP ON AUDIOLOGYINSTRUMENT.ID = AUDIOLOGYINSTRUMENTCATALOGMAP.AUDIOLOGYINSTRUMENT 
								LEFT JOIN HEARINGINSTRUMENTSPECMAP ON HEARINGINSTRUMENT.ID = HEARINGINSTRUMENTSPECMAP.HEARINGINSTRUMENT
								{0}
								LEFT JOIN AUDIOLOGYINSTRUMENTFIRSTREADRULE ON (AUDIOLOGYINSTRUMENT.ID = AUDIOLOGYINSTRUMENTFIRSTREADRULE.AUDIOLOGYINSTRUMENT AND (AUDIOLOGYINSTRUMENTFIRSTREADRULE.CATALOGEDITION={1} OR AUDIOLOGYINSTRUMENTFIRSTREADRULE.CATALOGEDITION IS NULL))
								WHERE PRODUCTLINEINCLUDE.CATALOGEDITION={1}
									AND PFSPRODUCTSELECTIONGROUPITMMAP.PFSPRODUCTSELECTIONGROUPITEM={2}
									AND AUDIOLOGYINSTRUMENTCATALOGMAP.CATALOGEDITION={1}
									{3}
									{4}
									{5}
								ORDER BY HEARINGINSTRUMENT.STYLE, AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE, HEARINGINSTRUMENT.PEAKOUTPUT, HEARINGINSTRUMENT.GAIN, HEARINGINSTRUMENT.SLOPE";

            // Worked out before the query is formatted; for items 65 to 69 this may run its own
            // database query through DetermineIfCatalogHasRIC10InXinoButton.
            string includedStylesClauseForXino = this.IncludedStylesInQueryForSpecialXinoButton(catalogID, productItemID);

            var lifeCycleUseDateFromAppSettings = GetLifeCycleUseDateFromAppSettings();
            const int orderTypeSell = 1;
            var selectLcBot = string.Format(CultureInfo.InvariantCulture, LCBOT, FormatDateTime(lifeCycleUseDateFromAppSettings), orderTypeSell);
            var lCInnerJoin = string.Format(CultureInfo.InvariantCulture, LCINNERJOIN, selectLcBot);
            // The argument order must match the placeholder numbers in the template above; the
            // style clause may be empty, which leaves {5} blank.
            query = string.Format(
                CultureInfo.InvariantCulture,
                query,
                lCInnerJoin,
                catalogID,
                productItemID,
                CommonWhereClauseForSoundlens(catalogID),
                CommonWhereClauseForFirstReadRule(catalogID, audInstGroupIDsForQuery),
                includedStylesClauseForXino);
            var ds = new DataSet { Locale = CultureInfo.InvariantCulture };
            System.Data.IDbConnection connection = this.EstablishConnection();

            try
            {
                System.Data.IDbCommand command = this.CreateCommand(query, connection);
                System.Data.IDbDataAdapter adap = this.GetDataAdapter(command);
                adap.Fill(ds);
                ds.Tables[0].TableName = "StylesAndFeatures";
            }
            finally
            {
                this.ReleaseConnection(connection);
            }

            // Only the first table is returned; the DataSet is not returned with it.
            return ds.Tables[0];
        }

        /// <summary>
        /// Returns a data table with the Styles and Features for a Catalog 
        /// </summary>
        /// <param name="catalogID">The ID of the Catalog</param>
        /// <returns>A data table with the Styles and Features</returns>
        public DataTable GetAllInstruments(int catalogID)
        {
            string query;
            // Passing null gives the list "1", so only group 1 is treated as already read when the
            // first-read-rule exclusion is built.
            var audInstGroupIDsForQuery = ConvertAudInstGroupIDsToCommaSeparatedList(null);
            // Same shape as the per-item query but without the product-item condition and without
            // the soundlens clause. Placeholders are {0} lifecycle join, {1} catalog ID, {2}
            // first-read-rule clause and {3} style clause.
            query = @"SELECT DISTINCT CATALOGITEM.PRODUCTLINE AS PRODUCTLINEINCLUDE
									, HEARINGINSTRUMENT.ID AS HEARINGINSTRUMENTID
									, HEARINGINSTRUMENT.PRODUCTFAMILY AS PRODUCTFAMILY
									, HEARINGINSTRUMENT.STYLE AS STYLE
									, AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE AS CIRCUITFEATUREPACKAGE
									, HEARINGINSTRUMENT.PEAKOUTPUT AS PEAKOUTPUT
									, HEARINGINSTRUMENT.GAIN AS GAIN
									, HEARINGINSTRUMENT.SLOPE AS SLOPE
									, CATALOGITEM.AUTOSELECTMATRIX AS AUTOSELECTMATRIX
									, HEARINGINSTRUMENTSPECMAP.SPECIFICATIONATTRIBUTE AS RECEIVERTYPE
								FROM PFSPRODUCTSELECTIONGROUPITMMAP 
								INNER JOIN MASTERPRODUCTLINE ON PFSPRODUCTSELECTIONGROUPITMMAP.MASTERPRODUCTLINE = MASTERPRODUCTLINE.ID 
								INNER JOIN PRODUCTLINEINCLUDE ON MASTERPRODUCTLINE.ID = PRODUCTLINEINCLUDE.MASTERPRODUCTLINE 
								INNER JOIN CATALOGITEM ON PRODUCTLINEINCLUDE.ID = CATALOGITEM.PRODUCTLINE 
								INNER JOIN HEARINGINSTRUMENT ON CATALOGITEM.HEARINGINSTRUMENT = HEARINGINSTRUMENT.ID 
								INNER JOIN DESIGN ON HEARINGINSTRUMENT.ID = DESIGN.HEARINGINSTRUMENT 
								INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID = AUDIOLOGYINSTRUMENT.DESIGN 
								INNER JOIN AUDIOLOGYINSTRUMENTCATALOGMAP ON AUDIOLOGYINSTRUMENT.ID = AUDIOLOGYINSTRUMENTCATALOGMAP.AUDIOLOGYINSTRUMENT 
								LEFT JOIN HEARINGINSTRUMENTSPECMAP ON HEARINGINSTRUMENT.ID = HEARINGINSTRUMENTSPECMAP.HEARINGINSTRUMENT
								{0}
								LEFT JOIN AUDIOLOGYINSTRUMENTFIRSTREADRULE ON (AUDIOLOGYINSTRUMENT.ID = AUDIOLOGYINSTRUMENTFIRSTREADRULE.AUDIOLOGYINSTRUMENT AND (AUDIOLOGYINSTRUMENTFIRSTREADRULE.CATALOGEDITION={1} OR AUDIOLOGYINSTRUMENTFIRSTREADRULE.CATALOGEDITION IS NULL))
								WHERE PRODUCTLINEINCLUDE.CATALOGEDITION={1}
									AND AUDIOLOGYINSTRUMENTCATALOGMAP.CATALOGEDITION={1}
									{2}
									{3}
								ORDER BY HEARINGINSTRUMENT.STYLE, AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE, HEARINGINSTRUMENT.PEAKOUTPUT, HEARINGINSTRUMENT.GAIN, HEARINGINSTRUMENT.SLOPE";

            // Left empty so that {3} adds no style restriction.
            var includedStylesClauseForXino = string.Empty; // No style filter. include them all

            var lifeCycleUseDateFromAppSettings = GetLifeCycleUseDateFromAppSettings();
            const int orderTypeSell = 1;
            var selectLcBot = string.Format(CultureInfo.InvariantCulture, LCBOT, FormatDateTime(lifeCycleUseDateFromAppSettings), orderTypeSell);
            var lCInnerJoin = string.Format(CultureInfo.InvariantCulture, LCINNERJOIN, selectLcBot);
            query = string.Format(
                CultureInfo.InvariantCulture,
                query,
                lCInnerJoin,
                catalogID,
                CommonWhereClauseForFirstReadRule(catalogID, audInstGroupIDsForQuery),
                includedStylesClauseForXino);
            // Unlike the other DataSets here, this one does not set Locale to the invariant
            // culture.
            var ds = new DataSet();
            System.Data.IDbConnection connection = this.EstablishConnection();

            try
            {
                System.Data.IDbCommand command = this.CreateCommand(query, connection);
                System.Data.IDbDataAdapter adap = this.GetDataAdapter(command);
                adap.Fill(ds);
                ds.Tables[0].TableName = "StylesAndFeatures";
            }
            finally
            {
                this.ReleaseConnection(connection);
            }

            return ds.Tables[0];
        }

        /// <summary>
        /// A function to handle the special buttons in Xino. The first one is just to show the 10 type instruments without any PFS links. The other 5 are selection screens with only a few style possible.
        /// </summary>
        /// <param name="catalogID">The Catalog being considered</param>
        /// <param name="productItemID">The id of the PFS product group under consideration</param>
        /// <returns>The text for a where clause for a more restrictive query matching the expected behaviour.</returns>
        private string IncludedStylesInQueryForSpecialXinoButton(int catalogID, int productItemID)
        {
            // Chooses an extra style condition for a product item. Items 99 to 103 are limited to
            // style 34 and return without touching the database. Items 65 to 69 exclude style 34
            // only when DetermineIfCatalogHasRIC10InXinoButton finds a group 47 map row for the
            // catalog. Every other item gets an empty string. Each non-empty result begins with "
            // AND".
            string includedStylesClauseForXino = string.Empty;

            if (productItemID == 99 || productItemID == 100 || productItemID == 101 || productItemID == 102 || productItemID == 103)
            {
                includedStylesClauseForXino = " AND HEARINGINSTRUMENT.STYLE=34";
                return includedStylesClauseForXino;
            }
            else if (productItemID == 65 || productItemID == 66 || productItemID == 67 || productItemID == 68 || productItemID == 69)
            {
                // Only this branch queries the database, once per call, so for items 65 to 69 the
                // result depends on that catalog's group map rows.
                if (this.DetermineIfCatalogHasRIC10InXinoButton(catalogID))
                {
                    includedStylesClauseForXino = " AND NOT HEARINGINSTRUMENT.STYLE=34";
                    return includedStylesClauseForXino;
                }
            }

            return includedStylesClauseForXino;
        }

        /// <summary>
        /// Checks the parameter catalog to see if it has a ric10 in the RIC button.
        /// </summary>
        /// <returns>True if the catalog has a technology button</returns>
        private bool DetermineIfCatalogHasRIC10InXinoButton(int catalogID)
        {
            // The catalog ID is written into the text as an invariant-culture string, and only the
            // number of rows returned is checked.
            string query = @"select ID from PFSPRODUCTSELECTIONGROUPMAP where PFSPRODUCTSELECTIONGROUP = 47 AND catalogedition = {0} ";
            string query1 = string.Format(CultureInfo.InvariantCulture, query, catalogID.ToString(CultureInfo.InvariantCulture));
            var ds = new DataSet { Locale = CultureInfo.InvariantCulture };
            System.Data.IDbConnection connection = this.EstablishConnection();

            try
            {
                System.Data.IDbCommand command = this.CreateCommand(query1, connection);
                System.Data.IDbDataAdapter adap = this.GetDataAdapter(command);
                adap.Fill(ds);
            }
            finally
            {
                this.ReleaseConnection(connection);
            }

            // True when at least one group-map row for group 47 exists in this catalog edition; an
            // empty result gives false.
            return ds.Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// Returns a data table with the Styles and Features for a Catalog and ProductItem
        /// </summary>
        /// <param name="productItemID">The ID of the ProductItem</param>
        /// <param name="catalogID">The ID of the Catalog</param>
        /// <returns>A data table with the Styles and Features</returns>
        public DataTable GetAllInstrumentsPerProductItem_ShowAll(int catalogID, int productItemID)
        {
            // The style clause is worked out first, because it fills {2} in the query below.
            var includedStylesClauseForXino = this.IncludedStylesInQueryForSpecialXinoButton(catalogID, productItemID);
            // Unfiltered counterpart of GetAllInstrumentsPerProductItem: it has no lifecycle join,
            // no catalog-map join and no first-read-rule clause. Placeholders are {0} catalog ID,
            // {1} product item, {2} style clause and {3} soundlens clause, so the soundlens filter
            // still applies here.
            string query = string.Format(
                CultureInfo.InvariantCulture,
                @"SELECT DISTINCT CATALOGITEM.PRODUCTLINE AS PRODUCTLINEINCLUDE
									  , HEARINGINSTRUMENT.ID AS HEARINGINSTRUMENTID
									  , HEARINGINSTRUMENT.PRODUCTFAMILY AS PRODUCTFAMILY
									  , HEARINGINSTRUMENT.STYLE AS STYLE
									  , AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE AS CIRCUITFEATUREPACKAGE
									  , HEARINGINSTRUMENT.PEAKOUTPUT AS PEAKOUTPUT
									  , HEARINGINSTRUMENT.GAIN AS GAIN
									  , HEARINGINSTRUMENT.SLOPE AS SLOPE
									  , CATALOGITEM.AUTOSELECTMATRIX AS AUTOSELECTMATRIX
									  , HEARINGINSTRUMENTSPECMAP.SPECIFICATIONATTRIBUTE AS RECEIVERTYPE
								FROM PFSPRODUCTSELECTIONGROUPITMMAP 
								INNER JOIN MASTERPRODUCTLINE ON PFSPRODUCTSELECTIONGROUPITMMAP.MASTERPRODUCTLINE = MASTERPRODUCTLINE.ID 
								INNER JOIN PRODUCTLINEINCLUDE ON MASTERPRODUCTLINE.ID = PRODUCTLINEINCLUDE.MASTERPRODUCTLINE 
								INNER JOIN CATALOGITEM ON PRODUCTLINEINCLUDE.ID = CATALOGITEM.PRODUCTLINE 
								INNER JOIN HEARINGINSTRUMENT ON CATALOGITEM.HEARINGINSTRUMENT = HEARINGINSTRUMENT.ID 
								INNER JOIN DESIGN ON HEARINGINSTRUMENT.ID = DESIGN.HEARINGINSTRUMENT 
								INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID = AUDIOLOGYINSTRUMENT.DESIGN 
								LEFT JOIN HEARINGINSTRUMENTSPECMAP ON HEARINGINSTRUMENT.ID = HEARINGINSTRUMENTSPECMAP.HEARINGINSTRUMENT
								WHERE PRODUCTLINEINCLUDE.CATALOGEDITION={0}
									  AND PFSPRODUCTSELECTIONGROUPITMMAP.PFSPRODUCTSELECTIONGROUPITEM={1}
									   {2}
									   {3}
								ORDER BY HEARINGINSTRUMENT.STYLE, AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE, HEARINGINSTRUMENT.PEAKOUTPUT, HEARINGINSTRUMENT.GAIN, HEARINGINSTRUMENT.SLOPE",
                catalogID,
                productItemID,
                includedStylesClauseForXino,
                CommonWhereClauseForSoundlens(catalogID));

            var ds = new DataSet { Locale = CultureInfo.InvariantCulture };
            System.Data.IDbConnection connection = this.EstablishConnection();

            try
            {
                System.Data.IDbCommand command = this.CreateCommand(query, connection);
                System.Data.IDbDataAdapter adap = this.GetDataAdapter(command);
                adap.Fill(ds);
                ds.Tables[0].TableName = "StylesAndFeatures";
            }
            finally
            {
                this.ReleaseConnection(connection);
            }

            return ds.Tables[0];
        }

        /// <summary>
        /// Returns a table with the CircuitFeaturesToCircuitFeaturePackages Maps
        /// </summary>
        /// <returns>A data table with the Map</returns>
        public DataTable GetCircuitFeatureToCircuitFeaturePackageMap()
        {
            // Reads the whole CIRCUITFEATUREPACKAGEITEM table with no catalog filter, sorted by
            // feature and then by package, so rows for the same feature come together.
            const string Query = "SELECT CIRCUITFEATUREPACKAGEITEM.CIRCUITFEATURE, CIRCUITFEATUREPACKAGEITEM.CIRCUITFEATUREPACKAGE FROM CIRCUITFEATUREPACKAGEITEM ORDER BY CIRCUITFEATUREPACKAGEITEM.CIRCUITFEATURE, CIRCUITFEATUREPACKAGEITEM.CIRCUITFEATUREPACKAGE";

            var ds = new DataSet { Locale = CultureInfo.InvariantCulture };
            System.Data.IDbConnection connection = this.EstablishConnection();

            try
            {
                System.Data.IDbCommand command = this.CreateCommand(Query, connection);
                System.Data.IDbDataAdapter adap = this.GetDataAdapter(command);
                adap.Fill(ds);
                // Callers see the table under the name CF2CFPMap.
                ds.Tables[0].TableName = "CF2CFPMap";
            }
            finally
            {
                this.ReleaseConnection(connection);
            }

            return ds.Tables[0];
        }

        /// <summary>
        /// Returns a reader with a single entry for the passed in design group for the configuration passed in 
        /// </summary>
        /// <param name="productLineID">The ID of the ProductLineInclude</param>
        /// <param name="productFamilyID">The ID of the ProductFamily</param>
        /// <param name="styleID">The ID of the Style</param>
        /// <param name="peakOutput">The peak output</param>
        /// <param name="gain">The Gain</param>
        /// <param name="slope">The Slope</param>
        /// <param name="circuitFeaturePackageID">The ID of the CircuitFeaturePackage</param>
        /// <returns>A reader with a single item</returns>
        public IDataReader GetDesignGroupsPerSingleConfiguration(int productLineID, int productFamilyID, int styleID, int peakOutput, int gain, string slope, int circuitFeaturePackageID)
        {
            string whereClauseForSlope;
            // A null or empty slope matches instruments whose SLOPE is either NULL or an empty
            // string, so both ways of storing "no slope" are found.
            if (slope == null || slope.Length == 0)
            {
                whereClauseForSlope = "(HEARINGINSTRUMENT.SLOPE IS NULL OR HEARINGINSTRUMENT.SLOPE=\"\")";
            }
            else
            {
                // Any double quote inside the slope is doubled before it is wrapped in double
                // quotes, so the value stays a single quoted token; for example a"b becomes
                // "a""b".
                whereClauseForSlope = string.Format(CultureInfo.InvariantCulture, "((HEARINGINSTRUMENT.SLOPE)=\"{0}\")", slope.Replace("\"", "\"\""));
            }

            // Placeholders {0} to {6} take product line, family, style, output, gain, the slope
            // clause and the feature package in that order. More than one design group row can
            // match.
            string query = string.Format(
                CultureInfo.InvariantCulture,
                "SELECT DESIGN.DESIGNGROUP FROM ((HEARINGINSTRUMENT INNER JOIN CATALOGITEM ON HEARINGINSTRUMENT.ID = CATALOGITEM.HEARINGINSTRUMENT) INNER JOIN DESIGN ON HEARINGINSTRUMENT.ID = DESIGN.HEARINGINSTRUMENT) INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID = AUDIOLOGYINSTRUMENT.DESIGN" +
                "\tWHERE (((CATALOGITEM.PRODUCTLINE)={0}) AND ((HEARINGINSTRUMENT.PRODUCTFAMILY)={1}) AND ((HEARINGINSTRUMENT.STYLE)={2}) AND ((HEARINGINSTRUMENT.PEAKOUTPUT)={3}) AND ((HEARINGINSTRUMENT.GAIN)={4}) AND {5} AND ((AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE)={6}))",
                productLineID,
                productFamilyID,
                styleID,
                peakOutput,
                gain,
                whereClauseForSlope,
                circuitFeaturePackageID);
            // The reader is returned open. As the other methods here do with readers from
            // CreateDataReader, the caller must close it.
            return this.CreateDataReader(query, CommandBehavior.SingleResult);
        }

        /// <summary>
        /// Returns a data reader with the standard fitting range values for the given catalog item
        /// </summary>
        /// <param name="gain">gain</param>
        /// <returns>data reader</returns>
        public IDataReader GetStandardFittingRange(FittingRangeRuleCategory fittingRangeCategory, int gain)
        {
            // The enum is cast to int so that its numeric value goes into the SQL; the rows come
            // back grouped by TYPE and in FREQUENCY order within each type.
            string query = string.Format(
                CultureInfo.InvariantCulture,
                "SELECT FITTINGRANGEVALUE.TYPE, FITTINGRANGEVALUE.FREQUENCY, FITTINGRANGEVALUE.VALUE FROM FITTINGRANGERULE INNER JOIN FITTINGRANGEVALUE ON FITTINGRANGERULE.FITTINGRANGE = FITTINGRANGEVALUE.FITTINGRANGE WHERE (((FITTINGRANGERULE.FITTINGRANGERULECATEGORY)={0}) AND (FITTINGRANGERULE.GAIN={1})) ORDER BY FITTINGRANGEVALUE.TYPE, FITTINGRANGEVALUE.FREQUENCY",
                (int)fittingRangeCategory,
                gain);
            return this.CreateDataReader(query, CommandBehavior.SingleResult);
        }

        /// <summary>
        /// Returns the Productlineincludeid.
        /// </summary>
        /// <param name="lookupData">The configuration and catalog to look up</param>
        /// <returns>The ID, or -1 if none was found</returns>
        public int GetProductLineID(LookupDataForProductLineID lookupData)
        {
            // The WHERE opens a parenthesis that this statement leaves unclosed; the slope
            // fragment appended next supplies the closing ")". The join to PRODUCTLINEINCLUDE also
            // requires the catalog map's edition to equal the product line's edition, so the match
            // is confined to one edition.
            string query = string.Format(CultureInfo.InvariantCulture, @"SELECT DISTINCT PRODUCTLINEINCLUDE.ID AS PRODUCTLINEINCLUDEID FROM (((((((AUDIOLOGYENGINEERINGMAP INNER JOIN AUDIOLOGYINSTRUMENT ON AUDIOLOGYENGINEERINGMAP.AUDIOLOGYINSTRUMENT = AUDIOLOGYINSTRUMENT.ID) INNER JOIN DESIGN ON AUDIOLOGYINSTRUMENT.DESIGN = DESIGN.ID) INNER JOIN DESIGNGROUP ON DESIGN.DESIGNGROUP = DESIGNGROUP.ID) INNER JOIN ENGINEERINGINSTRUMENT ON AUDIOLOGYENGINEERINGMAP.ENGINEERINGINSTRUMENT = ENGINEERINGINSTRUMENT.ID) INNER JOIN HEARINGINSTRUMENT ON DESIGN.HEARINGINSTRUMENT = HEARINGINSTRUMENT.ID) INNER JOIN AUDIOLOGYINSTRUMENTCATALOGMAP ON AUDIOLOGYINSTRUMENT.ID = AUDIOLOGYINSTRUMENTCATALOGMAP.AUDIOLOGYINSTRUMENT) INNER JOIN CATALOGITEM ON HEARINGINSTRUMENT.ID = CATALOGITEM.HEARINGINSTRUMENT) INNER JOIN PRODUCTLINEINCLUDE ON CATALOGITEM.PRODUCTLINE = PRODUCTLINEINCLUDE.ID AND AUDIOLOGYINSTRUMENTCATALOGMAP.CATALOGEDITION = PRODUCTLINEINCLUDE.CATALOGEDITION WHERE (PRODUCTLINEINCLUDE.CATALOGEDITION = {0} AND PRODUCTFAMILY = {1} AND CIRCUITFEATUREPACKAGE = {2} AND DESIGNGROUP = {3} AND STYLE = {4} AND PEAKOUTPUT = {5} AND GAIN = {6} ",
                                                            lookupData.CatalogID,
                                                            lookupData.ProductFamilyID,
                                                            lookupData.CircuitFeaturePackageID,
                                                            lookupData.DesignGroupID,
                                                            lookupData.Style,
                                                            lookupData.PeakOutput,
                                                            lookupData.Gain);

            // Both branches end with ")", which closes the WHERE group opened above. A null or
            // empty Slope matches NULL or an empty string, and any other slope has its double
            // quotes doubled, as elsewhere in this class.
            query += string.IsNullOrEmpty(lookupData.Slope) ? "AND (SLOPE IS NULL OR SLOPE=\"\"))" : string.Format(CultureInfo.InvariantCulture, "AND SLOPE=\"{0}\")", lookupData.Slope.Replace("\"", "\"\""));

            // SingleRow asks for one row; when several product lines match, only the first one
            // returned is used.
            IDataReader reader = this.CreateDataReader(query, CommandBehavior.SingleRow);
            int productLineIncludeID = -1;
            try
            {
                if (reader.Read())
                {
                    // The direct (int) cast throws if the value is not a boxed Int32.
                    productLineIncludeID = (int)reader["PRODUCTLINEINCLUDEID"];
                }
            }
            finally
            {
                reader.Close();
            }

            // Returns -1 when no row matched.
            return productLineIncludeID;
        }

        /// <summary>
        /// Returns a reader with the information for the MinimumWarranty, MaximumWarranty and the DefaultWarranty
        /// </summary>
        /// <param name="productLineIncludeID">The ID of the ProductLineInclude</param>
        /// <returns>A reader with the information</returns>
        public IDataReader GetWarrantyDurations(int productLineIncludeID)
        {
            // Finds the warranty row through the product line's WARRANTY foreign key; an unknown
            // ID gives a reader with no rows.
            string query = string.Format(
                CultureInfo.InvariantCulture,
                "SELECT WARRANTY.MINIMUMWARRANTY, WARRANTY.MAXIMUMWARRANTY, WARRANTY.DEFAULTWARRANTY FROM WARRANTY INNER JOIN PRODUCTLINEINCLUDE ON WARRANTY.ID = PRODUCTLINEINCLUDE.WARRANTY WHERE (((PRODUCTLINEINCLUDE.ID)={0}))",
                productLineIncludeID);
            // Returned open for the caller to read and close.
            return this.CreateDataReader(query);
        }

        /// <summary>
        /// Returns all of the Audiology Instrument Groups that are defined in the First Read Rules
        /// </summary>
        /// <param name="config">The AudiologyInstrumentConfiguration</param>
        /// <param name="catalogID">The Catalog ID</param>
        /// <returns>The group IDs</returns>
        public List<int> GetAudiologyInstrumentGroupIDFromConfig(AudiologyInstrumentConfig config, int catalogID)
        {
            string whereClauseForSlope;
            // An empty slope matches NULL or an empty string; any other slope is compared after
            // its double quotes are doubled.
            if (config.Matrix == null || config.Matrix.Slope == null || config.Matrix.Slope.Length == 0)
            {
                whereClauseForSlope = "(HEARINGINSTRUMENT.SLOPE IS NULL OR HEARINGINSTRUMENT.SLOPE=\"\")";
            }
            else
            {
                whereClauseForSlope = string.Format(CultureInfo.InvariantCulture, "((HEARINGINSTRUMENT.SLOPE)=\"{0}\")", config.Matrix.Slope.Replace("\"", "\"\""));
            }

            // Collects first-read-rule groups for the instrument that matches the config. A joined
            // rule row counts when it is an 'I' rule for this catalog ({7}). Once the instrument
            // has any 'A' rule and no 'E' rule for this catalog, every joined rule row counts,
            // whatever its edition. DISTINCT removes repeated group IDs.
            string query = string.Format(CultureInfo.InvariantCulture, "SELECT DISTINCT AUDIOLOGYINSTRUMENTFIRSTREADRULE.AUDIOLOGYINSTRUMENTGROUP FROM ((HEARINGINSTRUMENT INNER JOIN DESIGN ON HEARINGINSTRUMENT.ID = DESIGN.HEARINGINSTRUMENT) INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID = AUDIOLOGYINSTRUMENT.DESIGN) LEFT JOIN AUDIOLOGYINSTRUMENTFIRSTREADRULE ON AUDIOLOGYINSTRUMENT.ID = AUDIOLOGYINSTRUMENTFIRSTREADRULE.AUDIOLOGYINSTRUMENT WHERE (((HEARINGINSTRUMENT.PRODUCTFAMILY)={0}) AND ((HEARINGINSTRUMENT.STYLE)={1}) AND ((HEARINGINSTRUMENT.PEAKOUTPUT)={2}) AND ((HEARINGINSTRUMENT.GAIN)={3}) AND {4} AND ((DESIGN.DESIGNGROUP)={5}) AND ((AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE)={6})) AND ((AUDIOLOGYINSTRUMENTFIRSTREADRULE.INCLUDEEXCLUDE='I' AND AUDIOLOGYINSTRUMENTFIRSTREADRULE.CATALOGEDITION={7})OR (EXISTS (SELECT ID FROM AUDIOLOGYINSTRUMENTFIRSTREADRULE WHERE AUDIOLOGYINSTRUMENTFIRSTREADRULE.AUDIOLOGYINSTRUMENT=AUDIOLOGYINSTRUMENT.ID AND AUDIOLOGYINSTRUMENTFIRSTREADRULE.INCLUDEEXCLUDE='A')AND NOT EXISTS (SELECT ID FROM AUDIOLOGYINSTRUMENTFIRSTREADRULE WHERE AUDIOLOGYINSTRUMENTFIRSTREADRULE.AUDIOLOGYINSTRUMENT=AUDIOLOGYINSTRUMENT.ID AND AUDIOLOGYINSTRUMENTFIRSTREADRULE.CATALOGEDITION={7} AND AUDIOLOGYINSTRUMENTFIRSTREADRULE.INCLUDEEXCLUDE='E')))", config.ProductFamilyID, config.StyleID, config.Matrix.Output, config.Matrix.Gain, whereClauseForSlope, config.DesignGroupID, config.CircuitFeaturePackageID, catalogID);

            IDataReader reader = this.CreateDataReader(query, CommandBehavior.Default);

            var ids = new List<int>();

            try
            {
                while (reader.Read())
                {
                    // Null group values are skipped, so the list holds only real group IDs and may
                    // be empty.
                    if (!(reader["AUDIOLOGYINSTRUMENTGROUP"] is DBNull)) 
                    {
                        var id = ((int)reader["AUDIOLOGYINSTRUMENTGROUP"]);
                        ids.Add(id);
                    }
                }
            }
            finally
            {
                // The reader is closed in finally, even if a cast or a read fails.
                reader.Close();
            }

            return ids;
        }

        public DataTable GetMatricesByProduct(int productFamilyID, int styleID, int circuitFeaturePackage, int catalogID)
        {
            // Lists the distinct output, gain and slope combinations (the matrices) for a family,
            // style and feature package in one catalog edition. The LEFT JOIN to the spec map adds
            // one row for each specification attribute, or NULL when there is none. Rows are
            // ordered by output, gain and slope.
            string query = string.Format(
                CultureInfo.InvariantCulture,
                @"SELECT DISTINCT HEARINGINSTRUMENT.PEAKOUTPUT, HEARINGINSTRUMENT.GAIN, HEARINGINSTRUMENT.SLOPE, HEARINGINSTRUMENTSPECMAP.SPECIFICATIONATTRIBUTE, PRODUCTLINEINCLUDE.CATALOGEDITION  
					FROM HEARINGINSTRUMENT  
					LEFT JOIN HEARINGINSTRUMENTSPECMAP ON HEARINGINSTRUMENTSPECMAP.HEARINGINSTRUMENT = HEARINGINSTRUMENT.ID 
					INNER JOIN DESIGN ON HEARINGINSTRUMENT.ID = DESIGN.HEARINGINSTRUMENT
					INNER JOIN AUDIOLOGYINSTRUMENT ON AUDIOLOGYINSTRUMENT.DESIGN = DESIGN.ID
					INNER JOIN CATALOGITEM ON HEARINGINSTRUMENT.ID = CATALOGITEM.HEARINGINSTRUMENT
					INNER JOIN PRODUCTLINEINCLUDE ON PRODUCTLINEINCLUDE.ID = CATALOGITEM.PRODUCTLINE
					WHERE (((HEARINGINSTRUMENT.PRODUCTFAMILY)={0}) AND ((HEARINGINSTRUMENT.STYLE)={1}) AND ((AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE)={2}) AND ((PRODUCTLINEINCLUDE.CATALOGEDITION)={3}))
					ORDER BY HEARINGINSTRUMENT.PEAKOUTPUT, HEARINGINSTRUMENT.GAIN, HEARINGINSTRUMENT.SLOPE",
                productFamilyID,
                styleID,
                circuitFeaturePackage,
                catalogID);
            var ds = new DataSet { Locale = CultureInfo.InvariantCulture };
            // This method disposes the connection and command with using blocks instead of calling
            // ReleaseConnection, as the other methods do.
            using (var connection = this.EstablishConnection())
            {
                using (var command = this.CreateCommand(query, connection))
                {
                    var adap = this.GetDataAdapter(command);
                    adap.Fill(ds);
                    ds.Tables[0].TableName = "Matrices";
                }
            }

            return ds.Tables[0];
        }

        /// <summary>
        /// Returns an ID for the HearingInstrument for the passed in config
        /// </summary>
        /// <param name="config">The AudiologyInstrumentConfig</param>
        /// <returns>The ID</returns>
        public int GetHearingInstrumentIDFromConfig(AudiologyInstrumentConfig config)
        {
            string whereClauseForSlope;
            if (config.Matrix == null || config.Matrix.Slope == null || config.Matrix.Slope.Length == 0)
            {
                whereClauseForSlope = "(HEARINGINSTRUMENT.SLOPE IS NULL OR HEARINGINSTRUMENT.SLOPE=\"\")";
            }
            else
            {
                whereClauseForSlope = string.Format(CultureInfo.InvariantCulture, "((HEARINGINSTRUMENT.SLOPE)=\"{0}\")", config.Matrix.Slope.Replace("\"", "\"\""));
            }

            // Matches only on family, style, output, gain and slope; design group, feature package
            // and catalog play no part in the choice.
            string query = string.Format(
                CultureInfo.InvariantCulture,
                "SELECT DISTINCT HEARINGINSTRUMENT.ID FROM HEARINGINSTRUMENT WHERE (((HEARINGINSTRUMENT.PRODUCTFAMILY)={0}) AND ((HEARINGINSTRUMENT.STYLE)={1}) AND ((HEARINGINSTRUMENT.PEAKOUTPUT)={2}) AND ((HEARINGINSTRUMENT.GAIN)={3}) AND {4}   )",
                config.ProductFamilyID,
                config.StyleID,
                config.Matrix.Output,
                config.Matrix.Gain,
                whereClauseForSlope);

            // Returning from inside try still runs the finally, so the reader is closed before the
            // ID goes back to the caller.
            IDataReader reader = this.CreateDataReader(query, CommandBehavior.SingleResult);
            try
            {
                if (reader.Read())
                {
                    return reader.GetInt32(0);
                }

                // Returns 0 when no hearing instrument matches.
                return 0;
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Returns an ID for the AudiologyInstrument for the passed in config
        /// </summary>
        /// <param name="config">The AudiologyInstrumentConfig</param>
        /// <returns>The ID</returns>
        public int GetAudiologyInstrumentIDFromConfig(AudiologyInstrumentConfig config)
        {
            string whereClauseForSlope;
            if (config.Matrix == null || config.Matrix.Slope == null || config.Matrix.Slope.Length == 0)
            {
                whereClauseForSlope = "(HEARINGINSTRUMENT.SLOPE IS NULL OR HEARINGINSTRUMENT.SLOPE=\"\")";
            }
            else
            {
                whereClauseForSlope = string.Format(CultureInfo.InvariantCulture, "((HEARINGINSTRUMENT.SLOPE)=\"{0}\")", config.Matrix.Slope.Replace("\"", "\"\""));
            }

            // Adds design group and feature package to the match, but has no catalog filter and no
            // ORDER BY, so with several matches the first row returned is used.
            string query = string.Format(
                CultureInfo.InvariantCulture,
                "SELECT AUDIOLOGYINSTRUMENT.ID FROM (HEARINGINSTRUMENT INNER JOIN DESIGN ON HEARINGINSTRUMENT.ID = DESIGN.HEARINGINSTRUMENT) INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID = AUDIOLOGYINSTRUMENT.DESIGN WHERE ((HEARINGINSTRUMENT.PRODUCTFAMILY)={0}) AND ((HEARINGINSTRUMENT.STYLE)={1}) AND ((HEARINGINSTRUMENT.PEAKOUTPUT)={2}) AND ((HEARINGINSTRUMENT.GAIN)={3}) AND {4} AND ((DESIGN.DESIGNGROUP)={5}) AND ((AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE)={6}) ",
                config.ProductFamilyID,
                config.StyleID,
                config.Matrix.Output,
                config.Matrix.Gain,
                whereClauseForSlope,
                config.DesignGroupID,
                config.CircuitFeaturePackageID);

            IDataReader reader = this.CreateDataReader(query, CommandBehavior.Default);
            try
            {
                if (reader.Read())
                {
                    // Returns from inside try, so the finally closes the reader first; when there
                    // is no row, control falls through to the 0 below.
                    return (int)reader["ID"];
                }
            }
            finally
            {
                reader.Close();
            }

            return 0;
        }

        /// <summary>
        /// Returns an Audiology Instrument configuration for the AudiologyInstrumentID passed in.
        /// </summary>
        /// <param name="audiologyInstrumentID">The Audiology Instrument ID</param>
        /// <param name="catalogID">The CatalogID</param>
        /// <returns>The configuration</returns>
        public AudiologyInstrumentConfig GetAudiologyInstrumentConfigFromAudiologyInstrumentID(int audiologyInstrumentID, int catalogID)
        {
            // First step of two: read the configuration fields and the hearing instrument ID for
            // the audiology instrument. The GetInt32 and GetString calls below use column
            // positions, so the SELECT list order must stay exactly as it is.
            string query = string.Format(
                CultureInfo.InvariantCulture,
                "SELECT HEARINGINSTRUMENT.PRODUCTFAMILY, HEARINGINSTRUMENT.STYLE, HEARINGINSTRUMENT.PEAKOUTPUT, HEARINGINSTRUMENT.GAIN, HEARINGINSTRUMENT.SLOPE, DESIGN.DESIGNGROUP, AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE, HEARINGINSTRUMENT.ID FROM HEARINGINSTRUMENT INNER JOIN (DESIGN INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID = AUDIOLOGYINSTRUMENT.DESIGN) ON HEARINGINSTRUMENT.ID = DESIGN.HEARINGINSTRUMENT WHERE AUDIOLOGYINSTRUMENT.ID = {0} ",
                audiologyInstrumentID);

            var config = new AudiologyInstrumentConfig();
            int hearingInstrumentID = 0;

            IDataReader reader = this.CreateDataReader(query, CommandBehavior.Default);
            try
            {
                if (reader.Read())
                {
                    config.ProductFamilyID = reader.GetInt32(0);
                    config.StyleID = reader.GetInt32(1);
                    // A NULL SLOPE becomes an empty string, which matches how the lookups above
                    // treat an empty slope.
                    config.Matrix = new Matrix(reader.GetInt32(2), reader.GetInt32(3), reader.IsDBNull(4) ? string.Empty : reader.GetString(4));
                    config.DesignGroupID = reader.GetInt32(5);
                    config.CircuitFeaturePackageID = reader.GetInt32(6);
                    hearingInstrumentID = reader.GetInt32(7);
                }
                else
                {
                    // An unknown audiology instrument ID throws instead of returning an empty
                    // config.
                    throw new AudiologyException("Could not find HearingInstrument for the AudiologyInstrumentID passed in.");
                }
            }
            finally
            {
                reader.Close();
            }

            // Now need product line include
            query = string.Format(
                CultureInfo.InvariantCulture,
                "SELECT PRODUCTLINEINCLUDE.ID FROM PRODUCTLINEINCLUDE INNER JOIN CATALOGITEM ON PRODUCTLINEINCLUDE.ID = CATALOGITEM.PRODUCTLINE WHERE (((CATALOGITEM.HEARINGINSTRUMENT)={0}) AND ((PRODUCTLINEINCLUDE.CATALOGEDITION)={1})); ",
                hearingInstrumentID,
                catalogID);
            // Second step: the reader variable is reused only after the first reader was closed in
            // its finally. The query finds the product line in the given catalog edition that
            // carries this hearing instrument.
            reader = this.CreateDataReader(query, CommandBehavior.Default);
            try
            {
                if (reader.Read())
                {
                    config.ProductLineIncludeID = reader.GetInt32(0);
                    return config;
                }

                // The instrument exists but not in this catalog edition, so the call throws
                // instead of returning a config without a ProductLineIncludeID.
                throw new AudiologyException("Found HearingInstrument but not for the CatalogID of " + catalogID.ToString(CultureInfo.InvariantCulture) + ".");
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>
        /// Obtain Lifecycle use date from app settings
        /// </summary>
        /// <returns>The date time to use in lifecycle based product selection calculations</returns>
        private DateTime GetLifeCycleUseDateFromAppSettings()
        {
            // Decides the cutoff date put into LCBOT. With no IgnoreLifecycleStartDate setting, or
            // the value "false", it is the current local time. "true" (case-insensitive) gives a
            // fixed far-future date, so every start date counts as begun. Any other text is parsed
            // as a date; a value that cannot be parsed, or one earlier than now, is replaced by
            // the current time, so the cutoff is never in the past.
            var dateToUse = DateTime.Now;
            var ignoreLifecycleStartDate = SDKAppSettings.GetAppSettingFromAnywhere("IgnoreLifecycleStartDate");
            if (ignoreLifecycleStartDate != null)
            {
                if (ignoreLifecycleStartDate.ToLower(CultureInfo.InvariantCulture) == "true")
                {
                    dateToUse = new DateTime(3000, 1, 1);
                }
                else if (ignoreLifecycleStartDate.ToLower(CultureInfo.InvariantCulture) != "false")
                {
                    // Parsing uses the invariant culture and treats a value without an offset as
                    // local time.
                    if (!DateTime.TryParse(ignoreLifecycleStartDate, CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out dateToUse))
                    {
                        dateToUse = DateTime.Now;
                    }

                    // Only later dates are kept, so this setting can move the cutoff forward but
                    // never back.
                    if (dateToUse < DateTime.Now)
                    {
                        dateToUse = DateTime.Now;
                    }
                }
            }

            return dateToUse;
        }

        /// <summary>
        /// Format DateTime to match database
        /// </summary>
        /// <param name="dateTime">DateTime to format</param>
        /// <returns>Formatted date-time string</returns>
        protected virtual string FormatDateTime(DateTime dateTime)
        {
            // The "O" round-trip format writes the full date and time down to fractions of a
            // second; local values get an offset suffix and unspecified ones do not. The text is
            // placed inside single quotes in LCBOT, so an override must produce text that compares
            // the right way with the stored STARTDATE values.
            return dateTime.ToString("O", CultureInfo.InvariantCulture);
        }

        public DataSet GetFilterSectionsAndItems(int catalogID)
         {
             // Builds a two-table DataSet named Sections and Items. Both queries run on one
             // connection, and the command and adapter are reused by changing CommandText between
             // the two Fill calls.
             DataSet ds = new DataSet();

             System.Data.IDbConnection connection = this.EstablishConnection();

             try
             {
                 // A section is shown when it has an 'A' map row and no 'E' row for this catalog,
                 // or when it has an 'I' row for this catalog. Its STRINGKEY is the prefix joined
                 // to the ID with ||, for example ID 4 gives PC_PFSPRODFILTERSECTION_4.
                 string query = string.Format(
                     CultureInfo.InvariantCulture,
                     @"SELECT PFSPRODFILTERSECTION.ID,
													'PC_PFSPRODFILTERSECTION_' || PFSPRODFILTERSECTION.ID AS STRINGKEY,
													CONTROLSTYLE
										FROM PFSPRODFILTERSECTION
											 INNER JOIN PFSPRODFILTERSECTIONMAP ON PFSPRODFILTERSECTION.ID = PFSPRODFILTERSECTIONMAP.PFSPRODFILTERSECTION     
										WHERE (PFSPRODFILTERSECTIONMAP.INCLUDEEXCLUDE = 'A' AND NOT EXISTS (SELECT ID FROM PFSPRODFILTERSECTIONMAP WHERE PFSPRODFILTERSECTIONMAP.PFSPRODFILTERSECTION = PFSPRODFILTERSECTION.ID AND INCLUDEEXCLUDE = 'E' AND PFSPRODFILTERSECTIONMAP.CATALOGEDITION = {0})) 
											  OR (PFSPRODFILTERSECTIONMAP.INCLUDEEXCLUDE = 'I' AND PFSPRODFILTERSECTIONMAP.CATALOGEDITION = {0})      
										ORDER BY SORTORDER
									",
                     catalogID);

                 System.Data.IDbCommand command = this.CreateCommand(query, connection);
                 System.Data.IDbDataAdapter adap = this.GetDataAdapter(command);
                 adap.Fill(ds);
                 // Renaming the first table before the second Fill matters: the adapter fills the
                 // table with its default name, so after this rename the item rows go into a new
                 // Tables[1] and are not added to the section table.
                 ds.Tables[0].TableName = "Sections";

                 query = string.Format(
                     CultureInfo.InvariantCulture,
                     @"SELECT PFSPRODFILTERITEM.ID AS ID,
											PFSPRODFILTERSECTION as SECTIONID,
											'PC_PFSPRODFILTERITEM_' || PFSPRODFILTERITEM.ID AS STRINGKEY,
											ISDEFAULTED,       
											STRONGLYMARKETED,       
											WHERECLAUSEEXPRESSION,
											SORTORDER
									FROM PFSPRODFILTERITEM
									INNER JOIN PFSPRODFILTERITEMMAP ON PFSPRODFILTERITEM.ID = PFSPRODFILTERITEMMAP.PFSPRODFILTERITEM     
									WHERE (PFSPRODFILTERITEMMAP.INCLUDEEXCLUDE = 'A' AND NOT EXISTS (SELECT ID FROM PFSPRODFILTERITEMMAP WHERE PFSPRODFILTERITEMMAP.PFSPRODFILTERITEM = PFSPRODFILTERITEM.ID AND INCLUDEEXCLUDE = 'E' AND PFSPRODFILTERITEMMAP.CATALOGEDITION = {0})) 
									OR (PFSPRODFILTERITEMMAP.INCLUDEEXCLUDE = 'I' AND PFSPRODFILTERITEMMAP.CATALOGEDITION = {0})      

									UNION

									SELECT DISTINCT PFSPRODUCTSELECTIONGROUPMAP.PFSPRODUCTSELECTIONGROUP + 1000000000 AS ID, 
													3 AS SECTIONID, 
													'PC_PFSPRODUCTSELECTIONGROUP_' || PFSPRODUCTSELECTIONGROUPMAP.PFSPRODUCTSELECTIONGROUP AS STRINGKEY, 
													0 AS ISDEFAULTED, 
												PFSPRODUCTSELECTIONGROUPMAP.STRONGLYMARKETED, 
												'PFSPRODUCTSELECTIONGROUP = ' || PFSPRODUCTSELECTIONGROUPMAP.PFSPRODUCTSELECTIONGROUP AS WHERECLAUSEEXPRESSION, 
												PFSPRODUCTSELECTIONGROUPMAP.SORTORDER
									FROM PFSPRODUCTSELECTIONGROUPMAP
										INNER JOIN PFSPRODUCTSELECTIONGROUPITEMS ON PFSPRODUCTSELECTIONGROUPMAP.PFSPRODUCTSELECTIONGROUP = PFSPRODUCTSELECTIONGROUPITEMS.PFSPRODUCTSELECTIONGROUP
										INNER JOIN PFSPRODUCTSELECTIONGROUPITMMAP ON PFSPRODUCTSELECTIONGROUPITEMS.PFSPRODUCTSELECTIONGROUPITEM = PFSPRODUCTSELECTIONGROUPITMMAP.PFSPRODUCTSELECTIONGROUPITEM
										INNER JOIN PRODUCTLINEINCLUDE ON PFSPRODUCTSELECTIONGROUPITMMAP.MASTERPRODUCTLINE = PRODUCTLINEINCLUDE.MASTERPRODUCTLINE
										INNER JOIN CATALOGITEM ON PRODUCTLINEINCLUDE.ID = CATALOGITEM.PRODUCTLINE
										INNER JOIN HEARINGINSTRUMENT ON HEARINGINSTRUMENT.ID =    CATALOGITEM.HEARINGINSTRUMENT
										INNER JOIN DESIGN ON HEARINGINSTRUMENT.ID =    DESIGN.HEARINGINSTRUMENT
										INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID =    AUDIOLOGYINSTRUMENT.DESIGN
										INNER JOIN AUDIOLOGYINSTRUMENTCATALOGMAP    ON AUDIOLOGYINSTRUMENT.ID =    AUDIOLOGYINSTRUMENTCATALOGMAP.AUDIOLOGYINSTRUMENT  
									WHERE PRODUCTLINEINCLUDE.CATALOGEDITION = {0} 
										AND AUDIOLOGYINSTRUMENTCATALOGMAP.CATALOGEDITION = {0}
										AND PFSPRODUCTSELECTIONGROUPMAP.CATALOGEDITION = {0}

									ORDER BY SECTIONID, SORTORDER
										",
                     catalogID);

                 command.CommandText = query;
                 adap.Fill(ds);
                 // The second result set is read by position as Tables[1].
                 ds.Tables[1].TableName = "Items";
             }
             finally
             {
                 this.ReleaseConnection(connection);
             }

             return ds;
         }           
        
        /// <summary>
        /// Get Product Selection Data for the initial Indivudal Fit display
        /// </summary>
        public DataTable GetProductInitialSelectionData(int catalogID, int[] audInstGroupIDs)
        {
            DataSet ds = new DataSet();

            System.Data.IDbConnection connection = this.EstablishConnection();

            try
            {
                // Group 1 is always in the list, so the first-read-rule IN (...) is never empty.
                var audInstGroupIDsForQuery = ConvertAudInstGroupIDsToCommaSeparatedList(audInstGroupIDs);
                // The inner query makes one row for each group, item and STYLEKEY. STYLEKEY is a
                // fixed text for certain style 35 product lines and feature packages, and the
                // style's NAME otherwise. It takes the lowest master product line and family and
                // the highest image ID. SORT3 moves styles 8, 4, 3, 2, 7, 5 and 1 to ranks 1 to 7
                // and leaves other styles at their own ID, so style 6 ties with the rank of style
                // 5. Tier (attribute type 3) and wireability (type 1) are joined on the lowest
                // family for the catalog's brand, and NULL becomes -1. Placeholders: {0} catalog,
                // {1} soundlens clause, {2} first-read-rule clause.
                string query = string.Format(
                    CultureInfo.InvariantCulture,
                    @"SELECT PFSPRODUCTSELECTIONGROUP,
										PFSPRODUCTSELECTIONGROUPITEM,
										MASTERPRODUCTLINEID,
									    STYLE,       
										STYLEKEY,   
									    IFNULL(TIER, -1) AS TIER,                   --Using -1 so it shows up as Unknown in UI
									    IFNULL(WIREABILITY, -1) AS WIREABILITY,     --Using -1 so it shows up as Unknown in UI
									    IMAGE,
										SORT1,
										SORT2,
										SORT3
								FROM
								(
										  SELECT PFSPRODUCTSELECTIONGROUPMAP.PFSPRODUCTSELECTIONGROUP,
													 PFSPRODUCTSELECTIONGROUPITEMS.PFSPRODUCTSELECTIONGROUPITEM,
													 MIN(PFSPRODUCTSELECTIONGROUPITMMAP.MASTERPRODUCTLINE) AS MASTERPRODUCTLINEID,
													 MIN(PRODUCTFAMILY) AS PRODUCTFAMILY,
													 STYLE,    
													 CASE WHEN STYLE = 35 AND CIRCUITFEATUREPACKAGE IN (312, 318) THEN 'microRIC 312' 
														WHEN STYLE = 35 AND PFSPRODUCTSELECTIONGROUPITMMAP.MASTERPRODUCTLINE 
															IN (836,849,850,851,852,853,854,855,856,857,904,905,906,907,908,909,910,911,912,913) AND
															CIRCUITFEATUREPACKAGE <> 341 THEN 'micro RIC 312t' 
														WHEN STYLE = 35 AND PFSPRODUCTSELECTIONGROUPITMMAP.MASTERPRODUCTLINE 
															IN (836,849,850,851,852,853,854,855,856,857,904,905,906,907,908,909,910,911,912,913) AND
															CIRCUITFEATUREPACKAGE = 341 THEN 'RIC 312t' 
														WHEN STYLE = 35 AND PFSPRODUCTSELECTIONGROUPITMMAP.MASTERPRODUCTLINE 
															IN (919, 920, 921, 922, 923) THEN 'RIC R' 
														ELSE STYLE.NAME 
														END AS STYLEKEY,  
													 MAX(INSTRUMENTIMAGE) AS ITEMINSTRUMENTIMAGE, 
													 PFSPRODUCTSELECTIONGROUPMAP.SORTORDER as SORT1,                             
													 PFSPRODUCTSELECTIONGROUPITEMS.SORTORDER as SORT2,
													 CASE WHEN STYLE = 8 THEN 1                             
														  WHEN STYLE = 4 THEN 2                                  
														  WHEN STYLE = 3 THEN 3                                  
														  WHEN STYLE = 2 THEN 4                                  
														  WHEN STYLE = 7 THEN 5                                  
														  WHEN STYLE = 5 THEN 6                                  
														  WHEN STYLE = 1 THEN 7                                  
														  ELSE STYLE                                  
														  END AS SORT3
												  FROM PFSPRODUCTSELECTIONGROUPMAP
														INNER JOIN PFSPRODUCTSELECTIONGROUPITEMS ON PFSPRODUCTSELECTIONGROUPMAP.PFSPRODUCTSELECTIONGROUP = PFSPRODUCTSELECTIONGROUPITEMS.PFSPRODUCTSELECTIONGROUP
														INNER JOIN PFSPRODUCTSELECTIONGROUPITMMAP ON PFSPRODUCTSELECTIONGROUPITEMS.PFSPRODUCTSELECTIONGROUPITEM = PFSPRODUCTSELECTIONGROUPITMMAP.PFSPRODUCTSELECTIONGROUPITEM
														INNER JOIN PRODUCTLINEINCLUDE ON PFSPRODUCTSELECTIONGROUPITMMAP.MASTERPRODUCTLINE = PRODUCTLINEINCLUDE.MASTERPRODUCTLINE
														INNER JOIN CATALOGITEM ON PRODUCTLINEINCLUDE.ID = CATALOGITEM.PRODUCTLINE
														INNER JOIN HEARINGINSTRUMENT ON HEARINGINSTRUMENT.ID =    CATALOGITEM.HEARINGINSTRUMENT
														INNER JOIN STYLE ON STYLE.ID = HEARINGINSTRUMENT.STYLE
														INNER JOIN DESIGN ON HEARINGINSTRUMENT.ID =    DESIGN.HEARINGINSTRUMENT
														INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID =    AUDIOLOGYINSTRUMENT.DESIGN
														INNER JOIN AUDIOLOGYINSTRUMENTCATALOGMAP    ON AUDIOLOGYINSTRUMENT.ID =    AUDIOLOGYINSTRUMENTCATALOGMAP.AUDIOLOGYINSTRUMENT  
														LEFT JOIN AUDIOLOGYINSTRUMENTIMAGEMAP       ON AUDIOLOGYINSTRUMENT.ID =    AUDIOLOGYINSTRUMENTIMAGEMAP.AUDIOLOGYINSTRUMENT AND AUDIOLOGYINSTRUMENTIMAGEMAP.INSTRUMENTIMAGETYPE=2 AND AUDIOLOGYINSTRUMENTIMAGEMAP.SIDE = 2      
														LEFT JOIN AUDIOLOGYINSTRUMENTFIRSTREADRULE ON (AUDIOLOGYINSTRUMENT.ID = AUDIOLOGYINSTRUMENTFIRSTREADRULE.AUDIOLOGYINSTRUMENT AND (AUDIOLOGYINSTRUMENTFIRSTREADRULE.CATALOGEDITION={0} OR AUDIOLOGYINSTRUMENTFIRSTREADRULE.CATALOGEDITION IS NULL))

										  WHERE PRODUCTLINEINCLUDE.CATALOGEDITION = {0} 
											AND AUDIOLOGYINSTRUMENTCATALOGMAP.CATALOGEDITION = {0}
											AND PFSPRODUCTSELECTIONGROUPMAP.CATALOGEDITION = {0}
										    
											AND NOT ( PFSPRODUCTSELECTIONGROUPMAP.PFSPRODUCTSELECTIONGROUP = 33 AND HEARINGINSTRUMENT.STYLE = 34  
																AND EXISTS(SELECT * FROM PFSPRODUCTSELECTIONGROUPMAP WHERE PFSPRODUCTSELECTIONGROUP = 47 AND CATALOGEDITION = {0})
															) -- must exclude xino from the other technologies button if this catalog has a xino button   

											  AND (    PFSPRODUCTSELECTIONGROUPMAP.PFSPRODUCTSELECTIONGROUP <> 47                             -- Anything not under Xino button 
													   OR (PFSPRODUCTSELECTIONGROUPMAP.PFSPRODUCTSELECTIONGROUP = 47                              -- Something under Xino button 
														   AND (HEARINGINSTRUMENT.STYLE = 34                                                      -- ...which is either RIC 10
																OR (HEARINGINSTRUMENT.STYLE = 35 AND PRODUCTFAMILY in (990, 991, 992, 993, 994))  -- ...or is RIC312 for Gorilla only
																)
														   )                             
													  )  -- This effectively filters out the X Series RIC 312 from under the Xino button (Raise your hand if you hate the Xino button!  ME!!!)                             
											  {1}
											  {2}
											GROUP BY PFSPRODUCTSELECTIONGROUPMAP.PFSPRODUCTSELECTIONGROUP, PFSPRODUCTSELECTIONGROUPITEMS.PFSPRODUCTSELECTIONGROUPITEM, STYLEKEY
								) A 
								  LEFT JOIN INSTRUMENTIMAGE ON A.ITEMINSTRUMENTIMAGE = INSTRUMENTIMAGE.ID 
								  LEFT JOIN (    
											  select PRODUCTFAMILY, ATTRIBUTE.ID as TIER
												from PRODUCTFAMILYATTRIBUTEMAP 
												inner join ATTRIBUTE on PRODUCTFAMILYATTRIBUTEMAP.ATTRIBUTE = ATTRIBUTE.ID            
											  inner join CatalogEdition on PRODUCTFAMILYATTRIBUTEMAP.BRAND = CatalogEdition.Brand
											  where ATTRIBUTE.ATTRIBUTETYPE = 3 and CatalogEdition.ID = {0}
											) TierLevel on A.PRODUCTFAMILY = TierLevel.PRODUCTFAMILY
								  LEFT JOIN (    
											  select PRODUCTFAMILY, ATTRIBUTE.ID as WIREABILITY
												from PRODUCTFAMILYATTRIBUTEMAP 
												inner join ATTRIBUTE on PRODUCTFAMILYATTRIBUTEMAP.ATTRIBUTE = ATTRIBUTE.ID            
											  inner join CatalogEdition on PRODUCTFAMILYATTRIBUTEMAP.BRAND = CatalogEdition.Brand
											  where ATTRIBUTE.ATTRIBUTETYPE = 1 and CatalogEdition.ID = {0}
											) WiredNess on A.PRODUCTFAMILY = WiredNess.PRODUCTFAMILY
								order by SORT1, SORT2, SORT3
								",
                    catalogID, 
                    this.CommonWhereClauseForSoundlens(catalogID),
                    this.CommonWhereClauseForFirstReadRule(catalogID, audInstGroupIDsForQuery));

                // This runs on the connection opened above, and that connection is released in
                // finally.
                System.Data.IDbCommand command = this.CreateCommand(query, connection);
                System.Data.IDbDataAdapter adap = this.GetDataAdapter(command);
                adap.Fill(ds);
                ds.Tables[0].TableName = "ProductData";
            }
            finally
            {
                this.ReleaseConnection(connection);
            }

            // A family with more than one matching tier or wireability attribute gives more than
            // one row for the same group, item and style key.
            return ds.Tables[0];
         }

        private string CommonWhereClauseForSoundlens(int catalogID)
        {
            // When UseIICinProductSelectionName returns true for the catalog, no soundlens
            // restriction is added.
            if (AudiologyInstrumentConfigExtensions.UseIICinProductSelectionName(catalogID))
            {
               return string.Empty;
            }

            // The two conditions split items by style 8: items in the first list drop style 8
            // rows, and items in the second list keep only style 8 rows. For example, item 90 with
            // style 8 is removed, item 183 with style 5 is removed, and item 183 with style 8 is
            // kept. The text ends with a line break after its last -- comment, so SQL placed after
            // it is not commented out.
            return @" AND NOT (PFSPRODUCTSELECTIONGROUPITMMAP.PFSPRODUCTSELECTIONGROUPITEM IN (90,91,92,93,94,172,173,174,175,176,178,179,180,181,182,167,168,169,170,171,234,235,236,237,238,239,240,241,242,243) AND HEARINGINSTRUMENT.STYLE = 8)  -- Exclude IIC from the product family groupitems
						AND NOT (PFSPRODUCTSELECTIONGROUPITMMAP.PFSPRODUCTSELECTIONGROUPITEM IN (183,184,185,191,192,193,204,205,206,207,208,209,213,214,215,216,249,250,251,252,253,254,255,256,257,258) AND HEARINGINSTRUMENT.STYLE <> 8)			-- Only want IIC for the SoundLens groupitems
				";
        }

        private string CommonWhereClauseForFirstReadRule(int catalogID, string audInstGroupIDList)
        {
            // Excludes an instrument when one of its rules for this catalog, or with a NULL
            // edition, has a group that is not in audInstGroupIDList and applies here: an 'I' rule
            // for this catalog, or an 'A' rule with no 'E' rule for this catalog. Instruments with
            // no rules are never excluded, and a rule whose group is NULL fails the NOT IN test
            // and excludes nothing. For example, with the list "1, 4", an 'I' rule in group 7
            // excludes the instrument and one in group 4 does not. The text ends inside a --
            // comment, so the placeholder it fills must be followed by a line break.
            return string.Format(CultureInfo.InvariantCulture, @"
               AND AUDIOLOGYINSTRUMENT.ID NOT IN(
                                                SELECT AUDIOLOGYINSTRUMENT.ID
                                                FROM AUDIOLOGYINSTRUMENT
												INNER JOIN AUDIOLOGYINSTRUMENTFIRSTREADRULE ON (AUDIOLOGYINSTRUMENT.ID = AUDIOLOGYINSTRUMENTFIRSTREADRULE.AUDIOLOGYINSTRUMENT 
                                                                                            AND (AUDIOLOGYINSTRUMENTFIRSTREADRULE.CATALOGEDITION={0} OR AUDIOLOGYINSTRUMENTFIRSTREADRULE.CATALOGEDITION IS NULL))
                                                WHERE NOT AUDIOLOGYINSTRUMENTFIRSTREADRULE.AUDIOLOGYINSTRUMENTGROUP IN ({1}) --Clause 1, must not be an ID I have already read.
                                                AND ((AUDIOLOGYINSTRUMENTFIRSTREADRULE.INCLUDEEXCLUDE = 'A' AND NOT EXISTS (SELECT ID 
                                                                                                                            FROM AUDIOLOGYINSTRUMENTFIRSTREADRULE 
                                                                                                                            WHERE AUDIOLOGYINSTRUMENTFIRSTREADRULE.AUDIOLOGYINSTRUMENT = AUDIOLOGYINSTRUMENT.ID 
                                                                                                                            AND INCLUDEEXCLUDE = 'E' 
                                                                                                                            AND AUDIOLOGYINSTRUMENTFIRSTREADRULE.CATALOGEDITION = {0})) 
                                                      OR (AUDIOLOGYINSTRUMENTFIRSTREADRULE.INCLUDEEXCLUDE = 'I' AND AUDIOLOGYINSTRUMENTFIRSTREADRULE.CATALOGEDITION = {0}))
                                                ) --Clause 2, rule must apply to this AudInst and Catalog for either I or A (without E)",
                catalogID,
                audInstGroupIDList);
        }
    }
}
