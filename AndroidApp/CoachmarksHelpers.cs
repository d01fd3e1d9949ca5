/*
 * Decides whether coachmarks should show for the remote-control and sound-space screens by storing
 * the last app version they were shown in. It also builds the text, background and paging style
 * options used to draw them.
 */
using evlaLio.Common;
using Coachmarks.Core.Abstract;
using Coachmarks.Core;

namespace AndroidApp
{
	public static class CoachmarksHelpers
	{
		/// <summary>
		/// Only the major and minor parts of versionName count. With stored values 2 and 2, "2.3.1"
		/// returns true and stores 2 and 3, after which "2.3.7" returns false. A name without a dot
		/// throws on index 1, and any other key always returns false.
		/// </summary>
		public static bool IsFirstTimeIn (string key, string versionName)
		{
			if (key.Equals (UIConstants.FirstTimeConnectedInRemoteControl))
			{
				var versionComponents = versionName.Split('.');

				if (!versionComponents [0].Equals (PersistentApplicationDefaults.GetStringForKey (UIConstants.CoachmarksShownRemoteMajorVersionNumber)) || 
					!versionComponents[1].Equals(PersistentApplicationDefaults.GetStringForKey(UIConstants.CoachmarksShownRemoteMinorVersionNumber)))
				{
					// Storing the version before returning true means the coachmarks appear once
					// per major.minor version.
					PersistentApplicationDefaults.SetStringForKey (versionComponents [0], UIConstants.CoachmarksShownRemoteMajorVersionNumber);
					PersistentApplicationDefaults.SetStringForKey (versionComponents [1], UIConstants.CoachmarksShownRemoteMinorVersionNumber);
					return true;
				}
					return false;
			}
			else if (key.Equals (UIConstants.FirstTimeInSoundpoint))
			{
				var versionComponents = versionName.Split('.');

				if (!versionComponents [0].Equals (PersistentApplicationDefaults.GetStringForKey (UIConstants.CoachmarksShownSoundSpaceMajorVersionNumber)) || 
					!versionComponents[1].Equals(PersistentApplicationDefaults.GetStringForKey(UIConstants.CoachmarksShownSoundSpaceMinorVersionNumber)))
				{
					PersistentApplicationDefaults.SetStringForKey (versionComponents [0], UIConstants.CoachmarksShownSoundSpaceMajorVersionNumber);
					PersistentApplicationDefaults.SetStringForKey (versionComponents [1], UIConstants.CoachmarksShownSoundSpaceMinorVersionNumber);
					return true;
				}
				return false;
			}
			else 
			{
				return false;
			}
		}

		public static TextOptions GetTextOptions()
		{
			return new TextOptions()
			{
				Color = AndroidUtils.GetColor(Resource.Color.partner_coachmark_text),
				FontSize = 16
			};
		}

		public static BackgroundOptions GetBackgroundOptions()
		{
			return new BackgroundOptions()
			{
				Color = AndroidUtils.GetColor(Resource.Color.xf_app_common_lightblue),
				CornerRadius = 24
			};
		}

		public static PagingOptions GetPagingOptions()
		{
			return new PagingOptions()
			{
				PagingColor = AndroidUtils.GetColor(Resource.Color.xf_black)
			};
		}
	}
}
