/*
 * Receives region entry and exit by region ID, plus a signal when region monitoring fails.
 */
using System;
using evlaLio.Common;
using evlaLio.Audiology;
using evlaLio.Data;

namespace evlaLio.Logic
{
	/// <summary>
	/// Common Location Service interface 
	/// </summary>
	public interface ICommonLocationStrategy: IDisposable
	{
		void RegionEntered (string regionID);

		void RegionLeft (string regionID);

		void RegionMonitoringFailed ();
	}
}
