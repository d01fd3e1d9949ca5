/*
 * Turns two broadcast actions into .NET events. A start-pressed broadcast raises
 * SoundspaceStartPressed. A write broadcast is unpacked from its extras into
 * WriteNoiseManagementEventArgs and raises WriteNoiseManagement. Register must be called before
 * broadcasts can arrive, and Unregister removes the receiver from the application context.
 */
using System;

using Android.App;
using Android.Content;

using evlaLio.Audiology;

namespace AndroidApp.Fragments
{
    public class WriteNoiseManagementEventArgs : EventArgs
    {
        public NoiseManagementType Type;
        public int Index;
        public int Level;

        public WriteNoiseManagementEventArgs(NoiseManagementType type, int index, int level)
        {
            Type = type;
            Index = index;
            Level = level;
        }
    }

	class PersonalizeBroadcastReceiver : BroadcastReceiver
	{
		/// <summary>
		/// OnReceive matches these action strings exactly; senders must use the same values for
		/// either event to fire.
		/// </summary>
		public const string KEY_STARTPRESSED = "com.zenrovio.personalize.startpressed";
        public const string KEY_WRITENOISEMANAGEMENT = "com.zenrovio.personalize.writenoisemangement";

        public const string ExtraNoiseManagementType = "com.zenrovio.personalize.extranoisemanagementtype";
        public const string ExtraNoiseManagementIndex = "com.zenrovio.personalize.extranoisemanagementindex";
        public const string ExtraNoiseManagementLevel = "com.zenrovio.personalize.extranoisemanagementlevel";

		public event EventHandler SoundspaceStartPressed;
        public event EventHandler<WriteNoiseManagementEventArgs> WriteNoiseManagement;

		internal void Register()
		{
            // Registers once per action with the application context; the single
            // UnregisterReceiver call in Unregister removes both registrations.
            Application.Context.RegisterReceiver(this, new IntentFilter(KEY_STARTPRESSED));
            Application.Context.RegisterReceiver(this, new IntentFilter(KEY_WRITENOISEMANAGEMENT));
		}

		internal void Unregister()
		{
			Application.Context.UnregisterReceiver(this);
		}

		public override void OnReceive(Context context, Intent intent)
		{   
            string action = intent.Action;
			if (action.Equals(KEY_STARTPRESSED))
			{
				if (SoundspaceStartPressed != null)
				{
					SoundspaceStartPressed(this, EventArgs.Empty);
				}
			}
            else if(action.Equals(KEY_WRITENOISEMANAGEMENT))
            {
                //First pull out what we need from the intent.
                var typeString = intent.GetStringExtra(ExtraNoiseManagementType);
                NoiseManagementType type;
                // If the type extra is missing or does not parse as a NoiseManagementType, the
                // broadcast is dropped and no event is raised.
                if (!Enum.TryParse<NoiseManagementType>(typeString, out type))
                {
                    return;
                }
                // Missing index or level extras arrive as -1, and the event is still raised with
                // those values, so handlers must check for them.
                int index = intent.GetIntExtra(ExtraNoiseManagementIndex, -1);
                int level = intent.GetIntExtra(ExtraNoiseManagementLevel, -1);

                if(WriteNoiseManagement != null)
                {
                    WriteNoiseManagement(this, new WriteNoiseManagementEventArgs(type, index, level));
                }
            }
		}
	}
}
