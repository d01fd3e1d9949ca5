/*
 * Looks up engineering instruments, firmware, platforms, parts and feature packages by filling
 * fixed SQL templates with integer or string values and running them through the base class's
 * CreateDataReader and ExecuteScalarQuery helpers. The identity lookups chain together: an
 * instrument ID is resolved to firmware and platform fields, and those fields are resolved to a
 * platform-firmware-revision ID, which GetNewFirmwareFeaturePackageID also needs before it
 * searches for a matching feature package. The two identity lookups memoize every result, misses
 * included, in per-instance ListDictionary caches that are never cleared in this class. Methods
 * returning IDataReader hand the open reader to the caller, while the others close their reader in
 * a finally block.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using System.Collections.Specialized;
using System.Globalization;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Framework.Data.Sql;

namespace Zenrovio.Dormerex.Engineering.Data.Sql
{
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public abstract class SqlEngineeringBuilderData : SqlGenericDataBase, IEngineeringBuilderData
    {
        protected SqlEngineeringBuilderData()
        {

        }

        #region Privates

        /// <summary>
        /// Placeholders are filled positionally as {0} firmware version, {1} firmware revision, {2}
        /// platform version and {3} platform revision, all compared as quoted strings, so the
        /// argument order in the string.Format call must match this mapping.
        /// </summary>
        private const String LOCATE_PLATFORMFIRMWAREREVISIONID_FROM_IDENTITY = "SELECT PLATFORMFIRMWAREREVISION.ID\r\n\t\t\t\tFROM PLATFORMFIRMWAREREVISION, DSPPLATFORM, PLATFORMREVISION,\r\n\t\t\t\t  FIRMWARE, FIRMWAREREVISION\r\n\t\t\t\tWHERE DSPPLATFORM.ID = PLATFORMREVISION.PLATFORM\r\n\t\t\t\t  AND FIRMWARE.ID = FIRMWAREREVISION.FIRMWARE\r\n\t\t\t\t  AND FIRMWAREREVISION.ID = PLATFORMFIRMWAREREVISION.FIRMWAREREVISION\r\n\t\t\t\t  AND PLATFORMREVISION.ID = PLATFORMFIRMWAREREVISION.PLATFORMREVISION\r\n\t\t\t\t  AND FIRMWARE.PLATFORM = DSPPLATFORM.ID\r\n\t\t\t\t  AND FIRMWARE.VERSION = '{0}'\r\n\t\t\t\t  AND DSPPLATFORM.VERSION = '{2}'\r\n\t\t\t\t  AND PLATFORMREVISION.VERSION = '{3}'\r\n\t\t\t\t  AND FIRMWAREREVISION.VERSION = '{1}'";
        /// <summary>
        /// Cache keyed by the fully formatted query text, so each distinct four-value identity gets
        /// one entry; the boxed value is the found ID or -1 for a miss.
        /// </summary>
        private ListDictionary _identityFieldsToPlatformFirmwareRevisionIDResults = new ListDictionary();

        /// <summary>
        /// Expects one row per instrument, and EngineeringIDToIdentityFields reads the column
        /// aliases by name, so renaming an alias here breaks that reader code.
        /// </summary>
        private const String LOCATE_IDENTITY_FROM_ENGINEERINGINSTRUMENTID_REVISED = "  SELECT \r\n\t\t\t\tFIRMWARE.VERSION AS FIRMWAREID, \r\n\t\t\t\tFIRMWAREREVISION.VERSION AS FIRMWAREREVISION, \r\n\t\t\t\tDSPPLATFORM.VERSION AS PLATFORMID, \r\n\t\t\t\tFIRMWARECONFIGURATION.MODELREVISION AS MODELREVISIONID, \r\n\t\t\t\tINSTRUMENTCONFIGURATION.HARDWARECONFIGURATION AS HARDWARECONFIGURATIONID \r\n\t\t\t\tFROM DSPPLATFORM, INSTRUMENTCONFIGURATION\r\n\t\t\t\tJOIN FIRMWARECONFIGURATION ON FIRMWARECONFIGURATION.ID = INSTRUMENTCONFIGURATION.FIRMWARECONFIGURATION\r\n\t\t\t\tJOIN FIRMWAREREVISION ON FIRMWAREREVISION.ID = FIRMWARECONFIGURATION.FIRMWAREREVISION\r\n\t\t\t\tJOIN FIRMWARE ON (FIRMWARE.ID = FIRMWAREREVISION.FIRMWARE) AND (FIRMWARE.PLATFORM = DSPPLATFORM.ID)\r\n\t\t\t\tJOIN ENGINEERINGINSTRUMENT ON INSTRUMENTCONFIGURATION.ID = ENGINEERINGINSTRUMENT.INSTRUMENTCONFIGURATION\r\n\t\t\t\tWHERE ENGINEERINGINSTRUMENT.ID={0}";

        /// <summary>
        /// {2} sits inside an IN list but receives a single package ID; only the first returned row
        /// is used by IdentifyFieldsToPlatform.
        /// </summary>
        private const String LOCATE_PLATFORM_FROM_PARTIAL_IDENTITY = "SELECT DSPPLATFORM.VERSION as PLATFORMID, PLATFORMREVISION.VERSION as PLATFORMREVISIONID\r\nFROM FIRMWARE, FIRMWAREREVISION, PLATFORMFIRMWAREREVISION, PLATFORMREVISION,\r\n  DSPPLATFORM, MODELPARTPLATFORMREVMAP, MODELPART, MODELPARTPACKAGEITEM\r\nWHERE FIRMWAREREVISION.FIRMWARE = FIRMWARE.ID\r\n  AND PLATFORMFIRMWAREREVISION.FIRMWAREREVISION = FIRMWAREREVISION.ID\r\n  AND PLATFORMFIRMWAREREVISION.PLATFORMREVISION = PLATFORMREVISION.ID\r\n  AND PLATFORMREVISION.PLATFORM = DSPPLATFORM.ID\r\n  AND MODELPARTPLATFORMREVMAP.PLATFORMREVISION = PLATFORMREVISION.ID\r\n  AND MODELPARTPLATFORMREVMAP.MODELPART = MODELPART.ID\r\n  AND MODELPART.ID = MODELPARTPACKAGEITEM.PART\r\n  AND FIRMWARE.VERSION = '{0}'\r\n  AND FIRMWAREREVISION.VERSION = '{1}'\r\n  AND MODELPARTPACKAGEITEM.MODELPARTPACKAGE IN ({2})";

        /// <summary>
        /// {1} receives the integer value of ModelPartType.Shell, limiting the joined parts to the
        /// shell type; the NAME column is parsed into the ShellCode enum.
        /// </summary>
        private const String LOCATE_SHELL_CODE = "SELECT MODELPART.ID, MODELPART.NAME\r\nFROM ENGINEERINGINSTRUMENT, INSTRUMENTCONFIGURATION, HARDWARECONFIGITEM, MODELPARTPACKAGE,\r\n  MODELPART\r\nWHERE ENGINEERINGINSTRUMENT.ID = {0}\r\n  AND MODELPART.ID = MODELPARTPACKAGE.PRIMARYMODELPART\r\n  AND MODELPARTPACKAGE.ID = HARDWARECONFIGITEM.MODELPARTPACKAGE\r\n  AND HARDWARECONFIGITEM.HARDWARECONFIGURATION = INSTRUMENTCONFIGURATION.HARDWARECONFIGURATION \r\n  AND INSTRUMENTCONFIGURATION.ID = ENGINEERINGINSTRUMENT.INSTRUMENTCONFIGURATION\r\n  AND MODELPART.MODELPARTTYPE = {1}";
        /// <summary>
        /// Same result shape as LOCATE_SHELL_CODE but starts from a hardware configuration ID,
        /// skipping the instrument and instrument-configuration joins.
        /// </summary>
        private const String LOCATE_SHELL_CODE_BY_HARDWARE_CONFIG = "SELECT MODELPART.ID, MODELPART.NAME\r\nFROM HARDWARECONFIGITEM, MODELPARTPACKAGE,\r\n  MODELPART\r\nWHERE MODELPART.ID = MODELPARTPACKAGE.PRIMARYMODELPART\r\n  AND MODELPARTPACKAGE.ID = HARDWARECONFIGITEM.MODELPARTPACKAGE\r\n  AND HARDWARECONFIGITEM.HARDWARECONFIGURATION = {0}\r\n  AND MODELPART.MODELPARTTYPE = {1}";
        /// <summary>
        /// Cache keyed by engineering instrument ID; each value is an inner ListDictionary holding
        /// the five identity fields plus the BooleanResult success flag.
        /// </summary>
        private ListDictionary _engineeringIDToIdentifyFieldsResults = new ListDictionary();

        /// <summary>
        /// Features are ordered by ID, so callers iterating the reader see them in ascending
        /// feature order.
        /// </summary>
        private const String LOCATE_FEATURES_QUERY = "SELECT FIRMWAREFEATURE.ID, FIRMWAREFEATURE.NAME\r\nFROM FIRMWAREFEATURE, FIRMWAREFEATUREPACKAGE, ENGINEERINGINSTRUMENT,\r\n  FIRMWAREFEATUREPACKAGEITEM\r\nWHERE ENGINEERINGINSTRUMENT.ID = {0}\r\n  AND ENGINEERINGINSTRUMENT.FIRMWAREFEATUREPACKAGE = FIRMWAREFEATUREPACKAGE.ID\r\n  AND FIRMWAREFEATUREPACKAGE.ID = FIRMWAREFEATUREPACKAGEITEM.FIRMWAREFEATUREPACKAGE\r\n  AND FIRMWAREFEATURE.ID = FIRMWAREFEATUREPACKAGEITEM.FIRMWAREFEATURE\r\nORDER BY FIRMWAREFEATURE.ID";
        private const String LOCATE_FEATURES_BY_PACKAGE_QUERY = "SELECT FIRMWAREFEATURE.ID, FIRMWAREFEATURE.NAME\r\nFROM FIRMWAREFEATURE, FIRMWAREFEATUREPACKAGEITEM\r\nWHERE FIRMWAREFEATUREPACKAGEITEM.FIRMWAREFEATUREPACKAGE = {0}\r\n  AND FIRMWAREFEATURE.ID = FIRMWAREFEATUREPACKAGEITEM.FIRMWAREFEATURE\r\nORDER BY FIRMWAREFEATURE.ID";

        /// <summary>
        /// Columns come back as PARTTYPENAME, NAME and PARTTYPEID, ordered by part type so parts of
        /// the same type are adjacent.
        /// </summary>
        private const String LOCATE_PARTS_BY_ENGINEERINGINSTRUMENTID = "SELECT MPT.NAME as PARTTYPENAME, MP.NAME, MPT.ID as PARTTYPEID\r\nFROM ENGINEERINGINSTRUMENT EI, INSTRUMENTCONFIGURATION IC,\r\n  HARDWARECONFIGITEM HCI,\r\n  MODELPART MP, MODELPARTPACKAGE MPP, MODELPARTTYPE MPT\r\nWHERE  EI.ID={0}\r\n  AND EI.INSTRUMENTCONFIGURATION = IC.ID\r\n  AND IC.HARDWARECONFIGURATION = HCI.HARDWARECONFIGURATION\r\n  AND HCI.MODELPARTPACKAGE = MPP.ID \r\n  AND MPP.PRIMARYMODELPART = MP.ID\r\n  AND MP.MODELPARTTYPE = MPT.ID\r\nORDER BY MP.MODELPARTTYPE\r\n";

        /// <summary>
        /// Same column set and ordering as the instrument-based query, starting directly from the
        /// hardware configuration.
        /// </summary>
        private const String LOCATE_PARTS_BY_HARDWARECONFIGURATIONID = "SELECT MPT.NAME as PARTTYPENAME, MP.NAME, MPT.ID as PARTTYPEID\r\nFROM HARDWARECONFIGITEM HCI,\r\n  MODELPART MP, MODELPARTPACKAGE MPP, MODELPARTTYPE MPT\r\nWHERE HCI.HARDWARECONFIGURATION={0}\r\n  AND HCI.MODELPARTPACKAGE = MPP.ID \r\n  AND MPP.PRIMARYMODELPART = MP.ID\r\n  AND MP.MODELPARTTYPE = MPT.ID\r\nORDER BY MP.MODELPARTTYPE";

        /// <summary>
        /// Linear scan returning the first matching index or -1 when the value is absent; an empty
        /// array gives -1, and a null array throws on Length.
        /// </summary>
        private int intArrayIndexOf(int[] Values, int Value)
        {
            int i = -1;
            int ReturnValue = -1;

            for (i = 0; i < Values.Length; i++)
            {
                if (Values[i] == Value)
                {
                    ReturnValue = i;
                    break;
                }
            }

            return ReturnValue;
        }

        #endregion

        #region IEngineeringData Members

        /// <summary>
        /// Returns the platform-firmware-revision ID for the four identity values, or -1 when no
        /// row matches; an answer is looked up in the database at most once per instance.
        /// </summary>
        public int IdentityFieldsToPlatformFirmwareRevisionID(int FirmwareID, int FirmwareRevision, int PlatformID, int PlatformRevision)
        {
            int ReturnValue = -1;

            String SqlQuery = string.Format(CultureInfo.InvariantCulture,
				LOCATE_PLATFORMFIRMWAREREVISIONID_FROM_IDENTITY, FirmwareID, FirmwareRevision, PlatformID, PlatformRevision);

            // Entries are stored as boxed ints, so the unboxing cast matches what is added below.
            if (_identityFieldsToPlatformFirmwareRevisionIDResults.Contains(SqlQuery))
            {
                return (int)_identityFieldsToPlatformFirmwareRevisionIDResults[SqlQuery];
            }

            object PlatformFirmwareRevisionID = ExecuteScalarQuery(SqlQuery);

            // A null scalar means no matching row, leaving the -1 default in place.
            if (PlatformFirmwareRevisionID != null)
            {
                ReturnValue = Convert.ToInt32(PlatformFirmwareRevisionID, CultureInfo.InvariantCulture);
            }

            // The miss result is cached too, so a later call with the same values returns -1
            // without querying; Add cannot hit a duplicate key in sequential use because Contains
            // was checked first.
            _identityFieldsToPlatformFirmwareRevisionIDResults.Add(SqlQuery, ReturnValue);

            return ReturnValue;
        }

        /// <summary>
        /// Two-step lookup: the instrument supplies firmware ID, firmware revision and platform ID,
        /// while the platform revision comes from the caller; returns -1 if the instrument is not
        /// found or the identity has no match.
        /// </summary>
        public int EngineeringInstrumentIDToPlatformFirmwareRevisionID(int EngineeringInstrumentID, int PlatformRevisionId)
        {
            int ReturnValue = -1;
            int FirmwareID = -1;
            int FirmwareRevision = -1;
            int PlatformID = -1;
            int ModelRevisionID = -1;
            int HardwareConfigurationID = -1;

            // ModelRevisionID and HardwareConfigurationID are filled as a side effect but not used
            // here.
            bool Success = EngineeringIDToIdentityFields(EngineeringInstrumentID, ref FirmwareID, ref FirmwareRevision, ref PlatformID,
                ref ModelRevisionID, ref HardwareConfigurationID);

            if (Success)
            {
                ReturnValue = IdentityFieldsToPlatformFirmwareRevisionID(FirmwareID, FirmwareRevision, PlatformID, PlatformRevisionId);
            }
            
            return ReturnValue;
        }

        /// <summary>
        /// Fills the five ref outputs from the instrument's configuration and returns true when a
        /// row exists; on false the outputs keep whatever the caller passed in.
        /// </summary>
        public bool EngineeringIDToIdentityFields(int EngineeringInstrumentID, ref int FirmwareID, ref int FirmwareRevision, ref int PlatformID,
            ref int ModelRevisionID, ref int HardwareConfigurationID)
        {
            IDataReader dr = null;
            bool ReturnValue = false;
            String SqlQuery;

            // On a cached miss the outputs are overwritten with the values the first caller passed
            // in, not the current caller's; for example, a first call passing -1 values caches
            // -1s, and later callers get those -1s.
            if (_engineeringIDToIdentifyFieldsResults.Contains(EngineeringInstrumentID))
            {
                ListDictionary Results = (ListDictionary)_engineeringIDToIdentifyFieldsResults[EngineeringInstrumentID];

                FirmwareID = (int)Results["FirmwareID"];
                FirmwareRevision = (int)Results["FirmwareRevision"];
                PlatformID = (int)Results["PlatformID"];
                ModelRevisionID = (int)Results["ModelRevisionID"];
                HardwareConfigurationID = (int)Results["HardwareConfigurationID"];
                
                return (bool)Results["BooleanResult"];
            }

            try
            {
                SqlQuery = string.Format(CultureInfo.InvariantCulture,
                    LOCATE_IDENTITY_FROM_ENGINEERINGINSTRUMENTID_REVISED, EngineeringInstrumentID);

                // SingleResult is passed, and only the first row is read even if the joins produce
                // several.
                dr = CreateDataReader(SqlQuery, CommandBehavior.SingleResult);

                if (dr.Read())
                {
                    // Convert.ToInt32 throws InvalidCastException on a DBNull column, so a row
                    // with a null field fails instead of returning false, and nothing is cached
                    // for that call.
                    FirmwareID = Convert.ToInt32(dr["FIRMWAREID"], CultureInfo.InvariantCulture);
                    FirmwareRevision = Convert.ToInt32(dr["FIRMWAREREVISION"], CultureInfo.InvariantCulture);
                    ModelRevisionID = Convert.ToInt32(dr["MODELREVISIONID"], CultureInfo.InvariantCulture);
                    PlatformID = Convert.ToInt32(dr["PLATFORMID"], CultureInfo.InvariantCulture);
                    HardwareConfigurationID = Convert.ToInt32(dr["HARDWARECONFIGURATIONID"], CultureInfo.InvariantCulture);

                    ReturnValue = true;
                }
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }

            // Success and failure are both recorded so repeated lookups of the same instrument
            // skip the database.
            ListDictionary Dictionary = new ListDictionary();
            Dictionary.Add("FirmwareID", FirmwareID);
            Dictionary.Add("FirmwareRevision", FirmwareRevision);
            Dictionary.Add("PlatformID", PlatformID);
            Dictionary.Add("ModelRevisionID", ModelRevisionID);
            Dictionary.Add("HardwareConfigurationID", HardwareConfigurationID);
            Dictionary.Add("BooleanResult", ReturnValue);

            _engineeringIDToIdentifyFieldsResults.Add(EngineeringInstrumentID, Dictionary);

            return ReturnValue;
        }

        /// <summary>
        /// Finds the platform version and platform revision for a firmware version and revision
        /// within a part package; returns false and leaves the ref outputs unchanged when nothing
        /// matches.
        /// </summary>
        public bool IdentifyFieldsToPlatform(int PartPackageID, int FirmwareID, string FirmwareRevision, ref int PlatformID, ref string PlatformRevision)
        {
            IDataReader dr = null;
            bool ReturnValue = false;

            try
            {
                // Doubles each single quote so the revision text stays inside its quoted literal;
                // for example, 1'2 becomes 1''2. A null revision formats as an empty string.
                string SafeFirmwareRevision = FirmwareRevision == null ? null : FirmwareRevision.Replace("'", "''");

                string SqlQuery = string.Format(CultureInfo.InvariantCulture,
					LOCATE_PLATFORM_FROM_PARTIAL_IDENTITY, FirmwareID, SafeFirmwareRevision, PartPackageID);

                dr = CreateDataReader(SqlQuery);

                if (dr.Read())
                {
                    PlatformID = Convert.ToInt32(dr["PLATFORMID"], CultureInfo.InvariantCulture);
                    // The platform revision is kept as text, while the platform version column is
                    // converted to an int.
                    PlatformRevision = dr["PLATFORMREVISIONID"].ToString();
                    ReturnValue = true;
                }
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }

            return ReturnValue;
        }

        /// <summary>
        /// Returns the shell code of the instrument's shell-type part, throwing
        /// EngineeringException when none exists.
        /// </summary>
        public ShellCode LocateShellCode(int EngineeringInstrumentID)
        {
            IDataReader dr = null;
            ShellCode ReturnValue;

            try
            {
                string SqlQuery = string.Format(CultureInfo.InvariantCulture,
                    LOCATE_SHELL_CODE, EngineeringInstrumentID, (int)ModelPartType.Shell);

                // SingleRow means only the first shell part is considered if the hardware
                // configuration holds several.
                dr = CreateDataReader(SqlQuery, CommandBehavior.SingleRow);

                if (dr.Read())
                {
                    // The name is trimmed and matched to a ShellCode member ignoring case; a name
                    // with no matching member makes Enum.Parse throw ArgumentException.
                    ReturnValue = (ShellCode)Enum.Parse(typeof(ShellCode), dr["NAME"].ToString().Trim(), true);
                }
                else
                {
                    throw new EngineeringException("Failed to locate a matching shell code");
                }
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }

            }

            return ReturnValue;
        }

        /// <summary>
        /// The reader is returned open, so the caller is responsible for closing it.
        /// </summary>
        public IDataReader GetFirmwareFeatures(int EngineeringInstrumentID)
        {
            String SqlQuery = string.Format(CultureInfo.InvariantCulture,
				LOCATE_FEATURES_QUERY, EngineeringInstrumentID);

            return CreateDataReader(SqlQuery);
        }

        /// <summary>
        /// Returns the instrument's feature package ID, or -1 when the instrument row does not
        /// exist; a null package column makes Convert.ToInt32 throw.
        /// </summary>
        public int GetFirmwareFeaturePackage(int EngineeringInstrumentID)
        {
            int ReturnValue = -1;

            IDataReader dr = null;

            string SqlQuery = string.Format(CultureInfo.InvariantCulture,
				"Select FirmwareFeaturePackage from EngineeringInstrument where ID = {0} ", EngineeringInstrumentID);

            try
            {
                dr = CreateDataReader(SqlQuery);

                if (dr.Read())
                {
                    ReturnValue = Convert.ToInt32(dr[0], CultureInfo.InvariantCulture);
                }
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }

            return ReturnValue;
        }

        /// <summary>
        /// Finds a feature package linked to the resolved platform-firmware-revision that contains
        /// every feature in HaveFeatures and none in DontHaveFeatures, returning -1 when none
        /// qualifies; both arrays must be non-null.
        /// </summary>
        public int GetNewFirmwareFeaturePackageID(int FirmwareID, int FirmwareRevision, int PlatformID,
                                    int PlatformRevision, int[] HaveFeatures, int[] DontHaveFeatures)
        {
            int ReturnValue = -1;
            int PlatformFirmwareRevisionID = 0;
            object oRet = null;

            PlatformFirmwareRevisionID = IdentityFieldsToPlatformFirmwareRevisionID(FirmwareID, FirmwareRevision, PlatformID, PlatformRevision);

            // A failed identity lookup throws here rather than building a query that could never
            // match.
            if (PlatformFirmwareRevisionID < 0)
            {
                throw new EngineeringException("Failed to locate matching PlatformFirmwareRevision ID");
            }

            int i;
            System.Text.StringBuilder sbSql = new StringBuilder();

            // Each required feature adds its own IN subquery joined with AND, so a package must
            // contain all of them; for example, {5, 7} yields two IN clauses for features 5 and 7.
            sbSql.Append("select distinct firmwarefeaturepackage from firmwarefeaturepackageitem where ");
            for (i = 0; i < HaveFeatures.Length; i++)
            {
                if (i != 0)
                {
                    sbSql.Append(" AND ");
                }

                sbSql.AppendFormat(CultureInfo.InvariantCulture,
                    " firmwarefeaturepackage in (select firmwarefeaturepackage from firmwarefeaturepackageitem where firmwarefeature = {0})", HaveFeatures[i]);
            }
            // With no required features the WHERE clause would be empty, so 1=1 gives the
            // following AND clauses something to attach to.
            if (HaveFeatures.Length == 0)
            {
                sbSql.Append(" 1=1");
            }
            // Each excluded feature adds an AND NOT IN clause; for example, {9} removes any
            // package containing feature 9.
            for (i = 0; i < DontHaveFeatures.Length; i++)
            {
                sbSql.AppendFormat(CultureInfo.InvariantCulture,
                    " AND firmwarefeaturepackage not in (select firmwarefeaturepackage from firmwarefeaturepackageitem where firmwarefeature = {0})", DontHaveFeatures[i]);
            }

            // When none of 2, 23 or 1 is required and 2 is not excluded, feature 2 is added as an
            // extra requirement; for example, Have {5} and DontHave {} adds an IN clause for
            // feature 2.
            if (intArrayIndexOf(HaveFeatures, 2) < 0
                && intArrayIndexOf(HaveFeatures, 23) < 0
                && intArrayIndexOf(HaveFeatures, 1) < 0
                && intArrayIndexOf(DontHaveFeatures, 2) < 0)
            {
                sbSql.Append(" AND ");

                sbSql.AppendFormat(CultureInfo.InvariantCulture,
                    " firmwarefeaturepackage in (select firmwarefeaturepackage from firmwarefeaturepackageitem where firmwarefeature = {0})", 2);
            }

            // Restricts candidates to packages mapped to this platform-firmware-revision through
            // firmwarefeaturepackagemap.
            sbSql.AppendFormat(CultureInfo.InvariantCulture,
                " and firmwarefeaturepackage in (select FFP.id " +
                "   from firmwarefeaturepackage FFP, firmwarefeaturepackagemap FFPM, platformfirmwarerevision PFV " +
                "   where FFP.ID = FFPM.FirmwareFeaturePackage " +
                "     AND PFV.ID = FFPM.PlatformFirmwareRevision " +
                "     AND PFV.ID = {0}) ", PlatformFirmwareRevisionID);

            // The query has no ORDER BY, so when several packages qualify, the database decides
            // which one is returned first.
            oRet = this.ExecuteScalarQuery(sbSql.ToString());
            if (oRet != null)
            {
                ReturnValue = Convert.ToInt32(oRet, CultureInfo.InvariantCulture);
            }

            return ReturnValue;
        }

        /// <summary>
        /// Same parsing and failure rules as LocateShellCode, but starting from a hardware
        /// configuration ID.
        /// </summary>
        public ShellCode LocateShellCodeByHardwareConfiguration(int HardwareConfigurationID)
        {
            IDataReader dr = null;
            ShellCode ReturnValue;

            try
            {
                string SqlQuery = string.Format(CultureInfo.InvariantCulture,
                    LOCATE_SHELL_CODE_BY_HARDWARE_CONFIG, HardwareConfigurationID,
                    (int)ModelPartType.Shell);

                dr = CreateDataReader(SqlQuery, CommandBehavior.SingleRow);

                if (dr.Read())
                {
                    ReturnValue = (ShellCode)Enum.Parse(typeof(ShellCode), dr["NAME"].ToString().Trim(), true);
                }
                else
                {
                    throw new EngineeringException("Failed to locate a matching shell code");
                }
            }
            finally
            {
                if (dr != null)
                {
                    if (!dr.IsClosed)
                    {
                        dr.Close();
                    }
                }
            }

            return ReturnValue;
        }

        /// <summary>
        /// Returns an open reader over the instrument's parts, which the caller must close.
        /// </summary>
        public IDataReader GetPartsByInstrumentID(int EngineeringInstrument)
        {
            String SqlQuery = string.Format(CultureInfo.InvariantCulture,
                                            LOCATE_PARTS_BY_ENGINEERINGINSTRUMENTID, EngineeringInstrument);

            return CreateDataReader(SqlQuery);
        }

        /// <summary>
        /// Returns an open reader over a hardware configuration's parts, which the caller must
        /// close.
        /// </summary>
        public IDataReader GetPartsByHardwareConfigID(int HardwareConfiguration)
        {
            String SqlQuery = string.Format(CultureInfo.InvariantCulture,
                                            LOCATE_PARTS_BY_HARDWARECONFIGURATIONID, HardwareConfiguration);

            return CreateDataReader(SqlQuery);
        }

        #region IEngineeringData Members

        /// <summary>
        /// Returns an open reader over the features of one package, ordered by feature ID, which
        /// the caller must close.
        /// </summary>
        public IDataReader GetFirmwareFeaturesByPackageId(int FirmwareFeaturePackageID)
        {
            String SqlQuery = string.Format(CultureInfo.InvariantCulture,
                LOCATE_FEATURES_BY_PACKAGE_QUERY, FirmwareFeaturePackageID);

            return CreateDataReader(SqlQuery);
        }

        public int GetFirmwareMemoryCount(int FirmwareID, int FirmwareRevision,
                                          int PlatformID, int PlatformRevision)
        {
            return 4;
        }


        #endregion


        #endregion
    }
}
