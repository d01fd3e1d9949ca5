namespace AndroidApp
{
	/// <summary>
	/// The app's fixed settings: preference and analytics keys, the manufacturer names that pick a
	/// logo (lower case, as the names read from the aids are compared lower-cased), and the images
	/// and timings of the screens.
	/// </summary>
	public static class UIConstants
	{
		public const string HockeyappID = "YOUR_HOCKEYAPP_APP_ID";

		/// <summary>
		/// Name of the copy of the compressed logs attached to support e-mails.
		/// </summary>
		public const string LogFileName = "logs.zip";

		public static readonly int ApplicationIcon = Resource.Mipmap.ic_launcher;

		/// <summary>
		/// A drawable shown in place of every manufacturer logo; -1 for none.
		/// </summary>
		public static readonly int LogoOverrideDrawable = -1;

		public static readonly int SearchBarGradientDrawable = Resource.Drawable.search_bar_gradient;

		/// <summary>
		/// Time with no aid connected, in milliseconds, before help with connecting is offered.
		/// </summary>
		public const double NeedHelpConnectingTimeout = 60000;

		/// <summary>
		/// Set when aids other than the paired ones connected, until the app has been reset.
		/// </summary>
		public const string NeedAppResetKey = "com.zenrovio.xF.NeedAppResetKey";

		public const string FirstTimeConnectedInRemoteControl = "com.zenrovio.xF.FirstTimeConnectedInRemoteControl";
		public const string FirstTimeInSoundpoint = "com.zenrovio.xF.FirstTimeInSoundpoint";

		public const string CoachmarksShownRemoteMajorVersionNumber = "com.zenrovio.xF.CoachmarksShownRemoteMajorVersionNumber";
		public const string CoachmarksShownRemoteMinorVersionNumber = "com.zenrovio.xF.CoachmarksShownRemoteMinorVersionNumber";
		public const string CoachmarksShownSoundSpaceMajorVersionNumber = "com.zenrovio.xF.CoachmarksShownSoundSpaceMajorVersionNumber";
		public const string CoachmarksShownSoundSpaceMinorVersionNumber = "com.zenrovio.xF.CoachmarksShownSoundSpaceMinorVersionNumber";

		public const string UserCreatedACustomMemoryForBeacon = "UserCreatedACustomMemoryForBeacon";

		public const string Brarilio = "brarilio";
		public const string Lanravel = "lanravel";
		public const string Syledor = "syledor";
		public const string TaldaVan = "talda van";
		public const string KIND = "kind";
		public const string Prinovan = "prinovan";
		public const string AllAmerican = "all american";
	}
}
