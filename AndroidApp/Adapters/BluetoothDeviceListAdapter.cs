using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using evlaLio.Bluetooth.Android;

namespace AndroidApp.Adapters
{
    /// <summary>
    /// Device list adapter.
    /// </summary>
    public class BluetoothDeviceListAdapter : ArrayAdapter<AndroidDeviceFound>
    {
        /// <summary>
        /// Resource id for device adapter
        /// </summary>
        private int _resourceId;

        /// <summary>
        /// Checkbox for the main View.
        /// </summary>
        public CheckBox _checkbox;

        /// <summary>
        /// Parent view for the adapter.
        /// </summary>
        private IBluethoothDeviceSelection _parent;

        /// <summary>
        /// Main constructor for the DeviceListAdapter.
        /// </summary>
        /// <param name="context">Context for this adapter.</param>
        /// <param name="textViewResourceId">Resource id for the TextViewResource.</param>
        /// <param name="parent">Selection state provider for the list items.</param>
        public BluetoothDeviceListAdapter (
            Context context, int textViewResourceId, IBluethoothDeviceSelection parent) : base(context, textViewResourceId)
        {
            // This layout is inflated for every row, so it must contain both the name text view
            // and the selection checkbox.
            this._resourceId = textViewResourceId;

            this._parent = parent;
        }

        /// <summary>
        /// Overriden method to create a View using the adapter's resource as a base.
        /// Provides the DeviceListAdapter the ability to use a Custom TextView for it's list items.
        /// </summary>
        /// <param name="position">Position of the view in the list</param>
        /// <param name="convertView">View we are using to populate.</param>
        /// <param name="parent">Parent view group of the list items.</param>
        /// <returns>A populated View to use in our list.</returns>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // This runs once per visible row on every redraw, so it logs often.
            Log.Debug("DeviceListAdapter", "getView:View Position: " + position);

            View v;

            // Reuse an old view if we can, otherwise create a new one.
            if (null == convertView)
            {
                v = ((LayoutInflater)this.Context.GetSystemService("layout_inflater")).Inflate(
                    this._resourceId, parent, false);
            }
            else
            {
                // A recycled row still shows the old device's text, check state and background, so
                // every field is set again below.
                v = convertView;
            }

            // Grab our individual TextView and set the text of it to the device name.
            var device = this.GetItem(position);

            var tvCustom = v.FindViewById<TextView>(Resource.Id.btle_device_custom_tv);

            tvCustom.Text = device.Name;

            // Checkbox to signify selected item
            var cbView = v.FindViewById<CheckBox>(Resource.Id.btle_device_selection);

            // Selection state lives in the parent and not in the row view, so it is restored from
            // there each time a row is reused.
            if (_parent.IsIndexSelected(position))
            {
                cbView.Checked = true;

                v.SetBackgroundColor(Color.Green);
            }
            else
            {
                cbView.Checked = false;

                v.SetBackgroundColor(Color.Transparent);
            }                

            return v;
        }
    }
}
