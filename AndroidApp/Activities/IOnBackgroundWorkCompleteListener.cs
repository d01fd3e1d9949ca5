namespace AndroidApp.Activities
{
	/// <summary>
	/// The activity that a retained background work fragment reports its result to.
	/// </summary>
	public interface IOnBackgroundWorkCompleteListener<T>
	{
		void OnBackgroundWorkComplete(T result);
	}
}
