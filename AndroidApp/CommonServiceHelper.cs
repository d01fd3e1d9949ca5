/*
 * Reports whether the connected hearing aids count as muted. The result is true only when at least
 * one side is active and every active side has a volume of zero or below.
 */
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using evlaLio.Data.Android;
using evlaLio.Logic;
using evlaLio.CoreService.Android;
using evlaLio.Common;
using evlaLio.Common.Android;
using evlaLio.Location;


using Debug = System.Diagnostics.Debug;

namespace AndroidApp
{
	public static class CommonServiceHelper
	{
		public static bool IsMuted ()
		{
			bool retVal = true;

			// If we have no aids, toggle false.
			if (ConnectionState.Instance.AidDispenser == null || ConnectionState.Instance.AidDispenser.ActiveSide == FittingSide.None)
			{
				// With no dispenser or no active side there is nothing to mute, so the answer is
				// false rather than the initial true.
				return false;
			}

			// if we are unmuted on the aids, toggle false.
			foreach (FittingSide side in SideExtensions.Enumerate (ConnectionState.Instance.AidDispenser.ActiveSide))
			{
				if (ConnectionState.Instance.AidDispenser.GetAid (side).Volume > 0)
				{
					retVal = false;
					break;
				}
			}

			return retVal;
		}
	}
}
