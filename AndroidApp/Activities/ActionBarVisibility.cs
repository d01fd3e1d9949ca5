namespace AndroidApp.Activities
{
	/// <summary>
	/// Which action bar an activity shows, set before BaseActivity.SetupActionBar runs: the app's
	/// own bar with the aids' status, the default bar, or none.
	/// </summary>
	public enum ActionBarVisibility
	{
		ShowCustomActionBar,
		ShowDefaultActionBar,
		NoActionBar
	}
}
