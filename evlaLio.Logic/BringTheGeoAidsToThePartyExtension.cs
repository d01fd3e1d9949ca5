using evlaLio.Audiology;
using evlaLio.Bluetooth;
using evlaLio.Common;
using evlaLio.Data;

namespace evlaLio.Logic
{
	public static class BringTheGeoAidsToThePartyExtension
	{
		/// <summary>
		/// A device is monaural when the SideConfig is not Binaural, there is a valid hearing aid, but no pairing aid
		/// </summary>
		public static bool IsMonaural(this IBringTheGeoAidsToTheParty ha)
		{
			// GetAid is called twice, so both calls must see the same side; a null aid makes this
			// false.
			var side = ha.ActiveSide;
			return side.IsSingleSide () && ha.GetAid(side) != null && string.IsNullOrEmpty(ha.GetAid(side).OtherID);
		}

		public static FittingSide GetMonauralSide(this IBringTheGeoAidsToTheParty ha)
		{
			// A null receiver gives NoConfiguration instead of throwing.
			return ha != null && ha.IsMonaural() ? ha.ActiveSide : FittingSide.NoConfiguration;
		}
	}
}
