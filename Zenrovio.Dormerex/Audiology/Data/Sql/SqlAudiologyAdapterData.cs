/*
 * Maps a hearing-instrument configuration to an engineering instrument ID, then turns that ID into
 * its firmware, model and platform identity fields. Both lookups build their SQL by formatting
 * integer and quote-escaped values into the constant query templates and read the results through
 * the base class's CreateDataReader. The first method returns a single ID, or -1 when nothing
 * matches. The second runs two queries in order, runs the platform query only when the firmware
 * query found a row, and returns the combined values as a one-row table behind a data reader.
 */
namespace Zenrovio.Dormerex.Audiology.Data.Sql
{
    using System;
    using System.Data;
    using System.Globalization;
    using System.Reflection;

    using Zenrovio.Framework.Data.Sql;

    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public abstract class SqlAudiologyAdapterData : SqlGenericDataBase, IAudiologyAdapterData
    {
        /****************************************************************************
        * AudiologyConfigToEngineeringInstrumentID
        * This is the query that finds the ENGINEERINGINSTRUMENT ids mapped to
        * the audiology instrument configuration given by the parameters
        ******************************************************************************/
        private const string LOCATE_ENGINEERINGID_FROM_AUDIOLOGY_CONFIG = @"SELECT AUDIOLOGYENGINEERINGMAP.ENGINEERINGINSTRUMENT AS ID, AUDIOLOGYENGINEERINGMAP.ISDEFAULT 
			 FROM AUDIOLOGYINSTRUMENT 
			INNER JOIN DESIGN ON AUDIOLOGYINSTRUMENT.DESIGN = DESIGN.ID
			INNER JOIN HEARINGINSTRUMENT ON DESIGN.HEARINGINSTRUMENT = HEARINGINSTRUMENT.ID
			INNER JOIN AUDIOLOGYENGINEERINGMAP ON AUDIOLOGYINSTRUMENT.ID = AUDIOLOGYENGINEERINGMAP.AUDIOLOGYINSTRUMENT 
			 WHERE (((HEARINGINSTRUMENT.PRODUCTFAMILY)={0}) 
			AND ((HEARINGINSTRUMENT.STYLE)={1}) 
			AND ((HEARINGINSTRUMENT.PEAKOUTPUT)={2}) 
			AND ((HEARINGINSTRUMENT.GAIN)={3}) 
			AND ((HEARINGINSTRUMENT.SLOPE) {4}) 
			AND ((DESIGN.DESIGNGROUP)={5}) 
			AND ((AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE)={6})) 
			 ORDER BY AUDIOLOGYENGINEERINGMAP.ISDEFAULT, AUDIOLOGYENGINEERINGMAP.ENGINEERINGINSTRUMENT DESC";
        /*****************************************************
         * EngineeringIDToIndentifyFields
         * This is the two part query that finds the identity 
         * fields from the given enginnering id
         * ***************************************************/
        private const string LOCATE_IDENTITY_FROM_ENGINEERINGINSTRUMENTID_PART1 = @"SELECT FIRMWARE.ID as FIRMWAREID, FIRMWAREREVISION.VERSION as FIRMWAREREVISIONID,   MODELREVISION.ID AS MODELREVISIONID FROM ENGINEERINGINSTRUMENT, INSTRUMENTCONFIGURATION, FIRMWARECONFIGURATION,   FIRMWAREREVISION, FIRMWARE, MODELREVISION WHERE ENGINEERINGINSTRUMENT.ID = {0}   AND ENGINEERINGINSTRUMENT.INSTRUMENTCONFIGURATION = INSTRUMENTCONFIGURATION.ID   AND INSTRUMENTCONFIGURATION.FIRMWARECONFIGURATION = FIRMWARECONFIGURATION.ID   AND FIRMWARECONFIGURATION.FIRMWAREREVISION = FIRMWAREREVISION.ID   AND FIRMWAREREVISION.FIRMWARE = FIRMWARE.ID   AND MODELREVISION.ID = FIRMWARECONFIGURATION.MODELREVISION ";
        /// <summary>
        /// Second half of the identity lookup, filled with the same engineering instrument ID. It
        /// reaches the platform version and platform revision through the instrument's firmware
        /// feature package map, and keeps only platforms that own the firmware of that revision.
        /// </summary>
        private const string LOCATE_IDENTITY_FROM_ENGINEERINGINSTRUMENTID_PART2 = @"SELECT PLATFORMREVISION.VERSION as PLATFORMREVISIONID, DSPPLATFORM.VERSION as PLATFORMID FROM ENGINEERINGINSTRUMENT, FIRMWAREFEATUREPACKAGE, FIRMWAREFEATUREPACKAGEMAP,   PLATFORMFIRMWAREREVISION, PLATFORMREVISION, DSPPLATFORM, FIRMWARE, FIRMWAREREVISION   WHERE ENGINEERINGINSTRUMENT.ID = {0}   AND FIRMWAREFEATUREPACKAGE.ID = ENGINEERINGINSTRUMENT.FIRMWAREFEATUREPACKAGE   AND FIRMWAREFEATUREPACKAGE.ID = FIRMWAREFEATUREPACKAGEMAP.FIRMWAREFEATUREPACKAGE   AND PLATFORMFIRMWAREREVISION.ID = FIRMWAREFEATUREPACKAGEMAP.PLATFORMFIRMWAREREVISION   AND PLATFORMREVISION.ID = PLATFORMFIRMWAREREVISION.PLATFORMREVISION   AND DSPPLATFORM.ID = PLATFORMREVISION.PLATFORM   AND PLATFORMFIRMWAREREVISION.FIRMWAREREVISION = FIRMWAREREVISION.ID   AND FIRMWAREREVISION.FIRMWARE = FIRMWARE.ID   AND FIRMWARE.PLATFORM = DSPPLATFORM.ID";

        /// <summary>
        /// Returns the engineering instrument mapped to the configuration, preferring the row
        /// flagged ISDEFAULT = 1 and otherwise taking the largest ID read, or -1 when no row
        /// matches.
        /// </summary>
        public int AudiologyConfigToEngineeringInstrumentID(int ProductFamilyID, int StyleID, int PeakOutput, int Gain, string Slope, int DesignGroupID, int CircuitFeaturePackageID)
        {
            // Stays -1 when the query returns no rows, which is how callers can tell nothing
            // matched.
            int engineeringInstrumentID = -1;
            IDataReader dr = null;

            string slopeNull = null;
            // A null, empty or whitespace-only slope is matched against a NULL column, because the
            // template has no "=" of its own before the {4} slot.
            if ((Slope == null) || (Slope == string.Empty) || (Slope.Trim().Length == 0))
            {
                slopeNull = " is Null ";
            }
            else
            {
                // Doubling each single quote keeps the slope inside the SQL string literal, so
                // "A'B" is sent as = 'A''B'.
                slopeNull = string.Format(CultureInfo.InvariantCulture, " = '{0}'", Slope.Replace("'", "''"));
            }

            try
            {
                string query = string.Format(CultureInfo.InvariantCulture, SqlAudiologyAdapterData.LOCATE_ENGINEERINGID_FROM_AUDIOLOGY_CONFIG, ProductFamilyID, StyleID, PeakOutput, Gain, slopeNull, DesignGroupID, CircuitFeaturePackageID);
                // Sequential access requires columns to be read in SELECT order, which is why ID
                // is read before ISDEFAULT.
                using (dr = this.CreateDataReader(query, CommandBehavior.SequentialAccess))
                {
                    while (dr.Read())
                    {
                        int rowID = Convert.ToInt32(dr["ID"], CultureInfo.InvariantCulture);
                        object isDefault = dr["ISDEFAULT"];
                        // ISDEFAULT is converted through its string form, so a NULL is skipped
                        // here and a non-numeric value throws. The first row whose flag is 1 ends
                        // the search at once.
                        if (!(isDefault == DBNull.Value) && (Convert.ToInt32(isDefault.ToString(), CultureInfo.InvariantCulture) == 1))
                        {
                            engineeringInstrumentID = rowID;
                            break;
                        }
                        else if (((engineeringInstrumentID < 0) || (engineeringInstrumentID < rowID)))
                        {
                            engineeringInstrumentID = rowID;
                        }
                    }
                }
            }
            finally
            {
                // The using block has normally closed the reader already. This check only closes
                // it when an exception escaped before that.
                if ((dr != null) && (dr.IsClosed == false))
                {
                    dr.Close();
                }
                dr = null;
            }
            return engineeringInstrumentID;
        }

        /// <summary>
        /// Builds a one-row identity table for the engineering instrument. The table stays empty
        /// when the first query finds nothing, and the platform columns stay DBNull when only the
        /// second query finds nothing.
        /// </summary>
        public IDataReader EngineeringIDToIndentifyFields(int EngineeringInstrumentID)
        {
            IDataReader dr = null;
            DataRow drFields;
            /* indicator fields */
            int aFirmware;
            DataTable dtIdentity = new DataTable();
            dtIdentity.Locale = CultureInfo.CurrentCulture;
            aFirmware = -1;
            // aFirmware is only used for its type, so all five columns are Int32.
            dtIdentity.Columns.Add("FIRMWAREID", aFirmware.GetType());
            dtIdentity.Columns.Add("FIRMWAREREVISION", aFirmware.GetType());
            dtIdentity.Columns.Add("PLATFORMID", aFirmware.GetType());
            dtIdentity.Columns.Add("PLATFORMREVISION", aFirmware.GetType());
            dtIdentity.Columns.Add("MODELREVISIONID", aFirmware.GetType());

            try
            {
                string query = string.Format(CultureInfo.InvariantCulture, SqlAudiologyAdapterData.LOCATE_IDENTITY_FROM_ENGINEERINGINSTRUMENTID_PART1, EngineeringInstrumentID);
                dr = this.CreateDataReader(query, CommandBehavior.SequentialAccess);
                // Only the first row of each query is used. Any further rows are ignored.
                if (dr.Read())
                {
                    drFields = dtIdentity.NewRow();
                    // The row is added before it is filled so that the later platform query can
                    // write into the same row.
                    dtIdentity.Rows.Add(drFields);
                    // The query aliases FIRMWAREREVISIONID and MODELREVISIONID are mapped onto the
                    // table's own column names, and are read in SELECT order as sequential access
                    // needs.
                    drFields["FIRMWAREID"] = Convert.ToInt32(dr["FIRMWAREID"], CultureInfo.InvariantCulture);
                    drFields["FIRMWAREREVISION"] = Convert.ToInt32(dr["FIRMWAREREVISIONID"], CultureInfo.InvariantCulture);
                    drFields["MODELREVISIONID"] = Convert.ToInt32(dr["MODELREVISIONID"], CultureInfo.InvariantCulture);
                    // The firmware reader is closed before the platform reader is opened, so only
                    // one reader is open at a time.
                    dr.Close();

                    query = string.Format(CultureInfo.InvariantCulture, SqlAudiologyAdapterData.LOCATE_IDENTITY_FROM_ENGINEERINGINSTRUMENTID_PART2, EngineeringInstrumentID);
                    IDataReader drPlatform = null;
                    try
                    {
                        drPlatform = this.CreateDataReader(query, CommandBehavior.SequentialAccess);
                        if (drPlatform.Read())
                        {
                            // PLATFORMREVISIONID is read before PLATFORMID to follow the SELECT
                            // order of part two.
                            drFields["PLATFORMREVISION"] = Convert.ToInt32(drPlatform["PLATFORMREVISIONID"], CultureInfo.InvariantCulture);
                            drFields["PLATFORMID"] = Convert.ToInt32(drPlatform["PLATFORMID"], CultureInfo.InvariantCulture);
                        }
                    }
                    finally
                    {
                        if ((drPlatform != null) && (drPlatform.IsClosed == false))
                        {
                            drPlatform.Close();
                        }
                        drPlatform = null;
                    }
                }
            }
            finally
            {
                if ((dr != null) && (dr.IsClosed == false))
                {
                    dr.Close();
                }
                dr = null;
            }
            // Callers get a reader over the in-memory table rather than over either database
            // reader, both of which are closed by this point.
            return (new AccessDataReader(dtIdentity));
        }
    }
}
