namespace Zenrovio.Dormerex.Audiology.Communications
{
    /// <summary>
    /// All wireless discovery method options
    /// </summary>
	public enum WirelessDiscoveryMethod
	{	
		/// <summary>
		/// The values are explicit, so reordering the members does not change them. Off is 0 and is
		/// the default.
		/// </summary>
		Off					 = 0,
		AutoDiscovery		 = 1,
		ManualDiscovery		 = 2,
		SelfAnnouncePeriodic = 3,
		CallForAllAids		 = 4,
	}

}
