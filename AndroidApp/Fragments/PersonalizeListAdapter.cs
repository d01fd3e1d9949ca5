/*
 * Feeds a RecyclerView of personalize cards from a mixed object list. SoundspaceData items get a
 * start card, and every other item is treated as NoiseManagementData. Only one card is meant to
 * stay expanded: its position is loaded from and saved to persistent defaults, and binding
 * contracts any expanded holder at another position. Holders report header taps through Clicked,
 * which stores the new position, rebinds everything with an animated transition and then forwards
 * a foreground call to the new card. Foreground, background and data-update calls reach only the
 * holder at the expanded position, and only when that holder is currently laid out.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Support.V7.Widget;
using Android.Views;
using Android.OS;

using evlaLio.Common;

namespace AndroidApp.Fragments
{
    public class PersonalizeListAdapter : RecyclerView.Adapter, IPersonalizeClicked
    {
        const int SoundSpacePosition = 0;
        const int NoiseManagementPosition = 1;

        /// <summary>
        /// Adapter position of the expanded card; defaults to 0 when nothing has been saved.
        /// </summary>
        int _expandedView;

        List<object> dataList;
		RecyclerView _recyclerView;
        bool _isOnScreen;

		public PersonalizeListAdapter(List<object> list, RecyclerView recyclerView, bool isOnScreen)
        {
            dataList = list;
            _isOnScreen = isOnScreen;
			_recyclerView = recyclerView;
            _expandedView = PersistentApplicationDefaults.GetIntForKey("com.zenrovio.xF.PersonalizeExpandedCardKey", 0);
        }

		public void HandlePersonalizeForegrounded()
		{
            if(_recyclerView.FindViewHolderForAdapterPosition(_expandedView) != null)
            {
                (_recyclerView.FindViewHolderForAdapterPosition(_expandedView) as IPersonalizeView).HandleForegrounded();
            }
		}

		public void HandlePersonalizeBackgrounded()
		{
			if (_recyclerView.FindViewHolderForAdapterPosition(_expandedView) != null)
			{
				(_recyclerView.FindViewHolderForAdapterPosition(_expandedView) as IPersonalizeView).HandleBackgrounded();
			}
		}

        public void HandlePersonalizeDataUpdated()
        {
			if (_recyclerView.FindViewHolderForAdapterPosition(_expandedView) != null)
			{
				(_recyclerView.FindViewHolderForAdapterPosition(_expandedView) as IPersonalizeView).HandleDataUpdated();
			}
        }

		/// <summary>
		/// The returned values double as view-type ids for OnCreateViewHolder; any item that is not
		/// SoundspaceData maps to the noise management type.
		/// </summary>
		public override int GetItemViewType(int position)
		{
			if (dataList[position].GetType() == typeof(SoundspaceData))
			{
				return SoundSpacePosition;
			}
			else
			{
				return NoiseManagementPosition;
			}
		}

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            if(dataList[position].GetType() == typeof(SoundspaceData))
            {
                IPersonalizeView view = holder as IPersonalizeView;
                if(view.IsExpanded && position != _expandedView)
                {
                    view.Contract();
                }
                (holder as SoundspaceStartViewHolder).InitializeSoundspaceUI((SoundspaceData)dataList[position]);
            }
            else
            {
                IPersonalizeView view = holder as IPersonalizeView;
                if (view.IsExpanded && position != _expandedView)
                {
                    view.Contract();
                }
                NoiseManagementViewHolder noiseHolder = holder as NoiseManagementViewHolder;
                noiseHolder.InitializeNoiseManagementUI((NoiseManagementData)(dataList[position]), _isOnScreen);

				// Right after initialization, noise cards that are collapsed are put in the
				// background state, and so is every noise card while the screen is off.
				if (!_isOnScreen || position != _expandedView)
				{
					noiseHolder.HandleBackgrounded();
				}
            }
        }

		public void OnScreenStateChanged(bool onScreen)
		{
			_isOnScreen = onScreen;
		}

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            switch (viewType)
            {
                case SoundSpacePosition:
					return new SoundspaceStartViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.LayoutSoundspaceStartCard, parent, false), this);
                case NoiseManagementPosition:
					return new NoiseManagementViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.LayoutNoiseManagementCard, parent, false), this);
                default:
                    throw new Exception("OnCreateViewHolder: view type not found");
            }
        }

        public void Clicked(int position)
        {
            _expandedView = position;
            PersistentApplicationDefaults.SetIntForKey(position, "com.zenrovio.xF.PersonalizeExpandedCardKey");
            Android.Transitions.TransitionManager.BeginDelayedTransition(_recyclerView);
			NotifyDataSetChanged();
			// Posted to the main looper to run 500 ms later instead of running now; if no holder
			// is laid out at the saved position by then, nothing is forwarded.
			new Handler(Android.OS.Looper.MainLooper).PostDelayed(() =>
			{
				HandlePersonalizeForegrounded();
			}, 500);
        }

		public override int ItemCount
		{
			get
			{
				return dataList.Count;
			}
		}
    }
}
