/*
 * Shared string constants grouped into sections. The entries whose values begin with a slash are
 * paths, and each path is followed by the key names and value strings that belong with it: volume,
 * memory lists, connection state, service state and exceptions. The last sections hold event and
 * parameter names prefixed FLURRY_, used for analytics events.
 */
using System;

namespace evlaLio.Common.Android
{
	public static class WearableConstants
	{
		/// <summary>
		/// The strings below VOL are values for direction and mute, and the _VAL names are keys for
		/// left, right and average levels.
		/// </summary>
		public static string VOL_PATH = "/Vol_Path";
		public static string VOL = "vol";
		public static string VOL_UP = "up";
		public static string VOL_LEFT_UP = "leftUp";
		public static string VOL_RIGHT_UP = "rightUp";
		public static string VOL_DOWN = "down";
		public static string VOL_LEFT_DOWN = "leftDown";
		public static string VOL_RIGHT_DOWN = "rightDown";
		public static string VOL_MUTE = "mute";
		public static string VOL_LEFT_VAL = "volValueLeft";
		public static string VOL_RIGHT_VAL = "volValueRight";
		public static string VOL_AVG_VAL = "volValueAvg";
		/// <summary>
		/// VOL_SIDE is a key whose values are LEFT or RIGHT.
		/// </summary>
		public static string VOL_SIDE = "volSide";
		public static string LEFT = "left";
		public static string RIGHT = "right";

		public static string MEM_PATH = "/Mem_Path";
      /// <summary>
      /// Names and indexes of each memory kind are held under separate keys, so a reader pairs the
      /// two lists by position.
      /// </summary>
      public static string MEM_PROFESSIONAL_NAME_LIST = "professionalMemoryNames";
      public static string MEM_PROFESSIONAL_INDEX_LIST = "professionalMemoryIndexes";
      public static string MEM_CUSTOM_NAME_LIST = "customMemoryNames";
      public static string MEM_CUSTOM_INDEX_LIST = "customMemoryIndexes";
      public static string MEM_CURRENT_MEMORY = "currentMemory";
      public static string MEM_HOME_SETTINGS = "homeSettings";

		/// <summary>
		/// Connection state is reported per side, with one key for each aid.
		/// </summary>
		public static string CONNECTION_PATH = "/Connection_Path";
		public static string CONNECTION_STATE = "ConnectionState";
		public static string LEFT_AID_CONNECTED = "LeftConnected";
		public static string RIGHT_AID_CONNECTED = "RightConnected";

		public static string SERVICE_PATH = "/Service_Path";
		/// <summary>
		/// SERVICE_STATE is a key and SERVICE_STATE_RUNNING one of its values; the two _MSG strings
		/// are message names for starting and stopping.
		/// </summary>
		public static string SERVICE_STATE = "service_state";
		public static string SERVICE_STATE_RUNNING = "service_state_running";
		public static string SERVICE_START_MSG = "startServiceMsg";
		public static string SERVICE_STOP_MSG = "stopServiceMsg";

		public static string EXCEPTION_PATH = "/Exception";
		public static string EXCEPTION_MESSAGE = "exceptionMessage";
		/// <summary>
		/// The exception event name and its parameter name are used together when an exception is
		/// reported.
		/// </summary>
		public static string FLURRY_EXCEPTION_EVENT = "WearException";
		public static string FLURRY_EXCEPTION_MESSAGE = "ExceptionMessage";

		public static string FLURRY_WEAR_EVENT = "AndroidWear";
		public static string FLURRY_WEAR_VOL = "Vol";
		public static string FLURRY_WEAR_INCREASE = "Increase";
		public static string FLURRY_WEAR_DECREASE = "Decrease";
		public static string FLURRY_WEAR_MUTE = "Mute";
	}
}
