/*
 * Gives the app's stored-setting keys, event names, screen names and numeric limits as members of
 * the partial Constants class, whose other half holds radio identifiers and byte layouts. No
 * member keeps state or runs logic beyond returning a literal, so each read yields the same value.
 * Const members are copied into calling assemblies at compile time, so callers must be rebuilt
 * before a changed const takes effect; the property and field forms are read at run time. Stored
 * values, analytics events and screens are matched elsewhere by exact text, so a member can be
 * renamed freely but its string can't change without breaking those matches.
 */
namespace evlaLio.Common
{
	/// <summary>
	/// Keys, event names and limits shared across the app; stored keys must keep their exact
	/// strings or saved values stop being found.
	/// </summary>
	public static partial class Constants
	{
		/// <summary>
		/// DisplayWhatsNewKey is a const while the keys below are get-only properties; both give a
		/// fixed string, but only the const can appear where C# needs a compile-time value, such as
		/// an attribute argument or a switch case label.
		/// </summary>
		public const string DisplayWhatsNewKey = "DisplayWhatsNew";
		public static string HaveReadTierKey { get { return "HaveReadTier"; } }
		public static string ShowPersonalizeTabKey { get { return "ShowPersonalizeTab"; } }
		public static string ShowTinnitusTabKey { get { return "ShowTinnitusTab"; } }
		/// <summary>
		/// ShowNoiseManager lacks the Key suffix but holds a key string like its neighbours; its
		/// text differs from ShowNoiseControlKey's, so the two flags are stored under separate
		/// entries.
		/// </summary>
		public static string ShowNoiseManager { get { return "ShowNoiseManager"; } }

        /// <summary>
        /// The stored strings for demo and lite mode carry a prefix that the member names lack;
        /// entries are found by the string, so keep the text as written.
        /// </summary>
        public static string DemoModeKey { get { return "TruLinkDemoMode"; } }
        public static string LiteModeKey { get { return "TruLinkLiteMode"; } }
        public static string RetainDemoModeKey { get { return "RetainDemoMode"; } }
        public static string ShowNoiseControlKey { get { return "ShowNoiseControl"; } }
        /// <summary>
        /// The event name strings share one reverse-domain prefix so they stay apart from keys of
        /// other apps.
        /// </summary>
        private static readonly string _shutdownSoundpointEvent = "com.zenrovio.xF.ShutdownSoundpoint";
		/// <summary>
		/// Each event property returns a private static readonly field, which is set once during
		/// type initialisation and can't be reassigned afterwards, so every caller gets the same
		/// string.
		/// </summary>
		public static string ShutdownSoundpointEvent { get { return _shutdownSoundpointEvent; } }
        private static readonly string _shutdownLudicrousSpeedEvent = "com.zenrovio.xF.ShutdownLudicrousSpeed";
        public static string ShutdownLudicrousSpeedEvent { get { return _shutdownLudicrousSpeedEvent; } }
		private static readonly string _regionLeftEvent = "com.zenrovio.xF.RegionLeft";
		public static string RegionLeftEvent { get { return _regionLeftEvent; } }
        private static readonly string _serializedCustomMemoryCorruptedEvent = "com.zenrovio.xF.CustomMemoryCorrupted";
        public static string SerializedCustomMemoryCorruptedEvent { get { return _serializedCustomMemoryCorruptedEvent; } }
        private static readonly string _differentNumberOfMemoriesPerSideEvent = "com.zenrovio.xF.DifferentNumberOfMemoriesPerSide";
        public static string DifferentNumberOfMemoriesPerSideEvent { get { return _differentNumberOfMemoriesPerSideEvent; } }
        private static readonly string _startUpLudicrousSpeedEvent = "com.zenrovio.xF.StartUpLudicrousSpeed";
        public static string StartUpLudicrousSpeedEvent { get { return _startUpLudicrousSpeedEvent; } }
        /// <summary>
        /// The constant's value says "DidEnter" while the field says "Will"; the public name and
        /// the string agree, so callers should use AppDidEnterForegroundEvent.
        /// </summary>
        private static readonly string _appWillEnterForeground = "com.zenrovio.xF.AppDidEnterForeground";
        public static string AppDidEnterForegroundEvent { get { return _appWillEnterForeground; } }

        /// <summary>
        /// Slot numbers for memories on the aid; index 4 is treated as the custom memory and 5 as
        /// the autostream memory.
        /// </summary>
        public static int CustomMemoryIndex { get { return 4; } }
        public static int AutostreamMemoryIndex { get { return 5; } }
        public static int NormalMemoryIndex { get { return 0; } }

		/// <summary>
		/// The string "CustomMemory" is not the same as the memory-type name Custom ("Custom")
		/// further down, so the two can't stand in for each other in a lookup.
		/// </summary>
		public static string DefaultCustomMemoryKey => "CustomMemory";

        /// <summary>
        /// The type is an archive format, so any attachment sent under this label has to be a zip
        /// file for a receiving app to open it correctly.
        /// </summary>
        public static string LogFileMIMEType { get { return "application/zip"; } }

        /// <summary>
        /// Volume values run from MinVolume 0 to MaxVolume 255, so RestoreVolume 104 sits at
        /// roughly 41 percent of the range.
        /// </summary>
        public static int RestoreVolume { get { return 104; } }

		/// <summary>
		/// MaxVolume is an int, so dividing by it gives integer division unless one side is a
		/// double: 104 / 255 is 0, while 104 / 255.0 is about 0.41. MaxVolumeControlValue in the
		/// radio half holds the same 255 as a double.
		/// </summary>
		public static int MaxVolume { get { return 255; } }
		public static int MinVolume { get { return 0; } }
        /// <summary>
        /// TeslaFirmware 8 and TeslaPlatform 4 in the radio half are different numbers with similar
        /// names; a check against one can't use the other.
        /// </summary>
        public static int TeslaFirmware { get { return 8; } }
        /// <summary>
        /// The memory that takes direct register writes on Tesla aids (index of the memory types,
        /// not of the memory slots above).
        /// </summary>
        public static Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID RegisterMemoryIndex { get { return Zenrovio.Dormerex.Engineering.Firmware.Memory.MemoryTypeID.REGISTER_MEMORY; } }

        /// <summary>
        /// This key is lower snake case, unlike the Pascal-case keys around it, and must be matched
        /// exactly.
        /// </summary>
        public static string AutoMuteKey { get { return "auto_mute"; } }

        /// <summary>
        /// These two status texts read as swapped against their names; use them by the text they
        /// hold, not by what the name suggests.
        /// </summary>
        public const string HAConnectionStatus = "Not Connected. Searching...";
        public const string HADisconnectionStatus = "Connected";

        //Persistance HAPARAMETERS
        public const string LeftFirmwareVersionKey = "LeftFirmwareVersion";
        /// <summary>
        /// Each per-side setting has its own Left and Right key, so code that picks a key by side
        /// must take it from the matching pair; saving one side leaves the other side's entry
        /// untouched.
        /// </summary>
        public const string LeftFirmwareConfigKey = "LeftFirmwareConfig";
        public const string RightFirmwareVersionKey = "RightFirmwareVersion";
        public const string RightFirmwareConfigKey = "RightFirmwareConfig";
        public const string LeftMfgInfoKey = "LeftMfgInfo";
        public const string RightMfgInfoKey = "RightMfgInfo";
        public const string LeftPowerOnGainKey = "LeftPowerOnGain";
        public const string RightPowerOnGainKey = "RightPowerOnGain";
        public const string LeftHearingAidStyleKey = "LeftHearingAidStyle";
        public const string RightHearingAidStyleKey = "RightHearingAidStyle";
        /// <summary>
        /// Volume and tinnitus volume are kept under four separate keys, one for each quantity on
        /// each side.
        /// </summary>
        public const string LastLeftSharedVolumeKey = "LastLeftSharedVolume";
        public const string LastRightSharedVolumeKey = "LastRightSharedVolume";
        public const string LastLeftSharedTinnitusVolumeKey = "LastLeftSharedTinnitusVolume";
        public const string LastRightSharedTinnitusVolumeKey = "LastRightSharedTinnitusVolume";
        public const string LeftTinnitusDefaultLevelKey = "LeftTinnitusDefaultLevel";
        public const string RightTinnitusDefaultLevelKey = "RightTinnitusDefaultLevel";
        public const string LeftSerialNumber = "LeftSerialNumber";
        public const string RightSerialNumber = "RightSerialNumber";
        /// <summary>
        /// The stored string is "MapState", not the member name, so a search of saved settings has
        /// to use that text.
        /// </summary>
        public const string CurrentMapState = "MapState";
        /// <summary>
        /// Feedback keys carry the app prefix, so they differ from the plain keys above even where
        /// the words match.
        /// </summary>
        public const string FeedbackDateKey = "com.zenrovio.xF.FeedbackDateKey";
		/// <summary>
		/// This string writes "FeedBack" with a capital B, unlike the other feedback keys; lookups
		/// are exact, so keep the casing as it stands.
		/// </summary>
		public const string PromptedFeedbackInstall = "com.zenrovio.xF.PromptedFeedBackInstall";
        public const string FeedbackRespondedKey = "com.zenrovio.xF.FeedbackRespondedKey";
        public const string NoiseManagementPageKey = "com.zenrovio.xF.NoiseManagementPageKey";
        public const string PersonalizeExpandedCardKey = "com.zenrovio.xF.PersonalizeExpandedCardKey";

        /// <summary>
        /// Upper bound on memories tied to a location.
        /// </summary>
        public static int MaxNumberOfLocationMemories { get { return 20; } }

        /// <summary>
        /// The stored string omits the Show prefix that the member name has.
        /// </summary>
        public static string ShowMemoryChangeNotificationsKey { get { return "MemoryChangeNotifications"; } }
        /// <summary>
        /// ShowBeaconOptions and ShowBeaconOptionsKey hold different strings, "IncludeBeacons" and
        /// "IncludeBeaconsKey", so they address two distinct entries; using one in place of the
        /// other reads a different value.
        /// </summary>
        public static string ShowBeaconOptions { get { return "IncludeBeacons"; } }
        public static string ShowBeaconOptionsKey { get { return "IncludeBeaconsKey"; } }
        /// <summary>
        /// 20000 milliseconds, that is 20 seconds.
        /// </summary>
        public static int TimeMilliseconds { get { return 20000; } }
		public static string MockLeftAid { get { return "MockLeftAid"; } }
        public static string MockRightAid { get { return "MockRightAid"; } }

        /// <summary>
        /// Held in a private readonly field the same way as the event names, so the string is fixed
        /// once the type is initialised.
        /// </summary>
        private static readonly string _autostreamKey = "AutostreamMemoryEnabled";
        public static string AutostreamKey { get { return _autostreamKey; } }
        /// <summary>
        /// Memory names longer than 21 characters exceed this limit.
        /// </summary>
        public static int MaxMemoryNameLength { get { return 21; } }

        /// <summary>
        /// "TruLink" is 7 characters, well within the 21-character MaxMemoryNameLength.
        /// </summary>
        public static string MockCustomMemoryName { get { return "TruLink"; } }

        /// <summary>
        /// These message names use underscores, unlike the Pascal-case keys. They are compared as
        /// exact text, so keep their spelling as it stands.
        /// </summary>
        public static string AppleWatch { get { return "AppleWatch"; } }
        public static string AppleWatchAppRequstedData { get { return "Apple_Watch_App_GetData"; } }
        public static string AppleWatchAppSetVolume { get { return "Apple_Watch_App_SetVolume"; } }
        public static string AppleWatchAppSetMemory { get { return "Apple_Watch_App_SetMemory"; } }
        public static string AppleWatchUnmute { get { return "Apple_Watch_Unmute"; } }
        /// <summary>
        /// The stored string "UseCouchbase" is shorter than the member name; the next two keys
        /// store the same text as their member names.
        /// </summary>
        public static string UseCouchbaseOptions { get { return "UseCouchbase"; } }
        public static string HasOldXmlFootprint { get { return "HasOldXmlFootprint"; } }
        public static string AppVersionKey { get { return "AppVersionKey"; } }

        /// <summary>
        /// Parameter names and values attached to Flurry events; dashboards group by these exact
        /// strings.
        /// </summary>
        public const string FlurryVolume = "Volume";
        public const string FlurryChange = "Change";
        public const string FlurrySpeedLeft = "LeftSpeed";
        public const string FlurrySpeedRight = "RightSpeed";
        public const string FlurrySpeedBoth = "BothSpeed";
        public const string FlurryMute = "Mute";
        public const string FlurryUnmute = "Unmute";
        public const string FlurrySides = "Sides";
        public const string FlurryBinauralSides = "Binaural";
        /// <summary>
        /// FlurryTrue and FlurryFalse are text, not bool, so a flag goes into an event parameter as
        /// one of these two strings.
        /// </summary>
        public const string FlurryTrue = "True";
        public const string FlurryFalse = "False";
        /// <summary>
        /// Both values contain a space and are sent exactly as written.
        /// </summary>
        public const string FlurryVolUp = "Vol up";
        public const string FlurryVolDown = "Vol down";

        //Flurry event names
        public const string TinnitusFlurryEvent = "TinnitusEvent";
        /// <summary>
        /// The event names here take different forms. HaMuteEvent sends "HAMuteEvent", while the
        /// three volume events contain a space after "HA".
        /// </summary>
        public const string HaMuteEvent = "HAMuteEvent";
        public const string HaLeftVolumeEvent = "HA LeftVolumeEvent";
        public const string HaRightVolumeEvent = "HA RightVolumeEvent";
        public const string HaBothVolumeEvent = "HA BothVolumeEvent";
        public const string CoachmarksRemoteScreenEvent = "CoachmarksRemoteScreenEvent";
        public const string CoachmarksSoundSpaceEvent = "CoachmarksSoundSpaceEvent";
        public const string MemoryNameToSoundSpaceCoordinatedEvent = "MemoryNameToSoundSpaceCoordinatedEvent";
        public const string EnableNoiseControlButtonEvent = "EnableNoiseControlButtonEvent";

        //feedback events
        public const string FeedbackEvent = "FeedbackEvent";
        public const string FeedbackSettingsEvent = "FeedbackSettingsEvent";
        public const string FeedbackYesEvent = "FeedbackYesEvent";
        public const string FeedbackNoEvent = "FeedbackNoEvent";
        public const string FeedbackSettingsYesEvent = "FeedbackSettingsYesEvent";
        public const string FeedbackSettingsNoEvent = "FeedbackSettingsNoEvent";
        public const string FeedbackSurveyEvent = "FeedbackSurveyEvent";
        /// <summary>
        /// This holds the same string as FeedbackSurveyEvent, so analytics cannot tell the two
        /// apart.
        /// </summary>
        public const string FeedbackSettingsSurveyEvent = "FeedbackSurveyEvent";

        public const string SelectedMemoryName = "SelectedMemoryName";
        public const string AssignGeotagEvent = "AssignGeotagEvent";
        public const string AssignBeaconEvent = "AssignBeaconEvent";
        public const string CenterToUserLocationEvent = "CenterToUserLocationEvent";
        public const string PinGeotagEvent = "PinGeotagEvent";
        public const string RoadMapGeotagEvent = "RoadMapGeotagEvent";
        public const string AddRemoveGeotagEvent = "AddRemoveGeotagEvent";
        /// <summary>
        /// The three names after this one split the same event by phone, audio and car. Each one is
        /// reported as its own event name.
        /// </summary>
        public const string ModifyAutomaticMemoriesWithCustomMemory = "ModifyAutomaticMemoriesWithCustomMemory";
        public const string ModifyAutomaticMemoriesPhoneWithCustomMemory = "ModifyAutomaticMemoriesPhoneWithCustomMemory";
        public const string ModifyAutomaticMemoriesAudioWithCustomMemory = "ModifyAutomaticMemoriesAudioWithCustomMemory";
        public const string ModifyAutomaticMemoriesCarWithCustomMemory = "ModifyAutomaticMemoriesCarWithCustomMemory";
        public const string MemorySummaryEvent = "MemorySummaryEvent";
        public const string MemorySummaryMapEvent = "MemorySummaryMapEvent";
        public const string CustomMemoryDeleted = "CustomMemoryDeleted";

        public const string TapForHelpConnectingEvent = "TapForHelpConnectingEvent";

        //HA disconnection events
        public const string HALeftDisconnected = "HA Left disconnected";
        public const string HARightDisconnected = "HA Right disconnected";
        public const string TinnitusSpeedEvent = "TinnitusSpeedEvent";
        public const string RLSwitchTinnitusEvent = "RLSwitchTinnitusEvent";
        public const string ChangeSpeedTinnitusEvent = "ChangeSpeedTinnitusEvent";
        public const string CustomMemoryFromProfessionalMemory = "CustomMemoryFromProfessionalMemory";
        public const string DemoModeEvent = "DemoModeEvent";
        public const string ManualsEvents = "ManualsEvents";

        //Autostream mode event
        public const string AutostreamSwitchToggled = "AutostreamSwitchToggled";
        public const string ShowNoiseControlToggledEvent = "ShowNoiseControlToggledEvent";
        public const string StreamBoostNotUsedForAutostream = "StreamBoostNotUsedForAutostream";
        /// <summary>
        /// The bare word "Autostream" differs from AutostreamKey's "AutostreamMemoryEnabled", so
        /// one can't be used for the other.
        /// </summary>
        public const string Autostream = "Autostream";

        public const string ANCSEvent = "ANCSEvent";

        //Noise Manager events
        public const string NoiseManagerWindToggleEvent = "NoiseManagerWindToggleEvent";
        public const string NoiseManagerWindSettingEvent = "NoiseManagerWindSettingEvent";
        public const string NoiseManagerWindHelpEvent = "NoiseManagerWindHelpEvent";

        public const string NoiseManagerNoiseToggleEvent = "NoiseManagerNoiseToggleEvent";
        public const string NoiseManagerNoiseSettingEvent = "NoiseManagerNoiseSettingEvent";
        public const string NoiseManagerNoiseHelpEvent = "NoiseManagerNoiseHelpEvent";

        public const string NoiseManagerCrowdToggleEvent = "NoiseManagerCrowdToggleEvent";
        public const string NoiseManagerCrowdSettingEvent = "NoiseManagerCrowdSettingEvent";
        public const string NoiseManagerCrowdHelpEvent = "NoiseManagerCrowdHelpEvent";

        public const string NoiseManagerMicDirectionHelpEvent = "NoiseManagerMicDirectionHelpEvent";
        public const string NoiseManagerMicDirectionalityEvent = "NoiseManagerMicDirectionalityEvent";

        public const string ForcedTouchMuteEvent = "ForcedTouchMuteEvent";
        public const string ForcedTouchDefaultSettingsEvent = "ForcedTouchDefaultSettingsEvent";

        //Widget events
        public const string WidgetNotificationEvent = "WidgetNotificationEvent";
        public const string WidgetIncreaseVolumeEvent = "WidgetIncreaseVolumeEvent";
        public const string WidgetDecreaseVolumeEvent = "WidgetDecreaseVolumeEvent";
        public const string WidgetMuteEvent = "WidgetMuteEvent";
        public const string WidgetLaunchEvent = "WidgetLaunchEvent";

        public const string SelectedDefaultMemory = "SelectedDefaultMemory";

        public const string VoiceOverEnabledEvent = "VoiceOverEnabledEvent";

        // memory types
        public const string Professional = "Professional";
        public const string Custom = "Custom";
        public const string Omni = "Omni";
        public const string Adaptive = "Adaptive";
        public const string Dynamic = "Dynamic";
        public const string Directional = "Directional";

        /// <summary>
        /// Screen names passed to Logger.AnalyticsScreenEvent.
        /// </summary>
        public const string RemoteControlScreen = "RemoteControlScreen";
        public const string RemoteMemoryListScreen = "RemoteMemoryListScreen";
        public const string SoundpointInstructionScreen = "SoundpointInstructionScreen";
        public const string CreateMemoryScreen = "CreateMemoryScreen";
        public const string PersonalizeScreen = "PersonalizeScreen";
        public const string SoundPointScreen = "SoundPointScreen";
        public const string TinnitusScreen = "TinnitusScreen";
        public const string SettingsScreen = "SettingsScreen";
        public const string UserManualScreen = "UserManualScreen";
        public const string TroubleshootScreen = "TroubleshootScreen";
        public const string AboutScreen = "AboutScreen";
        public const string RemoteMicScreen = "RemoteMicScreen";
        /// <summary>
        /// These screen names use underscores, unlike most screens, and are reported exactly as
        /// written.
        /// </summary>
        public const string FMHA_RSSI_Screen = "FMHA_RSSI_Screen";
        public const string FMHA_Map_Screen = "FMHA_Map_Screen";
        public const string ANCS_Screen = "ANCS_Screen";
        public const string WhatsNew_Screen = "WhatsNew_Screen";
        public const string MemoryHubScreen = "MemoryHubScreen";
        public const string AutomaticMemoriesScreen = "AutomaticMemoriesScreen";
        public const string MemoryLocationScreen = "MemoryLocationScreen";
        public const string BeaconScreen = "BeaconScreen";
        public const string MemorySummaryScreen = "MemorySummaryScreen";
        public const string MemorySummaryMapScreen = "MemorySummaryMapScreen";
        public const string DefaultMemoryScreen = "DefaultMemoryScreen";

        /// <summary>
        /// The value is lower case, unlike the event names above, so it must be compared in that
        /// form.
        /// </summary>
        public const string Toggled = "toggled";

        // SSI Interrupted Error Crash Analytics
        public static string SSIInterruptedViaDisconnectAtStartup = "SSIInterruptedViaDisconnectAtStartup";
        public static string SSICrashAnalyticsEvent = "SSICrash";
        public static string UnknownFirmwareAnalyticsEvent = "UnknownFirmwareVersion";
        public static string TryingToAddDuplicateMemoryCrashAnalyticsEvent = "DuplicateMemoryCrash";

        /// <summary>
        /// These two keys use a lower-case "xf" in their prefix, while the keys above use "xF".
        /// Because matching is exact, the two prefixes are different.
        /// </summary>
        public static string HearingAidManufacturerKey = "com.zenrovio.xf.haman";
        public static string PhoneRingOnKey = "com.zenrovio.xf.phonering";

        /// <summary>
        /// HostName is BaseHostName plus the help path; the three paths after PlatformFolderName
        /// are joined onto it to build help pages.
        /// </summary>
        public static string HostName = "apps.vendor.example/apphelp";
        public static string BaseHostName = "apps.vendor.example";
        public static string PlatformFolderName = "android-docs";
        public static string ManualPath = "user-manual";
        public static string TroubleshootingPath = "troubleshooting";
        public static string AboutPath = "about";
        /// <summary>
        /// "Offline" is capitalised, unlike the other path segments, and is joined as written.
        /// </summary>
        public static string OfflinePath = "Offline";

        /// <summary>
        /// BleKeystoreError names the event, and the next two name its parameters: the side goes
        /// under "Side" and the pairing count under "PairingCount".
        /// </summary>
        public const string BleKeystoreError = "BleKeystoreError";
        public const string BleKeystoreErrorSide = "Side";
        public const string BleKeystoreErrorPairCount = "PairingCount";

		/// <summary>
		/// Lower number means higher priority: autostream 1 wins over car 2, which wins over
		/// geofence 3.
		/// </summary>
		public static readonly int AutoStreamPriority = 1;
		/// <summary>
		/// Nothing here orders two sources that share a priority number, so a new level needs its
		/// own value on this ascending scale.
		/// </summary>
		public static readonly int CarMemoryPriority = 2;
		public static readonly int GeofencePriority = 3;
	}
}
