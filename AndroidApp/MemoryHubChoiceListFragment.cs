using Android.Widget;
using Android.Support.V4.App;
using Android.Media;
using Android.Views;
using System;
using Android.OS;
using evlaLio.Common;
using evlaLio.Logic;
using evlaLio.Location.Android;
using AndroidApp.Activities;

namespace AndroidApp
{
	/// <summary>
	/// Memory hub choice list.
	/// This is one of the fragments that lives inside the EditGeotag fragment.
	/// Lists the 3 choices of what to do with memory location: Location, Automatic, Delete
	/// </summary>
	public class MemoryHubChoiceListFragment : ListFragment
	{
		public MemoryHubChoiceListFragment()
		{
			// Demo mode enables Location and Automatic without connected aids.
			_automaticMemoryChoicesReady = PersistentApplicationDefaults.GetBoolForKey(evlaLio.Common.Constants.DemoModeKey) || 
				ConnectionState.Instance.AidDispenser.AllAidsConnected;
		}
		/// <summary>
		/// Carries a MemoryHubStartState as an int in the fragment arguments.
		/// </summary>
		public const string ExtraStartstate = "com.zenrovio.xf.android.memoryhubchoicelistfragment.startstate";

		public static MemoryHubChoiceListFragment NewInstance(MemoryHubStartState startState)
		{
			var fragment = new MemoryHubChoiceListFragment();
			var args = new Bundle();
			// Stored in arguments so it survives fragment recreation; read back in OnAttach.
			args.PutInt(ExtraStartstate, (int)startState);
			fragment.Arguments = args;
			return fragment;
		}

		public override void OnAttach(Android.Content.Context context)
		{
			base.OnAttach(context);
			var startState = (MemoryHubStartState)Arguments.GetInt(ExtraStartstate);
			// The hosting activity must implement IMemoryOptionParent or this cast throws.
			_parent = (IMemoryOptionParent)Activity;
			// Deletion is off only when editing a professional memory.
			_deleteButtonEnabled = startState != MemoryHubStartState.EditProfessional;
		}

		/// <summary>
		/// Sets the adapter. Combines information about connected Aids and whether or not
		/// a memory has a location or a beacon to select the correct settings.
		/// </summary>
		private void SetAdapter()
		{
			var selectedMemory = _parent.Memory;
			// first, here, check for locations.
			var subTitle = Resources.GetString(Resource.String.no_geotag);
			// A location takes precedence over a beacon when both are set.
			if (selectedMemory.Location != null)
			{
				subTitle = StringProvider.GetString("geotag_assigned");
			}
			else if (selectedMemory.BeaconRegion != null)
			{
				subTitle = StringProvider.GetString("beacon_alreadyassigned_title");
			}

			if (_memoryChoiceList == null)
			{
				_memoryChoiceList = new System.Collections.Generic.List<MemoryChoice>();
			}
			else
			{
				_memoryChoiceList.Clear();
			}
			_memoryChoiceList.Add(new MemoryChoice(
				StringProvider.GetString("memory_location"),
				subTitle,
				!_automaticMemoryChoicesReady,
				Resource.Drawable.location_button_rest,
				Resource.Layout.list_item_memory_option,
				Location));
			_memoryChoiceList.Add(new MemoryChoice(
				StringProvider.GetString("automatic_memory_change"),
				null,
				!_automaticMemoryChoicesReady,
				Resource.Drawable.automatic_button_rest,
				Resource.Layout.list_item_memory_option,
				Automatic));
			// the delete option is shown disabled when deleting is not allowed
			_memoryChoiceList.Add(new MemoryChoice(
				StringProvider.GetString("Delete"),
				null,
				false,
				0,
				Resource.Layout.list_item_delete,
				Delete,
				_deleteButtonEnabled));

			// Rebuilt every time the list changes, so list positions always match
			// _memoryChoiceList indices.
			ListAdapter = new MemoryListAdapter(Activity, _memoryChoiceList.ToArray(), _parent);
		}

		/// <summary>
		/// Type tags on MemoryChoice; the click handler compares them, not positions.
		/// </summary>
		const int Location = 0;
		const int Automatic = 1;
		const int Delete = 2;

		public override void OnListItemClick(ListView l, View v, int position, long id)
		{
			base.OnListItemClick(l, v, position, id);
			if (_memoryChoiceList[position].Type == Location)
			{
				// Location requires both a location service and ready aids; otherwise the tap does
				// nothing.
				if (GeoLocationCoordinator.IsLocationServiceAvailable(Activity) && _automaticMemoryChoicesReady) 
				{
					_parent.GoToLocationActivity();
				}
			}
			else if (_memoryChoiceList[position].Type == Automatic)
			{
				if (_automaticMemoryChoicesReady)
				{
					_parent.GoToAutomaticMemoryActivity();
				}
			}
			else if (_memoryChoiceList[position].Type == Delete && _deleteButtonEnabled)
			{
				_parent.HandleDeletePressed();
			}
		}

		public override void OnResume()
		{
			base.OnResume();
			// Subscribed in OnResume and unsubscribed in OnPause, so handlers run only while
			// visible and are not added twice.
			ConnectionState.Instance.AidDispenser.AidDisconnected += AidDisconnected;
			ConnectionState.Instance.AidDispenser.NewAidDiscovered += AidConnected;
			SetAdapter();
		}

		void AidConnected (object sender, SideEventArgs e)
		{
			// Demo mode is not considered here, so a connect event can set readiness false in demo
			// mode.
			_automaticMemoryChoicesReady = ConnectionState.Instance.AidDispenser.AllAidsConnected;
			SetAdapter();
		}

		void AidDisconnected(object sender, SideEventArgs e)
		{
			// Any disconnect makes Automatic and Location unavailable until all aids reconnect.
			_automaticMemoryChoicesReady = false;
			SetAdapter();
		}

		public override void OnPause()
		{
			base.OnPause();
			ConnectionState.Instance.AidDispenser.AidDisconnected -= AidDisconnected;
			ConnectionState.Instance.AidDispenser.NewAidDiscovered -= AidConnected;
		}

		/// <summary>
		/// Takes effect in the list only at the next SetAdapter, in OnResume or on an aid event.
		/// </summary>
		public void SetDeleteButtonEnabledState(bool enabled)
		{
			_deleteButtonEnabled = enabled;
		}

		private IMemoryOptionParent _parent;
		private bool _deleteButtonEnabled;
		private bool _automaticMemoryChoicesReady;
		private System.Collections.Generic.List<MemoryChoice> _memoryChoiceList;
	}

	/// <summary>
	/// Memory list adapter.
	/// This is a much more complicated type of ArrayAdapter (the super class here is a special stylized array adapter.
	/// It accepts a memory option layout, then configures that layout based on the value of
	/// 1. Icon resource ID
	/// 2. Text for the left side, large text
	/// 3. Optional subtext for the left 
	/// 4. Boolean for whether or not there should be a progress spinner in the list cell (used for loading states)
	/// 
	/// This layout is used in the following activities:
	/// - MemoryHub.aml, within MemoryHubChoiceListFragment (red Location, Automatic, Delete buttons)
	/// - EditGeotag.aml within LocationConfirmationListFragment (Had location, no location, looking for location)
	/// - Automatic.aml (Time, Airplane, GPS to choose from)
	/// </summary>
	public class MemoryListAdapter : ArrayAdapter<MemoryChoice>
	{
		readonly FragmentActivity _context;
		readonly MemoryChoice[] _items;

		/// <summary>
		/// The parent argument is unused here.
		/// </summary>
		public MemoryListAdapter(FragmentActivity context, MemoryChoice[] items, IMemoryOptionParent parent)
			: base(context, Resource.Id.memory_option, items)
		{
			_context = context;
			_items = items;
		}

		/// <summary>
		/// Gets the view, given a position.
		/// Controls the look of a list successfully updated memory option
		/// Dynamically add image if option exists
		/// E.G. Location/Geotag option
		/// </summary>
		/// <returns>The view.</returns>
		/// <param name="position">Position.</param>
		/// <param name="convertView">Convert view.</param>
		/// <param name="parent">Parent.</param>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			// convertView is not reused because rows use different layouts; every call inflates a
			// new view.
			var view = _context.LayoutInflater.Inflate(_items[position].LayoutId, null);
			if (!_items[position].IsEnabled)
			{
				// Disabled rows are dimmed and also refused by IsEnabled, so the list does not
				// select them.
				view.SetAlpha(AndroidUtils.GrayedButtonAlpha);
				view.Enabled = false;
			}

			var nameView = view.FindViewById<TextView>(Resource.Id.memory_option);
			if (nameView != null)
			{
				nameView.Text = _items[position].MemoryOption;
			}

			var buttonView = view.FindViewById<ImageView>(Resource.Id.memoryOptionBtn);
			if (buttonView != null)
			{
				buttonView.SetImageResource(_items[position].MemoryOptionIcon);
				// This is an empty icon image. Don't describe it to screen readers.
				buttonView.ImportantForAccessibility = ImportantForAccessibility.No;
			}

			var textViewButtonTxt = view.FindViewById<TextView>(Resource.Id.autoMemChg);
			if (textViewButtonTxt != null)
			{
				var subTextString = _items[position].OptionSubText;
				if (subTextString != null)
				{
					textViewButtonTxt.Text = subTextString;
				}
				else
				{
					// Turn off the option subtext (if we don't do this, it will just appear blank)
					textViewButtonTxt.Visibility = ViewStates.Gone;
				}
			}

			var progress = view.FindViewById<ProgressBar>(Resource.Id.progress_bar);
			if (progress != null)
			{
				if (_items[position].NeedsProgress)
				{
					progress.SetVisible();
					// Keeps layout space for the image while the spinner occupies it.
					view.FindViewById<ImageView>(Resource.Id.memoryOptionImage).SetInvisibleStay();
				}
				else
				{
					progress.SetInvisibleRemove();
				}
			}
			return view;
		}

		/// <summary>
		/// Lets ListView skip clicks on disabled rows before OnListItemClick runs.
		/// </summary>
		public override bool IsEnabled(int position)
		{
			return _items[position].IsEnabled;
		}

	}

	/// <summary>
	/// Memory choice data structure. Holds all information about a memory list cell
	/// </summary>
	public class MemoryChoice
	{
		/// <summary>
		/// Set only in the constructor; used to identify the row action.
		/// </summary>
		public int Type { get; }
		public string MemoryOption { get; set; }
		public string OptionSubText { get; set; }
		public bool NeedsProgress { get; set; }
		public int MemoryOptionIcon { get; set; }
		public int LayoutId { get; set; }
		public bool IsEnabled { get; set; }

		public MemoryChoice(
			string option,
			string subtext,
			bool needsProgress,
			int memoryOptionIcon,
			int layoutId,
			int type,
			bool enabled = true)
		{
			Type = type;
			MemoryOption = option;
			OptionSubText = subtext;
			NeedsProgress = needsProgress;
			MemoryOptionIcon = memoryOptionIcon;
			LayoutId = layoutId;
			IsEnabled = enabled;
		}

		public override string ToString()
		{
			// ArrayAdapter uses this text by default, so it also serves accessibility and
			// filtering.
			return MemoryOption;
		}
	}
}
