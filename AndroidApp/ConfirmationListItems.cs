/*
 * Builds a vertical list with one row per ConfirmationListItem and thin grey dividers between
 * rows. Each row's tap or checkbox change is forwarded to the container's ItemTapped event,
 * carrying the item's Address. SetItems can be called repeatedly because it first unhooks and
 * disposes the previous rows. Each row detaches its own click and checkbox handlers when it is
 * disposed.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using evlaLio.Common;

namespace AndroidApp
{
	public class SetupDeviceListContainer: LinearLayout
	{
		public event EventHandler<StringEventArgs> ItemTapped;

		#region constructors

		public SetupDeviceListContainer(Context context): base(context)
		{
			Init();
		}

		#endregion

		private void Init()
		{
			LayoutParameters = new LinearLayout.LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent);
			Orientation = Orientation.Vertical;
		}

		/// <summary>
		/// With n items this adds 2n-1 children. For example, 3 devices give item, divider, item,
		/// divider, item, and an empty list leaves the container empty.
		/// </summary>
		public void SetItems(List<ConfirmationListItem> devices)
		{
			Reset();
			for (int i = 0; i < devices.Count; i++)
			{
				var item = new SetupDeviceListItem(Context, devices[i]);
				item.ItemTapped += HandleItemTapped;
				AddView(item);
				if (i != (devices.Count - 1))
				{
					AddView(GenerateDivider());
				}
			}
		}

		private void Reset()
		{
			// Children are disposed while still attached and are then removed all at once.
			// Dividers are disposed too, but they have no handler to detach.
			for (int i = 0; i < ChildCount; i++)
			{
				var child = GetChildAt(i);
				var item = child as SetupDeviceListItem;
				if (item != null)
				{
					item.ItemTapped -= HandleItemTapped;
				}
				child.Dispose();
			}
			RemoveAllViews();
		}

		private View GenerateDivider()
		{
			var divider = new View(Context)
			{
				LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, 3)
			};
			divider.SetBackgroundResource(Resource.Color.pale_grey);
			return divider;
		}

		/// <summary>
		/// The event is re-raised with the row as sender, so listeners get the row view as well as
		/// the Address.
		/// </summary>
		private void HandleItemTapped(object sender, StringEventArgs e)
		{
			ItemTapped.SafeInvoke(sender, e);
		}
	}

	public class ConfirmationListItem
	{
		public string Name { get; set; }
		public string Address { get; set; }
		public bool IsChecked { get; set; }
		public bool ShowCheck { get; set; }
	}

	public class SetupDeviceListItem: RelativeLayout
	{
		private ConfirmationListItem _item;

		public event EventHandler<StringEventArgs> ItemTapped;

		#region constructors

		public SetupDeviceListItem(Context context, ConfirmationListItem item)
			: base(context)
		{
			_item = item;
			Initialize();
		}

		public SetupDeviceListItem(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public SetupDeviceListItem(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		#endregion

		private void Initialize()
		{
			Inflate(Context, Resource.Layout.setupconfirm_list_item, this);
			FindViewById<TextView>(Resource.Id.nameTextView).Text = _item.Name;
			_cb = FindViewById<CheckBox>(Resource.Id.checkbox);
			// Gone rather than Invisible means a row without a check leaves no empty space where
			// the box would be.
			_cb.Visibility = _item.ShowCheck ? ViewStates.Visible : ViewStates.Gone;
			_cb.Checked = _item.IsChecked;
			// Both checking the box and tapping the row raise ItemTapped. The handler is attached
			// after Checked is set, so the initial state does not fire it.
			_cb.CheckedChange += HandleCheckedChange;
			Clickable = true;
			Click += HandleClick;
		}

		void HandleClick(object sender, EventArgs e)
		{
			Invoke();
		}

		void HandleCheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
		{
			Invoke();
		}

		private void Invoke()
		{
			ItemTapped.SafeInvoke(this, new StringEventArgs() { Value = _item.Address });
		}

		protected override void Dispose(bool disposing)
		{

			base.Dispose(disposing);
			if (disposing)
			{

				if (_cb != null)
				{
					_cb.CheckedChange -= HandleCheckedChange;
				}
				Click -= HandleClick;
			}
		}

		private CheckBox _cb;
	}
}
