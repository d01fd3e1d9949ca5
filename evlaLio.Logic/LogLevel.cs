namespace evlaLio.Logic
{
	/// <summary>
	/// The levels an <see cref="ICategorizedLogger"/> logs a message at, from least to most severe.
	/// </summary>
	public enum LogLevel
	{
		Debug,
		Info,
		Warning,
		Error,
		Fatal
	}
}
