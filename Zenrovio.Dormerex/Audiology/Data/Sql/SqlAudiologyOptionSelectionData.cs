/*
 * Loads hearing-instrument option data by formatting SQL text and running it through the
 * connection, command, adapter and reader helpers of SqlGenericDataBase. It covers available
 * options, defaults, relationships, selection limits, alerts, design exclusions, images, part
 * numbers and circuit feature packages. GetOptionSelectionData is the main path: it reads the
 * catalog edition and style first, because the external-only filters on options and relationships
 * need those two values, and then fills eight tables in a fixed order into one DataSet. The
 * lifecycle-filtered queries inline the LCBOT subquery, formatted once per call with the order
 * date and work order type, so rows are kept only when their lifecycle id appears in its result.
 * String inputs are normalized before formatting: integer lists are parsed and rebuilt, and text
 * literals have their quote characters doubled.
 */
using System;
using System.Data;
using System.Globalization;
using System.Text;
using Zenrovio.Framework.Data.Sql;
using Zenrovio.Dormerex.Audiology.Definition;

namespace Zenrovio.Dormerex.Audiology.Data.Sql
{
    /// <summary>
    /// Abstract, and each query text is a protected virtual property, so a derived class can
    /// replace a query; a replacement must keep the placeholder numbering that the formatting
    /// methods fill.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude=true, ApplyToMembers=false)]
	public abstract class SqlAudiologyOptionSelectionData : SqlGenericDataBase, IAudiologyOptionSelectionData
	{
		#region Constants

		/// <summary>
		/// {0} is an option id; GetOptionBase64Image reads the resulting style image rows with
		/// SingleResult.
		/// </summary>
		private const string OPTION_IMAGE = "SELECT PRODUCTOPTIONSTYLEIMAGE.IMAGE FROM PRODUCTOPTIONSTYLEIMAGE WHERE PRODUCTOPTIONSTYLEIMAGE.PRODUCTOPTION={0}";
		/// <summary>
		/// The LEFT JOIN keeps options that have no style image, so each requested id that exists
		/// yields at least one row, with IMAGE null when no image is mapped; {0} receives the
		/// integer list built by ToIntegerList.
		/// </summary>
		private const string OPTION_PROPERTY_IMAGES = "SELECT PRODUCTOPTION.ID, PRODUCTOPTION.NAME, PRODUCTOPTIONSTYLEIMAGE.IMAGE FROM PRODUCTOPTION LEFT JOIN PRODUCTOPTIONSTYLEIMAGE ON PRODUCTOPTION.ID=PRODUCTOPTIONSTYLEIMAGE.PRODUCTOPTION WHERE PRODUCTOPTION.ID IN ({0}) ";		
		/// <summary>
		/// Same select list and join as SQL_SELECTCLAUSECOMMON, narrowed to one option id; the LEFT
		/// JOIN leaves OptionReportGroupingBitmask null when the option's group has no report
		/// grouping row.
		/// </summary>
		private const string GET_SINGLE_OPTION = @"SELECT PRODUCTOPTION.ID AS OptionID, PRODUCTOPTION.PRODUCTOPTIONGROUP AS GroupID, PRODUCTOPTION.CODE AS OptionAbbreviation, PRODUCTOPTION.DESCRIPTION AS OptionDescription, MfgOptionGroupReportGrouping.REPORTGROUPINGBITMASK AS OptionReportGroupingBitmask, PRODUCTOPTION.UPGRADEALLOWED AS OptionUpgradeAllowed 
			 FROM PRODUCTOPTION LEFT JOIN MfgOptionGroupReportGrouping ON PRODUCTOPTION.PRODUCTOPTIONGROUP = MfgOptionGroupReportGrouping.OPTIONGROUP WHERE PRODUCTOPTION.ID={0} ";
		/// <summary>
		/// {0} is a circuit feature package id; the query yields one row per feature item in that
		/// package.
		/// </summary>
		private const string GET_CIRCUITFEATURES_FROM_CIRCUITFEATUREPACKAGE = @"SELECT CIRCUITFEATUREPACKAGEITEM.CIRCUITFEATURE  FROM CIRCUITFEATUREPACKAGEITEM  WHERE CIRCUITFEATUREPACKAGEITEM.CIRCUITFEATUREPACKAGE={0}";
		/// <summary>
		/// Shared select for GetAllOptions, GetOptionsForGroup and GetOptionByOptionAbbreviation;
		/// it ends without a WHERE, so the where-clause constants below are appended to it, and
		/// each starts with a space so the two parts do not run together.
		/// </summary>
		private const string SQL_SELECTCLAUSECOMMON = @"SELECT PRODUCTOPTION.ID AS OptionID, PRODUCTOPTION.PRODUCTOPTIONGROUP AS GroupID, PRODUCTOPTION.CODE AS OptionAbbreviation, PRODUCTOPTION.DESCRIPTION AS OptionDescription, MfgOptionGroupReportGrouping.REPORTGROUPINGBITMASK AS OptionReportGroupingBitmask, PRODUCTOPTION.UPGRADEALLOWED AS OptionUpgradeAllowed 
			 FROM PRODUCTOPTION LEFT JOIN MfgOptionGroupReportGrouping ON PRODUCTOPTION.PRODUCTOPTIONGROUP = MfgOptionGroupReportGrouping.OPTIONGROUP ";
		/// <summary>
		/// The code is compared with a double-quoted literal, which is why
		/// GetOptionByOptionAbbreviation doubles any double quote in the input before formatting.
		/// </summary>
		private const string SQL_WHERECLAUSE_GETOPTIONBYOPTIONABBREVIATION = @" WHERE PRODUCTOPTION.CODE= ""{0}"" ";
		private const string SQL_WHERECLAUSE_GETOPTIONSFORGROUP = " WHERE PRODUCTOPTION.PRODUCTOPTIONGROUP= {0} ";
		/// <summary>
		/// {0} takes the single-quoted literals from ToQuotedLiteralList. Rows are ordered by
		/// category sort order only, so options in the same category come back in no guaranteed
		/// order, and codes not found in PRODUCTOPTION simply produce no row.
		/// </summary>
		private const string SQL_SORT_LIST_OF_OPTIONS = @"SELECT PRODUCTOPTIONGROUP.PRODUCTOPTIONCATEGORY AS CategoryID, MfgOptionGroupCategorySortOrder.SORTORDER AS CategorySortOrder, PRODUCTOPTIONGROUP.ID AS GroupID, PRODUCTOPTIONGROUP.ALLOWMULTIPLESELECTION AS GroupAllowMultipleSelection, PRODUCTOPTIONGROUP.REQUIRESELECTION AS GroupRequireSelection, PRODUCTOPTIONGROUP.DESCRIPTION AS GroupDescription, PRODUCTOPTION.ID AS OptionID, PRODUCTOPTION.CODE AS OptionAbbreviation, PRODUCTOPTION.DESCRIPTION AS OptionDescription, PRODUCTOPTION.MONAURALONLY AS OptionMonauralOnly, MfgOptionGroupReportGrouping.REPORTGROUPINGBITMASK AS OptionReportGroupingBitmask, PRODUCTOPTION.UPGRADEALLOWED AS OptionUpgradeAllowed, PRODUCTOPTION.RGB AS OptionColor, PRODUCTOPTION.IMAGE AS OptionImage
			FROM ((PRODUCTOPTIONGROUP LEFT JOIN MfgOptionGroupCategorySortOrder ON PRODUCTOPTIONGROUP.PRODUCTOPTIONCATEGORY = MfgOptionGroupCategorySortOrder.OPTIONGROUPCATEGORY) INNER JOIN PRODUCTOPTION ON PRODUCTOPTIONGROUP.ID = PRODUCTOPTION.PRODUCTOPTIONGROUP) LEFT JOIN MfgOptionGroupReportGrouping ON PRODUCTOPTIONGROUP.ID = MfgOptionGroupReportGrouping.OPTIONGROUP
			WHERE (((PRODUCTOPTION.CODE) In ({0})))
			ORDER BY MfgOptionGroupCategorySortOrder.SORTORDER";
		
		/// <summary>
		/// Placeholder {4} is not a value but a whole comparison, either IS NULL or an equals sign
		/// with a double-quoted slope, built in GetPartNumber; {6} is the case color option and {7}
		/// the design group.
		/// </summary>
		private const string SQL_PARTNUMBER = @"SELECT PARTNUMBERMAP.PARTNUMBER FROM (HEARINGINSTRUMENT INNER JOIN CATALOGITEM ON HEARINGINSTRUMENT.ID = CATALOGITEM.HEARINGINSTRUMENT) INNER JOIN PARTNUMBERMAP ON CATALOGITEM.ID = PARTNUMBERMAP.CATALOGITEM WHERE (((HEARINGINSTRUMENT.PRODUCTFAMILY)={0})  AND ((HEARINGINSTRUMENT.STYLE)={1})  AND ((HEARINGINSTRUMENT.PEAKOUTPUT)={2}) AND ((HEARINGINSTRUMENT.GAIN)={3}) AND ((HEARINGINSTRUMENT.SLOPE) {4})  AND ((CATALOGITEM.PRODUCTLINE)={5})  AND ((PARTNUMBERMAP.PRODUCTOPTION)={6})  AND ((PARTNUMBERMAP.DESIGNGROUP) ={7}))";

		#endregion

		#region Accessors

		
		/// <summary>
		/// Placeholders: {0} is the LCBOT subquery, repeated so the package map, package and
		/// package item each need a valid lifecycle; {1} is an optional extra join; {2} is the
		/// catalog item id; {3} holds optional extra AND conditions. Because the package tables are
		/// inner joined, an option appears only if an available package for the catalog item lists
		/// it, and it appears once per listing package item, each row carrying that item's side.
		/// </summary>
		protected virtual string OptionsQuery
		{
			get
			{
				return @"SELECT PRODUCTOPTIONGROUP.PRODUCTOPTIONCATEGORY AS CategoryID
									, MFGOPTIONGROUPCATEGORYSORTORDER.SORTORDER AS CategorySortOrder
									, PRODUCTOPTIONGROUP.ID AS GroupID
									, PRODUCTOPTIONGROUP.ALLOWMULTIPLESELECTION AS GroupAllowMultipleSelection
									, PRODUCTOPTIONGROUP.REQUIRESELECTION AS GroupRequireSelection
									, PRODUCTOPTIONGROUP.DESCRIPTION AS GroupDescription
									, PRODUCTOPTION.ID AS OptionID
									, PRODUCTOPTION.CODE AS OptionAbbreviation
									, PRODUCTOPTION.SORTORDER as SortOrder
									, PRODUCTOPTION.DESCRIPTION AS OptionDescription
									, PRODUCTOPTION.MONAURALONLY AS OptionMonauralOnly
									, AVAILABLEPACKAGEITEM.Side as OptionSide
									, MFGOPTIONGROUPREPORTGROUPING.REPORTGROUPINGBITMASK AS OptionReportGroupingBitmask
									, PRODUCTOPTION.UPGRADEALLOWED AS OptionUpgradeAllowed
									, PRODUCTOPTION.RGB AS OptionColor
									, PRODUCTOPTION.Image AS OptionImage 
						FROM PRODUCTOPTIONGROUP
						LEFT JOIN MFGOPTIONGROUPCATEGORYSORTORDER ON PRODUCTOPTIONGROUP.PRODUCTOPTIONCATEGORY = MFGOPTIONGROUPCATEGORYSORTORDER.OPTIONGROUPCATEGORY
						INNER JOIN PRODUCTOPTION ON PRODUCTOPTIONGROUP.ID = PRODUCTOPTION.PRODUCTOPTIONGROUP
						LEFT JOIN MFGOPTIONGROUPREPORTGROUPING ON PRODUCTOPTION.PRODUCTOPTIONGROUP = MFGOPTIONGROUPREPORTGROUPING.OPTIONGROUP
						INNER JOIN AVAILABLEPACKAGEITEM ON PRODUCTOPTION.ID = AVAILABLEPACKAGEITEM.PRODUCTOPTION
						INNER JOIN AVAILABLEPACKAGE ON AVAILABLEPACKAGE.ID = AVAILABLEPACKAGEITEM.AVAILABLEPACKAGE
						INNER JOIN AVAILABLEPACKAGEMAP ON AVAILABLEPACKAGE.ID = AVAILABLEPACKAGEMAP.AVAILABLEPACKAGE
						{1}
						INNER JOIN ({0}) AS LCBOT_1 ON LCBOT_1.LIFECYCLEID = AVAILABLEPACKAGEMAP.LIFECYCLE
						INNER JOIN ({0}) AS LCBOT_2 ON LCBOT_2.LIFECYCLEID = AVAILABLEPACKAGE.LIFECYCLE
						INNER JOIN ({0}) AS LCBOT_3 ON LCBOT_3.LIFECYCLEID = AVAILABLEPACKAGEITEM.LIFECYCLE
						WHERE AVAILABLEPACKAGEMAP.CATALOGITEM={2}
						{3}";
			}
		}

		/// <summary>
		/// Goes into slot {1} of OptionsQuery when internal-use options are excluded; the inner
		/// join drops every option that has no CATALOGEXTERNALPRODUCTOPTION row.
		/// </summary>
		protected virtual string OptionsQueryExternalJoinClause
		{
			get
			{
				return " INNER JOIN CATALOGEXTERNALPRODUCTOPTION ON PRODUCTOPTION.ID = CATALOGEXTERNALPRODUCTOPTION.PRODUCTOPTION ";
			}
		}

		/// <summary>
		/// Goes into slot {3} of OptionsQuery, with {0} the catalog edition and {1} the style read
		/// from the Catalog table; it begins with AND because OptionsQuery already has a WHERE.
		/// </summary>
		protected virtual string OptionsQueryExternalWhereClause
		{
			get
			{
				return @" AND CATALOGEXTERNALPRODUCTOPTION.CATALOGEDITION={0}
						  AND CATALOGEXTERNALPRODUCTOPTION.STYLE={1} ";
			}
		}

		/// <summary>
		/// Yields one row per catalog item when both the product line join and the hearing
		/// instrument join match; GetOptionSelectionData uses the values only when exactly one row
		/// comes back.
		/// </summary>
		protected virtual string GetCatalogAndStyleFromCatalogItem
		{
			get
			{
				return @"SELECT PRODUCTLINEINCLUDE.CATALOGEDITION
							, HEARINGINSTRUMENT.STYLE
						FROM PRODUCTLINEINCLUDE
						INNER JOIN CATALOGITEM ON PRODUCTLINEINCLUDE.ID = CATALOGITEM.PRODUCTLINE
						INNER JOIN HEARINGINSTRUMENT ON HEARINGINSTRUMENT.ID = CATALOGITEM.HEARINGINSTRUMENT
						WHERE CATALOGITEM.ID={0}";
			}
		}

		/// <summary>
		/// {0} is the catalog item id. Images are matched through the instrument's style, so every
		/// option mapped for that style gets a row. ImageMapProductOption and ProductOptionID carry
		/// the same column, and UpdateOptionsAvailabeTableWithImages reads only ProductOptionID and
		/// ImageData.
		/// </summary>
		protected virtual string GetOptionsAvailableImagesQuery
		{
			get
			{
				return @"SELECT CATALOGITEM.ID AS CatalogItemID
							, PRODUCTOPTIONSTYLEIMAGEMAP.PRODUCTOPTION AS ImageMapProductOption
							, INSTRUMENTIMAGE.IMAGE AS ImageData
							, PRODUCTOPTIONSTYLEIMAGEMAP.PRODUCTOPTION as ProductOptionID
						FROM INSTRUMENTIMAGE
						INNER JOIN PRODUCTOPTIONSTYLEIMAGEMAP ON INSTRUMENTIMAGE.ID = PRODUCTOPTIONSTYLEIMAGEMAP.INSTRUMENTIMAGE
						INNER JOIN HEARINGINSTRUMENT ON PRODUCTOPTIONSTYLEIMAGEMAP.STYLE = HEARINGINSTRUMENT.STYLE
						INNER JOIN CATALOGITEM ON  CATALOGITEM.HEARINGINSTRUMENT = HEARINGINSTRUMENT.ID
						WHERE CATALOGITEM.ID={0}";
			}
		}

		/// <summary>
		/// A batch of three statements. The temp table is dropped first so that a repeated call on
		/// the same connection can create it again; it is then filled and read back ordered by
		/// relationship type. The placeholders match OptionsQuery: {0} LCBOT, {1} optional join,
		/// {2} catalog item, {3} optional AND conditions.
		/// </summary>
		protected virtual string RelationshipsQuery
		{
			get
			{
				return @"DROP TABLE IF EXISTS RELATIONSHIPSTEMP;
						CREATE TEMP TABLE RELATIONSHIPSTEMP AS
						SELECT RELATIONSHIPPACKAGEITEM.RELATIONSHIPTYPE AS OPTIONRELATIONSHIPTYPE
							, PRODUCTOPTION_1.ID AS OPTIONID1
							, PRODUCTOPTION_2.ID AS OPTIONID2
							, PRODUCTOPTIONGROUP_1.ALLOWMULTIPLESELECTION AS GROUPMULTISELECT1
							, RELATIONSHIPPACKAGEITEM.SIDE AS SIDERELATIONSHIPAPPLIESTO
							, PRODUCTOPTIONGROUP_2.ALLOWMULTIPLESELECTION  AS GROUPMULTISELECT2
						FROM RELATIONSHIPPACKAGEMAP 
						INNER JOIN RELATIONSHIPPACKAGE ON RELATIONSHIPPACKAGEMAP.RELATIONSHIPPACKAGE = RELATIONSHIPPACKAGE.ID 
						INNER JOIN RELATIONSHIPPACKAGEITEM ON RELATIONSHIPPACKAGE.ID = RELATIONSHIPPACKAGEITEM.RELATIONSHIPPACKAGE 
						INNER JOIN PRODUCTOPTION AS PRODUCTOPTION_1 ON RELATIONSHIPPACKAGEITEM.PRODUCTOPTION1 = PRODUCTOPTION_1.ID 
						INNER JOIN PRODUCTOPTION AS PRODUCTOPTION_2 ON RELATIONSHIPPACKAGEITEM.PRODUCTOPTION2 = PRODUCTOPTION_2.ID 
						INNER JOIN PRODUCTOPTIONGROUP AS PRODUCTOPTIONGROUP_1 ON PRODUCTOPTION_1.PRODUCTOPTIONGROUP = PRODUCTOPTIONGROUP_1.ID 
						INNER JOIN PRODUCTOPTIONGROUP AS PRODUCTOPTIONGROUP_2 ON PRODUCTOPTION_2.PRODUCTOPTIONGROUP = PRODUCTOPTIONGROUP_2.ID
						INNER JOIN ({0}) AS LCBOT_1 ON RELATIONSHIPPACKAGEMAP.LIFECYCLE = LCBOT_1.LIFECYCLEID
						INNER JOIN ({0}) AS LCBOT_2 ON RELATIONSHIPPACKAGE.LIFECYCLE = LCBOT_2.LIFECYCLEID
						INNER JOIN ({0}) AS LCBOT_3 ON RELATIONSHIPPACKAGEITEM.LIFECYCLE = LCBOT_3.LIFECYCLEID
						{1}
						WHERE RELATIONSHIPPACKAGEMAP.CATALOGITEM = {2}
						{3};
						SELECT * FROM RELATIONSHIPSTEMP ORDER BY OPTIONRELATIONSHIPTYPE";
			}
		}
		
		/// <summary>
		/// Joins the external option table twice, once per side of the relationship; together with
		/// the where clause below, a relationship survives only if both of its options are listed
		/// for the edition and style.
		/// </summary>
		protected virtual string RelationshipsQueryExternalJoinClause
		{
			get
			{
				return @" INNER JOIN CATALOGEXTERNALPRODUCTOPTION AS CEPO1 ON PRODUCTOPTION_1.ID = CEPO1.PRODUCTOPTION
						  INNER JOIN CATALOGEXTERNALPRODUCTOPTION AS CEPO2 ON PRODUCTOPTION_2.ID = CEPO2.PRODUCTOPTION ";
			}
		}

		/// <summary>
		/// {0} and {1} are each used twice, once per alias, so a single Format call fills the
		/// conditions for both CEPO1 and CEPO2.
		/// </summary>
		protected virtual string RelationshipsQueryExternalWhereClause
		{
			get
			{
				return @" AND CEPO1.CATALOGEDITION={0}
						  AND CEPO1.STYLE={1}
						  AND CEPO2.CATALOGEDITION={0}
						  AND CEPO2.STYLE={1} ";
			}
		}

		/// <summary>
		/// Unlike the other lifecycle queries, the three LCBOT slots are numbered {0}, {1} and {2}
		/// and the catalog item is {3}, so callers pass the lifecycle string three times.
		/// </summary>
		protected virtual string DefaultsQuery
		{
			get
			{
				return @"SELECT DEFAULTPACKAGEITEM.PRODUCTOPTION AS OptionID
										, PRODUCTOPTION.PRODUCTOPTIONGROUP AS GroupID
										, DEFAULTPACKAGEITEM.SIDE AS SideDefaultAppliesTo
										FROM DEFAULTPACKAGEITEM
										INNER JOIN PRODUCTOPTION ON DEFAULTPACKAGEITEM.PRODUCTOPTION = PRODUCTOPTION.ID
										INNER JOIN DEFAULTPACKAGE ON DEFAULTPACKAGEITEM.DEFAULTPACKAGE = DEFAULTPACKAGE.ID
										INNER JOIN DEFAULTPACKAGEMAP ON DEFAULTPACKAGE.ID = DEFAULTPACKAGEMAP.DEFAULTPACKAGE
										INNER JOIN ({0}) AS LCBOT_1 ON DEFAULTPACKAGEMAP.LIFECYCLE = LCBOT_1.LIFECYCLEID
										INNER JOIN ({1}) AS LCBOT_2 ON DEFAULTPACKAGE.LIFECYCLE = LCBOT_2.LIFECYCLEID
										INNER JOIN ({2}) AS LCBOT_3 ON DEFAULTPACKAGEITEM.LIFECYCLE = LCBOT_3.LIFECYCLEID
										WHERE DEFAULTPACKAGEMAP.CATALOGITEM = {3}";
			}
		}

		/// <summary>
		/// {0} is LCBOT and {1} the catalog item; the query yields one row per option group detail
		/// with a valid lifecycle, giving that group's minimum and maximum selection counts.
		/// </summary>
		protected virtual string SelectionLimitsQuery
		{
			get
			{
				return @"SELECT PRODUCTOPTIONGROUPDETAIL.PRODUCTOPTIONGROUP AS OptionGroupID
							, PRODUCTOPTIONGROUPDETAIL.MINSELECTABLE AS GroupMinSelectable
							, PRODUCTOPTIONGROUPDETAIL.MAXSELECTABLE AS GroupMaxSelectable
						FROM PRODUCTOPTIONGROUPDETAIL
						INNER JOIN ({0}) AS LCBOT ON LCBOT.LIFECYCLEID = PRODUCTOPTIONGROUPDETAIL.LIFECYCLE
						WHERE PRODUCTOPTIONGROUPDETAIL.CATALOGITEM={1}";
			}
		}

		/// <summary>
		/// DISTINCT returns each option and message pair once, even when several alert items or map
		/// rows link them; only alerts with TYPE 1 are read.
		/// </summary>
		protected virtual string OptionAlertsQuery
		{
			get
			{
				return @"SELECT DISTINCT ALERTITEM.PRODUCTOPTION AS PRODUCTOPTION
							, ALERT.MESSAGE AS MESSAGE
						FROM ALERT
						INNER JOIN ALERTITEM ON ALERT.ID = ALERTITEM.ALERT
						INNER JOIN ALERTMAP ON ALERT.ID = ALERTMAP.ALERT
						INNER JOIN ({0}) AS LCBOT_1 ON LCBOT_1.LIFECYCLEID = ALERTMAP.LIFECYCLE
						INNER JOIN ({0}) AS LCBOT_2 ON LCBOT_2.LIFECYCLEID = ALERTITEM.LIFECYCLE
						INNER JOIN ({0}) AS LCBOT_3 ON LCBOT_3.LIFECYCLEID = ALERT.LIFECYCLE
						WHERE ALERTMAP.CATALOGITEM={1}
							AND ALERT.TYPE=1";
			}
		}

		/// <summary>
		/// {0} is LCBOT, {1} the catalog item and {2} the design group; the query returns the
		/// options that designs of this instrument in that design group exclude.
		/// </summary>
		protected virtual string OptionExcludesBasedOnDesignGroupQuery
		{
			get
			{
				return @"SELECT DESIGNOPTIONEXCLUDE.PRODUCTOPTION AS PRODUCTOPTION
						FROM DESIGN
						INNER JOIN DESIGNOPTIONEXCLUDE ON DESIGN.ID = DESIGNOPTIONEXCLUDE.DESIGN
						INNER JOIN CATALOGITEM ON DESIGN.HEARINGINSTRUMENT = CATALOGITEM.HEARINGINSTRUMENT
						INNER JOIN ({0}) AS LCBOT ON LCBOT.LIFECYCLEID = DESIGNOPTIONEXCLUDE.LIFECYCLE
						WHERE CATALOGITEM.ID={1}
							AND DESIGN.DESIGNGROUP={2};";
			}
		}

		/// <summary>
		/// Has no lifecycle filter; because style and shell type are inner joined, a catalog item
		/// whose instrument, style or shell type is missing yields no row.
		/// </summary>
		protected virtual string CatalogOptionInfoQuery
		{
			get
			{
				return @"SELECT CATALOGITEM.AUTOSELECTVENT
							, SHELLTYPE.PRODUCTTYPE
							, HEARINGINSTRUMENT.PRODUCTFAMILY
							, HEARINGINSTRUMENT.STYLE
							, HEARINGINSTRUMENT.PEAKOUTPUT
							, HEARINGINSTRUMENT.GAIN
							, HEARINGINSTRUMENT.SLOPE 
						FROM SHELLTYPE 
						INNER JOIN STYLE ON SHELLTYPE.ID = STYLE.SHELLTYPE 
						INNER JOIN HEARINGINSTRUMENT ON STYLE.ID = HEARINGINSTRUMENT.STYLE 
						INNER JOIN CATALOGITEM ON HEARINGINSTRUMENT.ID = CATALOGITEM.HEARINGINSTRUMENT
						WHERE CATALOGITEM.ID={0};";
			}
		}

		#endregion

		/// <summary>
		/// Builds the tables in this order: Catalog, Defaults, OptionsAvailable, Relationships,
		/// SelectionLimits, OptionAlerts, OptionExcludesBasedOnDesign, CatalogOptionInfo. Each
		/// query is expected to add exactly one table, which is named by index right after its
		/// Fill, so inserting, removing or reordering a step shifts every later index. The
		/// connection is released in finally even when a query throws, and in that case no DataSet
		/// is returned.
		/// </summary>
		public DataSet GetOptionSelectionData(int catalogItemId, int designGroupId, DateTime createdDate, bool includeInternalUseOptions, int workOrderType, int remakeGroupIdToUnion)
		{
			DataSet dataSet = new DataSet { Locale = CultureInfo.InvariantCulture };
			IDbConnection connection = EstablishConnection();

			try
			{
				string sqlString;
				// LCBOT is formatted once with the text from FormatDateTime and the work order
				// type, and the resulting subquery text is then inlined into each
				// lifecycle-filtered query below.
				string lifeCycleBridgeOperator = string.Format(CultureInfo.InvariantCulture, LCBOT, FormatDateTime(createdDate), workOrderType);
				// These stay 0 when internal-use options are included or when the catalog lookup
				// does not return exactly one row; the external filters are then built with 0 for
				// both edition and style.
				int catalogEdition = 0;
				int styleId = 0;

				#region Get Catalog Item 

				sqlString = string.Format(CultureInfo.InvariantCulture, GetCatalogAndStyleFromCatalogItem, catalogItemId);

				IDbCommand command = CreateCommand(sqlString, connection);

				GetDataAdapter(command).Fill(dataSet);

				// The rename has to happen before the next Fill. With a standard adapter, the next
				// Fill targets a table named Table, and renaming this one first makes that result
				// a new table at index 1 instead of rows merged into this one.
				dataSet.Tables[0].TableName = "Catalog";

				// Zero rows or several rows leave both values at 0.
				if (!includeInternalUseOptions && dataSet.Tables["Catalog"].Rows.Count == 1)
				{
					DataRow catalogRow = dataSet.Tables["Catalog"].Rows[0];
					catalogEdition = Convert.ToInt32(catalogRow["CATALOGEDITION"], CultureInfo.InvariantCulture);
					styleId = Convert.ToInt32(catalogRow["STYLE"], CultureInfo.InvariantCulture);
				}

				#endregion

				#region Get Options Adaptation

				// The same LCBOT text goes into all three lifecycle slots of DefaultsQuery.
				sqlString = string.Format(CultureInfo.InvariantCulture, DefaultsQuery, lifeCycleBridgeOperator, lifeCycleBridgeOperator, lifeCycleBridgeOperator, catalogItemId);

				command = CreateCommand(sqlString, connection);

				GetDataAdapter(command).Fill(dataSet);

				dataSet.Tables[1].TableName = "Defaults";

				#endregion

				#region Get OptionsAvailable Adaptation

				// The query text comes from GetAvailableOptionsQuery, which a derived class may
				// override.
				sqlString = GetAvailableOptionsQuery(includeInternalUseOptions, lifeCycleBridgeOperator, catalogItemId, catalogEdition, styleId);

				command = CreateCommand(sqlString, connection);

				GetDataAdapter(command).Fill(dataSet);

				dataSet.Tables[2].TableName = "OptionsAvailable";		
 
				// This must run after the rename, because it finds the table by the name
				// OptionsAvailable; it opens a second connection while this one is still held.
				UpdateOptionsAvailabeTableWithImages(ref dataSet, "OptionsAvailable", catalogItemId);

				#endregion

				#region Get Relationship Adaptation

				// Mirrors the options query. For internal use, empty strings go into the join and
				// where slots; otherwise both options of each relationship must be listed for the
				// edition and style.
				if (includeInternalUseOptions)
				{
					sqlString = string.Format(CultureInfo.InvariantCulture, RelationshipsQuery, lifeCycleBridgeOperator, string.Empty, catalogItemId, string.Empty);
				}
				else
				{
					string externalWhereClause = string.Format(CultureInfo.InvariantCulture, RelationshipsQueryExternalWhereClause, catalogEdition, styleId);
					sqlString = string.Format(CultureInfo.InvariantCulture, RelationshipsQuery, lifeCycleBridgeOperator, RelationshipsQueryExternalJoinClause, catalogItemId,
											  externalWhereClause);
				}

				command = CreateCommand(sqlString, connection);

				// Of the batch, only the final SELECT returns rows, so this Fill adds one table.
				GetDataAdapter(command).Fill(dataSet);

				dataSet.Tables[3].TableName = "Relationships";

				#endregion

				#region Get SelectionLimit Adaptation

				sqlString = string.Format(CultureInfo.InvariantCulture, SelectionLimitsQuery, lifeCycleBridgeOperator, catalogItemId);

				command = CreateCommand(sqlString, connection);

				GetDataAdapter(command).Fill(dataSet);

				dataSet.Tables[4].TableName = "SelectionLimits";

				#endregion

				#region Get OptionAlert Adaptation

				sqlString = string.Format(CultureInfo.InvariantCulture, OptionAlertsQuery, lifeCycleBridgeOperator, catalogItemId);

				command = CreateCommand(sqlString, connection);

				GetDataAdapter(command).Fill(dataSet);

				dataSet.Tables[5].TableName = "OptionAlerts";

				#endregion

				#region Get OptionExcludesBasedOnDesign Adaptation

				sqlString = string.Format(CultureInfo.InvariantCulture, OptionExcludesBasedOnDesignGroupQuery, lifeCycleBridgeOperator, catalogItemId, designGroupId);

				command = CreateCommand(sqlString, connection);

				GetDataAdapter(command).Fill(dataSet);

				dataSet.Tables[6].TableName = "OptionExcludesBasedOnDesign";

				#endregion

				#region Get CatalogOptionInfo Adaptation

				sqlString = string.Format(CultureInfo.InvariantCulture, CatalogOptionInfoQuery, catalogItemId);

				command = CreateCommand(sqlString, connection);

				GetDataAdapter(command).Fill(dataSet);

				dataSet.Tables[7].TableName = "CatalogOptionInfo";

				#endregion
			}
			finally
			{
				ReleaseConnection(connection);
			}

			return dataSet;
		}

		/// <summary>
		/// Adds an ImageData column to the named table, typed like the image column of the image
		/// query. It then copies each image row's data into every row whose OptionID matches that
		/// row's ProductOptionID. Options with no image keep DBNull, and if several image rows
		/// share an option id, the last one read wins. A second call on the same table throws,
		/// because adding the column fails on the existing name.
		/// </summary>
		private void UpdateOptionsAvailabeTableWithImages(ref DataSet dsOptionSelectionData, string tableName, int catalogItem)
		{
			DataSet dsTemp = new DataSet("ImageData") { Locale = CultureInfo.InvariantCulture };
			IDbConnection connection = EstablishConnection();
			try
			{
				string sqlString = string.Format(CultureInfo.InvariantCulture, GetOptionsAvailableImagesQuery, catalogItem.ToString(CultureInfo.InvariantCulture));

				IDbCommand command = CreateCommand(sqlString, connection);
				GetDataAdapter(command).Fill(dsTemp);

				dsOptionSelectionData.Tables[tableName].Columns.Add(dsTemp.Tables[0].Columns["ImageData"].ColumnName, dsTemp.Tables[0].Columns["ImageData"].DataType);
				
				foreach (DataRow dr in dsTemp.Tables[0].Rows)
				{
					// The filter is built from the id's text, for example ProductOptionID 12 gives
					// OptionID = 12, and is matched against the OptionID column returned by
					// OptionsQuery.
					DataRow[] optionsAvailableArray = dsOptionSelectionData.Tables[tableName].Select(string.Format(CultureInfo.InvariantCulture, "OptionID = {0}", dr["ProductOptionID"].ToString()));				

					foreach (DataRow optionsAvailable in optionsAvailableArray)
					{
						optionsAvailable["ImageData"] = dr["ImageData"];
					}
				}
			}
			finally
			{
				ReleaseConnection(connection);
			}
		}

		/// <summary>
		/// Returns the reader open, as the other reader methods here do;
		/// TranslateCircuitFeaturePackageFromOptionLookup shows the pattern of disposing such a
		/// reader with using.
		/// </summary>
		public IDataReader GetSingleOption(int optionID)
		{
			string strSqlStatement = string.Format(CultureInfo.InvariantCulture, GET_SINGLE_OPTION, optionID);
			return CreateDataReader(strSqlStatement, CommandBehavior.SingleResult);
		}

		public IDataReader GetCircuitFeaturesWithinCircuitFeaturePackage(int circuitFeaturePackageID)
		{
			string strSqlStatement = string.Format(CultureInfo.InvariantCulture, GET_CIRCUITFEATURES_FROM_CIRCUITFEATUREPACKAGE, circuitFeaturePackageID);
			return CreateDataReader(strSqlStatement);
		}

		public IDataReader GetOptionBase64Image(int optionID)
		{
			string strSqlStatement = string.Format(CultureInfo.InvariantCulture, OPTION_IMAGE, optionID);
			return CreateDataReader(strSqlStatement, CommandBehavior.SingleResult);
		}

		/// <summary>
		/// optionValueIDs is a comma-separated id list. ToIntegerList parses every item before it
		/// reaches the IN list, so "3, '8'" becomes 3,8, and a non-numeric item throws before any
		/// connection is opened. The returned table stays inside its DataSet under the name
		/// OptionPropertyImage.
		/// </summary>
		public DataTable GetOptionPropertyImages(string optionValueIDs)
		{
			DataSet ds = new DataSet { Locale = CultureInfo.InvariantCulture };
			string strSqlStatement = string.Format(CultureInfo.InvariantCulture, OPTION_PROPERTY_IMAGES, ToIntegerList(optionValueIDs));
			
			IDbConnection connection = EstablishConnection();

			try
			{
				IDbCommand command = CreateCommand(strSqlStatement, connection);

				GetDataAdapter(command).Fill(ds);

				ds.Tables[0].TableName = "OptionPropertyImage";
			}
			finally
			{
				ReleaseConnection(connection);
			}
			return ds.Tables[0];
		}

		public IDataReader GetOptionsForGroup(int groupID)
		{
			// The group id is formatted as invariant text and appended after the common select.
			string strSqlStatement = SQL_SELECTCLAUSECOMMON + string.Format(CultureInfo.InvariantCulture, SQL_WHERECLAUSE_GETOPTIONSFORGROUP, groupID.ToString(CultureInfo.InvariantCulture));

			return CreateDataReader(strSqlStatement);
		}

		public IDataReader GetOptionByOptionAbbreviation(string optionAbbreviation)
		{
			// Each double quote is doubled so the value stays inside the double-quoted literal,
			// for example A"B becomes A""B. A null abbreviation stays null and formats as an empty
			// value.
			string escapedAbbreviation = optionAbbreviation == null ? null : optionAbbreviation.Replace("\"", "\"\"");
			string strSqlStatement = SQL_SELECTCLAUSECOMMON + string.Format(CultureInfo.InvariantCulture, SQL_WHERECLAUSE_GETOPTIONBYOPTIONABBREVIATION, escapedAbbreviation);

			return CreateDataReader(strSqlStatement, CommandBehavior.SingleResult);
		}

		/// <summary>
		/// Uses the common select with no WHERE, so it returns every option row.
		/// </summary>
		public IDataReader GetAllOptions()
		{
			return CreateDataReader(SQL_SELECTCLAUSECOMMON);
		}

		public DataTable SortListOfOptions(string commaSeparatedListOfAbbreviations)
		{
			// This DataSet uses the current UI culture rather than the invariant culture used
			// elsewhere, so string comparisons in Select and sorting on the returned table follow
			// the user's culture.
			DataSet ds = new DataSet { Locale = CultureInfo.CurrentUICulture };

			// For example, the input ABC, 'D''E' becomes 'ABC','D''E'.
			string strSqlStatement = string.Format(CultureInfo.InvariantCulture, SQL_SORT_LIST_OF_OPTIONS, ToQuotedLiteralList(commaSeparatedListOfAbbreviations));

			IDbConnection connection = EstablishConnection();

			try
			{
				IDbCommand command = CreateCommand(strSqlStatement, connection);

				GetDataAdapter(command).Fill(ds);

				ds.Tables[0].TableName = "RowsForSorting";
			}
			finally
			{
				ReleaseConnection(connection);
			}

			return ds.Tables[0];
		}

		/// <summary>
		/// Looks up one part number for the instrument matrix, product line, case color option and
		/// design group. It returns string.Empty when no row matches, when the value is NULL, or
		/// when the query fails.
		/// </summary>
		public string GetPartNumber(AudiologyInstrumentConfig aiConfig, int caseColorOptionID)
		{
			string partNumber = string.Empty;
			string isQuery;
			// A null or empty slope is matched with IS NULL, because an equals comparison with
			// NULL never matches in SQL. Otherwise the slope is wrapped in double quotes with
			// inner quotes doubled, so a slope of 5" gives ="5""".
			if (String.IsNullOrEmpty(aiConfig.Matrix.Slope))
			{
				isQuery = "IS NULL ";
			}
			else
			{
				isQuery = "=\"" + aiConfig.Matrix.Slope.Replace("\"", "\"\"") + "\"";
			}

			string strSqlStatement = string.Format(CultureInfo.InvariantCulture, SQL_PARTNUMBER, 
				aiConfig.ProductFamilyID, aiConfig.StyleID, aiConfig.Matrix.Output, aiConfig.Matrix.Gain, 
				isQuery, aiConfig.ProductLineIncludeID, caseColorOptionID, aiConfig.DesignGroupID);
 
			IDbConnection connection = EstablishConnection();

			try
			{
				IDbCommand command = CreateCommand(strSqlStatement, connection);

				// ExecuteScalar takes the first column of the first row. With no row it returns
				// null, which passes the DBNull check; the ToString call then throws, and the
				// empty catch leaves partNumber empty, the same result as a NULL value.
				object queryResult = command.ExecuteScalar();

				if (queryResult != DBNull.Value)
				{
					partNumber = queryResult.ToString();
				}

			}
			catch (Exception)
			{
			}
			finally
			{
				ReleaseConnection(connection);
			}
			return partNumber;
		}

		/// <summary>
		/// The option ids pass through ToIntegerList, and the query yields one row per circuit
		/// feature linked to any of the options.
		/// </summary>
		public IDataReader GetCircuitFeatureIDsFromOptionIDs(string commaSeparatedOptionIDList)
		{
			string strSqlStatement = string.Format(CultureInfo.InvariantCulture, @"SELECT CIRCUITOPTION.CIRCUITFEATURE FROM CIRCUITOPTION WHERE CIRCUITOPTION.PRODUCTOPTION IN ({0})", ToIntegerList(commaSeparatedOptionIDList));

			return CreateDataReader(strSqlStatement, CommandBehavior.SingleResult);
		}

		/// <summary>
		/// Null or empty input is returned unchanged. Otherwise each item is trimmed of whitespace
		/// and of single and double quotes, parsed as an integer and rejoined, so " '12', \"7\" ,3"
		/// gives 12,7,3. Any item that is not an integer, including the empty one in 1,,2, makes
		/// int.Parse throw, so the returned text holds only integers separated by commas.
		/// </summary>
		private static string ToIntegerList(string commaSeparatedList)
		{
			if (string.IsNullOrEmpty(commaSeparatedList))
			{
				return commaSeparatedList;
			}

			string[] items = commaSeparatedList.Split(',');
			int[] values = new int[items.Length];

			for (int i = 0; i < items.Length; i++)
			{
				values[i] = int.Parse(items[i].Trim(' ', '\t', '\r', '\n', '\'', '"'), NumberStyles.Integer, CultureInfo.InvariantCulture);
			}

			return ConvertArrayToCommaSeperatedList(values);
		}

		/// <summary>
		/// Null or empty input is returned unchanged. Each comma-separated item is trimmed. If it
		/// is wrapped in matching single or double quotes, those quotes are removed and doubled
		/// inner quotes of the same kind are undone. Every single quote is then doubled and the
		/// value is wrapped in single quotes, so "F", 'D''E', G becomes 'F','D''E','G'. Splitting
		/// happens on every comma, so a comma inside quotes still splits the item.
		/// </summary>
		private static string ToQuotedLiteralList(string commaSeparatedList)
		{
			if (string.IsNullOrEmpty(commaSeparatedList))
			{
				return commaSeparatedList;
			}

			StringBuilder sb = new StringBuilder();

			foreach (string item in commaSeparatedList.Split(','))
			{
				string value = item.Trim();
				if (value.Length >= 2 && (value[0] == '\'' || value[0] == '"') && value[value.Length - 1] == value[0])
				{
					char quote = value[0];
					value = value.Substring(1, value.Length - 2).Replace(new string(quote, 2), new string(quote, 1));
				}

				if (sb.Length > 0)
				{
					sb.Append(',');
				}
				sb.Append('\'').Append(value.Replace("'", "''")).Append('\'');
			}

			return sb.ToString();
		}

		/// <summary>
		/// Joins the integers with commas and no spaces using invariant digits; an empty array
		/// gives an empty string.
		/// </summary>
		private static string ConvertArrayToCommaSeperatedList(int[] intArray)
		{
			StringBuilder sb = new StringBuilder();

			foreach (int i in intArray)
			{
				sb.AppendFormat(CultureInfo.InvariantCulture, @"{0}{1}", sb.Length > 0 ? @"," : @"", i.ToString(CultureInfo.InvariantCulture));
			}

			return sb.ToString();
		}

		/// <summary>
		/// The query finds packages that contain all N given features and have exactly N items in
		/// total, an exact set match. For features 4 and 9, a package holding 4 and 9 matches, one
		/// holding 4, 9 and 11 fails the inner count of 3, and one holding only 4 fails the outer
		/// count of 1. N is the array length, so a repeated id counts twice even though IN matches
		/// it once. SingleRow asks the provider for only the first package.
		/// </summary>
		public IDataReader GetCircuitFeaturePackageIDFromCircuitFeatureIDs(int[] circuitFeatureIDs)
		{
			const string SQL_CIRCUIT_FEATURE_PACKAGES = @"SELECT CIRCUITFEATUREPACKAGE
				FROM
				(
				  SELECT CIRCUITFEATUREPACKAGE
				  FROM CIRCUITFEATUREPACKAGEITEM
				  WHERE CIRCUITFEATURE IN ({0})
				) A
				WHERE CIRCUITFEATUREPACKAGE IN (
					SELECT CIRCUITFEATUREPACKAGE
					FROM CIRCUITFEATUREPACKAGEITEM
					GROUP BY CIRCUITFEATUREPACKAGE
					HAVING COUNT(*) = {1}
				) 
				GROUP BY CIRCUITFEATUREPACKAGE
				HAVING COUNT(*) = {1}";

			string strSqlStatement = string.Format(CultureInfo.InvariantCulture, SQL_CIRCUIT_FEATURE_PACKAGES, ConvertArrayToCommaSeperatedList(circuitFeatureIDs), circuitFeatureIDs.Length);

			return CreateDataReader(strSqlStatement, CommandBehavior.SingleRow);
		}

		/// <summary>
		/// Returns the actual package from the exception table for this family, style and mapped
		/// package, or the mapped package id unchanged when no exception row exists; the using
		/// block disposes the reader after the value is computed.
		/// </summary>
		public int TranslateCircuitFeaturePackageFromOptionLookup(int productFamilyID, int styleID, int mappedCircuitFeaturePackageID)
		{
			string strSqlStatement = string.Format(CultureInfo.InvariantCulture, @"SELECT CIRCUITOPTIONTOCFPEXCEPTION.ACTUALCIRCUITFEATUREPACKAGE FROM CIRCUITOPTIONTOCFPEXCEPTION WHERE CIRCUITOPTIONTOCFPEXCEPTION.PRODUCTFAMILY={0} AND CIRCUITOPTIONTOCFPEXCEPTION.STYLE={1} AND CIRCUITOPTIONTOCFPEXCEPTION.MAPPEDCIRCUITFEATUREPACKAGE={2}", productFamilyID, styleID, mappedCircuitFeaturePackageID);

			using (IDataReader reader = CreateDataReader(strSqlStatement, CommandBehavior.SingleResult))
			{
				return reader.Read() ? Convert.ToInt32(reader.GetValue(0), CultureInfo.InvariantCulture) : mappedCircuitFeaturePackageID;
			}
		}

		/// <summary>
		/// Picks the value for the CATALOGEDITION filter from the product family: 909 gives 13,
		/// families matching either of the two ProductFamily checks give 26, and all others give 1.
		/// It then returns, in a table named Defaults, the distinct default-package options of the
		/// matching instrument that also have a circuit option row; no lifecycle filter is applied
		/// here.
		/// </summary>
		public DataSet GetDefaultOptions(int ProductFamilyID, int StyleID, int PeakOutput, int Gain, string Slope)
		{
			int productLine = 1;
			if (ProductFamilyID == 909)
			{
				productLine = 13;
			}
			else if (((ProductFamily)ProductFamilyID).IsTopazFourMandarinProductFamily() ||
				((ProductFamily)ProductFamilyID).IsIbexMandarinProductFamily())
			{
				productLine = 26;
			}

			DataSet dataSet = new DataSet { Locale = CultureInfo.InvariantCulture };

			IDbConnection connection = EstablishConnection();
			try
			{
				// Slot {4} receives either IS NULL or ='slope' with single quotes doubled, for
				// example O'N gives ='O''N', and slot {5} receives the productLine value chosen
				// above.
				string query = string.Format(CultureInfo.InvariantCulture,
					@"SELECT DISTINCT PRODUCTLINEINCLUDE.CATALOGEDITION, HEARINGINSTRUMENT.PRODUCTFAMILY, HEARINGINSTRUMENT.STYLE, PRODUCTOPTION.CODE, CIRCUITOPTION.PRODUCTOPTION AS PRODUCTOPTION, HEARINGINSTRUMENT.PEAKOUTPUT, HEARINGINSTRUMENT.GAIN, HEARINGINSTRUMENT.SLOPE
				FROM (PRODUCTOPTION INNER JOIN ((PRODUCTLINEINCLUDE INNER JOIN (HEARINGINSTRUMENT INNER JOIN CATALOGITEM ON HEARINGINSTRUMENT.ID = CATALOGITEM.HEARINGINSTRUMENT) ON PRODUCTLINEINCLUDE.ID = CATALOGITEM.PRODUCTLINE) INNER JOIN (DEFAULTPACKAGEMAP INNER JOIN DEFAULTPACKAGEITEM ON DEFAULTPACKAGEMAP.DEFAULTPACKAGE = DEFAULTPACKAGEITEM.DEFAULTPACKAGE) ON CATALOGITEM.ID = DEFAULTPACKAGEMAP.CATALOGITEM) ON PRODUCTOPTION.ID = DEFAULTPACKAGEITEM.PRODUCTOPTION) INNER JOIN CIRCUITOPTION ON PRODUCTOPTION.ID = CIRCUITOPTION.PRODUCTOPTION
				WHERE (((PRODUCTLINEINCLUDE.CATALOGEDITION)={5}) AND ((HEARINGINSTRUMENT.PRODUCTFAMILY)={0}) AND ((HEARINGINSTRUMENT.STYLE)={1}) AND ((HEARINGINSTRUMENT.PEAKOUTPUT)={2}) AND ((HEARINGINSTRUMENT.GAIN)={3}) AND ((HEARINGINSTRUMENT.SLOPE){4}))",
					ProductFamilyID, StyleID, PeakOutput, Gain, String.IsNullOrEmpty(Slope) ? " IS NULL" : "='" + Slope.Replace("'", "''") + "'", productLine);

				IDbCommand command = CreateCommand(query, connection);

				GetDataAdapter(command).Fill(dataSet);

				dataSet.Tables[0].TableName = "Defaults";
			}
			finally
			{
				ReleaseConnection(connection);
			}

			return dataSet;
		}

		/// <summary>
		/// The round-trip "O" format writes the full date and time with fractional seconds, plus Z
		/// or an offset when the value's kind is Utc or Local. LCBOT places the result inside
		/// single quotes and compares it with STARTDATE.
		/// </summary>
		protected virtual string FormatDateTime(DateTime dateTime)
		{
			return dateTime.ToString("O", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Fills OptionsQuery. For internal use, empty strings go into the join and where slots, so
		/// no external filter applies; otherwise the where clause is first formatted with the
		/// edition and style, and then both clauses go into slots {1} and {3}.
		/// </summary>
		protected virtual String GetAvailableOptionsQuery(bool includeInternalUseOptions, string lcstring, int catalogItemId, int catalogEditionId, int styleId)
		{
			if (includeInternalUseOptions)
			{
				return string.Format(CultureInfo.InvariantCulture, OptionsQuery, lcstring, string.Empty, catalogItemId, string.Empty);
			}

			string externalWhereClause = string.Format(CultureInfo.InvariantCulture,
										OptionsQueryExternalWhereClause, catalogEditionId, styleId);
			return string.Format(CultureInfo.InvariantCulture,
								 OptionsQuery, lcstring, OptionsQueryExternalJoinClause, catalogItemId, externalWhereClause);
		}

		/// <summary>
		/// For each lifecycle, the inner query takes the highest priority among its start rows
		/// dated on or before {0}, also counting category 1 rows regardless of date. A category 1
		/// row that starts after {0} is scored as 5 instead of its own priority. That priority is
		/// mapped back to a category and then to order types. A lifecycle is kept when its category
		/// maps to order type {1}, or when it has no qualifying start row and so a null priority.
		/// </summary>
		private String LCBOT = @"SELECT LIFECYCLE.ID AS LIFECYCLEID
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
						WHERE LIFECYCLECATEGORYORDERTYPEMAP.ORDERTYPE={1} OR LCS.PRIORITY Is NULL";
	}
}
