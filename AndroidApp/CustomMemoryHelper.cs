/*
 * Static helpers that decide whether memory features can be used with the hearing aids held by
 * ConnectionState, and show one-button prompts explaining any refusal. ValidateContinue and
 * SoundSpaceIsAllowedForMemory show their prompt themselves before returning false, so callers
 * only need to stop. PromptUserToNameTheNewCustomMemory opens a naming dialog. Its Continue
 * handler checks for a free slot and a valid name, then creates the custom memory under a progress
 * dialog and calls onSuccess. A static list of custom indices tracks which newly created memories
 * have not yet finished a soundspace session.
 */
using System;
using Android.App;
using Android.Content;
using evlaLio.Common;
using evlaLio.Logic;
using evlaLio.Data;
using Android.Views;
using Android.Widget;
using System.Collections.Generic;
using AndroidApp.Activities;

namespace AndroidApp
{
	public static class CustomMemoryHelper
	{
		/// <summary>
		/// Tests whether soundpointing is possible with the current aids and memory.
		/// If not, the user is shown a prompt explaining why.
		/// </summary>
		/// <returns>True if it's okay to continue</returns>
		public static bool ValidateContinue(Activity activity)
		{
			if (!ConnectionState.Instance.AidDispenser.CanSoundpoint())
			{
				var message = StringProvider.GetString("cannot_soundpoint_message");
				// The fresh-memory message replaces the generic one only when an active
				// professional memory exists and the oracle rejects the left aid, or the right aid
				// when there is no left aid.
				if (ConnectionState.Instance.AidDispenser.GetMemoryProvider() != null && 
					ConnectionState.Instance.AidDispenser.GetMemoryProvider().ActiveProfessionalMemory != null)
				{
					if (!TheOracleOfSoundpointFeasability.AmIWorthyOfSoundpoint(ConnectionState.Instance.AidDispenser.LeftAid ?? ConnectionState.Instance.AidDispenser.RightAid))
					{
						message = StringProvider.GetString("cannot_soundpoint_fresh_memory_5");
					}
				}
				AndroidUtils.ShowPromptWithOneOption(
					activity,
					StringProvider.GetString("cannot_soundpoint_title"),
					message,
					StringProvider.GetString("Ok"));
				return false;
			}
			return true;
		}

		/// <summary>
		/// Tests to see if soundspaceing is appropriate for the current
		/// hearing aid and memory
		/// </summary>
		/// <returns>True if the SoundSpace feature is available and the active memory allows it.</returns>
		public static bool SoundSpaceIsAllowedForMemory(Activity activity)
		{
			var aids = ConnectionState.Instance.AidDispenser;
			if (aids == null)
			{
				return false;
			}
			if (!aids.IsSoundspaceFeatureAvailable())
			{
				AndroidUtils.ShowPromptWithOneOption(
					activity,
					Application.Context.Resources.GetString(Resource.String.soundspace_not_supported_title),
					Application.Context.Resources.GetString(Resource.String.soundspace_not_supported),
					StringProvider.GetString("Ok"));
				return false;
			}
			// The checks run in order, so an aid without the feature gets the unsupported message
			// even when the memory is a music memory.
			if (aids.IsMusicMemoryAndSoundSpaceNotAllowed())
			{
				// music memory cannot be Soundspace.
				
				AndroidUtils.ShowPromptWithOneOption(
					activity, 
					StringProvider.GetString("musicmemory_soundpoint_not_supported_title"),
					StringProvider.GetString("musicmemory_soundpoint_not_supported"),
					StringProvider.GetString("Ok"));
				return false;
			}
			
			return true;
		}

		public static void PromptUserToNameTheNewCustomMemory(
			Activity activity,
			IGeoMemory oldMemory,
			string promptToUse,
			Action onSuccess)
		{
			// This is an unusual edit text dialog, this is filled with a 'Please name your memory' message,
			// so users know what's going on
			var baseView = activity.LayoutInflater.Inflate(Resource.Layout.CustomMemoryEdit, null);
			AlertDialog.Builder builder = new AlertDialog.Builder(activity);
			builder.SetView(baseView);
			var input = (EditText)baseView.FindViewById(Resource.Id.EditText);
			var userInstructions = (TextView)baseView.FindViewById(Resource.Id.TextView_Name);
			var naggingString = StringProvider.GetString(promptToUse);
			// promptToUse is a string key; any {0} in its text becomes the old memory's name.
			userInstructions.Text = string.Format(naggingString, oldMemory.Name);
			builder.SetCancelable(false);
			// AlertDialog buttons dismiss the dialog, so a rejected name still closes it and only
			// the follow-up prompt remains.
			builder.SetPositiveButton(StringProvider.GetString("Continue"), async (sender, e) =>
				{
					var aids = ConnectionState.Instance.AidDispenser;
					var proposedMemoryName = input.Text.Trim();
					if (aids.LocationsFull)
					{
						// unlikely to ever happen, but if all memory locations are in use
						// the user is told that no further memory can be saved.
						KeepSelectedMemoryAtPreviousAndAlertUser(activity);
						return;
					}
					if (!IsLegalMemoryName(aids, proposedMemoryName))
					{
						ShowIllegalNamePrompt(activity);
						return;
					}

					Logger.Debug("about to create a custom memory on the fly for a beacon");
					Logger.AnalyticsEvent(UIConstants.UserCreatedACustomMemoryForBeacon);
					ProgressDialog dialog = null;
					try
					{
						dialog = StartShowingActivityIndicator(activity);
						// onSuccess runs only if creation returns without throwing. Any exception
						// is logged and swallowed, so the caller gets no failure signal.
						aids.CreateNewCustomMemoryFromAnotherMemory(oldMemory.MemoryIndex, proposedMemoryName);
						onSuccess();
					}
					catch(Exception e2)
					{
						Logger.Error("caught Exception in MemoryListFragrment.PromptUserToNameTheNewCustomMemory" + e2.Message);
					}
					finally
					{
						// This runs after both success and failure, so the spinner is closed on
						// either path.
						StopShowingActivityIndicator(activity, dialog);
					}
				});

			builder.SetNegativeButton(StringProvider.GetString("Cancel"), (sender, e) =>
				{
					var dialog = sender as Dialog;
					dialog.Cancel();
				});

			var alert = builder.Create();
			input.RequestFocus();
			alert.Window.SetSoftInputMode(SoftInput.StateVisible);
			alert.Show();
		}


		private static void KeepSelectedMemoryAtPreviousAndAlertUser(Activity activity)
		{
			AndroidUtils.ShowPromptWithOneOption(
				activity,
				StringProvider.GetString("max_memories_title"),
				string.Format(StringProvider.GetString("max_memories_message_2"), ConnectionState.Instance.AppInformation.AppName()),
				StringProvider.GetString("Ok"));
		}

		private static void ShowIllegalNamePrompt(Activity activity)
		{
			AndroidUtils.ShowPromptWithOneOption(
				activity,
				StringProvider.GetString("not_valid_memory_name_title"),
				StringProvider.GetString("not_valid_memory_name_message"),
				StringProvider.GetString("Ok"));
		}

		private static bool IsLegalMemoryName(IFittingDispenser aids, string proposedMemoryName)
		{
			// This is true when any existing memory matches the name case-insensitively after
			// trimming, for example 'Home ' against 'home'. With no memory provider the flag is
			// also true, so every name is rejected.
			var onlyIfNotCurrentlyUsed = aids.GetMemoryProvider() != null ?
				aids.GetMemoryProvider().GetAllMemories().Exists(
					mem => mem.Name.ToLower().Trim() == proposedMemoryName.ToLower().Trim()) : true;
			// The non-short-circuit | evaluates all four tests. A name is legal only if it is not
			// blank, contains no '/', and is not already used.
			return !(
				string.IsNullOrWhiteSpace(proposedMemoryName) |
				string.IsNullOrEmpty(proposedMemoryName) |
				proposedMemoryName.Contains("/") |
				onlyIfNotCurrentlyUsed);
		}


		private static ProgressDialog StartShowingActivityIndicator(Activity activity)
		{
			ProgressDialog dialog = new ProgressDialog(activity);
			// Show is posted to the UI thread, but the dialog object is returned immediately so
			// the caller can later hand it to StopShowingActivityIndicator.
			activity.RunOnUiThread(() =>
			{
				dialog.SetCancelable(false);
				dialog.Show();
			});
			return dialog;
		}

		private static void StopShowingActivityIndicator(Activity activity, ProgressDialog dialog)
		{
			activity.RunOnUiThread(() =>
			{
				if (dialog != null)
				{
					dialog.Dismiss();
				}
				dialog.Dispose();
			});
		}

		public static bool AidsAreReady()
		{
			return
				ConnectionState.Instance.AidDispenser.AllAidsConnected &&
				ConnectionState.Instance.AidDispenser.CustomMemoriesReadyToWrite;
		}

		/// <summary>
		/// This is true only when the active professional memory sits at the custom memory index
		/// while the custom memory list is empty.
		/// </summary>
		public static bool ActiveMemoryIsCurrentlyTruLink()
		{
			var memoryProv = ConnectionState.Instance.AidDispenser.GetMemoryProvider();
			if (memoryProv == null || memoryProv.ActiveProfessionalMemory == null)
			{
				return false;
			}
			if (memoryProv.ActiveProfessionalMemory.MemoryIndex == Constants.CustomMemoryIndex && 
				memoryProv.CustomMemories.Count == 0)
			{
				return true;
			}
			return false;
		}

			
		/// <summary>
		/// Static, so it lives for the whole process and is shared by every caller.
		/// NewCustomMemoryCreated allows duplicate indices, and each finished session removes just
		/// one occurrence.
		/// </summary>
		private static List<int> newCustoms = new List<int>();
		public static bool FirstTimeSoundspacingFromMemory(int customIndex)
		{
			if (newCustoms.Contains(customIndex))
			{
				return true;
			}
			return false;
		}
		public static void NewCustomMemoryCreated(int customIndex)
		{
			newCustoms.Add(customIndex);
		}

		public static void SoundspaceSessionFinishedWithCustom(int customIndex)
		{
			if (newCustoms.Contains(customIndex))
			{
				newCustoms.Remove(customIndex);
			}
		}
	}
}
