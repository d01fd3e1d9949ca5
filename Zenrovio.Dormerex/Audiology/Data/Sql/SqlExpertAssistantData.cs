/*
 * Reads expert-assistant data for a product family, style and circuit feature package: categories,
 * complaints, the action graph of one complaint start, and raw product-complaint map rows. Each
 * public method formats integer IDs into fixed SQL strings and opens one connection through the
 * base class. It fills a single invariant-culture DataSet with one or more queries and releases
 * the connection in a finally block. Each table is renamed right after its Fill, and the fixed
 * indexes used for renaming depend on each Fill adding exactly one new table. Complaints is a
 * virtual property, so a derived class can replace the complaint query while the other SQL stays
 * fixed.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Data;
using System.Globalization;

using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Framework.Data.Sql;

namespace Zenrovio.Dormerex.Audiology.Data.Sql
{
    [ObfuscationAttribute(Exclude = true, ApplyToMembers = false)]
    [Serializable()]
    public abstract class SqlExpertAssistantData : SqlGenericDataBase, IExpertAssistantData
	{
		#region Fields
        /// <summary>
        /// Returns distinct categories that have at least one complaint whose start row is mapped
        /// to family {0}, style {1} and package {2}. The inner joins drop categories that have no
        /// such mapping, and DISTINCT folds the duplicates caused by several matching complaints.
        /// </summary>
        private const string CATEGORIES = "SELECT DISTINCT ExpertCategory.ID AS ID, ExpertCategory.Name AS NAME FROM ((ExpertComplaint INNER JOIN (ExpertCategory INNER JOIN ExpertComplaintCategory ON ExpertCategory.ID = ExpertComplaintCategory.ExpertCategory) ON ExpertComplaint.ID = ExpertComplaintCategory.ExpertComplaint) INNER JOIN ExpertComplaintStart ON ExpertComplaint.ID = ExpertComplaintStart.ExpertComplaint) INNER JOIN ExpertProductComplaintMap ON ExpertComplaintStart.ID = ExpertProductComplaintMap.ExpertComplaintStart WHERE (((ExpertProductComplaintMap.PRODUCTFAMILY)={0}) AND ((ExpertProductComplaintMap.STYLE)={1}) AND ((ExpertProductComplaintMap.CIRCUITFEATUREPACKAGE)={2}))";
        /// <summary>
        /// Returns the action instances of complaint start {0}, each with its action name, instance
        /// number and the instance to follow on failure.
        /// </summary>
        private const string COMPLAINTACTIONS_INSTANCES = "SELECT ExpertActionInstance.ID AS ID, ExpertActionInstance.ExpertComplaintStart AS ExpertComplaintStart, ExpertActionInstance.ExpertAction AS ExpertAction, ExpertActionInstance.ActionInstanceNumber AS ActionInstanceNumber, ExpertActionInstance.NextActionInstanceOnFailure AS NextActionInstanceOnFailure, ExpertAction.Name AS Name FROM ExpertAction INNER JOIN ExpertActionInstance ON ExpertAction.ID = ExpertActionInstance.ExpertAction WHERE (((ExpertActionInstance.ExpertComplaintStart)={0}))";
        /// <summary>
        /// Returns the functions attached to the action instances of complaint start {0}. They are
        /// sorted by CallOrder across all instances, not grouped per instance.
        /// </summary>
        private const string COMPLAINTACTIONS_INSTANCE_FUNCTIONS = "SELECT ExpertActionInstanceFunction.ID AS ID, ExpertActionInstanceFunction.ExpertFunction AS ExpertFunction, ExpertActionInstanceFunction.ExpertActionInstance AS ExpertActionInstance, ExpertActionInstanceFunction.CallOrder AS CallOrder FROM ExpertActionInstance INNER JOIN ExpertActionInstanceFunction ON ExpertActionInstance.ID = ExpertActionInstanceFunction.ExpertActionInstance WHERE (((ExpertActionInstance.ExpertComplaintStart)={0})) ORDER BY ExpertActionInstanceFunction.CallOrder";
        /// <summary>
        /// Returns the parameter values of those functions, linked back through
        /// ExpertActionInstanceFunction and sorted by the parameter's ParameterOrder.
        /// </summary>
        private const string COMPLAINTACTIONS_FUNCTION_PARAM_VALUES = "SELECT ExpertFunctionParameterValue.ID AS ID, ExpertFunctionParameterValue.ExpertActionInstanceFunction AS ExpertActionInstanceFunction, ExpertFunctionParameterValue.ExpertFunctionParameter ExpertFunctionParameter, ExpertFunctionParameterValue.ParameterValue AS ParameterValue FROM ExpertFunctionParameter INNER JOIN (ExpertActionInstance INNER JOIN (ExpertActionInstanceFunction INNER JOIN ExpertFunctionParameterValue ON ExpertActionInstanceFunction.ID = ExpertFunctionParameterValue.ExpertActionInstanceFunction) ON ExpertActionInstance.ID = ExpertActionInstanceFunction.ExpertActionInstance) ON ExpertFunctionParameter.ID = ExpertFunctionParameterValue.ExpertFunctionParameter WHERE (((ExpertActionInstance.ExpertComplaintStart)={0})) ORDER BY ExpertFunctionParameter.ParameterOrder";
        /// <summary>
        /// Returns the responses of those action instances with their next instance and undo flag,
        /// sorted by the response's SortOrder.
        /// </summary>
        private const string COMPLAINTACTIONS_INSTANCE_RESPONSES = "SELECT ExpertActionInstanceResponse.ID AS ID, ExpertActionInstanceResponse.ExpertActionInstance AS ExpertActionInstance, ExpertActionInstanceResponse.ExpertResponse AS ExpertResponse, ExpertActionInstanceResponse.NextExpertActionInstance AS NextExpertActionInstance, ExpertActionInstanceResponse.UndoLastAction AS UndoLastAction, ExpertResponse.SortOrder AS SortOrder, ExpertResponse.Name AS Name FROM ExpertResponse INNER JOIN (ExpertActionInstance INNER JOIN ExpertActionInstanceResponse ON ExpertActionInstance.ID = ExpertActionInstanceResponse.ExpertActionInstance) ON ExpertResponse.ID = ExpertActionInstanceResponse.ExpertResponse WHERE (((ExpertActionInstance.ExpertComplaintStart)={0})) ORDER BY ExpertResponse.SortOrder";
        /// <summary>
        /// Returns the map rows for one family {0}, style {1} and package {2} without any joins.
        /// </summary>
        private const string PRODUCT_COMPLAINT_MAP = "SELECT EXPERTPRODUCTCOMPLAINTMAP.ID AS ID, EXPERTPRODUCTCOMPLAINTMAP.PRODUCTFAMILY AS PRODUCTFAMILY, EXPERTPRODUCTCOMPLAINTMAP.EXPERTCOMPLAINTSTART AS EXPERTCOMPLAINTSTART, EXPERTPRODUCTCOMPLAINTMAP.STYLE AS STYLE, EXPERTPRODUCTCOMPLAINTMAP.CIRCUITFEATUREPACKAGE AS CIRCUITFEATUREPACKAGE FROM EXPERTPRODUCTCOMPLAINTMAP WHERE (((EXPERTPRODUCTCOMPLAINTMAP.PRODUCTFAMILY)={0}) AND ((EXPERTPRODUCTCOMPLAINTMAP.STYLE)={1}) AND ((EXPERTPRODUCTCOMPLAINTMAP.CIRCUITFEATUREPACKAGE)={2}))";
        /// <summary>
        /// The LEFT JOIN keeps complaints that have no audio file, leaving EXPERTAUDIOFILE null. A
        /// complaint with several categories or starts yields one row per combination. The
        /// placeholders follow the same family, style, package order as CATEGORIES.
        /// </summary>
        protected virtual string Complaints {
            get { return "SELECT EXPERTCOMPLAINT.ID AS ID\r\n\t\t\t\t\t\t\t, EXPERTCOMPLAINT.NAME AS NAME\r\n\t\t\t\t\t\t\t, EXPERTCOMPLAINTCATEGORY.EXPERTCATEGORY AS EXPERTCATEGORY\r\n\t\t\t\t\t\t\t, EXPERTCOMPLAINTSTART.FIRSTEXPERTACTIONINSTANCE AS FIRSTEXPERTACTIONINSTANCE\r\n\t\t\t\t\t\t\t, EXPERTCOMPLAINTSTART.ID AS COMPLAINTSTARTID\r\n\t\t\t\t\t\t\t, EXPERTAUDIOFILE.NAME AS EXPERTAUDIOFILE\r\n\t\t\t\t\t\tFROM EXPERTCOMPLAINT\r\n\t\t\t\t\t\tLEFT JOIN EXPERTAUDIOFILE ON EXPERTCOMPLAINT.EXPERTAUDIOFILE = EXPERTAUDIOFILE.ID\r\n\t\t\t\t\t\tINNER JOIN EXPERTCOMPLAINTCATEGORY ON EXPERTCOMPLAINT.ID = EXPERTCOMPLAINTCATEGORY.EXPERTCOMPLAINT\r\n\t\t\t\t\t\tINNER JOIN EXPERTCOMPLAINTSTART ON EXPERTCOMPLAINT.ID = EXPERTCOMPLAINTSTART.EXPERTCOMPLAINT\r\n\t\t\t\t\t\tINNER JOIN EXPERTPRODUCTCOMPLAINTMAP ON EXPERTCOMPLAINTSTART.ID = EXPERTPRODUCTCOMPLAINTMAP.EXPERTCOMPLAINTSTART\r\n\t\t\t\t\t\tWHERE EXPERTPRODUCTCOMPLAINTMAP.PRODUCTFAMILY={0}\r\n\t\t\t\t\t\t\tAND EXPERTPRODUCTCOMPLAINTMAP.STYLE={1}\r\n\t\t\t\t\t\t\tAND EXPERTPRODUCTCOMPLAINTMAP.CIRCUITFEATUREPACKAGE={2}"; }
        }
		#endregion
		

		#region IExpertAssistantData Members

        /// <summary>
        /// Returns two tables, Categories at index 0 and Complaints at index 1, filtered by the
        /// same three IDs over one connection.
        /// </summary>
        public DataSet GetCategoriesAndComplaints(int productFamilyID, int styleID, int circuitFeaturePkgID)
		{
			DataSet set = new DataSet();
            set.Locale = CultureInfo.InvariantCulture;
			string query = string.Empty;

			IDbConnection connection = EstablishConnection();
			try
			{
				query = string.Format(CultureInfo.InvariantCulture, CATEGORIES, productFamilyID, styleID, circuitFeaturePkgID);
				IDbCommand command = CreateCommand(query, connection);
				GetDataAdapter(command).Fill(set);
				// Renaming matters as well as labelling. With the adapter's default table name, a
				// second Fill into the same DataSet would otherwise add rows to this table instead
				// of creating index 1.
				set.Tables[0].TableName = "Categories";

				// The virtual property is used here, so an override changes only the complaint
				// query.
				query = string.Format(CultureInfo.InvariantCulture, Complaints, productFamilyID, styleID, circuitFeaturePkgID);
				command= CreateCommand(query, connection);
				GetDataAdapter(command).Fill(set);
				// The index is 1 only because exactly one table existed before this Fill.
				set.Tables[1].TableName = "Complaints";
			}
			finally
			{
				ReleaseConnection(connection);
			}

			return set;
		}


        /// <summary>
        /// Loads the whole action graph of one complaint start as four tables, ActionInstances,
        /// ActionInstanceFunctions, FunctionParameterValues and ActionInstanceResponses. The tables
        /// are linked only by their ID columns.
        /// </summary>
        public DataSet GetComplaintActions(int complaintStartID)
		{
			string query = string.Empty;
			DataSet set = new DataSet();
            set.Locale = CultureInfo.InvariantCulture;
		
			IDbConnection connection = EstablishConnection();
			
			try
			{
				query = string.Format(CultureInfo.InvariantCulture, COMPLAINTACTIONS_INSTANCES, complaintStartID);
				IDbCommand command = CreateCommand(query, connection);
				GetDataAdapter(command).Fill(set);
				set.Tables[0].TableName = "ActionInstances";

				// The four queries must keep this order, because each rename uses the fixed index
				// that the previous fills leave free.
				query = string.Format(CultureInfo.InvariantCulture, COMPLAINTACTIONS_INSTANCE_FUNCTIONS, complaintStartID);
				command = CreateCommand(query, connection);
				GetDataAdapter(command).Fill(set);
				set.Tables[1].TableName = "ActionInstanceFunctions";

				query = string.Format(CultureInfo.InvariantCulture, COMPLAINTACTIONS_FUNCTION_PARAM_VALUES, complaintStartID);
				command = CreateCommand(query, connection);
				GetDataAdapter(command).Fill(set);
				set.Tables[2].TableName = "FunctionParameterValues";

				query = string.Format(CultureInfo.InvariantCulture, COMPLAINTACTIONS_INSTANCE_RESPONSES, complaintStartID);
				command = CreateCommand(query, connection);
				GetDataAdapter(command).Fill(set);
				// At this point the DataSet holds exactly four tables, at indexes 0 to 3.
				set.Tables[3].TableName = "ActionInstanceResponses";
			}
			finally
			{
				ReleaseConnection(connection);
			}

			return set;
		}



        /// <summary>
        /// This single-query counterpart to the category lookup returns the raw map rows for the
        /// three IDs as one table.
        /// </summary>
        public DataSet GetProductComplaintMap(int productFamilyID, int styleID, int circuitFeaturePkgID)
		{
			DataSet set = new DataSet();
            set.Locale = CultureInfo.InvariantCulture;
			string query = string.Empty;
			
			query = string.Format(CultureInfo.InvariantCulture, PRODUCT_COMPLAINT_MAP, productFamilyID, styleID, circuitFeaturePkgID);

			IDbConnection connection = EstablishConnection();
			
			try
			{

				IDbCommand command = CreateCommand(query, connection);
				GetDataAdapter(command).Fill(set);
				// The table is named ProductComplaintMap so callers can look it up by name rather
				// than by index.
				set.Tables[0].TableName = "ProductComplaintMap";
			}
			finally
			{
				ReleaseConnection(connection);
			}	
			
			return set;
		}

		#endregion
	}
}
