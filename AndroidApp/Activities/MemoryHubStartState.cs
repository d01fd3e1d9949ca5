namespace AndroidApp.Activities
{
	/// <summary>
	/// How the memory hub was opened: on a professional memory, on an existing custom memory, on a
	/// custom memory being created (no name yet), or on a new custom memory that has been named
	/// and left for another screen. Passed between the hub's screens as a long extra; 0 is none of
	/// them (SoundSpace opened from the main screen).
	/// </summary>
	public enum MemoryHubStartState
	{
		NewCustom = 1,
		EditNewCustom = 2,
		EditCustom = 3,
		EditProfessional = 4
	}
}
