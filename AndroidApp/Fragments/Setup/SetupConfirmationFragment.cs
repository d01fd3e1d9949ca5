/*
 * Lets the user pick bonded devices during setup and hands the chosen addresses to the parent
 * activity. The parent supplies the bonded list. Each tap on a row toggles that address in the
 * selection and rebuilds the rows with check marks. UpdateState runs on resume and after each tap.
 * It shows a no-devices message and placeholder rows when the list is empty, and enables the
 * connect button only while something is selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.App;
using AndroidApp.Activities;
using Android.OS;
using Android.Views;
using Android.Widget;

using evlaLio.Logic;
using evlaLio.Common;

namespace AndroidApp.Fragments.Setup
{
    public class SetupConfirmationFragment : Fragment
    {
        /// <summary>
        /// Number of placeholder rows shown when there are no bonded devices.
        /// </summary>
        const int NO_DEVICES_COUNT = 3;

        ISetupConfirmationParent _parent;

        TextView _noDevicesAvailableText;
        Button _connectButton;
        ScrollView _deviceScroll;
        ComboButton _comboButton;

        /// <summary>
        /// Fetched from the parent only while it is still null, so a non-null list, even an empty
        /// one, is reused on later updates.
        /// </summary>
        List<ConfirmationListItem> _allBondedDevices;
        /// <summary>
        /// Addresses the user has ticked; UpdateList toggles entries rather than adding them, so
        /// each address appears at most once.
        /// </summary>
        List<string> _selectedDevices;

        SetupDeviceListContainer _container;

        #region Android Fragment Methods

        public override Android.Views.View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.LayoutFragmentSetupConfirmation, container, false);

            _noDevicesAvailableText = view.FindViewById<TextView>(Resource.Id.NoBondedDevicesFound);
            _connectButton = view.FindViewById<Button>(Resource.Id.Connect);
            _deviceScroll = view.FindViewById<ScrollView> (Resource.Id.DeviceScroll);
            _comboButton = view.FindViewById<ComboButton>(Resource.Id.ComboButton);

            _connectButton.Click += HandleConnectClick;
            _comboButton.ButtonClicked += HandleComboClick;
            _selectedDevices = new List<string>();

			_container = new SetupDeviceListContainer(Activity);
			_deviceScroll.AddView(_container);
			_container.ItemTapped += HandleItemTapped;

            return view;
        }

        void HandleItemTapped(object sender, StringEventArgs e)
        {
            // Taps are ignored while there are no real devices, so placeholder rows with empty
            // addresses never enter the selection.
            if (_allBondedDevices == null || _allBondedDevices.Count == 0) return;
        
            UpdateList (e.Value);
        }

        void HandleComboClick(object sender, EventArgs e)
        {
            _parent.OpenBluetoothSettings();
        }

        void HandleConnectClick(object sender, EventArgs e)
        {
            if (IsTooManyDevices())
            {
                return;
            }
            
            _parent.BleDeviceSelected(_selectedDevices);
        }

        #endregion


        #region Private Methods

        void UpdateState()
        {
            if (_allBondedDevices == null)
            {
                _allBondedDevices = _parent.GetBondedDevices();
            }
            SetAdapter();
            if (_allBondedDevices == null || (_allBondedDevices != null && _allBondedDevices.Count == 0))
            {
                _noDevicesAvailableText.SetVisible();
            }
            else
            {
                _noDevicesAvailableText.SetInvisibleStay();
            }

            // With at least one selection, connect is enabled and fully opaque; otherwise it is
            // grayed out and disabled.
            if (_selectedDevices.Count > 0)
            {
                _connectButton.SetAlpha(1);
				_connectButton.Enabled = true;
            }
            else
            {
                _connectButton.SetAlpha(AndroidUtils.GrayedButtonAlpha);
				_connectButton.Enabled = false;
            }
        }

        void SetAdapter()
        {
            _container.SetItems(CreateListItems());
        }

        void UpdateList(string address)
        {
            IsTooManyDevices();

            // Toggles membership: tapping the same address twice leaves the selection as it was.
            if (!IsInSelectedList(address))
            {
                _selectedDevices.Add(address);
            }
            else
            {
                _selectedDevices.Remove(address);
            }
            UpdateState();
        }

        #endregion

        #region ISetupConfirmationParent implementation


        /// <summary>
        /// Uses the Activity overload of OnAttach; the host must implement ISetupConfirmationParent
        /// or the cast throws.
        /// </summary>
        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            _parent = (ISetupConfirmationParent) activity;
        }


        #endregion

        private bool IsTooManyDevices()
        {
            // More than two selections counts as too many, so a connect click shows a toast and
            // sends nothing.
            if (_selectedDevices.Count > 2)
            {
                AndroidUtils.ShowToast(Activity, "Please select at most two devices.");
                return true;
            }
            return false;
        }

		List<ConfirmationListItem> CreateListItems()
		{
			var items = new List<ConfirmationListItem>();
			if (_allBondedDevices != null && _allBondedDevices.Count > 0)
			{
				foreach (var device in _allBondedDevices)
				{
					// Changes the cached device items in place, so their check state follows the
					// current selection on every rebuild.
					device.IsChecked = IsInSelectedList(device.Address);
					device.ShowCheck = true;
					items.Add(device);
				}
			}
			else
			{
				for (int i = 0; i < NO_DEVICES_COUNT; i++)
				{
					items.Add(new ConfirmationListItem
					{
						Name = "- - -",
						Address = string.Empty,
						ShowCheck = false,
						IsChecked = false
					});
				}
			}
			return items;
		}


		bool IsInSelectedList(string address)
		{
			return _selectedDevices.Contains(address);
		}

        public override void OnResume()
        {
            base.OnResume();

            UpdateState();
        }
    }

}
