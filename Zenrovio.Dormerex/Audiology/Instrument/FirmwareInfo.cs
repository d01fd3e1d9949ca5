/*
 * Describes one firmware build: its version, group, maximum version, description, binaural
 * compatibility version, whether download can be forced and whether it is the production build.
 * Create fills it from a record returned by the audiology firmware data provider and throws
 * FirmwareNotFoundException when none exists. Implicit conversions link it to FirmwareVersionInfo
 * and FirmwareVersion, and converting from a FirmwareVersion runs a full lookup through Create.
 */
using System;
using System.Globalization;
using Zenrovio.Dormerex.Audiology.Data;
using Zenrovio.Dormerex.Engineering;
using Zenrovio.Dormerex.Engineering.Firmware;
using Zenrovio.Dormerex.Engineering.Instrument;

namespace Zenrovio.Dormerex.Audiology.Instrument
{
	[Serializable]
	public class FirmwareInfo
	{
		public Version FirmwareVersion;
		public Version MaxVersion;
		public bool CurrentForProduction;
		public int BinauralCompatibilityVersion;
		public bool ForcibleDownload;
		public int FirmwareGroup;

		private string _Description;
		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}

		/// <summary>
		/// Only Major, Minor and Build are passed on, so any Revision on the input is dropped.
		/// </summary>
		public static FirmwareInfo Create(Version version, int firmwareGroup)
		{
			return Create(version.Major, version.Minor, version.Build, firmwareGroup);
		}

		public static FirmwareInfo Create(int major, int minor, int build, int firmwareGroup)
		{

			IAudiologyFirmwareData firmwareDataProvider = (IAudiologyFirmwareData)(new AudiologyDataFactory()).Create("IAudiologyFirmwareData");
			var dr = firmwareDataProvider.GetFirmwareInfo(major, minor, build, firmwareGroup);
			// A missing record throws at once rather than returning a partly filled instance.
			if (dr == null)
			{
				throw new FirmwareNotFoundException(new Version(major, minor, build));
			}

			var id = (int)dr["ID"];

			var fi = new FirmwareInfo { FirmwareVersion = new Version(major, minor, build), FirmwareGroup = firmwareGroup };
			// MaxVersion is built from major and minor only, so its Build and Revision stay
			// undefined.
			fi.MaxVersion = new Version(Convert.ToInt32(dr["MAXMAJOR"], CultureInfo.InvariantCulture), Convert.ToInt32(dr["MAXMINOR"], CultureInfo.InvariantCulture));
			fi.Description = dr["DESCRIPTION"].ToString();
			fi.BinauralCompatibilityVersion = (int)dr["BINAURALCOMPATIBILITYVERSION"];
			// Overwrites the group set from the argument above with the group stored on the
			// record.
			fi.FirmwareGroup = (int)dr["FIRMWAREBUILDINSTRUMENTGROUP"];
			// Case-insensitive, so both "Y" and "y" mark the build as forcibly downloadable.
			fi.ForcibleDownload = (String.Compare(dr["FORCIBLE"].ToString(), "Y", true, CultureInfo.InvariantCulture) == 0);
			// True only when this record's ID equals the production firmware ID for the record's
			// own group.
			fi.CurrentForProduction = firmwareDataProvider.GetIdOfProductionFirmwareForGroup(fi.FirmwareGroup) == id;
			return fi;

		}

		/// <summary>
		/// Unlike Create, this keeps the Revision and needs no data lookup; MaxVersion is cloned
		/// rather than shared with the source.
		/// </summary>
		public static implicit operator FirmwareInfo(FirmwareVersionInfo fvi)
		{
			return new FirmwareInfo
			{
				BinauralCompatibilityVersion = fvi.BinauralCompatibilityVersion,
				CurrentForProduction = fvi.CurrentForProduction,
				Description = fvi.Name,
				FirmwareGroup = fvi.Group,
				FirmwareVersion = new Version(fvi.Major, fvi.Minor, fvi.Build, fvi.Revision),
				ForcibleDownload = fvi.ForcibleDownload,
				MaxVersion = (Version)fvi.MaxVersion.Clone()
			};
		}

		public static implicit operator FirmwareVersion(FirmwareInfo fi)
		{
			return new FirmwareVersion(fi.FirmwareVersion, fi.FirmwareGroup);
		}

		/// <summary>
		/// Goes through Create, so this implicit conversion queries the data provider and can throw
		/// FirmwareNotFoundException.
		/// </summary>
		public static implicit operator FirmwareInfo(FirmwareVersion fv)
		{
			return FirmwareInfo.Create((Version)fv, fv.Group);
		}
	}
}
