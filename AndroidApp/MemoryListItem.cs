/*
 * A list row for a stored memory, built from one inflated layout in two modes. Given a memory,
 * Initialize shows its name, shows a spinner while a user-created memory waits for the fitting
 * instrument, and marks which ear uses it. The other constructors build a bold summary row with
 * the ear indicators removed instead. Both modes raise EditMemoryClicked and MemoryClicked, but
 * the button and the row swap roles.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using evlaLio.Common;
using evlaLio.Data;
using evlaLio.Logic;

namespace AndroidApp
{
	public class MemoryListItem : RelativeLayout
	{
		ImageView _checkmark;
		TextView _leftText;
		TextView _rightText;
		ImageButton _button;
		TextView _name;

		IGeoMemory _memory;

		ProgressBar _progress;

		/// <summary>
		/// Whether the fitting instrument is ready; only user-created memories use it.
		/// </summary>
		bool _isReady;

		public MemoryListItem(Context context) : base(context)
		{
			Initialize_MemorySummaryItem();
		}

		/// <summary>
		/// memory must be non-null, since Initialize reads it right after inflating.
		/// </summary>
		public MemoryListItem (Context context, IGeoMemory memory, bool isFittingInstrumentReady) : base (context)
		{
			_memory = memory;
			_isReady = isFittingInstrumentReady;
			Initialize ();
		}

		public MemoryListItem (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Initialize_MemorySummaryItem ();
		}

		public MemoryListItem (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Initialize_MemorySummaryItem ();
		}
			
		void Initialize() {
			Inflate(Context, Resource.Layout.memory_list_item, this);

			_button = FindViewById<ImageButton> (Resource.Id.memoryListEditButton);
			_name = FindViewById<TextView>(Resource.Id.memoryListItemName);
			_leftText = FindViewById<TextView> (Resource.Id.memoryListLeftTV);
			_rightText = FindViewById<TextView> (Resource.Id.memoryListRightTV);
			_checkmark = FindViewById<ImageView>(Resource.Id.memoryListCheckbox);
			_progress = FindViewById<ProgressBar> (Resource.Id.memoryListProgressSpinner);

			// A user-created memory blocks taps and shows the spinner until the instrument is
			// ready; built-in memories can always be tapped and show no spinner.
			if (_memory.IsUserCreated) {
				if (_isReady) {
					_progress.SetInvisibleRemove ();
				} else {
					_progress.SetVisible ();
				}
				Clickable = _isReady;
			} else {
				_progress.SetInvisibleRemove ();
				Clickable = true;
			}


			// check which ear is active and display accordingly

			if (_memory is BinauralGeoMemory) {
				// For binaural memories, both sides in use shows the checkmark, one side shows
				// only that side's label, and neither shows nothing. For example, Left in use and
				// Right not shows only the left label.
				if ((_memory as BinauralGeoMemory).Left.IsInUse && (_memory as BinauralGeoMemory).Right.IsInUse) {
					_checkmark.SetVisible ();
					_leftText.SetInvisibleStay ();
					_rightText.SetInvisibleStay ();
				} else if ((_memory as BinauralGeoMemory).Left.IsInUse) {
					_leftText.SetVisible ();
					_checkmark.SetInvisibleStay ();
					_rightText.SetInvisibleStay ();
				} else if ((_memory as BinauralGeoMemory).Right.IsInUse) {
					_rightText.SetVisible ();
					_checkmark.SetInvisibleStay ();
					_leftText.SetInvisibleStay ();
				} else {
					// neither are in use
					_checkmark.SetInvisibleStay ();
					_leftText.SetInvisibleStay ();
					_rightText.SetInvisibleStay ();
				}
			} else {
				// Non-binaural memories never show side labels, only the checkmark when in use.
				_leftText.SetInvisibleStay ();
				_rightText.SetInvisibleStay ();
				if (_memory.IsInUse) {
					_checkmark.SetVisible ();
				} else {
					_checkmark.SetInvisibleStay ();
				}
			}

			// Non-editable memories hide the edit button; for editable ones the button stays as
			// the layout has it.
			if (!_memory.IsEditable) {
				_button.SetInvisibleStay ();
			}

			_name.Text = _memory.Name;
			// The accessibility text is the localized "edit" string joined directly to the name,
			// with no separator added.
			_button.ContentDescription = evlaLio.Common.StringProvider.GetString ("edit") + _memory.Name;
			// Both handlers pass this row as the sender and null as the args, so subscribers
			// identify the memory by the row they subscribed to.
			_button.Click += (object sender, System.EventArgs e) => {
				if (EditMemoryClicked != null) {
					EditMemoryClicked(this, null);
				}
			};		

			Click += (object sender, System.EventArgs e) => {
				if (MemoryClicked != null) {
					MemoryClicked (this, null);
				}
			};
		}

		/// <summary>
		/// Summary mode: the button becomes an arrow, and the checkbox, side labels, spinner and
		/// checkbox holder are all removed, leaving only the name and the arrow.
		/// </summary>
		void Initialize_MemorySummaryItem() {
			Inflate(Context, Resource.Layout.memory_list_item, this);

			_button = FindViewById<ImageButton> (Resource.Id.memoryListEditButton);
			_button.SetImageResource (Resource.Drawable.arrowright);

			_name = FindViewById<TextView>(Resource.Id.memoryListItemName);
			FindViewById<ImageView> (Resource.Id.memoryListCheckbox).SetInvisibleRemove ();
			_leftText = FindViewById<TextView> (Resource.Id.memoryListLeftTV);
			_rightText = FindViewById<TextView> (Resource.Id.memoryListRightTV);
			_leftText.SetInvisibleRemove ();
			_rightText.SetInvisibleRemove ();
			FindViewById<ProgressBar> (Resource.Id.memoryListProgressSpinner).SetInvisibleRemove ();
			FindViewById<FrameLayout> (Resource.Id.memoryListCheckboxHolder).SetInvisibleRemove ();

			Clickable = true;


			_name.Text = evlaLio.Common.StringProvider.GetString ("memory_summary");
			_name.SetTypeface (null, Android.Graphics.TypefaceStyle.Bold);
			_name.SetTextSize (Android.Util.ComplexUnitType.Dip, 20);
			_name.Gravity = GravityFlags.Left;

			// Roles are the reverse of Initialize: the arrow raises MemoryClicked and tapping the
			// row raises EditMemoryClicked.
			_button.Click += (object sender, System.EventArgs e) => {
				if (MemoryClicked != null) {
					MemoryClicked(this, null);
				}
			};		

			Click += (object sender, System.EventArgs e) => {
				if (EditMemoryClicked != null) {
					EditMemoryClicked (this, null);
				}
			};
		}

		public event System.EventHandler EditMemoryClicked;
		public event System.EventHandler MemoryClicked;
	}
}
