/*
 * Reads firmware build metadata, image blocks, bootloader versions, platform mappings and firmware
 * groups from SQL tables, for engineering instruments and firmware versions. Each public method
 * fills one of the constant query templates with string.Format, opens a reader through
 * CreateDataReader from the base class, and maps columns by ordinal into DTOs or version objects.
 * Every method closes its reader in a finally block. The integer-argument and VersionInfoDTO
 * overloads build a FirmwareVersion and forward to the FirmwareVersion-based methods. Image rows
 * are Base64-decoded and decrypted by GetBlockData before being returned. No state is kept between
 * calls, so calls can come in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

using Encryption = Zenrovio.Framework.Encryption;
using HiaEngineering = Zenrovio.Dormerex.Engineering;

namespace Zenrovio.Dormerex.Engineering.Data.Sql
{
	#region Class SqlEngineeringFirmwareData

	/// <summary>
	/// Implementation of IEngineeringFirmwareData for Sql server databases
	/// </summary>
	[System.Reflection.ObfuscationAttribute(Exclude = true, ApplyToMembers = false)]
	public abstract class SqlEngineeringFirmwareData : Framework.Data.Sql.SqlGenericDataBase, IEngineeringFirmwareData
	{
	
		/// <summary>
		/// Placeholders are major, minor, build, revision and group, in that order;
		/// GetFirmwareDefinitionVersion clamps build and revision to zero before filling them. Like
		/// every template here, the text holds no literal braces; adding one without doubling it
		/// ({{ or }}) would make string.Format throw a FormatException.
		/// </summary>
		const string LOAD_FIRMWAREDEFINITIONVESRION_BY_FIRMWAREVERSION = 
			@"SELECT 
		FIRMWAREBUILD.BREAKINGVERSION, 
		FIRMWAREBUILD.COMPATIBLEVERSION 
		FROM FIRMWAREBUILD 
		WHERE 
			FIRMWAREBUILD.MAJORVERSION={0} AND 
			FIRMWAREBUILD.MINORVERSION={1} AND 
			FIRMWAREBUILD.BUILDVERSION={2} AND 
			FIRMWAREBUILD.REVISIONVERSION={3} AND 
			FIRMWAREBUILD.FIRMWAREBUILDINSTRUMENTGROUP={4}";
		
		/// <summary>
		/// Finds the build that FIRMWAREBUILDINSTRUMENTMAP flags with ISCURRENTVERSION 'Y' for one
		/// instrument. FIRMWAREBUILD.ID is the sixth selected column (ordinal 5), which is the
		/// ordinal GetCurrentProductionFirmware reads.
		/// </summary>
		const string LOAD_CURRENTPRODUCTIONFIRMWARE_BY_EID =
			@"SELECT FIRMWAREBUILD.DESCRIPTION, 
			   FIRMWAREBUILD.MAJORVERSION, 
			   FIRMWAREBUILD.MINORVERSION, 
			   FIRMWAREBUILD.BUILDVERSION, 
			   FIRMWAREBUILDINSTRUMENTMAP.ISCURRENTVERSION, 
			   FIRMWAREBUILD.ID 
		FROM ENGINEERINGINSTRUMENT
		JOIN FIRMWAREBUILDINSTRUMENTMAP ON FIRMWAREBUILDINSTRUMENTMAP.ENGINEERINGINSTRUMENT = ENGINEERINGINSTRUMENT.ID 
		JOIN FIRMWAREBUILD ON FIRMWAREBUILD.ID=FIRMWAREBUILDINSTRUMENTMAP.FIRMWAREBUILD
		WHERE FIRMWAREBUILDINSTRUMENTMAP.ISCURRENTVERSION='Y' AND ENGINEERINGINSTRUMENT.ID={0}";
		
		/// <summary>
		/// Selecting ENGINEERINGINSTRUMENT.ID first pushes FIRMWAREIMAGE.* to start at ordinal 5,
		/// and the EID-based readers depend on that offset. The explicit "Is Null" test is needed
		/// because in SQL a NULL image type compared with &lt;&gt; 4 is unknown, so such rows would
		/// otherwise be dropped.
		/// </summary>
		const string LOAD_FIRMWAREIMAGES_BY_EID_AND_FWVERSION =
			@"SELECT ENGINEERINGINSTRUMENT.ID, 
				FIRMWAREBUILD.DESCRIPTION, 
				FIRMWAREBUILD.MAJORVERSION,
				FIRMWAREBUILD.MINORVERSION,
				FIRMWAREBUILD.BUILDVERSION,
				FIRMWAREIMAGE.* 
			FROM (FIRMWAREBUILD INNER JOIN (ENGINEERINGINSTRUMENT 
				INNER JOIN FIRMWAREBUILDINSTRUMENTMAP ON 
				ENGINEERINGINSTRUMENT.ID = FIRMWAREBUILDINSTRUMENTMAP.ENGINEERINGINSTRUMENT) 
				ON FIRMWAREBUILD.ID = FIRMWAREBUILDINSTRUMENTMAP.FIRMWAREBUILD) 
				INNER JOIN FIRMWAREIMAGE ON FIRMWAREBUILD.ID = FIRMWAREIMAGE.FIRMWAREBUILD 
			WHERE ENGINEERINGINSTRUMENT.ID={0} 
				AND FIRMWAREBUILD.MAJORVERSION={1} 
				AND FIRMWAREBUILD.MINORVERSION={2} 
				AND FIRMWAREBUILD.BUILDVERSION={3} 
				AND FIRMWAREBUILD.REVISIONVERSION={4} 
				AND FIRMWAREBUILD.DEBUG='{5}' 
				AND (FIRMWAREIMAGE.FIRMWAREIMAGETYPE <> 4 OR FIRMWAREIMAGE.FIRMWAREIMAGETYPE Is Null)";
		
		/// <summary>
		/// Same columns as the EID template but without the instrument column, so FIRMWAREIMAGE.*
		/// starts at ordinal 4. It matches builds of any group, and only the version parts and the
		/// debug flag restrict it.
		/// </summary>
		const string LOAD_FIRMWAREIMAGES_FWVERSION =
				@"SELECT 
				FIRMWAREBUILD.DESCRIPTION,  
				FIRMWAREBUILD.MAJORVERSION, 
				FIRMWAREBUILD.MINORVERSION, 
				FIRMWAREBUILD.BUILDVERSION, 
				FIRMWAREIMAGE.*  
			FROM FIRMWAREBUILD  
			JOIN FIRMWAREIMAGE ON FIRMWAREBUILD.ID = FIRMWAREIMAGE.FIRMWAREBUILD 
			WHERE FIRMWAREBUILD.MAJORVERSION={0} 
				AND FIRMWAREBUILD.MINORVERSION={1} 
				AND FIRMWAREBUILD.BUILDVERSION={2} 
				AND FIRMWAREBUILD.REVISIONVERSION={3} 
				AND FIRMWAREBUILD.DEBUG='{4}' 
				AND (FIRMWAREIMAGE.FIRMWAREIMAGETYPE <> 4 OR FIRMWAREIMAGE.FIRMWAREIMAGETYPE Is Null)";
		
		/// <summary>
		/// Unlike LOAD_FIRMWAREIMAGES_BY_EID_AND_FWVERSION, this keeps image rows of every type,
		/// including type 4. The column layout is identical, so FIRMWAREIMAGE.* again starts at
		/// ordinal 5.
		/// </summary>
		const string LOAD_HYBRID_LAB_FIRMWAREIMAGES_BY_EID_AND_FWVERSION =
			@"SELECT ENGINEERINGINSTRUMENT.ID, 
				FIRMWAREBUILD.DESCRIPTION, 
				FIRMWAREBUILD.MAJORVERSION, 
				FIRMWAREBUILD.MINORVERSION, 
				FIRMWAREBUILD.BUILDVERSION, 
				FIRMWAREIMAGE.* 
			FROM (FIRMWAREBUILD INNER JOIN (ENGINEERINGINSTRUMENT 
				INNER JOIN FIRMWAREBUILDINSTRUMENTMAP ON 
				ENGINEERINGINSTRUMENT.ID = FIRMWAREBUILDINSTRUMENTMAP.ENGINEERINGINSTRUMENT) 
				ON FIRMWAREBUILD.ID = FIRMWAREBUILDINSTRUMENTMAP.FIRMWAREBUILD) 
				INNER JOIN FIRMWAREIMAGE ON FIRMWAREBUILD.ID = FIRMWAREIMAGE.FIRMWAREBUILD 
			WHERE ENGINEERINGINSTRUMENT.ID={0} 
				AND FIRMWAREBUILD.MAJORVERSION={1} 
				AND FIRMWAREBUILD.MINORVERSION={2} 
				AND FIRMWAREBUILD.BUILDVERSION={3} 
				AND FIRMWAREBUILD.REVISIONVERSION={4} 
				AND FIRMWAREBUILD.DEBUG='{5}'";
		
		/// <summary>
		/// Only major, minor, build and debug are matched. Builds differing in revision or group
		/// all come back together. It is chosen when the version has no positive group.
		/// </summary>
		[Obsolete("Use LOAD_HYBRID_LAB_FIRMWAREIMAGES_FWVERSION_W_GROUP", false)]
		const string LOAD_HYBRID_LAB_FIRMWAREIMAGES_FWVERSION =
			@"SELECT FIRMWAREBUILD.DESCRIPTION, 
			FIRMWAREBUILD.MAJORVERSION, 
			FIRMWAREBUILD.MINORVERSION, 
			FIRMWAREBUILD.BUILDVERSION, 
			FIRMWAREIMAGE.* 
			FROM (FIRMWAREBUILD INNER JOIN 
			FIRMWAREIMAGE ON FIRMWAREBUILD.ID = FIRMWAREIMAGE.FIRMWAREBUILD) 
			WHERE (((FIRMWAREBUILD.MAJORVERSION)={0}) AND 
			((FIRMWAREBUILD.MINORVERSION)={1}) AND 
			((FIRMWAREBUILD.BUILDVERSION)={2}) AND 
			((FIRMWAREBUILD.DEBUG)='{3}'))";

		/// <summary>
		/// Group-aware form: adds REVISIONVERSION and FIRMWAREBUILDINSTRUMENTGROUP to the match.
		/// GetHybridLabFirmwareImages uses it when Group is greater than zero.
		/// </summary>
		const string LOAD_HYBRID_LAB_FIRMWAREIMAGES_FWVERSION_W_GROUP =
			@"SELECT FIRMWAREBUILD.DESCRIPTION, 
				FIRMWAREBUILD.MAJORVERSION, 
				FIRMWAREBUILD.MINORVERSION, 
				FIRMWAREBUILD.BUILDVERSION, 
				FIRMWAREIMAGE.* 
			FROM (FIRMWAREBUILD INNER JOIN 
				FIRMWAREIMAGE ON FIRMWAREBUILD.ID = FIRMWAREIMAGE.FIRMWAREBUILD) 
			WHERE FIRMWAREBUILD.MAJORVERSION={0}
				AND FIRMWAREBUILD.MINORVERSION={1}
				AND FIRMWAREBUILD.BUILDVERSION={2}
				AND FIRMWAREBUILD.REVISIONVERSION={3}
				AND FIRMWAREBUILD.DEBUG='{4}'
				AND FIRMWAREBUILD.FIRMWAREBUILDINSTRUMENTGROUP={5}";
	
		
		/// <summary>
		/// Restricts the EID image query to a single FIRMWAREIMAGETYPE passed as placeholder 6. It
		/// keeps ordinal 5 as the first FIRMWAREIMAGE column.
		/// </summary>
		const string LOAD_FIRMWAREIMAGES_BY_EID_FWVERSION_IMAGE_AND_CONFIG =
			@"SELECT ENGINEERINGINSTRUMENT.ID, 
				FIRMWAREBUILD.DESCRIPTION, 
				FIRMWAREBUILD.MAJORVERSION, 
				FIRMWAREBUILD.MINORVERSION, 
				FIRMWAREBUILD.BUILDVERSION, 
				FIRMWAREIMAGE.* 
			FROM (FIRMWAREBUILD INNER JOIN (ENGINEERINGINSTRUMENT 
				INNER JOIN FIRMWAREBUILDINSTRUMENTMAP ON 
				ENGINEERINGINSTRUMENT.ID = FIRMWAREBUILDINSTRUMENTMAP.ENGINEERINGINSTRUMENT) 
				ON FIRMWAREBUILD.ID = FIRMWAREBUILDINSTRUMENTMAP.FIRMWAREBUILD) 
				INNER JOIN FIRMWAREIMAGE ON FIRMWAREBUILD.ID = FIRMWAREIMAGE.FIRMWAREBUILD 
			WHERE ENGINEERINGINSTRUMENT.ID={0}
				AND FIRMWAREBUILD.MAJORVERSION={1}
				AND FIRMWAREBUILD.MINORVERSION={2}
				AND FIRMWAREBUILD.BUILDVERSION={3} 
				AND FIRMWAREBUILD.REVISIONVERSION={4}
				AND FIRMWAREBUILD.DEBUG='{5}'
				AND FIRMWAREIMAGE.FIRMWAREIMAGETYPE={6}";
		
		/// <summary>
		/// Image-type query without revision or group; placeholder 3 is the debug flag and 4 the
		/// image type.
		/// </summary>
		[Obsolete("Use LOAD_FIRMWAREIMAGES_BY_FWVERSION_IMAGE_AND_CONFIG_W_GROUP", false)]
		const string LOAD_FIRMWAREIMAGES_BY_FWVERSION_IMAGE_AND_CONFIG =
			@"SELECT FIRMWAREBUILD.DESCRIPTION, 
			FIRMWAREBUILD.MAJORVERSION, 
			FIRMWAREBUILD.MINORVERSION, 
			FIRMWAREBUILD.BUILDVERSION, 
			FIRMWAREIMAGE.* 
			FROM (FIRMWAREBUILD 
			INNER JOIN FIRMWAREIMAGE ON FIRMWAREBUILD.ID = FIRMWAREIMAGE.FIRMWAREBUILD ) 
			WHERE (((FIRMWAREBUILD.MAJORVERSION)={0}) AND 
				((FIRMWAREBUILD.MINORVERSION)={1}) AND 
				((FIRMWAREBUILD.BUILDVERSION)={2}) AND 
				((FIRMWAREBUILD.DEBUG)='{3}') AND 
				((FIRMWAREIMAGE.FIRMWAREIMAGETYPE)={4}))";

		/// <summary>
		/// Image-type query with revision and group; placeholder 5 is the image type and 6 the
		/// group. The ordinal layout matches the other group-less-instrument templates, starting
		/// FIRMWAREIMAGE.* at 4.
		/// </summary>
		const string LOAD_FIRMWAREIMAGES_BY_FWVERSION_IMAGE_AND_CONFIG_W_GROUP =
			@"SELECT FIRMWAREBUILD.DESCRIPTION, 
				FIRMWAREBUILD.MAJORVERSION, 
				FIRMWAREBUILD.MINORVERSION, 
				FIRMWAREBUILD.BUILDVERSION, 
				FIRMWAREIMAGE.* 
			FROM (FIRMWAREBUILD 
				INNER JOIN FIRMWAREIMAGE ON FIRMWAREBUILD.ID = FIRMWAREIMAGE.FIRMWAREBUILD) 
			WHERE FIRMWAREBUILD.MAJORVERSION={0}
				AND FIRMWAREBUILD.MINORVERSION={1} 
				AND FIRMWAREBUILD.BUILDVERSION={2}
				AND FIRMWAREBUILD.REVISIONVERSION={3} 
				AND FIRMWAREBUILD.DEBUG='{4}'
				AND FIRMWAREIMAGE.FIRMWAREIMAGETYPE={5} 
				AND FIRMWAREBUILD.FIRMWAREBUILDINSTRUMENTGROUP={6}";
		
		/// <summary>
		/// Lists every non-debug build in the instrument's firmware group, joined through the group
		/// the instrument points at. Column order (instrument id, description, major, minor, build,
		/// binaural, forcible, group id, max major, max minor) is read by ordinal in
		/// GetFirmwareVersions, so reordering it breaks that method.
		/// </summary>
		const string LOAD_FIRMWAREVERSIONS_BY_EID =
			@"SELECT ENGINEERINGINSTRUMENT.ID AS EngInstId, 
					FIRMWAREBUILD.DESCRIPTION, 
					FIRMWAREBUILD.MAJORVERSION, 
					FIRMWAREBUILD.MINORVERSION, 
					FIRMWAREBUILD.BUILDVERSION, 
					FIRMWAREBUILD.BINAURALCOMPATIBILITYVERSION, 
					FIRMWAREBUILD.FORCIBLE, 
					FIRMWAREBUILDINSTRUMENTGROUP.ID AS GroupId, 
					FIRMWAREBUILDINSTRUMENTGROUP.MAXMAJOR,
					FIRMWAREBUILDINSTRUMENTGROUP.MAXMINOR 
			FROM (FIRMWAREBUILDINSTRUMENTGROUP INNER JOIN ENGINEERINGINSTRUMENT 
				ON FIRMWAREBUILDINSTRUMENTGROUP.ID = ENGINEERINGINSTRUMENT.FIRMWAREBUILDINSTRUMENTGROUP) 
				INNER JOIN FIRMWAREBUILD ON 
				FIRMWAREBUILDINSTRUMENTGROUP.ID = FIRMWAREBUILD.FIRMWAREBUILDINSTRUMENTGROUP 
			WHERE ENGINEERINGINSTRUMENT.ID={0} AND FIRMWAREBUILD.DEBUG='F'";
		
		/// <summary>
		/// Group-less bootloader lookup; placeholder 0 is the debug flag, then major, minor and
		/// build. It has no revision placeholder.
		/// </summary>
		[Obsolete("Use BOOTLOADER_VERSION_FOR_FIRMWARE_W_GROUP", false)]
		const string BOOTLOADER_VERSION_FOR_FIRMWARE = 
			@"SELECT FIRMWAREIMAGE.VERSIONMAJOR, 
					FIRMWAREIMAGE.VERSIONMINOR, 
					FIRMWAREIMAGE.VERSIONBUILD, 
					FIRMWAREIMAGE.FIRMWAREIMAGETYPE, 
					FIRMWAREBUILD.DEBUG 
			FROM FIRMWAREBUILD INNER JOIN (FIRMWAREIMAGETYPE INNER JOIN 
			FIRMWAREIMAGE ON FIRMWAREIMAGETYPE.ID = FIRMWAREIMAGE.FIRMWAREIMAGETYPE) 
			ON FIRMWAREBUILD.ID = FIRMWAREIMAGE.FIRMWAREBUILD 
			WHERE (((FIRMWAREIMAGE.FIRMWAREIMAGETYPE)=2) 
			AND ((FIRMWAREBUILD.DEBUG)='{0}') AND ((FIRMWAREBUILD.MAJORVERSION)={1}) 
			AND ((FIRMWAREBUILD.MINORVERSION)={2}) AND ((FIRMWAREBUILD.BUILDVERSION)={3}))";

		/// <summary>
		/// Returns the version parts of the image rows of type 2 for one build. Placeholders are
		/// debug flag, major, minor, build, revision and group.
		/// </summary>
		const string BOOTLOADER_VERSION_FOR_FIRMWARE_W_GROUP =
			@"SELECT FIRMWAREIMAGE.VERSIONMAJOR, 
				FIRMWAREIMAGE.VERSIONMINOR, 
				FIRMWAREIMAGE.VERSIONBUILD, 
				FIRMWAREIMAGE.FIRMWAREIMAGETYPE, 
				FIRMWAREBUILD.DEBUG 
			FROM FIRMWAREBUILD INNER JOIN (FIRMWAREIMAGETYPE INNER JOIN 
				FIRMWAREIMAGE ON FIRMWAREIMAGETYPE.ID = FIRMWAREIMAGE.FIRMWAREIMAGETYPE) 
				ON FIRMWAREBUILD.ID = FIRMWAREIMAGE.FIRMWAREBUILD 
			WHERE FIRMWAREIMAGE.FIRMWAREIMAGETYPE=2
				AND FIRMWAREBUILD.DEBUG='{0}' 
				AND FIRMWAREBUILD.MAJORVERSION={1} 
				AND FIRMWAREBUILD.MINORVERSION={2} 
				AND FIRMWAREBUILD.BUILDVERSION={3}
				AND FIRMWAREBUILD.REVISIONVERSION={4} 
				AND FIRMWAREBUILD.FIRMWAREBUILDINSTRUMENTGROUP={5}";

		/// <summary>
		/// Walks platform, firmware, revision and build tables and keeps only platform/firmware
		/// revision pairs listed in PLATFORMFIRMWAREREVISION. DISTINCT collapses duplicate joins,
		/// but a build linked to several platform revisions can still yield several rows.
		/// </summary>
		const string PLATFORM_FROM_FIRMWARE_VERSION =
			@"SELECT DISTINCT DSPPLATFORM.VERSION AS PlatformVersion, 
				PLATFORMREVISION.VERSION AS PlatformVersionId, 
				FIRMWARE.VERSION AS FirmwareVersionId, 
				FIRMWAREBUILD.MAJORVERSION, 
				FIRMWAREBUILD.MINORVERSION, 
				FIRMWAREBUILD.BUILDVERSION 
			FROM DSPPLATFORM JOIN FIRMWARE ON DSPPLATFORM.ID = FIRMWARE.PLATFORM
			
			JOIN PLATFORMREVISION ON PLATFORMREVISION.PLATFORM = DSPPLATFORM.ID
			JOIN FIRMWAREREVISION ON FIRMWAREREVISION.FIRMWARE = FIRMWARE.ID
			JOIN FIRMWAREBUILD ON FIRMWAREBUILD.FIRMWAREREVISION = FIRMWAREREVISION.ID
			JOIN PLATFORMFIRMWAREREVISION ON (PLATFORMFIRMWAREREVISION.PLATFORMREVISION = PLATFORMREVISION.ID) AND (PLATFORMFIRMWAREREVISION.FIRMWAREREVISION = FIRMWAREREVISION.ID)
			
			WHERE 
				DSPPLATFORM.ID = FIRMWARE.PLATFORM AND
				FIRMWAREBUILD.MAJORVERSION={0} 
				AND FIRMWAREBUILD.MINORVERSION={1}
				AND FIRMWAREBUILD.BUILDVERSION={2}
				AND FIRMWAREBUILD.REVISIONVERSION={3}
				AND FIRMWAREBUILD.FIRMWAREBUILDINSTRUMENTGROUP={4}";
		
		/// <summary>
		/// Same platform columns as PLATFORM_FROM_FIRMWARE_VERSION, but keyed by a
		/// FIRMWAREREVISION.ID instead of the build's version parts.
		/// </summary>
		const string PLATFORM_FROM_FIRMWARE_REVISION =
			@"SELECT DISTINCT DSPPLATFORM.VERSION AS PlatformVersion, 
				 PLATFORMREVISION.VERSION AS PlatformVersionId, 
				 FIRMWARE.VERSION AS FirmwareVersionId, 
				 FIRMWAREBUILD.MAJORVERSION, 
				 FIRMWAREBUILD.MINORVERSION, 
				 FIRMWAREBUILD.BUILDVERSION 
			 FROM ((DSPPLATFORM INNER JOIN PLATFORMREVISION ON DSPPLATFORM.ID = PLATFORMREVISION.PLATFORM) 
				 INNER JOIN (FIRMWARE INNER JOIN 
				 (FIRMWAREREVISION INNER JOIN FIRMWAREBUILD ON FIRMWAREREVISION.ID = FIRMWAREBUILD.FIRMWAREREVISION) 
				 ON FIRMWARE.ID = FIRMWAREREVISION.FIRMWARE) ON DSPPLATFORM.ID = FIRMWARE.PLATFORM) 
				 INNER JOIN PLATFORMFIRMWAREREVISION ON (FIRMWAREREVISION.ID = PLATFORMFIRMWAREREVISION.FIRMWAREREVISION) 
				 AND (PLATFORMREVISION.ID = PLATFORMFIRMWAREREVISION.PLATFORMREVISION) 
			 WHERE FIRMWAREREVISION.ID={0}";

		/// <summary>
		/// Returns the group id stored on the instrument row; the inner join yields no row when the
		/// instrument has no matching group.
		/// </summary>
		const string FIRMWARE_GROUP_FOR_ENG_INST_ID =
			@"SELECT ENGINEERINGINSTRUMENT.FIRMWAREBUILDINSTRUMENTGROUP
			FROM FIRMWAREBUILDINSTRUMENTGROUP 
			JOIN ENGINEERINGINSTRUMENT ON ENGINEERINGINSTRUMENT.FIRMWAREBUILDINSTRUMENTGROUP = FIRMWAREBUILDINSTRUMENTGROUP.ID
			WHERE ENGINEERINGINSTRUMENT.ID={0}";

		/// <summary>
		/// Placeholders 0 to 2 sit inside quotes and are compared as text with the VERSION columns.
		/// For example, platformId 12 becomes DSPPLATFORM.VERSION = '12'. The breaking and
		/// compatible versions are compared as numbers.
		/// </summary>
		const string FIRMWARE_VERSIONS_BY_FWCONFIG = @"
			SELECT DISTINCT FIRMWAREBUILD.MAJORVERSION as Major, FIRMWAREBUILD.MINORVERSION as Minor, FIRMWAREBUILD.BUILDVERSION as Build, FIRMWAREBUILD.REVISIONVERSION as Revision, 
				FIRMWAREBUILD.FIRMWAREBUILDINSTRUMENTGROUP as FwGroup
			FROM (
				  DSPPLATFORM INNER JOIN
				   (
				   FIRMWARE INNER JOIN
						(FIRMWAREREVISION INNER JOIN FIRMWAREBUILD ON FIRMWAREREVISION.ID = FIRMWAREBUILD.FIRMWAREREVISION)
				   ON FIRMWARE.ID = FIRMWAREREVISION.FIRMWARE
				  )
				   ON DSPPLATFORM.ID = FIRMWARE.PLATFORM
				)
			INNER JOIN PLATFORMREVISION ON DSPPLATFORM.ID = PLATFORMREVISION.PLATFORM
			WHERE DSPPLATFORM.VERSION = '{0}' AND 
				  PLATFORMREVISION.VERSION = '{1}' AND 
				  FIRMWARE.VERSION = '{2}' AND 
				  FIRMWAREBUILD.BREAKINGVERSION = {3} AND
				  FIRMWAREBUILD.COMPATIBLEVERSION = {4}";
	
		#region Public Functions
		/// <summary>
		/// Get the current production firmware id
		/// </summary>
		/// <param name="EngineeringInstrumentID">Engineering Instrument Database Identifier</param>
		/// <returns>Firmware ID</returns>
		/// <exception cref="Zenrovio.Hia.Engineering.EngineeringException">Thown when the 
		/// exception is failed</exception>
		public int GetCurrentProductionFirmware(int EngineeringInstrumentID)
		{
			// The -1 is never returned: the method either reads a build id or throws.
			int ret = -1;
			IDataReader reader = null;
			try
			{
				// Invariant culture keeps the number text independent of the calling thread's
				// culture, for example the negative sign.
				string sql = string.Format(CultureInfo.InvariantCulture, LOAD_CURRENTPRODUCTIONFIRMWARE_BY_EID,
					EngineeringInstrumentID);

				// SingleRow makes the reader yield at most the first match, so if several builds
				// were flagged current, only one is seen.
				reader = CreateDataReader(sql, CommandBehavior.SingleRow);
				if (reader.Read())
				{
					// Ordinal 5 is FIRMWAREBUILD.ID in LOAD_CURRENTPRODUCTIONFIRMWARE_BY_EID.
					// There is no catch block, so database errors reach the caller unwrapped,
					// unlike the image methods.
					ret = reader.GetInt32(5);
				}
				else
				{
					//If we did not find a current for production, we have encountered
					//an unexpected database error
					throw new EngineeringException(string.Format(CultureInfo.InvariantCulture,
						"Unable to find the current production firmware for EngineeringInstrumentID {0}", EngineeringInstrumentID));
				}
			}
			finally
			{
				// The finally block runs for both the return and the throw paths. The IsClosed
				// check skips readers that are already closed.
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
			}
			return ret;
		}
		
		/// <summary>
		/// Turns one stored image string into block bytes: it Base64-decodes the text, then
		/// decrypts the bytes with DataEncryptor and the fixed key string below. Malformed Base64
		/// makes Convert.FromBase64String throw FormatException. Inside the image readers, that and
		/// any decryption failure are caught and wrapped in an EngineeringException.
		/// </summary>
		private byte[] GetBlockData(string image)
		{
			if(image == null)
				throw new NullReferenceException();
	
			byte[] rawData = Convert.FromBase64String(image);
			if (rawData == null)
				throw new NullReferenceException();
		
			// A new encryptor is created per image, so this method holds no shared state between
			// rows or calls.
			Encryption.DataEncryptor encryptor = new Encryption.DataEncryptor();
			
			byte[] returnBytes = encryptor.Decrypt(rawData, "IMAGE_DECRYPTION_KEY_PLACEHOLDER");
			
			return returnBytes;
		}

		/// <summary>
		/// Retrieves the memory blocks with all of the FIRMWAREIMAGE data
		/// for the given firmware version
		/// </summary>
		/// <param name="EngineeringInstrumentID">Engineering Instrument Database Identifier</param>
		/// <param name="FirmwareMajorVersion">Major version</param>
		/// <param name="FirmwareMinorVersion">Minor version</param>
		/// <param name="FirmwareBuildVersion">Build version</param>
		/// <returns>Array of MemoryBlockDTO</returns>
		/// <exception cref="Zenrovio.Hia.Engineering.EngineeringException">Thown when the 
		/// exception is failed</exception>
		[Obsolete("For max compatibility the overload utilizing the production boolean should be used", true)]
		public MemoryBlockDTO[] GetFirmwareImages(int EngineeringInstrumentID, int FirmwareMajorVersion, int FirmwareMinorVersion, int FirmwareBuildVersion)
		{
			// Marked Obsolete with error true, so any caller fails to compile. The body only
			// forwards with production set to true.
			return GetFirmwareImages(EngineeringInstrumentID, FirmwareMajorVersion, FirmwareMinorVersion, FirmwareBuildVersion, true);
		}

		public MemoryBlockDTO[] GetFirmwareImages(int EngineeringInstrumentID, int FirmwareMajorVersion, int FirmwareMinorVersion, int FirmwareBuildVersion, bool production)
		{
			// Revision is left at -1 by the three-part Version, and Group at -1; the EID query
			// looks the build up as revision 0.
			return GetFirmwareImages(EngineeringInstrumentID, new HiaEngineering.FirmwareVersion(new Version(FirmwareMajorVersion, FirmwareMinorVersion, FirmwareBuildVersion), -1), production).ToArray();
		}

		/// <summary>
		/// Retrieves the memory blocks with all of the FIRMWAREIMAGE data
		/// for the given firmware version
		/// </summary>
		/// <param name="FirmwareMajorVersion">Major version</param>
		/// <param name="FirmwareMinorVersion">Minor version</param>
		/// <param name="FirmwareBuildVersion">Build version</param>
		/// <returns>Array of MemoryBlockDTO</returns>
		/// <exception cref="Zenrovio.Hia.Engineering.EngineeringException">Thown when the 
		/// exception is failed</exception>
		[Obsolete("For max compatibility the overload utilizing the production boolean should be used", true)]
		public MemoryBlockDTO[] GetFirmwareImages(int FirmwareMajorVersion, int FirmwareMinorVersion, int FirmwareBuildVersion)
		{
			// Forwards with production true; it is also a compile-time error to call because of
			// the Obsolete flag.
			return GetFirmwareImages(FirmwareMajorVersion, FirmwareMinorVersion, FirmwareBuildVersion, true);
		}

		public MemoryBlockDTO[] GetFirmwareImages(int FirmwareMajorVersion, int FirmwareMinorVersion, int FirmwareBuildVersion, bool production)
		{
			// Three-part Version gives revision -1 and the group is -1.
			// LOAD_FIRMWAREIMAGES_FWVERSION is therefore filled with revision 0, and no group
			// filter applies.
			return GetFirmwareImages(new HiaEngineering.FirmwareVersion(new Version(FirmwareMajorVersion, FirmwareMinorVersion, FirmwareBuildVersion), -1), production).ToArray();
		}

		/// <summary>
		/// Retrieves the memory blocks with all of the FIRMWAREIMAGE data
		/// for the given firmware version
		/// </summary>
		/// <param name="EngineeringInstrumentID">Engineering Instrument Database Identifier</param>
		/// <param name="FirmwareMajorVersion">Major version</param>
		/// <param name="FirmwareMinorVersion">Minor version</param>
		/// <param name="FirmwareBuildVersion">Build version</param>
		/// <param name="memBlockImageTypeId">Memory Block Image Type Identifier</param>
		/// <param name="production">True if production, false if labtool</param>
		/// <returns>Array of MemoryBlockDTO</returns>
		/// <exception cref="Zenrovio.Hia.Engineering.EngineeringException">Thown when the 
		/// exception is failed</exception>
		public MemoryBlockDTO[] GetFirmwareImages(int EngineeringInstrumentID, int FirmwareMajorVersion, int FirmwareMinorVersion, int FirmwareBuildVersion, int memBlockImageTypeId, bool production)
		{
			// Forwards to the EID image-type reader, which clamps the -1 revision to 0.
			return GetFirmwareImages(EngineeringInstrumentID, new HiaEngineering.FirmwareVersion(new Version(FirmwareMajorVersion, FirmwareMinorVersion, FirmwareBuildVersion), -1), memBlockImageTypeId, production).ToArray();
		}

		/// <summary>
		/// Retrieves the memory blocks with all of the FIRMWAREIMAGE data
		/// for the given firmware version
		/// </summary>
		/// <param name="FirmwareMajorVersion">Major version</param>
		/// <param name="FirmwareMinorVersion">Minor version</param>
		/// <param name="FirmwareBuildVersion">Build version</param>
		/// <param name="production">True if production, false if labtool</param>
		/// <param name="memBlockImageTypeId">Memory Block Image Type Identifier</param>
		/// <returns>Array of MemoryBlockDTO</returns>
		/// <exception cref="Zenrovio.Hia.Engineering.EngineeringException">Thown when the 
		/// exception is failed</exception>
		public MemoryBlockDTO[] GetFirmwareImages(int FirmwareMajorVersion, int FirmwareMinorVersion, int FirmwareBuildVersion, bool production, int memBlockImageTypeId)
		{
			// With group -1, the forwarded call takes the group-less
			// LOAD_FIRMWAREIMAGES_BY_FWVERSION_IMAGE_AND_CONFIG path.
			return GetFirmwareImages(new HiaEngineering.FirmwareVersion(new Version(FirmwareMajorVersion, FirmwareMinorVersion, FirmwareBuildVersion), -1), production, memBlockImageTypeId).ToArray();
		}

		/// <summary>
		/// Retrieves the memory blocks with all of the FIRMWAREIMAGE data
		/// for the given firmware version
		/// </summary>
		/// <param name="EngineeringInstrumentID">Engineering Instrument Database Identifier</param>
		/// <param name="FirmwareMajorVersion">Major version</param>
		/// <param name="FirmwareMinorVersion">Minor version</param>
		/// <param name="FirmwareBuildVersion">Build version</param>
		/// <returns>Array of MemoryBlockDTO</returns>
		/// <exception cref="Zenrovio.Hia.Engineering.EngineeringException">Thown when the 
		/// exception is failed</exception>
		[Obsolete("For max compatibility the overload utilizing the production boolean should be used", true)]
		public MemoryBlockDTO[] GetHybridLabFirmwareImages(int EngineeringInstrumentID, int FirmwareMajorVersion, int FirmwareMinorVersion, int FirmwareBuildVersion)
		{
			// Compile-time error to call; forwards with production true.
			return GetHybridLabFirmwareImages(EngineeringInstrumentID, FirmwareMajorVersion, FirmwareMinorVersion, FirmwareBuildVersion, true);
		}

		public MemoryBlockDTO[] GetHybridLabFirmwareImages(int EngineeringInstrumentID, int FirmwareMajorVersion, int FirmwareMinorVersion, int FirmwareBuildVersion, bool production)
		{
			// Forwards to the EID hybrid reader; the revision is looked up as 0 there.
			return GetHybridLabFirmwareImages(EngineeringInstrumentID, new HiaEngineering.FirmwareVersion(new Version(FirmwareMajorVersion, FirmwareMinorVersion, FirmwareBuildVersion), -1), production).ToArray();
		}
		/// <summary>
		/// Retrieves the memory blocks with all of the FIRMWAREIMAGE data
		/// for the given firmware version
		/// </summary>
		/// <param name="FirmwareMajorVersion">Major version</param>
		/// <param name="FirmwareMinorVersion">Minor version</param>
		/// <param name="FirmwareBuildVersion">Build version</param>
		/// <returns>Array of MemoryBlockDTO</returns>
		/// <exception cref="Zenrovio.Hia.Engineering.EngineeringException">Thown when the 
		/// exception is failed</exception>
		[Obsolete("For max compatibility the overload utilizing the production boolean should be used", true)]
		public MemoryBlockDTO[] GetHybridLabFirmwareImages(int FirmwareMajorVersion, int FirmwareMinorVersion, int FirmwareBuildVersion)
		{
			// Compile-time error to call; forwards with production true.
			return GetHybridLabFirmwareImages(FirmwareMajorVersion, FirmwareMinorVersion, FirmwareBuildVersion, true);
		}

		public MemoryBlockDTO[] GetHybridLabFirmwareImages(int FirmwareMajorVersion, int FirmwareMinorVersion, int FirmwareBuildVersion, bool production)
		{
			// Group -1 sends the forwarded call down the group-less hybrid template, which ignores
			// revision.
			return GetHybridLabFirmwareImages(new HiaEngineering.FirmwareVersion(new Version(FirmwareMajorVersion, FirmwareMinorVersion, FirmwareBuildVersion), -1), production).ToArray();
		}

		/// <summary>
		/// Retrieve firmware version information
		/// </summary>
		/// <param name="EngineeringInstrumentID">Engineering Instrument DB Identifier</param>
		/// <returns>Collection of FirmwareVersionInfo</returns>
		public IEnumerable<HiaEngineering.FirmwareVersionInfo> GetFirmwareVersions(int EngineeringInstrumentID)
		{
			// An empty result is returned as an empty list, not an exception. The catch below
			// turns every failure into one EngineeringException.
			IDataReader reader = null;
			List<HiaEngineering.FirmwareVersionInfo> ret = new List<HiaEngineering.FirmwareVersionInfo>();
			try
			{
				string sql = string.Format(CultureInfo.InvariantCulture, LOAD_FIRMWAREVERSIONS_BY_EID,
					EngineeringInstrumentID);

				reader = CreateDataReader(sql);

				//The Dictionary will store the largest forcible version number in the ret list
				//of firmware versions for each group id
				//The int in the dictionary will be the index of the firmware version in the ret variable
				Dictionary<int, int> forciblesByGroup = new Dictionary<int, int>(3);
				
				// The dictionary maps a group id to the index in ret of the highest forcible build
				// seen so far. For example, with forcible 1.2.3 at index 0 and forcible 1.2.9 at
				// index 2 in group 5, entry 5 ends at 2 if FirmwareVersionInfo's > operator ranks
				// 1.2.9 higher.
				while (reader.Read())
				{
					//Create the firmware version info
					var info = new HiaEngineering.FirmwareVersionInfo(new Version(reader.GetInt32(2), reader.GetInt32(3), reader.GetInt32(4)), reader.GetInt32(7))
					{
						// Ordinals follow LOAD_FIRMWAREVERSIONS_BY_EID: 2 to 4 are major, minor
						// and build, and 7 is the group id passed to the constructor. Columns 8
						// and 9 go through Convert.ToInt32, so the max values convert whatever
						// numeric type the provider returns.
						BinauralCompatibilityVersion = reader.GetInt32(5),
						ForcibleDownload = string.Equals(reader.GetString(6), "Y", StringComparison.InvariantCultureIgnoreCase), //Handles 'Y' or 'y',
						MaxVersion = new Version(Convert.ToInt32(reader.GetValue(8), CultureInfo.InvariantCulture), 
												Convert.ToInt32(reader.GetValue(9), CultureInfo.InvariantCulture))
					};
					// The item is added before the forcible check so that ret.Count - 1 below is
					// its index.
					ret.Add(info);

					// Non-forcible builds never become candidates, so a group with no forcible
					// build gets no CurrentForProduction entry.
					if (info.ForcibleDownload)
					{
						// The first forcible build of a group is recorded directly. Later ones
						// replace it only when strictly greater, so on a tie the earlier row
						// stays.
						if (forciblesByGroup.ContainsKey(info.Group))
						{
							if (info > ret[forciblesByGroup[info.Group]])
							{
								forciblesByGroup[info.Group] = ret.Count - 1;
							}
						}
						else forciblesByGroup.Add(info.Group, ret.Count - 1);
					}
				}

				//Mark the CurrentForProduction firmware (just the highest forcible version number
				//per firmware group)
				foreach (var indexToSet in forciblesByGroup.Values)
				{
					// Marking happens after the loop, so each group ends with exactly one flagged
					// build, the final winner, rather than every interim maximum.
					ret[indexToSet].CurrentForProduction = true;
				}

			}
			catch (Exception e)
			{
				// Conversion errors and reader errors alike surface with this "unable to find"
				// message; the real cause is in InnerException.
				throw new EngineeringException(string.Format(CultureInfo.InvariantCulture, 
					"Unable to find any firmware versions for EngineeringInstrumentID {0}", 
					EngineeringInstrumentID), e);
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
			}
			return ret;
		}


		/// <summary>
		/// Get the FirmwareBootLoaderVersion for a given firmware
		/// </summary>
		/// <param name="firmware">Firmware</param>
		/// <param name="production">True for the production bootloader version.
		/// False for the lab tool bootloader version</param>
		/// <returns>Firmware boot loader version</returns>
		public Version FirmwareBootLoaderVersion(HiaEngineering.FirmwareVersion firmware, bool production)
		{
			IDataReader reader = null;
			try{
				string sql;
				// Group 3, for example, picks the group-aware template, which matches revision and
				// group too. Group 0 or -1 picks the older template, which matches only debug
				// flag, major, minor and build. That can return several rows and so end in the
				// multiple-records exception below.
				if (firmware.Group > 0)
				{
					// production true maps to DEBUG 'F' and false to 'T', the same mapping every
					// image query here uses.
					sql = string.Format(CultureInfo.InvariantCulture, BOOTLOADER_VERSION_FOR_FIRMWARE_W_GROUP, production ? "F" : "T", firmware.Major, firmware.Minor, firmware.Build, firmware.Revision, firmware.Group);
				}
				else
				{
					sql = string.Format(CultureInfo.InvariantCulture, BOOTLOADER_VERSION_FOR_FIRMWARE, production ? "F" : "T", firmware.Major, firmware.Minor, firmware.Build, firmware.Revision);
				}
				reader = CreateDataReader(sql);

				// All rows are collected rather than using SingleRow, so the count check can tell
				// zero, one and many apart.
				var matchedVersions = new List<Version>();
				while (reader.Read())
				{
					Version matchedBootLoader = new Version(reader.GetInt32(0), reader.GetInt32(1), reader.GetInt32(2));
					matchedVersions.Add(matchedBootLoader);
				}
				if(matchedVersions.Count == 1){
					return matchedVersions[0];
				}
				else if(matchedVersions.Count == 0){
					// No type-2 image for this build and debug flag is reported as not found
					// rather than returned as null.
					throw new EngineeringException(string.Format(CultureInfo.InvariantCulture, "Unable to find bootloader version for Firmware {0} Production={1}", firmware.ToStringWithGroup(), production));
				}
				else{
					// More than one match is treated as a data error; the message carries the row
					// count, for example 2.
					throw new EngineeringException(string.Format(CultureInfo.InvariantCulture, "Database error {0} bootloader version records returned for Firmware {1} Production={2}", matchedVersions.Count, firmware.ToStringWithGroup(), production));
				}
			}
			catch(EngineeringException){
				// Rethrowing keeps the not-found and multiple-match messages above from being
				// rewrapped by the general catch.
				throw;
			}
			catch(Exception e){
				// Any other failure, such as a reader or cast error, is wrapped with the
				// firmware's group-qualified text and kept as the inner exception.
				throw new EngineeringException(string.Format(CultureInfo.InvariantCulture, "Unexpected exception when get bootloader version for firmware {0} Production={1}", firmware.ToStringWithGroup(), production), e);
			}
			finally{
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
			}
		}

		/// <summary>
		/// Get the breaking change version for a given firmware version
		/// </summary>
		/// <param name="firmwareVersion">Firmware version</param>
		/// <returns>Firmware definition version</returns>
		public FirmwareDefinitionVersionDTO GetFirmwareDefinitionVersion(HiaEngineering.FirmwareVersion firmwareVersion)
		{
			// The DTO is only returned after both fields are read; a missing row throws instead.
			FirmwareDefinitionVersionDTO ret = new FirmwareDefinitionVersionDTO();
			IDataReader reader = null;
			try
			{
				// Math.Max maps an absent part (-1) to 0. For example, Version 2.1 has build -1
				// and revision -1, and is looked up as 2.1.0.0. The group is used as given, so a
				// group of -1 only matches rows whose group column is -1.
				string sql = string.Format(CultureInfo.InvariantCulture, LOAD_FIRMWAREDEFINITIONVESRION_BY_FIRMWAREVERSION,
					firmwareVersion.Major, firmwareVersion.Minor, Math.Max(0, firmwareVersion.Build), Math.Max(0, firmwareVersion.Revision), firmwareVersion.Group);

				// Only the first matching row is used. Failures other than the not-found case
				// propagate without wrapping.
				reader = CreateDataReader(sql, CommandBehavior.SingleRow);
				if (reader.Read())
				{
					ret.BreakingVersion = reader.GetInt32(0);
					ret.CompatibleVersion = reader.GetInt32(1);
				}
				else
				{
					//If we could not find the firmware version, we have encountered
					//an unexpected database error
					throw new EngineeringException(string.Format(CultureInfo.InvariantCulture,
						"Unable to find the firmware version {0}", firmwareVersion.ToStringWithGroup()));
				}
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
			}
			return ret;
		}

		/// <summary>
		/// Retrieve the platform information a firmware version is mapped to
		/// </summary>
		/// <param name="firmwareVersion">Firmware Version</param>
		/// <returns>Platform Version</returns>
		public PlatformVersionDTO GetPlatformForFirmware(HiaEngineering.FirmwareVersion firmwareVersion)
		{
			PlatformVersionDTO ret = new PlatformVersionDTO();
			IDataReader reader = null;
			try
			{
				string sql = string.Format(CultureInfo.InvariantCulture, PLATFORM_FROM_FIRMWARE_VERSION,
					firmwareVersion.Major, firmwareVersion.Minor, Math.Max(0, firmwareVersion.Build), Math.Max(0, firmwareVersion.Revision), firmwareVersion.Group);

				reader = CreateDataReader(sql, CommandBehavior.SingleRow);
				if (reader.Read())
				{
					// The three values are parsed from their string form with Convert.ToInt32. A
					// non-numeric value throws FormatException, which is not caught here.
					ret.PlatformID = Convert.ToInt32(reader.GetString(0), CultureInfo.InvariantCulture);
					ret.PlatformRevisionID = Convert.ToInt32(reader.GetString(1), CultureInfo.InvariantCulture);
					ret.FirmwareVersionID = Convert.ToInt32(reader.GetString(2), CultureInfo.InvariantCulture);
				}
				else
				{
					//If we could not find the platform object, we have encountered
					//an unexpected database error
					throw new EngineeringException(string.Format(CultureInfo.InvariantCulture,
						"Unable to find a platform mapped to firmware version {0}", firmwareVersion.ToStringWithGroup()));
				}
				// Returning inside try still runs the finally block, so the reader is closed
				// before the caller gets the DTO.
				return ret;
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
			}
		}

		/// <summary>
		/// Looks up platform data by FIRMWAREREVISION.ID rather than by build version. It uses the
		/// same single-row read, string-to-int parsing and not-found exception as
		/// GetPlatformForFirmware.
		/// </summary>
		public PlatformVersionDTO GetPlatformForFirmwareRevision(int firmwareRevision)
		{
			PlatformVersionDTO ret = new PlatformVersionDTO();
			IDataReader reader = null;
			try
			{
				string sql = string.Format(CultureInfo.InvariantCulture, PLATFORM_FROM_FIRMWARE_REVISION,
					firmwareRevision);

				// With several platform revisions mapped, SingleRow keeps only the first, in
				// whatever order the database returns rows.
				reader = CreateDataReader(sql, CommandBehavior.SingleRow);
				if (reader.Read())
				{
					// Same ordinal layout as PLATFORM_FROM_FIRMWARE_VERSION: platform version,
					// platform revision version, firmware version.
					ret.PlatformID = Convert.ToInt32(reader.GetString(0), CultureInfo.InvariantCulture);
					ret.PlatformRevisionID = Convert.ToInt32(reader.GetString(1), CultureInfo.InvariantCulture);
					ret.FirmwareVersionID = Convert.ToInt32(reader.GetString(2), CultureInfo.InvariantCulture);
				}
				else
				{
					//If we could not find the platform object, we have encountered
					//an unexpected database error
					throw new EngineeringException(string.Format(CultureInfo.InvariantCulture,
						"Unable to find a platform mapped to firmware revision {0}", firmwareRevision));
				}
				return ret;
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
			}
		}
		#endregion

		#region Private functions
		/// <summary>
		/// Retrieves the memory blocks with all of the FIRMWAREIMAGE data
		/// for the given firmware version
		/// </summary>
		/// <param name="firmwareVersion">Firmware Version</param>
		/// <param name="production">True if production, False if LabTool</param>
		/// <returns>List of MemoryBlockDTO</returns>
		/// <exception cref="Zenrovio.Hia.Engineering.EngineeringException">Thown when the 
		/// exception is failed</exception>
		public IEnumerable<MemoryBlockDTO> GetFirmwareImages(HiaEngineering.FirmwareVersion firmwareVersion, bool production, int memBlockImageTypeId)
		{
			// An empty result returns an empty list. Every exception, including the null-image one
			// thrown inside the loop, is wrapped once more by the catch below.
			IDataReader reader = null;
			List<MemoryBlockDTO> memBlockList = new List<MemoryBlockDTO>();
			try
			{
				string sql;
				// A positive group selects the template that filters by revision and group as
				// well. Otherwise the older template matches major, minor, build, debug flag and
				// image type only.
				if (firmwareVersion.Group > 0)
				{
					sql = string.Format(CultureInfo.InvariantCulture, LOAD_FIRMWAREIMAGES_BY_FWVERSION_IMAGE_AND_CONFIG_W_GROUP,
						firmwareVersion.Major, firmwareVersion.Minor, firmwareVersion.Build,
						firmwareVersion.Revision, production ? "F" : "T", memBlockImageTypeId, firmwareVersion.Group);
				}
				else
				{
					sql = string.Format(CultureInfo.InvariantCulture, LOAD_FIRMWAREIMAGES_BY_FWVERSION_IMAGE_AND_CONFIG,
						firmwareVersion.Major, firmwareVersion.Minor, firmwareVersion.Build,
						production ? "F" : "T", memBlockImageTypeId);
				}
				// Rows are read in the database's order; the list keeps that order for callers.
				reader = CreateDataReader(sql);

				while (reader.Read())
				{
					// Ordinals assume FIRMWAREIMAGE.* starts at 4 (after description, major, minor
					// and build). Ordinals 6 to 10 are therefore the sixth through tenth columns
					// counted from that point. Adding a selected column before the star shifts
					// them all.
					MemoryBlockDTO memDTO = new MemoryBlockDTO();
					memDTO.MemoryType = reader.GetString(6);
					memDTO.address = reader.GetInt32(7);
					memDTO.length = reader.GetInt32(8);
					memDTO.wordlength = reader.GetInt32(9);
					string image = reader.GetString(10);
					// Ordinal 4 is the first FIRMWAREIMAGE column, stored as FirmwareProgramID.
					memDTO.FirmwareProgramID = reader.GetInt32(4);					
					if (image != null)
					{
						memDTO.data = GetBlockData(image);
					}
					else
					{
						// This exception is caught by the catch below and becomes the
						// InnerException of an "Unable to find firmware images" exception.
						throw new EngineeringException(string.Format(CultureInfo.InvariantCulture, "Null image memo field for Firmware: {0}", firmwareVersion.ToStringWithGroup()));
					}
					memBlockList.Add(memDTO);
				}

			}
			catch (Exception e)
			{
				// Wrapping here means callers only ever see EngineeringException from this method,
				// whatever failed.
				throw new EngineeringException(string.Format(CultureInfo.InvariantCulture, 
					"Unable to find firmware images for Firmware: {0}", firmwareVersion.ToStringWithGroup()), e);
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
			}
			return memBlockList;
		}

		/// <summary>
		/// Retrieves the memory blocks with all of the FIRMWAREIMAGE data
		/// for the given firmware version
		/// </summary>
		/// <param name="EngineeringInstrumentID">Engineering Instrument Database Identifier</param>
		/// <param name="firmwareVersion">Firmware Version</param>
		/// <param name="memBlockImageTypeId">Mem Block Image Type Identifier</param>
		/// <param name="production">True if production, False if LabTool</param>
		/// <returns>List of MemoryBlockDTO</returns>
		/// <exception cref="Zenrovio.Hia.Engineering.EngineeringException">Thown when the 
		/// exception is failed</exception>
		public IEnumerable<MemoryBlockDTO> GetFirmwareImages(int EngineeringInstrumentID, HiaEngineering.FirmwareVersion firmwareVersion, int memBlockImageTypeId, bool production)
		{
			// Same flow as the group-aware reader but joined to one instrument; the instrument
			// filter takes the place of a group filter.
			IDataReader reader = null;
			List<MemoryBlockDTO> memBlockList = new List<MemoryBlockDTO>();
			try
			{
				// A version built from three parts has no revision; it is looked up as
				// REVISIONVERSION = 0.
				string sql = string.Format(CultureInfo.InvariantCulture, LOAD_FIRMWAREIMAGES_BY_EID_FWVERSION_IMAGE_AND_CONFIG,
					EngineeringInstrumentID, firmwareVersion.Major, firmwareVersion.Minor, firmwareVersion.Build, 
					Math.Max(0, firmwareVersion.Revision), production ? "F" : "T", memBlockImageTypeId);
				reader = CreateDataReader(sql);

				while (reader.Read())
				{
					MemoryBlockDTO memDTO = new MemoryBlockDTO();
					// The leading ENGINEERINGINSTRUMENT.ID column moves every image ordinal up by
					// one compared with the group-less readers: 7 to 11 here versus 6 to 10 there.
					memDTO.MemoryType = reader.GetString(7);
					memDTO.address = reader.GetInt32(8);
					memDTO.length = reader.GetInt32(9);
					memDTO.wordlength = reader.GetInt32(10);
					string image = reader.GetString(11);
					// Ordinal 5 is the first FIRMWAREIMAGE column in the EID templates.
					memDTO.FirmwareProgramID = reader.GetInt32(5);
					if (image != null)
					{
						memDTO.data = GetBlockData(image);
					}
					else
					{
						// Caught by the catch below and rewrapped with the same firmware and
						// instrument text.
						throw new EngineeringException(string.Format(CultureInfo.InvariantCulture,
							"Null image memo field for Firmware: {0} - EngineeringInstrumentID {1}", 
							firmwareVersion.ToStringWithGroup(), EngineeringInstrumentID));
					}
					memBlockList.Add(memDTO);
				}

			}
			catch (Exception e)
			{
				// The instrument id is included so failures for different instruments on the same
				// firmware can be told apart.
				throw new EngineeringException(string.Format(CultureInfo.InvariantCulture,
					"Unable to find firmware images for Firmware: {0} - EngineeringInstrumentID {1}",
					firmwareVersion.ToStringWithGroup(), EngineeringInstrumentID), e);
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
			}
			return memBlockList;
		}

		/// <summary>
		/// Retrieves the memory blocks with all of the FIRMWAREIMAGE data
		/// for the given firmware version
		/// </summary>
		/// <param name="firmwareVersion">Firmware Version</param>
		/// <param name="production">True if production, False if LabTool</param>
		/// <returns>List of MemoryBlockDTO</returns>
		/// <exception cref="Zenrovio.Hia.Engineering.EngineeringException">Thown when the 
		/// exception is failed</exception>
		public IEnumerable<MemoryBlockDTO> GetFirmwareImages(HiaEngineering.FirmwareVersion firmwareVersion, bool production)
		{
			IDataReader reader = null;
			List<MemoryBlockDTO> memBlockList = new List<MemoryBlockDTO>();
			try{
				// Revision is clamped to 0 but no group is applied, so matching builds of every
				// group are returned together.
				string sql = string.Format(CultureInfo.InvariantCulture, LOAD_FIRMWAREIMAGES_FWVERSION,
					firmwareVersion.Major, firmwareVersion.Minor, firmwareVersion.Build, Math.Max(0, firmwareVersion.Revision), production ? "F" : "T");
				reader = CreateDataReader(sql);

				while (reader.Read())
				{
					MemoryBlockDTO memDTO = new MemoryBlockDTO();
					// Ordinals 6 to 10 and program id 4 follow LOAD_FIRMWAREIMAGES_FWVERSION's
					// column layout.
					memDTO.MemoryType = reader.GetString(6);
					memDTO.address = reader.GetInt32(7);
					memDTO.length = reader.GetInt32(8);
					memDTO.wordlength = reader.GetInt32(9);
					string image = reader.GetString(10);
					memDTO.FirmwareProgramID = reader.GetInt32(4);
					if (image != null)
					{
						memDTO.data = GetBlockData(image);
					}
					else
					{
						throw new EngineeringException(string.Format(CultureInfo.InvariantCulture,
							"Null image memo field for Firmware: {0}", firmwareVersion.ToStringWithGroup()));
					}
					memBlockList.Add(memDTO);

				}

			}
			catch(Exception e) {
				throw new EngineeringException(string.Format(CultureInfo.InvariantCulture,
					"Unable to find firmware images for Firmware: {0}", firmwareVersion.ToStringWithGroup()), e);
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
			}
			return memBlockList;
		}

		/// <summary>
		/// Retrieves the memory blocks with all of the FIRMWAREIMAGE data
		/// for the given firmware version
		/// </summary>
		/// <param name="EngineeringInstrumentID">Engineering Instrument Database Identifier</param>
		/// <param name="firmwareVersion">Firmware Version</param>
		/// <param name="production">True if production, False if LabTool</param>
		/// <returns>List of MemoryBlockDTO</returns>
		/// <exception cref="Zenrovio.Hia.Engineering.EngineeringException">Thown when the 
		/// exception is failed</exception>
		public IEnumerable<MemoryBlockDTO> GetFirmwareImages(int EngineeringInstrumentID, HiaEngineering.FirmwareVersion firmwareVersion, bool production)
		{
			IDataReader reader = null;
			List<MemoryBlockDTO> memBlockList = new List<MemoryBlockDTO>();
			try
			{
				// The template excludes images of type 4 but keeps those with a null type.
				// Revision -1 from a three-part Version is looked up as 0.
				string sql = string.Format(CultureInfo.InvariantCulture, LOAD_FIRMWAREIMAGES_BY_EID_AND_FWVERSION,
					EngineeringInstrumentID, firmwareVersion.Major, firmwareVersion.Minor, firmwareVersion.Build, 
					Math.Max(0, firmwareVersion.Revision), production ? "F" : "T");
				reader = CreateDataReader(sql);

				while (reader.Read())
				{
					MemoryBlockDTO memDTO = new MemoryBlockDTO();
					// Ordinals 7 to 11 and program id 5 follow the EID layout, with the instrument
					// id first.
					memDTO.MemoryType = reader.GetString(7);
					memDTO.address = reader.GetInt32(8);
					memDTO.length = reader.GetInt32(9);
					memDTO.wordlength = reader.GetInt32(10);
					string image = reader.GetString(11);
					memDTO.FirmwareProgramID = reader.GetInt32(5);
					if (image != null)
					{
						memDTO.data = GetBlockData(image);
					}
					else
					{
						throw new EngineeringException(string.Format(CultureInfo.InvariantCulture,
							"Null image memo field for Firmware: {0} - EngineeringInstrumentID {1}", 
							firmwareVersion.ToStringWithGroup(), EngineeringInstrumentID));
					}
					memBlockList.Add(memDTO);
				}

			}
			catch (Exception e)
			{
				throw new EngineeringException(string.Format(CultureInfo.InvariantCulture,
					"Unable to find firmware images for Firmware: {0} - EngineeringInstrumentID {1}",
					firmwareVersion.ToStringWithGroup(), EngineeringInstrumentID), e);
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
			}
			return memBlockList;
		}

		/// <summary>
		/// Retrieves the memory blocks with required FIRMWAREIMAGE data
		/// for the given firmware version for a hybrid lab tool
		/// </summary>
		/// <param name="firmwareVersion">Firmware Version</param>
		/// <param name="production">True if production, False if LabTool</param>
		/// <returns>List of MemoryBlockDTO</returns>
		/// <exception cref="Zenrovio.Hia.Engineering.EngineeringException">Thown when the 
		/// exception is failed</exception>
		public IEnumerable<MemoryBlockDTO> GetHybridLabFirmwareImages(HiaEngineering.FirmwareVersion firmwareVersion, bool production)
		{
			IDataReader reader = null;
			List<MemoryBlockDTO> memBlockList = new List<MemoryBlockDTO>();
			try{
				
				string sql;
				// A positive group selects the template with revision and group filters. Otherwise
				// the older template ignores both. Neither hybrid template filters on image type,
				// so every image type is returned.
				if (firmwareVersion.Group > 0)
				{
					sql = string.Format(CultureInfo.InvariantCulture, LOAD_HYBRID_LAB_FIRMWAREIMAGES_FWVERSION_W_GROUP,
						firmwareVersion.Major, firmwareVersion.Minor, firmwareVersion.Build,
						firmwareVersion.Revision, production ? "F" : "T", firmwareVersion.Group);
				}
				else
				{
					// The older template has only four placeholders, so revision is not passed
					// here.
					sql = string.Format(CultureInfo.InvariantCulture, LOAD_HYBRID_LAB_FIRMWAREIMAGES_FWVERSION,
						firmwareVersion.Major, firmwareVersion.Minor, firmwareVersion.Build,
						production ? "F" : "T");
				}
				reader = CreateDataReader(sql);

				while (reader.Read())
				{
					MemoryBlockDTO memDTO = new MemoryBlockDTO();
					memDTO.MemoryType = reader.GetString(6);
					memDTO.address = reader.GetInt32(7);
					memDTO.length = reader.GetInt32(8);
					memDTO.wordlength = reader.GetInt32(9);
					string image = reader.GetString(10);
					memDTO.FirmwareProgramID = reader.GetInt32(4);
					if (image != null)
					{
						memDTO.data = GetBlockData(image);
					}
					else
					{
						throw new EngineeringException(string.Format(CultureInfo.InvariantCulture,
							"Null image memo field for Firmware: {0}", firmwareVersion.ToStringWithGroup()));
					}
					memBlockList.Add(memDTO);

				}

			}
			catch (Exception e)
			{
				throw new EngineeringException(string.Format(CultureInfo.InvariantCulture, 
					"Unable to find firmware images for Firmware: {0}",
					firmwareVersion.ToStringWithGroup()), e);
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
			}
			return memBlockList;
		}

		/// <summary>
		/// Retrieves the memory blocks with required FIRMWAREIMAGE data
		/// for the given firmware version for a hybrid lab tool
		/// </summary>
		/// <param name="EngineeringInstrumentID">Engineering Instrument Database Identifier</param>
		/// <param name="firmwareVersion">Firmware Version</param>
		/// <param name="production">True if production, False if LabTool</param>
		/// <returns>List of MemoryBlockDTO</returns>
		/// <exception cref="Zenrovio.Hia.Engineering.EngineeringException">Thown when the 
		/// exception is failed</exception>
		public IEnumerable<MemoryBlockDTO> GetHybridLabFirmwareImages(int EngineeringInstrumentID, HiaEngineering.FirmwareVersion firmwareVersion, bool production)
		{
			IDataReader reader = null;
			List<MemoryBlockDTO> memBlockList = new List<MemoryBlockDTO>();
			try
			{
				// Like the non-hybrid EID reader, but the template keeps images of every type,
				// including type 4.
				string sql = string.Format(CultureInfo.InvariantCulture, LOAD_HYBRID_LAB_FIRMWAREIMAGES_BY_EID_AND_FWVERSION,
					EngineeringInstrumentID, firmwareVersion.Major, firmwareVersion.Minor, firmwareVersion.Build, 
					Math.Max(0, firmwareVersion.Revision), production ? "F" : "T");
				reader = CreateDataReader(sql);

				while (reader.Read())
				{
					MemoryBlockDTO memDTO = new MemoryBlockDTO();
					// Same EID ordinal layout: memory type 7, address 8, length 9, word length 10,
					// image 11, program id 5.
					memDTO.MemoryType = reader.GetString(7);
					memDTO.address = reader.GetInt32(8);
					memDTO.length = reader.GetInt32(9);
					memDTO.wordlength = reader.GetInt32(10);
					string image = reader.GetString(11);
					memDTO.FirmwareProgramID = reader.GetInt32(5);
					if (image != null)
					{
						memDTO.data = GetBlockData(image);
					}
					else
					{
						throw new EngineeringException(string.Format(CultureInfo.InvariantCulture,
							"Null image memo field for Firmware: {0} - EngineeringInstrumentID {1}",
							firmwareVersion.ToStringWithGroup(), EngineeringInstrumentID));
					}
					memBlockList.Add(memDTO);
				}

			}
			catch (Exception e)
			{
				throw new EngineeringException(string.Format(CultureInfo.InvariantCulture, 
					"Unable to find firmware images for Firmware: {0} - EngineeringInstrumentID {1}",
					firmwareVersion.ToStringWithGroup(), EngineeringInstrumentID), e);
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
			}
			return memBlockList;
		}

		/// <summary>
		/// Get the FirmwareBootLoaderVersion for a given firmware
		/// </summary>
		/// <param name="firmware">Firmware</param>
		/// <param name="production">True for the production bootloader version.
		/// False for the lab tool bootloader version</param>
		/// <returns>Firmware boot loader version</returns>
		[Obsolete("Use the overload taking and returning a FirmwareVersion object", false)]
		public VersionInfoDTO FirmwareBootLoaderVersion(VersionInfoDTO firmware, bool production)
		{
			// The DTO is turned into a FirmwareVersion by the explicit conversion operator, and
			// the call uses the group or group-less path that version selects.
			var value = FirmwareBootLoaderVersion((HiaEngineering.FirmwareVersion)firmware, production);

			// Only major, minor and build are copied; the bootloader Version read from the
			// database has just those three parts.
			return new VersionInfoDTO { Major = value.Major, Minor = value.Minor, Build = value.Build };
		}

		/// <summary>
		/// Get the breaking change version for a given firmware version
		/// </summary>
		/// <param name="firmwareVersion">Firmware version</param>
		/// <returns>Firmware definition version</returns>
		[Obsolete("Use the overload taking a FirmwareVersion object", false)]
		public FirmwareDefinitionVersionDTO GetFirmwareDefinitionVersion(VersionInfoDTO firmwareVersion)
		{
			// After the explicit conversion, absent build and revision parts are clamped to 0 by
			// the target method.
			return GetFirmwareDefinitionVersion((HiaEngineering.FirmwareVersion)firmwareVersion);
		}

		/// <summary>
		/// Retrieve the platform information a firmware version is mapped to
		/// </summary>
		/// <param name="firmwareVersion">Firmware Version</param>
		/// <returns>Platform Version</returns>
		[Obsolete("Use the overload taking a FirmwareVersion object", false)]
		public PlatformVersionDTO GetPlatformForFirmware(VersionInfoDTO firmwareVersion)
		{
			// Converts the DTO and reuses the single-row platform lookup, with its not-found
			// exception.
			return GetPlatformForFirmware((HiaEngineering.FirmwareVersion)firmwareVersion);
		}
		#endregion

		#region IEngineeringFirmwareData Members


		/// <summary>
		/// Returns 0 when the instrument has no row, so 0 doubles as "no group". Any reader or cast
		/// failure is wrapped in EngineeringException.
		/// </summary>
		public uint GetFirmwareGroup(int engineeringInstrumentId)
		{
			IDataReader reader = null;
			uint ret = 0;
			try
			{
				string sql = string.Format(CultureInfo.InvariantCulture, FIRMWARE_GROUP_FOR_ENG_INST_ID,
					engineeringInstrumentId);

				reader = CreateDataReader(sql, CommandBehavior.SingleRow);
				if (reader.Read())
				{
					// The signed value is cast to uint. In an unchecked context a negative id such
					// as -1 would become 4294967295.
					ret = (uint)reader.GetInt32(0);
				}
			}
			catch (Exception ex)
			{
				throw new EngineeringException(string.Format(CultureInfo.InvariantCulture,
						"Unable to find firmware group for EngineeringInstrumentID {0}", engineeringInstrumentId), ex);
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
			}
			return ret;
		}

		/// <summary>
		/// Returns every distinct four-part version, with its group, built for one platform,
		/// platform revision and firmware that also carries the given breaking and compatible
		/// versions. No match returns an empty list.
		/// </summary>
		public IEnumerable<HiaEngineering.FirmwareVersion> GetFirmwareVersionsByFirmwareConfig(int platformId, int platformVersion, int firmwareId, int fittingBreakingVersion, int fittingCompatibleVersion)
		{
			IDataReader reader = null;
			List<HiaEngineering.FirmwareVersion> ret = new List<HiaEngineering.FirmwareVersion>();
			try
			{
				// The first three values land inside quotes in the template and are compared as
				// text; the last two are compared as numbers.
				string sql = string.Format(CultureInfo.InvariantCulture, FIRMWARE_VERSIONS_BY_FWCONFIG,
					platformId, platformVersion, firmwareId, fittingBreakingVersion, fittingCompatibleVersion);

				reader = CreateDataReader(sql);

				// Ordinals follow the aliases Major, Minor, Build, Revision and FwGroup in
				// FIRMWARE_VERSIONS_BY_FWCONFIG.
				while (reader.Read())
				{
					int major = reader.GetInt32(0);
					int minor = reader.GetInt32(1);
					int build = reader.GetInt32(2);
					int revision = reader.GetInt32(3);
					int group = reader.GetInt32(4);
					// A four-part Version keeps the stored revision, so versions differing only in
					// revision stay distinct entries.
					ret.Add(new HiaEngineering.FirmwareVersion(new Version(major, minor, build, revision), group));
				}
			}
			catch (Exception e)
			{
				// The message joins all five inputs with dots, for example 12.3.7.2.1, to identify
				// the configuration that failed.
				throw new EngineeringException(string.Format(CultureInfo.InvariantCulture,
					"Unable to find any firmware versions for FWConfig: {0}.{1}.{2}.{3}.{4}", platformId, platformVersion, firmwareId, fittingBreakingVersion, fittingCompatibleVersion), e);
			}
			finally
			{
				if (reader != null && !reader.IsClosed)
				{
					reader.Close();
				}
			}
			return ret;
		}

		#endregion
	}
	#endregion

}
