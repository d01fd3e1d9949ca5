using AndroidApp.Activities;

namespace AndroidApp.Fragments.Memory
{
	/// <summary>
	/// The memory hub states SoundSpace starts with or returns to, in the values of
	/// MemoryHubStartState that the hub reads from the same extra: adding a sound is SoundSpace
	/// on a custom memory; after it the hub shows the memory as edited, or as a new custom memory
	/// when the sound went to a new memory.
	/// </summary>
	public enum MemoryHubState
	{
		AddSound = (int)MemoryHubStartState.EditCustom,
		MemoryHubView = (int)MemoryHubStartState.EditCustom,
		ChangeSound = (int)MemoryHubStartState.EditNewCustom
	}
}
