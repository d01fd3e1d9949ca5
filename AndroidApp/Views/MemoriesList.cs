/*
 * Shows two lists of geo memories, one for the hearing aid and one for trulink, each rebuilt as
 * MemoryListItem rows whenever new data is set. The public setters copy the given memories into
 * the backing lists, hide that list's progress bar and recreate its rows. Edit and click taps on a
 * row are re-raised as MemoryEdit and MemorySelected, carrying the memory and its MemoryIndex.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.Widget;
using Android.Util;
using evlaLio.Data;
using Android.Content;
using evlaLio.Logic;
using Android.Views;
using evlaLio.Common;
using System.Linq;

namespace AndroidApp.Views
{
	public class MemoriesList : LinearLayout
	{
		List<IGeoMemory> _hearingAidMemories;
		List<IGeoMemory> _trulinkMemories;

		LinearLayout _hearingAidMemoriesList;
		LinearLayout _truLinkMemoriesList;
		ProgressBar _hearingAidProgress;
		ProgressBar _trulinkProgress;

		public event EventHandler<MemoryClickedEventArgs> MemorySelected;
		public event EventHandler<MemoryClickedEventArgs> MemoryEdit;

		public MemoriesList(Context context) : base(context) { Initialize(); }
		public MemoriesList(Context context, IAttributeSet attrs) : base(context, attrs) { Initialize(); }
		public MemoriesList(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Initialize(); }

		public void SetHearingAidMemoriesList(List<IGeoMemory> memories)
		{
			// The old entries are cleared before AddRange, so the list is replaced rather than
			// appended to.
			_hearingAidMemories.Clear();
			_hearingAidMemories.AddRange(memories);

			SetHearingAidMemories();
		}

		public void SetTrulinkMemoriesList(List<IGeoMemory> memories)
		{
			_trulinkMemories.Clear();
			_trulinkMemories.AddRange(memories);
			// Only this list is sorted by SortOrder; OrderBy is stable, so memories with equal
			// SortOrder keep the order they were given in. The hearing aid list keeps the caller's
			// order.
			_trulinkMemories = _trulinkMemories.OrderBy(m => m.SortOrder).ToList();

			SetTrulinkMemories();
		}

		/// <summary>
		/// Empties both data lists and their views; the progress bars are not shown again.
		/// </summary>
		public void ClearMemoriesList()
		{
			_trulinkMemories.Clear();
			_truLinkMemoriesList.RemoveAllViews();
			_hearingAidMemories.Clear();
			_hearingAidMemoriesList.RemoveAllViews();
		}

		void SetHearingAidMemories()
		{
			// Only the progress bar change is posted to the main thread; the rows below are
			// rebuilt on the calling thread.
			MainThreadProvider.InvokeOnMainThread(() =>
			{
				_hearingAidProgress.Visibility = ViewStates.Gone;
			});

			_hearingAidMemoriesList.RemoveAllViews();
			foreach (var memory in _hearingAidMemories)
			{
                // The ready-to-write flag is read when each row is built, so rows reflect it only
                // as of the last rebuild.
                var listItem = new MemoryListItem(Context, memory, ConnectionState.Instance.AidDispenser.CustomMemoriesReadyToWrite);
				listItem.EditMemoryClicked += (sender, e) => MemoryEdit.Invoke(this, new MemoryClickedEventArgs(memory.MemoryIndex, memory));
				listItem.MemoryClicked += (sender, e) => MemorySelected.Invoke(this, new MemoryClickedEventArgs(memory.MemoryIndex, memory));
				_hearingAidMemoriesList.AddView(listItem);
			}
		}

		void SetTrulinkMemories()
		{
			MainThreadProvider.InvokeOnMainThread(() =>
			{
				_trulinkProgress.Visibility = ViewStates.Gone;
			});

			_truLinkMemoriesList.RemoveAllViews();
			foreach (var memory in _trulinkMemories)
			{
                var listItem = new MemoryListItem(Context, memory, ConnectionState.Instance.AidDispenser.CustomMemoriesReadyToWrite);
				// Trulink rows are clickable only while custom memories are ready to write;
				// hearing aid rows keep their default.
				listItem.Clickable = ConnectionState.Instance.AidDispenser.CustomMemoriesReadyToWrite;
				listItem.EditMemoryClicked += (sender, e) => MemoryEdit.Invoke(this, new MemoryClickedEventArgs(memory.MemoryIndex, memory));
				listItem.MemoryClicked += (sender, e) => MemorySelected.Invoke(this, new MemoryClickedEventArgs(memory.MemoryIndex, memory));
				_truLinkMemoriesList.AddView(listItem);
			}
		}

		void Initialize()
		{
			_hearingAidMemories = new List<IGeoMemory>();
			_trulinkMemories = new List<IGeoMemory>();

			Inflate(Context, Resource.Layout.memory_list, this);

			_hearingAidMemoriesList = FindViewById<LinearLayout>(Resource.Id.hearing_aid_list);
			_truLinkMemoriesList = FindViewById<LinearLayout>(Resource.Id.trulinkList);
			_hearingAidProgress = FindViewById<ProgressBar>(Resource.Id.hearing_aid_progress);
			_trulinkProgress = FindViewById<ProgressBar>(Resource.Id.trulink_progress);

			var nameText = FindViewById<TextView>(Resource.Id.trulink_name);
			// The trulink header puts the trulink_mobile string into the memory_name_template
			// format.
			nameText.Text = string.Format(Resources.GetString(Resource.String.memory_name_template), Resources.GetString(Resource.String.trulink_mobile));
		}
	}
}
