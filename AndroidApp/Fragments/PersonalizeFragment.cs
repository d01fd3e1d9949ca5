using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using AndroidApp.Activities;
using AndroidApp.Adapters;
using evlaLio.Audiology;
using evlaLio.Common;
using evlaLio.Data;
using evlaLio.Logic;

namespace AndroidApp.Fragments
{
	/// <summary>
	/// The personalize page of the main screen: a card that starts SoundSpace on the active memory
	/// and a card of noise management pages for it (directionality, then noise, crowd and wind).
	/// The cards send their requests as broadcasts; a noise management level is written in a
	/// retained background fragment, whose end reaches this page through MainActivity.
	/// </summary>
	public class PersonalizeFragment : BaseFragment, MainPagerAdapter.IMainPage
	{
		private const string BackgroundWorkTag = "PersonalizeNoiseManagementWrite";

		private RecyclerView _recyclerView;
		private PersonalizeListAdapter _adapter;
		private PersonalizeBroadcastReceiver _receiver;
		private IFittingDispenser _aidDispenser;
		private bool _isOnScreen;

		private readonly SoundspaceData _soundspaceData = new SoundspaceData();
		private readonly NoiseManagementData _noiseManagementData = new NoiseManagementData
		{
			viewPagerList = new List<NoiseManagementViewPagerDataContainer>()
		};

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.frag_personalize, container, false);

			// The noise management pages keep these containers, so they are made once and
			// updated in place.
			_noiseManagementData.viewPagerList.Clear();
			_noiseManagementData.viewPagerList.Add(NewPage(Resource.String.directionality, NoiseManagementType.Tv, 0));
			_noiseManagementData.viewPagerList.Add(NewPage(Resource.String.NoiseSetting, NoiseManagementType.Noise, Resource.Raw.machine_360));
			_noiseManagementData.viewPagerList.Add(NewPage(Resource.String.RestaurantSetting, NoiseManagementType.Restaurant, Resource.Raw.crowd_360));
			_noiseManagementData.viewPagerList.Add(NewPage(Resource.String.WindSetting, NoiseManagementType.Wind, Resource.Raw.wind));
			UpdateData();

			_recyclerView = view.FindViewById<RecyclerView>(Resource.Id.personalize_recycler_view);
			_recyclerView.SetLayoutManager(new LinearLayoutManager(Activity));
			_adapter = new PersonalizeListAdapter(new List<object> { _soundspaceData, _noiseManagementData }, _recyclerView, _isOnScreen);
			_recyclerView.SetAdapter(_adapter);

			_fragmentRoot = view;
			return view;
		}

		public override void OnResume()
		{
			base.OnResume();

			_receiver = new PersonalizeBroadcastReceiver();
			_receiver.SoundspaceStartPressed += HandleSoundspaceStartPressed;
			_receiver.WriteNoiseManagement += HandleWriteNoiseManagement;
			_receiver.Register();

			_aidDispenser = ConnectionState.Instance.AidDispenser;
			_aidDispenser.MemoriesReadyEvent += HandleAidDataChanged;
			_aidDispenser.ActiveMemoryChanged += HandleAidSideChanged;
			_aidDispenser.NewAidDiscovered += HandleAidSideChanged;
			_aidDispenser.AidDisconnected += HandleAidSideChanged;

			Refresh();
		}

		public override void OnPause()
		{
			base.OnPause();

			_receiver.SoundspaceStartPressed -= HandleSoundspaceStartPressed;
			_receiver.WriteNoiseManagement -= HandleWriteNoiseManagement;
			_receiver.Unregister();
			_receiver = null;

			_aidDispenser.MemoriesReadyEvent -= HandleAidDataChanged;
			_aidDispenser.ActiveMemoryChanged -= HandleAidSideChanged;
			_aidDispenser.NewAidDiscovered -= HandleAidSideChanged;
			_aidDispenser.AidDisconnected -= HandleAidSideChanged;
			_aidDispenser = null;

			if (_adapter != null)
			{
				_adapter.HandlePersonalizeBackgrounded();
			}
		}

		public void OnPageSelected()
		{
			_isOnScreen = true;
			if (_adapter != null)
			{
				_adapter.OnScreenStateChanged(true);
				_adapter.HandlePersonalizeForegrounded();
			}
		}

		public void OnPageNotSelected()
		{
			_isOnScreen = false;
			if (_adapter != null)
			{
				_adapter.OnScreenStateChanged(false);
				_adapter.HandlePersonalizeBackgrounded();
			}
		}

		/// <summary>
		/// A noise management level has been written (or failed to be); the cards show the aids'
		/// levels again.
		/// </summary>
		public void HandleNoiseManagementWriteComplete(bool result)
		{
			if (!result)
			{
				Logger.Debug("PersonalizeFragment: the noise management level was not written");
			}
			RunOnUiSafe(Refresh);
		}

		private NoiseManagementViewPagerDataContainer NewPage(int titleResource, NoiseManagementType type, int videoResource)
		{
			return new NoiseManagementViewPagerDataContainer
			{
				Title = Resources.GetString(titleResource),
				Type = type,
				VideoID = videoResource,
				ImageID = Resource.Drawable.noise_management_placeholder
			};
		}

		/// <summary>
		/// Reads the active memory's SoundSpace and noise management state from the aids. Demo
		/// mode needs no connected aids for SoundSpace, only the aids' fittings made, from which
		/// its start copies a fitted memory.
		/// </summary>
		private void UpdateData()
		{
			var aids = ConnectionState.Instance.AidDispenser;
			var memoryProvider = aids == null ? null : aids.GetMemoryProvider();
			var activeMemory = memoryProvider == null ? null : memoryProvider.ActiveMemory;
			bool ready = activeMemory != null && aids.ActiveSide != FittingSide.None;

			_soundspaceData.CanSoundspace = ready && aids.CustomMemoriesReadyToWrite && (PersistentApplicationDefaults.GetBoolForKey(Constants.DemoModeKey) || aids.CanSoundpoint());

			_noiseManagementData.CanModify = ready;
			_noiseManagementData.memoryIndex = ready ? activeMemory.MemoryIndex : -1;
			foreach (var page in _noiseManagementData.viewPagerList)
			{
				page.CanModify = ready;
				page.MemoryIndex = _noiseManagementData.memoryIndex;
				if (ready)
				{
					page.NumPositions = aids.GetNoiseManagementMaxLevel(page.Type, AidMemoryIndex(activeMemory));
					page.CurrentPosition = aids.GetNoiseManagementLevel(page.Type, AidMemoryIndex(activeMemory));
				}
			}
		}

		private void Refresh()
		{
			if (!IsAdded || _adapter == null)
			{
				return;
			}
			UpdateData();
			_adapter.HandlePersonalizeDataUpdated();
		}

		private void HandleAidDataChanged(object sender, EventArgs e)
		{
			RunOnUiSafe(Refresh);
		}

		private void HandleAidSideChanged(object sender, SideEventArgs e)
		{
			RunOnUiSafe(Refresh);
		}

		/// <summary>
		/// SoundSpace tunes the active memory when it is a custom one (its saves go into the active
		/// custom memory); a fitted memory is first copied into a new custom memory the user names,
		/// which is made active and which the first save overwrites. It starts from here with no hub
		/// start state, and comes back to this page.
		/// </summary>
		private void HandleSoundspaceStartPressed(object sender, EventArgs e)
		{
			var aids = ConnectionState.Instance.AidDispenser;
			if (aids == null || aids.GetMemoryProvider() == null || aids.GetMemoryProvider().ActiveMemory == null)
			{
				return;
			}
			if (!CustomMemoryHelper.SoundSpaceIsAllowedForMemory(Activity))
			{
				return;
			}
			if (!PersistentApplicationDefaults.GetBoolForKey(Constants.DemoModeKey) && !CustomMemoryHelper.ValidateContinue(Activity))
			{
				return;
			}

			var memory = aids.GetMemoryProvider().ActiveMemory;
			if (memory.IsUserCreated)
			{
				StartSoundSpace(memory.MemoryIndex);
				return;
			}
			var customs = aids.GetMemoryProvider().CustomMemories.Select(m => m.MemoryIndex).ToList();
			CustomMemoryHelper.PromptUserToNameTheNewCustomMemory(Activity, memory, "create_new_message", async () =>
			{
				var index = aids.GetMemoryProvider().CustomMemories.First(m => !customs.Contains(m.MemoryIndex)).MemoryIndex;
				CustomMemoryHelper.NewCustomMemoryCreated(index);
				await aids.WriteActiveMemoryToAllPeripherals(index, true);
				StartSoundSpace(index);
			});
		}

		private void StartSoundSpace(int memoryIndex)
		{
			var intent = new Intent(Activity, typeof(SoundSpaceActivity));
			intent.PutExtra("com.zenrovio.xf.android.memoryactivity.memoryindex", (long)memoryIndex);
			intent.PutExtra(MainActivity.EXTRA_STARTTAB, ((MainActivity)Activity).CurrentTab);
			StartActivity(intent);
		}

		private void HandleWriteNoiseManagement(object sender, WriteNoiseManagementEventArgs e)
		{
			var aids = ConnectionState.Instance.AidDispenser;
			if (aids == null)
			{
				return;
			}

			var fragmentManager = Activity.SupportFragmentManager;
			var worker = fragmentManager.FindFragmentByTag(BackgroundWorkTag) as BackgroundWorkTaskFragment<bool>;
			if (worker == null)
			{
				worker = new BackgroundWorkTaskFragment<bool>();
				fragmentManager.BeginTransaction().Add(worker, BackgroundWorkTag).Commit();
			}

			var memory = aids.GetMemoryProvider() == null ? null : aids.GetMemoryProvider().GetMemory(e.Index);
			var index = memory == null ? e.Index : AidMemoryIndex(memory);
			worker.StartBackgroundWork(() => aids.SetNoiseManagementLevel(e.Type, index, e.Level));
		}

		/// <summary>
		/// A memory the user made plays from the aid's custom memory, as in SoundSpace.
		/// </summary>
		private static int AidMemoryIndex(IGeoMemory memory)
		{
			return memory.IsUserCreated ? Constants.CustomMemoryIndex : memory.MemoryIndex;
		}
	}
}
