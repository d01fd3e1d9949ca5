/*
 * Builds the list of the connected aid dispenser's memories, one summary row each, marking which
 * have a geotag, a beacon, a car, a phone or audio autostream link, or tinnitus active.
 * OnCreateView captures the dispenser and builds the adapter once from the current memories.
 * OnResume logs the screen, shows any location or network prompt not yet shown, and subscribes to
 * aid disconnects, which send the user back to MainActivity when no side stays active. The prompt
 * flags live on the parent activity and are shared with the map tab.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.Widget;
using Android.Views;
using AndroidApp.Activities;
using evlaLio.Common;
using evlaLio.Data;
using evlaLio.Location.Android;
using evlaLio.Logic;

namespace AndroidApp.Fragments
{
    public class XFMemorySummaryListFragment: BaseFragment
    {
        private IHaveShownMapErrorPrompt parent;
        /// <summary>
        /// Captured in OnCreateView and used for both the adapter and the disconnect subscription.
        /// </summary>
        private IFittingDispenser aids;

        /// <summary>
        /// Only way to create an XFMemorySummaryListFragment.
        /// </summary>
        /// <returns>an XFMemorySummaryListFragment.</returns>
        public static XFMemorySummaryListFragment NewInstance()
        {
            return new XFMemorySummaryListFragment();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
            Bundle savedInstanceState)
        {
            // The dispenser is read once here; OnResume and OnDestroyView use this same instance,
            // so handlers are removed from the dispenser they were added to.
            aids = ConnectionState.Instance.AidDispenser;

            var view = inflater.Inflate(Resource.Layout.xf_memorysummarylist_fragment, container, false);

            var memorySummaryView = view.FindViewById<RecyclerView>(Resource.Id.summaryList);
            memorySummaryView.HasFixedSize = true;
            memorySummaryView.SetLayoutManager(new LinearLayoutManager(Activity));
            // The adapter is a snapshot of the memories at view creation; later changes are not
            // reflected until the view is recreated.
            memorySummaryView.SetAdapter(GetMemorySummaryAdapter());

            return view;
        }

        public override void OnAttach(Context context)
        {
            //Casting this way saves us from having to change each class that is used as a tab in the tabswitcher.
            parent = Activity as IHaveShownMapErrorPrompt;
            base.OnAttach(context);
        }

        public override void OnResume()
        {
            Logger.AnalyticsScreenEvent("MemorySummaryScreen");

            base.OnResume();
            DoLocationAvailabilityChecks();

            // Removed before subscribing, so repeated resumes keep a single handler; also
            // removed in OnDestroyView.
            aids.AidDisconnected -= HandleAidDisconnected;
            aids.AidDisconnected += HandleAidDisconnected;
        }

        public override void OnDestroyView()
        {
			base.OnDestroyView();

			if(aids != null)
			{
				aids.AidDisconnected -= HandleAidDisconnected;
			}
        }

        private RecyclerView.Adapter GetMemorySummaryAdapter()
        {
            var memories = aids.GetMemoryProvider().GetAllMemories();
            // Memories at the autostream index get no row.
            memories.RemoveAll(m => m.MemoryIndex == Constants.AutostreamMemoryIndex);
            List<MemorySummary> summaryList = new List<MemorySummary>();

            IAutostreamMemoryData phoneMemory = AutostreamMemoryAccess.GetAutostreamMemory(AutomaticMemoryType.LastIPhoneMemory);
            IAutostreamMemoryData audioMemory = AutostreamMemoryAccess.GetAutostreamMemory(AutomaticMemoryType.LastIAudioMemory);

            foreach(var currentMemory in memories)
            {
                MemorySummary summary = new MemorySummary(currentMemory.Name);
                // The custom-index memory gets only the Trulink flag; none of the other indicators
                // are worked out for it.
                if(currentMemory.MemoryIndex.Equals(Constants.CustomMemoryIndex))
                {
                    summary.IsTrulink = true;
					summaryList.Add(summary);
                }
                else
                {
					// A geotag takes priority over a beacon: a memory with both a location and a
					// beacon region shows only the geotag.
					if (currentMemory.Location != null)
					{
						summary.DisplayGeoTag = true;
                        summary.GeoTag = currentMemory.Location;
					}
                    else if (currentMemory.BeaconRegion != null)
                    {
                        summary.DisplayBeacon = true;
                    }

                    if(currentMemory.IsCarMemory)
                    {
                        summary.DisplayCar = true;
                    }

                    // Phone and music are flagged when the memory is the one stored as the last
                    // phone or last audio autostream memory.
                    if (phoneMemory != null && phoneMemory.MemoryIndex == currentMemory.MemoryIndex)
                    {
                        summary.DisplayPhone = true;
                    }

                    if (audioMemory != null && audioMemory.MemoryIndex == currentMemory.MemoryIndex)
                    {
                        summary.DisplayMusic = true;
                    }

                    summary.DisplayTinnitus = IsTinnitusEnabledForMemory(currentMemory.IsUserCreated, currentMemory.MemoryIndex, currentMemory);

					summaryList.Add(summary);
                }
            }

            return new MemorySummaryListAdapter(summaryList.ToArray(), this);
        }

        private bool IsTinnitusEnabledForMemory(bool isUserCreated, int memoryIndex, IGeoMemory memory)
        {
            // For memories not created by the user, tinnitus is on if either aid lists the index
            // in TinnitusEnabledMemories; a missing aid or a null list counts as off for that
            // side.
            if (!isUserCreated)
            {
                bool leftHasTinnitusEnabled = false;
                bool rightHasTinnitusEnabled = false;
                if (ConnectionState.Instance.AidDispenser.LeftAid != null && ConnectionState.Instance.AidDispenser.LeftAid.TinnitusEnabledMemories != null)
                {
                    leftHasTinnitusEnabled = ConnectionState.Instance.AidDispenser.LeftAid.TinnitusEnabledMemories.Contains(memoryIndex);
                }
                if (ConnectionState.Instance.AidDispenser.RightAid != null && ConnectionState.Instance.AidDispenser.RightAid.TinnitusEnabledMemories != null)
                {
                    rightHasTinnitusEnabled = ConnectionState.Instance.AidDispenser.RightAid.TinnitusEnabledMemories.Contains(memoryIndex);
                }
                return leftHasTinnitusEnabled || rightHasTinnitusEnabled;
            }
            else
            {
                // For user-created memories a negative TinnitusSpeed means off; a binaural memory
                // counts as on if either side is zero or more, e.g. left -1 and right 0 gives
                // true.
                if(memory is BinauralGeoMemory)
                {
                    return (memory as BinauralGeoMemory).Left.TinnitusSpeed >= 0 || (memory as BinauralGeoMemory).Right.TinnitusSpeed >= 0;
                }
                else
                {
                    return memory.TinnitusSpeed >= 0;
                }
            }
        }

        private void DoLocationAvailabilityChecks()
        {
            // Same checks and shared flags as the map tab, so a prompt already shown there is not
            // repeated here; this tab has no map to disable.
            if (!LocationHelpers.IsGeofencingAvailable())
            {
                if (!parent.HaveShownNoLocationPrompt)
                {
                    AndroidUtils.ShowNoLocationEnabledPrompt(Activity);
                    parent.HaveShownNoLocationPrompt = true;
                }
            }
            else if (!AndroidUtils.IsNetworkAvailable())
            {
                if (!parent.HaveShownNoNetworkPrompt)
                {
                    AndroidUtils.ShowPromptWithOneOption(Activity, StringProvider.GetString("mapdisabled_title"),
                           StringProvider.GetString("mapdisabled"), StringProvider.GetString("Ok"));
                    parent.HaveShownNoNetworkPrompt = true;
                }
            }
        }

        private void HandleAidDisconnected(object sender, SideEventArgs e)
        {
            // Ignored while the fragment is detached, so StartActivity is not called without an
            // activity.
            if(IsAdded)
            {
                // Returns to MainActivity only when there is no dispenser or no active side; if
                // any side is still active, nothing happens.
                if (ConnectionState.Instance.AidDispenser == null || ConnectionState.Instance.AidDispenser.ActiveSide == FittingSide.None)
                {
                    Intent guiIntent = new Intent(Application.Context, typeof(MainActivity));
                    
                    StartActivity(guiIntent);
                }
            }
        }
    }
}
