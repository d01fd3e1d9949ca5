namespace AndroidApp.Activities
{
	/// <summary>
	/// The start states SoundSpace reads (ISoundspaceParent.StartState), in the values of
	/// MemoryHubStartState the memory hub sends: a favorite is a professional memory, a personal
	/// one a custom memory. The pairing and quick start flows are not started by this app. 0 means
	/// SoundSpace was opened from the main screen.
	/// </summary>
	public static class ScenarioStartStates
	{
		public const long EditFavorite = (long)MemoryHubStartState.EditProfessional;
		public const long EditPersonal = (long)MemoryHubStartState.EditCustom;
		public const long PairingFlow = 5;
		public const long QuickStartFlow = 6;
	}
}
