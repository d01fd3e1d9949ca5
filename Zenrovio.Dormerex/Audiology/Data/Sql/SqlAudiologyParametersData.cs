/*
 * Reads audiology parameter sets for a hearing-instrument configuration from one of two databases
 * and returns them as lists of XML strings. Public getters pass a fixed usage code to
 * GetParameterSetByUsage, which routes on the firmware config string. Strings starting with "12"
 * run a query over the default connection, whose rows hold XML text or Base64 encrypted payloads.
 * Other strings query the PsmExport database, and its rows are grouped into Memory elements. Every
 * lookup path shares one static, recency-ordered cache keyed by the upper-cased SQL text, and one
 * static lock guards that cache, the parameter-name cache and the lazily loaded version numbers;
 * callers always get a copy of the stored list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;
using System.Globalization;
using Zenrovio.Framework;
using Zenrovio.Framework.Data;
using Zenrovio.Framework.Encryption;
using Zenrovio.Dormerex.Audiology;
using Zenrovio.Dormerex.Audiology.Definition;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Framework.Data.Sql;

namespace Zenrovio.Dormerex.Audiology.Data.Sql
{
    /// <summary>
    /// Abstract base whose derived classes can override the virtual query texts and the export
    /// database file name and password. Connections and readers come from SqlGenericDataBase's
    /// CreateDataReader overloads.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public abstract class SqlAudiologyParametersData : SqlGenericDataBase, IAudiologyParametersData
    {
        #region Fields

        /// <summary>
        /// Keys are the fully formatted SQL upper-cased, so every argument, including slope and
        /// firmware string, is part of the key. Values are the lists built on a miss. Each hit
        /// calls MarkKeyAsMostRecent, and the constructor argument is 10.
        /// </summary>
        static RecentlyUsedDictionary<string, List<string>> _parameterCache = new RecentlyUsedDictionary<string, List<string>>(10);   // must be static since we create a new instance of this class each time

        /// <summary>
        /// Guards _parameterCache, _parameterIdNameCache and both version fields. The lookup
        /// methods also hold it during the database query, so concurrent lookups run one at a time.
        /// </summary>
        static object _parameterLock = new object();
        /// <summary>
        /// Loaded once from whichever design group is asked about first; later calls with another
        /// DesignGroupID get the same value. Null means not yet loaded.
        /// </summary>
        static int? _roxoVersion = null;
        /// <summary>
        /// Loaded once from the EXPORTVERSION table; it stays null if that table returns no row, so
        /// the query is retried on the next call.
        /// </summary>
        static int? _version = null;

        #endregion

        #region Properties

        /// <summary>
        /// Placeholders: {4} must complete "HEARINGINSTRUMENT.SLOPE " into a valid condition, {7}
        /// is the set type, {8} the usage and {9} the firmware string. The firmware string is
        /// compared as text against FWCONFIGMIN/FWCONFIGMAX, where an empty or NULL bound leaves
        /// that side open. Only GetParameterSetByUsageAndType formats it.
        /// </summary>
        protected virtual string GetAudiologyParameterSetByUsageByTypeQuery
        {
            get
            {
                return @"SELECT AUDIOLOGYPARAMETERSET.PARAMETERSETXML
						FROM HEARINGINSTRUMENT
						INNER JOIN AUDIOLOGYPARAMETERSETTYPE ON AUDIOLOGYPARAMETERSETTYPE.ID = AUDIOLOGYPARAMETERSET.PARAMETERSETTYPE
						INNER JOIN DESIGN ON HEARINGINSTRUMENT.ID = DESIGN.HEARINGINSTRUMENT
						INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID = AUDIOLOGYINSTRUMENT.DESIGN
						INNER JOIN AUDIOLOGYENGINEERINGMAP ON AUDIOLOGYINSTRUMENT.ID = AUDIOLOGYENGINEERINGMAP.AUDIOLOGYINSTRUMENT
						INNER JOIN AUDIOLOGYPARAMETERSETMAP ON AUDIOLOGYENGINEERINGMAP.ID = AUDIOLOGYPARAMETERSETMAP.AUDIOLOGYENGINEERINGMAP
						INNER JOIN AUDIOLOGYPARAMETERSET ON AUDIOLOGYPARAMETERSET.ID = AUDIOLOGYPARAMETERSETMAP.AUDIOLOGYPARAMETERSET
						INNER JOIN AUDIOLOGYPARAMETERSETUSEMAP  ON AUDIOLOGYPARAMETERSETTYPE.ID = AUDIOLOGYPARAMETERSETUSEMAP.AUDIOLOGYPARAMETERSETTYPE
						WHERE HEARINGINSTRUMENT.PRODUCTFAMILY = {0}
							AND HEARINGINSTRUMENT.STYLE = {1}
							AND HEARINGINSTRUMENT.PEAKOUTPUT = {2}
							AND HEARINGINSTRUMENT.GAIN = {3}
							AND (HEARINGINSTRUMENT.SLOPE {4})
							AND DESIGN.DESIGNGROUP = {5}
							AND AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE = {6}
							AND AUDIOLOGYPARAMETERSET.PARAMETERSETTYPE = {7}
							AND AUDIOLOGYPARAMETERSETUSEMAP.AUDIOLOGYPARAMETERSETUSETYPE = {8}
							AND (AUDIOLOGYPARAMETERSETMAP.FWCONFIGMIN <= '{9}' OR AUDIOLOGYPARAMETERSETMAP.FWCONFIGMIN ='' OR AUDIOLOGYPARAMETERSETMAP.FWCONFIGMIN IS NULL)
							AND (AUDIOLOGYPARAMETERSETMAP.FWCONFIGMAX >= '{9}' OR AUDIOLOGYPARAMETERSETMAP.FWCONFIGMAX ='' OR AUDIOLOGYPARAMETERSETMAP.FWCONFIGMAX IS NULL)
							AND AUDIOLOGYENGINEERINGMAP.ISDEFAULT ='1'";
            }
        }
        /// <summary>
        /// Same filter as the by-type query without the set-type condition: {7} is the usage and
        /// {8} the firmware string. Used by GetParameterSetByUsageRoxo, which reads only the first
        /// column of each row.
        /// </summary>
        protected virtual string GetAudiologyParameterSetByUsageQuery
        {
            get
            {
                return @"SELECT AUDIOLOGYPARAMETERSET.PARAMETERSETXML
						FROM HEARINGINSTRUMENT
						INNER JOIN AUDIOLOGYPARAMETERSETTYPE ON AUDIOLOGYPARAMETERSETTYPE.ID = AUDIOLOGYPARAMETERSET.PARAMETERSETTYPE
						INNER JOIN DESIGN ON HEARINGINSTRUMENT.ID = DESIGN.HEARINGINSTRUMENT
						INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID = AUDIOLOGYINSTRUMENT.DESIGN
						INNER JOIN AUDIOLOGYENGINEERINGMAP ON AUDIOLOGYINSTRUMENT.ID = AUDIOLOGYENGINEERINGMAP.AUDIOLOGYINSTRUMENT
						INNER JOIN AUDIOLOGYPARAMETERSETMAP ON AUDIOLOGYENGINEERINGMAP.ID = AUDIOLOGYPARAMETERSETMAP.AUDIOLOGYENGINEERINGMAP
						INNER JOIN AUDIOLOGYPARAMETERSET ON AUDIOLOGYPARAMETERSET.ID = AUDIOLOGYPARAMETERSETMAP.AUDIOLOGYPARAMETERSET
						INNER JOIN AUDIOLOGYPARAMETERSETUSEMAP  ON AUDIOLOGYPARAMETERSETTYPE.ID = AUDIOLOGYPARAMETERSETUSEMAP.AUDIOLOGYPARAMETERSETTYPE
						WHERE HEARINGINSTRUMENT.PRODUCTFAMILY = {0}
							AND HEARINGINSTRUMENT.STYLE = {1}
							AND HEARINGINSTRUMENT.PEAKOUTPUT = {2}
							AND HEARINGINSTRUMENT.GAIN = {3}
							AND (HEARINGINSTRUMENT.SLOPE {4})
							AND DESIGN.DESIGNGROUP = {5}
							AND AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE = {6}
							AND AUDIOLOGYPARAMETERSETUSEMAP.AUDIOLOGYPARAMETERSETUSETYPE = {7}
							AND (AUDIOLOGYPARAMETERSETMAP.FWCONFIGMIN <= '{8}' OR AUDIOLOGYPARAMETERSETMAP.FWCONFIGMIN ='' OR AUDIOLOGYPARAMETERSETMAP.FWCONFIGMIN IS NULL)
							AND (AUDIOLOGYPARAMETERSETMAP.FWCONFIGMAX >= '{8}' OR AUDIOLOGYPARAMETERSETMAP.FWCONFIGMAX ='' OR AUDIOLOGYPARAMETERSETMAP.FWCONFIGMAX IS NULL)
							AND AUDIOLOGYENGINEERINGMAP.ISDEFAULT ='1'";
            }
        }
        /// <summary>
        /// {0} is a design group id. GetManufacturingParameterSetVersionRoxo reads just the first
        /// returned row to find the snapshot version.
        /// </summary>
        protected virtual string GetAudiologyParameterSetFirstRecordQuery
        {
            get
            {
                return @"SELECT  AUDIOLOGYPARAMETERSET.PARAMETERSETXML FROM DESIGNGROUP 
						INNER JOIN AUDIOLOGYPARAMETERSET ON AUDIOLOGYENGINEERINGMAP.ID = AUDIOLOGYPARAMETERSETMAP.AUDIOLOGYENGINEERINGMAP
						INNER JOIN DESIGN ON DESIGNGROUP.ID = DESIGN.DESIGNGROUP 
						INNER JOIN AUDIOLOGYINSTRUMENT ON DESIGN.ID = AUDIOLOGYINSTRUMENT.DESIGN 
						INNER JOIN AUDIOLOGYENGINEERINGMAP ON AUDIOLOGYINSTRUMENT.ID = AUDIOLOGYENGINEERINGMAP.AUDIOLOGYINSTRUMENT
						INNER JOIN AUDIOLOGYPARAMETERSETMAP ON AUDIOLOGYPARAMETERSET.ID = AUDIOLOGYPARAMETERSETMAP.AUDIOLOGYPARAMETERSET
						WHERE DESIGNGROUP.ID = {0}";
            }
        }
        /// <summary>
        /// Has no placeholders and is run against the PsmExport database; only the first column of
        /// the first row is read, as an Int32.
        /// </summary>
        protected virtual string GetPsmExportVersion
        {
            get
            {
                return "SELECT VERSION FROM EXPORTVERSION ";
            }
        }

        /// <summary>
        /// GetParameterSetByUsageTatra reads the columns by position (id, encrypted name, memory,
        /// channel, value, value type), so their order must not change. {4} is a whole "AND I.SLOPE
        /// ..." clause, {7} the usage, and {8} the firmware string compared as text with
        /// SORTABLEDISPLAY. The ORDER BY decides the order of Parameter elements within each Memory
        /// element.
        /// </summary>
        protected virtual string GetAudiologyParameterSetByUsageQueryTatra
        {
            get
            {
                return @"SELECT     PI.ID
                            , PI.NAME AS PARAMIDENT
                            , M.NAME AS MEM
                            , Channel
	                        , RealValue
	                        , ParameterValueType
			 	    FROM INSTRUMENTGROUPMAP IGM 
					JOIN PARAMETERVALUE PVE ON PVE.AUDIOLOGYINSTRUMENTGROUPID = IGM.AUDIOLOGYINSTRUMENTGROUPID
					JOIN PARAMETERIDENTIFER PI ON PVE.PARAMETERIDENTIFIER = PI.ID
					JOIN MEMORY M ON PVE.MEMORY = M.ID
					JOIN FIRMWARECONFIGURATION START_FW ON PVE.MINFIRMWAREID = START_FW.ID
					JOIN FIRMWARECONFIGURATION END_FW ON PVE.MAXFIRMWAREID = END_FW.ID
	                WHERE IGM.AUDIOLOGYINSTRUMENTID IN (
                            SELECT I.INSTRUMENTID
					        FROM INSTRUMENT I
	                        WHERE I.PRODUCTFAMILYID = {0}
					        AND I.STYLEID = {1}
					        AND I.PEAKOUTPUT = {2}
					        AND I.GAIN = {3}
					        {4} -- I.SLOPE
					        AND I.DESIGNGROUPID = {5}
					        AND I.CIRCUITFEATUREPACKAGEID = {6}
	                    )
	                AND PVE.SOFTWAREUSECASEID = {7}
	                AND START_FW.SORTABLEDISPLAY <= '{8}' -- TARGET ID EX: '06.01.10.99.99'
	                AND END_FW.SORTABLEDISPLAY >= '{8}' -- RETURN POSSIBLE MATCHES EX: '06.01.10.00.00'
                  ORDER BY PVE.PARAMETERVALUETYPE DESC, PVE.PARAMETERIDENTIFIER, CHANNEL
                ";
            }
        }

        /// <summary>
        /// Not virtual, so derived classes cannot replace it. DISTINCT gives one row per instrument
        /// id.
        /// </summary>
        protected string GetPerformanceParameterSetsQueryNonRoxo
        {
            get
            {
                return @"SELECT distinct INSTRUMENTGROUPMAP.AUDIOLOGYINSTRUMENTID AS AUDIOLOGYINSTRUMENT FROM PARAMETERVALUE INNER JOIN INSTRUMENTGROUPMAP ON INSTRUMENTGROUPMAP.AUDIOLOGYINSTRUMENTGROUPID = PARAMETERVALUE.AUDIOLOGYINSTRUMENTGROUPID WHERE PARAMETERVALUE.SOFTWAREUSECASEID=1";
            }
        }

        /// <summary>
        /// File name handed with PsmExportDbPassword to the CreateDataReader overload for every
        /// PsmExport query.
        /// </summary>
        protected virtual string PsmExportDb
        {
            get
            {
                return "PsmExport.db";
            }
        }

        /// <summary>
        /// Paired with PsmExportDb on every export-database reader; derived classes may override
        /// it.
        /// </summary>
        protected virtual string PsmExportDbPassword
        {
            get
            {
                return "";
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Roxo firmware uses the design group in aic; any other firmware reads the export database
        /// and ignores aic.
        /// </summary>
        public int GetManufacturingParameterSetVersion(AudiologyInstrumentConfig aic)
        {
            if (aic.Firmware == Firmware.Roxo)
                return GetManufacturingParameterSetVersionRoxo(aic);
            return GetManufacturingParameterSetVersionTatra();
        }

        /// <summary>
        /// Uses double-checked locking: the unlocked null test skips the lock once loaded, and the
        /// test inside the lock stops a second thread from querying again. The first row's text
        /// goes through GetAudiologyParameter, because it may be plain XML or a Base64 encrypted
        /// payload. The SnapshotVersion attribute of the root ParameterSettings element is then
        /// parsed, so SnapshotVersion="7" caches 7. A missing attribute raises AudiologyException,
        /// and a non-numeric value makes Convert.ToInt32 throw.
        /// </summary>
        private int GetManufacturingParameterSetVersionRoxo(AudiologyInstrumentConfig aic)
        {
            IDataReader rdr = null;

            try
            {
                if (_roxoVersion == null)
                {
                    lock (_parameterLock)
                    {
                        if (_roxoVersion == null)
                        {
                            string paramXml;

                            var sql = string.Format(CultureInfo.InvariantCulture, GetAudiologyParameterSetFirstRecordQuery, aic.DesignGroupID
                                );
                            rdr = this.CreateDataReader(sql, CommandBehavior.SequentialAccess);
                            rdr.Read();
                            paramXml = this.GetAudiologyParameter(rdr.GetString(0));

                            var xmldoc = new XmlDocument();
                            xmldoc.LoadXml(paramXml);
                            // Selecting "ParameterSettings" from the document node matches the
                            // root element only when it has that name. A different root gives
                            // null, and reading Attributes from null throws.
                            var versionAtt = xmldoc.SelectSingleNode("ParameterSettings").Attributes.GetNamedItem("SnapshotVersion");
                            if (versionAtt == null)
                                throw new AudiologyException("Trying to set the manufacturing parameter set version. Cannot find the SnapshotVersion attribute in the parameter XML");
                            var version = versionAtt.Value;
                            _roxoVersion = Convert.ToInt32(version, CultureInfo.InvariantCulture);
                        }
                    }

                }
            }
            finally
            {
                // Runs on success and on exception, so the reader is closed even when parsing
                // throws.
                if (rdr != null && !rdr.IsClosed)
                {
                    rdr.Close();
                }
                rdr = null;
            }

            // Returns 0 only while the value is still unset.
            return (_roxoVersion == null) ? 0 : (int)_roxoVersion;
        }

        /// <summary>
        /// Same double-checked pattern as the Roxo variant, but the source is the export database
        /// and the value does not depend on the instrument.
        /// </summary>
        private int GetManufacturingParameterSetVersionTatra()
        {
            IDataReader rdr = null;

            try
            {
                if (_version == null)
                {
                    lock (_parameterLock)
                    {
                        if (_version == null)
                        {
                            // With no arguments, Format returns the query text unchanged since it
                            // holds no braces.
                            var sql = string.Format(CultureInfo.InvariantCulture, GetPsmExportVersion);
                            rdr = CreateDataReader(PsmExportDb, PsmExportDbPassword, sql, CommandBehavior.SequentialAccess);
                            // An empty table leaves _version null, so 0 is returned and no value
                            // is cached.
                            if (rdr.Read())
                            {
                                _version = rdr.GetInt32(0);
                            }
                        }
                    }
                }
            }
            finally
            {
                if (rdr != null && !rdr.IsClosed)
                {
                    rdr.Close();
                }
                rdr = null;
            }

            return (_version == null) ? 0 : (int)_version;
        }

        /// <summary>
        /// Returns the list of non roxo instrument ids that contain parameter sets
        /// </summary>
        public Hashtable GetNonRoxoInstrumentsThatHaveParameterSets() 
        {
            // Used as a set: the keys are instrument ids and the values null. Hashtable.Add throws
            // on a duplicate key; the query's DISTINCT is what keeps ids unique.
            var idList = new Hashtable();
            IDataReader dr = null;
            // CloseConnection makes the reader's close also close its connection, and the using
            // block disposes the reader when the loop ends or throws.
            using (dr = CreateDataReader(PsmExportDb, PsmExportDbPassword, 
                                         GetPerformanceParameterSetsQueryNonRoxo,
                                         CommandBehavior.CloseConnection))
            {
                while (dr.Read())
                {
                    idList.Add(Convert.ToInt32(dr["AUDIOLOGYINSTRUMENT"], CultureInfo.InvariantCulture), null);
                }
            }

            return idList;
        }

        /// <summary>
        /// Usage code 1; GetPerformanceParameterSet, GetCompressionThresholdParameterSet and
        /// GetDFOGCreationParameters delegate here and share the same cache entry.
        /// </summary>
        public List<string> GetCreationParameters(int ProductFamilyID, int StyleID, int PeakOutput, int Gain, string Slope, int DesignGroupID, int CircuitFeaturePackageID, string FWConfigString)
        {
            return GetParameterSetByUsage(ProductFamilyID, StyleID, PeakOutput, Gain, Slope, DesignGroupID, CircuitFeaturePackageID, 1, FWConfigString);
        }

        /// <summary>
        /// Usage code 2; GetBrandingParameterSet returns the same data as an array.
        /// </summary>
        public List<string> GetBrandingParameters(int ProductFamilyID, int StyleID, int PeakOutput, int Gain, string Slope, int DesignGroupID, int CircuitFeaturePackageID, string FWConfigString)
        {
            return GetParameterSetByUsage(ProductFamilyID, StyleID, PeakOutput, Gain, Slope, DesignGroupID, CircuitFeaturePackageID, 2, FWConfigString);
        }

        /// <summary>
        /// Usage code 4.
        /// </summary>
        public List<string> GetFullOnGainParameters(int ProductFamilyID, int StyleID, int PeakOutput, int Gain, string Slope, int DesignGroupID, int CircuitFeaturePackageID, string FWConfigString)
        {

            return GetParameterSetByUsage(ProductFamilyID, StyleID, PeakOutput, Gain, Slope, DesignGroupID, CircuitFeaturePackageID, 4, FWConfigString);

        }

        /// <summary>
        /// Usage code 5.
        /// </summary>
        public List<string> GetShipSettingParameters(int ProductFamilyID, int StyleID, int PeakOutput, int Gain, string Slope, int DesignGroupID, int CircuitFeaturePackageID, string FWConfigString)
        {

            return GetParameterSetByUsage(ProductFamilyID, StyleID, PeakOutput, Gain, Slope, DesignGroupID, CircuitFeaturePackageID, 5, FWConfigString);

        }

        /// <summary>
        /// Gives exactly the result of GetCreationParameters for the same arguments.
        /// </summary>
        public List<string> GetPerformanceParameterSet(int ProductFamilyID, int StyleID, int PeakOutput, int Gain, string Slope, int DesignGroupID, int CircuitFeaturePackageID, string FWConfigString)
        {
            return GetCreationParameters(ProductFamilyID, StyleID, PeakOutput, Gain, Slope, DesignGroupID, CircuitFeaturePackageID, FWConfigString);
        }

        /// <summary>
        /// Gives exactly the result of GetCreationParameters for the same arguments.
        /// </summary>
        public List<string> GetCompressionThresholdParameterSet(int ProductFamilyID, int StyleID, int PeakOutput, int Gain, string Slope, int DesignGroupID, int CircuitFeaturePackageID, string FWConfigString)
        {
            return GetCreationParameters(ProductFamilyID, StyleID, PeakOutput, Gain, Slope, DesignGroupID, CircuitFeaturePackageID, FWConfigString);
        }

        /// <summary>
        /// Same query and cache entry as GetBrandingParameters, converted to an array.
        /// </summary>
        public string[] GetBrandingParameterSet(int ProductFamilyID, int StyleID, int PeakOutput, int Gain, string Slope, int DesignGroupID, int CircuitFeaturePackageID, string FWConfigString)
        {
            return GetParameterSetByUsage(ProductFamilyID, StyleID, PeakOutput, Gain, Slope, DesignGroupID, CircuitFeaturePackageID, 2, FWConfigString).ToArray();
        }

        /// <summary>
        /// Fetches usage code 3, then points generic memory names at one memory slot. MemoryIndex
        /// is zero-based, so index 0 turns "RAM_Memory" into "RAM_Memory1" and "EEPROM_Memory" into
        /// "EEPROM_Memory1". The quotes are part of the search text, so only a whole quoted
        /// attribute value is replaced. The list is a copy, so these edits never reach the cache.
        /// </summary>
        public string[] GetBestFitParameterSet(int MemoryIndex, int ProductFamilyID, int StyleID, int PeakOutput, int Gain, string Slope, int DesignGroupID, int CircuitFeaturePackageID, string FWConfigString)
        {
            var paramList = GetParameterSetByUsage(ProductFamilyID, StyleID, PeakOutput, Gain, Slope, DesignGroupID, CircuitFeaturePackageID, 3, FWConfigString);

            string toRam = string.Format(CultureInfo.InvariantCulture, "\"RAM_Memory{0}\"", (MemoryIndex + 1));
            string toEeprom = string.Format(CultureInfo.InvariantCulture, "\"EEPROM_Memory{0}\"", (MemoryIndex + 1));
            for (int i = 0; i < paramList.Count; i++)
            {
                paramList[i] = paramList[i].Replace("\"RAM_Memory\"", toRam);
                paramList[i] = paramList[i].Replace("\"EEPROM_Memory\"", toEeprom);
            }

            return paramList.ToArray();
        }

        /// <summary>
        /// Gives exactly the result of GetCreationParameters for the same arguments.
        /// </summary>
        public List<string> GetDFOGCreationParameters(int ProductFamilyID, int StyleID, int PeakOutput, int Gain, string Slope, int DesignGroupID, int CircuitFeaturePackageID, string FWConfigString)
        {
            return GetCreationParameters(ProductFamilyID, StyleID, PeakOutput, Gain, Slope, DesignGroupID, CircuitFeaturePackageID, FWConfigString);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Routing depends only on the "12" prefix of fwConfigString; a null string throws here
        /// before any query.
        /// </summary>
        private List<string> GetParameterSetByUsage(int productFamilyId, int styleId, int peakOutput, int gain, string slope, int designGroupId, int circuitFeaturePackageId, int usage, string fwConfigString)
        {
            if (fwConfigString.StartsWith("12"))
            {
                return GetParameterSetByUsageRoxo(productFamilyId, styleId, peakOutput, gain, slope, designGroupId, circuitFeaturePackageId, usage, fwConfigString);
            }
            return GetParameterSetByUsageTatra(productFamilyId, styleId, peakOutput, gain, slope, designGroupId, circuitFeaturePackageId, usage, fwConfigString);
        }

        /// <summary>
        /// Builds the export-database query, then on a cache miss turns its rows into Memory
        /// element strings. Rows are grouped by memory name and value type, and each group's
        /// Parameter elements are joined in row order. The whole build runs under _parameterLock,
        /// which also covers the static name cache.
        /// </summary>
        private List<string> GetParameterSetByUsageTatra(int productFamilyId, int styleId, int peakOutput, int gain, string slope, int designGroupId, int circuitFeaturePackageId, int usage, string fwConfigString)
        {
            IDataReader rdr = null;
            var parameterList = new List<string>();

            try
            {
                // Blank or whitespace slope matches rows whose slope is NULL or empty. Otherwise
                // the value is trimmed and single quotes doubled, so " A'B " becomes " AND I.SLOPE
                // = 'A''B' ".
                var slopeSql = string.IsNullOrWhiteSpace(slope)
                                   ? " AND (I.SLOPE IS NULL OR I.SLOPE='') "
                                   : string.Format(CultureInfo.InvariantCulture, " AND I.SLOPE = '{0}' ", slope.Trim().Replace("'", "''"));

                // Pads a one-digit leading field so the text comparison with SORTABLEDISPLAY lines
                // up: "6.01.10" becomes "06.01.10". A string shorter than two characters throws
                // IndexOutOfRangeException here.
                var fwString = fwConfigString.ToCharArray()[1] == '.' ? "0" + fwConfigString : fwConfigString;

                var sql = new StringBuilder();
                sql.AppendFormat(CultureInfo.InvariantCulture, GetAudiologyParameterSetByUsageQueryTatra
                    , productFamilyId
                    , styleId
                    , peakOutput
                    , gain
                    , slopeSql
                    , designGroupId
                    , circuitFeaturePackageId
                    , usage
                    , fwString.Replace("'", "''"));

                var s = sql.ToString();

                // Upper-casing means queries differing only in letter case share one cache entry.
                var paramKey = s.ToUpperInvariant();

                lock (_parameterLock)
                {
                    if (!_parameterCache.ContainsKey(paramKey))
                    {
                        // query db...
                        using (rdr = CreateDataReader(PsmExportDb, PsmExportDbPassword, s, CommandBehavior.CloseConnection))
                        {
                            if (rdr != null)
                            {
                                // One QuickCipher instance decrypts every new parameter name met
                                // in this call.
                                var qc = new QuickCipher();
                                var memoryBuilders = new List<PsmParam>();

                                while (rdr.Read())
                                {
                                    // join parameter id with name (mapping from built-in names)
                                    // decrypt name using our quick encryption mechanism (see store for description)
                                    var parameterId = rdr.GetInt32(0);
                                    string parameterName;
                                    if (_parameterIdNameCache.ContainsKey(parameterId))
                                    {
                                        parameterName = _parameterIdNameCache[parameterId];
                                    }
                                    else
                                    {
                                        // Column 1 holds the encrypted name as Base64, so it is
                                        // decoded to bytes before decryption; malformed Base64
                                        // throws FormatException.
                                        var encryptedByteArray = Convert.FromBase64String(rdr.GetString(1));
                                        parameterName = qc.Decrypt(encryptedByteArray);
                                        _parameterIdNameCache.Add(parameterId, parameterName);
                                    }

                                    var memory = rdr.GetString(2);
                                    var channel = rdr.GetInt32(3);
                                    var realValue = rdr.GetDouble(4);
                                    // Value type 0 maps to "Acoustic"; any other number maps to
                                    // "Digital".
                                    var valueType = rdr.GetInt32(5) == 0 ? "Acoustic" : "Digital";

                                    // Formatted with the invariant culture, so a real value such
                                    // as 1.5 is always written with a dot. Name and values are
                                    // inserted without XML escaping.
                                    var param = string.Format(CultureInfo.InvariantCulture, "<Parameter ID=\"{0}\" Channel=\"{1}\" Value=\"{2}\" />", parameterName, channel, realValue);
                                    // Searches the groups built so far in a linear scan; the first
                                    // row for a new memory name and value type pair starts a
                                    // group, and later rows append their Parameter element to it.
                                    var existingMemory = memoryBuilders.FirstOrDefault(x => x.Memory == memory && x.ValueType == valueType);
                                    if (existingMemory == null)
                                    {
                                        memoryBuilders.Add(new PsmParam
                                            {
                                                Memory = memory,
                                                ValueType = valueType,
                                                Parameters = param
                                            });
                                    }
                                    else
                                    {
                                        existingMemory.Parameters += param;
                                    }
                                }

                                // Ordinal-descending order on "Digital"/"Acoustic" puts every
                                // Digital group before any Acoustic one, then groups follow by
                                // memory name. The list is cached even if no rows matched, so an
                                // empty result is also remembered.
                                parameterList.AddRange(memoryBuilders.OrderByDescending(x => x.ValueType).ThenBy(x => x.Memory).Select(param => param.GetXml()));
                                _parameterCache.Add(paramKey, parameterList);
                            }
                        }
                    }
                    else
                    {
                        // found in database cache
                        _parameterCache.MarkKeyAsMostRecent(paramKey);
                        parameterList = _parameterCache[paramKey];
                    }
                    // Returns a copy so callers can edit the list without changing the cached one.
                    return new List<string>(parameterList);
                }
            }
            finally
            {
                // Closes a reader still open if an exception ended the method early.
                if (rdr != null && !rdr.IsClosed)
                {
                    rdr.Close();
                }
            }
        }

        /// <summary>
        /// Queries the default connection and returns each row's first column, passed through
        /// GetAudiologyParameter; the caching and copy rules match the export-database path.
        /// </summary>
        private List<string> GetParameterSetByUsageRoxo(int productFamilyId, int styleId, int peakOutput, int gain, string slope, int designGroupId, int circuitFeaturePackageId, int usage, string fwConfigString)
        {
            IDataReader rdr = null;
            var parameterList = new List<string>();

            try
            {
                string value;
                // The fragment completes "HEARINGINSTRUMENT.SLOPE {4}" inside parentheses: a blank
                // slope gives "(HEARINGINSTRUMENT.SLOPE Is Null OR Slope='')", and "B" gives
                // "(HEARINGINSTRUMENT.SLOPE ='B')".
                if (string.IsNullOrEmpty(slope) || slope.Trim() == string.Empty)
                {
                    value = "Is Null OR Slope=''";
                }
                else
                {
                    value = string.Format(CultureInfo.InvariantCulture, "='{0}'", slope.Trim().Replace("'", "''"));
                }

                var sql = new StringBuilder();
                // Here the firmware string is only quote-escaped, not zero-padded as in the
                // export-database path.
                sql.AppendFormat(CultureInfo.InvariantCulture, GetAudiologyParameterSetByUsageQuery, productFamilyId, 
                    styleId, 
                    peakOutput,
                    gain,
                    value, 
                    designGroupId, 
                    circuitFeaturePackageId, 
                    usage,
                    fwConfigString.Replace("'", "''"));

                var s = sql.ToString();

                var paramKey = s.ToUpperInvariant();

                lock (_parameterLock)
                {
                    if (!_parameterCache.ContainsKey(paramKey))
                    {
                        // query db...
                        using (rdr = CreateDataReader(s, CommandBehavior.CloseConnection))
                        {
                            if (rdr != null)
                            {
                                // DataTable.Load reads every row before parsing starts. A database
                                // NULL becomes DBNull, whose ToString is empty, and
                                // GetAudiologyParameter returns that empty string as it is.
                                var dt = new DataTable();
                                dt.Load(rdr);

                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    parameterList.Add(GetAudiologyParameter(dt.Rows[i].ItemArray[0].ToString()));
                                }

                                _parameterCache.Add(paramKey, parameterList);
                            }
                        }
                    }
                    else
                    {
                        // found in database cache
                        _parameterCache.MarkKeyAsMostRecent(paramKey);
                        parameterList = _parameterCache[paramKey];
                    }

                    return new List<string>(parameterList);
                }
            }
            finally
            {
                if (rdr != null && !rdr.IsClosed)
                {
                    rdr.Close();
                }
            }
        }

        /// <summary>
        /// Like GetParameterSetByUsageRoxo with an extra set-type filter. Type goes to {7} and
        /// Usage to {8}, matching the query's placeholder order. A null FWConfigString is formatted
        /// as empty text, so the firmware bounds are compared with ''.
        /// </summary>
        private List<string> GetParameterSetByUsageAndType(int ProductFamilyID, int StyleID, int PeakOutput, int Gain, string Slope, int DesignGroupID, int CircuitFeaturePackageID, int Usage, int Type, string FWConfigString)
        {
            IDataReader rdr = null;
            var parameterList = new List<string>();

            try
            {
                string value;

                if (Slope == null || Slope == string.Empty || Slope.Trim() == string.Empty)
                {
                    value = "Is Null OR Slope=''";
                }
                else
                {
                    value = string.Format(CultureInfo.InvariantCulture, "='{0}'", Slope.Trim().Replace("'", "''"));
                }

                var sql = new StringBuilder();
                sql.AppendFormat(CultureInfo.InvariantCulture, GetAudiologyParameterSetByUsageByTypeQuery, ProductFamilyID, StyleID, PeakOutput, Gain, value, DesignGroupID, CircuitFeaturePackageID, Type, Usage, FWConfigString == null ? null : FWConfigString.Replace("'", "''"));

                var s = sql.ToString();

                var paramKey = s.ToUpperInvariant();

                lock (_parameterLock)
                {
                    if (!_parameterCache.ContainsKey(paramKey))
                    {
                        // query db...
                        using (rdr = this.CreateDataReader(s, CommandBehavior.CloseConnection))
                        {
                            if (rdr != null)
                            {
                                var dt = new DataTable();
                                dt.Load(rdr);
                                for (int i = 0; i < dt.Rows.Count; i++)
                                {
                                    parameterList.Add(this.GetAudiologyParameter(dt.Rows[i].ItemArray[0].ToString()));
                                }
                                _parameterCache.Add(paramKey, parameterList);
                            }
                        }
                    }
                    else
                    {
                        // found in database cache
                        _parameterCache.MarkKeyAsMostRecent(paramKey);
                        parameterList = _parameterCache[paramKey];
                    }
                    return new List<string>(parameterList);
                }
            }
            finally
            {
                if (rdr != null && !rdr.IsClosed)
                {
                    rdr.Close();
                }
            }
        }

        /// <summary>
        /// Returns plain XML as it is and decodes anything else. Null gives null; text shorter than
        /// 5 characters, or starting with "&lt;?xml" or "&lt;Memory", is returned unchanged. Any
        /// other text is read as Base64, decrypted with DataEncryptor and a fixed key, and decoded
        /// as UTF-8; text that is not valid Base64 throws FormatException.
        /// </summary>
        private string GetAudiologyParameter(string data)
        {
            if (data == null)
            {
                return null;
            }

            if (data.Length < 5)
            {
                return data;
            }

            if (data.Substring(0, 5) == "<?xml")
            {
                return data;
            }

            if (data.Substring(0, 7) == "<Memory")
            {
                return data;
            }

            var compressedByteArray = Convert.FromBase64String(data);
            // The call decrypts; despite the variable names, no decompression step happens here.
            var decompressedByteArray = new DataEncryptor().Decrypt(compressedByteArray, "<data-encryption-key>");
            var decompressedString = Encoding.UTF8.GetString(decompressedByteArray);

            return decompressedString;
        }
        #endregion
        #region Nested type: PsmParam

        /// <summary>
        /// Maps a parameter id to its decrypted name for the life of the process. It is only
        /// touched inside _parameterLock, because Dictionary is not safe for concurrent writes.
        /// </summary>
        private static Dictionary<int, string> _parameterIdNameCache = new Dictionary<int, string>();

        /// <summary>
        /// Accumulates the Parameter elements of one memory name and value type pair while rows are
        /// read.
        /// </summary>
        class PsmParam
        {
            public string Memory { get; set; }
            public string ValueType { get; set; }
            public string Parameters { get; set; }

            public string GetXml()
            {
                // Memory "M1" with type "Digital" gives <Memory Type="M1"
                // SerializationParameterFormat="Digital"> followed by the concatenated Parameter
                // elements and </Memory>; values are inserted unescaped.
                return string.Format(CultureInfo.InvariantCulture, "<Memory Type=\"{0}\" SerializationParameterFormat=\"{1}\">{2}</Memory>", Memory, ValueType, Parameters);
            }
        }
        #endregion
    }
}
