namespace Zenrovio.Dormerex.Audiology
{
	/// <summary>
	/// Texts the audiology layer's own code writes to the log, in the user's language.
	/// </summary>
	public static class Translator
	{
		/// <summary>
		/// Logged when an exception is caught and not passed on.
		/// </summary>
		public static string ExceptionBeingSwallowed
		{
			get { return AudiologyTranslator.GetString("ExceptionBeingSwallowed"); }
		}
	}
}
