/*
 * Reads general database facts: the current schema version, the catalog edition of a product line
 * include, and an engineering instrument ID for an audiology configuration. The schema version is
 * cached per instance once it has been read. Catalog editions are cached in a static dictionary
 * shared by all instances and guarded by locking on it. On a cache miss the edition is read from
 * the database and stored, defaulting to 0 when no row exists.
 */
namespace Zenrovio.Dormerex.Audiology.Data.Sql
{
    using System;
    using System.Data;
    using System.Globalization;
    using Framework;
    using System.Reflection;
    using Zenrovio.Framework.Data.Sql;

    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public abstract class SqlAudiologyGeneralData : SqlGenericDataBase, IAudiologyGeneralData
    {
        /// <summary>
        /// Holds the version after the first successful read. It is meaningful only once
        /// _dbVersionCached is true.
        /// </summary>
        private DBVersion _dBVersion;

        /// <summary>
        /// A per-instance flag, set only after all three version fields have been read, so a failed
        /// read leaves it false and the query is retried on the next call.
        /// </summary>
        private bool _dbVersionCached;

        /// <summary>
        /// A cache of ProductLineId to catalog version.
        /// The product Line Id is checked against the underlying 
        /// database and the catalog version is cached.
        /// This is shared across instances.
        /// </summary>
        static RecentlyUsedDictionary<int, int> _ProductLineToCatalogCache = 
            new RecentlyUsedDictionary<int, int>(4);

        /// <summary>
        /// Returns the DBVERSION row with the highest ID, querying the database only on the first
        /// call for this instance.
        /// </summary>
        public DBVersion GetDatabaseVersion()
        {
            if (_dbVersionCached == false)
            {
                _dBVersion = new DBVersion();
                string query = "SELECT DBVERSION.ID," +
                                   "DBVERSION.MAJORVERSION," +
                                   " DBVERSION.MINORVERSION" +
                                   " FROM DBVERSION" +
                                   " where ID in" +
                                   " (SELECT MAX(DBVERSION.ID) " +
                                   " FROM DBVERSION)";

                using (IDataReader dr = this.CreateDataReader(query))
                {
                    dr.Read();

                    // Columns are read by position in SELECT order: ID, major version, then minor
                    // version.
                    _dBVersion.VersionID = Convert.ToInt32(dr[0], CultureInfo.InvariantCulture);
                    _dBVersion.Major = Convert.ToInt32(dr[1], CultureInfo.InvariantCulture);
                    _dBVersion.Minor = Convert.ToInt32(dr[2], CultureInfo.InvariantCulture);
                }
                _dbVersionCached = true;
            }

            return _dBVersion;
        }

        /// <summary>
        /// Returns the catalog edition of a product line include, from the shared cache when
        /// present, otherwise from the database. A missing row yields 0, and that 0 is cached too.
        /// </summary>
        public int GetCatalogEditionFromProductLineInclude(int ProductLineInclude)
        {
            lock (_ProductLineToCatalogCache)
            {
                if (_ProductLineToCatalogCache.ContainsKey(ProductLineInclude))
                {
                    // keep the cache warm
                    _ProductLineToCatalogCache.MarkKeyAsMostRecent(ProductLineInclude);

                    //return cached value
                    return _ProductLineToCatalogCache[ProductLineInclude];
                }
            }

            //default case returned when nothing is found (e.g. empty table)
            int catalogEdition = 0;

            //look in the underlying database
            using (IDataReader dr = CreateDataReader(string.Format(CultureInfo.InvariantCulture, "SELECT CATALOGEDITION FROM PRODUCTLINEINCLUDE WHERE ID={0}", ProductLineInclude)))
            {
                if (dr.Read())
                {
                    catalogEdition = dr.GetInt32(0);
                }
            }

            //cache (and possible overwrite) the value.
            lock (_ProductLineToCatalogCache)
            {
                // Locking on the shared dictionary serializes every access to it from any
                // instance.
                _ProductLineToCatalogCache.Add(ProductLineInclude, catalogEdition);
            }
            
            return catalogEdition;
        }

        /// <summary>
        /// Returns the first engineering instrument ID linked to the configuration, or null when
        /// none matches. Unlike the adapter lookup, slope is not used and there is no ORDER BY, so
        /// the database decides which row comes first when several match.
        /// </summary>
        public int? GetEngineeringInstrumentIDFromAudiologyInstrumentConfig(
            int circuitFeaturePkgId,
            int designGroupId,
            int matrixPeakOutput,
            int matrixGain,
            int productFamilyId,
            int styleId)
        {
            
            // The arguments are passed in placeholder order, which differs from the parameter
            // order: product family is {0} and circuit feature package is {1}.
            using (IDataReader dr = CreateDataReader(string.Format(
                CultureInfo.InvariantCulture,
                @"SELECT ENGINEERINGINSTRUMENT.ID
				FROM STYLE INNER JOIN (
				PRODUCTFAMILY INNER JOIN (
				ENGINEERINGINSTRUMENT INNER JOIN (
				HEARINGINSTRUMENT INNER JOIN (
				DESIGN INNER JOIN (
				AUDIOLOGYINSTRUMENT INNER JOIN AUDIOLOGYENGINEERINGMAP ON AUDIOLOGYINSTRUMENT.ID = AUDIOLOGYENGINEERINGMAP.AUDIOLOGYINSTRUMENT)
				ON DESIGN.ID = AUDIOLOGYINSTRUMENT.DESIGN)
				ON HEARINGINSTRUMENT.ID = DESIGN.HEARINGINSTRUMENT)
				ON ENGINEERINGINSTRUMENT.ID = AUDIOLOGYENGINEERINGMAP.ENGINEERINGINSTRUMENT)
				ON PRODUCTFAMILY.ID = HEARINGINSTRUMENT.PRODUCTFAMILY)
				ON STYLE.ID = HEARINGINSTRUMENT.STYLE
				WHERE (
					PRODUCTFAMILY.ID={0}
					AND AUDIOLOGYINSTRUMENT.CIRCUITFEATUREPACKAGE={1}
					AND STYLE.ID={2}
					AND DESIGN.DESIGNGROUP={3}
					AND HEARINGINSTRUMENT.PEAKOUTPUT={4}
					AND HEARINGINSTRUMENT.GAIN={5}
					)",
               
                productFamilyId,
                circuitFeaturePkgId,
                styleId,
                designGroupId,
                matrixPeakOutput,
                matrixGain))) {

                if (dr.Read()) {
                    return dr.GetInt32(0);
                }
            }

            return null;
        }
    }
}
