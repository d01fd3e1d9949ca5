namespace AndroidApp.Fragments.Memory
{
	public static class MemoryHubStateExtensions
	{
		/// <summary>
		/// The state's value as it travels in an intent extra.
		/// </summary>
		public static int ToInt(this MemoryHubState state)
		{
			return (int)state;
		}
	}
}
