namespace AndroidApp.Fragments
{
	/// <summary>
	/// Told when a card of the personalize list is opened.
	/// </summary>
	public interface IPersonalizeClicked
	{
		void Clicked(int position);
	}
}
