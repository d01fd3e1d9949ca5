/*
 * Repair selection contract of five reader-returning queries; only the style repair modifications
 * and styles take a catalogID.
 */
using System.Data;

namespace Zenrovio.Dormerex.Audiology.Data
{
	public interface IRepairSelectionData
	{
		IDataReader GetCircuitRepairModifications();
		IDataReader GetStyleRepairModifications(int catalogID);
		IDataReader GetStyles(int catalogID);
		IDataReader GetVolumeControlSettings();
		IDataReader GetWarranties();
	}
}
