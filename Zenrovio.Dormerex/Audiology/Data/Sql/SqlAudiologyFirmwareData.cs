/*
 * Reads firmware build records that are not debug builds, which are joined to their instrument
 * group's maximum major and minor versions. Each row is copied into a dictionary keyed by column
 * name, so callers see the SELECT aliases as keys. Every method opens a reader through the
 * inherited CreateDataReader and closes it in a finally block. Because the class derives from
 * SqlAudiologyGeneralData, it also exposes the version and catalog lookups.
 */
namespace Zenrovio.Dormerex.Audiology.Data.Sql
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Globalization;
    using System.Reflection;

    using Zenrovio.Framework.Data.Sql;

    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public abstract class SqlAudiologyFirmwareData : SqlAudiologyGeneralData, IAudiologyFirmwareData
    {
        /// <summary>
        /// Matches one exact major.minor.build version within a firmware instrument group,
        /// excluding debug builds (DEBUG = 'F').
        /// </summary>
        private const String SINGLE_QUERY = "SELECT FIRMWAREBUILD.ID, FIRMWAREBUILD.DESCRIPTION, FIRMWAREBUILD.BREAKINGVERSION, FIRMWAREBUILD.COMPATIBLEVERSION, FIRMWAREBUILD.FIRMWAREBUILDINSTRUMENTGROUP, FIRMWAREBUILD.FORCIBLE, FIRMWAREBUILD.BINAURALCOMPATIBILITYVERSION, FIRMWAREBUILD.DEBUG, FIRMWAREBUILDINSTRUMENTGROUP.MAXMAJOR, FIRMWAREBUILDINSTRUMENTGROUP.MAXMINOR FROM FIRMWAREBUILD INNER JOIN FIRMWAREBUILDINSTRUMENTGROUP ON FIRMWAREBUILD.FIRMWAREBUILDINSTRUMENTGROUP = FIRMWAREBUILDINSTRUMENTGROUP.ID WHERE (((FIRMWAREBUILD.MAJORVERSION)={0}) AND ((FIRMWAREBUILD.MINORVERSION)={1}) AND ((FIRMWAREBUILD.BUILDVERSION)={2}) AND ((FIRMWAREBUILD.FIRMWAREBUILDINSTRUMENTGROUP)={3}) AND ((FIRMWAREBUILD.DEBUG)='F'));";
        private const String ALL_QUERY = "SELECT FIRMWAREBUILD.ID, FIRMWAREBUILD.DESCRIPTION, FIRMWAREBUILD.BREAKINGVERSION, FIRMWAREBUILD.COMPATIBLEVERSION, FIRMWAREBUILD.FIRMWAREBUILDINSTRUMENTGROUP, FIRMWAREBUILD.FORCIBLE, FIRMWAREBUILD.BINAURALCOMPATIBILITYVERSION, FIRMWAREBUILD.DEBUG, FIRMWAREBUILDINSTRUMENTGROUP.MAXMAJOR, FIRMWAREBUILDINSTRUMENTGROUP.MAXMINOR FROM FIRMWAREBUILD INNER JOIN FIRMWAREBUILDINSTRUMENTGROUP ON FIRMWAREBUILD.FIRMWAREBUILDINSTRUMENTGROUP = FIRMWAREBUILDINSTRUMENTGROUP.ID WHERE (((FIRMWAREBUILD.DEBUG)='F'));";

        /// <summary>
        /// TOP 1 with all three version parts sorted descending picks the highest forcible ('Y')
        /// non-debug build in the group. For example, 2.1.0 wins over 1.9.9.
        /// </summary>
        private const String PRODUCTION_VER_QUERY = "SELECT TOP 1 FIRMWAREBUILD.ID FROM FIRMWAREBUILD WHERE (((FIRMWAREBUILD.DEBUG)='F') AND ((FIRMWAREBUILD.FIRMWAREBUILDINSTRUMENTGROUP)={0}) AND ((FIRMWAREBUILD.FORCIBLE)='Y')) ORDER BY FIRMWAREBUILD.MAJORVERSION DESC, FIRMWAREBUILD.MINORVERSION DESC, FIRMWAREBUILD.BUILDVERSION DESC;";

        /// <summary>
        /// Returns the first matching build as column-name/value pairs, or null when no build
        /// matches. Database NULLs come through as DBNull.Value.
        /// </summary>
        public Dictionary<String, Object> GetFirmwareInfo(int major, int minor, int build, int firmwareGroup)
        {
            Dictionary<String, Object> firmwareInfo = null;
            // The reader is created before the try block, so a failure here leaves nothing to
            // close.
            IDataReader reader = CreateDataReader(String.Format(CultureInfo.InvariantCulture, SINGLE_QUERY, major, minor, build, firmwareGroup));
            try
            {
                if (reader.Read())
                {
                    // Sizing the dictionary by FieldCount gives one entry per selected column.
                    firmwareInfo = new Dictionary<String, Object>(reader.FieldCount);
                    for (int x = 0; x < reader.FieldCount; x++)
                    {
                        firmwareInfo[reader.GetName(x)] = reader.GetValue(x);
                    }
                }
            }
            finally
            {
                reader.Close();
            }
            return firmwareInfo;
        }

        /// <summary>
        /// Returns one dictionary per non-debug build, in the order the database yields them, or an
        /// empty list when there are none.
        /// </summary>
        public List<Dictionary<String, Object>> GetFirmwareInfos()
        {
            List<Dictionary<String, Object>> firmwareInfos = new List<Dictionary<String, Object>>();
            IDataReader reader = CreateDataReader(SqlAudiologyFirmwareData.ALL_QUERY);
            try
            {
                while (reader.Read())
                {
                    Dictionary<string, object> firmwareInfo = new Dictionary<String, Object>(reader.FieldCount);
                    for (int x = 0; x < reader.FieldCount; x++)
                    {
                        firmwareInfo[reader.GetName(x)] = reader.GetValue(x);
                    }
                    firmwareInfos.Add(firmwareInfo);
                }
            }
            finally
            {
                reader.Close();
            }
            return firmwareInfos;
        }

        /// <summary>
        /// Returns the ID of the group's newest forcible production build, or -1 when the group has
        /// none.
        /// </summary>
        public int GetIdOfProductionFirmwareForGroup(int firmwareGroupId)
        {
            IDataReader reader = CreateDataReader(string.Format(
                CultureInfo.InvariantCulture, 
                SqlAudiologyFirmwareData.PRODUCTION_VER_QUERY, 
                firmwareGroupId));
            int retId = -1;
            try
            {
                if (reader.Read())
                {
                    // Column 0 is FIRMWAREBUILD.ID, the only selected column.
                    retId = reader.GetInt32(0);
                }
            }
            finally
            {
                reader.Close();
            }
            return retId;
        }
    }
}
