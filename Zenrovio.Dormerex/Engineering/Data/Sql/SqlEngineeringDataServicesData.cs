/*
 * Runs read-only SQL lookups over an engineering catalogue of platforms, firmware, model
 * revisions, parts, part packages and measurements, and returns each result set as an IDataReader
 * from the base class's CreateDataReader. Queries are held as format strings: numeric IDs are
 * written in with the invariant culture, and revision text goes through EscapeSqlLiteral before it
 * lands inside a quoted literal. Lookups chain by key, from platform to platform revisions to
 * firmware to firmware revisions to model revisions, and from parts to packages to their main and
 * associated parts, measurement sets and measurements. The class adds no fields, and
 * GetDatabaseVersion is the only method that reads its own reader.
 */
using Zenrovio.Framework.Data.Sql;
using System;
using System.Data;
using System.Data.Common;
using System.Reflection;
using System.Text;
using System.Globalization;

namespace Zenrovio.Dormerex.Engineering.Data.Sql
{
	/// <summary>
	/// Abstract data-access class that answers IEngineeringDataServices with SQL text built on
	/// SqlGenericDataBase.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = false)]
	public abstract class SqlEngineeringDataServicesData : SqlGenericDataBase, IEngineeringDataServices
	{

		/// <summary>
		/// Product type codes kept as text, while the shell-code query writes the same two codes as
		/// numeric literals.
		/// </summary>
		const string PRODUCTTYPE_CUSTOM = "0";
		const string PRODUCTTYPE_NONECUSTOM = "1";

		/// <summary>
		/// Leaves out one platform by its exact NAME text and sorts the rest by name, then version.
		/// </summary>
		const string GET_ALL_PLATFORMS =
			@"
			SELECT ID, NAME, DESCRIPTION, VERSION
			FROM DSPPLATFORM
			WHERE NOT NAME = 'EZAIRO WITH E2M2'
			ORDER BY NAME, VERSION
		";

		const string GET_ALL_SHELLCODES =
		  @"SELECT ID, CODE as NAME, DESCRIPTION FROM SHELLTYPE WHERE PRODUCTTYPE = 0 OR PRODUCTTYPE = 1 ORDER BY ID ";

		const string GET_ALL_PARTS =
		  @"SELECT ID, MODELPARTTYPE, NAME, DESCRIPTION FROM MODELPART ORDER BY MODELPART.ID ";

		const string GET_ALL_PARTTYPES =
		  @"SELECT ID, NAME FROM MODELPARTTYPE ORDER BY ID ";

		/// <summary>
		/// {0} is the platform ID, and the VERSION values returned are the text that later queries
		/// take as a platform revision.
		/// </summary>
		const string GET_PLATFORMREVISIONS =
		  @"SELECT ID, NAME, VERSION FROM PLATFORMREVISION WHERE PLATFORMREVISION.PLATFORM = {0} ORDER BY NAME, VERSION ";

		/// <summary>
		/// {0} is the platform ID and {1} the platform revision's VERSION text. DISTINCT is needed
		/// because a firmware with several revisions linked to the same platform revision would
		/// otherwise come back once per revision. The join to DSPPLATFORM only requires that the
		/// firmware's platform row exists.
		/// </summary>
		const string GET_FIRMWARESBYPLATFORM =
		  "SELECT DISTINCT FIRMWARE.ID, FIRMWARE.NAME, FIRMWARE.VERSION FROM FIRMWARE, PLATFORMREVISION, PLATFORMFIRMWAREREVISION, FIRMWAREREVISION, " +
		  "  DSPPLATFORM WHERE PLATFORMREVISION.VERSION = '{1}' " +
		  "  AND PLATFORMREVISION.PLATFORM = {0} " +
		  "  AND PLATFORMREVISION.ID = PLATFORMFIRMWAREREVISION.PLATFORMREVISION " +
		  "  AND FIRMWAREREVISION.ID = PLATFORMFIRMWAREREVISION.FIRMWAREREVISION " +
		  "  AND FIRMWARE.ID = FIRMWAREREVISION.FIRMWARE " +
		  "  AND FIRMWARE.PLATFORM = DSPPLATFORM.ID ORDER BY FIRMWARE.ID ";

		/// <summary>
		/// {0} platform ID, {1} platform revision VERSION text, {2} firmware ID, giving the
		/// revisions of that firmware linked to that platform revision.
		/// </summary>
		const string GET_FIRMWAREREVISIONSBYPLATFORMFIRMWARE =
		  "SELECT FIRMWAREREVISION.ID, FIRMWAREREVISION.VERSION, FIRMWAREREVISION.NAME FROM PLATFORMREVISION, PLATFORMFIRMWAREREVISION, FIRMWAREREVISION WHERE PLATFORMREVISION.VERSION = '{1}' " +
		  "  AND PLATFORMREVISION.PLATFORM = {0} " +
		  "  AND FIRMWAREREVISION.FIRMWARE = {2} " +
		  "  AND PLATFORMREVISION.ID = PLATFORMFIRMWAREREVISION.PLATFORMREVISION " +
		  "  AND FIRMWAREREVISION.ID = PLATFORMFIRMWAREREVISION.FIRMWAREREVISION ORDER BY FIRMWAREREVISION.ID ";
		/// <summary>
		/// {1} is matched against the firmware revision's VERSION text, not its ID, and model
		/// revisions are reached through FIRMWARECONFIGURATION.
		/// </summary>
		const string GET_MODELREVISIONBYFIRMWARE =
		  "SELECT MODELREVISION.ID, MODELREVISION.NAME FROM MODELREVISION, FIRMWARECONFIGURATION, FIRMWAREREVISION WHERE FIRMWAREREVISION.FIRMWARE = {0} " +
		  "  AND FIRMWAREREVISION.VERSION = '{1}' " +
		  "  AND FIRMWAREREVISION.ID = FIRMWARECONFIGURATION.FIRMWAREREVISION " +
		  "  AND MODELREVISION.ID = FIRMWARECONFIGURATION.MODELREVISION ORDER BY MODELREVISION.ID ";

		const string GET_PARTSBYPARTTYPE =
		  @"SELECT ID, NAME, DESCRIPTION, MODELPARTTYPE FROM MODELPART WHERE MODELPARTTYPE = {0} ORDER BY ID ";

		/// <summary>
		/// Only packages whose primary part is {0} match, so packages that merely contain the part
		/// as an item are not returned.
		/// </summary>
		const string GET_PARTPACKAGESBYPART =
		  @"SELECT MODELPARTPACKAGE.ID, MODELPARTPACKAGE.NAME, MODELPARTPACKAGE.DESCRIPTION FROM MODELPARTPACKAGE WHERE MODELPARTPACKAGE.PRIMARYMODELPART = {0} ORDER BY MODELPARTPACKAGE.ID ";

		/// <summary>
		/// Packages whose primary part has part type {0}.
		/// </summary>
		const string GET_PARTPACKAGESBYPARTTYPE =
		  "SELECT MODELPARTPACKAGE.ID, MODELPARTPACKAGE.NAME, MODELPARTPACKAGE.DESCRIPTION FROM MODELPARTPACKAGE, MODELPART WHERE MODELPART.MODELPARTTYPE = {0} " +
		  "  AND MODELPART.ID = MODELPARTPACKAGE.PRIMARYMODELPART ORDER BY MODELPARTPACKAGE.ID ";

		/// <summary>
		/// {0} is compared with PLATFORMREVISION.PLATFORM and {1} with its VERSION text. The trailing
		/// ORDER BY also orders the union built in GetPartsByPlatformAndFirmware.
		/// </summary>
		const string GET_PARTSBYPLATFORM =
			"SELECT MODELPART.ID, MODELPART.NAME, MODELPART.MODELPARTTYPE " +
			"FROM MODELPART, MODELPARTHYBRIDMAP, HYBRID, PLATFORMREVISION " +
			"WHERE PLATFORMREVISION.PLATFORM = {0} " +
			"  AND PLATFORMREVISION.VERSION = '{1}' " +
			"  AND PLATFORMREVISION.ID = HYBRID.PLATFORMREVISION " +
			"  AND HYBRID.ID = MODELPARTHYBRIDMAP.HYBRID " +
			"  AND MODELPART.ID = MODELPARTHYBRIDMAP.MODELPART " +
			"ORDER BY MODELPART.MODELPARTTYPE, MODELPART.ID ";

		/// <summary>
		/// Walks from a firmware revision, given by firmware ID {0} and VERSION text {1}, through
		/// its configurations and hardware items to every part in each package. It has no ORDER BY
		/// of its own; as the first branch of the union in GetPartsByPlatformAndFirmware, ordering
		/// comes from the later branch. Its ID, NAME, MODELPARTTYPE columns match
		/// GET_PARTSBYPLATFORM by position, which the union needs.
		/// </summary>
		const string GET_PARTSBYFIRMWARE =
				"SELECT MODELPART.ID, MODELPART.NAME, MODELPART.MODELPARTTYPE " +
				"FROM MODELPART, MODELPARTPACKAGE, HARDWARECONFIGITEM, " +
				"  INSTRUMENTCONFIGURATION, FIRMWARECONFIGURATION, FIRMWAREREVISION, " +
				"  MODELPARTPACKAGEITEM " +
				"WHERE FIRMWAREREVISION.FIRMWARE = {0} " +
				"  AND FIRMWAREREVISION.VERSION = '{1}' " +
				"  AND FIRMWAREREVISION.ID = FIRMWARECONFIGURATION.FIRMWAREREVISION " +
				"  AND FIRMWARECONFIGURATION.ID = INSTRUMENTCONFIGURATION.FIRMWARECONFIGURATION " +
				"  AND INSTRUMENTCONFIGURATION.HARDWARECONFIGURATION = HARDWARECONFIGITEM.HARDWARECONFIGURATION " +
				"  AND MODELPARTPACKAGE.ID = HARDWARECONFIGITEM.MODELPARTPACKAGE " +
				"  AND MODELPART.ID = MODELPARTPACKAGEITEM.PART " +
				"  AND MODELPARTPACKAGE.ID = MODELPARTPACKAGEITEM.MODELPARTPACKAGE ";

		/// <summary>
		/// Same walk as GET_PARTSBYFIRMWARE, but {1} is compared with the firmware revision's
		/// numeric ID rather than its VERSION text, so it is written unquoted, and {2} limits the
		/// configurations to one model revision.
		/// </summary>
		const string GET_PARTSBYFIRMWARELIMITEDBYMODELREVISION =
				"SELECT MODELPART.ID, MODELPART.NAME, MODELPART.MODELPARTTYPE " +
				"FROM MODELPART, MODELPARTPACKAGE, HARDWARECONFIGITEM, " +
				"  INSTRUMENTCONFIGURATION, FIRMWARECONFIGURATION, FIRMWAREREVISION, " +
				"  MODELPARTPACKAGEITEM " +
				"WHERE FIRMWAREREVISION.FIRMWARE = {0} " +
				"  AND FIRMWAREREVISION.ID = {1} " +
				"  AND FIRMWARECONFIGURATION.MODELREVISION = {2} " +
				"  AND FIRMWAREREVISION.ID = FIRMWARECONFIGURATION.FIRMWAREREVISION " +
				"  AND FIRMWARECONFIGURATION.ID = INSTRUMENTCONFIGURATION.FIRMWARECONFIGURATION " +
				"  AND INSTRUMENTCONFIGURATION.HARDWARECONFIGURATION = HARDWARECONFIGITEM.HARDWARECONFIGURATION " +
				"  AND MODELPARTPACKAGE.ID = HARDWARECONFIGITEM.MODELPARTPACKAGE " +
				"  AND MODELPART.ID = MODELPARTPACKAGEITEM.PART " +
				"  AND MODELPARTPACKAGE.ID = MODELPARTPACKAGEITEM.MODELPARTPACKAGE ";

		/// <summary>
		/// DISTINCT keeps one row per package when several hardware config items of the
		/// instrument's configuration point at the same package.
		/// </summary>
		const string LOCATE_PARTPACKAGES_FOR_ENGINEERINGID =
			"SELECT DISTINCT MODELPARTPACKAGE.ID, MODELPARTPACKAGE.NAME, MODELPARTPACKAGE.DESCRIPTION " +
			"FROM MODELPARTPACKAGE, HARDWARECONFIGITEM, INSTRUMENTCONFIGURATION, " +
			"ENGINEERINGINSTRUMENT " +
			"WHERE ENGINEERINGINSTRUMENT.ID = {0} " +
			"  AND INSTRUMENTCONFIGURATION.ID = ENGINEERINGINSTRUMENT.INSTRUMENTCONFIGURATION " +
			"  AND HARDWARECONFIGITEM.HARDWARECONFIGURATION = INSTRUMENTCONFIGURATION.HARDWARECONFIGURATION " +
			"  AND MODELPARTPACKAGE.ID = HARDWARECONFIGITEM.MODELPARTPACKAGE ";

		/// <summary>
		/// Doubles each single quote so the value stays inside the surrounding '...' literal; for
		/// example a'b becomes a''b. A null stays null, which string.Format writes as empty text,
		/// giving ''.
		/// </summary>
		static string EscapeSqlLiteral( string value )
		{
			return value == null ? null : value.Replace( "'", "''" );
		}

        #region IEngineeringDataServices Methods

		public IDataReader GetAllPlatforms()
		{
			return CreateDataReader( GET_ALL_PLATFORMS );
		}

		public IDataReader GetAllShellCodes()
		{
			return CreateDataReader( GET_ALL_SHELLCODES );
		}

		public IDataReader GetAllParts()
		{
			return CreateDataReader( GET_ALL_PARTS );
		}

		public IDataReader GetPartTypes()
		{
			return CreateDataReader( GET_ALL_PARTTYPES );
		}

		public IDataReader GetPlatformRevisions(int PlatformID )
		{
			var query = string.Format( CultureInfo.InvariantCulture, GET_PLATFORMREVISIONS, PlatformID );
			return CreateDataReader( query );
		}

		public IDataReader GetFirmwareByPlatform(int PlatformID, string PlatformRevision )
		{
			// The revision is escaped but not trimmed, so surrounding spaces take part in the
			// VERSION match.
			var query = string.Format( CultureInfo.InvariantCulture, GET_FIRMWARESBYPLATFORM, PlatformID, EscapeSqlLiteral( PlatformRevision ) );
			return CreateDataReader( query );
		}

		public IDataReader GetFirmwareRevisionsByPlatformFirmware( int PlatformID, string PlatformRevision,
				int FirmwareID )
		{
			var query = string.Format( CultureInfo.InvariantCulture, GET_FIRMWAREREVISIONSBYPLATFORMFIRMWARE, PlatformID,
										EscapeSqlLiteral( PlatformRevision ), FirmwareID );
			return CreateDataReader( query );
		}

		public IDataReader GetModelRevisionsByFirmware( int FirmwareID, string FirmwareRevision )
		{
			var query = string.Format( CultureInfo.InvariantCulture, GET_MODELREVISIONBYFIRMWARE, FirmwareID,
										EscapeSqlLiteral( FirmwareRevision ) );
			return CreateDataReader( query );
		}

		public IDataReader GetPartsByPartType(int PartTypeID )
		{
			var query = string.Format( CultureInfo.InvariantCulture, GET_PARTSBYPARTTYPE, PartTypeID );
			return CreateDataReader( query );
		}

		public IDataReader GetPartPackagesByPart( int PartID )
		{
			var query = string.Format( CultureInfo.InvariantCulture, GET_PARTPACKAGESBYPART, PartID );
			return CreateDataReader( query );
		}

		public IDataReader GetPartPackagesByPartType( int PartTypeID )
		{
			var query = string.Format( CultureInfo.InvariantCulture, GET_PARTPACKAGESBYPARTTYPE, PartTypeID );
			return CreateDataReader( query );
		}

		public IDataReader GetPartsByPlatform( int PlatformID, string PlatformRevision )
		{
			var query = string.Format( CultureInfo.InvariantCulture, GET_PARTSBYPLATFORM, PlatformID, EscapeSqlLiteral( PlatformRevision ) );
			return CreateDataReader( query );
		}

		public IDataReader GetPartsByPlatformAndFirmware( int PlatformID, string PlatformRevision,
				int FirmwareID, string FirmwareRevision )
		{
			StringBuilder query = new StringBuilder();
			// Both revision strings are trimmed before escaping, so they must not be null, and
			// unlike GetPartsByPlatform surrounding spaces do not affect the match.
			query.AppendFormat( CultureInfo.InvariantCulture, GET_PARTSBYFIRMWARE, FirmwareID, EscapeSqlLiteral( FirmwareRevision.Trim() ) );
			// SQL UNION drops duplicate rows, so a part reached through both the firmware and the
			// platform comes back once.
			query.AppendFormat( CultureInfo.InvariantCulture, " Union " );
			query.AppendFormat( CultureInfo.InvariantCulture, GET_PARTSBYPLATFORM, PlatformID, EscapeSqlLiteral( PlatformRevision.Trim() ) );
			return CreateDataReader( query.ToString() );
		}

		public IDataReader GetPartPackagesByEngineeringInstrumentID( int EngineeringInstrumentID )
		{
			var query = string.Format( CultureInfo.InvariantCulture, LOCATE_PARTPACKAGES_FOR_ENGINEERINGID, EngineeringInstrumentID );
			return CreateDataReader( query );
		}

		public IDataReader GetMainPartForPartPackage( int PackageId )
		{
			// Returns the package's primary part joined to its part type; the part name is aliased
			// PartName and the type columns TypeId and TypeName.
			var query = string.Format ( CultureInfo.InvariantCulture, "Select MP.ID, MP.Name as PartName, MPT.ID as TypeId, MPT.Name as TypeName from ModelPartPackage MPP, ModelPart MP, ModelPartType MPT where MPP.PrimaryModelPart = MP.ID " +
			 "  and MP.ModelPartType = MPT.ID " +
				  "  and MPP.Id = {0}", PackageId );

			return CreateDataReader( query );
		}

		public IDataReader GetAssociatedPartsForPartPackage( int PackageId )
		{
			// Returns the parts listed as items of the package through ModelPartPackageItem, which
			// is a different link from the primary part used by GetMainPartForPartPackage.
			var query = string.Format( CultureInfo.InvariantCulture, "Select MP.ID, MP.Name, MPT.ID as TypeId, MPT.Name as TypeName from ModelPart MP, ModelPartPackageItem MPPI, ModelPartType MPT where MP.ID = MPPI.Part  " +
			  " and MP.ModelPartType = MPT.ID " +
				  "  and MPPI.ModelPartPackage = {0} ", PackageId );

			return CreateDataReader( query );
		}

		public IDataReader GetMeasurementSetsForPartPackage( int PackageId, int ModelRevision )
		{
			// Both the package and the model revision must match the map row; DISTINCT keeps one
			// row per set when the map links the same set to that pair more than once.
			var query = string.Format( CultureInfo.InvariantCulture, "Select distinct MMS.ID, MMS.Name, " +
			"  MMS.ModelMeasurementType as TypeID, MMS.ModelMeasurementUnit as UnitId from ModelMeasurementSet MMS, ModelPartPackageMeasureSetMap MPPMSM " +
				  "where MMS.ID = MPPMSM.ModelMeasurementSet " +
				  "  and MPPMSM.ModelPartPackage = {0} " +
				  "  and MPPMSM.ModelRevision = {1} ", PackageId, ModelRevision );
			return CreateDataReader( query );
		}

		public IDataReader GetMeasurementsForMeasurementSet( int MeasurementSet )
		{
			// Key and value rows of one measurement set, sorted by key.
			var query = string.Format( CultureInfo.InvariantCulture, "Select MM.ID, MM.Key, MM.Value from ModelMeasurement MM " +
				  "Where MM.ModelMeasurementSet = {0} " +
				  "order by MM.Key ",
				  MeasurementSet );
			return CreateDataReader( query );
		}

		/// <summary>
		/// Measurement types sorted by name.
		/// </summary>
		public IDataReader GetMeasurementTypes()
		{
			var query = "Select M.ID, M.Name from ModelMeasurementType M " +
				  "order by M.Name ";
			return CreateDataReader( query );
		}
		/// <summary>
		/// Measurement units sorted by name.
		/// </summary>
		public IDataReader GetMeasurementUnits()
		{
			var query = "Select M.ID, M.Name from MeasurementUnit M " +
				  "order by M.Name ";
			return CreateDataReader( query );
		}

		/// <summary>
		/// Every model revision sorted by ID, with no filter.
		/// </summary>
		public IDataReader GetAllModelRevisions()
		{
			var query = "SELECT MODELREVISION.ID, MODELREVISION.NAME FROM MODELREVISION ORDER BY MODELREVISION.ID ";
			return CreateDataReader( query );
		}

		public DBVersion GetDatabaseVersion()
		{
			DBVersion databaseVersion = new DBVersion();
			// The subquery picks the row with the highest ID, so the newest version is the one
			// most recently inserted, whatever its major and minor numbers.
			const string GET_LATEST_VERSION_NUMBER =
					@"SELECT DBVERSION.MAJORVERSION, DBVERSION.MINORVERSION FROM DBVERSION where ID in (SELECT MAX(DBVERSION.ID)  FROM DBVERSION)";

			IDataReader dr = CreateDataReader( GET_LATEST_VERSION_NUMBER );
			// The result of Read is not checked, so DBVERSION is expected to hold at least one
			// row.
			dr.Read();
			// Convert.ToInt32 takes whichever numeric type the provider returns for the column.
			databaseVersion.Major = Convert.ToInt32( dr[0], CultureInfo.InvariantCulture );
			databaseVersion.Minor = Convert.ToInt32( dr[1], CultureInfo.InvariantCulture );
			// This reader is read and closed here, while every other method returns its reader
			// unread.
			dr.Close();

			return databaseVersion;
		}
		#endregion
	}
}
