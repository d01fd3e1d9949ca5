#region Using Directives

using System;
using System.Data;
using System.Globalization;
using System.Text;

using Zenrovio.Framework.Data.Sql;

using ObfuscationAttribute = System.Reflection.ObfuscationAttribute;

#endregion

namespace Zenrovio.Dormerex.Engineering.Data.Sql {
    /// <summary>
    /// This class contains the concrete implementation of Sql Engineering Parameters Data to access
    /// the BasicParameterSet and FeatureParameterSet objects kept as BLOB's in the database
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public abstract class SqlEngineeringParametersData : SqlGenericDataBase, IEngineeringParameters {
        /// <summary>
        /// Only the first row is read, so when several current basic sets map to the same firmware
        /// revision, the one with the highest map ID wins because of the descending order.
        /// </summary>
        private const string LOAD_BASICPARAMETERSET_BY_EID =
            @"SELECT PARAMETERSETXML
				FROM PLATFORMFIRMWAREPARAMSETMAP, ENGINEERINGPARAMETERSET, PLATFORMFIRMWAREREVISION,
				  FIRMWAREREVISION, FIRMWARECONFIGURATION, INSTRUMENTCONFIGURATION,
				  ENGINEERINGINSTRUMENT
				WHERE ENGINEERINGINSTRUMENT.ID = {0}
				  AND INSTRUMENTCONFIGURATION.ID = ENGINEERINGINSTRUMENT.INSTRUMENTCONFIGURATION
				  AND FIRMWARECONFIGURATION.ID = INSTRUMENTCONFIGURATION.FIRMWARECONFIGURATION
				  AND FIRMWAREREVISION.ID = FIRMWARECONFIGURATION.FIRMWAREREVISION
				  AND FIRMWAREREVISION.ID = PLATFORMFIRMWAREREVISION.FIRMWAREREVISION
				  AND PLATFORMFIRMWAREREVISION.ID = PLATFORMFIRMWAREPARAMSETMAP.PLATFORMFIRMWAREREVISION
				  AND ENGINEERINGPARAMETERSET.ID = PLATFORMFIRMWAREPARAMSETMAP.BASICPARAMETERSET
				  AND ENGINEERINGPARAMETERSET.ENGINEERINGPARAMETERSETTYPE = {1}
				  AND PLATFORMFIRMWAREPARAMSETMAP.ISCURRENTVERSION = 'Y'
				ORDER BY PLATFORMFIRMWAREPARAMSETMAP.ID DESC";

        /// <summary>
        /// {0} and {2} are integer IDs compared against VERSION columns inside quotes, so they
        /// match only when the stored version text equals the decimal form of the ID. {1} and {3}
        /// must arrive already escaped, because they sit inside single quotes.
        /// </summary>
        private const string LOAD_BASICPARAMETERSET_BY_IDENTITY =
            @"SELECT PARAMETERSETXML
			FROM ENGINEERINGPARAMETERSET, PLATFORMFIRMWAREPARAMSETMAP, PLATFORMFIRMWAREREVISION,
			  FIRMWARE, FIRMWAREREVISION, DSPPLATFORM, PLATFORMREVISION
			WHERE FIRMWARE.VERSION = '{0}'
			  AND FIRMWAREREVISION.VERSION = '{1}'
			  AND DSPPLATFORM.VERSION = '{2}'
			  AND PLATFORMREVISION.VERSION = '{3}'
			  AND FIRMWARE.ID = FIRMWAREREVISION.FIRMWARE
			  AND DSPPLATFORM.ID = FIRMWARE.PLATFORM
			  AND DSPPLATFORM.ID = PLATFORMREVISION.PLATFORM
			  AND FIRMWAREREVISION.ID = PLATFORMFIRMWAREREVISION.FIRMWAREREVISION
			  AND PLATFORMREVISION.ID = PLATFORMFIRMWAREREVISION.PLATFORMREVISION
			  AND PLATFORMFIRMWAREREVISION.ID = PLATFORMFIRMWAREPARAMSETMAP.PLATFORMFIRMWAREREVISION
			  AND ENGINEERINGPARAMETERSET.ID = PLATFORMFIRMWAREPARAMSETMAP.BASICPARAMETERSET
			  AND ENGINEERINGPARAMETERSET.ENGINEERINGPARAMETERSETTYPE = {4}
			  AND PLATFORMFIRMWAREPARAMSETMAP.ISCURRENTVERSION = 'Y'
			ORDER BY PLATFORMFIRMWAREPARAMSETMAP.ID DESC";

        /// <summary>
        /// Like the basic query, the descending map ID order makes the newest current feature
        /// mapping win when the instrument has several.
        /// </summary>
        private const string LOAD_FEATUREPARAMETERSET_BY_EID =
            @"SELECT ENGINEERINGPARAMETERSET.PARAMETERSETXML
			FROM FIRMWAREREVISION, FIRMWARECONFIGURATION, PLATFORMFIRMWAREREVISION, INSTRUMENTCONFIGURATION,
			  FIRMWAREFEATUREPACKAGE, ENGINEERINGINSTRUMENT, FIRMWAREFEATUREPACKAGEMAP, ENGINEERINGPARAMETERSET
			WHERE ENGINEERINGINSTRUMENT.ID = {0}
			  AND FIRMWAREFEATUREPACKAGE.ID = FIRMWAREFEATUREPACKAGEMAP.FIRMWAREFEATUREPACKAGE
			  AND FIRMWAREFEATUREPACKAGE.ID = ENGINEERINGINSTRUMENT.FIRMWAREFEATUREPACKAGE 
			  AND FIRMWAREREVISION.ID = FIRMWARECONFIGURATION.FIRMWAREREVISION
			  AND FIRMWAREFEATUREPACKAGEMAP.FEATUREPARAMETERSET = ENGINEERINGPARAMETERSET.ID
			  AND INSTRUMENTCONFIGURATION.ID = ENGINEERINGINSTRUMENT.INSTRUMENTCONFIGURATION
			  AND PLATFORMFIRMWAREREVISION.ID = FIRMWAREFEATUREPACKAGEMAP.PLATFORMFIRMWAREREVISION
			  AND FIRMWARECONFIGURATION.ID = INSTRUMENTCONFIGURATION.FIRMWARECONFIGURATION
			  AND FIRMWAREREVISION.ID = PLATFORMFIRMWAREREVISION.FIRMWAREREVISION
			  AND ENGINEERINGPARAMETERSET.ENGINEERINGPARAMETERSETTYPE = {1}
			  AND FIRMWAREFEATUREPACKAGEMAP.ISCURRENTVERSION = 'Y'
			ORDER BY FIRMWAREFEATUREPACKAGEMAP.ID DESC";

        /// <summary>
        /// Placeholder {4} is the feature package ID and {5} the set type, so the arguments must be
        /// passed in that order, not in textual order. This query has no ORDER BY, so if several
        /// rows match, the database decides which row comes first.
        /// </summary>
        private const string LOAD_FEATUREPARAMETERSET_BY_IDENTITY =
            @"SELECT PARAMETERSETXML
			FROM ENGINEERINGPARAMETERSET, FIRMWAREFEATUREPACKAGEMAP, PLATFORMFIRMWAREREVISION,
			  FIRMWARE, FIRMWAREREVISION, DSPPLATFORM, PLATFORMREVISION, FIRMWAREFEATUREPACKAGE
			WHERE FIRMWARE.VERSION = '{0}'
			  AND FIRMWAREREVISION.VERSION = '{1}'
			  AND DSPPLATFORM.VERSION = '{2}'
			  AND PLATFORMREVISION.VERSION = '{3}'
			  AND FIRMWARE.ID = FIRMWAREREVISION.FIRMWARE
			  AND DSPPLATFORM.ID = FIRMWARE.PLATFORM
			  AND DSPPLATFORM.ID = PLATFORMREVISION.PLATFORM
			  AND FIRMWAREREVISION.ID = PLATFORMFIRMWAREREVISION.FIRMWAREREVISION
			  AND PLATFORMREVISION.ID = PLATFORMFIRMWAREREVISION.PLATFORMREVISION
			  AND PLATFORMFIRMWAREREVISION.ID = FIRMWAREFEATUREPACKAGEMAP.PLATFORMFIRMWAREREVISION
			  AND ENGINEERINGPARAMETERSET.ID = FIRMWAREFEATUREPACKAGEMAP.FEATUREPARAMETERSET
			  AND ENGINEERINGPARAMETERSET.ENGINEERINGPARAMETERSETTYPE = {5}
			  AND FIRMWAREFEATUREPACKAGE.ID = FIRMWAREFEATUREPACKAGEMAP.FIRMWAREFEATUREPACKAGE
			  AND FIRMWAREFEATUREPACKAGEMAP.ISCURRENTVERSION = 'Y'
			  AND FIRMWAREFEATUREPACKAGE.ID = {4}";


        /// <summary>
        /// Doubles single quotes so that a value can be placed inside a quoted SQL literal
        /// </summary>
        /// <param name="value">The value to escape</param>
        private static string EscapeSqlLiteral(string value) {
            // Each single quote is doubled, so O'Neil becomes O''Neil. A null stays null, and
            // string.Format renders it as nothing, which leaves an empty '' literal in the query.
            return value == null ? null : value.Replace("'", "''");
        }

        #region IEngineeringParameters Members

        /// <summary>
        /// Returns the BasicParameterSet XML from the database for the given firmware and platform revisions
        /// </summary>
        /// <param name="FirmwareID">The Firmware to use for the identity of the BasicParameterSet requested</param>
        /// <param name="FirmwareRevision">The Firmware Revision to use for the identity of the BasicParameterSet requested</param>
        /// <param name="PlatformID">The Platform to use for the identity of the BasicParameterSet requested</param>
        /// <param name="PlatformRevision">The Platform Revision to use for the identity of the BasicParameterSet requested</param>
        public string GetBasicParameterSet(int FirmwareID, string FirmwareRevision,
			int PlatformID, string PlatformRevision)
        {
            // This initial value is never returned as-is, because a missing row throws.
            string parameterSetXml = string.Empty;
            IDataReader dataReader = null;

            try
            {
                // Create the SQL Statement
                string selectString = string.Format(
					CultureInfo.InvariantCulture,
					LOAD_BASICPARAMETERSET_BY_IDENTITY,
					FirmwareID, EscapeSqlLiteral(FirmwareRevision), PlatformID, EscapeSqlLiteral(PlatformRevision),
					(int)ParameterSetType.Basic);

                // With SequentialAccess, columns must be read in order. That holds here only
                // because the query selects the single column PARAMETERSETXML.
                dataReader = CreateDataReader(selectString, CommandBehavior.SequentialAccess);

                if (dataReader.Read())
                {
                    // A NULL column comes back as DBNull, whose ToString gives an empty string, so
                    // a matching row with no XML returns "" instead of throwing.
                    parameterSetXml = dataReader["PARAMETERSETXML"].ToString();
                }
                else
                {
					// A missing set is reported as an EngineeringException, never as an empty
					// result, so callers can rely on a returned value coming from a matching row.
					throw new EngineeringException("Unable to find the matching basic parameter set");
				}
            }
            finally
			{
                // The reader is still null if CreateDataReader threw. Otherwise it is closed here
                // on both the success path and the not-found throw.
                if (dataReader != null && !dataReader.IsClosed)
                {
                    dataReader.Close();
                }
            }

            return parameterSetXml;
        }


        /// <summary>
        /// Returns the BasicParameterSet XML from the database for the given EngineeringInstrumentID
        /// </summary>
        /// <param name="EngineeringInstrumentID">The engineering instrument to use for the identity of the BasicParameterSet requested</param>
        public string GetBasicParameterSet(int EngineeringInstrumentID) {
            string parameterSetXml = string.Empty;
            IDataReader dataReader = null;
            try {
                // Create the SelectStatement

                StringBuilder selectString = new StringBuilder();
                // Argument {0} is the instrument ID and {1} the basic set type code.
                selectString.AppendFormat
                    (CultureInfo.InvariantCulture, LOAD_BASICPARAMETERSET_BY_EID, EngineeringInstrumentID,
                    (int)ParameterSetType.Basic);
                dataReader = CreateDataReader(selectString.ToString(), CommandBehavior.SequentialAccess);
                // Only the first row is used, and that is the newest mapping because of the
                // query's ordering.
                if (dataReader.Read()) {
                    parameterSetXml = dataReader["PARAMETERSETXML"].ToString();
                }
                else
                    throw new EngineeringException("Unable to find matching basic parameter set");
            }
            finally {
                // The reader is closed even when the not-found exception is thrown above.
                if (dataReader != null && !dataReader.IsClosed) {
                    dataReader.Close();
                }
            }

            return parameterSetXml;
        } // END  METHOD


        /// <summary>
        /// Returns the BasicParameterSet XML from the database for the given EngineeringInstrumentID
        /// </summary>
        /// <param name="EngineeringInstrumentID">The engineering instrument to use for the identity of the BasicParameterSet requested</param>
        /// <param name="Version">The version of the BasicParameterSet requested</param>
        public string GetBasicParameterSet(int EngineeringInstrumentID, int Version) {
            return GetBasicParameterSet(EngineeringInstrumentID);
        }

        /// <summary>
        /// Returns the FeatureParameterSet XML from the database for the given firmware and platform revisions
        /// </summary>
        /// <param name="FirmwareID">The Firmware to use for the identity of the FeatureParameterSet requested</param>
        /// <param name="FirmwareRevision">The Firmware Revision to use for the identity of the FeatureParameterSet requested</param>
        /// <param name="PlatformID">The Platform to use for the identity of the FeatureParameterSet requested</param>
        /// <param name="PlatformRevision">The Platform Revision to use for the identity of the FeatureParameterSet requested</param>
        /// <param name="FirmwareFeaturePackageID">The Firmware feature package ID used for the identity of the requested FeatureParameterSet</param>
        public string GetFeatureParameterSet(int FirmwareID, string FirmwareRevision,
            int PlatformID, string PlatformRevision, int FirmwareFeaturePackageID) {
            IDataReader dataReader = null;
            string parameterSetXml = string.Empty;
            try {
                // Create the SQL Statement
                string selectString = string.Format(
					CultureInfo.InvariantCulture,
					LOAD_FEATUREPARAMETERSET_BY_IDENTITY,
					FirmwareID, EscapeSqlLiteral(FirmwareRevision), PlatformID,
					EscapeSqlLiteral(PlatformRevision), FirmwareFeaturePackageID, (int)ParameterSetType.Feature);

                // SequentialAccess works here because only one column is selected and it is read
                // once.
                dataReader = CreateDataReader(selectString, CommandBehavior.SequentialAccess);
                
                // A NULL PARAMETERSETXML yields an empty string instead of an exception.
                if (dataReader.Read()){
                    parameterSetXml = dataReader["PARAMETERSETXML"].ToString();
                }
                else
                    throw new EngineeringException("Unable to find matching feature parameter set");
            } finally{
                // The reader stays null if creating it failed, so there is nothing to close in
                // that case.
                if (dataReader != null && !dataReader.IsClosed){
                    dataReader.Close();
                }
            }

            return parameterSetXml;
        }


        /// <summary>
        /// Returns the FeatureParameterSet XML from the database for the given EngineeringInstrumentID
        /// </summary>
        /// <param name="EngineeringInstrumentID">The engineering instrument to use for the identity of the FeatureParameterSet requested</param>
        public string GetFeatureParameterSet(int EngineeringInstrumentID) {
            string parameterSetXml = string.Empty;
            IDataReader dataReader = null;
            try {
                // Create the SelectStatement
                StringBuilder selectString = new StringBuilder();
                // Argument {0} is the instrument ID and {1} the feature set type code.
                selectString.AppendFormat
                    (CultureInfo.InvariantCulture, LOAD_FEATUREPARAMETERSET_BY_EID, EngineeringInstrumentID,
                    (int)ParameterSetType.Feature);
                dataReader = CreateDataReader(selectString.ToString(), CommandBehavior.SequentialAccess);
                // Only the first row is taken, and that is the highest current feature package map
                // ID.
                if (dataReader.Read()) {
                    parameterSetXml = dataReader["PARAMETERSETXML"].ToString();
                }
                else
                    throw new EngineeringException("Unable to find matching feature parameter set");
            }
            finally {
                // The reader is closed whether the set was found or the exception was thrown.
                if (dataReader != null && !dataReader.IsClosed) {
                    dataReader.Close();
                }
            }

            return parameterSetXml;
        } // END  METHOD


        /// <summary>
        /// Returns the FeatureParameterSet XML from the database for the given EngineeringInstrumentID
        /// </summary>
        /// <param name="EngineeringInstrumentID">The engineering instrument to use for the identity of the FeatureParameterSet requested</param>
        /// <param name="Version">The Version of the Feature Parameter set</param>
        public string GetFeatureParameterSet(int EngineeringInstrumentID, int Version) {
            return GetFeatureParameterSet(EngineeringInstrumentID);
        }
		#endregion
	}
}
