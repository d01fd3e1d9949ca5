namespace AndroidApp.Activities
{
	/// <summary>
	/// The screen that hosts the automatic memory settings of a memory.
	/// </summary>
	public interface IAutoMemoryParent
	{
		void ReturnToMemoryHubActivity();
	}
}
