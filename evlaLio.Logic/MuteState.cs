namespace evlaLio.Logic
{
	/// <summary>
	/// Mute state an aid reports with its tinnitus level: 1 is muted, 0 is unmuted.
	/// </summary>
	public enum MuteState
	{
		Unmute = 0,
		Mute = 1
	}
}
